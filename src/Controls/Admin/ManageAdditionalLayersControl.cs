/*
 * Admin control that lists a map's additional overlays as editable layer controls. During the
 * normal build, a Repeater is bound to the map's AdditionalOverlays. Its ItemDataBound handler
 * creates one EditableControlBase for each WMS or GeognoSIS8 file overlay and adds it to this
 * control, not to the repeater item. GetLayerControls does the same for a named map configuration
 * outside the page tree: it renders each control to an HTML string followed by a script block
 * built from GetJSObject. Each layer control is fully built through EnsureControls before being
 * added or rendered, and other overlay types are skipped.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using System.IO;
using System.Linq;
using Talbenor.Configuration;
using Talbenor.Configuration.Configuration.Exceptions;
using Talbenor.Web.UI.Controls.Admin.LayerControls;

namespace Talbenor.Web.UI.Controls.Admin
{
    [ToolboxData("<{0}:ManageAddtionalLayersControl runat=server></{0}:ManageAddtionalLayersControl>")]
    public class ManageAdditionalLayersControl: AdminControlBase, INamingContainer
    {
        // placeholders for the different controls
        private Repeater m_layerRepeater = null;

        /// <summary>
        /// Set only by GetLayerControls, to the configuration name it was given.
        /// </summary>
        private string m_currentMapId = null;

        /// <summary>
        /// Copied onto every WMS layer control built here.
        /// </summary>
        private string m_textBoxCssClass = "";
        private string m_comboBoxCssClass = "";

        public ManageAdditionalLayersControl() : base()
        {
            ControlClass = "Talbenor.UI.Admin.ManageLayers.ManageAdditionalLayersControl";
            this.IdPrefix = "Talbenor.UI.Admin.AdditionalLayerControls.";

            ControlScriptCollection.Add("ManageAdditionalLayersControl.js", "Talbenor.Web.UI.Controls.Admin.Resources.ManageAdditionalLayersControl.js");
        }

        public override string GetConfig()
        {
            // Adds the script placeholder name, the same one handed to each WMS layer control.
            return String.Format("{0}, placeholderName:'{1}'", base.GetConfig(), this.ScriptContentPlaceHolder);
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            InstructionText = GetTextFromResources("", "LayersAdmin_ManageAdditionalLayers_InstructionText", "");

            MapConfiguration map = null;

            try
            {
                // A NoMapsException falls back to an empty configuration.
                map = Configuration.ConfigurationManager.GetMapConfiguration(this.MapName);
            }
            catch (NoMapsException)
            {
                map = new MapConfiguration();
            }

            m_layerRepeater = new System.Web.UI.WebControls.Repeater();
            // The handler must be attached before DataBind, which raises ItemDataBound once for
            // each overlay.
            m_layerRepeater.ItemDataBound += new RepeaterItemEventHandler(layerRepeater_ItemDataBound);
            Controls.Add(m_layerRepeater);

            m_layerRepeater.DataSource = map.AdditionalOverlays;
            m_layerRepeater.DataBind();
        }

        public string GetLayerControls(string controlId, string mapConfiguration)
        {
            m_currentMapId = mapConfiguration;
            // The overlays come from the map that ResetMapConfiguration returns, not from the
            // configuration loaded in CreateChildControls.
            MapConfiguration map = Configuration.ConfigurationManager.ResetMapConfiguration(mapConfiguration);

            StringBuilder builder = new StringBuilder();
            // All output collects in builder, and the string is read before the writer is closed.
            HtmlTextWriter writer = new HtmlTextWriter(new StringWriter(builder));

            if (map.AdditionalOverlays != null)
            {
                foreach (Overlay layer in map.AdditionalOverlays)
                {
                    EditableControlBase control = GetLayerControl(layer);
                    // Overlays without a matching control type give null and are left out of the
                    // output.
                    if (control != null)
                    {
                        // Rendered directly rather than added to Controls, which works because
                        // EnsureControls has already built the children.
                        control.RenderControl(writer);

                        // add in the javascript that constructs the control JS object and adds it to the page
                        writer.Write(string.Format("<script type=\"text/javascript\">\r\n//<![CDATA[\r\n {0} \r\n//]]\r\n</script>", control.GetJSObject()));
                    }
                }
            }

            string str = builder.ToString();
            writer.Close();
            writer.Dispose();
            return str;
        }

        protected EditableControlBase GetLayerControl(AdditionalGeognoSIS8FileLayer overlay)
        {    
            // The ID includes the layer id, e.g. LayerId 7 gives AdditionalGeognoSIS8FileLayer7.
            // The path comes from the first URL, so the overlay needs at least one.
            EditableControlBase control = new AdditionalGeognoSIS8LayerControl
                                    {
                                        ID = "AdditionalGeognoSIS8FileLayer" + overlay.LayerId,
                                        PathValue = overlay.GetUrls()[0].GetFullUrl(),
                                        NameValue = overlay.Name,
                                        DatabaseIdValue = overlay.LayerId,
                                    };
            

            // Builds the children now. CreateChildControls reads NameValue and DatabaseIdValue,
            // which the initializer above has already set.
            control.EnsureControls();
            return control;
        }

        protected EditableControlBase GetLayerControl(WMSOverlay overlay)
        {
            // Copies the full form of each base URL into an array in the same order.
            string[] urls = new string[overlay.BaseUrl.Count<Url>()];

            for (int i = 0; i < overlay.BaseUrl.Count<Url>(); i++)
            {
                urls[i] = overlay.BaseUrl[i].GetFullUrl();
            }

            // Copies the overlay's settings across, passes on this control's CSS classes and marks
            // the control as an additional layer.
            EditableControlBase control = new WMSLayerControl
                                {
                                    ID = "WMSLayer" + overlay.LayerId,
                                    ScriptContentPlaceHolder = this.ScriptContentPlaceHolder,
                                    DatabaseIdValue = overlay.LayerId,
                                    NameValue = overlay.Name,
                                    UrlValue = urls,
                                    LayersValue = overlay.Layers,
                                    CopyrightValue = overlay.Copyright,
                                    BufferValue = overlay.Buffer,
                                    VersionValue = overlay.Version,
                                    IsBaseLayerValue = overlay.IsBaseLayer,
                                    IncludeInLayerTreeValue = overlay.IncludeInLayerTree,
                                    VisibleValue = overlay.Visible,
                                    SingleTileValue = overlay.SingleTile,
                                    ProjectionValue = overlay.Projection,
                                    TransitionEffectValue = overlay.TransitionEffect,
                                    ImageFormatValue = overlay.ImageFormat,
                                    ShowLegendButtonValue = overlay.ShowLegendButton,
                                    ImageCheckboxValue = overlay.ImageCheckBox,
                                    LegendUrlValue = overlay.LegendUrl,
                                    LegendImageWidthValue = overlay.LegendImageWidth,
                                    LegendImageHeightValue = overlay.LegendImageHeight,
                                    ExceptionsValue = overlay.Exceptions,
                                    AbstractValue = overlay.Abstract,
                                    TileWidthValue = overlay.TileSize.Width,
                                    TileHeightValue = overlay.TileSize.Height,
                                    DisplayOutsideMaxExtentValue = overlay.DisplayOutsideMaxExtent,
                                    NumZoomLevelsValue = overlay.NumZoomLevels,
                                    TextBoxCssClass = this.m_textBoxCssClass,
                                    ComboBoxCssClass = this.m_comboBoxCssClass,
                                    IsAdditionalLayer = true
                                };

            control.EnsureControls();
            return control;
        }

        protected EditableControlBase GetLayerControl(Overlay overlay)
        {
            EditableControlBase control = null;

            // Exact type comparison: a subclass of either overlay type matches neither branch and
            // yields null.
            if (overlay.GetType() == typeof(AdditionalGeognoSIS8FileLayer))
            {
                control = this.GetLayerControl(overlay as AdditionalGeognoSIS8FileLayer);
            }

            if (overlay.GetType() == typeof(WMSOverlay))
            {
                control = this.GetLayerControl(overlay as WMSOverlay);
            }

            return control;
        }

        private int GetStyleMapIDFromName(string name)
        {
            Int32 id = -1;
            return id;
        }

        private int GetImageFormatIDFromName(string name)
        {
            Int32 id = -1;

            return id;
        }

        private int GetProjectionIDFromName(string name)
        {
            Int32 id = -1;

            return id;
        }

        private int GetPhotometricInterpretationIDFromName(string name)
        {
            Int32 id = -1;

            return id;
        }

        private int GetTransitionEffectIDFromName(string name)
        {
            Int32 id = -1;

            return id;
        }

        protected void layerRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator items carry no overlay and are skipped.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                EditableControlBase control = GetLayerControl((Overlay)e.Item.DataItem);
                if (control != null)
                {
                    // Added to this control's Controls, so layer controls come after the repeater
                    // in the control tree.
                    Controls.Add(control);
                }
            }
        }

        /// <summary>
        /// Must be set before CreateChildControls for the value to reach the WMS layer controls
        /// built during binding.
        /// </summary>
        public string TextBoxCssClass
        {
            get
            {
                return m_textBoxCssClass;
            }
            set
            {
                m_textBoxCssClass = value;
            }
        }

        public string ComboBoxCssClass
        {
            get
            {
                return m_comboBoxCssClass;
            }
            set
            {
                m_comboBoxCssClass = value;
            }
        }
    }

}
