/*
 * Tests for the map page's controls. Each test gets its own configuration database, filled by the
 * constructor with one map, "Town", and the rows that map refers to. The configuration caches are
 * then reset so the rows are read fresh. A test puts controls on a PublicPage holding that map and
 * runs the page life cycle. Only after the run does it read what a control sends to the client:
 * its config, its script or the markup of its children. The Collection attribute keeps these tests
 * from running in parallel with others in the same collection.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Web.SessionState;
using System.Web;
using Microsoft.AspNet.Identity.Owin;
using System.Web.UI;
using Talbenor.Web.UI.Controls;
using Talbenor.Web.UI.Controls.Button;
using Talbenor.Web.UI.Controls.Dialog;
using Talbenor.Web.UI.Controls.OpenLayers;
using Talbenor.Web.UI.OpenLayers;
using Talbenor.Web.UI.Tests.Configuration;
using Xunit;

namespace Talbenor.Web.UI.Tests.Public
{
    /// <summary>
    /// The map page's dialogs, buttons and chrome, each on a page holding the map "Town" from a configuration
    /// database, run through the page life cycle; then what the licensed branch sends to the client.
    /// </summary>
    [Collection("Configuration database")]
    public class MapPageTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh database and
        /// Dispose releases it.
        /// </summary>
        private readonly ConfigDatabase m_db = new ConfigDatabase();
        private readonly long m_map;
        private readonly long m_icon;

        public MapPageTests()
        {
            // Insert returns the new row's ID, which later rows use as a foreign key. The 20 by 30
            // size shows up in the zoom-to-coordinate expectation as "height: 30, width: 20".
            m_icon = m_db.Insert("INSERT INTO Icons (Name, IconFile, IconWidth, IconHeight) VALUES ('Pin', 'img/pin.png', 20, 30)");
            // These coordinates reach the bookmarks config unchanged, under the extent's name
            // "Market Square".
            long extent = m_db.Insert("INSERT INTO Extents (Name, MinX, MinY, MaxX, MaxY) VALUES ('Market Square', 430100, 290200, 430400, 290500)");
            long template = m_db.Insert("INSERT INTO Templates (TemplateName, TemplateHtml) VALUES ('bins', 'Collection day: {DAY}')");
            long knowledge = m_db.Insert("INSERT INTO LocalKnowledge (Name) VALUES ('Near you')");
            // @p0, @p1 and @p2 bind in order to the arguments after the SQL.
            m_db.Insert("INSERT INTO LocalKnowledgeLayerTemplates (LocalKnowledgeID, OverlayName, IconID, FullTemplateID) VALUES (@p0, 'Bins', @p1, @p2)", knowledge, m_icon, template);
            long report = m_db.Insert("INSERT INTO ReportIt (Name, IconID) VALUES ('Street problems', @p0)", m_icon);
            m_db.Insert("INSERT INTO ReportItProblemTypes (ReportID, Text) VALUES (@p0, 'Pothole')", report);
            long styles = m_db.Insert("INSERT INTO StyleMaps (Name) VALUES ('town')");
            // The style map gets two styles that differ only in StyleType and in which colour
            // column they set.
            m_db.Insert("INSERT INTO Styles (StyleMapID, Intent, StyleType, LineColour, LineDashStyleID, IconID) VALUES (@p0, 0, 0, '#ff0000', 3, @p1)", styles, m_icon);
            m_db.Insert("INSERT INTO Styles (StyleMapID, Intent, StyleType, TextColour, LineDashStyleID, IconID) VALUES (@p0, 0, 1, '#123456', 3, @p1)", styles, m_icon);
            // AddMap returns the MapID. The UPDATE below then wires the map to the icon, local
            // knowledge, report and style map inserted above.
            m_map = m_db.AddMap("Town");
            // Insert is also used for UPDATE, and its result is ignored. GeolocationResolution 2.5
            // and FrontPageContent are checked by the geolocate and front page tests.
            m_db.Insert("UPDATE Map SET SearchByAreaIconID = @p0, ZoomToCoordinateIconID = @p0, LocalKnowledgeID = @p1, ReportID = @p2, StyleMapID = @p3, " +
                        "GeolocationResolution = 2.5, ShowFrontPage = 1, FrontPageContent = '<p>Welcome</p>', FrontPageWidth = 300, FrontPageHeight = 200 WHERE MapID = @p4",
                        m_icon, knowledge, report, styles, m_map);
            m_db.Insert("INSERT INTO Bookmarks (MapID, ExtentID) VALUES (@p0, @p1)", m_map, extent);
            long layers = m_db.Insert("INSERT INTO WMSFromCapabilitiesOverlays (MapID, Name, ProjectionID) VALUES (@p0, 'Town layers', 1)", m_map);
            // A layer's URL is found by the pair LayerType and LayerID, here 'wmsfromcapabilities'
            // and the overlay's ID.
            m_db.Insert("INSERT INTO LayerUrls (LayerType, LayerID, Url) VALUES ('wmsfromcapabilities', @p0, 'http://127.0.0.1:8095/wms')", layers);
            m_db.Insert("INSERT INTO MapFontSizes (MapID, FontSize) VALUES (@p0, 14)", m_map);
            // Starts visible. PageHidesTheControlsTheMapSwitchesOff overwrites Visible before its
            // page runs.
            m_db.Insert("INSERT INTO MapControls (MapID, ControlID, Visible) VALUES (@p0, 'printMenuItem', 1)", m_map);
            // UrlID 3 is the LinkUrlID given to the link button, whose config must carry this URL.
            m_db.Insert("INSERT INTO Urls (UrlID, Url) VALUES (3, 'http://127.0.0.1/help.aspx')");
            // INSERT OR REPLACE overwrites a conflicting row instead of failing. The share dialog
            // then reports hideSocialMedia:true.
            m_db.Insert("INSERT OR REPLACE INTO AppSettings (Key, Value) VALUES ('Talbenor.Web.UI.Share.HideSocialMediaButtons', 'true')");
            // The resets come after every row is written so the controls see these rows.
            // MoreMappingLayersReachTheScriptHandlerThroughTheSession resets the map again after
            // adding its own layer rows.
            Talbenor.Configuration.ConfigurationManager.ResetMapConfiguration("Town");
            Talbenor.Configuration.ConfigurationManager.RefreshAppSettings();
            Talbenor.Configuration.ConfigurationManager.ResetLocalKnowledge();
            Talbenor.Configuration.ConfigurationManager.ResetReports();
        }

        public void Dispose()
        {
            m_db.Dispose();
        }

        /// <summary>
        /// Invokes a parameterless instance method by name, public or not, and casts its result to
        /// string. Type.EmptyTypes selects the overload with no parameters. An unknown name makes
        /// GetMethod return null, so Invoke throws NullReferenceException. A non-string result
        /// throws InvalidCastException.
        /// </summary>
        private static string Call(object control, string method)
        {
            return (string)control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                .Invoke(control, null);
        }

        /// <summary>
        /// Maps a theory's control name to a configured control. Every control gets the ID "d",
        /// which is why generated IDs such as 'd_measureLine' appear in the expectations. Dialogs
        /// point at "map1", the Map that PublicPage creates. Any unmatched name, "reset" included,
        /// yields a ResetButton.
        /// </summary>
        private static Control Dialog(string name)
        {
            switch (name)
            {
                case "bookmarks": return new BookmarksDialog { ID = "d", MapId = "map1" };
                case "layers": return new LayersDialog { ID = "d", MapId = "map1" };
                case "drawing": return new DrawingDialog { ID = "d", MapId = "map1" };
                case "localknowledge": return new LocalKnowledgeDialog { ID = "d", MapId = "map1" };
                case "reportit": return new ReportItDialog { ID = "d", MapId = "map1" };
                case "searchbyarea": return new SearchByAreaDialog { ID = "d", MapId = "map1" };
                case "share": return new ShareDialog { ID = "d", MapId = "map1" };
                case "zoomtocoordinate": return new ZoomToCoordinateDialog { ID = "d", MapId = "map1" };
                case "measure": return new MeasureDialog { ID = "d", MapId = "map1" };
                // DialogId and DialogControllerId appear verbatim in the expected config,
                // dialogControllerId:"dialogs", dialogId:"bookmarks".
                case "dialogbutton": return new DialogButton { ID = "d", DialogId = "bookmarks", DialogControllerId = "dialogs" };
                case "linkbutton": return new LinkButton { ID = "d", LinkUrlID = 3 };
                case "geolocate": return new GeoLocateButton { ID = "d", MapId = "map1", IconId = 1 };
                // Here IconId is the icon's name, while GeoLocateButton takes a number.
                case "placepoint": return new PlacePointButton { ID = "d", IconId = "Pin" };
                case "button": return new Talbenor.Web.UI.Controls.Button.Button { ID = "d", ClickHandler = "onGo", LabelText = "Go", ShowText = true };
                case "checkbox": return new CheckBoxRadioButton { ID = "d", ChangeHandler = "onSnap", IconCssClass = "snapIcon" };
                default: return new ResetButton { ID = "d", ResetHandler = "onReset" };
            }
        }

        /// <summary>
        /// Each row pairs a control with one substring of its client config. Several rows for the
        /// same control check separate parts of that config.
        /// </summary>
        [Theory]
        [InlineData("bookmarks", "bookmarks:{'Market Square': {id: 1, name: \"Market Square\", minX: 430100, minY: 290200, maxX: 430400, maxY: 290500}}")]
        [InlineData("drawing", "fontSizes:[14]")]
        [InlineData("layers", "groups:[{")]
        [InlineData("layers", "Town layers")]
        [InlineData("localknowledge", "localKnowledgeID:1")]
        [InlineData("localknowledge", "Collection day: {DAY}")]
        [InlineData("localknowledge", "img/pin.png")]
        [InlineData("reportit", "Pothole")]
        [InlineData("searchbyarea", "name: \"Pin\", file: \"/img/pin.png\"")]
        [InlineData("share", "hideSocialMedia:true")]
        [InlineData("zoomtocoordinate", "marker:{id: 1, name: \"Pin\", file: \"/img/pin.png\", height: 30, width: 20")]
        [InlineData("measure", "measureDistanceControlId:'d_measureLine',measureAreaControlId:'d_measureArea'")]
        [InlineData("dialogbutton", "dialogControllerId:\"dialogs\", dialogId:\"bookmarks\"")]
        [InlineData("linkbutton", "linkUrl:\"http://127.0.0.1/help.aspx\"")]
        [InlineData("geolocate", "geolocationResolution: 2.5")]
        [InlineData("placepoint", "icon:{id: 1, name: \"Pin\"")]
        [InlineData("button", "clickHandler:onGo")]
        [InlineData("button", "showLabel:true,label:\"Go\"")]
        [InlineData("checkbox", "\"ui-checkboxradio-icon\":\"snapIcon\"")]
        [InlineData("checkbox", "changeHandler:onSnap")]
        [InlineData("reset", "event:{ 'reset': { handler:onReset")]
        public void ControlConfigComesFromTheMapsConfiguration(string control, string expected)
        {
            // Each run gets its own page, so the rows share no state apart from the database and
            // the configuration caches.
            PublicPage page = new PublicPage("Town");
            Control dialog = page.Add(Dialog(control));

            page.Run();

            // Buttons are read through RenderJavascript. Every other control is read through
            // GetConfig, called by reflection.
            ButtonBase button = dialog as ButtonBase;
            Assert.Contains(expected, button != null ? button.RenderJavascript() : Call(dialog, "GetConfig"));
        }

        /// <summary>
        /// The Init and Load handlers are attached before Run, so each firing during the life cycle
        /// is counted. The asserts require exactly one of each.
        /// </summary>
        [Fact]
        public void DrawingDialogRaisesItsLoadEventOnce()
        {
            PublicPage page = new PublicPage("Town");
            DrawingDialog dialog = page.Add(new DrawingDialog { ID = "drawing", MapId = "map1" });
            int inits = 0, loads = 0;
            dialog.Init += (s, e) => inits++;
            dialog.Load += (s, e) => loads++;

            page.Run();

            Assert.Equal(1, inits);
            Assert.Equal(1, loads);
        }

        [Fact]
        public void ABlankMapMadeByTheAdminOpensWithItsDrawingDialog()
        {
            // AddNewMap must report success. "Blank" then has none of the rows the constructor set
            // up for Town, yet its drawing dialog still names a point style control.
            Assert.True(Talbenor.Web.UI.Controls.Admin.AdminPage.AddNewMap(false, "", "Blank"));
            PublicPage page = new PublicPage("Blank");
            DrawingDialog dialog = page.Add(new DrawingDialog { ID = "drawing", MapId = "map1" });

            page.Run();

            Assert.Contains("pointStyleControl:Talbenor.drawing_PointStylePatternPickerControl", Call(dialog, "GetConfig"));
        }

        /// <summary>
        /// The whole of Map.OLControls is joined, so the test fixes both which tools are added and
        /// their order. Each tool ID is the dialog's ID, an underscore and the tool name, for
        /// example "measure" plus "measureArea" gives "measure_measureArea".
        /// </summary>
        [Theory]
        [InlineData("drawing", "drawing_drawPolygon,drawing_drawPoint,drawing_drawLine,drawing_drawText,drawing_drawCircle,drawing_modifyFeature")]
        [InlineData("measure", "measure_measureArea,measure_measureLine")]
        public void DialogsPutTheirToolsOnTheMap(string dialog, string tools)
        {
            PublicPage page = new PublicPage("Town");
            // The cast to Control gives the conditional expression a single type.
            page.Add(dialog == "drawing" ? (Control)new DrawingDialog { ID = dialog, MapId = "map1" } : new MeasureDialog { ID = dialog, MapId = "map1" });

            page.Run();

            Assert.Equal(tools, string.Join(",", page.Map.OLControls.Cast<Control>().Select(c => c.ID)));
        }

        [Fact]
        public void MoreMappingLayersReachTheScriptHandlerThroughTheSession()
        {
            // The layer row is added after the constructor's reset, so the map's configuration is
            // reset again to include it.
            long layer = m_db.Insert("INSERT INTO MapAdditionalWMSLayers (MapID, Name) VALUES (@p0, 'Schools')", m_map);
            m_db.Insert("INSERT INTO LayerUrls (LayerType, LayerID, Url) VALUES ('additionalwms', @p0, 'http://127.0.0.1:8095/wms')", layer);
            Talbenor.Configuration.ConfigurationManager.ResetMapConfiguration("Town");
            PublicPage page = new PublicPage("Town");
            LayersDialog dialog = page.Add(new LayersDialog { ID = "layers", MapId = "map1", ShowMoreMapping = true });
            // One in-process session object is shared by two requests: the page's, and the script
            // handler's request below.
            HttpSessionStateContainer session = new HttpSessionStateContainer("s1", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                                                                              HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            // The prepare callback attaches the session before the page is processed.
            page.Run("", context => SessionStateUtility.AddHttpSessionStateToContext(context, session));

            string script = dialog.GetJSObject();

            // The page's include of JavascriptHandler.axd then serves what the dialog left in the session.
            System.IO.StringWriter served = new System.IO.StringWriter();
            // HttpRequest takes a file name, a full URL and the query string, which is passed
            // separately. The param value is spelled as it stands.
            HttpContext include = new HttpContext(new HttpRequest("JavascriptHandler.axd", "http://127.0.0.1/JavascriptHandler.axd?seed=1&param=addtionalurls", "seed=1&param=addtionalurls"),
                                                  new HttpResponse(served));
            SessionStateUtility.AddHttpSessionStateToContext(include, session);
            new JavascriptHandler().ProcessRequest(include);
            // Both asserts wait until the handler has run. The dialog's script names the layer,
            // and the handler's output has the URL and layers_Locations taken from the session.
            Assert.Contains("Schools", script);
            Assert.Contains("http://127.0.0.1:8095/wms", served.ToString());
            Assert.Contains("layers_Locations", served.ToString());
        }

        /// <summary>
        /// The Map control is built for "Town", but the MapName in the query string names a map the
        /// database lacks.
        /// </summary>
        [Fact]
        public void UnknownMapSendsTheBrowserToMapNotFound()
        {
            PublicPage page = new PublicPage("Town");
            page.Add(new BookmarksDialog { ID = "bookmarks", MapId = "map1" });

            // Outside a host, Redirect cannot end the request; in one it does, and nothing after it runs.
            Assert.ThrowsAny<Exception>(() => page.Run("MapName=Nowhere"));

            // After the exception the response still carries the 302 and the location, and the
            // location keeps the query's map name.
            Assert.Equal(302, page.Context.Response.StatusCode);
            Assert.Equal("/MapNotFound.aspx?MapName=Nowhere", page.RedirectLocation);
        }

        /// <summary>
        /// A WebMapLayersPage whose VerifyRenderingInServerForm does nothing. Controls therefore
        /// render without a server form, as they do on SitePage.
        /// </summary>
        private class MapPage : WebMapLayersPage
        {
            public override void VerifyRenderingInServerForm(Control control)
            {
            }
        }

        /// <summary>
        /// Visible 0 must hide the print control, and 1 must show it. The search dialog reports the
        /// opposite as disablePrint, for example 0 gives "disablePrint: true".
        /// </summary>
        [Theory]
        [InlineData(0, false)]
        [InlineData(1, true)]
        public void PageHidesTheControlsTheMapSwitchesOff(int visible, bool shown)
        {
            // Overwrites the single MapControls row inserted for printMenuItem.
            m_db.Insert("UPDATE MapControls SET Visible = @p0 WHERE MapID = @p1", visible, m_map);
            PublicPage page = new PublicPage("Town", new MapPage { MapID = "map1" });
            // The Label's ID matches the ControlID in MapControls, and that match is how the page
            // finds it.
            Control print = page.Add(new System.Web.UI.WebControls.Label { ID = "printMenuItem" });
            SearchByAreaDialog search = page.Add(new SearchByAreaDialog { ID = "search", MapId = "map1" });

            page.Run();

            Assert.Equal(shown, print.Visible);
            Assert.Contains("disablePrint: " + (!shown).ToString().ToLower(), search.GetConfig());
        }

        [Fact]
        public void FrontPageShowsTheMapsTemplate()
        {
            PublicPage page = new PublicPage("Town");
            FrontPageControl front = page.Add(new FrontPageControl { ID = "front", MapId = "map1", CloseText = "Go to the map" });

            page.Run();

            // Only the children are rendered, so the check covers the template content and the
            // CloseText inside the front page control.
            string html = PublicPage.Children(front);
            Assert.Contains("<p>Welcome</p>", html);
            Assert.Contains("Go to the map", html);
        }

        [Fact]
        public void ResetLinkShowsTheFormForAValidTokenOnly()
        {
            // The fixture provides its own security database, and the using block disposes it once
            // both runs are done.
            using (Talbenor.Web.UI.Tests.Security.SecurityDatabaseFixture security = new Talbenor.Web.UI.Tests.Security.SecurityDatabaseFixture())
            {
                string connection = security.ConnectionString;
                var users = security.NewRequest().GetOwinContext().Get<Talbenor.Web.Security.ClaimsAware.Identity.Models.ApplicationUserManager>();
                var dave = new Talbenor.Web.Security.ClaimsAware.Identity.Models.ApplicationUser { Id = Guid.NewGuid().ToString(), UserName = "dave", SecurityStamp = Guid.NewGuid().ToString() };
                // Creates dave with the password "old". The reset token is issued for dave's ID.
                Microsoft.AspNet.Identity.UserManagerExtensions.Create(users, dave, "old");
                string token = Microsoft.AspNet.Identity.UserManagerExtensions.GeneratePasswordResetToken(users, dave.Id);

                // The valid token runs first, then the same token with an "x" in front. Each gets
                // a fresh page and request.
                foreach (bool valid in new[] { true, false })
                {
                    PublicPage page = new PublicPage("Town");
                    ResetPasswordDialog dialog = page.Add(new ResetPasswordDialog { ID = "reset", MapId = "map1" });
                    // The token is URL-encoded so its characters survive the query string. The
                    // IdentityOwinModule is registered on the context before the page runs.
                    page.Run("a=" + System.Web.HttpUtility.UrlEncode(valid ? token : "x" + token) + "&b=" + dave.Id,
                             context => Talbenor.Web.Security.ClaimsAware.IdentityOwinModule.Register(context, connection, Talbenor.Web.Security.ClaimsAware.AuthenticationType.ClaimsAware));

                    string html = PublicPage.Children(dialog);
                    // Only a valid token may show the user name and the password fields. An
                    // invalid one must show neither.
                    Assert.Equal(valid, html.Contains(">dave</span>"));
                    Assert.Equal(valid, html.Contains("type=\"password\""));
                }
            }
        }

        [Fact]
        public void ZoomToCoordinateWithoutItsMapHasNoMarker()
        {
            PublicPage page = new PublicPage("Town");
            // "otherMap" is not the page's map ID "map1". The config must then end with a null
            // marker instead of the marker object that map1 gives.
            ZoomToCoordinateDialog dialog = page.Add(new ZoomToCoordinateDialog { ID = "zoom", MapId = "otherMap" });

            page.Run();

            Assert.EndsWith(", marker:null", dialog.GetConfig());
        }

        [Fact]
        public void PlacePointButtonsCssClassReachesTheClient()
        {
            PublicPage page = new PublicPage("Town");
            PlacePointButton button = page.Add(new PlacePointButton { ID = "pin", IconId = "Pin", ButtonCssClass = "pinButton" });

            page.Run();

            // ButtonCssClass reaches the client as the "ui-button-icon" class.
            Assert.Contains("\"ui-button-icon\":\"pinButton\"", button.RenderJavascript());
        }

        [Fact]
        public void DrawingTextStartsAsTheSampleTextWhateverTheLineCaption()
        {
            PublicPage page = new PublicPage("Town");
            // LineColourLabel is set, yet the text box must still start with "Sample Text".
            DrawingDialog dialog = page.Add(new DrawingDialog { ID = "drawing", MapId = "map1", LineColourLabel = "Line colour" });

            page.Run();

            Assert.Contains("Sample Text</textarea>", PublicPage.Children(dialog));
        }

        [Fact]
        public void ForgottenPasswordSaysItIsSendingWhileItSends()
        {
            PublicPage page = new PublicPage("Town");
            ForgottenPasswordDialog dialog = page.Add(new ForgottenPasswordDialog { ID = "forgotten", MapId = "map1" });

            page.Run();

            // The dialog's first child must be a SecurityControlBase, or the cast throws. Its
            // script carries both messages.
            string script = ((Talbenor.Web.UI.Controls.Security.SecurityControlBase)dialog.Controls[0]).GetJSObject();
            Assert.Contains("failedMessage: \"we have not been able to send an email\"", script);
            Assert.Contains("sendingEmailText:\"sending you an email\"", script);
        }

        [Fact]
        public void ResetPasswordControlRaisesInitAndLoadOnceEach()
        {
            // The fixture's connection string is handed to the OWIN module, which is registered
            // before the page runs.
            using (Talbenor.Web.UI.Tests.Security.SecurityDatabaseFixture security = new Talbenor.Web.UI.Tests.Security.SecurityDatabaseFixture())
            {
                PublicPage page = new PublicPage("Town");
                var control = page.Add(new Talbenor.Web.UI.Controls.Security.ResetPasswordControl { ID = "reset" });
                int inits = 0, loads = 0;
                control.Init += (s, e) => inits++;
                control.Load += (s, e) => loads++;

                // "token" and "user" are plain values here. The test checks only that Init and
                // Load each fire exactly once.
                page.Run("a=token&b=user", context => Talbenor.Web.Security.ClaimsAware.IdentityOwinModule.Register(context, security.ConnectionString,
                                                                                                                  Talbenor.Web.Security.ClaimsAware.AuthenticationType.ClaimsAware));

                Assert.Equal(1, inits);
                Assert.Equal(1, loads);
            }
        }
    }
}
