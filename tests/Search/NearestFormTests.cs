/*
 * Builds the children that the nearest and about-property base class makes, using a subclass whose
 * prefix is AMP. The first test renders those children and runs the change-location link's onclick
 * in Jint against a fake map and a fake EnableClick. The second test reads Default.aspx and checks
 * that each form's declared ID equals the private prefix its class gives the base.
 */
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using Jint;
using Talbenor.Web.UI.FindMyNearest;
using Talbenor.Web.UI.Tests.Map;
using Xunit;

namespace Talbenor.Web.UI.Tests.Search
{
    /// <summary>
    /// The part of the nearest and about-my-property forms that their licensed branch builds first (the shared
    /// base's CreateChildControls): the current-property box and the change-location link that hands the map to
    /// the client script.
    /// </summary>
    public class NearestFormTests
    {
        /// <summary>
        /// The prefix AMP passed to the base shows up in AMPControlContainer and in
        /// AMP_singleClick.
        /// </summary>
        private sealed class About : CompassAboutBase
        {
            public About() : base("AMP")
            {
            }
        }

        [Fact]
        public void ChangeLocationLinkHandsTheAssociatedMapToTheClickControl()
        {
            new Requests("Map.aspx", "");
            var about = new About { ID = "about", AssociatedMapID = "map", UserSelectedLinkText = "Change", ShowNoCoordinates = true, NoCoordinatesSelectedText = "Click the map" };
            // EnsureChildControls is protected, so reflection calls it to build the children
            // without going through a page lifecycle.
            typeof(Control).GetMethod("EnsureChildControls", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(about, null);
            var writer = new StringWriter();
            // Each child is rendered in turn rather than the control itself, so the control's own
            // Render is never run.
            foreach (Control child in about.Controls)
                child.RenderControl(new HtmlTextWriter(writer));
            string html = writer.ToString();

            Assert.Contains("<div id=\"AMPControlContainer\" class=\"hidden\">", html);
            Assert.Contains("<span>Click the map</span>", html);
            // The onclick attribute value is HTML-encoded, so it is decoded before Jint runs it.
            string onclick = HttpUtility.HtmlDecode(Regex.Match(html, "onclick=\"([^\"]*)\"").Groups[1].Value);
            var engine = new Engine();
            // The fake EnableClick records the name of the map it receives and the ID of the click
            // control.
            engine.Execute("var window = this, Talbenor = { map: { name: 'the map' }, FMN: { EnableClick: function (m, id) { this.clicked = (m && m.name) + ' ' + id; } } };");
            // The handler is wrapped in a function so that any return statement in it is valid
            // script.
            engine.Execute("(function () {" + onclick + "})();");
            Assert.Equal("the map AMP_singleClick", engine.Evaluate("Talbenor.FMN.clicked").ToString());
        }

        [Theory]
        [InlineData("FMNControl", typeof(FMNControl))]
        [InlineData("AboutPropertyControl", typeof(AboutPropertyControl))]
        public void TheStartPageNamesEachFormAsItsClickControlIsNamed(string tag, System.Type form)
        {
            // Default.aspx is found one folder above the folder that holds the configuration
            // schema.
            string page = File.ReadAllText(Path.Combine(Path.GetDirectoryName(Configuration.ConfigDatabase.FindSchema()), "..", "Default.aspx"));
            string id = Regex.Match(page, "<fmn:" + tag + " ID=\"([^\"]*)\"").Groups[1].Value;

            // The page's hidden input names "<ID>_singleClick"; the form registers "<prefix>_singleClick".
            object prefix = typeof(CompassAboutBase).GetField("m_controlPrefix", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(System.Activator.CreateInstance(form));
            // The prefix is read from a fresh instance of each form type, so it comes from that
            // type's constructor.
            Assert.Equal(prefix, id);
        }
    }
}
