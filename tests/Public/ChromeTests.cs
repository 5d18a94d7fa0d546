/*
 * Tests the public page controls around the map on a PublicPage over a seeded configuration
 * database. The seed has two maps: County is closed to anonymous users, each map has one quick
 * search with a distinct name, and Town has a print template. Each test adds a control and runs
 * the page, optionally as a user built by SignedIn. It then checks the page output, the control's
 * rendered children, or the configuration script, which several tests reach by reflection through
 * Call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Claims;
using System.Web;
using System.Web.UI;
using System.Xml;
using Talbenor.Web.UI.Controls;
using Talbenor.Web.UI.Controls.Dialog;
using Talbenor.Web.UI.Controls.Menu;
using Talbenor.Web.UI.Controls.NoticeBoard;
using Talbenor.Web.UI.Controls.Search;
using Talbenor.Web.UI.Controls.Security;
using Talbenor.Web.UI.Tests.Configuration;
using Xunit;

namespace Talbenor.Web.UI.Tests.Public
{
    /// <summary>
    /// The page chrome around the map (menu, dialog controller, map list, print view, signed-in name), the quick
    /// searches and the notice board, on a page over a configuration database.
    /// </summary>
    [Collection("Configuration database")]
    public class ChromeTests : IDisposable
    {
        /// <summary>
        /// A new database per test, so inserts made by one test, such as notice boards and app
        /// settings, do not reach the others.
        /// </summary>
        private readonly ConfigDatabase m_db = new ConfigDatabase();

        public ChromeTests()
        {
            long town = m_db.AddMap("Town");
            long county = m_db.AddMap("County");
            // County refuses anonymous access, so only a user holding a County map claim sees it
            // in the map list.
            m_db.Insert("UPDATE Map SET AllowAnonymousAccess = 0 WHERE MapID = @p0", county);
            // Each map gets one quick search with a distinct name, so the tests can tell whose
            // searches a control offers.
            m_db.Insert("INSERT INTO SingleSearches (MapID, Name, ConnectorClass, QuickSearch) VALUES (@p0, 'Town streets', 'PostGIS', 1)", town);
            m_db.Insert("INSERT INTO SingleSearches (MapID, Name, ConnectorClass, QuickSearch) VALUES (@p0, 'County parishes', 'PostGIS', 1)", county);
            m_db.Insert("INSERT INTO PrintTemplates (MapID, Name, FileName) VALUES (@p0, 'A4 landscape', 'A4Landscape')", town);
            // Reset after seeding so the Town configuration and the search list are read again,
            // now including the new rows.
            Talbenor.Configuration.ConfigurationManager.ResetMapConfiguration("Town");
            Talbenor.Configuration.ConfigurationManager.ResetSearches();
        }

        public void Dispose()
        {
            m_db.Dispose();
        }

        private static object Call(object control, string method)
        {
            // Type.EmptyTypes selects the parameterless overload, public or not, which is then
            // invoked with no arguments.
            return control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                .Invoke(control, null);
        }

        /// <summary>
        /// Builds a name claim plus one map claim per map. Giving ClaimsIdentity the authentication
        /// type "Forms" makes the user authenticated. The returned action sets the user on the
        /// request's context.
        /// </summary>
        private static Action<HttpContext> SignedIn(string name, params string[] maps)
        {
            List<Claim> claims = new List<Claim> { new Claim(ClaimTypes.Name, name) };
            foreach (string map in maps)
            {
                claims.Add(new Claim("Talbenor.Web.Security.User.Map", map));
            }
            return context => context.User = new ClaimsPrincipal(new ClaimsIdentity(claims, "Forms"));
        }

        [Fact]
        public void MenuItemsComeFromTheMenuConfigurationSection()
        {
            XmlDocument section = new XmlDocument();
            section.LoadXml("<menuconfiguration><menuitem id=\"printMenuItem\" text=\"Print the map\" mapid=\"map1\" " +
                            "class=\"Talbenor.Web.UI.Controls.Menu.MenuItem, Talbenor.Web.UI\" /></menuconfiguration>");
            // The section is parsed with no parent or context; the result is a list with one entry
            // per menuitem element.
            List<MenuItemConfiguration> items = (List<MenuItemConfiguration>)new MenuConfigHandler().Create(null, null, section.DocumentElement);
            PublicPage page = new PublicPage("Town");
            Menu menu = page.Add(new Menu { ID = "menu" });
            // GetMenuItem creates the control of the class named in the entry.
            MenuItem item = items[0].GetMenuItem();
            menu.Controls.Add(item);

            page.Run();

            // The mapid attribute appears as mapId in the client object.
            Assert.Contains("var printMenuItem = new Talbenor.UI.MenuItem({ id:'printMenuItem', text:'Print the map', mapId:\"map1\"", item.GetJSObject());
            Assert.Contains("<span class=\"menuitemtext\">Print the map</span>", PublicPage.Children(item));
        }

        [Theory]
        [InlineData("<menuitem text=\"Print\" class=\"Talbenor.Web.UI.Controls.Menu.MenuItem, Talbenor.Web.UI\" />", "id attribute is missinig")]
        [InlineData("<menuitem id=\"print\" text=\"Print\" />", "class attribute is missinig")]
        public void MenuConfigurationNeedsIdTextAndClass(string item, string message)
        {
            XmlDocument section = new XmlDocument();
            section.LoadXml("<menuconfiguration>" + item + "</menuconfiguration>");

            // A missing id or class attribute throws a configuration error whose message begins
            // with the given text.
            Exception e = Assert.ThrowsAny<System.Configuration.ConfigurationErrorsException>(() => new MenuConfigHandler().Create(null, null, section.DocumentElement));
            Assert.StartsWith(message, e.Message);
        }

        [Fact]
        public void DialogControllerGivesItsDialogsItsIdAndMenu()
        {
            PublicPage page = new PublicPage("Town");
            DialogController controller = page.Add(new DialogController { ID = "dialogs", MenuId = "menu", MapId = "map1", AllowAddIns = true });
            BookmarksDialog bookmarks = new BookmarksDialog { ID = "bookmarks", MapId = "map1" };
            ((IParserAccessor)controller).AddParsedSubObject(bookmarks);

            page.Run();

            // After the run, the bookmarks dialog carries the controller's ID, and its config
            // carries the controller's menu id.
            Assert.Equal("dialogs", bookmarks.DialogControllerID);
            Assert.Contains("menuId:\"menu\"", bookmarks.GetConfig());
            // The controller holds only the one dialog added, and nothing more.
            Assert.Single(controller.Controls);
        }

        [Theory]
        [InlineData(null, new string[0], "Town")]
        [InlineData("carol", new[] { "County" }, "County")]
        public void MapListShowsTheMapsTheUserMayOpen(string user, string[] maps, string shown)
        {
            PublicPage page = new PublicPage(null);
            page.Add(new SelectMapControl { ID = "maps" });

            // The anonymous case sees only Town. The signed-in case holds only a County claim and
            // sees only County.
            page.Run("", user == null ? null : SignedIn(user, maps));

            Assert.Contains("<a class=\"selectMapLink\" href=\"Map.aspx?mapName=" + shown + "\">" + shown + "</a>", page.Output);
            // Splitting on the link class leaves exactly one piece with a Map.aspx link, so
            // exactly one map is listed.
            Assert.Single(page.Output.Split(new[] { "selectMapLink" }, StringSplitOptions.None), s => s.Contains("Map.aspx"));
        }

        [Fact]
        public void MapListSaysSoWhenThereAreNoMaps()
        {
            PublicPage page = new PublicPage(null);
            page.Add(new SelectMapControl { ID = "maps", NoMapsAvailableText = "No maps for you" });

            // A signed-in user with no map claims gets the no-maps text.
            page.Run("", SignedIn("dave"));

            Assert.Contains("<span class=\"noMapsLabel\">No maps for you</span>", page.Output);
        }

        [Theory]
        [InlineData("", "Town streets", "County parishes")]
        [InlineData("MapName=County", "County parishes", "Town streets")]
        [InlineData("origUrl=" + "http%3a%2f%2f127.0.0.1%2fMap.aspx%3fmapname%3dCounty", "County parishes", "Town streets")]
        public void QuickSearchOffersTheSearchesOfTheMapShown(string query, string offered, string notOffered)
        {
            PublicPage page = new PublicPage("Town");
            QuickSearch search = page.Add(new QuickSearch { ID = "search", MapId = "map1" });

            page.Run(query);

            string config = (string)Call(search, "GetConfig");
            Assert.Contains(offered, config);
            Assert.DoesNotContain(notOffered, config);
        }

        [Fact]
        public void NoticeBoardSearchesOfferEveryQuickSearch()
        {
            PublicPage page = new PublicPage(null);
            NoticeBoardQuickSearch search = page.Add(new NoticeBoardQuickSearch { ID = "search" });
            MobileSearchDialog mobile = page.Add(new MobileSearchDialog { ID = "mobile" });

            page.Run();

            // Both controls list the quick searches of both maps, whatever map the page is for.
            foreach (string config in new[] { (string)Call(search, "GetConfig"), mobile.GetConfig() })
            {
                Assert.Contains("Town streets", config);
                Assert.Contains("County parishes", config);
            }
        }

        [Fact]
        public void PrintViewOffersTheMapsPrintTemplates()
        {
            // Writes the extra PDF options into AppSettings, and the refresh makes them visible to
            // the print control.
            m_db.Insert("INSERT OR REPLACE INTO AppSettings (Key, Value) VALUES ('Talbenor.Web.UI.AdditionalPdfOptions', 'dpi=300')");
            Talbenor.Configuration.ConfigurationManager.RefreshAppSettings();
            PublicPage page = new PublicPage("Town");
            PrintUI print = page.Add(new PrintUI { ID = "print", MapId = "map1" });

            page.Run();

            Assert.Contains("A4 landscape", Newtonsoft.Json.JsonConvert.SerializeObject(Call(print, "GetPrintTemplates")));
            // The option comes back as a JSON string literal, quotes included.
            Assert.Equal("\"dpi=300\"", Call(print, "GetPdfOptions"));
        }

        [Fact]
        public void SignedInNameIsShownAndNothingForAnonymous()
        {
            PublicPage signedIn = new PublicPage(null);
            signedIn.Add(new CurrentlyLoggedInControl { ID = "who", PrefixText = "Signed in as" });
            PublicPage anonymous = new PublicPage(null);
            anonymous.Add(new CurrentlyLoggedInControl { ID = "who", PrefixText = "Signed in as" });

            // The user name contains < and >, which the output must HTML-encode, as the assert
            // below shows.
            signedIn.Run("", SignedIn("carol <c>"));
            anonymous.Run();

            Assert.Contains("Signed in as</span><span id=\"userName\" class=\"userName\">carol &lt;c&gt;</span>", signedIn.Output);
            // For an anonymous user, nothing carrying the control's ID is written.
            Assert.DoesNotContain("who", anonymous.Output);
        }

        [Fact]
        public void NoticeBoardLaysOutItsColumnsAndNotices()
        {
            // Insert returns the new row id, which links board, column and notice in turn.
            long board = m_db.Insert("INSERT INTO NoticeBoards (Name, EpsgCode) VALUES ('default', 27700)");
            long column = m_db.Insert("INSERT INTO NoticeBoardColumns (NoticeBoardID, Title) VALUES (@p0, 'Near you')", board);
            long notice = m_db.Insert("INSERT INTO NoticeBoardNotices (NoticeBoardColumnID, Title) VALUES (@p0, 'Bin days')", column);
            PublicPage page = new PublicPage(null);
            NoticeBoardControl control = page.Add(new NoticeBoardControl { ID = "board", NoticeBoardName = "default" });

            page.Run();

            Assert.Contains(">Bin days</span>", PublicPage.Children(control));
            string config = (string)Call(control, "GetConfig");
            // The config carries the board's id and its EPSG code.
            Assert.Contains("noticeBoardID:" + board, config);
            Assert.Contains("epsgCode:27700", config);
            var projections = Talbenor.Configuration.ConfigurationManager.GetNoticeBoardConfiguration("default").KnownProjections;
            foreach (string code in new[] { "27700", "3857" })
            {
                // Each of the two codes maps to a resource embedded in the assembly that holds the
                // projection list.
                Assert.NotNull(projections.GetType().Assembly.GetManifestResourceStream(projections.EmbeddedProjections[code]));
            }
        }

        [Fact]
        public void MissingNoticeBoardLeavesAnEmptyBoard()
        {
            PublicPage page = new PublicPage(null);
            NoticeBoardControl control = page.Add(new NoticeBoardControl { ID = "board", NoticeBoardName = "nowhere" });

            page.Run();

            // An unknown board name leaves the control with no children.
            Assert.Empty(control.Controls);
        }

        [Theory]
        [InlineData("login", "type=\"password\"")]
        [InlineData("changepassword", "type=\"password\"")]
        [InlineData("forgottenpassword", "type=\"text\"")]
        [InlineData("account", "value=\"carol@example.org\"")]
        public void AccountDialogsShowTheirForms(string name, string expected)
        {
            PublicPage page = new PublicPage("Town");
            // Picks the dialog by name; the cast gives the conditional expression a common
            // DialogBase type.
            DialogBase dialog = page.Add(name == "login" ? new LoginDialog { ID = name } :
                                         name == "changepassword" ? new ChangePasswordDialog { ID = name } :
                                         name == "forgottenpassword" ? (DialogBase)new ForgottenPasswordDialog { ID = name } :
                                         new UserAccountDialog { ID = name });

            // The user has a name and an email, and the account dialog shows the email as a field
            // value.
            page.Run("", context => context.User = new ClaimsPrincipal(new ClaimsIdentity(
                new[] { new Claim(ClaimTypes.Name, "carol"), new Claim(ClaimTypes.Email, "carol@example.org") }, "Forms")));

            // The form markup is checked in the dialog's first child control.
            Assert.Contains(expected, PublicPage.Children(dialog.Controls[0]));
            if (name == "login")
            {
                Assert.Contains("ForgottenPassword.aspx\"", PublicPage.Children(dialog));
            }
        }

        /// <summary>
        /// Maps a test name to a configured control. Any other name gives a cookie policy with
        /// literal text as its body.
        /// </summary>
        private static Control Chrome(string name)
        {
            switch (name)
            {
                case "basemaps": return new Talbenor.Web.UI.Controls.BaseMapSwitcher.BaseMapSwitcher { ID = "basemaps" };
                case "slider": return new SliderControl { ID = "slider", Min = 0, Max = 100, Value = 40, MinLabel = "Clear", MaxLabel = "Solid" };
                case "settings": return new SettingsDialog { ID = "settings", MapId = "map1", CookiePolicyUrl = "cookies.aspx" };
                case "location": return new NoticeBoardCurrentLocation { ID = "location", CurrentLocation = new Location("Market Square", 430250, 290350, 27700) };
                default:
                    // The body is added as a parsed sub-object, the way markup would add it.
                    CookiePolicy policy = new CookiePolicy { ID = "cookies", Title = "Cookies" };
                    ((IParserAccessor)policy).AddParsedSubObject(new LiteralControl("We use cookies to keep your bookmarks."));
                    return policy;
            }
        }

        [Theory]
        [InlineData("basemaps", "id=\"basemaps_dropDownContainer\" class=\"baseMapSwitcherDropDownContainer\"")]
        [InlineData("slider", ">Clear</label>")]
        [InlineData("settings", "href=\"cookies.aspx\"")]
        [InlineData("location", "class=\"currentLocationText\">Market Square</span>")]
        [InlineData("cookies", "We use cookies to keep your bookmarks.")]
        public void ChromeControlsLayOutTheirMarkup(string name, string expected)
        {
            PublicPage page = new PublicPage("Town");
            Control control = page.Add(Chrome(name));

            page.Run();

            Assert.Contains(expected, PublicPage.Children(control));
        }

        [Fact]
        public void FooterListIsRenderedForTheOtherControlsToWriteInto()
        {
            PublicPage page = new PublicPage("Town");
            page.Add(new Talbenor.Web.UI.Controls.Footer.Footer { ID = "footer", CssClass = "mapFooter" });

            page.Run();

            // The footer renders as an empty list carrying its ID and class.
            Assert.Contains("<ul id=\"footer\" class=\"mapFooter\" ></ul>", page.Output);
        }

        [Fact]
        public void UseMyLocationButtonCarriesItsTextsAndRegistersItsHandlers()
        {
            Talbenor.Web.UI.Controls.NoticeBoard.GeoLocateButton button = new Talbenor.Web.UI.Controls.NoticeBoard.GeoLocateButton
            {
                ID = "locate",
                GeolocateCurrentText = "Finding you",
                ClientSideLocationUpdated = "onLocated"
            };
            // The button is added to a page, but the page is not run; its config and event
            // registration are built directly.
            new PublicPage("Town").Add(button);

            string config = (string)Call(button, "GetConfig");
            string registration = (string)button.GetType().GetMethod("GetEvent", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(button, new object[] { "locationUpdated", button.ClientSideLocationUpdated });

            Assert.Contains("geolocateCurrentText:\"Finding you\"", config);
            Assert.Contains("id:'locate'", config);
            // The registration registers the event on Talbenor.<control ID>, scoped to that same
            // object, with the handler name as written.
            Assert.Equal("Talbenor.locate.events.register('locationUpdated', Talbenor.locate, onLocated);\r\n", registration);
        }
    }
}
