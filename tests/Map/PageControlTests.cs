/*
 * Checks page-level controls in isolation. ComboBox builders are reached by reflection and run in
 * Jint, RepeaterWithEmptySupport is rendered with literal templates, and a licence-gated page is
 * run through a full request. LicencedPage and Template are the minimal pages and templates these
 * tests need.
 */
using System;
using System.IO;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using Jint;
using Talbenor.Web.UI.Form;
using Xunit;

namespace Talbenor.Web.UI.Tests.Map
{
    /// <summary>
    /// The page-level pieces: the combo box's client data, the repeater's empty template, and what the licence
    /// check leaves of a licence-gated page and of the analytics snippet.
    /// </summary>
    public class PageControlTests
    {
        /// <summary>
        /// A gated page that adds literal markup after base.OnInit, so the empty-output test shows
        /// the licence check removes real content.
        /// </summary>
        private sealed class LicencedPage : ApplicationLicencedPage
        {
            protected override void OnInit(EventArgs e)
            {
                base.OnInit(e);
                Controls.Add(new LiteralControl("<html><body>page</body></html>"));
            }
        }

        /// <summary>
        /// Writes a fixed string into its container, so rendered output is just the template texts
        /// joined together.
        /// </summary>
        private sealed class Template : ITemplate
        {
            private readonly string m_text;

            public Template(string text)
            {
                m_text = text;
            }

            public void InstantiateIn(Control container)
            {
                container.Controls.Add(new LiteralControl(m_text));
            }
        }

        /// <summary>
        /// Looks the method up on ComboBox and invokes it with no arguments, so the control must be
        /// a ComboBox or derive from one.
        /// </summary>
        private static string Call(object control, string method)
        {
            return (string)typeof(ComboBox).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, null);
        }

        [Fact]
        public void ComboBoxFillsItsClientListAndSelectsTheSelectedItem()
        {
            new Requests("Map.aspx", "");
            var combo = new AjaxComboBox { ID = "town", Url = "http://127.0.0.1/towns" };
            IParserAccessor parser = combo;
            // The items are added as parsed sub-objects, the way markup would add them; the second
            // item is selected.
            parser.AddParsedSubObject(new ListItem("Leeds", "1"));
            parser.AddParsedSubObject(new ListItem("York's", "2") { Selected = true });

            var engine = new Engine();
            engine.Execute("var town = { replaceData: function (d) { this.data = d; }, selectItem: function (i) { this.selected = i; } };");
            engine.Execute(Call(combo, "GetItemPopulationJson"));
            engine.Execute("var loading = " + Call(combo, "GetLoadingJson") + ";");

            // The item texts appear in order, and the selected index is 1 (the second item).
            Assert.Equal("Leeds,York's 1", engine.Evaluate("town.data.map(function (d) { return d.text; }).join(',') + ' ' + town.selected").ToString());
            // The loading entry's default text and an image height of 16.
            Assert.Equal("Loading.... 16", engine.Evaluate("loading.text + ' ' + loading.imageHeight").ToString());
        }

        [Theory]
        [InlineData(false, "empty")]
        [InlineData(true, "heademptyfoot")]
        public void RepeaterShowsItsEmptyTemplateWhenBoundToNothing(bool headerAndFooter, string expected)
        {
            // The source is empty, so only the empty template and, depending on the flags, the
            // header and footer are rendered: "empty", or "head" + "empty" + "foot".
            var repeater = new RepeaterWithEmptySupport
            {
                HeaderTemplate = new Template("head"), FooterTemplate = new Template("foot"), EmptyTemplate = new Template("empty"),
                ItemTemplate = new Template("item"), ShowHeaderWhenEmpty = headerAndFooter, ShowFooterWhenEmpty = headerAndFooter,
                DataSource = new string[0]
            };
            repeater.DataBind();
            var writer = new StringWriter();

            repeater.RenderControl(new HtmlTextWriter(writer));

            Assert.Equal(expected, writer.ToString());
        }

        [Fact]
        public void RepeaterWithNoEmptyTemplateHidesWhileEmptyAndShowsRowsBoundLater()
        {
            var repeater = new RepeaterWithEmptySupport { ItemTemplate = new Template("item"), DataSource = new string[0] };
            repeater.DataBind();
            // With no empty template, binding to no rows hides the repeater.
            Assert.False(repeater.Visible);

            repeater.DataSource = new[] { "a", "b" };
            // Rebinding with two rows makes the repeater render again, with the item template once
            // per row.
            repeater.DataBind();
            var writer = new StringWriter();
            repeater.RenderControl(new HtmlTextWriter(writer));

            Assert.Equal("itemitem", writer.ToString());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LicenceGatedPageAndAnalyticsRenderNothingUnlicensed(bool licencedPage)
        {
            var request = new Requests("Licenced.aspx", "");
            // Either a gated page with a feature and version set, or a plain page. Both carry the
            // analytics control, and both must write nothing.
            Page page = licencedPage ? new LicencedPage { LicenceFeature = "GeognoSIS|Webmap", LicenceVersion = "9.0" } : new Page();
            page.Controls.Add(new GoogleAnalytics.GoogleAnalytics { WebPropertyId = "UA-1" });

            page.ProcessRequest(request.Context);
            request.Context.Response.Flush();

            // The body is empty in both cases, so neither the page markup nor the analytics
            // snippet was written.
            Assert.Equal("", request.Body.ToString());
        }
    }
}
