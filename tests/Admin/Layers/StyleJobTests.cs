/*
 * Checks the layer style editor against styles written through AdminPage.UpdateStyle, using a
 * throwaway configuration database that each test instance creates and disposes. Editor builds a
 * StyleControl and runs its protected OnInit, so the control loads the stored style before
 * LayerEditorTests.RenderLicensedBranch renders it and GetConfig is read. The text style test
 * instead hosts its control through AdminHost and runs the control's script in a JavaScript
 * engine.
 */
using System;
using System.Reflection;
using Talbenor.Configuration;
using Talbenor.Web.UI.Controls.Admin;
using Talbenor.Web.UI.Controls.Admin.Styles;
using Talbenor.Web.UI.Controls.Drawing;
using Talbenor.Web.UI.Tests.Configuration;
using Xunit;

namespace Talbenor.Web.UI.Tests.Admin.Layers
{
    /// <summary>
    /// The drawing-style editor shows the map's stored style, as saved by UpdateStyle, with the dash styles,
    /// pins and font sizes of the configuration database.
    /// </summary>
    [Collection("Configuration database")]
    public class StyleJobTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so every test gets its own database, and
        /// Dispose releases it before the next test of the collection starts.
        /// </summary>
        private readonly ConfigDatabase m_db = new ConfigDatabase();

        public void Dispose()
        {
            m_db.Dispose();
        }

        private static StyleControl Editor(string map, IntentTypeEnum intent)
        {
            var control = new StyleControl { ID = "style", MapName = map, IntentName = intent, StyleType = StyleTypeEnum.layer, ShowPinControl = true, ShowTextControls = true };
            // OnInit is protected, so it is reached by reflection. Without this call, the control
            // skips the initialisation a hosting page would run.
            typeof(StyleControl).GetMethod("OnInit", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
            return control;
        }

        [Fact]
        public void TheEditorShowsTheSavedStyleOfTheMap()
        {
            m_db.AddMap("styled", true);
            int icon = ConfigurationManager.AddIcon(new ImageInfo("/Uploads/pin.png", 16, 24, 8, 24, -1) { ImageName = "Pin" });
            // The icon id returned by AddIcon is passed in so that the saved style points at the
            // pin. The asserts below expect the pin's path both as pointStyle and within the icons
            // list.
            Assert.True(AdminPage.UpdateStyle("styled", IntentTypeEnum.marker, StyleTypeEnum.layer, -1, "#112233", "#445566", 1, icon, 0.3, 0.6, 4, "#778899", 15, 7));

            StyleControl editor = Editor("styled", IntentTypeEnum.marker);
            string html = LayerEditorTests.RenderLicensedBranch(editor);
            string config = editor.GetConfig();

            Assert.Contains("lineColour: \"#112233\"", config);
            Assert.Contains("fillColour: \"#445566\"", config);
            Assert.Contains("strokeOpacity: 0.3", config);
            Assert.Contains("lineWidth: 4", config);
            Assert.Contains("pointStyle: \"/Uploads/pin.png\"", config);
            // The search starts at the icons: key, so a match proves the pin is listed among the
            // icons and not only as pointStyle. If icons: is missing, IndexOf gives -1 and
            // Substring throws, which also fails the test.
            Assert.Contains("/Uploads/pin.png", config.Substring(config.IndexOf("icons:")));
            Assert.Contains("id=\"style_UpdateButton\"", html);

            // A map name with no record gives styleMapId -1.
            StyleControl other = Editor("no such map", IntentTypeEnum.drawing);
            LayerEditorTests.RenderLicensedBranch(other);
            Assert.Contains("styleMapId: -1", other.GetConfig());
        }

        [Fact]
        public void EachLabelOfTheEditorTakesItsOwnText()
        {
            m_db.AddMap("labelled", true);
            StyleControl editor = Editor("labelled", IntentTypeEnum.drawing);
            editor.LineColourLabel = "Outline";
            editor.FillColourLabel = "Inside";
            editor.Text = "Hello";
            string html = LayerEditorTests.RenderLicensedBranch(editor);

            // Child ids are the editor's ID, an underscore and the child's own id. For example,
            // "style_" plus "LineColourPickerControl" finds the line picker inside this editor.
            Func<string, string> label = id => ((ColourPickerControl)editor.FindControl("style_" + id)).LabelText;
            // The text picker keeps its default label "Text", because only the line and fill
            // labels were set above.
            Assert.Equal("Outline|Inside|Text", label("LineColourPickerControl") + "|" + label("FillColourPickerControl") + "|" + label("TextColourPickerControl"));
            Assert.Equal("Hello", ((CanvasControl)editor.FindControl("style_CanvasControl")).Text);
            foreach (string heading in new[] { "Stroke Opacity", "Fill Opacity", "Line Width", "Font Size" })
            {
                Assert.Contains(">" + heading + "</h3>", html);
            }
        }

        [Fact]
        public void TextStyleEditorScriptCreatesItsClientObject()
        {
            // HttpContext.Current is set before the control is loaded, so loading it and building
            // its script both run under a request.
            More.AdminHost.NewRequest();
            TextStyleControl editor = More.AdminHost.Load(new TextStyleControl { ID = "textStyles" });

            Assert.Equal("textStyles", More.AdminHost.Eval(editor.GetJSObject(),
                "Talbenor.UI.Admin.textStyles instanceof Talbenor.UI.Admin.Styles.TextStyleControl ? Talbenor.UI.Admin.textStyles.id : 'none'"));
        }
    }
}
