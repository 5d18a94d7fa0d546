using System;
using System.ComponentModel;
using System.Text;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using Talbenor.Web.UI.Util;

namespace Talbenor.Web.UI.OpenLayers
{
	/// <summary>
	/// This class is used to give users the ability to modify a feature interactively. Automatically creates 
	/// a select control internally to be able to change the currently selected feature.
	/// </summary>
        [ToolboxData("<{0}:OLModifyFeature runat=server></{0}:OLModifyFeature>")]
        [ToolboxItem(true)]
        public class OLModifyFeature : OLGenericControlBase
	{
		private string m_onClientFeatureEdited;
		private bool m_reshape;
		private bool m_resize;
		private bool m_rotate;
		private bool m_drag;
		private string m_virtualStyleName;
		private string m_vertextRenderIntentName;
		private bool m_standalone;
		private bool m_attachToLayerEvents;

		public override bool IsLicenced()
		{
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
		}

		/// <summary>
		/// The constructor.
		/// </summary>
		public OLModifyFeature()
		{
			// Reshape and drag are on by default, so the mode option is emitted unless both are
			// switched off.
			m_reshape = true;
			m_drag = true;
		}

		/// <summary>
		/// The JavaScript event handler name to use when the feature has been edited.
		/// </summary>
		public string onClientFeatureEdited
		{
			get { return m_onClientFeatureEdited; }
			set { m_onClientFeatureEdited = value; }
		}

		/// <summary>
		/// Flag indicating if the vertices of the selected feature should be modified.
		/// </summary>
		public bool Reshape
		{
			get { return m_reshape; }
			set { m_reshape = value; }
		}

		/// <summary>
		/// Flag indicating if the selected feature can be resized.
		/// </summary>
		public bool Resize
		{
			get { return m_resize; }
			set { m_resize = value; }
		}

		/// <summary>
		/// Flag indicating if the selected feature can be rotated.
		/// </summary>
		public bool Rotate
		{
			get { return m_rotate; }
			set { m_rotate = value; }
		}

		/// <summary>
		/// Flag indicating if the selected feature can be dragged.
		/// </summary>
		public bool Drag
		{
			get { return m_drag; }
			set { m_drag = value; }
		}

		/// <summary>
		/// The virtual style name.
		/// </summary>
		public string VirtualStyleName
		{
			get { return m_virtualStyleName; }
			set { m_virtualStyleName = value; }
		}

		/// <summary>
		/// The vertex render intent name.
		/// </summary>
		public string VertextRenderIntentName
		{
			get { return m_vertextRenderIntentName; }
			set { m_vertextRenderIntentName = value; }
		}

		/// <summary>
		/// If set to true the control will not automatically create a select control
		/// to change the currently selected feature.
		/// </summary>
		public bool Standalone
		{
			get { return m_standalone; }
			set { m_standalone = value; }
		}

		/// <summary>
		/// Flag indicating if the control should attach to the drawing layer's events.
		/// </summary>
		public bool AttachToLayerEvents
		{
			get { return m_attachToLayerEvents; }
			set { m_attachToLayerEvents = value; }
		}

		/// <summary>
		/// Overridden from the base class to add the JavaScript option settings for this control.
		/// </summary>
		/// <param name="mapId">The ID of the Map being drawn on.</param>
		/// <returns>A JavaScript string containing the list of option settings used.</returns>
		protected string GetOptionsJS(string mapId)
		{
			string strTemp = base.GetOptionsJS();

			// The mode flags are combined with a script bitwise OR, e.g. drag and rotate give DRAG
			// | ROTATE; the order of the checks sets only the text order.
			if (m_drag || m_reshape || m_resize || m_rotate)
			{
				// Get the edit mode options to use...
				string strEditMode = "";
				if (m_drag) strEditMode = "OpenLayers.Control.ModifyFeature.DRAG";
				if (m_reshape)
				{
					if (strEditMode.Length > 0)
						strEditMode = String.Format("{0} | OpenLayers.Control.ModifyFeature.RESHAPE", strEditMode);
					else
						strEditMode = "OpenLayers.Control.ModifyFeature.RESHAPE";
				}
				if (m_rotate)
				{
					if (strEditMode.Length > 0)
						strEditMode = String.Format("{0} | OpenLayers.Control.ModifyFeature.ROTATE", strEditMode);
					else
						strEditMode = "OpenLayers.Control.ModifyFeature.ROTATE";
				}
				if (m_resize)
				{
					if (strEditMode.Length > 0)
						strEditMode = String.Format("{0} | OpenLayers.Control.ModifyFeature.RESIZE", strEditMode);
					else
						strEditMode = "OpenLayers.Control.ModifyFeature.RESIZE";
				}

				// Add this option...
				if (strTemp.Length > 0)
					strTemp = String.Format("{0},mode:{1}", strTemp, strEditMode);
				else
					strTemp = String.Format("mode:{0}", strEditMode);
			}

			// Add virtual style..
			if (!String.IsNullOrEmpty(m_virtualStyleName))
			{
				// The style is looked up on the map's drawing layer at client run time, so
				// Talbenor.{mapId}.drawingLayer must exist when this script runs.
				if (strTemp.Length > 0)
					strTemp = String.Format("{0},virtualStyle:Talbenor.Util.getStyleSymbolizerFromIntentOnLayer(Talbenor.{1}.drawingLayer, '{2}','Point')", strTemp, mapId, m_virtualStyleName);
				else
					strTemp = String.Format("virtualStyle:Talbenor.Util.getStyleSymbolizerFromIntentOnLayer(Talbenor.{0}.drawingLayer, '{1}','Point')", mapId, m_virtualStyleName);
			}

			if (!String.IsNullOrEmpty(m_vertextRenderIntentName))
			{
				if (strTemp.Length > 0)
					strTemp = String.Format("{0},vertexRenderIntent: '{1}'", strTemp, m_vertextRenderIntentName);
				else
					strTemp = String.Format("vertexRenderIntent: '{0}'", m_vertextRenderIntentName);
			}

			// Standalone and attachToLayerEvents are written only when true, so false leaves the
			// client default in place.
			if (m_standalone)
			{
				if (strTemp.Length > 0)
					strTemp = String.Format("{0},standalone: {1}", strTemp,
						m_standalone.ToString().ToLower());
				else
					strTemp = String.Format("standalone: {0}", m_standalone.ToString().ToLower());
			}

			if (m_attachToLayerEvents)
			{
				if (strTemp.Length > 0)
					strTemp = String.Format("{0},attachToLayerEvents: {1}", strTemp,
						m_attachToLayerEvents.ToString().ToLower());
				else
					strTemp = String.Format("attachToLayerEvents: {0}", m_attachToLayerEvents.ToString().ToLower());

			}

			return strTemp;
		}

		/// <summary>
		/// Overridden from the base class to render the control client side.
		/// </summary>
        /// <param name="mapID">The ID of the map this control is to be attached to.</param>
		/// <returns>A String containing the JavaScript to initialise the control on the client.</returns>
        public override string Render(string mapID)
        {
            // The base render result is discarded; it is called only for its side effects.
            base.Render(mapID);

            StringBuilder control = new StringBuilder();

            if (this.Visible && IsLicenced())
            {
                // Emit the JavaScript creation instruction...
                control.AppendFormat("var {0} = new OpenLayers.Control.TalbenorModifyFeature(Talbenor.{1}.drawingLayer, {{ {2} }});\r\n", ID, mapID,
                    GetOptionsJS(mapID));
                // Lets mouse-down events on features pass through the internal select control,
                // when one was created, so map dragging still works.
                control.AppendFormat("if({0}.selectControl)\r\n{0}.selectControl.handlers.feature.stopDown = false;\r\n", ID);

                if (!String.IsNullOrEmpty(m_onClientFeatureEdited))
                {
                    control.AppendFormat("{0}.onModification = {1};\r\n",
                        ID, m_onClientFeatureEdited);
                }
            }
            return control.ToString();
        }

		/// <summary>
		/// Overridden from the base class to emit the required Javascript implementation for this control.
		/// </summary>
		/// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (this.Visible && IsLicenced())
            {
                // Debug builds load the readable single script; otherwise the combined minified
                // bundle is emitted instead.
                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("Talbenor.ModifyFeature.js", "Talbenor.Web.UI.Script.Talbenor.ModifyFeature.js");
                }
                else
                {
                    EmitJavascriptFrom("Talbenor.OLMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.OLMini.js");
                }
            }
        }
    }
}
