using System.Web.UI;
using Talbenor.Web.UI.Controls.Button;
using Talbenor.Web.UI.Controls.Drawing;
using Talbenor.Web.UI.OpenLayers;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Text;
using Talbenor.Configuration;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Globalization;
using System;
using System.Linq;
using System.Web;
using System.Diagnostics;

namespace Talbenor.Web.UI.Controls.Dialog
{
	[ToolboxData("<{0}:DrawingDialog runat=server></{0}:DrawingDialog>")]
	public class DrawingDialog : DialogBase
	{
		#region Private Variables
		/// <summary>
		/// This starting value is replaced by the map's default line width in OnLoad.
		/// </summary>
		int m_lineWidth = 1;

		ColourPickerControl m_lineColourPicker;
		ColourPickerControl m_fillColourPicker;
		ColourPickerControl m_textColourPicker;
		PatternPickerControl m_lineStylePatternPicker;
		PatternPickerControl m_pointStylePatternPicker;
		CanvasControl m_canvasControl;
		CanvasControl m_textCanvasControl;

		CheckBoxRadioButton m_drawPolygonButton;
		CheckBoxRadioButton m_drawPointButton;
		CheckBoxRadioButton m_drawLineButton;
		CheckBoxRadioButton m_drawCircleButton;
		CheckBoxRadioButton m_drawTextButton;
		CheckBoxRadioButton m_selectFeatureButton;
		Button.Button m_deleteButton;

		IntentTypeEnum m_intentName;
		StyleTypeEnum m_styleType;
		String m_lineColour;
		string m_lineStyleImageUrl;
		LineDashStyle m_lineStyle;
		string m_fillColour;
		Double m_strokeOpacity;
		Double m_fillOpacity;
		ImageInfo m_pointStyle;
		string m_fontFamily;
		int m_fontSize;
		string m_textColour;
		int m_styleMapId;

		Dictionary<string, LineDashStyle> m_lineDashImages;

		string m_circleRadiusContainerCssClass;
		string m_drawingControlsContainerCssClass;
		string m_editControlsContainerCssClass;
		string m_selectFeatureImage;
		string m_deleteFeatureImage;
		string m_deleteAllImage;
		string m_drawingStyleHeaderTitle;
		string m_textStyleHeaderTitle;
		string m_previewContainerCssClass;
		string m_previewImageCssClass;
		string m_canvasCssClass;
		string m_lineColourLabel;
		string m_fillColourLabel;
		string m_lineStyleLabel;
		string m_pointStyleLabel;
		string m_radioButtonCssClass;
		string m_transparentLabel;
		string m_opaqueLabel;
		string m_drawCircleHelpTex;
		bool m_showCirlceRadiusInputOption = true;
		bool m_showHexColour;
		string m_drawingControlsLegendText;
		string m_transparentOptionLegendText;
		string m_drawPolygonText;
		string m_drawLineText;
		string m_drawPointText;
		string m_drawCircleText;
		string m_drawTextText;
		string m_selectFeatureText;
		string m_deleteSelectedFeatureText;
		string m_mapName;
		#endregion

		#region Constructor
		public DrawingDialog()
			: base("Talbenor.UI.DrawingDialog")
		{

		}
		#endregion

		#region Public Methods
		// override for allowed versions 
		public override bool IsLicenced()
		{
			// The dialog counts as licensed only under this product key and version.
			return base.IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
		}
		/// <summary>
		/// Gets a javascript representation of the DrawingDialog Object.
		/// This can then be passed around and used within the Client Api
		/// Javascript functions.
		/// </summary>
		/// <returns>An Object initialiser consisting of key value pairs</returns>
		public override string GetConfig()
		{
			// Timing is measured only when page tracing is on, so a normal request does not create
			// a Stopwatch.
			Stopwatch stopWatch = null;
			if (this.Context.Trace.IsEnabled) stopWatch = Stopwatch.StartNew();

			int[] fontSizes = GetFontSizes();
			bool showSaveButton = false;

			// The save button is offered only to a signed-in user, meaning one whose identity has
			// a non-empty name. An anonymous request sends showSaveButton:false.
			if (Context.User != null && (!String.IsNullOrEmpty(Context.User.Identity.Name)))
				showSaveButton = true;
			// The format provider is the invariant culture so doubles such as opacity 0.5 are
			// written as "0.5" and not "0,5", which would split the JavaScript object literal on
			// servers with a comma decimal separator. The result continues the base config, so it
			// starts with a comma-separated key list rather than an opening brace.
			var config = String.Format(CultureInfo.InvariantCulture.NumberFormat,
				"{0},fontSizes:[{1}],lineColourControl:Talbenor.{2},fillColourControl:Talbenor.{3},textColourControl:Talbenor.{4}," +
				"lineStyleControl:Talbenor.{5},pointStyleControl:Talbenor.{6},canvasControl:Talbenor.{7},textCanvasControl:Talbenor.{8}," +
				"currentFontSize:{9},fillOpacity:{10},lineWidth:{11},lineDashStyles:{12}, icons:{13},strokeOpacity:{14}," +
				"showSaveButton:{15},saveButtonText:{16},savingText:{17},saveSuccessText:{18},saveFailedText:{19},drawingService:{20}," +
				"drawPolygonButton:{21},drawLineButton:{22},drawPointButton:{23},drawCircleButton:{24},drawTextButton:{25},selectFeatureButton:{26},deleteFeatureButton:{27}",
				base.GetConfig(), string.Join(",", fontSizes),
				m_lineColourPicker.ID,
				m_fillColourPicker.ID,
				m_textColourPicker.ID,
				m_lineStylePatternPicker.ID,
				m_pointStylePatternPicker.ID,
				m_canvasControl.ID,
				m_textCanvasControl.ID,
				m_fontSize,
				m_fillOpacity,
				m_lineWidth,
				GetLineDashStyles(),
				GetAllIcons(),
				m_strokeOpacity,
				showSaveButton.ToString().ToLower(),
				GetJsonString(EscapeInvalidJavascriptChars(SaveButtonText)),
				GetJsonString(EscapeInvalidJavascriptChars(SavingText)),
				GetJsonString(EscapeInvalidJavascriptChars(SaveSuccessText)),
				GetJsonString(EscapeInvalidJavascriptChars(SaveFailedText)),
				GetJsonString(DrawingServiceUrl),
				m_drawPolygonButton.ID,
				m_drawLineButton.ID,
				m_drawPointButton.ID,
				m_drawCircleButton.ID,
				m_drawTextButton.ID,
				m_selectFeatureButton.ID,
				m_deleteButton.ID);
			// This repeats the condition used when the stopwatch was created, so stopWatch is
			// never null here.
			if (this.Context.Trace.IsEnabled)
			{
				stopWatch.Stop();
				this.Context.Trace.Write(ID, String.Format("DrawingDialog - GetConfig took {0} ms", stopWatch.ElapsedMilliseconds));
			}
			return config;
		}
		/// <summary>
		/// Get javascript or HTML that initialize this control on the page
		/// </summary>
		/// <returns>String</returns>
		public override string GetJSObject()
		{
			string custJS = "";

			// The button scripts are emitted before the base dialog object, in the same order as
			// the buttons in the UI.
			custJS = String.Format("{0}{1}{2}{3}{4}{5}{6}{7}",
								   m_drawPolygonButton.RenderJavascript(),
								   m_drawLineButton.RenderJavascript(),
								   m_drawPointButton.RenderJavascript(),
								   m_drawCircleButton.RenderJavascript(),
								   m_drawTextButton.RenderJavascript(),
								   m_selectFeatureButton.RenderJavascript(),
								   m_deleteButton.RenderJavascript(),
								   base.GetJSObject());

			return custJS;
		}
		/// <summary>
		/// Gets the Line Dash Styles as a JSON array
		/// </summary>
		/// <returns>String - Line Dash Styles</returns>
		string GetLineDashStyles()
		{
			StringBuilder sb = new StringBuilder();

			if (m_lineDashImages != null && m_lineDashImages.Count > 0)
			{
				sb.Append("[");

				foreach (string icon in m_lineDashImages.Keys)
				{
					LineDashStyle lineDashStyle = m_lineDashImages[icon];
					sb.AppendFormat("{0},", lineDashStyle.ToJSON());
				}
				//remove last comma
				if (sb[sb.Length - 1] == ',')
				{
					sb.Remove(sb.Length - 1, 1);
				}
				sb.Append("]");
			}
			else
				sb.Append("null");

			return sb.ToString();
		}
		/// <summary>
		/// Gets all the icons from the configuration file
		/// </summary>
		/// <returns>String - icons</returns>
		string GetAllIcons()
		{
			StringBuilder sb = new StringBuilder();
			ImageInfo[] icons = ConfigurationManager.GetIcons();

			if (icons != null && icons.Length > 0)
			{
				sb.Append("[");

				foreach (ImageInfo icon in icons)
				{
					sb.AppendFormat("{0},", icon.ToJSON());
				}
				//remove last comma
				if (sb[sb.Length - 1] == ',')
				{
					sb.Remove(sb.Length - 1, 1);
				}
				sb.Append("]");
			}
			else
				sb.Append("null");

			return sb.ToString();
		}
		#endregion

		#region Server Control Events
		/// <summary>
		/// Adds a parsed child object to the control collection of the DrawingDialog
		/// </summary>
		/// <param name="obj"></param>
		protected override void AddParsedSubObject(object obj)
		{
			// Child elements declared in markup are added as controls directly. Each parsed object
			// has to be a Control or the cast throws.
			Controls.Add((Control)obj);
		}

		/// <summary>
		/// Loads the default drawing styles for the map the dialog is attached to
		/// </summary>
		/// <param name="e">EventArgs</param>
		protected override void OnLoad(EventArgs e)
		{
			// If the map is not found, m_mapName stays null, and that null is passed to the style
			// lookup below.
			Map map = ReallyFindControl(Page.Controls, MapId) as Map;
			if (map != null)
				m_mapName = map.MapName;

			// CreateChildControls reads every field assigned here, so these defaults have to be
			// loaded before the child controls are built.
			DefaultStyleSettings allStyles = ConfigurationManager.GetAllStylesByMapNameAndIntent(m_mapName, m_intentName, m_styleType);
			m_lineStyleImageUrl = allStyles.LineStyleImage;
			m_lineStyle = allStyles.LineStyle;
			m_lineColour = allStyles.LineColour;
			m_lineWidth = allStyles.LineWidth;
			m_strokeOpacity = allStyles.StrokeOpacity;
			m_fillOpacity = allStyles.FillOpacity;
			m_fillColour = allStyles.FillColour;
			m_pointStyle = allStyles.PointStyle;
			m_textColour = allStyles.TextColour;
			m_fontFamily = allStyles.FontFamily;
			m_fontSize = allStyles.FontSize;
			m_styleMapId = allStyles.StyleMapId;
			// These dash styles feed both the line style picker and the lineDashStyles entry in
			// the client config.
			m_lineDashImages = allStyles.AvailableLineDashStyles;

			// The base load raises Load and creates the child controls, which need the styles above.
			base.OnLoad(e);
		}

		/// <summary>
		/// Called before the control is rendered. Sets the initial state of the Dialog
		/// Sets the javascript file related to this control
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// The script file is emitted only for a visible, licensed dialog and only when
			// debugging is enabled.
			if (Visible && IsLicenced())  // won't bother if nothing will be rendered
			{
				if (HttpContext.Current.IsDebuggingEnabled)
				{
					EmitJavascriptFrom("DrawingDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.DrawingDialog.js");
				}
			}
		}

		/// <summary>
		/// Sets up the controls to be used when the user first loads the Drawing Dialog
		/// </summary>
		protected override void CreateChildControls()
		{
			// The whole dialog UI is built only when the map is found. Every button and picker
			// field used by GetConfig and GetJSObject is assigned inside this block.
			Map map = ReallyFindControl(Page.Controls, MapId) as Map;
			if (map != null)
			{
				// Setup the Fieldset & Legend
				HtmlGenericControl drawingFieldSet = new HtmlGenericControl("fieldset");
				drawingFieldSet.ID = "drawControlsFieldset";
				drawingFieldSet.Attributes.Add("class", "drawControlsFieldset");
				HtmlGenericControl drawingLegend = new HtmlGenericControl("legend");
				drawingLegend.Attributes.Add("class", "drawControlsLegend");
				drawingLegend.InnerHtml = m_drawingControlsLegendText;

				drawingFieldSet.Controls.Add(drawingLegend);

				// setup the div for holding all the drawing controls
				HtmlGenericControl drawingControlsContainer = new HtmlGenericControl("div");
				drawingControlsContainer.ID = "drawControlsContainer";
				drawingControlsContainer.Attributes.Add("class", m_drawingControlsContainerCssClass);

				// Draw Polygon Button
				m_drawPolygonButton = new CheckBoxRadioButton
				{
					ID = "drawPolygonBtn",
					IconCssClass = "drawFeature drawPolygon",
					CheckedCssClass = "radioButtonChecked",
					LabelCssClass = "radioButtonLabel",
					CssClass = "drawFeatureButton",
					ToolTip = m_drawPolygonText,
					ButtonGroup = "drawingGroup",
					AllowParentToRender = true
				};
				// Button script is rendered into the map's script placeholder, so it runs
				// alongside the map's own scripts.
				m_drawPolygonButton.ScriptContentPlaceHolder = map.ScriptContentPlaceHolder;
				drawingControlsContainer.Controls.Add(m_drawPolygonButton);

				// Draw Line Button
				m_drawLineButton = new CheckBoxRadioButton
				{
					ID = "drawLineBtn",
					IconCssClass = "drawFeature drawLine",
					CheckedCssClass = "radioButtonChecked",
					LabelCssClass = "radioButtonLabel",
					CssClass = "drawFeatureButton",
					ToolTip = m_drawLineText,
					ButtonGroup = "drawingGroup",
					AllowParentToRender = true
				};
				m_drawLineButton.ScriptContentPlaceHolder = map.ScriptContentPlaceHolder;
				drawingControlsContainer.Controls.Add(m_drawLineButton);

				// Draw Point Button
				m_drawPointButton = new CheckBoxRadioButton
				{
					ID = "drawPointBtn",
					IconCssClass = "drawFeature drawPoint",
					CheckedCssClass = "radioButtonChecked",
					LabelCssClass = "radioButtonLabel",
					CssClass = "drawFeatureButton",
					ToolTip = m_drawPointText,
					ButtonGroup = "drawingGroup",
					AllowParentToRender = true
				};
				m_drawPointButton.ScriptContentPlaceHolder = map.ScriptContentPlaceHolder;
				drawingControlsContainer.Controls.Add(m_drawPointButton);

				// Draw Circle Button
				m_drawCircleButton = new CheckBoxRadioButton
				{
					ID = "drawCircleBtn",
					IconCssClass = "drawFeature drawCircle",
					CheckedCssClass = "radioButtonChecked",
					LabelCssClass = "radioButtonLabel",
					CssClass = "drawFeatureButton",
					ToolTip = m_drawCircleText,
					ButtonGroup = "drawingGroup",
					AllowParentToRender = true
				};
				m_drawCircleButton.ScriptContentPlaceHolder = map.ScriptContentPlaceHolder;
				drawingControlsContainer.Controls.Add(m_drawCircleButton);

				// Draw Text Button
				m_drawTextButton = new CheckBoxRadioButton
				{
					ID = "drawTextBtn",
					IconCssClass = "drawFeature drawText",
					CheckedCssClass = "radioButtonChecked",
					LabelCssClass = "radioButtonLabel",
					CssClass = "drawFeatureButton",
					ToolTip = m_drawTextText,
					ButtonGroup = "drawingGroup",
					AllowParentToRender = true
				};
				m_drawTextButton.ScriptContentPlaceHolder = map.ScriptContentPlaceHolder;
				drawingControlsContainer.Controls.Add(m_drawTextButton);

				// a small separate to stop the div floating
				HtmlGenericControl spacer = new HtmlGenericControl("div");
				spacer.Attributes.Add("class", "spacer");
				drawingControlsContainer.Controls.Add(spacer);

				// setup the div for holding the edit controls
				HtmlGenericControl editControlsContainer = new HtmlGenericControl("div");
				editControlsContainer.ID = "editControlsContainer";
				editControlsContainer.Attributes.Add("class", m_editControlsContainerCssClass);

				// The edit button shares the drawing group, so selecting features turns off any
				// active draw tool.
				m_selectFeatureButton = new CheckBoxRadioButton
				{
					ID = "editFeatureBtn",
					IconCssClass = "drawFeature editFeature",
					CheckedCssClass = "radioButtonChecked",
					LabelCssClass = "radioButtonLabel",
					CssClass = "drawFeatureButton",
					ToolTip = m_selectFeatureText,
					ButtonGroup = "drawingGroup",
					AllowParentToRender = true
				};
				m_selectFeatureButton.ScriptContentPlaceHolder = map.ScriptContentPlaceHolder;
				editControlsContainer.Controls.Add(m_selectFeatureButton);

				m_deleteButton = new Button.Button
				{
					ID = "deleteBtn",
					CssClass = "deleteFeatureButton",
					ToolTip = m_deleteSelectedFeatureText,
					ShowText = false,
					IconCssClass = "drawFeature deleteFeatureIcon",
					AllowParentToRender = true
				};
				m_deleteButton.ScriptContentPlaceHolder = map.ScriptContentPlaceHolder;
				editControlsContainer.Controls.Add(m_deleteButton);

				Button.Button deleteAllBtn = new Button.Button
				{
					ID = "deleteAllBtn",
					CssClass = "drawFeatureButton"
				};
				deleteAllBtn.ScriptContentPlaceHolder = map.ScriptContentPlaceHolder;

				// a small separate to stop the div floating
				editControlsContainer.Controls.Add(spacer);

				// This registers the OpenLayers controls that the buttons above switch between.
				AddDrawingControls();

				drawingFieldSet.Controls.Add(drawingControlsContainer);
				drawingFieldSet.Controls.Add(editControlsContainer);

				Controls.Add(drawingFieldSet);
				//End Draw and Edit Controls//

                #region Circle Radius
                //Add Circle Radius Input

                if (m_showCirlceRadiusInputOption)
                {
                    HtmlGenericControl inputCircleRadius = new HtmlGenericControl("div");

                    Label labelForCircleRadius = new Label
                    {
                        AssociatedControlID = "circleRadiusSource",
                        ID = "labelForCircleRadius",
                        Text = GetTextFromResources(m_drawCircleHelpTex, "UI_DrawingDialog_DrawCircleHelpText", "Enter the circle radius below. <br />Leave blank to draw a freehand circle.<br />")
                    };
                    TextBox cirleRadiusInput = new TextBox
                    {
                        ID = "circleRadiusSource"
                    };
                    inputCircleRadius.Attributes.Add("class", "circleRadiusContainer ui-widget");
                    inputCircleRadius.Controls.Add(labelForCircleRadius);
                    inputCircleRadius.Controls.Add(cirleRadiusInput);
                    Controls.Add(inputCircleRadius);
                }
                #endregion

                #region Draw Style Container
                // Create the container elements
                HtmlGenericControl drawStyleContainer = new HtmlGenericControl("div");
                HtmlGenericControl drawStyleTitleContainer = new HtmlGenericControl("div");
                HtmlGenericControl drawStyleTitle = new HtmlGenericControl("div");
                HtmlGenericControl drawStyleContentContainer = new HtmlGenericControl("div");
                HtmlGenericControl drawStylePreviewContainer = new HtmlGenericControl("div");

                // add container IDs
                drawStyleContainer.ID = "drawingStyleContainer";
                drawStyleTitleContainer.ID = "drawingStyleTitleContainer";
                drawStyleTitle.ID = "drawingStyleTitleDiv";
                drawStyleContentContainer.ID = "drawingStyleContentContainer";
                drawStylePreviewContainer.ID = "drawingStylePreviewContainer";

                //add class to container
                drawStyleContainer.Attributes.Add("class", "drawingStyleContainer");
                drawStyleTitleContainer.Attributes.Add("class", "drawingStyleTitleContainer");
                drawStyleContentContainer.Attributes.Add("class", "drawingStyleContentContainer");
                drawStylePreviewContainer.Attributes.Add("class", "drawingStylePreviewContainer");
                drawStyleTitle.Attributes.Add("class", "ui-dialog-titlebar ui-widget-header ui-corner-all ui-helper-clearfix");


                // Add Title of Drawing Style
                Label drawStyleTitleSpan = new Label();
                drawStyleTitleSpan.Text = m_drawingStyleHeaderTitle;
                drawStyleTitle.Controls.Add(drawStyleTitleSpan);

                drawStyleTitleContainer.Controls.Add(drawStyleTitle);
                drawStyleContainer.Controls.Add(drawStyleTitleContainer);

                #region Drawing Style Preview
                // add preview container
                drawStyleContainer.Controls.Add(drawStyleContentContainer);

                // create canvas container

                drawStyleContentContainer.Controls.Add(drawStylePreviewContainer);

                // the actual canvas control which has image container
                m_canvasControl = new CanvasControl
                {
                    ID = ID + "_CanvasControl",
                    CanvasCssClass = CanvasCssClass,
                    PreviewContainerCssClass = PreviewContainerCssClass,
                    PreviewImageCssClass = PreviewImageCssClass,
                    LineColour = m_lineColour,
                    LineStyle = m_lineStyle,
                    LineWidth = m_lineWidth,
                    FillColour = m_fillColour,
                    StrokeOpacity = m_strokeOpacity,
                    FillOpacity = m_fillOpacity,
                    FontFamily = m_fontFamily,
                    FontSize = m_fontSize,
                    TextColour = m_textColour,
                    Text = "",
                    InitialPreviewImage = InitialPreviewImage
                };
                drawStylePreviewContainer.Controls.Add(m_canvasControl); //needs to be added after cavasContainer so the other elemnets are layered upon it

                Controls.Add(drawStyleContainer);
                #endregion
                #endregion

                #region Draw Styles Pickers
                // Line Colour Picker
                m_lineColourPicker = new ColourPickerControl
                {
                    ID = ID + "_LineColourPickerControl",
                    LabelText = GetTextFromResources(m_lineColourLabel, "LayersAdmin_DrawingStyles_LineColour", "Line"),
                    Value = m_lineColour,
                    ShowHexField = m_showHexColour
                };

                // Fill Colour Picker
                m_fillColourPicker = new ColourPickerControl
                {
                    ID = ID + "_FillColourPickerControl",
                    LabelText = GetTextFromResources(m_fillColourLabel, "LayersAdmin_DrawingStyles_FillColour", "Fill"),
                    Value = m_fillColour,
                    ShowHexField = m_showHexColour
                };
                AddPickerContainer(drawStyleContentContainer, "colourPickerContainer", m_lineColourPicker, m_fillColourPicker, "colourPicker");

                // Load the line style icons for the LineStyle Picker
                Pattern[] linePatterns = null;

                // When no dash styles are configured, linePatterns stays null and the picker
                // receives no icons.
                if (m_lineDashImages != null)
                {
                    // -- Need to convert Dictionary obj to Array obj
                    linePatterns = new Pattern[m_lineDashImages.Count];
                    int i = 0;
                    foreach (string icon in m_lineDashImages.Keys)
                    {
                        linePatterns[i] = new Pattern()
                        {
                            Url = m_lineDashImages[icon].imageUrl,
                            Name = EscapeInvalidJavascriptChars(m_lineDashImages[icon].name)
                        };
                        i++;
                    }
                }

                // set up line style picker
                m_lineStylePatternPicker = new PatternPickerControl
                {
                    ID = ID + "_LineStylePatternPickerControl",
                    Value = m_lineStyleImageUrl,
                    Icons = linePatterns,
                    LabelText = GetTextFromResources(m_lineStyleLabel, "LayerAdmin_DrawingStyles_LineStyle", "Line Style")
                };

                // setup point style picker
                m_pointStylePatternPicker = new PatternPickerControl
                {
                    ID = ID + "_PointStylePatternPickerControl",
                    Value = m_pointStyle.GetImageUrl(),
                    Icons = GetIcons(),
                    LabelText = GetTextFromResources(m_pointStyleLabel, "LayerAdmin_DrawingStyles_PointStyle", "Pin")
                };

                AddPickerContainer(drawStyleContentContainer, "patternPickerContainer", m_lineStylePatternPicker, m_pointStylePatternPicker, "patternPicker");
                #endregion

                // The dialog opens as transparent if either opacity is below 1. For example, fill
                // 0.5 with stroke 1 checks Transparent, while 1 and 1 checks Opaque.
                bool transparent = false;
                if ((m_fillOpacity < 1) || (m_strokeOpacity < 1)) transparent = true;

                HtmlGenericControl transparentOptionsFieldSet = new HtmlGenericControl("fieldset");
                transparentOptionsFieldSet.Attributes.Add("class", "transparentOptionsContainer");
                HtmlGenericControl transparentOptionsLegend = new HtmlGenericControl("legend");
                transparentOptionsLegend.Attributes.Add("class", "transparentOptionsLegend");
                transparentOptionsLegend.InnerHtml = m_transparentOptionLegendText;

                transparentOptionsFieldSet.Controls.Add(transparentOptionsLegend);

                //Add the transparnt/opaque radio button options
                string transparentLbl = GetTextFromResources(m_transparentLabel, "UI_DrawingDialog_Transparent_Label", "Transparent");
                string opaqueLbl = GetTextFromResources(m_opaqueLabel, "UI_DrawingDialog_Opaque_Label", "Opaque");

                // Both radio buttons share GroupName "transparency", so exactly one is checked.
                RadioButton buttonTransparent = new RadioButton
                {
                    ID = "Transparent",
                    Text = transparentLbl,
                    GroupName = "transparency"
                };

                RadioButton buttonOpaque = new RadioButton
                {
                    ID = "Opaque",
                    Text = opaqueLbl,
                    GroupName = "transparency"
                };

                if (transparent) buttonTransparent.Checked = true;
                else buttonOpaque.Checked = true;

                // The value attributes carry the strings "true" and "false" for the client to read
                // as the selected transparency.
                buttonTransparent.Attributes.Add("value", "true");
                buttonOpaque.Attributes.Add("value", "false");

                transparentOptionsFieldSet.Controls.Add(buttonTransparent);
                transparentOptionsFieldSet.Controls.Add(buttonOpaque);
                //Add the transparent radiobuttons to the drawing style content container
                drawStyleContentContainer.Controls.Add(transparentOptionsFieldSet);
                #region Text Style Container

                // Create div elements
                HtmlGenericControl textStyleContainer = new HtmlGenericControl("div");
                HtmlGenericControl textStyleTitleContainer = new HtmlGenericControl("div");
                HtmlGenericControl textStyleTitle = new HtmlGenericControl("div");
                HtmlGenericControl textStyleContentContainer = new HtmlGenericControl("div");


                // Add the ID's
                textStyleContainer.ID = "textStyleContainer";
                textStyleTitleContainer.ID = "textStyleTitleContainer";
                textStyleContentContainer.ID = "textStyleContentContainer";
                textStyleTitle.ID = "textStyleTitleDiv";

                // Add the css classes
                textStyleContainer.Attributes.Add("class", "textStyleContainer hidden");
                textStyleTitleContainer.Attributes.Add("class", "drawingStyleTitleContainer");
                textStyleContentContainer.Attributes.Add("class", "drawingStyleContentContainer");
                textStyleTitle.Attributes.Add("class", "ui-dialog-titlebar ui-widget-header ui-corner-all ui-helper-clearfix");

                // Add the Text Style Title
                Label textStyleTitleSpan = new Label();
                textStyleTitleSpan.Text = m_textStyleHeaderTitle;
                textStyleTitle.Controls.Add(textStyleTitleSpan);

                // Add Titles
                textStyleTitleContainer.Controls.Add(textStyleTitle);
                textStyleContainer.Controls.Add(textStyleTitleContainer);
                textStyleContainer.Controls.Add(textStyleContentContainer);


                #region Text Style Preview
                // the canvas control which has image container
                m_textCanvasControl = new CanvasControl
                {
                    ID = ID + "_textCanvasControl",
                    CanvasCssClass = CanvasCssClass,
                    PreviewContainerCssClass = PreviewContainerCssClass,
                    PreviewImageCssClass = PreviewImageCssClass,
                    LineColour = "#FFFFFF",
                    LineStyle = m_lineStyle,
                    LineWidth = m_lineWidth,
                    FillColour = "#FFFFFF",
                    StrokeOpacity = m_strokeOpacity,
                    FillOpacity = m_fillOpacity,
                    FontFamily = m_fontFamily,
                    FontSize = m_fontSize,
                    TextColour = m_textColour,
                    Text = GetTextFromResources(null, "LayersAdmin_DrawingStyles_SampleText", "Sample Text"),
                    InitialPreviewImage = InitialPreviewImage
                };

                HtmlGenericControl textStylePreviewContainer = new HtmlGenericControl("div");
                textStylePreviewContainer.ID = "textStylePreviewContainer";
                textStylePreviewContainer.Attributes.Add("class", "textStylePreviewContainer");
                textStylePreviewContainer.Controls.Add(m_textCanvasControl);

                textStyleContentContainer.Controls.Add(textStylePreviewContainer);
                #endregion

                HtmlGenericControl textColourPicker = new HtmlGenericControl("div");
                textColourPicker.ID = "textColourPicker";
                textColourPicker.Attributes.Add("class", "drawStylecommonContainer");

                m_textColourPicker = new ColourPickerControl
                {
                    ID = ID + "_TextColourPickerControl",
                    LabelText = "",
                    Value = m_textColour,
                    ShowHexField = m_showHexColour
                };
                textStyleContentContainer.Controls.Add(textStylePreviewContainer);
                textStyleContentContainer.Controls.Add(textColourPicker);

                HtmlGenericControl textSizePicker = new HtmlGenericControl("div");
                System.Web.UI.WebControls.Button buttonDecreaseTextSize = new System.Web.UI.WebControls.Button
                {
                    ID = "decreaseTextSize",
                    Text = "A-"
                };
                buttonDecreaseTextSize.Attributes.Add("class", "textSizeButtons");

                System.Web.UI.WebControls.Button buttonIncreaseTextSize = new System.Web.UI.WebControls.Button
                {
                    ID = "increaseTextSize",
                    Text = "A+"
                };
                buttonIncreaseTextSize.Attributes.Add("class", "textSizeButtons");

                textSizePicker.Controls.Add(buttonDecreaseTextSize);
                textSizePicker.Controls.Add(buttonIncreaseTextSize);
                // This nests the text colour picker and the A-/A+ size buttons as a left and right
                // pair inside the textColourPicker div.
                AddPickerContainer(textColourPicker, "drawStylecommonContainer", m_textColourPicker, textSizePicker, "textColourPicker1");

                HtmlGenericControl textAreaContainer = new HtmlGenericControl("div");


                // This label is bound by ID to the multi-line text box below, which holds the text
                // placed by the draw text tool.
                Label labelForTextArea = new Label
                {
                    AssociatedControlID = "inputTextSource",
                    CssClass = "drawTextAreaLabel",
                    Text = TextInputLabel
                };

                TextBox inputForTextArea = new TextBox
                {
                    ID = "inputTextSource",
                    Text = GetTextFromResources(null, "LayersAdmin_DrawingStyles_SampleText", "Sample Text"),
                    TextMode = TextBoxMode.MultiLine
                };
                inputForTextArea.Attributes.Add("class", "drawTextArea");

                textAreaContainer.Controls.Add(labelForTextArea);
                textAreaContainer.Controls.Add(inputForTextArea);
                textStyleContentContainer.Controls.Add(textAreaContainer);


                Controls.Add(textStyleContainer);
                #endregion
            }
		}

		/// <summary>
		/// Adds one OpenLayers control per drawing tool to the map. Each ID is prefixed with this
		/// dialog's ID, so the controls are tied to this dialog and do not clash with another
		/// dialog on the page.
		/// </summary>
		void AddDrawingControls()
		{
			// Without the map, no OpenLayers controls are registered.
			Map map = ReallyFindControl(Page.Controls, MapId) as Map;
			if (map != null)
			{
				OLDrawPolygon olDrawPolygon = new OLDrawPolygon();
				olDrawPolygon.ID = string.Format("{0}_drawPolygon", ID);
				olDrawPolygon.ScriptContentPlaceHolder = map.ScriptContentPlaceHolder;
				map.AddOLControl(olDrawPolygon);

				OLDrawPoint olDrawPoint = new OLDrawPoint();
				olDrawPoint.ID = string.Format("{0}_drawPoint", ID);
				olDrawPoint.ScriptContentPlaceHolder = map.ScriptContentPlaceHolder;
				map.AddOLControl(olDrawPoint);

				OLDrawLine olDrawLine = new OLDrawLine();
				olDrawLine.ID = string.Format("{0}_drawLine", ID);
				olDrawLine.ScriptContentPlaceHolder = map.ScriptContentPlaceHolder;
				map.AddOLControl(olDrawLine);

				OLDrawText olDrawText = new OLDrawText();
				olDrawText.ID = string.Format("{0}_drawText", ID);
				olDrawText.ScriptContentPlaceHolder = map.ScriptContentPlaceHolder;
				map.AddOLControl(olDrawText);

				// A circle is drawn with a regular polygon control set to the circle shape. There
				// is no separate circle control.
				OLRegularPolygon olDrawCircle = new OLRegularPolygon();
				olDrawCircle.ID = string.Format("{0}_drawCircle", ID);
				olDrawCircle.Shape = RegularPolygonShape.circle;
				olDrawCircle.ScriptContentPlaceHolder = map.ScriptContentPlaceHolder;
				map.AddOLControl(olDrawCircle);

				// add the modify feature control
				OLModifyFeature olModifyFeature = new OLModifyFeature();
				olModifyFeature.ID = string.Format("{0}_modifyFeature", ID);
				olModifyFeature.CssClass = "drawLine";
				// Both the virtual vertex style and the render intent use the name "virtual".
				olModifyFeature.VirtualStyleName = "virtual";
				olModifyFeature.VertextRenderIntentName = "virtual";
				// The modify control is standalone, attaches to layer events, and is created with
				// toggle:false.
				olModifyFeature.Standalone = true;
				olModifyFeature.AttachToLayerEvents = true;
				olModifyFeature.Options = "toggle:false";
				olModifyFeature.ScriptContentPlaceHolder = map.ScriptContentPlaceHolder;
				map.AddOLControl(olModifyFeature);
			}
		}
		/// <summary>
		/// Places two controls side by side in a new div, which is given the ID pickerName and the
		/// CSS class containerCssClass. The left control goes in controlsetL and the right in
		/// controlsetR. A null control still leaves its empty side div in place, which keeps the
		/// layout.
		/// </summary>
		private void AddPickerContainer(Control parentControl, string containerCssClass, Control leftControl, Control rightControl, string pickerName)
		{
			//Add the line Colour Picker to the Control Tree
			HtmlGenericControl drawStylecommonContainer = new HtmlGenericControl("div") { ID = pickerName };
			drawStylecommonContainer.Attributes.Add("class", containerCssClass);
			parentControl.Controls.Add(drawStylecommonContainer);
			// Create on left
			HtmlGenericControl controlSetL = new HtmlGenericControl("div");
			controlSetL.Attributes.Add("class", "controlsetL");
			drawStylecommonContainer.Controls.Add(controlSetL);

			if (leftControl != null)
			{
				controlSetL.Controls.Add(leftControl);
			}

			// Create on right
			HtmlGenericControl controlSetR = new HtmlGenericControl("div");
			controlSetR.Attributes.Add("class", "controlsetR");
			drawStylecommonContainer.Controls.Add(controlSetR);

			if (rightControl != null)
			{
				controlSetR.Controls.Add(rightControl);
			}


		}
		/// <summary>
		/// Turns every configured icon into a point style pattern, keeping its size and escaping
		/// its name for script.
		/// </summary>
		Pattern[] GetIcons()
		{
			List<Pattern> list = new List<Pattern>();
			ImageInfo[] icons = ConfigurationManager.GetIcons() ?? new ImageInfo[0];

			foreach (ImageInfo icon in icons)
			{
				list.Add(new Pattern
				{
					Url = icon.GetImageUrl(),
					Name = EscapeInvalidJavascriptChars(icon.ImageName),
					Width = icon.Width,
					Height = icon.Height
				});
			}
			return list.ToArray();
		}

		/// <summary>
		/// Font sizes are looked up per map name, so this relies on the map control being found by
		/// MapId.
		/// </summary>
		private int[] GetFontSizes()
		{
			var configConnector = Talbenor.Configuration.Util.Utilities.GetConfigConnector();
			Talbenor.Web.UI.OpenLayers.Map map = (Map)ReallyFindControl(Page.Controls, MapId);
			return configConnector.GetMapFontSizes(map.MapName);
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets/sets a CSS class name for the circle radius input container.
		/// </summary>
		public String CircleRadiusContainerCssClass
		{
			get { return m_circleRadiusContainerCssClass; }
			set { m_circleRadiusContainerCssClass = value; }
		}
		/// <summary>
		/// Gets/sets a CSS class name to control the look of the drawing controls' container.
		/// </summary>
		public String DrawingControlsContainerCssClass
		{
			get { return m_drawingControlsContainerCssClass; }
			set { m_drawingControlsContainerCssClass = value; }
		}

		/// <summary>
		/// Gets/sets a CSS class name to control the look of the edit controls' container.
		/// </summary>
		public String EditControlsContainerCssClass
		{
			get { return m_editControlsContainerCssClass; }
			set { m_editControlsContainerCssClass = value; }
		}

		/// <summary>
		/// Gets/sets a image URL for the select feature image
		/// </summary>
		public String SelectFeatureImage
		{
			get { return m_selectFeatureImage; }
			set { m_selectFeatureImage = value; }
		}

		/// <summary>
		/// Gets/sets a image URL for the delete feature image
		/// </summary>
		public String DeleteFeatureImage
		{
			get { return m_deleteFeatureImage; }
			set { m_deleteFeatureImage = value; }
		}

		/// <summary>
		/// Gets/sets a image URL for the delete all image
		/// </summary>
		public String DeleteAllImage
		{
			get { return m_deleteAllImage; }
			set { m_deleteAllImage = value; }
		}

		/// <summary>
		/// Gets/sets the title of the Drawing Style panel header
		/// </summary>
		public String DrawingStyleHeaderTitle
		{
			get { return m_drawingStyleHeaderTitle; }
			set { m_drawingStyleHeaderTitle = value; }
		}
		/// <summary>
		/// Gets/sets the title of the Text Style panel header
		/// </summary>
		public String TextStyleHeaderTitle
		{
			get { return m_textStyleHeaderTitle; }
			set { m_textStyleHeaderTitle = value; }
		}

		/// <summary>
		/// Gets/sets a CSS class name to control the look of the drawing style preview container.
		/// </summary>
		public String PreviewContainerCssClass
		{
			get { return m_previewContainerCssClass; }
			set { m_previewContainerCssClass = value; }
		}

		/// <summary>
		/// Gets/sets a CSS class name to control the look the preview image.
		/// </summary>
		public String PreviewImageCssClass
		{
			get { return m_previewImageCssClass; }
			set { m_previewImageCssClass = value; }
		}

		/// <summary>
		/// Gets/sets the initial image URL to show in the drawing style preview container.
		/// </summary>
		public String InitialPreviewImage { get; set; }

		/// <summary>
		/// Gets/sets a CSS class name to control the look the canvas element.
		/// </summary>
		public String CanvasCssClass
		{
			get { return m_canvasCssClass; }
			set { m_canvasCssClass = value; }
		}

		/// <summary>
		/// Gets/sets the value of the label title for the line colour control.
		/// </summary>
		public String LineColourLabel
		{
			get { return m_lineColourLabel; }
			set { m_lineColourLabel = value; }
		}

		/// <summary>
		/// Gets/sets the value of the label title for the fill colour control.
		/// </summary>
		public String FillColourLabel
		{
			get { return m_fillColourLabel; }
			set { m_fillColourLabel = value; }
		}

		/// <summary>
		/// Gets/sets the value of the note label title for the line style pattern control.
		/// </summary>
		public String LineStyleLabel
		{
			get { return m_lineStyleLabel; }
			set { m_lineStyleLabel = value; }
		}

		/// <summary>
		/// Gets/sets the value of the note label title for the point style pattern control.
		/// </summary>
		public String PointStyleLabel
		{
			get { return m_pointStyleLabel; }
			set { m_pointStyleLabel = value; }
		}

		/// <summary>
		/// Gets/sets a CSS class name to control the look the radio buttons.
		/// </summary>
		public String RadioButtonCssClass
		{
			get { return m_radioButtonCssClass; }
			set { m_radioButtonCssClass = value; }
		}

		/// <summary>
		/// Gets/sets the label for the transparent radio button
		/// </summary>
		public String TransparentLabel
		{
			get { return m_transparentLabel; }
			set { m_transparentLabel = value; }
		}

		/// <summary>
		/// Gets/sets the label for the opaque radio button
		/// </summary>
		public String OpacqueLabel
		{
			get { return m_opaqueLabel; }
			set { m_opaqueLabel = value; }
		}

		/// <summary>
		/// Gets/sets the value of the text to be displayed for the Draw Circle Help Text.
		/// </summary>
		public String DrawCircleHelpTex
		{
			get { return m_drawCircleHelpTex; }
			set { m_drawCircleHelpTex = value; }
		}

		/// <summary>
		/// Gets/sets whether the circle radius input is shown
		/// </summary>
		public bool ShowCirlceRadiusInputOption
		{
            get { return m_showCirlceRadiusInputOption; }
			set { m_showCirlceRadiusInputOption = value; }
		}
		/// <summary>
		/// Gets/sets the value of whether the Colour Pickers should show the Hex/Web colour fields.
		/// </summary>
		public bool ShowHexColour
		{
			get { return m_showHexColour; }
			set { m_showHexColour = value; }
		}

		/// <summary>
		/// Gets/sets the value of the text to be displayed inside the Drawing Controls Legend in the DrawingDialog.
		/// </summary>
		public String DrawingControlsLegendText
		{
			get { return m_drawingControlsLegendText; }
			set { m_drawingControlsLegendText = value; }
		}

		/// <summary>
		/// Gets/sets the value of the text to be displayed inside the Transparency Controls Legend in the DrawingDialog.
		/// </summary>
		public String TransparentOptionLegendText
		{
			get { return m_transparentOptionLegendText; }
			set { m_transparentOptionLegendText = value; }
		}
		/// <summary>
		/// Gets/sets the label to be used as the label of the text input, when placing text
		/// </summary>
		public String TextInputLabel { get; set; }

		/// <summary>
		/// Gets/sets the value of the text to be displayed for the Draw Polygon Text in the DrawingDialog.
		/// </summary>
		public String DrawPolygonText
		{
			get { return m_drawPolygonText; }
			set { m_drawPolygonText = value; }
		}

		/// <summary>
		/// Gets/sets the value of the text to be displayed for the Draw Line Text in the DrawingDialog.
		/// </summary>
		public String DrawLineText
		{
			get { return m_drawLineText; }
			set { m_drawLineText = value; }
		}

		/// <summary>
		/// Gets/sets the value of the text to be displayed for the Draw Point Text in the DrawingDialog.
		/// </summary>
		public String DrawPointText
		{
			get { return m_drawPointText; }
			set { m_drawPointText = value; }
		}

		/// <summary>
		/// Gets/sets the value of the text to be displayed for the Draw Circle Text in the DrawingDialog.
		/// </summary>
		public String DrawCircleText
		{
			get { return m_drawCircleText; }
			set { m_drawCircleText = value; }
		}

		/// <summary>
		/// Gets/sets the value of the text to be displayed for the Draw Text Text in the DrawingDialog.
		/// </summary>
		public String DrawTextText
		{
			get { return m_drawTextText; }
			set { m_drawTextText = value; }
		}

		/// <summary>
		/// Gets/sets the value of the text to be displayed for the Select Feature Text in the DrawingDialog.
		/// </summary>
		public String SelectFeatureText
		{
			get { return m_selectFeatureText; }
			set { m_selectFeatureText = value; }
		}

		/// <summary>
		/// Gets/sets the value of the text to be displayed for the Delete Selected Feature Text in the DrawingDialog.
		/// </summary>
		public String DeleteSelectedFeatureText
		{
			get { return m_deleteSelectedFeatureText; }
			set { m_deleteSelectedFeatureText = value; }
		}

		/// <summary>
		/// Gets/sets the value of the text to be displayed inside the Save button.
		/// </summary>
		public string SaveButtonText { get; set; }

		/// <summary>
		/// Gets/sets the value of the text to be displayed while a drawing is being saved.
		/// </summary>
		public string SavingText { get; set; }

		/// <summary>
		/// Gets/sets the value of the text to be displayed when a drawing has been successfully saved.
		/// </summary>
		public string SaveSuccessText { get; set; }

		/// <summary>
		/// Gets/sets the value of the text to be displayed when there is a saving error.
		/// </summary>
		public string SaveFailedText { get; set; }

		/// <summary>
		/// Gets/sets the URL of the web service used to perform the features' saves.
		/// </summary>
		public string DrawingServiceUrl { get; set; }
		#endregion

	}
}
