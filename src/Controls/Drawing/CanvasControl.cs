/*
 * Renders an HTML canvas preview with a fallback image inside a div, and creates a matching
 * client-side Talbenor.UI.CanvasControl object that receives the drawing style. The properties
 * only fill private fields. CreateChildControls turns the CSS classes, the canvas size and the
 * initial image into child elements. OnPreRender turns the style fields into an options list
 * through GetJSONOptions and passes it to RenderJavascript under the control's ID. Markup and
 * script are both produced only when the control is visible and IsLicenced returns true, so an
 * unlicensed control outputs neither.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Globalization;

using Talbenor.Web.UI.Common.Util;
using Talbenor.Configuration;
using Talbenor.Configuration.Util;



namespace Talbenor.Web.UI.Controls.Drawing
{
    public class CanvasControl : ControlBase, INamingContainer
    {
        #region Private Fields
        private string m_previewContainerCssClass;
        private string m_previewImageCssClass;
        private string m_canvasCssClass;
        /// <summary>
        /// The default size of 200 by 80 is written twice: as the canvas element's width and height
        /// attributes, and as the width and height client options.
        /// </summary>
        private Unit m_canvasWidth = new Unit(200);
        private Unit m_canvasHeight = new Unit(80);
        private string m_lineColour;
        private LineDashStyle m_lineStyle;
        private string m_fillColour;
        /// <summary>
        /// The numeric style fields start at zero and are sent as 0 when never set, for example
        /// strokeOpacity:0.
        /// </summary>
        private double m_strokeOpacity;
        private double m_fillOpacity;
        private int m_lineWidth;
        private string m_text;
        private string m_textColour;
        private int m_fontSize;
        private string m_fontFamily;
        #endregion


        #region Constructor and helper 
        public CanvasControl() {
            InitialPreviewImage = "img/blank.png"; //img/blank.png has default available in Debug mode only
        }       

        /// <summary>
        /// Builds the option text that follows parentControl inside the script's object literal, so
        /// it starts with ", " and its entries are joined by commas. With lineWidth 2 and the
        /// default size, the result holds ...,lineWidth:2,height: 80,width: 200,... Strings go
        /// through GetJsonString and the dash style through its own ToJSON.
        /// </summary>
        private string GetJSONOptions() {
            var options = new List<string>();

            options.Add(String.Format("lineColour: {0}", GetJsonString(m_lineColour)));
            options.Add(String.Format("lineStyle: {0}", m_lineStyle != null ? m_lineStyle.ToJSON() : "null"));
            options.Add(String.Format("fillColour: {0}", GetJsonString(m_fillColour)));
            // Numbers use the invariant culture so that a fraction is written as 0.5. Under a
            // culture with a comma decimal separator it would be 0,5, which would split the
            // JavaScript object into extra entries.
            options.Add(String.Format(CultureInfo.InvariantCulture.NumberFormat, "strokeOpacity:{0}", m_strokeOpacity));
            options.Add(String.Format(CultureInfo.InvariantCulture.NumberFormat, "fillOpacity:{0}", m_fillOpacity));
            options.Add(String.Format(CultureInfo.InvariantCulture.NumberFormat, "lineWidth:{0}", m_lineWidth));
            // Only Unit.Value is sent, so the unit type is dropped: a CanvasHeight of 80px and one
            // of 80% both give height: 80.
            options.Add(String.Format(CultureInfo.InvariantCulture.NumberFormat, "height: {0}", m_canvasHeight.Value));
            options.Add(String.Format(CultureInfo.InvariantCulture.NumberFormat, "width: {0}", m_canvasWidth.Value));
            options.Add(String.Format("text:{0}", GetJsonString(m_text)));
            options.Add(String.Format("textColour:{0}", GetJsonString(m_textColour)));
            options.Add(String.Format(CultureInfo.InvariantCulture.NumberFormat, "fontSize:{0}", m_fontSize));
            options.Add(String.Format("fontFamily:{0}", GetJsonString(m_fontFamily)));
            return ", " + String.Join(",", options.ToArray());
        }
        #endregion

        #region Public Properties

        public Unit CanvasWidth {
            get { return m_canvasWidth; }
            set { m_canvasWidth = value; }
        }

        public Unit CanvasHeight {
            get { return m_canvasHeight; }
            set { m_canvasHeight = value; }
        }

        public string PreviewContainerCssClass {
            get { return m_previewContainerCssClass; }
            set { m_previewContainerCssClass = value; }
        }

        public string PreviewImageCssClass {
            get { return m_previewImageCssClass; }
            set { m_previewImageCssClass = value; }
        }

        public string InitialPreviewImage { get; set; }

        public string CanvasCssClass {
            get { return m_canvasCssClass; }
            set { m_canvasCssClass = value; }
        }

        public string LineColour {
            get { return m_lineColour; }
            set { m_lineColour = value; }
        }

        public LineDashStyle LineStyle {
            get { return m_lineStyle; }
            set { m_lineStyle = value; }
        }

        public string FillColour {
            get { return m_fillColour; }
            set { m_fillColour = value; }
        }

        public double StrokeOpacity {
            get { return m_strokeOpacity; }
            set { m_strokeOpacity = value; }
        }

        public double FillOpacity {
            get { return m_fillOpacity; }
            set { m_fillOpacity = value; }
        }

        public int LineWidth {
            get { return m_lineWidth; }
            set { m_lineWidth = value; }
        }

        public string Text {
            get { return m_text; }
            set { m_text = value; }
        }

        public string TextColour {
            get { return m_textColour; }
            set { m_textColour = value; }
        }

        public int FontSize {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        public string FontFamily {
            get { return m_fontFamily; }
            set { m_fontFamily = value; }
        }
        #endregion



        #region Override ControlBase
        /// <summary>
        /// Writes only the child elements, with no wrapping tag of its own, and writes nothing when
        /// the control is hidden or unlicensed.
        /// </summary>
        protected override void Render(HtmlTextWriter writer) {
            if (this.Visible && this.IsLicenced()) {
                this.RenderChildren(writer);
            }
        }

        /// <summary>
        /// Delegates to the base overload with this product key and version; Render and OnPreRender
        /// both test the result.
        /// </summary>
        public override bool IsLicenced() {
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

        protected override void OnPreRender(EventArgs e) {
            base.OnPreRender(e);
            if (this.Visible && this.IsLicenced()) {
                // The standalone CanvasControl.js resource is emitted only when debugging is
                // enabled.
                if (System.Web.HttpContext.Current.IsDebuggingEnabled) {
                    EmitJavascriptFrom("CanvasControl.js", "Talbenor.Web.UI.Controls.Drawing.Resources.CanvasControl.js");
                }
                // {0} is the ClientID, which the child elements use as their id prefix under
                // INamingContainer, and {1} is the short ID used as the global Talbenor property
                // name. The doubled braces produce literal braces in String.Format.
                var proposedScript = 
                    "<script type=\"text/javascript\">\r\n" +
                    "//<![CDATA[\r\n" +
                    @" Talbenor.{1} = new Talbenor.UI.CanvasControl({{ id:'{1}', parentControl: '{0}' {2} }});" + "\r\n" +
                    "//]]\r\n" +
                    "</script>";
                // The options fill position {2}, after ClientID and ID, so GetJSONOptions runs on
                // each pre-render and reflects property values set before that point.
                RenderJavascript(this.ID, String.Format(proposedScript, ClientID, this.ID, GetJSONOptions()));
            }
        }
        #endregion

        #region Child Controls
        /// <summary>
        /// Builds the preview markup: a div holding a canvas and an image with fixed IDs. Property
        /// values are read here, so the CSS classes, size and InitialPreviewImage must be set
        /// before the child controls are created.
        /// </summary>
        protected override void CreateChildControls() {
            base.CreateChildControls();
            var previewContainer = new HtmlGenericControl("div"){ID = "StylePreviewContainer"};
            previewContainer.Attributes.Add("class", m_previewContainerCssClass);
            Controls.Add(previewContainer);
            var canvas = new HtmlGenericControl("canvas"){ID = "PreviewCanvas"};
            canvas.Attributes.Add("class", m_canvasCssClass);
            // The width and height attributes use the bare Unit.Value, so they match the width and
            // height sent to the client script.
            canvas.Attributes.Add("width", m_canvasWidth.Value.ToString());
            canvas.Attributes.Add("height", m_canvasHeight.Value.ToString());
            previewContainer.Controls.Add(canvas);
            // The image source is the path set in the constructor unless InitialPreviewImage was
            // changed first.
            var previewImage = new HtmlImage(){ID = "PreviewImage", Src = InitialPreviewImage, Alt = "Preview Image"};
            previewImage.Attributes.Add("class", m_previewImageCssClass);
            previewContainer.Controls.Add(previewImage);
        }
        #endregion
    }
}
