/*
 * Loads admin dialogs through AdminHost, finds each hosted control with AdminHost.Child, and
 * checks the script and config it emits by evaluating them. Other tests drive AdminPage methods
 * for allowed hosts, coordinate systems and templates, then read the results back through the same
 * dialogs. The security database fixture is shared across the class through IClassFixture. The
 * configuration database and the AdminHost request are new for each test, because xUnit builds a
 * new instance per test case. CurrentCulture is changed in one test and restored in a finally
 * block, so later tests run under the original culture.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using Talbenor.Configuration;
using Talbenor.Web.UI.Controls.Admin;
using Talbenor.Web.UI.Controls.Admin.Dialogs;
using Talbenor.Web.UI.Controls.Admin.FileUpload;
using Talbenor.Web.UI.Controls.Admin.Menu;
using Talbenor.Web.UI.Controls.Admin.Security;
using Talbenor.Web.UI.Controls.Admin.Proxy;
using Talbenor.Web.UI.Controls.Admin.Templates;
using TemplateControl = Talbenor.Web.UI.Controls.Admin.Templates.TemplateControl;
using Talbenor.Web.UI.Controls.Dialog;
using Talbenor.Web.UI.Tests.Configuration;
using Talbenor.Web.UI.Tests.Security;
using Xunit;

namespace Talbenor.Web.UI.Tests.Admin.More
{
    /// <summary>
    /// The admin dialogs that host another area's control, the admin menus, and the proxy,
    /// coordinate system and template lists they edit.
    /// </summary>
    [Collection("Configuration database")]
    public class DialogJobTests : IClassFixture<SecurityDatabaseFixture>, IDisposable
    {
        private readonly SecurityDatabaseFixture m_security;
        private readonly ConfigDatabase m_db = new ConfigDatabase();

        public DialogJobTests(SecurityDatabaseFixture security)
        {
            m_security = security;
            // This map is the one the settings menu item reports, and the map menu lists it after
            // "alpha".
            m_db.AddMap("dialogs", true);
            // Runs before every test so that each test's loads use a request set up with the
            // shared security fixture.
            AdminHost.NewRequest(m_security);
        }

        public void Dispose()
        {
            m_db.Dispose();
        }

        [Theory]
        [InlineData(typeof(InitialLocationDialog), typeof(InitialLocationControl))]
        [InlineData(typeof(ResolutionsDialog), typeof(ResolutionsControl))]
        [InlineData(typeof(DrawingStylesDialog), typeof(Talbenor.Web.UI.Controls.Admin.Styles.StyleControl))]
        [InlineData(typeof(AddMapsDialog), typeof(AddMapsControl))]
        [InlineData(typeof(ExtentsDialog), typeof(ExtentsControl))]
        [InlineData(typeof(AdminBookmarksDialog), typeof(BookmarksControl))]
        [InlineData(typeof(AddLayersDialog), typeof(AddMapLayerControl))]
        [InlineData(typeof(ManageLayersDialog), typeof(ManageLayersControl))]
        [InlineData(typeof(AddAdditionalLayersDialog), typeof(AddAdditionalMapLayersContol))]
        [InlineData(typeof(ManageAdditionalLayersDialog), typeof(ManageAdditionalLayersControl))]
        [InlineData(typeof(RemoveMapDialog), typeof(RemoveMapControl))]
        [InlineData(typeof(GeneralMapSettingsDialog), typeof(GeneralMapSettingsControl))]
        [InlineData(typeof(ManageDatabaseConnectionsDialog), typeof(Talbenor.Web.UI.Controls.Admin.DatabaseConnections.ManageDatabaseConnectionsControl))]
        [InlineData(typeof(AddDatabaseConnectionsDialog), typeof(Talbenor.Web.UI.Controls.Admin.DatabaseConnections.AddDatabaseConnectionControl))]
        [InlineData(typeof(ManageTemplatesDialog), typeof(ManageTemplatesControl))]
        [InlineData(typeof(AddTemplateDialog), typeof(TemplateControl))]
        [InlineData(typeof(AppSettingsDialog), typeof(ApplicationSettingsControl))]
        [InlineData(typeof(EditFrontInfoPageDialog), typeof(EditFrontPageInfoControl))]
        [InlineData(typeof(ManageWatermarksDialog), typeof(Talbenor.Web.UI.Controls.Admin.Watermarks.ManageWatermarksControl))]
        [InlineData(typeof(WatermarkUploadDialog), typeof(Talbenor.Web.UI.Controls.Admin.Watermarks.WatermarkUploadControl))]
        [InlineData(typeof(ManageCRSDialog), typeof(ManageCRSControl))]
        [InlineData(typeof(ProxyDialog), typeof(ProxyControl))]
        [InlineData(typeof(ManageImageUploadsDialog), typeof(ManageUploadsControl))]
        public void DialogBuildsItsControlWhoseScriptRuns(Type dialogType, Type controlType)
        {
            var dialog = (DialogBase)AdminHost.Load((Control)Activator.CreateInstance(dialogType));
            // controlType is only known at run time, so reflection closes the generic Child method
            // over it before invoking it on the dialog.
            AdminControlBase control = (AdminControlBase)typeof(AdminHost).GetMethod("Child").MakeGenericMethod(controlType).Invoke(null, new object[] { dialog });
            Assert.NotNull(control);
            string script = control.GetJSObject();
            // The script must create an object at IdPrefix plus ID whose id equals the control's
            // ID. This proves the script runs and names the right control.
            Assert.Equal(control.ID, AdminHost.Eval(script, control.IdPrefix + control.ID + ".id"));
        }

        [Fact]
        public void DialogConfigKeepsAFractionalHeightFactorOnACommaDecimalServer()
        {
            // A fractional factor is set before loading, so the config has to print a decimal
            // separator.
            var dialog = (DialogBase)AdminHost.Load(new ProxyDialog { DialogHeightFactor = 1.5 });
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma. The config must still give "1.5", which requires
            // culture-independent formatting.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("1.5", AdminHost.Config(dialog.GetConfig(), "cfg.heightFactor"));
            }
            finally
            {
                // Restored in finally so a failed assertion can't leave the comma culture in place
                // for other tests.
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData(typeof(FileUploadDialog), typeof(FileUploadControl))]
        [InlineData(typeof(ManageImageUploadsDialog), typeof(ManageUploadsControl))]
        [InlineData(typeof(ProxyDialog), typeof(ProxyControl))]
        [InlineData(typeof(GroupsDialog), typeof(GroupsControl))]
        [InlineData(typeof(CreateUserDialog), typeof(CreateUserControl))]
        public void DialogTextsReachTheControlAndUnsetOnesKeepTheDefaults(Type dialogType, Type controlType)
        {
            var dialog = (DialogBase)Activator.CreateInstance(dialogType);
            // The property is set by reflection because the dialog's static type here is
            // DialogBase.
            dialogType.GetProperty("InstructionText").SetValue(dialog, "Read this first");
            AdminHost.Load(dialog);
            var control = (AdminControlBase)typeof(AdminHost).GetMethod("Child").MakeGenericMethod(controlType).Invoke(null, new object[] { dialog });

            Assert.Equal("Read this first", control.InstructionText);
            // None of these texts is set on the dialog. The expected string is the four default
            // texts joined with '|'.
            Assert.Equal("add successful|Updating|remove failed|Update", AdminHost.Config(control.GetConfig(),
                "cfg.addSuccessMessage + '|' + cfg.updatingText + '|' + cfg.removeFailedMessage + '|' + cfg.updateButtonText"));
        }

        [Fact]
        public void MapMenuListsEveryMapAndSettingsItemTheDefaultMap()
        {
            m_db.AddMap("alpha");
            var maps = AdminHost.Load(new SelectMapsSubMenu { ID = "maps", Text = "Maps" });
            string script = maps.GetJSObject();
            // "alpha" was added after "dialogs" yet is listed first, so the menu doesn't follow
            // insertion order.
            Assert.Equal("alpha,dialogs", AdminHost.Eval(script, "maps.itemArray.map(function (i) { return i.text; }).join()"));

            var settings = AdminHost.Load(new GeneralSettingsMenuItem { ID = "settings" });
            // The settings item names "dialogs", the map made in the constructor, not the newer
            // "alpha".
            Assert.Equal("dialogs", AdminHost.Eval(settings.GetJSObject(), "settings.mapName"));
        }

        [Fact]
        public void AllowedHostsAreAddedListedAndRemoved()
        {
            AllowedHost host = AdminPage.AddProxy("maps.example.org");
            // A new allowed host gets a positive ID from the store.
            Assert.True(host.ID > 0);
            string config = AdminHost.Child<ProxyControl>(AdminHost.Load(new ProxyDialog())).GetConfig();
            Assert.Equal("maps.example.org", AdminHost.Config(config, "cfg.proxyConfig[0].host"));

            Assert.Equal(host.ID, AdminPage.RemoveProxy(host.ID));
            // Removing returns the removed ID the first time and -1 once the host is gone.
            Assert.Equal(-1, AdminPage.RemoveProxy(host.ID));
            // With no hosts left, the config's proxyConfig is null and not an empty array.
            Assert.Equal("null", AdminHost.Config(AdminHost.Child<ProxyControl>(AdminHost.Load(new ProxyDialog())).GetConfig(), "String(cfg.proxyConfig)"));
        }

        [Fact]
        public void CoordinateSystemIsAddedListedAndRemoved()
        {
            CRSValues saved = AdminPage.AddUpdateCRSValues(new CRSValues { EPSGCode = 32630, Units = "m", MinX = -20037508, MinY = -20037508, MaxX = 20037508, MaxY = 20037508 });
            string config = AdminHost.Child<ManageCRSControl>(AdminHost.Load(new ManageCRSDialog())).GetConfig();
            // Filters by the saved ID because other coordinate systems may already be in the list.
            Assert.Equal("32630|m", AdminHost.Config(config, "cfg.values.filter(function (v) { return v.ID == " + saved.ID + "; }).map(function (v) { return v.EPSGCode + '|' + v.Units; })[0]"));
            Assert.True(AdminPage.RemoveCRS(saved.ID));
            // Removal is checked in the store itself, not only in the control's config.
            Assert.DoesNotContain(ConfigurationManager.GetCRSValues(), v => v.ID == saved.ID);
        }

        [Fact]
        public void CoordinateSystemEditorHasATextForEveryLabel()
        {
            string config = AdminHost.Child<ManageCRSControl>(AdminHost.Load(new ManageCRSDialog())).GetConfig();
            // The text after '|' lists every label key with a falsy value, so an empty remainder
            // means every label has a text.
            Assert.Equal("EPSG Code|", AdminHost.Config(config, "cfg.labels.epsgCode + '|' + Object.keys(cfg.labels).filter(function (k) { return !cfg.labels[k]; }).join()"));
        }

        [Fact]
        public void TemplateAddedInItsDialogIsListedUntilRemoved()
        {
            var add = AdminHost.Child<TemplateControl>(AdminHost.Load(new AddTemplateDialog()));
            // The config holds the text "True", as a .NET boolean prints, not a JavaScript true.
            Assert.Equal("True", AdminHost.Config(add.GetConfig(), "cfg.addMode"));

            TemplateData saved = AdminPage.AddUpdateTemplate(new TemplateData { TemplateId = -1, TemplateName = "Bins", TemplateHtml = "<b><%= day %></b>" });
            Assert.True(saved.TemplateId > 0);
            // A template without a name must be refused.
            Assert.ThrowsAny<Exception>(() => AdminPage.AddUpdateTemplate(new TemplateData { TemplateId = -1, TemplateHtml = "no name" }));
            string config = AdminHost.Child<ManageTemplatesControl>(AdminHost.Load(new ManageTemplatesDialog())).GetConfig();
            // The stored HTML keeps the <b> tags but has the <% and %> delimiters escaped in the
            // config.
            Assert.Equal("Bins|<b>&lt;%= day %&gt;</b>", AdminHost.Config(config, "cfg.templates[0].TemplateName + '|' + cfg.templates[0].TemplateHtml"));
            Assert.Equal(new[] { "Bins" }, AdminPage.GetTemplates().Select(t => t.TemplateName));

            // An empty result from RemoveTemplate is the success case.
            Assert.Empty(AdminPage.RemoveTemplate(saved.TemplateId));
        }
    }
}
