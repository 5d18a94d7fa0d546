/*
 * Builds the admin editor for one drawing style. OnInit loads the stored settings for the map,
 * intent and style type into the control's properties. CreateChildControls turns those properties
 * into a canvas preview, colour and pattern pickers and sliders inside the base class's content
 * container. GetConfig then emits a script object literal that names each child control by ID,
 * alongside the current values, the dash styles and the icons. GetConfig and AddAdditionalControls
 * read child control fields, so CreateChildControls must already have run with the same
 * ShowPinControl and ShowTextControls values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using Talbenor.Configuration;
using Talbenor.Configuration.Configuration;
using Talbenor.Configuration.Configuration.Exceptions;
using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Util;
using Talbenor.Web.UI.Controls.Drawing;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Data;

namespace Talbenor.Web.UI.Controls.Admin.Styles
{
	/// <summary>
	/// StyleControl control is used within the admin which allows users to edit drawing styles.
	/// </summary>
	public sealed class StyleControl : StyleControlBase, INamingContainer
	{
		private string m_previewContainerCssClass;
		private string m_previewImageCssClass;
		private string m_canvasCssClass;
		private string m_radioButtonCssClass;
		private string m_pointStyleCssClass;
		private string m_lineStyleCssClass;
		private string m_lineColourCssClass;
		private string m_fillColourCssClass;
		/// <summary>
		/// Child controls created in CreateChildControls; each one's ID is written into the
		/// GetConfig literal as Talbenor.&lt;ID&gt;.
		/// </summary>
		private CanvasControl m_canvasControl;
		private ColourPickerControl m_lineColourPicker;
		private ColourPickerControl m_fillColourPicker;
		private PatternPickerControl m_lineStylePatternPicker;
		private PatternPickerControl m_pointStylePatternPicker;
		private SliderControl m_strokeTransparencySlider;
		private SliderControl m_fillTransparencySlider;
		private SliderControl m_lineWidthSlider;
		private HtmlGenericControl m_updateButton;
		/// <summary>
		/// Created only when text controls are shown, unlike the point radius slider below, which
		/// is always built.
		/// </summary>
		private ColourPickerControl m_fontColourPicker;
		private SliderControl m_fontSizeSlider;
		private SliderControl m_pointRadiusSlider;
		private string m_lineColourLabel;
		private string m_fillColourLabel;
		private string m_lineStyleLabel;
		private string m_pointStyleLabel;
		private string m_transparentLabel;
		private string m_opaqueLabel;
		private string m_updateButtonText;
		/// <summary>
		/// Step shared by the stroke and fill opacity sliders; over their 0 to 1 range the default
		/// 0.1 gives eleven positions.
		/// </summary>
		private double m_step = 0.1;
		/// <summary>
		/// Line width slider bounds and step; the defaults give widths 1 to 11 in steps of 1.
		/// </summary>
		private int m_minLineWidth = 1;
		private int m_maxLineWidth = 11;
		private int m_lineWidthStep = 1;
		/// <summary>
		/// Font size bounds; replaced by the smallest and largest configured size whenever the text
		/// controls are built.
		/// </summary>
		private int m_minFontSize = 10;
		private int m_maxFontSize = 60;
		/// <summary>
		/// Upper end of the point radius slider, which always starts at 0 and moves in steps of 1.
		/// </summary>
		private int m_maxPointRadius = 5;
		private string m_pointRadiusLabel;
		private IntentTypeEnum m_intentName;
		private string m_lineColour;
		private LineDashStyle m_lineStyle;
		/// <summary>
		/// Image URL of the stored line style, used as the line style picker's starting value.
		/// </summary>
		private string m_lineStyleImageUrl;
		private string m_fillColour;
		private ImageInfo m_pointStyle;
		private int m_lineWidth = 1;
		private bool m_showHexColour;
		private double m_strokeOpacity;
		private double m_fillOpacity;
		private string m_text;
		private string m_textColour;
		private string m_fontFamily;
		private int m_fontSize;
		private int m_pointRadius;
		/// <summary>
		/// Both default to true, so the pin picker and the text colour and font size controls are
		/// built unless turned off before CreateChildControls.
		/// </summary>
		private bool m_showTextControls = true;
		private bool m_showPinControl = true;
		/// <summary>
		/// Dash styles available for the map, filled in OnInit; they supply both the line style
		/// picker's patterns and the lineDashStyles array in GetConfig.
		/// </summary>
		private Dictionary<string, LineDashStyle> m_lineDashImages;
		private StyleTypeEnum m_styleType;
		private bool m_showSeparator;

		/// <summary>
		/// Default Constructor
		/// </summary>
		public StyleControl()
		{
			// control class name
			this.ControlClass = "Talbenor.UI.Admin.Styles.StyleControl";

			// add the picker scripts
			ControlScriptCollection.Add("Talbenor.PatternPicker.js", "Talbenor.Web.UI.Script.Talbenor.PatternPicker.js");

			// now add the StyleControl script
            ControlScriptCollection.Add("StyleControl.js", "Talbenor.Web.UI.Controls.Admin.Styles.Resources.StyleControl.js");

			#region TextResources

			// add loading text
			LoadingText = GetTextFromResources("", "LayersAdmin_Saving_Text", "Saving");

			// add save success texts - comes from base
			UpdateSuccessText = GetTextFromResources(UpdateSuccessText, "LayersAdmin_DrawingStyle_Update_Success_Text", "style updated successfully");

			// add save failed texts - comes from base
			UpdateFailedText = GetTextFromResources(UpdateFailedText, "LayersAdmin_DrawingStyle_Update_Failed_Text", "style update failed");

			#endregion // TextResources
		}

		/// <summary>
		/// Gets the configuration.
		/// </summary>
		public override string GetConfig()
		{
			// Appends this control's settings to the base config as a script object literal. The
			// invariant culture keeps the opacities written with a dot, so 0.5 stays 0.5 in script
			// rather than 0,5 under a comma-decimal culture.
			// Reads the child control IDs, so it must run after CreateChildControls. lineWidth is
			// written twice ({6} and {15}) with the same value. {22} supplies its own leading
			// comma or nothing, which keeps the literal valid when no extra controls are shown.
			return base.GetConfig() + ", " + String.Format(CultureInfo.InvariantCulture.NumberFormat,
			"canvasControl: Talbenor.{0}, lineColourControl: Talbenor.{1},fillColourControl:Talbenor.{2}, lineStyleControl: Talbenor.{3}, strokeTransparencySlider:Talbenor.{4}, lineWidthSlider:Talbenor.{5}, lineWidth:{6}, fillTransparencySlider: Talbenor.{7}, intent: {8}, lineStyle: {9},strokeOpacity: {10},fillOpacity: {11},lineColour: {12}, fillColour: {13}, pointStyle: {14}, lineWidth: {15}, styleMapId: {16}, styleType:{17},lineDashStyles:{18}, icons:{19},pointRadiusSlider:Talbenor.{20},mapName:{21} {22}",
			m_canvasControl.ID, m_lineColourPicker.ID, m_fillColourPicker.ID, m_lineStylePatternPicker.ID, m_strokeTransparencySlider.ID, m_lineWidthSlider.ID, LineWidth, m_fillTransparencySlider.ID, GetJsonString(IntentName.ToString().ToLower()), LineStyle != null ? LineStyle.ToJSON() : "null",
			StrokeOpacity, FillOpacity, GetJsonString(LineColour), GetJsonString(FillColour), PointStyle == null ? "null" : GetJsonString(PointStyle.FileName), LineWidth, StyleMapId, GetJsonString(StyleType.ToString()), GetLineDashStyles(), GetAllIcons(), m_pointRadiusSlider.ID, "'" + EscapeInvalidJavascriptChars(MapName) + "'", AddAdditionalControls());
		}

		#region Overrides
		/// <summary>
		/// Raises the Init event.
		/// </summary>
		/// <param name="e">An EventArgs that contains the Init event data.</param>
		protected override void OnInit(EventArgs e)
		{
			// Base init runs first; the lookup below then replaces any style values assigned to
			// these properties before this point, such as from markup.
			base.OnInit(e);
			DefaultStyleSettings styleSettings = null;
			try
			{
				// Settings are chosen by map, intent and style type; if the lookup raises
				// NoMapsException, a new DefaultStyleSettings is used instead, so the control
				// still builds from whatever values that type holds.
				styleSettings = ConfigurationManager.GetAllStylesByMapNameAndIntent(MapName, m_intentName, m_styleType);
			}
			catch (NoMapsException)
			{
				styleSettings = new DefaultStyleSettings();
			}

			// Copied into the properties so that CreateChildControls, which reads them, starts
			// every picker and slider at the stored values.
			LineStyle = styleSettings.LineStyle;
			m_lineStyleImageUrl = styleSettings.LineStyleImage;
			StrokeOpacity = styleSettings.StrokeOpacity;
			FillOpacity = styleSettings.FillOpacity;
			LineColour = styleSettings.LineColour;
			FillColour = styleSettings.FillColour;
			PointStyle = styleSettings.PointStyle;
			LineWidth = styleSettings.LineWidth;
			StyleMapId = styleSettings.StyleMapId;
			TextColour = styleSettings.TextColour;
			FontFamily = styleSettings.FontFamily;
			FontSize = styleSettings.FontSize;
			PointRadius = styleSettings.PointRadius;


			m_lineDashImages = styleSettings.AvailableLineDashStyles;

		}

		/// <summary>
		/// Serialises every available dash style into a script array literal through its ToJSON, or
		/// writes the word null when there are none. Two styles A and B give [A,B].
		/// </summary>
		private string GetLineDashStyles()
		{
			StringBuilder sb = new StringBuilder();

			if (m_lineDashImages != null && m_lineDashImages.Count > 0)
			{
				sb.Append("[");

				foreach (string key in m_lineDashImages.Keys)
				{
					LineDashStyle lineStyle = m_lineDashImages[key];
					sb.AppendFormat("{0},", lineStyle.ToJSON());
				}

				// Each entry is written with a trailing comma, so the last comma is trimmed before
				// the array is closed.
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
		/// Builds the icons array for GetConfig from the configured icons, or writes null when none
		/// are configured. An entry with an empty file, zero size and id -1 always comes first, so
		/// three configured icons yield four entries.
		/// </summary>
		private string GetAllIcons()
		{
			StringBuilder sb = new StringBuilder();

			ImageInfo[] imageInfo = Talbenor.Configuration.ConfigurationManager.GetIcons();

			if (imageInfo != null && imageInfo.Length > 0)
			{
				sb.Append("[");
				sb.Append("{ file:'', height:0, width:0, offsetx:0, offsety:0, id:-1 },");

				foreach (ImageInfo info in imageInfo)
					sb.AppendFormat("{0},", info.ToJSON());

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
		/// Turns each configured icon into a Pattern for the point style picker, carrying its image
		/// URL, escaped name and size; unlike GetAllIcons, no leading empty entry is added.
		/// </summary>
		private Pattern[] GetIcons()
		{
			List<Pattern> patterns = new List<Pattern>();
			
			ImageInfo[] imageInfo = Talbenor.Configuration.ConfigurationManager.GetIcons();
			
			foreach(ImageInfo info in imageInfo)
			{
				patterns.Add(new Pattern{Url = info.GetImageUrl(), Name = EscapeInvalidJavascriptChars(info.ImageName), Width = info.Width, Height= info.Height});
			}

			return patterns.ToArray();
		}
		/// <summary>
		/// Returns the AttributeValue of the row whose AttributeName matches attributeName ignoring
		/// case, or defaultValue when no row matches. Every row is scanned, so with duplicates the
		/// last match wins: rows colour=red and Colour=blue, looked up with colour, return blue.
		/// </summary>
		private string GetValueFromTable(DataTable styleTable, string attributeName, string defaultValue)
		{
			string result = defaultValue;
			foreach (DataRow row in styleTable.Rows)
			{
				if (row["AttributeName"].ToString().ToLower() == attributeName.ToLower())
				{
					result = row["AttributeValue"].ToString();
				}
			}
			return result;
		}

		/// <summary>
		/// Returns colour unchanged when it is a # followed by three to six hex digits. Otherwise
		/// it is treated as a colour name and rebuilt as #RRGGBB from that colour's components, so
		/// red becomes #FF0000; a name Color.FromName does not know has zero components and so
		/// gives #000000.
		/// </summary>
		private string CheckColour(string colour)
		{
			Regex hexRegEx = new Regex("^\\#[0-9A-Fa-f]{3,6}$");

			if (!hexRegEx.IsMatch(colour))
			{
				Color c = Color.FromName(colour);
				colour = string.Format("#{0:X2}{1:X2}{2:X2}", c.R, c.G, c.B);
			}

			return colour;
		}

		/// <summary>
		/// Creates child controls to be added to the control's content collection.
		/// </summary>
		protected override void CreateChildControls()
		{
			// The base creates the title and content containers first; ContentContainer is null
			// until then, so every Add below depends on this call.
			base.CreateChildControls();

			// add a place holder for registered script 
			PlaceHolder scriptPlaceHolder = new PlaceHolder();
			scriptPlaceHolder.ID = "ScriptPlaceHolder";
			this.Controls.Add(scriptPlaceHolder);

			// canvas config connector
			IDBConfigReader config = Utilities.GetConfigConnector();

			// canvas control
			m_canvasControl = new CanvasControl();
			// Every child ID is this control's ID plus a fixed suffix, and GetConfig writes these
			// IDs into its literal, so changing a suffix changes the names there too.
			m_canvasControl.ID = this.ID + "_CanvasControl";
			m_canvasControl.CanvasCssClass = CanvasCssClass;
			m_canvasControl.PreviewContainerCssClass = PreviewContainerCssClass;
			m_canvasControl.PreviewImageCssClass = PreviewImageCssClass;
			m_canvasControl.LineColour = LineColour;
			m_canvasControl.LineStyle = LineStyle;
			m_canvasControl.LineWidth = LineWidth;
			m_canvasControl.FillColour = FillColour;
			m_canvasControl.StrokeOpacity = StrokeOpacity;
			m_canvasControl.FillOpacity = FillOpacity;
			m_canvasControl.FontFamily = FontFamily;
			m_canvasControl.FontSize = FontSize;
			m_canvasControl.TextColour = TextColour;
			// The preview gets sample text only when text controls are on; otherwise its text is
			// empty.
			m_canvasControl.Text = ShowTextControls ? GetTextFromResources(m_text, "LayersAdmin_DrawingStyles_SampleText", "Sample Text") : "";
			
			ContentContainer.Controls.Add(m_canvasControl);

			// line colour picker
			m_lineColourPicker = new ColourPickerControl();
			m_lineColourPicker.CssClass = LineColourCssClass;
			m_lineColourPicker.ID = this.ID + "_LineColourPickerControl";
			m_lineColourPicker.ShowHexField = ShowHexColour;
			m_lineColourPicker.LabelText = GetTextFromResources(m_lineColourLabel, "LayersAdmin_DrawingStyles_LineColour", "Line");
			m_lineColourPicker.Value = LineColour;

			// fill colour picker
			m_fillColourPicker = new ColourPickerControl();
			m_fillColourPicker.CssClass = FillColourCssClass;
			m_fillColourPicker.ID = this.ID + "_FillColourPickerControl";
			m_fillColourPicker.ShowHexField = ShowHexColour;
			m_fillColourPicker.LabelText = GetTextFromResources(m_fillColourLabel, "LayersAdmin_DrawingStyles_FillColour", "Fill");
			m_fillColourPicker.Value = FillColour;

			// line styles control
			Pattern[] linePatterns = null;
			// Builds one Pattern per dash style, in dictionary key order. When OnInit found no
			// dash styles, the picker gets null Icons. Each Name is the escaped image URL, not the
			// key.
			if (m_lineDashImages != null)
			{
				// get number of styles
				linePatterns = new Pattern[m_lineDashImages.Count];

				// allocate patterns
				int count = 0;
				foreach (string key in m_lineDashImages.Keys)
				{
					linePatterns[count] = new Pattern();
					linePatterns[count].Url = m_lineDashImages[key].imageUrl;
					linePatterns[count].Name = EscapeInvalidJavascriptChars(m_lineDashImages[key].imageUrl);
					count++;
				}
			}

			m_lineStylePatternPicker = new PatternPickerControl();
			m_lineStylePatternPicker.CssClass = LineStyleCssClass;
			m_lineStylePatternPicker.ID = this.ID + "_LineStylePatternPickerControl";
			m_lineStylePatternPicker.Value = m_lineStyleImageUrl;
			m_lineStylePatternPicker.Icons = linePatterns;
			m_lineStylePatternPicker.LabelText = GetTextFromResources(m_lineStyleLabel, "LayerAdmin_DrawingStyles_LineStyle", "Line Style");
			// Line style patterns are not updatable icons, while the point style picker below sets
			// this to true.
			m_lineStylePatternPicker.UsesUpdatableIcons = false;

			HtmlGenericControl patternPickerContainer = new HtmlGenericControl("div");
			HtmlGenericControl spacer = new HtmlGenericControl("div");
			spacer.Attributes.Add("class", "spacer");

			// The line colour, fill colour and line style pickers share one div, in that order;
			// the optional pin picker and then the spacer are added to it further down.
			patternPickerContainer.Controls.Add(m_lineColourPicker);
			patternPickerContainer.Controls.Add(m_fillColourPicker);
			patternPickerContainer.Controls.Add(m_lineStylePatternPicker);

			ContentContainer.Controls.Add(patternPickerContainer);

			// insert pin colour picker control - we don't need a hex field for this

			if (m_showPinControl)
			{
				m_pointStylePatternPicker = new PatternPickerControl();
				m_pointStylePatternPicker.CssClass = PointStyleCssClass;
				m_pointStylePatternPicker.ID = this.ID + "_PointStylePatternPickerControl";
				// Starts at the stored pin image URL, or at an empty string when no point style is
				// stored.
				m_pointStylePatternPicker.Value = PointStyle != null ? PointStyle.GetImageUrl() : "";
				m_pointStylePatternPicker.Icons = GetIcons();
				m_pointStylePatternPicker.LabelText = GetTextFromResources(m_pointStyleLabel, "LayerAdmin_DrawingStyles_PointStyle", "Pin");
				m_pointStylePatternPicker.UsesUpdatableIcons = true;
				patternPickerContainer.Controls.Add(m_pointStylePatternPicker);
			}
			// Added after the optional pin picker, so the spacer is always the container's last
			// child.
			patternPickerContainer.Controls.Add(spacer);
			
			// stroke transparency slider control
			HtmlGenericControl sliderStrokeOpacityHeading = new HtmlGenericControl("h3");
			sliderStrokeOpacityHeading.InnerText = GetTextFromResources(null, "LayersAdmin_DrawingStyles_StrokeOpacity", "Stroke Opacity");
			// clear:both keeps each heading below any floated content before it.
			sliderStrokeOpacityHeading.Attributes.Add("style", "clear:both");
			ContentContainer.Controls.Add(sliderStrokeOpacityHeading);
			m_strokeTransparencySlider = new SliderControl();
			m_strokeTransparencySlider.ID = this.ID + "_StrokeTransparencySlider";
			// Opacity runs from 0 to 1 in steps of Step, and the slider starts at the stored
			// stroke opacity.
			m_strokeTransparencySlider.Min = 0.0;
			m_strokeTransparencySlider.Max = 1.0;
			m_strokeTransparencySlider.Step = m_step;
			m_strokeTransparencySlider.LeftLabelCssClass = "leftLabel";
			m_strokeTransparencySlider.RightLabelCssClass = "rightLabel";
			m_strokeTransparencySlider.SliderContainerCssClass = "sliderContainer";
			m_strokeTransparencySlider.CssClass = StyleContainerCssClass;
			m_strokeTransparencySlider.Value = StrokeOpacity;
			m_strokeTransparencySlider.MinLabel = GetTextFromResources(m_transparentLabel, "LayersAdmin_DrawingStyles_Transparent", "Transparent");
			m_strokeTransparencySlider.MaxLabel = GetTextFromResources(m_opaqueLabel, "LayersAdmin_DrawingStyles_Opaque", "Opaque");
			ContentContainer.Controls.Add(m_strokeTransparencySlider);

			// fill transparency slider control
			HtmlGenericControl sliderFillOpacityHeading = new HtmlGenericControl("h3");
			sliderFillOpacityHeading.InnerText = GetTextFromResources(null, "LayersAdmin_DrawingStyles_FillOpacity", "Fill Opacity");
			sliderFillOpacityHeading.Attributes.Add("style", "clear:both");
			ContentContainer.Controls.Add(sliderFillOpacityHeading);
			m_fillTransparencySlider = new SliderControl();
			m_fillTransparencySlider.ID = this.ID + "_FillTransparencySlider";
			// Same range and step as the stroke slider, starting at the stored fill opacity.
			m_fillTransparencySlider.Min = 0.0;
			m_fillTransparencySlider.Max = 1.0;
			m_fillTransparencySlider.Step = m_step;
			m_fillTransparencySlider.LeftLabelCssClass = "leftLabel";
			m_fillTransparencySlider.RightLabelCssClass = "rightLabel";
			m_fillTransparencySlider.SliderContainerCssClass = "sliderContainer";
			m_fillTransparencySlider.CssClass = StyleContainerCssClass;
			m_fillTransparencySlider.Value = FillOpacity;
			m_fillTransparencySlider.MinLabel = GetTextFromResources(m_transparentLabel, "LayersAdmin_DrawingStyles_Transparent", "Transparent");
			m_fillTransparencySlider.MaxLabel = GetTextFromResources(m_opaqueLabel, "LayersAdmin_DrawingStyles_Opaque", "Opaque");
			ContentContainer.Controls.Add(m_fillTransparencySlider);

			//line width slider control
			HtmlGenericControl sliderLineWidthHeading = new HtmlGenericControl("h3");
			sliderLineWidthHeading.InnerText = GetTextFromResources(null, "LayersAdmin_DrawingStyles_LineWidth", "Line Width");
			sliderLineWidthHeading.Attributes.Add("style", "clear:both");
			ContentContainer.Controls.Add(sliderLineWidthHeading);
			m_lineWidthSlider = new SliderControl();
			m_lineWidthSlider.ID = this.ID + "_LineWidthSlider";
			m_lineWidthSlider.LeftLabelCssClass = "leftLabel";
			m_lineWidthSlider.RightLabelCssClass = "rightLabel";
			m_lineWidthSlider.SliderContainerCssClass = "sliderContainer";
			m_lineWidthSlider.CssClass = StyleContainerCssClass;
			// Starts at the stored width; Min, Max and Step come from the line width properties,
			// so those must be set before child controls are created.
			m_lineWidthSlider.Value = m_lineWidth;
			// The end labels show the numeric bounds, 1 and 11 with the defaults.
			m_lineWidthSlider.MinLabel = m_minLineWidth.ToString();
			m_lineWidthSlider.MaxLabel = m_maxLineWidth.ToString();
			m_lineWidthSlider.Min = m_minLineWidth;
			m_lineWidthSlider.Max = m_maxLineWidth;
			m_lineWidthSlider.Step = m_lineWidthStep;
			ContentContainer.Controls.Add(m_lineWidthSlider);

			// point radius
			HtmlGenericControl pointRadiusHeading = new HtmlGenericControl("h3");
			pointRadiusHeading.InnerText = GetTextFromResources(m_pointRadiusLabel, "LayersAdmin_DrawingStyles_PointRadius", "Point Radius");
			pointRadiusHeading.Attributes.Add("style", "clear:both");
			ContentContainer.Controls.Add(pointRadiusHeading);
			m_pointRadiusSlider = new SliderControl();
			m_pointRadiusSlider.ID = this.ID + "_pointRadiusSlider";
			m_pointRadiusSlider.LeftLabelCssClass = "leftLabel";
			m_pointRadiusSlider.RightLabelCssClass = "rightLabel";
			m_pointRadiusSlider.SliderContainerCssClass = "sliderContainer";
			m_pointRadiusSlider.CssClass = StyleContainerCssClass;
			// The radius runs from 0 to m_maxPointRadius in whole steps, which gives six positions
			// with the default of 5.
			m_pointRadiusSlider.Value = m_pointRadius;
			m_pointRadiusSlider.MinLabel = "0";
			m_pointRadiusSlider.MaxLabel = m_maxPointRadius.ToString();
			m_pointRadiusSlider.Min = 0.0;
			m_pointRadiusSlider.Max = m_maxPointRadius;
			m_pointRadiusSlider.Step = 1.0;
			ContentContainer.Controls.Add(m_pointRadiusSlider);

			// The text colour picker and font size slider exist only under this flag;
			// AddAdditionalControls checks the same flag before reading their IDs.
			if (m_showTextControls)
			{
				// add a separator
				if (m_showSeparator)
				{
					HtmlGenericControl hr = new HtmlGenericControl("hr");
					hr.Attributes.Add("class", "marginTopAndBottom");
					ContentContainer.Controls.Add(hr);
				}

				//text colour picker
				m_fontColourPicker = new ColourPickerControl();
				m_fontColourPicker.ID = this.ID + "_TextColourPickerControl";
				m_fontColourPicker.ShowHexField = ShowHexColour;
				m_fontColourPicker.LabelText = GetTextFromResources(null, "LayersAdmin_DrawingStyles_TextColour", "Text");
				m_fontColourPicker.Value = TextColour;
				// Placed through AddPickerContainer, with the picker on the left and an empty
				// Literal on the right, inside a div with ID textColourPicker.
				AddPickerContainer(ContentContainer, "adminAlignRight", m_fontColourPicker, new Literal(), "textColourPicker");

				// font size slider control
				HtmlGenericControl fontSizeHeading = new HtmlGenericControl("h3");
				fontSizeHeading.InnerText = GetTextFromResources(null, "LayersAdmin_DrawingStyles_FontSize", "Font Size");
				fontSizeHeading.Attributes.Add("style", "clear:both");
				ContentContainer.Controls.Add(fontSizeHeading);
				// Min and max come from the configured sizes and overwrite MinFontSize and
				// MaxFontSize; Enumerable.Min and Max throw on an empty array. With the fallback
				// sizes, the slider spans 8 to 50 and is labelled 8px and 50px.
				int[] fontSizes = GetFontSizes();
				m_minFontSize = System.Linq.Enumerable.Min(fontSizes);
				m_maxFontSize = System.Linq.Enumerable.Max(fontSizes);
				m_fontSizeSlider = new SliderControl();
				m_fontSizeSlider.ID = this.ID + "_FontSizeSlider";
				m_fontSizeSlider.LeftLabelCssClass = "leftLabel";
				m_fontSizeSlider.RightLabelCssClass = "rightLabel";
				m_fontSizeSlider.SliderContainerCssClass = "sliderContainer";
				m_fontSizeSlider.CssClass = StyleContainerCssClass;
				m_fontSizeSlider.MinLabel = m_minFontSize + "px";
				m_fontSizeSlider.MaxLabel = m_maxFontSize + "px";
				m_fontSizeSlider.Min = m_minFontSize;
				m_fontSizeSlider.Max = m_maxFontSize;
				m_fontSizeSlider.Value = m_fontSize;
				// The full size list is handed to the slider alongside the derived range.
				m_fontSizeSlider.CustomValues = fontSizes;
				ContentContainer.Controls.Add(m_fontSizeSlider);
			}


			// update button
			m_updateButton = new HtmlGenericControl("button");
			// The ID has no prefix of its own; the INamingContainer parent keeps its unique ID
			// distinct from other instances.
			m_updateButton.ID = "UpdateButton";
			m_updateButton.InnerText = GetTextFromResources(m_updateButtonText, "LayersAdmin_Buttons_UpdateButtonText", "Update");
			m_updateButton.Attributes.Add("class", "adminFloatRight");
			// Handed to the base class's AddFormButtons instead of being added to
			// ContentContainer.
			AddFormButtons(new Control[] { m_updateButton }, null);

		}

		/// <summary>
		/// Renders the control to the specified HTML writer.
		/// </summary>
		/// <param name="writer">The <see cref="T:System.Web.UI.HtmlTextWriter"/> object that receives the control content.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			// Writes only the child controls, with no outer tag of its own.
			RenderChildren(writer);
		}

		/// <summary>
		/// Builds the optional tail of the GetConfig literal. With both flags on and ID X, it
		/// yields ", pointStyleControl:
		/// Talbenor.X_PointStylePatternPickerControl,textColourControl:
		/// Talbenor.X_TextColourPickerControl, fontSizeSlider: Talbenor.X_FontSizeSlider".
		/// </summary>
		private string AddAdditionalControls()
		{
			List<string> additionalControls = new List<string>();
			// The fields read here exist only if the matching flag was already true when
			// CreateChildControls ran.
			if (ShowPinControl)
			{
				additionalControls.Add(string.Format("pointStyleControl: Talbenor.{0}", m_pointStylePatternPicker.ID));
			}
			if (ShowTextControls)
			{
				additionalControls.Add(string.Format("textColourControl: Talbenor.{0}, fontSizeSlider: Talbenor.{1}", m_fontColourPicker.ID, m_fontSizeSlider.ID));
			}

			return (additionalControls.Count > 0 ? ", " : "" ) + String.Join(",", additionalControls);
		}

		/// <summary>
		/// Reads the font sizes configured for MapName; a NoMapsException gives the fixed list of
		/// six sizes instead.
		/// </summary>
		private int[] GetFontSizes()
		{
			IDBConfigReader config = Utilities.GetConfigConnector();
			int[] fontSizes = null;

			try
			{
				fontSizes = config.GetMapFontSizes(MapName);
			}
			catch (NoMapsException)
			{
				fontSizes = new int[] { 8, 10, 15, 20, 30, 50 };
			}

			return fontSizes;
		}
		#endregion // Overrides
		/// <summary>
		/// Gets and sets wether the Hex Field will be shown on the colour picker
		/// control.</summary>
		public bool ShowHexColour
		{
			get
			{
				return m_showHexColour;
			}

			set
			{
				m_showHexColour = value;
			}
		}

		/// <summary>
		/// Used with MapName and IntentName to select the stored settings in OnInit, and written by
		/// name into the config literal.
		/// </summary>
		public StyleTypeEnum StyleType
		{
			get
			{
				return m_styleType;
			}

			set
			{
				m_styleType = value;
			}
		}

		#region CSSClasses

		/// <summary>
		/// Gets and sets the css class of the point style picker.
		/// </summary>
		public string PointStyleCssClass
		{
			get
			{
				return m_pointStyleCssClass;
			}

			set
			{
				// Appends this control's ID, so the ID must be set before this is assigned: the
				// value pin with ID Style1 stores pin Style1.
				m_pointStyleCssClass = value + " " + this.ID;
			}
		}

		public string LineStyleCssClass
		{
			get
			{
				return m_lineStyleCssClass;
			}

			set
			{
				m_lineStyleCssClass = value;
			}
		}

		public string LineColourCssClass
		{
			get
			{
				return m_lineColourCssClass;
			}

			set
			{
				m_lineColourCssClass = value;
			}
		}

		public string FillColourCssClass
		{
			get
			{
				return m_fillColourCssClass;
			}

			set
			{
				m_fillColourCssClass = value;
			}
		}

		public string PreviewContainerCssClass
		{
			get
			{
				return m_previewContainerCssClass;
			}

			set
			{
				m_previewContainerCssClass = value;
			}
		}

		public string PreviewImageCssClass
		{
			get
			{
				return m_previewImageCssClass;
			}

			set
			{
				m_previewImageCssClass = value;
			}
		}

		public string CanvasCssClass
		{
			get
			{
				return m_canvasCssClass;
			}

			set
			{
				m_canvasCssClass = value;
			}
		}
		#endregion //CSSClasses

		#region Labels
		public string LineColourLabel
		{
			get
			{
				return m_lineColourLabel;
			}

			set
			{
				m_lineColourLabel = value;
			}
		}

		public string FillColourLabel
		{
			get
			{
				return m_fillColourLabel;
			}

			set
			{
				m_fillColourLabel = value;
			}
		}

		public string LineStyleLabel
		{
			get
			{
				return m_lineStyleLabel;
			}

			set
			{
				m_lineStyleLabel = value;
			}
		}

		public string PointStyleLabel
		{
			get
			{
				return m_pointStyleLabel;
			}

			set
			{
				m_pointStyleLabel = value;
			}
		}

		public string RadioButtonCssClass
		{
			get
			{
				return m_radioButtonCssClass;
			}

			set
			{
				m_radioButtonCssClass = value;
			}
		}

		public string TransparentLabel
		{
			get
			{
				return m_transparentLabel;
			}

			set
			{
				m_transparentLabel = value;
			}
		}

		public string OpacqueLabel
		{
			get
			{
				return m_opaqueLabel;
			}

			set
			{
				m_opaqueLabel = value;
			}
		}
		#endregion //Labels

		#region Attributes

		/// <summary>
		/// Set from the stored settings in OnInit, then copied to the canvas preview and the line
		/// colour picker and written as lineColour in GetConfig.
		/// </summary>
		public string LineColour
		{
			get
			{
				return m_lineColour;
			}

			set
			{
				m_lineColour = value;
			}
		}

		/// <summary>
		/// May be null, in which case GetConfig writes null for lineStyle.
		/// </summary>
		public LineDashStyle LineStyle
		{
			get
			{
				return m_lineStyle;
			}

			set
			{
				m_lineStyle = value;
			}
		}

		public string FillColour
		{
			get
			{
				return m_fillColour;
			}

			set
			{
				m_fillColour = value;
			}
		}

		public double StrokeOpacity
		{
			get
			{
				return m_strokeOpacity;
			}

			set
			{
				m_strokeOpacity = value;
			}
		}

		public double FillOpacity
		{
			get
			{
				return m_fillOpacity;
			}

			set
			{
				m_fillOpacity = value;
			}
		}

		public int LineWidth
		{
			get
			{
				return m_lineWidth;
			}

			set
			{
				m_lineWidth = value;
			}
		}

		/// <summary>
		/// May be null, in which case the pin picker starts empty and pointStyle is null in the
		/// config literal.
		/// </summary>
		public ImageInfo PointStyle
		{
			get
			{
				return m_pointStyle;
			}

			set
			{
				m_pointStyle = value;
			}
		}

		public string UpdateButtonText
		{
			get
			{
				return m_updateButtonText;
			}

			set
			{
				m_updateButtonText = value;
			}
		}


		/// <summary>
		/// Step for both opacity sliders; it is read only when child controls are created.
		/// </summary>
		public double Step
		{
			get
			{
				return m_step;
			}

			set
			{
				m_step = value;
			}
		}

		/// <summary>
		/// Read only in CreateChildControls, so a change made after that does not reach the slider.
		/// </summary>
		public int MinLineWidth
		{
			get
			{
				return m_minLineWidth;
			}
			set
			{
				m_minLineWidth = value;
			}
		}

		public int MaxLineWidth
		{
			get
			{
				return m_maxLineWidth;
			}
			set
			{
				m_maxLineWidth = value;
			}
		}

		public int LineWidthStep
		{
			get
			{
				return m_lineWidthStep;
			}
			set
			{
				m_lineWidthStep = value;
			}
		}

		/// <summary>
		/// Lowercased into the config literal as intent and used by the OnInit lookup, so it must
		/// be set before init.
		/// </summary>
		public IntentTypeEnum IntentName
		{
			get
			{
				return m_intentName;
			}

			set
			{
				m_intentName = value;
			}
		}

		/// <summary>
		/// Passed to GetTextFromResources for the preview's sample text when text controls are
		/// shown.
		/// </summary>
		public string Text
		{
			get
			{
				return m_text;
			}

			set
			{
				m_text = value;
			}
		}

		public string TextColour
		{
			get
			{
				return m_textColour;
			}

			set
			{
				m_textColour = value;
			}
		}

		public string FontFamily
		{
			get
			{
				return m_fontFamily;
			}

			set
			{
				m_fontFamily = value;
			}
		}

		public int FontSize
		{
			get
			{
				return m_fontSize;
			}

			set
			{
				m_fontSize = value;
			}
		}

		/// <summary>
		/// Overwritten from the configured font sizes whenever the text controls are built, so a
		/// value set here does not survive CreateChildControls in that case.
		/// </summary>
		public int MinFontSize
		{
			get
			{
				return m_minFontSize;
			}

			set
			{
				m_minFontSize = value;
			}
		}

		public int MaxFontSize
		{
			get
			{
				return m_maxFontSize;
			}

			set
			{
				m_maxFontSize = value;
			}
		}
		#endregion // Attributes

		/// <summary>
		/// Gets and sets wether the FontSize/TextColour controls will be shown.
		/// </summary>
		public bool ShowTextControls
		{
			get
			{
				return m_showTextControls;
			}
			set
			{
				m_showTextControls = value;
			}
		}

		/// <summary>
		/// Gets and sets wether the pin settings control will be shown.
		/// </summary>
		public bool ShowPinControl
		{
			get
			{
				return m_showPinControl;
			}
			set
			{
				m_showPinControl = value;
			}
		}

		/// <summary>
		/// Loaded in OnInit and used as the point radius slider's starting value.
		/// </summary>
		public int PointRadius
		{
			get
			{
				return m_pointRadius;
			}
			set
			{
				m_pointRadius = value;
			}
		}

		/// <summary>
		/// Adds an hr before the text controls; it has no effect when ShowTextControls is false.
		/// </summary>
		public bool ShowSeparator
		{
			get
			{
				return m_showSeparator;
			}

			set
			{
				m_showSeparator = value;
			}
		}
	}
}
