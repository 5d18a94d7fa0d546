using System;
using System.ComponentModel;
using System.Text;
using Talbenor.Web.UI.Util;
using System.Web.UI;

namespace Talbenor.Web.UI.OpenLayers
{
        /// <summary>
    /// This class is used to give users the ability to interactively select one or more features from a vector layer.
    /// 
    /// Example of use:
    /// <code>
    /// <cm:OLSelectFeature ID="OLSelectFeature1" runat="server" Layers="Land_Parcels" SelectMultiple=true />
    /// </code>
    /// </summary>
        [ToolboxData("<{0}:OLSelectFeature runat=server></{0}:OLSelectFeature>")]
        [ToolboxItem(true)]
        public class OLSelectFeature : OLGenericControlBase
    {
        private bool m_selectMultiple;
        private string m_layers;
        private bool m_autoActivate;
        private string m_scope;
        private bool m_highlightOnly;
        private ClientEventCollection m_beforeFeatureHighlighted;
        private ClientEventCollection m_featureUnHighlighted;
        private ClientEventCollection m_featureHighlighted;
        private string m_select;
        private string m_unSelect;
        private bool m_clickOut;
        private bool m_box;
        private bool m_toggle;

		/// <summary>
		/// The constructor.
		/// </summary>
        public OLSelectFeature()
        {
            // Click-out is the only select behaviour on by default; the rest start off.
            m_autoActivate = false;
            m_highlightOnly = false;
            m_toggle = false;
            m_clickOut = true;

            m_beforeFeatureHighlighted = new ClientEventCollection();
            m_featureUnHighlighted = new ClientEventCollection();
            m_featureHighlighted = new ClientEventCollection();
        }

		/// <summary>
		/// Overridden from the base class to add options.
		/// </summary>
		/// <returns></returns>
        protected override string GetOptionsJS()
        {
            string strTemp = base.GetOptionsJS();
            
            string strScope = string.IsNullOrEmpty(m_scope) ? "null" : m_scope;
            // Each handler fragment carries its own trailing comma, so leaving it out drops the
            // whole entry without a gap in the list.
            string strOnSelect = string.IsNullOrEmpty(m_select) ? "" : string.Format(@"onSelect:{0},", m_select);
            string strOnUnSelect = string.IsNullOrEmpty(m_unSelect) ? "" : string.Format("onUnselect:{0},", m_unSelect);

            // The base options are always followed by a comma, so this assumes the base returns a
            // non-empty option list.
            return String.Format("{0},multiple: {1}, {2} {3} autoActivate:{4}, highlightOnly:{5}, scope:{6},clickout:{7},toggle:{8},box:{9} ",
                strTemp, m_selectMultiple.ToString().ToLower(), strOnSelect, strOnUnSelect, m_autoActivate.ToString().ToLower(), 
                m_highlightOnly.ToString().ToLower(),strScope, m_clickOut.ToString().ToLower(), m_toggle.ToString().ToLower(), m_box.ToString().ToLower());
        }

		/// <summary>
		/// Flag indicating if multiple features may be selected.
		/// </summary>
        public bool SelectMultiple
        {
            get { return m_selectMultiple; }
            set { m_selectMultiple = value; }
        }

		/// <summary>
		/// A comma delimited string containing the names of the layers that we can select features from.
		/// </summary>
        public string Layers
        {
            get { return m_layers; }
            set { m_layers = value; }
        }

		/// <summary>
		/// Flag indicating if the control instance should be automatically activated.
		/// </summary>
        public bool AutoActivate
        {
            get { return m_autoActivate; }
            set { m_autoActivate = value; }
        }

		/// <summary>
		/// See the OpenLayers documentation.
		/// </summary>
        public string Scope
        {
            get { return m_scope; }
            set { m_scope = value; }
        }

		/// <summary>
		/// See the OpenLayers documentation.
		/// </summary>
        public bool HighlightOnly
        {
            get { return m_highlightOnly; }
            set { m_highlightOnly = value; }
        }

        /// <summary>
        /// a list of client-side events to register against the 'beforefeaturehighlighted' event on this layer
        /// </summary>
        public ClientEventCollection BeforeFeatureHighlighted
        {
            get { return m_beforeFeatureHighlighted; }
            set { m_beforeFeatureHighlighted = value; }
        }

        /// <summary>
        /// a list of client-side events to register against the 'featureunhighlighted' event on this layer
        /// </summary>
        public ClientEventCollection FeatureUnHighlighted
        {
            get { return m_featureUnHighlighted; }
            set { m_featureUnHighlighted = value; }
        }

        /// <summary>
        /// a list of client-side events to register against the 'featurehighlighted' event on this layer
        /// </summary>
        public ClientEventCollection FeatureHighlighted
        {
            get { return m_featureHighlighted; }
            set { m_featureHighlighted = value; }
        }

		/// <summary>
		/// String value containing the name of the JavaScript handler to use to when a feature is selected on the client.
		/// </summary>
        public string ClientSideOnSelect
        {
            get { return m_select; }
            set { m_select = value; }
        }

		/// <summary>
		/// String value containing the name of the JavaScript handler to use to when a feature is deselected on the client.
		/// </summary>
        public string ClientSideOnUnSelect
        {
            get { return m_unSelect; }
            set { m_unSelect = value; }
        }

		/// <summary>
		/// See the OpenLayers documentation; on by default.
		/// </summary>
        public bool ClickOut
        {
            get { return m_clickOut; }
            set { m_clickOut = value; }
        }

		/// <summary>
		/// Set to true to enable selection by rectangular markers..
		/// </summary>
        public bool Box
        {
            get { return m_box; }
            set { m_box = value; }
        }

		/// <summary>
		/// Set to true to enable selection by toggle.
		/// </summary>
        public bool Toggle
        {
            get { return m_toggle; }
            set { m_toggle = value; }
        }

		/// <summary>
		/// Overridden from the base class to render the SelectFeature control client-side.
		/// </summary>
		/// <param name="mapID">The ID of the map to add this control to.</param>
		/// <returns></returns>
        public override string Render(string mapID)
        {
            base.Render(mapID);

            string strRender = "";
            if (this.Visible && IsLicenced())
            {
                // Layers must be set; a null value throws here. Names are trimmed, so "A, B" gives
                // two layers.
                string[] lstLayers = Layers.Split(',');
             
                StringBuilder control = new StringBuilder();
                control.AppendFormat("var {0}Array = [", this.ID);
                for (int i = 0; i < lstLayers.Length; i++)
                {
                    // Each name resolves to the first layer of that name on the client map; an
                    // unknown name puts undefined into the array.
                    control.AppendFormat("Talbenor.{0}.getLayersByName('{1}')[0],", mapID, lstLayers[i].Trim());
                }
                if (control[control.Length - 1] == ',')
                    control.Remove(control.Length - 1, 1);
                control.Append("];\r\n");

                control.AppendFormat("var {0} = new OpenLayers.Control.SelectFeature({0}Array, {{ {1} }} );\r\n", ID, GetOptionsJS());
                // Stops down and click events on features from reaching the map while letting
                // mouse-up through.
                control.AppendFormat("{0}.handlers.feature.stopDown = true;\r\n", ID);
                control.AppendFormat("{0}.handlers.feature.stopUp = false;\r\n", ID);
                control.AppendFormat("{0}.handlers.feature.stopClick = true;\r\n", ID);

                // Each collection is registered only when it has entries, so empty collections add
                // no script.
                if (m_beforeFeatureHighlighted.Count > 0)
                    control.Append(m_beforeFeatureHighlighted.GetRegisterEventString(this.ID, "beforefeaturehighlighted"));
                if (m_featureUnHighlighted.Count > 0)
                    control.Append(m_featureUnHighlighted.GetRegisterEventString(this.ID, "featureunhighlighted"));
                if (m_featureHighlighted.Count > 0)
                    control.Append(m_featureHighlighted.GetRegisterEventString(this.ID, "featurehighlighted"));

                strRender = control.ToString();
            }

            return strRender;
        }

        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
