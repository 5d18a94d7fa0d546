using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Web;
using Talbenor.Configuration;


namespace Talbenor.Web.UI.OpenLayers {
    [System.Web.UI.ToolboxData("<{0}:OLSnap runat=server></{0}:OLSnap>")]
    [System.ComponentModel.ToolboxItem(true)]
    public class OLSnap : OLGenericControlBase
    {
        private string m_drawingLayer;
        private string m_targetLayers;
        private int m_delay;

        public OLSnap() : base() {
            // {0} is replaced with the map id when the options are built, for example
            // "Talbenor.map1.drawingLayer".
            this.m_drawingLayer = "Talbenor.{0}.drawingLayer";
            this.m_delay = 100;
        }

        public string DrawingLayer {
            get { return this.m_drawingLayer; }
            set { this.m_drawingLayer = value; }
        }

        public string TargetLayers {
            get { return this.m_targetLayers; }
            set { this.m_targetLayers = value; }
        }

        public int Delay {
            get { return this.m_delay; }
            set { this.m_delay = value; }
        }


        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (this.Visible && this.IsLicenced()) {

                HttpContext oContext = HttpContext.Current;
                if (oContext.IsDebuggingEnabled) {
                    this.EmitJavascriptFrom("Talbenor.Control.Snap", "Talbenor.Web.UI.Script.Talbenor.Control.Snap.js");
                }
                else {
                    this.EmitJavascriptFrom("Talbenor.OLMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.OLMini.js");
                }
            }
        }

        /// <summary>
        /// Gets the JavaScript handler options used to create the snapping handler on the client side
        /// </summary>
        /// <param name="mapId">
        /// The id of the client side map object
        /// </param>
        /// <returns>
        /// A string representation of the JavaScript options required to construct a handler,
        /// containing the period after the mouse stops moving before trying to snap
        /// </returns>
        protected virtual String GetHandlerOptions(String mapId) {
            String sResult = "";
            sResult = String.Format("handlerOptions : {{ delay:{0} }}", this.m_delay);
            return sResult;
        }
        public override String Render(String mapID)
        {
            base.Render(mapID);
            String sResult = "";
            if (this.Visible && this.IsLicenced()) {
                // Tripled braces give a literal brace around the option list.
                sResult = String.Format("var {0} = new Talbenor.Control.Snap({{{1}}});\r\n",
                    this.ID,
                    this.GetOptionsJS(mapID));
            }
            return sResult;
        }
        protected String GetOptionsJS(String mapID) {

            String sHandlerOptions = this.GetHandlerOptions(mapID);
            String sControlOptions = base.GetOptionsJS();
            sControlOptions = String.IsNullOrEmpty(sControlOptions) ? "" : "," + sControlOptions;

            // Target layers are inserted as raw JavaScript inside the array brackets, so they must
            // be expressions separated by commas. The base options, when present, carry their own
            // leading comma.
            return String.Format("{0}{1},layer:{2},targets:[{3}]",
                    sHandlerOptions,
                    sControlOptions,
                String.Format(this.m_drawingLayer, mapID),
                this.m_targetLayers
                    );
        }


        /// <summary>
        /// Gets a boolean value that states whether the OLSnap control 
        /// has a valid product licence
        /// </summary>
        /// <returns>Returns boolean true if the control is licensed to run</returns>
        public override Boolean IsLicenced() {
            return base.IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }
    }
}
