/*
 * Builds admin layer controls on a bare Page, forces their child controls into being by reflection
 * and renders only their children, then checks the HTML and each editor's script object. The first
 * test stores a Bing layer and an additional GeognoSIS 8 layer for map "main" and checks that each
 * manage panel lists only its own kind. The theory checks how many editors each add panel holds
 * and, for the main panel, options filled from the configuration database. RenderLicensedBranch is
 * shared with ConnectionJobTests.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using Talbenor.Web.UI.Controls.Admin;
using Talbenor.Web.UI.Controls.Admin.LayerControls;
using Talbenor.Web.UI.Tests.Configuration;
using Xunit;

namespace Talbenor.Web.UI.Tests.Admin.Layers
{
    /// <summary>
    /// The add-layer panels (AddLayersDialog, AddAdditionalLayersDialog) behind the licence check: every editor is
    /// built in add mode with its drop-downs filled from the configuration database, and gives its script object.
    /// </summary>
    [Collection("Configuration database")]
    public class LayerEditorTests : IDisposable
    {
        private readonly ConfigDatabase m_db = new ConfigDatabase();

        public LayerEditorTests()
        {
            // The add calls in the tests name map "main", so it is added to each test's own
            // database first.
            m_db.AddMap("main", true);
        }

        public void Dispose()
        {
            m_db.Dispose();
        }

        [Fact]
        public void TheManagePanelsListTheStoredLayersInTheirEditors()
        {
            // ID -1 asks for a new layer; each call must report success before the panels are
            // rendered.
            Assert.True(AdminPage.AddUpdateBingLayer("main", -1, "Aerial view", 2, "bing-key", true));
            Assert.True(AdminPage.AddUpdateAdditionalGeognoSIS8Layer("main", -1, "Extra file", "maps/extra.swd"));

            string layers = RenderLicensedBranch(new ManageLayersControl { ID = "manage", MapName = "main" });
            string additional = RenderLicensedBranch(new ManageAdditionalLayersControl { ID = "manageAdditional", MapName = "main" });

            Assert.Contains(">Aerial view</span>", layers);
            // Element IDs start with "manage_", the ID given to the control above, so changing
            // that ID changes this string.
            Assert.Contains("id=\"manage_BingLayer1_ApiKeyTextBox\"", layers);
            Assert.Contains(">Extra file</span>", additional);
            // Additional layers must not show in the main layers panel.
            Assert.DoesNotContain("Extra file", layers);
        }

        /// <summary>
        /// Builds the control and its children on a page, as the page's pre-render does, and renders what its
        /// licensed branch renders.
        /// </summary>
        internal static string RenderLicensedBranch(Control control)
        {
            // FormPage lets controls that require a server form render on this bare page.
            var page = new FormPage { EnableEventValidation = false };
            page.Controls.Add(control);
            EnsureAll(control);
            var writer = new StringWriter();
            // RenderChildren is non-public on Control, hence reflection; rendering the children
            // skips the control's own Render override.
            typeof(Control).GetMethod("RenderChildren", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { new HtmlTextWriter(writer) });
            return writer.ToString();
        }

        [Theory]
        [InlineData(typeof(AddMapLayerControl), 11)]
        [InlineData(typeof(AddAdditionalMapLayersContol), 2)]
        public void EveryAddPanelHoldsItsEditorWithTheLookupLists(Type container, int editors)
        {
            var control = (AdminControlBase)Activator.CreateInstance(container);
            control.ID = "add";
            string html = RenderLicensedBranch(control);

            // Counts every EditableControlBase at any depth below the control, not only direct
            // children.
            EditableControlBase[] panels = Descendants(control).OfType<EditableControlBase>().ToArray();
            Assert.Equal(editors, panels.Length);
            foreach (EditableControlBase editor in panels)
            {
                // Each editor's script must construct an object under
                // Talbenor.UI.Admin.ManageLayers.
                Assert.Contains(" = new Talbenor.UI.Admin.ManageLayers.", editor.GetJSObject());
            }
            if (editors > 2)
            {
                // These options come from the lookup lists filled when the editors' children are
                // created.
                Assert.Contains(">EPSG:27700</option>", html);
                Assert.Contains(">image/png</option>", html);
                Assert.Contains(">map-resize</option>", html);
                Assert.Contains(">AerialWithLabels</option>", html);
                Assert.Contains(">Satellite</option>", html);
                Assert.Contains(">Palette</option>", html);
            }
        }

        /// <summary>A page whose controls render as inside its server form.</summary>
        private sealed class FormPage : Page
        {
            /// <summary>
            /// Left empty: Page's version throws when a control that needs a server form renders
            /// outside one.
            /// </summary>
            public override void VerifyRenderingInServerForm(Control control)
            {
            }
        }

        private static void EnsureAll(Control control)
        {
            // EnsureChildControls is protected, hence reflection; children are copied to an array
            // before recursing so the collection is not enumerated while it might change.
            typeof(Control).GetMethod("EnsureChildControls", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, null);
            foreach (Control child in control.Controls.Cast<Control>().ToArray())
            {
                EnsureAll(child);
            }
        }

        /// <summary>
        /// Yields depth-first, each control before its own descendants.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandChild in Descendants(child))
                {
                    yield return grandChild;
                }
            }
        }
    }
}
