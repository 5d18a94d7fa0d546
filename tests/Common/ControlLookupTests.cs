/*
 * Shows that Utilities.ReallyFindControl finds a control through nested naming containers, where
 * Page.FindControl does not.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Talbenor.Web.UI.Common.Util;
using Xunit;

namespace Talbenor.Web.UI.Tests.Common
{
    /// <summary>
    /// Menus and dialogs find their map by ID from Page.Controls, wherever it sits on the page.
    /// </summary>
    public class ControlLookupTests
    {
        /// <summary>
        /// Implementing INamingContainer gives each panel its own ID scope, which hides the label
        /// from Page.FindControl.
        /// </summary>
        private class Container : Panel, INamingContainer
        {
        }

        [Fact]
        public void FindsAControlInsideNestedNamingContainers()
        {
            Page page = new Page();
            Container outer = new Container { ID = "outer" };
            Container inner = new Container { ID = "inner" };
            Label map = new Label { ID = "map1" };
            page.Controls.Add(outer);
            outer.Controls.Add(inner);
            inner.Controls.Add(map);

            // Page.FindControl looks only in the page's own naming scope, so it does not find the
            // nested label.
            Assert.Null(page.FindControl("map1"));
            Assert.Same(map, Utilities.ReallyFindControl(page.Controls, "map1"));
            // An ID that appears nowhere gives null rather than an exception.
            Assert.Null(Utilities.ReallyFindControl(page.Controls, "map2"));
        }
    }
}
