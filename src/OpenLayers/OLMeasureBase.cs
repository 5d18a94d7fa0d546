using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using Talbenor.Configuration;
using Talbenor.Web.UI.Util;

namespace Talbenor.Web.UI.OpenLayers
{
	/// <summary>
	/// This class is used for the base class of the measurement controls for measuring lines and polygons. The 
	/// control display a popup box that indicates the current length or area of the shape being drawn, respectively. 
	/// </summary>
	public class OLMeasureBase : OLDrawingBase
	{
		protected string m_handler;
		protected string m_clientMeasurementHandler;
		protected string m_clientMeasurePartialHandler;

		/// <summary>
		/// The constructor.
		/// </summary>
		/// <param name="handler">The javascript handler to use.</param>
		public OLMeasureBase(string handler)
		{
			m_handler = handler;
		}

        public string ClientMeasurementHandler
        {
            get
            {
                return m_clientMeasurementHandler;
            }
            set
            {
                m_clientMeasurementHandler = value;
            }
        }

        public string ClientMeasurePartialHandler
        {
            get
            {
                return m_clientMeasurePartialHandler;
            }
            set
            {
                m_clientMeasurePartialHandler = value;
            }
        }

		/// <summary>
		/// Ovveridden from the base class by this class to add the JavaScript client 
		/// event handler function for the selected feature type.
		/// </summary>
		/// <returns>Returns a JavaScript string containing the list of client event handlers used.</returns>
		protected override string GetClientEventHandlers()
		{
            // The base handlers (activate/deactivate) are a bare list or empty; the measure
            // entries are joined after them with a comma, and the whole list is registered.
            string strHandlers = base.GetClientEventHandlers();
            if (!String.IsNullOrEmpty(m_clientMeasurementHandler) || !String.IsNullOrEmpty(m_clientMeasurePartialHandler))
            {
                StringBuilder sb = new StringBuilder(strHandlers);
                if (!String.IsNullOrEmpty(strHandlers))
                    sb.Append(",");
                if (!String.IsNullOrEmpty(m_clientMeasurementHandler))
                    sb.AppendFormat("measure: {0},", m_clientMeasurementHandler);
                if (!String.IsNullOrEmpty(m_clientMeasurePartialHandler))
                    sb.AppendFormat("measurepartial: {0}", m_clientMeasurePartialHandler);

                if (sb[sb.Length - 1] == ',')
                    sb.Remove(sb.Length - 1, 1);

                strHandlers = sb.ToString();
            }
            if (!String.IsNullOrEmpty(strHandlers))
            {
                // Braces are doubled to emit literal braces, e.g. ID "m1" and handler "f"
                // give: m1.events.on({ measure: f } );
                strHandlers = string.Format("{0}.events.on({{ {1} }} );", ID, strHandlers);
            }
            return strHandlers;
		}

        protected override string GetHandlerOptions(DrawingStyles styles, String mapId)
        {
            string strHandlerOptions = "";

            // Handler options are emitted only when measuring styles exist with a non-empty render
            // intent; otherwise an empty string goes into the options.
            if (styles != null && styles.RenderIntent.Length != 0)
            {
                strHandlerOptions = string.Format("handlerOptions : {{ layerOptions : {{styleMap : {0}, isMeasure : true}} }}", styles.MapName);
            }

            return strHandlerOptions;
        }

		/// <summary>
		/// See base class. Renders the measure control.
		/// </summary>
		/// <param name="mapID"></param>
		/// <returns></returns>
        public override string Render(string mapID)
        {
            string strResult = "";

            if (IsLicenced())
            {
                // When the control is not a direct child of a Map, the page is searched by mapID;
                // if neither finds a Map, the next line throws a null reference.
                Map ourMap = Parent as Map;
                if (ourMap == null)
                    ourMap = ReallyFindControl(Page.Controls, mapID) as Map;

                MapConfiguration loMapConfig = ourMap.GetMapConfiguration();

                string strMapOptions = GetHandlerOptions(loMapConfig.MeasuringStyles, mapID);

                // The base render result is discarded here; it is called only for its side
                // effects.
                base.Render(mapID);

                StringBuilder control = new StringBuilder();

                // m_handler is written as a script expression, not a quoted string, so it must
                // name a handler class such as OpenLayers.Handler.Path.
                control.AppendFormat("var {0} = new OpenLayers.Control.Measure({1}, {{ {2} }});\r\n",
                    ID,
                    m_handler,
                    GetOptionsJS(
                        loMapConfig.MeasuringStyles, mapID));

                control.Append(GetClientEventHandlers());

                strResult = control.ToString();
            }

            return strResult;
        }

        public override bool IsLicenced()
        {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
	}
}
