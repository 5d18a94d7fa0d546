using System.Web.UI;
using System.Web.UI.HtmlControls;
using Talbenor.Web.UI.Tests.Map;
using Xunit;

namespace Talbenor.Web.UI.Tests.Search
{
    /// <summary>
    /// The address search form on a page request. Its children are built whatever the licence; the test control
    /// renders them as the licensed Render does first, and the test reads the type-ahead combos' settings.
    /// </summary>
    public class GazetteerTests
    {
        private sealed class Form : GazetteerControl.GazetteerControl
        {
            protected override void Render(HtmlTextWriter writer)
            {
                RenderChildren(writer);
            }
        }

        [Fact]
        public void AddressFormHasTextBoxesOrTypeAheadCombosAndItsButtons()
        {
            var gazetteer = new Form { ID = "gaz", SimpleStreetSearch = true, TownUrl = "http://127.0.0.1/towns" };
            var page = new Page();
            var form = new HtmlForm { ID = "f" };
            page.Controls.Add(form);
            form.Controls.Add(gazetteer);
            var request = new Requests("Map.aspx", "");

            page.ProcessRequest(request.Context);
            request.Context.Response.Flush();

            string html = request.Body.ToString();
            Assert.Contains("<input type=\"text\" name=\"gaz_txtStreet\" id=\"gaz_txtStreet\" />", html);
            Assert.DoesNotContain("gaz_txtTown", html);
            Assert.Contains("<button id=\"gaz_searchButton\" class=\"SearchButton\">", html);
            Assert.Contains("<button id=\"gaz_clearButton\" class=\"ClearButton\">", html);
            AjaxComboBox towns = (AjaxComboBox)gazetteer.FindControl("gaz_cboTowns");
            Assert.Equal(new object[] { "http://127.0.0.1/towns", 4, 750, true }, new object[] { towns.Url, towns.MinimumChars, towns.Delay, towns.Visible });
            Assert.False(gazetteer.FindControl("gaz_cboStreets").Visible);
        }
    }
}
