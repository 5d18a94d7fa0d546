/*
 * Builds a server control for a multi-step spatial query wizard and links it to a client-side
 * Talbenor.SpatialQuery object and an associated map. CreateChildControls assembles the wizard
 * panels, combo boxes, radio buttons and buttons. When the map is found, it also adds OpenLayers
 * drawing, click and feature-selection controls that call back into the client object. OnPreRender
 * queues the script resources. Render writes the child markup, then a script block whose settings
 * come from the properties and the spatialquery configuration section. Every stage runs only for a
 * visible, licensed control, and the overlay arrays are kept in session state.
 */
#region Using directives

using Talbenor.Web.UI.Common.Util;
using Talbenor.Web.UI.Editing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Talbenor.Web.UI.Util;
using Talbenor.Web.UI.OpenLayers;

#endregion

namespace Talbenor.Web.UI.FindMyNearest
{


	/// <summary>
	/// SpatialQuery control.
	/// <para><B>Description:</B></para>
	///		<para>
	///		The SpatialQuery control enables users to select one or more features in a map and perform
	///		a query using the intersection method against a set of overlays. The query results
	///		are shown on the map using standard symbol highlighting.
	///		</para>  
	/// <para><B>Usage:</B></para>
	///		<para>Drag the control onto the web form from the toolbox or type in the following where 
	///		   <B>asp</B> is the tag prefix used in the page directive:</para>
	///		<para>&lt;asp:SpatialQuery ID=&quot;SpatialQuery1&quot; runat=&quot;server&quot; /&gt;</para>
	///	<para><B>Example:</B></para>
	///		<para>	
	///		<code>
	///			&lt;asp:SpatialQuery 
	///				AssociatedMapID = &quot;Map1&quot;
	///				CallBackContainerCssClass = &quot;callback&quot;
	///				LoadingText = &quot;searching...&quot;
	///				LoadingImage = &quot;Images/spinner.gif&quot;
	///				LoadingPanelCssClass = &quot;hidden&quot;
	///				LoadingImageHeight = &quot;16&quot;
	///				LoadingImageWidth = &quot;16&quot;
	///				CallbackPrefix = &quot;SQ&quot;
	///				&gt;
	///			&lt;/asp:SpatialQuery&gt;
	///		</code>
	///		</para>
	/// <para><B>Resources - web.config File:</B></para>
	///		<para>
	///		Relevant properties are not shown.
	///		</para>
	///		<list type="number">
	///		<item>
	///			<description>Locate the ResXFolders attribute:</description>
	///			<code>
	///				<APIConfig ResXFolders="errorLog,controlMessages" JSFolderPath="~/Talbenor/AspNetSDKResources" HelpPageUrl="" ManifestPath="~/Talbenor/EngineFsManifest.xml">
	///				</APIConfig>
	///			</code>
	///		</item>
	///		<item>
	///			<description>Ensure that the following folder is included:</description>
	///			<list type="bullet">
	///			<item>
	///				<description>spatialQueryMessages</description>
	///			</item>
	///			</list>
	///		</item>
	///		</list>
	///		<para>Example</para>
	///		<para>
	///		<code>
	///				<APIConfig ResXFolders="errorLog,controlMessages,submissionMessages,dataMessages,selectMessages,spatialQueryMessages" JSFolderPath="~/Talbenor/AspNetSDKResources" HelpPageUrl="" ManifestPath="~/Talbenor/EngineFsManifest.xml">
	///				</APIConfig>
	///		</code>
	///		</para>
	/// <para><B>Attribute Query Configuration:</B></para>
	///		<para>
	///		The SpatialQuery Library consists of three folders; a Resources folder that contains subscription
	///		data, and Script folder that contains sample server-side code, and a Css folder.
	///		</para>
	///		<para>
	///		The resources folder subscription data is specific to the Talbenor GeognoSIS Website. To enable attribute queries,
	///		create a AttributeQueryResources folder that contains subscription specific data.
	///		</para>
	/// <para><B>Attribute Query Configuration Files:</B></para>
	///		<para>
	///		The Web.Config Talbenor Section declares the data sources for SpatialQuery attribute queries.
	///		</para>
	///		<para>
	///		Within the Attribute Query Resources folder 4 files are dependent and control it functionality.
	///		</para>
	/// <para>&lt;spatialquery&gt; Web.Config Section:</para>
	///		<para>
	///		This section defines custom configuation for controlling the spatial query attribute search display
	///		properties, values and allowed operators.
	///		
	///		The <add concreteConnectorClass="" connectorArguments="" operatorJSONFile="" static="true" showAttribute="true" maxValues="20"/>
	///		tag need to be present in the <configSections> before the <spatialquery concreteConnectorClass="Talbenor.DataConnectors.GFB5DataConnector" connectorArguments="server.example:51901,asset_id,scale,uniquerefno"
	///		showAttribute="true"></spatialquery> tag
	///		</para>
	///		<para><B>concreteConnectorClass</B> Indicates the concrete data connectior class upon which to perform attribute values lookup.</para>
	///		<para><B>connectorArguments</B> Sepcifies the data connector table,where the attributevalue will be queried,the attribute to query against,scale property and the unique web reference numbers</para>
	///		<para><B>operatorJSONFile</B> Specifies the relative path to the operator file for Script folder.</para>
	///		<para><B>static</B> Indicates whether the attribute query is static meaning the connector arguments will not managed by the server.</para>
	///		<para><B>showAttribute</B> Indicates whether the attribute element will be shown on the control.</para>
	///		<para><B>maxValues</B> Sets the maximum amount of attribute values to be returned from attribute query.</para>
	///		<para>Example: Here is an example section that uses the static attribute filter configuration settings</para>
	///		<para><configuration<br/>
	///			 &nbsp&nbsp&nbsp &lt;configSections&gt;<br/>
	///				 &nbsp&nbsp &nbsp &lt;section name="apiconfig" type="Talbenor.Web.UI.Configuration.APIConfigHandler, Talbenor.Web.UI.Controls" /&gt;<br/>
	///				 &nbsp&nbsp &nbsp &lt;section name="spatialquery" type="Talbenor.Web.UI.FindMyNearest.QueryConfiguration, Talbenor.Web.UI.FindMyNearest" /&gt;<br/>
	///			 &lt;/configSections&gt;<br/>
	///			 &nbsp&nbsp &nbsp &lt;spatialquery&gt;<br/>
	///			 &lt;add concreteConnectorClass="" connectorArguments="" operatorJSONFile="" static="true" showAttribute="true" maxValues="20"/&gt;<br/>
	///		</para>
	/// </para>
	/// <para><B>SpatialQueryOperators.JSON(JavaScript Object Notation)</B></para>
	///		<para>
	///		The Spatial Query Operators json file controls which comparison operators can be applied to data. Note, geognosis
	///		WebMap Suite only provides Equal and Not Equal operators for Boolean Type attribute filters as not strings and 
	///		date values are considered neither larger or smaller than each other. For custom and unsupported Data Connectors
	///		more operators can be configured.
	///		</para>
	/// <para> Example:</para>
	///		<para>
	///		<code>[
	///				{ "value": "=", "canBeUsedForStrings": "true", "canBeUsedForBooleans": "true", "canBeUsedForDates": false, "ResourceKey" : "op_equal", "StringResourceKey" : "op_equal_string", "DateResourceKey" : "op_equal", "BooleanResourceKey" : "op_equal_boolean" },
	///				{ "value": "<>", "canBeUsedForStrings": "true", "canBeUsedForBooleans": "true", "canBeUsedForDates": false, "ResourceKey" : "op_not_equal", "StringResourceKey" : "op_not_equal_string", "DateResourceKey" : "op_not_equal", "BooleanResourceKey" : "op_not_equal_boolean" },
	///				{ "value": ">=", "canBeUsedForStrings": "false", "canBeUsedForBooleans": "false", "canBeUsedForDates": "true", "ResourceKey" : "op_larger_equal", "StringResourceKey" : "op_larger_equal", "DateResourceKey" : "op_larger_equal", "BooleanResourceKey" : "op_larger_equal" },
	///				{ "value": "<=", "canBeUsedForStrings": "false", "canBeUsedForBooleans": "false", "canBeUsedForDates": "true","ResourceKey" : "op_smaller_equal", "StringResourceKey" : "op_smaller_equal", "DateResourceKey" : "op_smaller_equal", "BooleanResourceKey" : "op_smaller_equal" },
	///				{ "value": ">", "canBeUsedForStrings": "false", "canBeUsedForBooleans": "false", "canBeUsedForDates": "true", "ResourceKey" : "op_larger", "StringResourceKey" : "op_larger", "DateResourceKey" : "op_larger", "BooleanResourceKey" : "op_larger" },
	///				{ "value": "<", "canBeUsedForStrings": "false", "canBeUsedForBooleans": "false", "canBeUsedForDates": "true", "ResourceKey" : "op_smaller", "StringResourceKey" : "op_smaller", "DateResourceKey" : "op_smaller", "BooleanResourceKey" : "op_smaller" },
	///				{ "value": "like", "canBeUsedForStrings": "true", "canBeUsedForBooleans": "true", "canBeUsedForDates": "true", "ResourceKey" : "op_is_like", "StringResourceKey" : "op_is_like", "DateResourceKey" : "op_is_like", "BooleanResourceKey" : "op_is_like" },
	///				{ "value": "not like", "canBeUsedForStrings": "true", "canBeUsedForBooleans": "true", "canBeUsedForDates": "true", "ResourceKey" : "op_is_not_like", "StringResourceKey" : "op_is_not_like", "DateResourceKey" : "op_is_not_like", "BooleanResourceKey" : "op_is_not_like" },
	///				{ "value": "in", "canBeUsedForStrings": "true", "canBeUsedForBooleans": "true", "canBeUsedForDates": "true", "ResourceKey" : "op_in", "StringResourceKey" : "op_in", "DateResourceKey" : "op_in", "BooleanResourceKey" : "op_in" },
	///				{ "value": "not in", "canBeUsedForStrings": "true", "canBeUsedForBooleans": "true", "canBeUsedForDates": "true", "ResourceKey" : "op_not_in", "StringResourceKey" : "op_not_in", "DateResourceKey" : "op_not_in", "BooleanResourceKey" : "op_not_in" }
	///			]</code>
	///		</para>
	/// <para><B>SpatialQueryConfig.JSON:</B><br/></para>
	///		<para>
	///			This specifies the configuration of the tabular data displayed when the user selects perform an attribute query. Of this group of properties
	///			the property specifies the order of presentation of columns by index. Each element within {} shows the presentation properties for a column.
	///			Each column can have it header specified as an http link which when clicked will bring up a page specified href relative to your web root.
	///			Column text is set in the text element.
	///		</para>
	/// <para> Example:</para>
	///		<para>
	///		<code>
	///			[
	///				{ "onlineReference" : false, "href" : "", "text":"OVERLAY_LAYER_ID", "cssclass":"" },
	///				{ "onlineReference" : false, "href" : "", "text":"OVERLAY_FEATURE_ID", "cssclass":"" },
	///				{ "onlineReference" : true, "href" : ".././floodsInt.aspx/?feature_id=%OVERLAY_FEATURE_ID", "text":"This_is_a_link", "cssclass":"cssclass2" }
	///			]
	///		</code>
	///		<br/><br/>
	///		<B>Sample Web.Config Spatial Query Section</B>
	///		<code>
	///			&lt;spatialquery concreteConnectorClass="Talbenor.DataConnectors.GFB5DataConnector" connectorArguments="server.example:51901,asset_id,scale,uniquerefno"
	///			showAttribute="true"&gt
	///		</code>
	///		</para>
	/// </summary>
	[global::System.Web.UI.ToolboxData("<{0}:SpatialQuery runat=server></{0}:SpatialQuery>")]
	[global::System.ComponentModel.ToolboxItem(true)]
	public class SQControl : CompositeControlBase, INamingContainer
	{

		#region Member variables

		/// <summary>
		/// Every string field below backs one public property and starts null, because the
		/// DefaultValue attributes on the properties are designer and serialization metadata that
		/// assign nothing. Values read in CreateChildControls only take effect if they are set
		/// before the child controls are built. Values read in Render take effect until the control
		/// renders.
		/// </summary>
		private string m_OverlaysContainerCssClass;
		private string m_selectableFeaturesOverlaysContainerCssClass;
		private string m_selectFeatureButtonLabelText;
		private string m_replacePreviousSelectionLabelText;
		private string m_overlayComboCssClass;
		private string m_labelCssClas;
		private string m_overlayLabelText;
		private string m_overlaysLoadingText;
		private string m_overlaysErrorText;
		private string m_valuesErrorText;
		private string m_selectableFeaturesOverlayLabelText;
		private string m_selectFeatureButtonCssClass;
		private string m_selectFeatureButtonContainerCssClass;

		/// <summary>
		/// Map and loading-indicator settings. The two int? fields stay null until set, and their
		/// properties substitute 16 pixels. The loading image, text and panel class properties also
		/// substitute fallbacks, but several callers read these fields directly and so see null
		/// instead.
		/// </summary>
		private string m_associatedMap;
		private string m_callbackContainerCssClass;
		private string m_loadingImage;
		private string m_loadingText;    
		private string m_loadingPanelCssClass;
		private int? m_loadingImageWidth;
		private int? m_loadingImageHeight;

		/// <summary>
		/// Results-table, wizard-step and attribute-query settings follow. CreateChildControls
		/// copies most of them into element classes or text, or Render copies them into the client
		/// configuration object, and neither validates nor normalises them on the way.
		/// </summary>
		private string m_callbackPrefix;
		private string m_drawingContainerCssClass;
		private string m_resultsContainerCssClass;
		private string m_noItemsFoundContainerCssClass;
		/// <summary>
		/// The only bool setting. The constructor sets it true so that it agrees with its
		/// DefaultValue, and Render writes it as a lowercase JavaScript boolean.
		/// </summary>
		private bool m_showPropertyNamesInResults;
		private string m_resultsTableCssClass;
		private string m_resultsTablePropertyNameCssClass;
		private string m_resultsRowCssClass;
		private string m_altResultsRowCssClass;
		private string m_sqWizardMainContainerCssClass;
		private string m_sqWizardMainHelpTextCssClass;
		private string m_sqWizardMainHelpText;
		private string m_sqWizardMainButtonContainerCssClass;
		private string m_sqWizardMainNextButtonCSSClass;
		private string m_sqWizardQueryTypeSelectionContainerCssClass;
		private string m_sqWizardQueryTypeSelectionHelpTextCssClass;
		private string m_sqWizardQueryTypeSelectionHelpText;
		private string m_sqWizardMainOverlayLabelText;
		private string m_sqWizardQueryTypeSelectionDrawFeatureText;
		private string m_sqWizardQueryTypeSelectionSelectFeatureText;
		private string m_sqWizardQueryTypeSelectionOptionsContainerCssClass;
		private string m_sqWizardQueryTypeSelectionButtonContainerCssClass;
		private string m_sqWizardCancelButtonCSSClass;
		private string m_sqWizardQueryTypeNextButtonCSSClass;
		private string m_sqWizardQueryTypeCancelButtonCSSClass;
		private string m_cancelbuttonText;
		private string m_sqWizardNextButtonCSSClass;
		private string m_nextButtonText;
		private string m_sqWizardDrawFeatureContainerCssClass;
		private string m_sqWizardDrawFeatureHelpTextCssClass;
		private string m_sqWizardDrawFeatureHelpText;
		private string m_sqWizardDrawFeatureCancelButtonCSSClass;
		private string m_sqWizardSelectFeatureOverlayContainerCssClass;
		private string m_sqWizardSelectFeatureOverlayHelpTextCssClass;
		private string m_sqWizardSelectFeatureOverlayHelpText;
		private string m_sqWizardSelectFeatureContainerCssClass;
		private string m_sqWizardSelectFeatureHelpTextCssClass;
		private string m_sqWizardSelectFeatureOverlayClearPreviousSelectionContainerCssClass;
		private string m_sqWizardSelectFeatureHelpText;
		private string m_sqWizardSelectFeatureNextButtonCSSClass;
		private string m_sqWizardSelectFeatureCancelButtonCSSClass;
		private string m_sqResultsContainerCssClass;
		private string m_sqWizardNewSearchButtonCSSClass;
		private string m_newSearchText;
		private string m_resetQueryAttributesContainerCssClass;
		private string m_sqWizardResetAttributeSelectionAnchorCSSClass;
		private string m_resetAttributeSelectionText;  
		private string m_exportLinkCssClass;
		private string m_sqWizardExportText;
		private string m_sqWizardResultsOptionsContainerCssClass;
		private string m_sqWizardDrawFeatureButtonsContainerCssClass;
		private string m_sqFinishedButtonContainerCssClass;
		private string m_sqWizardExportButtonContainerCssClass;
		private string m_sqWizardShowAllButtonContainerCssClass;
		private string m_sqWizardShowAllButtonCSSClass;
		private string m_sqWizardShowAllButtonImgSrc;
		private string m_sqWizardSelectFeatureConfirmationButtonContainerCssClass;
		private string m_sqWizardSelectFeatureButtonsContainerCssClass;
		private string m_sqWizardQueryTypeSelectionCancelButtonContainerCssClass;
		private string m_sqWizardQueryTypeSelectionNextButtonContainerCssClass;
		private string m_sqWizardSelectFeatureCancelButtonContainerCssClass;
		private string m_sqWizardSelectFeatureNextButtonContainerCssClass;
		private string m_showResultsOnMapText;
		private string m_showResultsOnMapTextContainerCssClass;
		private string m_showResultsOnMapOptionsContainerCssClass;
		private string m_resultsHeadContainerCssClass;
		private string m_actualResultsDisplayTextContainerCssClass;
		private string m_sqWizardResultsTextCssClass;
		private string m_sqWizardResultsText;
		private string m_actualResultsCountContainerCssClass;
		private string m_sqWizardResultsCountTextCssClass;
		private string m_resultsAttributeQueryContainerCssClass;
		private string m_resultsAttributeQueryTextCssClass;
		private string m_helpText;
		/// <summary>
		/// These two hold names of client-side functions, not display text. CreateChildControls
		/// splices them into the JavaScript handler strings of the map's drawing tools.
		/// </summary>
		private string m_clientSideDrawActivated;
		private string m_clientSideDrawDeActivated;
		private string m_sqWizardExportTextLabelContainerCssClass;
		private string m_drawAreaImageUrl;
		private string m_drawAreaImageTooltTip;
		private string m_drawCircleImageUrl;
		private string m_drawCircleImageTooltTip;
		private string m_drawFreehandText;
		private string m_drawRadiusText;
		private string m_radiusUnits;
		private string m_attributeInitialText;
		private string m_operatorsInitialText;
		private string m_valueInitialText;
		private string m_attributeHelpText;
		private string m_attributeContainerCssClass;
		private string m_attributeHelpTextCssClass;
		private string m_attributeHelpText2CssClass;
		private string m_attributeHelpText2ContainerCssClass;
		private string m_attributeHelpText2;
		private string m_attributeDDLContainerCssClass;
		private string m_operatorDDLContainerCssClass;
		private string m_valueDDLContainerCssClass;
		private string m_ddlAttributeCssClass;
		private string m_ddlOperatorCssClass;
		private string m_ddlValueCssClass;
		private string m_valuesLoadingText;
		private string m_selectAttributeErrorText;
		private string m_selectOperatorErrotText;
		private string m_selectValuesErrorText;
		private string m_resultsDataCssClass;
		private string m_overlaysListInitialText;
		private string m_allOverlaysText;

		/// <summary>
		/// Per-instance caches of the overlay arrays held in session state. The properties at the
		/// end of the class fill them lazily from the session, and the setters write both the field
		/// and the session.
		/// </summary>
		private EditingOverlay[] m_searchWithOverlays;
		private EditingOverlay[] m_searchForOverlays;

		#endregion Member variables

		/// <summary>
		/// Constructor.
		/// </summary>
		public SQControl()
		{
			// Only these two fields get starting values, matching their DefaultValue attributes.
			// Every other property reads null until a page or the designer assigns it, so markup
			// built from those properties shows empty text.
			m_showPropertyNamesInResults = true;
			m_helpText = "Select query type";
		}

		/// <summary>
		/// If the class configured exposes a SQInterface call the members otherwise throw an exception.
		/// </summary>
		/// <returns>A SQIntefrace instance.</returns>
		protected SQInterface GetSQConnector()
		{
			// GetConnector is inherited. When it yields null, this method returns null instead of
			// throwing, so callers must check for a missing connector.
			object obj = GetConnector();
			SQInterface target = null;
			if (obj != null)
			{
				target = obj as SQInterface;
				// A configured object that does not implement SQInterface is treated as a
				// configuration error. The exception message names ConnectorClass, for example
				// "MyConnector does not implement SQInterface".
				if (target == null)
				{
					throw new Exception(string.Format("{0} does not implement SQInterface", ConnectorClass));
				}
			}

			return target;
		}

		/// <summary>
		/// Same contract as GetSQConnector, but for the extended SQInterfaceEx: it returns null
		/// when no connector object exists and throws, naming ConnectorClass, when the object lacks
		/// the interface. Each call invokes GetConnector again.
		/// </summary>
		protected SQInterfaceEx GetSQConnectorEx()
		{
			object obj = GetConnector();
			SQInterfaceEx target = null;
			if (obj != null)
			{
				target = obj as SQInterfaceEx;
				if (target == null)
				{
					throw new Exception(string.Format("{0} does not implement SQInterfaceEx", ConnectorClass));
				}
			}

			return target;
		}

		/// <summary>
		/// Emits relavant resource files.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Scripts are only emitted for a visible, licensed control. CreateChildControls and
			// Render apply the same two checks, so an unlicensed control writes neither markup,
			// scripts nor the client constructor call.
			if (Visible && IsLicenced("GeognoSIS|Webmap", "9.0"))
			{
				// Each EmitJavascriptFrom call pairs a short name with the path of an embedded
				// script resource. The OpenLayers and JSON helper scripts are queued on every
				// visible, licensed render, whatever the debug setting.
				EmitJavascriptFrom("talbenorOpenLayers", "Talbenor.Web.UI.Script.openlayers.OpenLayers.js");

				EmitJavascriptFrom("json2Mini.js", "Talbenor.Web.UI.Script.json2.json2Mini.js");

				// With compilation debugging enabled, the readable SQ.js and TalbenorOverlay.js
				// are sent; otherwise the minified SQMini.js and TalbenorOverlayMini.js. Both
				// branches pass the same short names, SQ and EditingOverlays, so only the resource
				// path differs.
				if (HttpContext.Current.IsDebuggingEnabled)
				{
					EmitJavascriptFrom("SQ", "Talbenor.Web.UI.FindMyNearest.Resources.SQ.js");
					EmitJavascriptFrom("EditingOverlays", "Talbenor.Web.UI.Script.TalbenorOverlay.js");
				}
				else
				{
					EmitJavascriptFrom("SQ", "Talbenor.Web.UI.FindMyNearest.Resources.SQMini.js");
					EmitJavascriptFrom("EditingOverlays", "Talbenor.Web.UI.Script.TalbenorOverlayMini.js");
				}
			}
		}

		/// <summary>
		/// Gets a JSON string that represents icon definitions defined in the config file
		/// </summary>
		/// <returns></returns>
		private string GetIconJSON()
		{
			// Reads the icon dictionary from the spatialquery section, so that section must be
			// declared, because a null section makes the Icons access throw. A null dictionary
			// yields an empty string, and Render then contributes nothing in the icons position.
			Dictionary<string, ImageInfo> imageDetails = ((QueryConfiguration)ConfigurationManager.GetSection("spatialquery")).Icons;

		    StringBuilder tempString = new StringBuilder();
			if (imageDetails != null) 
			{
				// The output is one member of a JavaScript object, not a whole object. For keys
				// school and park it reads icons: {'school':A,'park':B}, where A and B are the
				// ToJSON text of each ImageInfo. Render splices it in as the last member of the
				// client settings.
				tempString.Append("icons: {");
				foreach (KeyValuePair<string, ImageInfo> kvp in imageDetails)
				{
				    // Keys are escaped and placed in single quotes. Values are inserted exactly as
				    // ToJSON returns them, with no quoting added here.
				    string imgkey = Common.Util.Utilities.EscapeInvalidJavascriptChars(kvp.Key);
				    tempString.AppendFormat("'{0}':{1},", imgkey, kvp.Value.ToJSON());
				}
			    
				// Drops the comma after the last entry. For an empty dictionary the last character
				// is the opening brace, so nothing is removed and the result is icons: {}.
				if (tempString[tempString.Length - 1] == ',')
				{
					tempString.Remove(tempString.Length - 1, 1);
				}
			    tempString.Append("}");
			}

		    return tempString.ToString();
		}
		/// <summary>
		/// 
		/// </summary>
		[Category("Overlays")]
		[DefaultValue("OverlaysSQ")]
		[Localizable(false)]
		public string OverlaysContainerCssClass
		{
			// Class of the div that wraps the overlay label and combo in the first wizard step.
			// CreateChildControls adds it only when it is non-empty.
			get
			{
				return m_OverlaysContainerCssClass;
			}
			set
			{
				m_OverlaysContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("Overlays")]
		[DefaultValue("OverlaysSQ")]
		[Localizable(false)]
		public string SelectableFeaturesOverlaysContainerCssClass
		{
			// Render sends this to the client as selectContainerCssClass, inside single quotes and
			// unescaped, so the value must not contain a quote or a backslash.
			get
			{
				return m_selectableFeaturesOverlaysContainerCssClass;
			}
			set
			{
				m_selectableFeaturesOverlaysContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("Select feature")]
		[Localizable(false)]
		public string SelectFeatureButtonLabelText
		{
			get
			{
				return m_selectFeatureButtonLabelText;
			}
			set
			{
				m_selectFeatureButtonLabelText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("Replace previous selection")]
		[Localizable(false)]
		public string ReplacePreviousSelectionLabelText
		{
			// Text of the ReplacePreviousSelection checkbox in the select-feature step.
			// TextAlign.Left places the text before the box.
			get
			{
				return m_replacePreviousSelectionLabelText;
			}
			set
			{
				m_replacePreviousSelectionLabelText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("Overlays")]
		[DefaultValue("Styled")]
		[Localizable(false)]
		public string OverlayComboCssClass
		{
			// Applied to the overlay combo only when non-empty, but assigned unconditionally to
			// the selectable-features overlay combo. The two combos can therefore end up with
			// different classes when this is empty.
			get
			{
				return m_overlayComboCssClass;
			}
			set
			{
				m_overlayComboCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("Overlays")]
		[DefaultValue("OverlaysSQ")]
		[Localizable(false)]
		public string LabelCssClas
		{
			// Class of the span that holds OverlayLabelText. It is skipped when null or empty.
			get
			{
				return m_labelCssClas;
			}
			set
			{
				m_labelCssClas = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("Overlays")]
		[DefaultValue("Search for")]
		[Localizable(false)]
		public string OverlayLabelText
		{
			// Written as the InnerHtml of the overlay label span. ASP.NET does not encode
			// InnerHtml, so any markup in this text is rendered as markup.
			get
			{
				return m_overlayLabelText;
			}
			set
			{
				m_overlayLabelText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("Overlay")]
		[DefaultValue("Loading overlays....") ]
		[Localizable(true)]		
		public string OverlaysLoadingText
		{
			// Used three times: as LoadingText for both overlay combos and, escaped, as the text
			// of the loading object that Render passes to the client.
			get
			{
				return m_overlaysLoadingText;
			}
			set
			{
				m_overlaysLoadingText = value;
			}
		}



		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Unable to populate overlay list")]
		[Localizable(true)]
		public string OverlaysErrorText
		{
			// ErrorText of both overlay combos, the main one and the selectable-features one.
			get
			{
				return m_overlaysErrorText;
			}
			set
			{
				m_overlaysErrorText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Unable to populate attribute value list")]
		[Localizable(true)]
		public string ValuesErrorText
		{
			// ErrorText of the attribute value combo only.
			get
			{
				return m_valuesErrorText;
			}
			set
			{
				m_valuesErrorText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Overlays to search against")]
		[Localizable(true)]
		public string SelectableFeaturesOverlayLabelText
		{
			get
			{
				return m_selectableFeaturesOverlayLabelText;
			}

			set
			{
				m_selectableFeaturesOverlayLabelText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("SQButton")]
		[Localizable(false)]
		public string SelectFeatureButtonCssClass
		{
			get
			{
				return m_selectFeatureButtonCssClass;
			}

			set
			{
				m_selectFeatureButtonCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("SQButtonContainer")]
		[Localizable(false)]
		public string SelectFeatureButtonContainerCssClass
		{
			get
			{
				return m_selectFeatureButtonContainerCssClass;
			}

			set
			{
				m_selectFeatureButtonContainerCssClass = value;
			}
		}

		/// <summary>
		/// Gets /Sets the AssociatedMap. This is the ID of the Map control on the same page
		/// that the queried features belong to.
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("")]
		[Localizable(false)]
		public string AssociatedMapID
		{
			// Used twice. Render writes it as the client mapID, and CreateChildControls searches
			// the page for a Map with this ID. If the ID matches nothing, or matches a control
			// that is not a Map, it still reaches the client, but no drawing or selection tools
			// are added to any map.
			get
			{
				return m_associatedMap;
			}

			set
			{
				m_associatedMap = value;
			}
		}

		/// <summary>
		/// Gets /Sets the CallbackContainerCssClass.
		/// This css class is applied to the div element that contains the callback.
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("")]
		[Localizable(false)]
		public string CallbackContainerCssClass
		{
			get
			{
				return m_callbackContainerCssClass;
			}
		
			set
			{
				m_callbackContainerCssClass = value;
			}
		}

		/// <summary>
		/// Gets /Sets the LoadingImage.
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("")]
		[Editor("System.Web.UI.Design.ImageUrlEditor,System.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public string LoadingImage
		{
			get
			{
				// Maps null to an empty string. The spinner in the searching panel reads this
				// property, but the combos receive the raw field, and GetLoadingJson formats the
				// raw field, where String.Format writes null as empty text.
				return m_loadingImage ?? "";
			}
		
			set
			{
				m_loadingImage = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Loading....")]
		[Localizable(true)]
		public string LoadingText
		{
			get
			{
				// Falls back to Loading.... when never set. The searching panel uses it both as
				// visible text and as the alt text of its spinner image.
				return m_loadingText ?? "Loading....";
			}
			set
			{
				m_loadingText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("")]
		[Localizable(false)]
		public string LoadingPanelCssClass
		{
			get
			{
				// Null becomes empty. CreateChildControls appends " hidden" to this value for the
				// searching panel, so an unset value gives the class " hidden".
				return m_loadingPanelCssClass ?? "";
			}
		
			set
			{
				m_loadingPanelCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue(16)]
		[Localizable(false)]
		public int? LoadingImageWidth
		{
			get
			{
				// A null value, whether never set or set explicitly, reads back as 16, so this
				// getter never returns null. CreateChildControls depends on that when it reads
				// .Value for the spinner width.
				return m_loadingImageWidth ?? 16;
			}
		
			set
			{
				m_loadingImageWidth = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue(16)]
		[Localizable(false)]
		public int? LoadingImageHeight
		{
			get
			{
				// Same rule as the width: null reads back as 16. GetLoadingJson formats it without
				// quotes, for example imageHeight:16.
				return m_loadingImageHeight ?? 16;
			}
		
			set
			{
				m_loadingImageHeight = value;
			}
		}
					
		/// <summary>
		///  Gets / Sets the CallbackPrefix. This property is contains the javascript
		///  variable that is used to connect to the javascript file that implements the control callback.
		///  It is used in combination with the CallbackKey to uniquely identify
		///  a callback instance.
		/// </summary>
		/// <example>
		///	<code>
		/// &lt;asp:SpatialQuery 
		/// ID = "SpatialQuery1" 
		/// runat = "server"
		/// CallbackPrefix="sqi"
		/// /&gt; 
		///	</code>
		///	</example>

		[Category("GeographyQuery")]
		[DefaultValue("")]
		[Localizable(false)]
		public string CallbackPrefix
		{
			// Only stored here. Render takes the client prefix from the inherited
			// GetControlPrefix, not from this field directly.
			get
			{
				return m_callbackPrefix;
			}
		
			set
			{
				m_callbackPrefix = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("")]
		[Localizable(false)]
		public string DrawingContainerCssClass
		{
			get
			{
				// Sent to the client as buttonContainerCssClass, quoted but not escaped.
				return m_drawingContainerCssClass;
			}

			set
			{
				m_drawingContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("")]
		[Localizable(false)]
		public string ResultsContainerCssClass
		{
			get
			{
				// Class of the resultsTableContainer div, applied only when it is non-empty.
				return m_resultsContainerCssClass;
			}

			set
			{
				m_resultsContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("")]
		[Localizable(false)]
		public string NoItemsFoundContainerCssClass
		{
			get
			{
				// Shared by the no-items span and the error span. Each of them also gets " hidden"
				// appended, so a value of NoItems gives "NoItems hidden".
				return m_noItemsFoundContainerCssClass;
			}

			set
			{
				m_noItemsFoundContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue(true)]
		[Localizable(false)]
		public bool ShowPropertyNamesInResults
		{
			get
			{
				// Render converts this with ToString().ToLower(), turning True into true, so the
				// client receives a JavaScript boolean rather than a string.
				return m_showPropertyNamesInResults;
			}

			set
			{
				m_showPropertyNamesInResults = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("")]
		[Localizable(false)]
		public string ResultsTableCssClass
		{
			get
			{
				// This class and the four row and data classes after it go only into the client
				// settings object, each inside single quotes and unescaped. CreateChildControls
				// builds only an empty container for the results table.
				return m_resultsTableCssClass;
			}

			set
			{
				m_resultsTableCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("")]
		[Localizable(false)]
		public string ResultsTablePropertyNameCssClass
		{
			get
			{
				return m_resultsTablePropertyNameCssClass;
			}

			set
			{
				m_resultsTablePropertyNameCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("")]
		[Localizable(false)]
		public string ResultsRowCssClass
		{
			get
			{
				return m_resultsRowCssClass;
			}

			set
			{
				m_resultsRowCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("")]
		[Localizable(false)]
		public string AlternateResultsRowCssClass
		{
			get
			{
				return m_altResultsRowCssClass;
			}

			set
			{
				m_altResultsRowCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("SQMainContainer")]
		[Localizable(false)]
		public string SQWizardMainContainerCssClass
		{
			get
			{
				// Class of the first wizard panel, whose server ID is SQWizardMain. It is skipped
				// when empty.
				return m_sqWizardMainContainerCssClass;
			}

			set
			{
				m_sqWizardMainContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("SQMainInstructionsLabel")]
		[Localizable(false)]
		public string SQWizardMainHelpTextCssClass
		{
			get
			{
				// Class of the span that carries the first step's help text.
				return m_sqWizardMainHelpTextCssClass;
			}

			set
			{
				m_sqWizardMainHelpTextCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Please select the map features on which to run the query")]
		[Localizable(true)]
		public string SQWizardMainHelpText
		{
			get
			{
				// InnerHtml of the first step's help span. The text is not encoded, and null
				// leaves the span empty.
				return m_sqWizardMainHelpText;
			}

			set
			{
				m_sqWizardMainHelpText = value;
			}
		}
	
		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("SQMainButtonContainer")]
		[Localizable(false)]
		public string SQWizardMainButtonContainerCssClass
		{
			get
			{
				// Class of the div that holds the first step's Next button and spacer.
				return m_sqWizardMainButtonContainerCssClass;
			}

			set
			{
				m_sqWizardMainButtonContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("SQNextButton")]
		[Localizable(false)]
		public string SQWizardMainNextButtonCSSClass
		{
			get
			{
				// Inserted into the raw MainNextButton markup even when null; String.Format then
				// writes class="".
				return m_sqWizardMainNextButtonCSSClass;
			}

			set
			{
				m_sqWizardMainNextButtonCSSClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("SQWizardMainContainer")]
		[Localizable(false)]
		public string SQWizardQueryTypeSelectionContainerCssClass
		{
			get
			{
				// Class of the query-type panel, whose server ID is SQWizardQueryTypeSelection.
				return m_sqWizardQueryTypeSelectionContainerCssClass;
			}

			set
			{
				m_sqWizardQueryTypeSelectionContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("SQQueryTypeInstructionsLabel")]
		[Localizable(false)]
		public string SQWizardQueryTypeSelectionHelpTextCssClass
		{
			get
			{
				// Class of the query-type help span. It is applied only when non-empty.
				return m_sqWizardQueryTypeSelectionHelpTextCssClass;
			}

			set
			{
				m_sqWizardQueryTypeSelectionHelpTextCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardQueryTypeSelection")]
		[DefaultValue("How would like to specify the area on which to query")]
		[Localizable(true)]
		public string SQWizardQueryTypeSelectionHelpText
		{
			get
			{
				// InnerHtml of the query-type help span. It is not encoded.
				return m_sqWizardQueryTypeSelectionHelpText;
			}

			set
			{
				m_sqWizardQueryTypeSelectionHelpText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardQueryTypeSelection")]
		[DefaultValue("Search for")]
		[Localizable(true)]
		public string SQWizardMainOverlayLabelText
		{
			get
			{
				return m_sqWizardMainOverlayLabelText;
			}

			set
			{
				m_sqWizardMainOverlayLabelText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardQueryTypeSelection")]
		[DefaultValue("Draw feature")]
		[Localizable(true)]
		public string SQWizardQueryTypeSelectionDrawFeatureText
		{
			get
			{
				// Unlike most text properties here, both null and empty fall back to Draw feature,
				// so assigning an empty string cannot blank the radio label.
				if (string.IsNullOrEmpty(m_sqWizardQueryTypeSelectionDrawFeatureText))
					return "Draw feature";
				else
					return m_sqWizardQueryTypeSelectionDrawFeatureText;
			}

			set
			{
				m_sqWizardQueryTypeSelectionDrawFeatureText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardQueryTypeSelection")]
		[DefaultValue("Select feature")]
		[Localizable(true)]
		public string SQWizardQueryTypeSelectionSelectFeatureText
		{
			get
			{
				// Same fallback rule as the draw option: null or empty gives Select feature.
				if (string.IsNullOrEmpty(m_sqWizardQueryTypeSelectionSelectFeatureText))
					return  "Select feature";
				else
					return m_sqWizardQueryTypeSelectionSelectFeatureText;
			}

			set
			{
				m_sqWizardQueryTypeSelectionSelectFeatureText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardQueryTypeSelection")]
		[DefaultValue("SQWizardQueryTypeOptionsContainer")]
		[Localizable(false)]
		public string SQWizardQueryTypeSelectionOptionsContainerCssClass
		{
			get
			{
				// Class of the div that holds the two query-type radio buttons.
				return m_sqWizardQueryTypeSelectionOptionsContainerCssClass;
			}

			set
			{
				m_sqWizardQueryTypeSelectionOptionsContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardQueryTypeSelection")]
		[DefaultValue("SQQueryTypeButtonContainer")]
		[Localizable(false)]
		public string SQWizardQueryTypeSelectionButtonContainerCssClass
		{
			get
			{
				// Class of the div that holds the query-type Cancel and Next buttons.
				return m_sqWizardQueryTypeSelectionButtonContainerCssClass;
			}

			set
			{
				m_sqWizardQueryTypeSelectionButtonContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardQueryTypeSelection")]
		[DefaultValue("SQCancelButton")]
		[Localizable(false)]
		public string SQWizardCancelButtonCSSClass
		{
			get
			{
				// Used by the Cancel button of the select-feature confirmation panel, not by the
				// query-type step, which has its own cancel class property.
				return m_sqWizardCancelButtonCSSClass;
			}

			set
			{
				m_sqWizardCancelButtonCSSClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardQueryTypeSelection")]
		[DefaultValue("SQNextButton")]
		[Localizable(false)]
		public string SQWizardQueryTypeNextButtonCSSClass
		{
			get
			{
				// Class of the QueryTypeNext button, inserted into raw markup even when null.
				return m_sqWizardQueryTypeNextButtonCSSClass;
			}

			set
			{
				m_sqWizardQueryTypeNextButtonCSSClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardQueryTypeSelection")]
		[DefaultValue("SQCancelButton")]
		[Localizable(false)]
		public string SQWizardQueryTypeCancelButtonCSSClass
		{
			get
			{
				// Class of the QueryTypeCancel button, inserted into raw markup even when null.
				return m_sqWizardQueryTypeCancelButtonCSSClass;
			}

			set
			{
				m_sqWizardQueryTypeCancelButtonCSSClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardQueryTypeSelection")]
		[DefaultValue("Cancel")]
		[Localizable(true)]
		public string CancelbuttonText
		{
			get
			{
				// Label shared by four Cancel buttons: query type, draw feature, select-feature
				// overlay and confirmation. Its Cancel DefaultValue assigns nothing, so these
				// buttons are blank until the property is set.
				return m_cancelbuttonText;
			}

			set
			{
				m_cancelbuttonText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardQueryTypeSelection")]
		[DefaultValue("SQNextButton")]
		[Localizable(false)]
		public string SQWizardNextButtonCSSClass
		{
			get
			{
				return m_sqWizardNextButtonCSSClass;
			}

			set
			{
				m_sqWizardNextButtonCSSClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardQueryTypeSelection")]
		[DefaultValue("Next")]
		[Localizable(true)]
		public string NextButtonText
		{
			get
			{
				// Label shared by the Next buttons of the main, query-type and select-feature
				// overlay steps. Like CancelbuttonText, it stays null until it is assigned.
				return m_nextButtonText;
			}

			set
			{
				m_nextButtonText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardDrawFeature")]
		[DefaultValue("SQWizardDrawFeatureContainer")]
		[Localizable(false)]
		public string SQWizardDrawFeatureContainerCssClass
		{
			get
			{
				// Class of the draw-feature panel, whose server ID is SQWizardDrawFeature.
				return m_sqWizardDrawFeatureContainerCssClass;
			}

			set
			{
				m_sqWizardDrawFeatureContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardDrawFeature")]
		[DefaultValue("SQWizardDrawFeatureInstructionsLabel")]
		[Localizable(false)]
		public string SQWizardDrawFeatureHelpTextCssClass
		{
			get
			{
				// Class of the draw-feature help span. It is applied only when non-empty.
				return m_sqWizardDrawFeatureHelpTextCssClass;
			}

			set
			{
				m_sqWizardDrawFeatureHelpTextCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardDrawFeature")]
		[DefaultValue("Please draw the area on which to run the query")]
		[Localizable(true)]
		public string SQWizardDrawFeatureHelpText
		{
			get
			{
				// InnerHtml of the draw-feature help span. It is not encoded.
				return m_sqWizardDrawFeatureHelpText;
			}

			set
			{
				m_sqWizardDrawFeatureHelpText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardDrawFeature")]
		[DefaultValue("SQCancelButton")]
		[Localizable(false)]
		public string SQWizardDrawFeatureCancelButtonCSSClass
		{
			get
			{
				// Class of the DrawFeatureCancel button, inserted into raw markup.
				return m_sqWizardDrawFeatureCancelButtonCSSClass;
			}

			set
			{
				m_sqWizardDrawFeatureCancelButtonCSSClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardSelectFeature")]
		[DefaultValue("SQFeatureOverlayContainer")]
		[Localizable(false)]
		public string SQWizardSelectFeatureOverlayContainerCssClass
		{
			get
			{
				// Class of the overlay selection panel, whose server ID is
				// SQWizardSelectFeatureOverlay.
				return m_sqWizardSelectFeatureOverlayContainerCssClass;
			}

			set
			{
				m_sqWizardSelectFeatureOverlayContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardSelectFeature")]
		[DefaultValue("SQFeatureOverlayInstructionsLabel")]
		[Localizable(false)]
		public string SQWizardSelectFeatureOverlayHelpTextCssClass
		{
			get
			{
				// Class of that panel's help span. It is skipped when empty.
				return m_sqWizardSelectFeatureOverlayHelpTextCssClass;
			}

			set
			{
				m_sqWizardSelectFeatureOverlayHelpTextCssClass = value;
			}
		}


		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardSelectFeature")]
		[DefaultValue("Overlays to search against")]
		[Localizable(true)]		
		public string SQWizardSelectFeatureOverlayHelpText
		{
			get
			{
				// InnerHtml of the overlay selection help span. It is not encoded.
				return m_sqWizardSelectFeatureOverlayHelpText;
			}

			set
			{
				m_sqWizardSelectFeatureOverlayHelpText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardSelectFeature")]
		[DefaultValue("SQWizardSelectFeatureContainer")]
		[Localizable(false)]
		public string SQWizardSelectFeatureContainerCssClass
		{
			get
			{
				// Class of the confirmation panel, whose server ID is
				// SQWizardSelectFeatureConfirmation. That panel is added after the overlay
				// selection panel.
				return m_sqWizardSelectFeatureContainerCssClass;
			}

			set
			{
				m_sqWizardSelectFeatureContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardSelectFeature")]
		[DefaultValue("SQSelectFeatureInstructionsLabel")]
		[Localizable(false)]
		public string SQWizardSelectFeatureHelpTextCssClass
		{
			get
			{
				// Class of the confirmation panel's help span. It is skipped when empty.
				return m_sqWizardSelectFeatureHelpTextCssClass;
			}

			set
			{
				m_sqWizardSelectFeatureHelpTextCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardSelectFeature")]
		[DefaultValue("SQClearPreviousSelectionContainerCssClass")]
		[Localizable(false)]
		public string SQWizardClearPreviousSelectionContainerCssClass
		{
			get
			{
				// Class of the div around the ReplacePreviousSelection checkbox. It is applied
				// only when non-empty.
				return m_sqWizardSelectFeatureOverlayClearPreviousSelectionContainerCssClass;
			}

			set
			{
				m_sqWizardSelectFeatureOverlayClearPreviousSelectionContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardSelectFeature")]
		[DefaultValue("Please select an map feature on which to run the query")]
		[Localizable(true)]
		public string SQWizardSelectFeatureHelpText
		{
			get
			{
				// InnerHtml of the confirmation panel's help span. It is not encoded.
				return m_sqWizardSelectFeatureHelpText;
			}

			set
			{
				m_sqWizardSelectFeatureHelpText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardSelectFeature")]
		[DefaultValue("SQNextButton")]
		[Localizable(false)]
		public string SQWizardSelectFeatureNextButtonCSSClass
		{
			get
			{
				return m_sqWizardSelectFeatureNextButtonCSSClass;
			}

			set
			{
				m_sqWizardSelectFeatureNextButtonCSSClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardSelectFeature")]
		[DefaultValue("SQCancelButton")]
		[Localizable(false)]
		public string SQWizardSelectFeatureCancelButtonCSSClass
		{
			get
			{
				// Class of the SelectFeatureOverlayCancel button in the overlay selection step.
				return m_sqWizardSelectFeatureCancelButtonCSSClass;
			}

			set
			{
				m_sqWizardSelectFeatureCancelButtonCSSClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("SQResultsContainer")]
		[Localizable(false)]
		public string SQResultsContainerCssClass
		{
			get
			{
				// Base class of the results panel. CreateChildControls always appends " hidden",
				// so the panel starts hidden whatever this property holds.
				return m_sqResultsContainerCssClass;
			}

			set
			{
				m_sqResultsContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("SQNewSearchButton")]
		[Localizable(false)]
		public string SQWizardNewSearchButtonCSSClass
		{
			get
			{
				// Class attribute of the NewSearch button, added even when null.
				return m_sqWizardNewSearchButtonCSSClass;
			}

			set
			{
				m_sqWizardNewSearchButtonCSSClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("New Search")]
		[Localizable(true)]
		public string NewSearchText
		{
			get
			{
				// InnerHtml of the NewSearch button. The New Search default is metadata only.
				return m_newSearchText;
			}

			set
			{				
				m_newSearchText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("SQResetQueryAttributesContainer")]
		[Localizable(false)]
		public string SQResetQueryAttributesContainerCssClass
		{
			get
			{
				// Class of the div that holds the reset link inside the attribute section.
				return m_resetQueryAttributesContainerCssClass;
			}

			set
			{				
				m_resetQueryAttributesContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("SQResetLink")]
		[Localizable(false)]
		public string SQWizardResetAnchorCSSClass
		{
			get
			{
				// Class inserted into the reset link's raw markup.
				return m_sqWizardResetAttributeSelectionAnchorCSSClass;
			}

			set
			{				
				m_sqWizardResetAttributeSelectionAnchorCSSClass = value;
			}
		}


		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("Reset attribute selection")]
		[Localizable(true)]
		public string ResetAttributeSelectionText
		{
			get
			{
				// Text of the reset link, placed into the anchor markup without encoding.
				return m_resetAttributeSelectionText;
			}

			set
			{				
				m_resetAttributeSelectionText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("SQExport")]
		[Localizable(false)]
		public string ExportLinkCssClass
		{
			get
			{
				// Class attribute of the exportBtn button.
				return m_exportLinkCssClass;
			}

			set
			{
				m_exportLinkCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("Export")]
		[Localizable(true)]
		public string SQWizardExportText
		{
			get
			{
				// InnerHtml of the exportBtn button.
				return m_sqWizardExportText;
			}

			set
			{
				m_sqWizardExportText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("SQResultsOptionsContainerCssClass")]
		[Localizable(false)]
		public string SQWizardResultsOptionsContainerCssClass
		{
			get
			{
				return m_sqWizardResultsOptionsContainerCssClass;
			}

			set
			{
				m_sqWizardResultsOptionsContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("SQWizardDrawFeatureButtonsContainerCssClass")]
		[Localizable(false)]
		public string SQWizardDrawFeatureButtonsContainerCssClass
		{
			get
			{
				// Class of the div that holds the draw-feature Cancel button.
				return m_sqWizardDrawFeatureButtonsContainerCssClass;
			}

			set
			{
				m_sqWizardDrawFeatureButtonsContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("SQFinishedButtonContainerCssClass")]
		[Localizable(false)]
		public string SQFinishedButtonContainerCssClass
		{
			get
			{
				// Class of the div that holds the Export and New search buttons at the bottom of
				// the results panel.
				return m_sqFinishedButtonContainerCssClass;
			}

			set
			{
				m_sqFinishedButtonContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("SQExportButtonContainerCssClass")]
		[Localizable(false)]
		public string SQExportButtonContainerCssClass
		{
			get
			{
				return m_sqWizardExportButtonContainerCssClass;
			}

			set
			{
				m_sqWizardExportButtonContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("SQWizardShowAllButtonContainerCssClass")]
		[Localizable(false)]
		public string SQWizardShowAllButtonContainerCssClass
		{
			get
			{
				return m_sqWizardShowAllButtonContainerCssClass;
			}

			set
			{
				m_sqWizardShowAllButtonContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("SQShowAllResultsButton")]
		[Localizable(false)]
		public string SQWizardShowAllButtonCSSClass
		{
			get
			{
				return m_sqWizardShowAllButtonCSSClass;
			}

			set
			{
				m_sqWizardShowAllButtonCSSClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("../images/show_all.gif")]
		[Editor("System.Web.UI.Design.ImageUrlEditor,System.Design", typeof(System.Drawing.Design.UITypeEditor))]		
		public string SQWizardShowAllButtonImgSrc
		{
			get
			{
				return m_sqWizardShowAllButtonImgSrc;
			}

			set
			{
				m_sqWizardShowAllButtonImgSrc = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardSelectFeature")]
		[DefaultValue("SQSelectFeatureConfirmationButtonContainerCssClass")]
		[Localizable(false)]
		public string SQWizardSelectFeatureConfirmationButtonContainerCssClass
		{
			get
			{
				// Class of the div that holds the confirmation panel's Cancel button.
				return m_sqWizardSelectFeatureConfirmationButtonContainerCssClass;
			}

			set
			{
				m_sqWizardSelectFeatureConfirmationButtonContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardSelectFeature")]
		[DefaultValue("SQSelectFeatureButtonsContainer")]
		[Localizable(false)]
		public string SQWizardSelectFeatureButtonsContainerCssClass
		{
			get
			{
				// Class of the div that holds the overlay selection step's Cancel and Next
				// buttons.
				return m_sqWizardSelectFeatureButtonsContainerCssClass;
			}

			set
			{
				m_sqWizardSelectFeatureButtonsContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("SQWizardQueryTypeSelectionCancelButtonContainerCssClass")]
		[Localizable(false)]
		public string SQWizardQueryTypeSelectionCancelButtonContainerCssClass
		{
			get
			{
				return m_sqWizardQueryTypeSelectionCancelButtonContainerCssClass;
			}

			set
			{
				m_sqWizardQueryTypeSelectionCancelButtonContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("SQWizardQueryTypeSelectionNextButtonContainerCssClass")]
		[Localizable(false)]
		public string SQWizardQueryTypeSelectionNextButtonContainerCssClass
		{
			get
			{
				return m_sqWizardQueryTypeSelectionNextButtonContainerCssClass;
			}

			set
			{
				m_sqWizardQueryTypeSelectionNextButtonContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardSelectFeature")]
		[DefaultValue("SQSelectFeatureCancelButtonContainerCssClass")]
		[Localizable(false)]
		public string SQWizardSelectFeatureCancelButtonContainerCssClass
		{
			get
			{
				return m_sqWizardSelectFeatureCancelButtonContainerCssClass;
			}

			set
			{
				m_sqWizardSelectFeatureCancelButtonContainerCssClass = value;
			}
		}
	
		/// <summary>
		/// 
		/// </summary>
		[Category("SQWizardSelectFeature")]
		[DefaultValue("SQSelectFeatureNextButtonContainerCssClass")]
		[Localizable(false)]
		public string SQWizardSelectFeatureNextButtonContainerCssClass
		{
			get
			{
				return m_sqWizardSelectFeatureNextButtonContainerCssClass;
			}

			set
			{
				m_sqWizardSelectFeatureNextButtonContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("Show results on map")]
		[Localizable(true)]
		public string SQShowResultsOnMapText
		{
			get
			{
				// Text of the ToggleOnOffShowAllResults checkbox, which starts checked.
				return m_showResultsOnMapText;
			}

			set
			{
				m_showResultsOnMapText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("SQShowResultsOnMapTextContainerCssClass")]
		[Localizable(false)]
		public string SQShowResultsOnMapTextContainerCssClass
		{
			get
			{
				return m_showResultsOnMapTextContainerCssClass;
			}

			set
			{
				m_showResultsOnMapTextContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("SQShowResultsOnMapOptionsContainerCssClass")]
		[Localizable(false)]
		public string SQShowResultsOnMapOptionsContainerCssClass
		{
			get
			{
				// Class of the showResultsOnMapContainer div, added even when null.
				return m_showResultsOnMapOptionsContainerCssClass;
			}

			set
			{
				m_showResultsOnMapOptionsContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("ResultsheadContainerCssClass")]
		[Localizable(false)]
		public string ResultsheadContainerCssClass
		{
			get
			{
				// Class of the resultsHeadContainer div. It is skipped when empty.
				return m_resultsHeadContainerCssClass;
			}

			set
			{
				m_resultsHeadContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("SQResultsDisplayTextContainerCssClass")]
		[Localizable(false)]
		public string SQResultsDisplayTextContainerCssClass
		{
			get
			{
				return m_actualResultsDisplayTextContainerCssClass;
			}

			set
			{
				m_actualResultsDisplayTextContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("SQWizardResultsText")]
		[Localizable(false)]
		public string SQResultsDisplayTextCssClass
		{
			get
			{
				// Class of the span that shows the results heading.
				return m_sqWizardResultsTextCssClass;
			}

			set
			{
				m_sqWizardResultsTextCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("Query Results")]
		[Localizable(true)]
		public string SQWizardResultsLabelText
		{
			get
			{
				// InnerHtml of the results heading span. The Query Results default is metadata
				// only.
				return m_sqWizardResultsText;
			}

			set
			{
				m_sqWizardResultsText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("SQResultsCountContainerCssClass")]
		[Localizable(false)]
		public string SQResultsCountContainerCssClass
		{
			get
			{
				return m_actualResultsCountContainerCssClass;
			}

			set
			{
				m_actualResultsCountContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("SQResultsCountText")]
		[Localizable(false)]
		public string SQResultsCountTextCssClass
		{
			get
			{
				return m_sqWizardResultsCountTextCssClass;
			}

			set
			{
				m_sqWizardResultsCountTextCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("ResultsAttributeQueryContainerCssClass")]
		[Localizable(false)]
		public string ResultsAttributeQueryContainerCssClass
		{
			get
			{
				// Class of the attributeQueryContainer div. " hidden" is always appended to it.
				return m_resultsAttributeQueryContainerCssClass;
			}

			set
			{
				m_resultsAttributeQueryContainerCssClass = value;
			}
		}


		/// <summary>
		/// 
		/// </summary>
		[Category("SQResults")]
		[DefaultValue("ResultsAttributeQueryTextCssClass")]
		[Localizable(false)]
		public string ResultsAttributeQueryTextCssClass
		{
			get
			{
				// Class of the attributeQueryText span inside that container.
				return m_resultsAttributeQueryTextCssClass;
			}

			set
			{
				m_resultsAttributeQueryTextCssClass = value;
			}
		}
		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Select query type")]
		[Localizable(true)]
		public string HelpText
		{
			get
			{
				return m_helpText;
			}
		
			set
			{
				m_helpText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("")]
		[Localizable(false)]
		public string ClientSideDrawActivated
		{
			get
			{
				// Name of a client function that is called after the built-in drawActivated
				// handler whenever the polygon or circle tool activates. Leave it empty to use
				// only the built-in handler.
				return m_clientSideDrawActivated;
			}
		
			set
			{
				m_clientSideDrawActivated = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("")]
		[Localizable(false)]
		public string ClientSideDrawDeActivated
		{
			get
			{
				// Client function assigned as the deactivation handler of both drawing tools. When
				// it is empty, neither tool gets a deactivation handler from this control.
				return m_clientSideDrawDeActivated;
			}

			set
			{
				m_clientSideDrawDeActivated = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("")]
		[Localizable(false)]
		public string ExportTextLabelContainerCssClass
		{
			get
			{
				return m_sqWizardExportTextLabelContainerCssClass;
			}

			set
			{
				m_sqWizardExportTextLabelContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("")]
		[Editor("System.Web.UI.Design.ImageUrlEditor,System.Design", typeof(System.Drawing.Design.UITypeEditor))]		
		public string DrawAreaImageUrl
		{
			get
			{
				// Source of the image next to the area option. An unset value leaves Src null.
				return m_drawAreaImageUrl;
			}

			set
			{
				m_drawAreaImageUrl = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Draw an area")]
		[Localizable(true)]
		public string DrawAreaImageTooltTip
		{
			get
			{
				// Sent escaped to the client as drawAreaToolTip. The server sets no title on the
				// image itself.
				return m_drawAreaImageTooltTip;
			}

			set
			{
				m_drawAreaImageTooltTip = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("")]
		[Editor("System.Web.UI.Design.ImageUrlEditor,System.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public string DrawCircleImageUrl
		{
			get
			{
				// Source of the image next to the circle option.
				return m_drawCircleImageUrl;
			}

			set
			{
				m_drawCircleImageUrl = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Draw a circle")]
		[Localizable(true)]
		public string DrawCircleImageTooltTip
		{
			get
			{
				// Sent escaped to the client as drawCircleToolTip.
				return m_drawCircleImageTooltTip;
			}

			set
			{
				m_drawCircleImageTooltTip = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Freehand")]
		[Localizable(true)]
		public string DrawFreehandText
		{
			get
			{
				// Label of the rdoFreeHand radio button, which starts checked.
				return m_drawFreehandText;
			}

			set
			{
				m_drawFreehandText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Radius")]
		[Localizable(true)]
		public string DrawRadiusText
		{
			get
			{
				// Label of the rdoRadius radio button.
				return m_drawRadiusText;
			}

			set
			{
				m_drawRadiusText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Meters")]
		[Localizable(true)]
		public string RadiusUnits
		{
			get
			{
				// Text of the label after the radius option, for example Meters once it is set to
				// that.
				return m_radiusUnits;
			}

			set
			{
				m_radiusUnits = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Select the attribute to query on")]
		[Localizable(true)]
		public string AttributeInitialText
		{
			get
			{
				// Used twice: as the text of the attribute combo's placeholder item and, escaped,
				// as attributeInitialText in the client settings.
				return m_attributeInitialText;
			}

			set
			{
				m_attributeInitialText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Select an operator")]
		[Localizable(true)]
		public string OperatorsInitialText
		{
			get
			{
				// Used twice: as the operator combo's placeholder text and, escaped, as
				// operatorInitialText.
				return m_operatorsInitialText;
			}

			set
			{
				m_operatorsInitialText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Select an attribute value")]
		[Localizable(true)]
		public string ValueInitialText
		{
			get
			{
				// Used twice: as the value combo's placeholder text and, escaped, as
				// valuesInitialText.
				return m_valueInitialText;
			}

			set
			{
				m_valueInitialText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Using an attribute")]
		[Localizable(true)]
		public string AttributeHelpText
		{
			get
			{
				// InnerHtml of the first help div in the attribute section. It is not encoded.
				return m_attributeHelpText;
			}

			set
			{
				m_attributeHelpText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("SQAttributeContainer")]
		[Localizable(false)]
		public string AttributeContainerCssClass
		{
			get
			{
				// Class of the attribute section div, added without an empty check.
				return m_attributeContainerCssClass;
			}

			set
			{
				m_attributeContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("SQAttributeHelpText")]
		[Localizable(false)]
		public string AttributeHelpTextCssClass
		{
			get
			{
				// Class of the attribute help div.
				return m_attributeHelpTextCssClass;
			}

			set
			{
				m_attributeHelpTextCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("SQAttributeHelpText2CssClass")]
		[Localizable(false)]
		public string AttributeHelpText2CssClass
		{
			get
			{
				// Class of the span that holds AttributeHelpText2.
				return m_attributeHelpText2CssClass;
			}

			set
			{
				m_attributeHelpText2CssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("SQAttributeHelpText2ContainerCssClass")]
		[Localizable(false)]
		public string AttributeHelpText2ContainerCssClass
		{
			get
			{
				// Class of the div around that second help span.
				return m_attributeHelpText2ContainerCssClass;
			}

			set
			{
				m_attributeHelpText2ContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Specify the attribute value to test against")]
		[Localizable(true)]
		public string AttributeHelpText2
		{
			get
			{
				// InnerHtml of the second help span, which is the last element of the attribute
				// section.
				return m_attributeHelpText2;
			}

			set
			{
				m_attributeHelpText2 = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("SQAttributeDDLContainerCssClass")]
		[Localizable(false)]
		public string AttributeDDLContainerCssClass
		{
			get
			{
				// Class of the div that wraps the attribute combo.
				return m_attributeDDLContainerCssClass;
			}
		
			set
			{
				m_attributeDDLContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("SQOperatorDDLContainerCssClass")]
		[Localizable(false)]
		public string OperatorDDLContainerCssClass
		{
			get
			{
				// Class of the div that wraps the operator combo.
				return m_operatorDDLContainerCssClass;
			}

			set
			{
				m_operatorDDLContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("SQValueDDLContainerCssClass")]
		[Localizable(false)]
		public string ValueDDLContainerCssClass
		{
			get
			{
				// Class of the div that wraps the value combo.
				return m_valueDDLContainerCssClass;
			}

			set
			{
				m_valueDDLContainerCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Styled")]
		[Localizable(false)]
		public string AttributeComboBoxCssClass
		{
			get
			{
				// Assigned to the attribute combo's CssClass with no empty check, unlike the
				// overlay combo.
				return m_ddlAttributeCssClass;
			}

			set
			{
				m_ddlAttributeCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Styled")]
		[Localizable(false)]
		public string OperatorComboBoxCssClass
		{
			get
			{
				// Assigned to the operator combo's CssClass with no empty check.
				return m_ddlOperatorCssClass;
			}

			set
			{
				m_ddlOperatorCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Styled")]
		[Localizable(false)]
		public string ValueComboBoxCssClass
		{
			get
			{
				// Assigned to the value combo's CssClass with no empty check.
				return m_ddlValueCssClass;
			}

			set
			{
				m_ddlValueCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Loading attribute values....")]
		[Localizable(true)]
		public string ValuesLoadingText
		{
			get
			{
				// LoadingText of the value combo only. The other combos use the overlay loading
				// text.
				return m_valuesLoadingText;
			}

			set
			{
				m_valuesLoadingText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Select an attribute")]
		[Localizable(true)]
		public string SelectAttributeErrorText
		{
			get
			{
				// Escaped and sent as selectAttributeErrorText. The server never displays it
				// itself.
				return m_selectAttributeErrorText;
			}
			set
			{
				m_selectAttributeErrorText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Select an operator")]
		[Localizable(true)]
		public string SelectOperatorErrotText 
		{ 
			get
			{
				// Escaped and sent as selectOperatorErrorText.
				return m_selectOperatorErrotText;
			}
			set
			{
				m_selectOperatorErrotText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Select an attribute value")]
		[Localizable(true)]
		public string SelectValuesErrorText 
		{
			get
			{
				// Escaped and sent as selectValueErrorText.
				return m_selectValuesErrorText;
			}
			set
			{
				m_selectValuesErrorText = value;
			}
		}

		/// <summary>
		/// Render method extends base class.
		/// </summary>
		/// <param name="writer">The HtmlTextWriter to write the control out to.</param>
		protected override void Render(HtmlTextWriter writer)
		{
			// The license check and the visibility test together mirror CreateChildControls. When
			// either fails, nothing at all is written, not even the wrapper div.
			if (IsLicenced("GeognoSIS|Webmap", "9.0") && Visible)
			{						
                // The base Render is not called. This plain div, whose id is the server ID rather
                // than the ClientID, replaces the control's own tag, so any attributes the base
                // would render are not emitted.
                writer.Write(string.Format("<div id=\"{0}\">", ID));
                // Child markup must come before the script, because the script's last statement
                // looks up the numeric entry container by id as soon as it runs.
                RenderChildren(writer);
				writer.Write("</div>");

				// GetControlPrefix is inherited, and its result goes to the client as prefix, in
				// single quotes.
				string prefix = GetControlPrefix();
				string operators = GetOperatorsJSON();
				string imageDetails = GetIconJSON();
				// GetOperatorsJSON and GetIconJSON already read the spatialquery section, and this
				// line reads it once more for drawing styles, ShowAttribute and MaxValues. A
				// missing section makes the DrawingStyles access throw.
				QueryConfiguration config = (QueryConfiguration)ConfigurationManager.GetSection("spatialquery");
				string drawingStylesJSON = config.DrawingStyles.GetJson();
				// When ShowAttribute is false, the attribute section is not rendered, and the
				// client receives the literal null for these three combo references instead of the
				// window names that match the combo IDs.
				string attributeComboRef = (config.ShowAttribute) ? "window.ddlAttributes" : "null";
				string operatorComboRef = (config.ShowAttribute) ? "window.ddlOperators" : "null";
				string valuesComboRef = (config.ShowAttribute) ? "window.ddlValues" : "null";

				// Opens the script block and writes the drawing-styles JSON as its own statement
				// before the constructor call, through the Write(format, arg) overload. The
				// constructor later receives DrawingStyles.MapName as styleMap without quotes, so
				// that name is read as a JavaScript expression, not a string.
				writer.Write("<script type=\"text/javascript\">//<![CDATA[\r\n" + "{0};\r\n", config.DrawingStyles.GetJson());
				// The client object is created as a global variable named after the server ID, and
				// the generated handlers reach it as "window.<ID>". IDs must therefore be valid
				// JavaScript identifiers and unique on the page. Doubled braces are literal braces
				// in String.Format. Every string placeholder is wrapped in single quotes, and the
				// configured texts are escaped for them.
				writer.Write("var {0} = new Talbenor.SpatialQuery( {{id:'{0}', mapID:'{1}', prefix:'{2}', drawCircleToolTip:'{3}', drawAreaToolTip:'{4}', buttonContainerCssClass:'{5}', selectContainerCssClass:'{6}',selectAttributeErrorText:'{7}', selectOperatorErrorText:'{8}', selectValueErrorText:'{9}', operatorConfigs:{10},styleMap:{12}, searchForOverlayCombo:window.SQddlOverlays, loading:{13}, queryOverlaysAllText:{14}, overlaysListIntialText: {15}, ddlAttributes:{16}, ddlOperators:{17}, ddlValues:{18}, attributeInitialText:'{19}', operatorInitialText:'{20}', valuesInitialText:'{21}', maxValues:{22}, ddlQueryWithOverlay:ddlSelectableFeaturesOverlays,resultsTableCssClass:'{23}', resultsTablePropertyNameCssClass:'{24}',resultsRowCssClass:'{25}',alternateResultsRowCssClass:'{26}',resultsDataCssClass:'{27}', showPropertyNamesInResults:{28}, {29} }} );\r\n" + "window.{0}.toggleDisabled(document.getElementById('{11}_numericEntryContainer'), true);",
					new object[]{this.ID, this.AssociatedMapID, prefix, EscapeInvalidJavascriptChars(DrawCircleImageTooltTip), EscapeInvalidJavascriptChars(DrawAreaImageTooltTip),
						this.m_drawingContainerCssClass, this.m_selectableFeaturesOverlaysContainerCssClass, EscapeInvalidJavascriptChars(SelectAttributeErrorText), EscapeInvalidJavascriptChars(SelectOperatorErrotText), 
						EscapeInvalidJavascriptChars(SelectValuesErrorText), operators, this.ClientID, config.DrawingStyles.MapName, GetLoadingJson(m_overlaysLoadingText), GetJsonString(m_allOverlaysText)
						, GetJsonString(m_overlaysListInitialText), attributeComboRef, operatorComboRef, valuesComboRef, EscapeInvalidJavascriptChars(m_attributeInitialText), 
						EscapeInvalidJavascriptChars(m_operatorsInitialText), EscapeInvalidJavascriptChars(m_valueInitialText), config.MaxValues,m_resultsTableCssClass, m_resultsTablePropertyNameCssClass,m_resultsRowCssClass,
						m_altResultsRowCssClass, m_resultsDataCssClass, m_showPropertyNamesInResults.ToString().ToLower(),imageDetails});
				// Runs last, once the object exists, and calls getQueryLayers on it by its bare
				// name. This works because var at the top level of a script declares a global.
				writer.Write("{0}.getQueryLayers();\r\n" + "//]]\r\n</script>", this.ID);
		
			}
		}


		/// <summary>
		/// Builds the loading object for the client settings. With nothing set and the text Loading
		/// overlays...., it yields { image:'',imageHeight:16,imageWidth:16, cssClass:'',
		/// text:'Loading overlays....'}, because null fields format as empty and the size
		/// properties fall back to 16. Only the text is escaped; image and class go in raw inside
		/// quotes.
		/// </summary>
		private string GetLoadingJson(string text)
		{
			return string.Format("{{ image:'{0}',imageHeight:{1},imageWidth:{2}, cssClass:'{3}', text:'{4}'}}",
								 					new object[]{this.m_loadingImage,this.LoadingImageHeight,this.LoadingImageWidth,this.m_loadingPanelCssClass, EscapeInvalidJavascriptChars(text)});
		}


		/// <summary>
		/// Get the Operators that define the SQ. The idea is that applications can override
		/// and eliminate or enhance the functionality. Operators are defined in the 
		/// SpatialQuery.Json file.
		/// </summary>
		/// <returns></returns>
		private string GetOperatorsJSON()
		{
			// The operator list comes only from the spatialquery section. The section itself must
			// exist, but a null or empty Operators array is allowed.
			QueryConfiguration config = (QueryConfiguration)ConfigurationManager.GetSection("spatialquery");
			// With no operators configured the client gets an empty list.
			string operatorsJson = "[]";
			if (config.Operators != null && config.Operators.Length > 0)
			{							
				StringBuilder operators = new StringBuilder("[");
				// Each configured operator becomes one object literal, in configuration order.
				// Each of its four resource keys is looked up through the inherited GetValue only
				// when the key is present; a missing key leaves that label empty instead of
				// failing.
				for(int i=0;i<config.Operators.Length;i++)
				{
					string dateText = "";					
					if(!string.IsNullOrEmpty(config.Operators[i].DateResourceKey)) 
						dateText = GetValue(config.Operators[i].DateResourceKey);

                    string booleanText = "";
                    if (!string.IsNullOrEmpty(config.Operators[i].BooleanResourceKey))
                        booleanText = GetValue(config.Operators[i].BooleanResourceKey);

					string stringText = "";
					if (!string.IsNullOrEmpty(config.Operators[i].StringResourceKey))
						stringText = GetValue(config.Operators[i].StringResourceKey);

					string text = "";
					if (!string.IsNullOrEmpty(config.Operators[i].ResourceKey))
						text = GetValue(config.Operators[i].ResourceKey);

					// The operator value is lowercased but not escaped, so NOT LIKE becomes 'not
					// like'; the four labels are escaped. The three flags are lowercased, so a
					// bool True becomes true. If every key of the = operator resolved to Equals,
					// the entry would read { value:'=', text:'Equals', dateText:'Equals',
					// boolText:'Equals', stringText:'Equals', canBeUsedForBool:true, ... }.
					operators.AppendFormat("{{ value:'{0}', text:'{1}', dateText:'{2}', boolText:'{3}', stringText:'{4}', canBeUsedForBool:{5}, canBeUsedForDate:{6}, canBeUsedForString:{7} }},",
						new object[] {config.Operators[i].Value.ToString().ToLower() ,EscapeInvalidJavascriptChars(text), EscapeInvalidJavascriptChars(dateText), EscapeInvalidJavascriptChars(booleanText), EscapeInvalidJavascriptChars(stringText), config.Operators[i].CanBeUsedForBooleans.ToString().ToLower(),
						config.Operators[i].CanBeUsedForDates.ToString().ToLower(), config.Operators[i].CanBeUsedForStrings.ToString().ToLower() });					
				}
				// Drops the trailing comma. At least one entry exists in this branch, so the list
				// closes as [{...},{...}] with no empty slot.
				if (operators[operators.Length - 1] == ',') operators.Remove(operators.Length - 1, 1);

				operators.Append("]");

				// Render inserts this text unquoted as operatorConfigs, so it must stay a
				// JavaScript array literal. An empty configuration gives [].
				operatorsJson = operators.ToString();
			}
			return operatorsJson;
		}

		
		

		/// <summary>
		/// 
		/// </summary>
		protected override void CreateChildControls()
		{
			// Builds nothing for an invisible or unlicensed control, so the map hooks further down
			// are skipped too, and the page's map gets no spatial query tools.
			if (IsLicenced("GeognoSIS|Webmap", "9.0") && Visible)
			{
				// The section must be present, because its ShowAttribute value decides whether the
				// attribute query controls render.
				QueryConfiguration config = (QueryConfiguration)ConfigurationManager.GetSection("spatialquery");

				HtmlGenericControl rootdiv = new HtmlGenericControl("div");
				// An ID of SpatialQuery1 gives SpatialQuery1ControlContainer. ASP.NET then
				// prefixes it with this naming container's client id when rendering.
				rootdiv.ID = this.ID + "ControlContainer";
				Controls.Add(rootdiv);

				// The control's own CssClass goes on this inner div, because Render replaces the
				// outer tag with a bare div.
				if (!string.IsNullOrEmpty(this.CssClass))
				{
					rootdiv.Attributes.Add("class", this.CssClass);
				}

				// First wizard step. It collects the overlay to search and, optionally, an
				// attribute condition, and is fully assembled before it is attached to rootdiv.
				HtmlGenericControl maincontainerdiv = new HtmlGenericControl("div");
				if (!string.IsNullOrEmpty(m_sqWizardMainContainerCssClass))
					maincontainerdiv.Attributes.Add("class", m_sqWizardMainContainerCssClass);

				HtmlGenericControl mainhelptextSpan = new HtmlGenericControl("span");
				if (!string.IsNullOrEmpty(m_sqWizardMainHelpTextCssClass))
					mainhelptextSpan.Attributes.Add("class", m_sqWizardMainHelpTextCssClass);

				mainhelptextSpan.InnerHtml = m_sqWizardMainHelpText;

				// Fixed server IDs such as SQWizardMain are unique on the page only because this
				// control, as a naming container, prefixes them.
				maincontainerdiv.ID = "SQWizardMain";
				maincontainerdiv.Controls.Add(mainhelptextSpan);
				maincontainerdiv.Controls.Add(new HtmlGenericControl("br"));

		

				HtmlGenericControl mainOverlaycontainerDiv = new HtmlGenericControl("div");
				if (!string.IsNullOrEmpty(m_OverlaysContainerCssClass))
					mainOverlaycontainerDiv.Attributes.Add("class", m_OverlaysContainerCssClass);

				HtmlGenericControl overlayscontainer = new HtmlGenericControl("div");
				// Render's script refers to window.SQddlOverlays, so renaming this ID means
				// editing that script template too. The loading and error settings come from the
				// overlay loading and error properties.
				ComboBox overlayscombobox = new ComboBox()	{
																DropDownStyle = ComboBoxStyle.Simple,
																ID = "SQddlOverlays",
																LoadingImage = m_loadingImage,
																LoadingImageWidth = LoadingImageWidth,
																LoadingImageHeight = LoadingImageHeight,
																LoadingText = m_overlaysLoadingText,
																LoadingPanelCssClass = LoadingPanelCssClass,
																ErrorText = m_overlaysErrorText
															};

				if (!string.IsNullOrEmpty(m_overlayComboCssClass))
					overlayscombobox.CssClass = m_overlayComboCssClass;

				HtmlGenericControl overlaySectionLabel = new HtmlGenericControl("span");
				if (!string.IsNullOrEmpty(m_labelCssClas))
					overlaySectionLabel.Attributes.Add("class", m_labelCssClas);

				overlaySectionLabel.InnerHtml = this.m_overlayLabelText;

				overlayscontainer.Controls.Add(overlaySectionLabel);
				overlayscontainer.Controls.Add(overlayscombobox);
				mainOverlaycontainerDiv.Controls.Add(overlayscontainer);

		

				HtmlGenericControl attributecontainerdiv = new HtmlGenericControl("div");
				// Visible false removes the whole attribute section from the output. Render reads
				// the same ShowAttribute flag and passes null for the three attribute combos in
				// that case.
				attributecontainerdiv.Visible = config.ShowAttribute;
				mainOverlaycontainerDiv.Controls.Add(attributecontainerdiv);
				attributecontainerdiv.Attributes.Add("class", m_attributeContainerCssClass);

				HtmlGenericControl attributeHelpTextContainerDiv = new HtmlGenericControl("div");
				attributeHelpTextContainerDiv.InnerHtml = m_attributeHelpText;
				attributeHelpTextContainerDiv.Attributes.Add("class", m_attributeHelpTextCssClass);
				attributecontainerdiv.Controls.Add(attributeHelpTextContainerDiv);

				HtmlGenericControl attributeddlcontainerDiv = new HtmlGenericControl("div");
				attributecontainerdiv.Controls.Add(attributeddlcontainerDiv);
				attributeddlcontainerDiv.Attributes.Add("class", m_attributeDDLContainerCssClass);
				// ddlAttributes, ddlOperators and ddlValues are the IDs that Render's script names
				// as window.ddlAttributes, window.ddlOperators and window.ddlValues.
				ComboBox ddlAttribute = new ComboBox() {DropDownStyle = ComboBoxStyle.Simple, ID = "ddlAttributes"};
				attributeddlcontainerDiv.Controls.Add(ddlAttribute);
				// Each attribute-query combo starts with one selected placeholder item whose value
				// is empty. Its text is the matching initial-text property, which Render also
				// sends to the client.
				ddlAttribute.Items.Add(new ListItem(m_attributeInitialText, ""){ Selected = true });
				ddlAttribute.CssClass = m_ddlAttributeCssClass;

				
				
				HtmlGenericControl operatocontainerdiv = new HtmlGenericControl("div");
				operatocontainerdiv.Attributes.Add("class", m_operatorDDLContainerCssClass);
				attributecontainerdiv.Controls.Add(operatocontainerdiv);

				ComboBox ddlOperator = new ComboBox() {ID = "ddlOperators", DropDownStyle = ComboBoxStyle.Simple};
				operatocontainerdiv.Controls.Add(ddlOperator);
				ddlOperator.Items.Add(new ListItem(m_operatorsInitialText, "") { Selected = true });
				ddlOperator.CssClass = m_ddlOperatorCssClass;
			

				HtmlGenericControl valuescontainerdiv = new HtmlGenericControl("div");
				valuescontainerdiv.Attributes.Add("class", m_valueDDLContainerCssClass);
				attributecontainerdiv.Controls.Add(valuescontainerdiv);

				// Unlike the other combos, this one uses the DropDownList style, and it carries
				// its own loading and error texts.
				ComboBox ddlValues = new ComboBox()	{
															DropDownStyle = ComboBoxStyle.DropDownList, 
															ID="ddlValues",
															LoadingImage = m_loadingImage,
															LoadingImageWidth = LoadingImageWidth,
															LoadingImageHeight = LoadingImageHeight,
															LoadingText = m_valuesLoadingText,
															LoadingPanelCssClass = LoadingPanelCssClass,
															ErrorText = m_valuesErrorText
														};
				valuescontainerdiv.Controls.Add(ddlValues);
				ddlValues.Items.Add(new ListItem(m_valueInitialText, "") { Selected = true });
				ddlValues.CssClass = m_ddlValueCssClass;

				HtmlGenericControl resetattributequeriescontainer = new HtmlGenericControl("div");
				resetattributequeriescontainer.Attributes.Add("class",m_resetQueryAttributesContainerCssClass);
				attributecontainerdiv.Controls.Add(resetattributequeriescontainer);
				// The link markup is emitted verbatim, so its id is exactly the server ID plus
				// ResetLink, for example SpatialQuery1ResetLink, with no naming-container prefix.
				// The class and the text are inserted without encoding.
				resetattributequeriescontainer.Controls.Add(new Literal(){
																			Text = string.Format("<a id={0}ResetLink class=\"{1}\" href=\"javascript:void(0)\">{2}</a>",
																			this.ID,this.m_sqWizardResetAttributeSelectionAnchorCSSClass,this.ResetAttributeSelectionText)
																		 });

				HtmlGenericControl helpText2containerdiv = new HtmlGenericControl("div");
				attributecontainerdiv.Controls.Add(helpText2containerdiv);
				helpText2containerdiv.Attributes.Add("class",m_attributeHelpText2ContainerCssClass);
				HtmlGenericControl helpText2 = new HtmlGenericControl("span");
				helpText2containerdiv.Controls.Add(helpText2);
				helpText2.Attributes.Add("class",m_attributeHelpText2CssClass);
				helpText2.InnerHtml = m_attributeHelpText2;
				

		

				HtmlGenericControl mainbuttoncontainerdiv = new HtmlGenericControl("div");
				mainbuttoncontainerdiv.ID = "SQWizardMainButtonContainer";
				if (!string.IsNullOrEmpty(m_sqWizardMainButtonContainerCssClass))
					mainbuttoncontainerdiv.Attributes.Add("class", m_sqWizardMainButtonContainerCssClass);

				// Literal buttons keep plain ids built from the server ID, for example
				// SpatialQuery1MainNextButton. The later wizard buttons follow the same pattern of
				// server ID, then step, then action.
				mainbuttoncontainerdiv.Controls.Add(new Literal()
					{
						Text = string.Format("<button id=\"{0}MainNextButton\" class=\"{1}\" >{2}</button>", this.ID, m_sqWizardMainNextButtonCSSClass, NextButtonText)
					});

				mainbuttoncontainerdiv.Controls.Add(new Literal()
					{
						Text = "<div class=\"spacer\"></div>"
					});

				

				// The overlay area and the button row are added after the help span and line
				// break, so they render below them. Throughout this method, the order of
				// Controls.Add calls is the render order.
				maincontainerdiv.Controls.Add(mainOverlaycontainerDiv);
				maincontainerdiv.Controls.Add(mainbuttoncontainerdiv);
				rootdiv.Controls.Add(maincontainerdiv);



				// Second step, in which the user chooses between drawing an area and selecting a
				// map feature.
				HtmlGenericControl querytypegenericdiv = new HtmlGenericControl("div");
				if (!string.IsNullOrEmpty(m_sqWizardQueryTypeSelectionContainerCssClass))
					querytypegenericdiv.Attributes.Add("class", m_sqWizardQueryTypeSelectionContainerCssClass);
				querytypegenericdiv.ID = "SQWizardQueryTypeSelection";
				
				HtmlGenericControl querytypeHelpTextspan = new HtmlGenericControl("span");
				if (!string.IsNullOrEmpty(m_sqWizardQueryTypeSelectionHelpTextCssClass))
					querytypeHelpTextspan.Attributes.Add("class", m_sqWizardQueryTypeSelectionHelpTextCssClass);
				querytypeHelpTextspan.InnerHtml = m_sqWizardQueryTypeSelectionHelpText;

				querytypegenericdiv.Controls.Add(querytypeHelpTextspan);
				querytypegenericdiv.Controls.Add(new HtmlGenericControl("br"));


				
				HtmlGenericControl querytypeoptionscontainerdiv = new HtmlGenericControl("div");
				querytypeoptionscontainerdiv.ID = "SQWizardQueryTypeOptionsContainer";
				if (!string.IsNullOrEmpty(m_sqWizardQueryTypeSelectionOptionsContainerCssClass))
					querytypeoptionscontainerdiv.Attributes.Add("class", m_sqWizardQueryTypeSelectionOptionsContainerCssClass);

				querytypegenericdiv.Controls.Add(querytypeoptionscontainerdiv);

				// Both radio buttons share GroupName SQQueryType, so at most one of them is
				// selected. Drawing is checked initially.
				RadioButton drawqueryRadio = new RadioButton
				                             	{
				                             		ID = "SQWizardQueryTypeDrawFeatureOption",
				                             		GroupName = "SQQueryType",
				                             		Checked =  true,
				                             		Text = this.SQWizardQueryTypeSelectionDrawFeatureText,
				                             		CssClass = "SQRadioButton"
				                             	};

				RadioButton selectfeaturequeryRadio = new RadioButton
				                                      	{
				                                      		ID = "SQWizardQueryTypeSelectFeatureOption",
				                                      		GroupName = "SQQueryType",
				                                      		CssClass = "SQRadioButton",
				                                      		Text = this.SQWizardQueryTypeSelectionSelectFeatureText
				                                      	};

				querytypeoptionscontainerdiv.Controls.Add(drawqueryRadio);
				querytypeoptionscontainerdiv.Controls.Add(selectfeaturequeryRadio);

				querytypegenericdiv.Controls.Add(new HtmlGenericControl("br"));



				HtmlGenericControl querytypebuttoncontainerdiv = new HtmlGenericControl("div");
				querytypebuttoncontainerdiv.ID = "SQWizardQueryTypeButtonContainer";
				if (!string.IsNullOrEmpty(m_sqWizardQueryTypeSelectionButtonContainerCssClass))
					querytypebuttoncontainerdiv.Attributes.Add("class", m_sqWizardQueryTypeSelectionButtonContainerCssClass);

				querytypegenericdiv.Controls.Add(querytypebuttoncontainerdiv);

				// Cancel is added before Next, so it renders first in the row. Both ids are raw
				// markup built from the server ID.
				querytypebuttoncontainerdiv.Controls.Add(new Literal()
					{
						Text = string.Format("<button id=\"{0}QueryTypeCancel\" class=\"{1}\" >{2}</button>", this.ID, m_sqWizardQueryTypeCancelButtonCSSClass, CancelbuttonText)
					});

				querytypebuttoncontainerdiv.Controls.Add(new Literal()
					{
						Text = string.Format("<button id=\"{0}QueryTypeNext\" class=\"{1}\" >{2}</button>", this.ID, m_sqWizardQueryTypeNextButtonCSSClass, NextButtonText)
					}
				);

				querytypebuttoncontainerdiv.Controls.Add(new Literal()
					{
						Text = "<div class=\"spacer\"></div>"
					}
				);

				rootdiv.Controls.Add(querytypegenericdiv);




		



				// Third step, drawing an area on the map either as a polygon or as a circle.
				HtmlGenericControl drawgenericdiv = new HtmlGenericControl("div");
				if (!string.IsNullOrEmpty(m_sqWizardDrawFeatureContainerCssClass))
					drawgenericdiv.Attributes.Add("class", m_sqWizardDrawFeatureContainerCssClass);

				

				HtmlGenericControl draworfeaturespan = new HtmlGenericControl("span");
				if (!string.IsNullOrEmpty(m_sqWizardDrawFeatureHelpTextCssClass))
					draworfeaturespan.Attributes.Add("class", m_sqWizardDrawFeatureHelpTextCssClass);

				draworfeaturespan.InnerHtml = m_sqWizardDrawFeatureHelpText;
				drawgenericdiv.ID = "SQWizardDrawFeature";

				drawgenericdiv.Controls.Add(draworfeaturespan);
				
				rootdiv.Controls.Add(drawgenericdiv);

				HtmlGenericControl featuretypecontainerdiv = new HtmlGenericControl("div");
				// This ID embeds the server ID, for example SpatialQuery1featureType, so after
				// prefixing, the client id contains the server ID twice.
				featuretypecontainerdiv.ID = string.Format("{0}featureType", this.ID);
				drawgenericdiv.Controls.Add(featuretypecontainerdiv);

		

				HtmlGenericControl drawareacontainer = new HtmlGenericControl("div");
				drawareacontainer.Attributes.Add("class", "radiobuttoncontainer");
				// The area option starts checked. Both it and the circle option get the name
				// attribute sqdraw through Attributes rather than through the Name property.
				HtmlInputRadioButton drawarearadiobutton = new HtmlInputRadioButton
				                                           	{
				                                           		ID = "drawArea",
				                                           		Checked = true
				                                           	};
				drawarearadiobutton.Attributes.Add("class", "SQRadioButton");
				drawarearadiobutton.Attributes.Add("name", "sqdraw");
				drawareacontainer.Controls.Add(drawarearadiobutton);

				// The image next to each option takes its source from DrawAreaImageUrl or
				// DrawCircleImageUrl.
				HtmlImage drawareaImage = new HtmlImage
				                          	{
				                          		ID = "rdoAreaImage", 
												Src=m_drawAreaImageUrl
				                          	};
				drawareaImage.Attributes.Add("class", "SQRadioButtonImage");
				drawareacontainer.Controls.Add(drawareaImage);

				drawareacontainer.Controls.Add(new Literal() { Text = "<div class=\"spacer\"></div>" });

				HtmlGenericControl drawcirclecontainer = new HtmlGenericControl("div");
				drawcirclecontainer.Attributes.Add("class", "radiobuttoncontainer");
				HtmlInputRadioButton drawcircleradiobutton = new HtmlInputRadioButton {ID = "drawCircle"};
				drawcircleradiobutton.Attributes.Add("class", "SQRadioButton");
				drawcircleradiobutton.Attributes.Add("name", "sqdraw");
				drawcirclecontainer.Controls.Add(drawcircleradiobutton);

				HtmlImage drawcircleimage = new HtmlImage
				                            	{
				                            		ID = "rdoCircleImage", 
													Src=m_drawCircleImageUrl
				                            	};
				drawcircleimage.Attributes.Add("class", "SQRadioButtonImage");
				drawcirclecontainer.Controls.Add(drawcircleimage);
				drawcirclecontainer.Controls.Add(new Literal() { Text = "<div class=\"spacer\"></div>" });

				// Render's script disables this container at start-up by looking up the ClientID
				// plus _numericEntryContainer, so this ID and that lookup must change together.
				HtmlGenericControl numericentrycontainer = new HtmlGenericControl("div");
				numericentrycontainer.ID = "numericEntryContainer";
				numericentrycontainer.Attributes.Add("class", "numericEntryContainer");
				
				HtmlGenericControl freehandradiobuttoncontainer = new HtmlGenericControl("div");
				freehandradiobuttoncontainer.Attributes.Add("class", "freehandContainer");
				// Freehand and radius share the GroupName freehand, which is separate from the
				// query-type group. Freehand starts checked.
				RadioButton freehandradiobutton = new RadioButton
				                                  	{
				                                  		ID = "rdoFreeHand",
				                                  		GroupName = "freehand",
				                                  		CssClass = "SQRadioButton",
				                                  		Text = this.m_drawFreehandText,
				                                  		Checked = true
				                                  	};
				freehandradiobuttoncontainer.Controls.Add(freehandradiobutton);

				HtmlGenericControl radiusradiobuttoncontainer = new HtmlGenericControl("div");
				radiusradiobuttoncontainer.Attributes.Add("class", "radiusContainer");
				RadioButton radiusradiobutton = new RadioButton
				                                {
				                                	ID = "rdoRadius",
				                                	GroupName = "freehand",
				                                	CssClass = "SQRadioButton",
				                                	Text = this.m_drawRadiusText
				                                };
				radiusradiobuttoncontainer.Controls.Add(radiusradiobutton);
				// This div is raw markup with the fixed id radiusEntryContainer, which the naming
				// container does not prefix.
				radiusradiobuttoncontainer.Controls.Add(
					new Literal()
					{
						Text = "<div class=\"radiusEntryContainer\" id=\"radiusEntryContainer\"></div>"
					});

				// Units label shown after the radius option.
				Label radiusunits = new Label {Text = this.m_radiusUnits, CssClass = "radiusunits"};
				radiusradiobuttoncontainer.Controls.Add(radiusunits);

				numericentrycontainer.Controls.Add(freehandradiobuttoncontainer);
				numericentrycontainer.Controls.Add(radiusradiobuttoncontainer);

				// Order inside the feature-type container: the area option, the circle option,
				// then the freehand and radius choices.
				featuretypecontainerdiv.Controls.Add(drawareacontainer);
				featuretypecontainerdiv.Controls.Add(drawcirclecontainer);
				featuretypecontainerdiv.Controls.Add(numericentrycontainer);

				HtmlGenericControl toolbarcontainerdiv = new HtmlGenericControl("div");
				toolbarcontainerdiv.ID = "SQWizardDrawFeatureButtonsContainer";
				if (!string.IsNullOrEmpty(m_sqWizardDrawFeatureButtonsContainerCssClass))
					toolbarcontainerdiv.Attributes.Add("class", m_sqWizardDrawFeatureButtonsContainerCssClass);

				drawgenericdiv.Controls.Add(toolbarcontainerdiv);

				// The id is the server ID plus DrawFeatureCancel, and the label is
				// CancelbuttonText.
				toolbarcontainerdiv.Controls.Add(new Literal()
				{
					Text = string.Format("<button id=\"{0}DrawFeatureCancel\" class=\"{1}\" >{2}</button>", this.ID, m_sqWizardDrawFeatureCancelButtonCSSClass, CancelbuttonText)
				});

				toolbarcontainerdiv.Controls.Add(new Literal()
				{
					Text = "<div class=\"spacer\"></div>"
				});

		

				// Fourth panel, which chooses the overlays to search against when the query starts
				// from a selected map feature.
				HtmlGenericControl selectfeaturecontainerdiv = new HtmlGenericControl("div");
				if (!string.IsNullOrEmpty(m_sqWizardSelectFeatureOverlayContainerCssClass))
					selectfeaturecontainerdiv.Attributes.Add("class", m_sqWizardSelectFeatureOverlayContainerCssClass);

				HtmlGenericControl selectfeaturespan = new HtmlGenericControl("span");
				if (!string.IsNullOrEmpty(m_sqWizardSelectFeatureOverlayHelpTextCssClass))
					selectfeaturespan.Attributes.Add("class", m_sqWizardSelectFeatureOverlayHelpTextCssClass);
				selectfeaturespan.InnerHtml = m_sqWizardSelectFeatureOverlayHelpText;
				selectfeaturecontainerdiv.ID = "SQWizardSelectFeatureOverlay";

				selectfeaturecontainerdiv.Controls.Add(selectfeaturespan);
				
				rootdiv.Controls.Add(selectfeaturecontainerdiv); 

				HtmlGenericControl selectableFeaturesOverlayContainerDiv = new HtmlGenericControl("div");
				selectableFeaturesOverlayContainerDiv.ID = "selectableFeaturesOverlayContainer";
				selectfeaturecontainerdiv.Controls.Add(selectableFeaturesOverlayContainerDiv);
					
				// This code creates a combo-box to drive the selection of overlays
				ComboBox selectableFeaturesOverlays = new ComboBox() {	ID="ddlSelectableFeaturesOverlays", 
																		DropDownStyle = ComboBoxStyle.Simple,
																		CssClass = m_overlayComboCssClass,
																		LoadingImage = m_loadingImage,
																		LoadingImageWidth = LoadingImageWidth,
																		LoadingImageHeight = LoadingImageHeight,
																		LoadingText = m_overlaysLoadingText,
																		LoadingPanelCssClass = LoadingPanelCssClass,
																		ErrorText = m_overlaysErrorText
																	};
				// This combo's ID, ddlSelectableFeaturesOverlays, matches the bare name that
				// Render's script passes as ddlQueryWithOverlay.
				selectableFeaturesOverlayContainerDiv.Controls.Add(selectableFeaturesOverlays);
				

				// Replace previous selection checkbox
				HtmlGenericControl replacepreviousselectioncontainer = new HtmlGenericControl("div");
				if (!string.IsNullOrEmpty(m_sqWizardSelectFeatureOverlayClearPreviousSelectionContainerCssClass))
					replacepreviousselectioncontainer.Attributes.Add("class", m_sqWizardSelectFeatureOverlayClearPreviousSelectionContainerCssClass);

				// Unchecked by default, with its label shown to the left of the box.
				CheckBox replacepreviousselectioncheckbox = new CheckBox
				                                            	{
				                                            		ID = "ReplacePreviousSelection",
				                                            		CssClass = "sqcheckboxbutton",
				                                            		Text = this.m_replacePreviousSelectionLabelText,
				                                            		TextAlign = TextAlign.Left
				                                            	};
				
				replacepreviousselectioncontainer.Controls.Add(replacepreviousselectioncheckbox);
				selectfeaturecontainerdiv.Controls.Add(replacepreviousselectioncontainer);
				selectfeaturecontainerdiv.Controls.Add(new HtmlGenericControl("br"));
		
		

				HtmlGenericControl selectbuttoncontainerdiv = new HtmlGenericControl("div");
				selectbuttoncontainerdiv.ID = "SQWizardSelectFeatureButtonsContainer";
				if (!string.IsNullOrEmpty(m_sqWizardSelectFeatureButtonsContainerCssClass))
					selectbuttoncontainerdiv.Attributes.Add("class", m_sqWizardSelectFeatureButtonsContainerCssClass);

				selectfeaturecontainerdiv.Controls.Add(selectbuttoncontainerdiv);

				// The ids of both buttons in this row start with the server ID followed by
				// SelectFeatureOverlay.
				selectbuttoncontainerdiv.Controls.Add(new Literal()
				{
					Text = string.Format("<button id=\"{0}SelectFeatureOverlayCancel\" class=\"{1}\">{2}</button>", this.ID, m_sqWizardSelectFeatureCancelButtonCSSClass, CancelbuttonText)
				});

				selectbuttoncontainerdiv.Controls.Add(new Literal()
				{
					Text = string.Format("<button id=\"{0}SelectFeatureOverlayNext\" class=\"{0}SelectFeatureOverlayNext\" >{2}</button>", this.ID, m_sqWizardSelectFeatureNextButtonCSSClass, NextButtonText)
				}
				);

				selectbuttoncontainerdiv.Controls.Add(new Literal()
				{
					Text = "<div class=\"spacer\"></div>"
				});

		

				// Confirmation panel of the select-feature route. It offers only a Cancel button.
				HtmlGenericControl selectfeaturelastcontainer = new HtmlGenericControl("div");
				if (!string.IsNullOrEmpty(m_sqWizardSelectFeatureContainerCssClass))
					selectfeaturelastcontainer.Attributes.Add("class", m_sqWizardSelectFeatureContainerCssClass);

				HtmlGenericControl selectfeaturelastspan = new HtmlGenericControl("span");
				if (!string.IsNullOrEmpty(m_sqWizardSelectFeatureHelpTextCssClass))
					selectfeaturelastspan.Attributes.Add("class", m_sqWizardSelectFeatureHelpTextCssClass);
				selectfeaturelastspan.InnerHtml = m_sqWizardSelectFeatureHelpText;
				selectfeaturelastcontainer.ID = "SQWizardSelectFeatureConfirmation";

				selectfeaturelastcontainer.Controls.Add(selectfeaturelastspan);
				
				HtmlGenericControl selectfeaturelastbutttoncontainerdiv = new HtmlGenericControl("div");
				selectfeaturelastbutttoncontainerdiv.ID = "SQWizardSelectFeatureConfirmationButtonContainer";
				if (!string.IsNullOrEmpty(m_sqWizardSelectFeatureConfirmationButtonContainerCssClass))
					selectfeaturelastbutttoncontainerdiv.Attributes.Add("class", m_sqWizardSelectFeatureConfirmationButtonContainerCssClass);

				selectfeaturelastbutttoncontainerdiv.Controls.Add(new Literal()
				{
					Text = string.Format("<button id=\"{0}SelectFeatureCancel\" class=\"{1}\" >{2}</button>", this.ID, m_sqWizardCancelButtonCSSClass, CancelbuttonText)
				});

				selectfeaturelastbutttoncontainerdiv.Controls.Add(new Literal()
				{
					Text = "<div class=\"spacer\"></div>"
				});

				selectfeaturelastcontainer.Controls.Add(selectfeaturelastbutttoncontainerdiv);

				rootdiv.Controls.Add(selectfeaturelastcontainer);



				HtmlGenericControl resultscontainerdiv = new HtmlGenericControl("div");
				resultscontainerdiv.ID = "SQResultsContainer";
				// The results panel always starts hidden. Its class is the configured class plus
				// hidden, for example "SQResultsContainer hidden", or just " hidden" when the
				// property is unset.
				resultscontainerdiv.Attributes.Add("class", string.Format("{0} hidden", this.m_sqResultsContainerCssClass));
				rootdiv.Controls.Add(resultscontainerdiv);
			
				HtmlGenericControl resultsHeaderOuterDiv = new HtmlGenericControl("div");
				resultsHeaderOuterDiv.ID = "resultsHeadContainer";
				if (!string.IsNullOrEmpty(m_resultsHeadContainerCssClass))
					resultsHeaderOuterDiv.Attributes.Add("class", m_resultsHeadContainerCssClass);

				HtmlGenericControl resultstextdisplaycontainerdiv = new HtmlGenericControl("span");
				if (!string.IsNullOrEmpty(m_sqWizardResultsTextCssClass))
					resultstextdisplaycontainerdiv.Attributes.Add("class", m_sqWizardResultsTextCssClass);

				resultstextdisplaycontainerdiv.InnerHtml = m_sqWizardResultsText;
				resultsHeaderOuterDiv.Controls.Add(resultstextdisplaycontainerdiv);
				resultscontainerdiv.Controls.Add(resultsHeaderOuterDiv);

			
				HtmlGenericControl attributequerycontainerdiv = new HtmlGenericControl("div");
				attributequerycontainerdiv.ID = "attributeQueryContainer";
				// Also starts hidden, following the same rule of configured class plus hidden.
				attributequerycontainerdiv.Attributes.Add("class", string.Format("{0} hidden", this.m_resultsAttributeQueryContainerCssClass));
				HtmlGenericControl attributequerytextspan = new HtmlGenericControl("span");
				attributequerytextspan.ID = "attributeQueryText";
				if (!string.IsNullOrEmpty(m_resultsAttributeQueryTextCssClass))
					attributequerytextspan.Attributes.Add("class", m_resultsAttributeQueryTextCssClass);

				attributequerycontainerdiv.Controls.Add(attributequerytextspan);
				resultscontainerdiv.Controls.Add(attributequerycontainerdiv);



			
				HtmlGenericControl tablecontainer = new HtmlGenericControl("div");
				tablecontainer.ID = "resultsTableContainer";
				if (!string.IsNullOrEmpty(m_resultsContainerCssClass))
					tablecontainer.Attributes.Add("class", m_resultsContainerCssClass);
				
				resultscontainerdiv.Controls.Add(tablecontainer);

			
				// The message container and both of its spans start hidden. NoItemsFoundText and
				// ErrorText are inherited properties, and their text is written as InnerHtml.
				HtmlGenericControl msgcontainer = new HtmlGenericControl("div");
				msgcontainer.ID = "messageContainer";
				msgcontainer.Attributes.Add("class","hidden");

				HtmlGenericControl nothingfoundContainer = new HtmlGenericControl("span");
				nothingfoundContainer.ID = "sqnothingfound";
				nothingfoundContainer.Attributes.Add("class", string.Format("{0} hidden",m_noItemsFoundContainerCssClass));
				nothingfoundContainer.InnerHtml = NoItemsFoundText;

				HtmlGenericControl errorContainer = new HtmlGenericControl("span");
				errorContainer.ID = "sqerror";
				errorContainer.Attributes.Add("class", string.Format("{0} hidden",m_noItemsFoundContainerCssClass));
				errorContainer.InnerHtml = ErrorText;

				msgcontainer.Controls.Add(nothingfoundContainer);
				msgcontainer.Controls.Add(errorContainer);

				resultscontainerdiv.Controls.Add(msgcontainer);



				HtmlGenericControl showresultsonmap = new HtmlGenericControl("div");
				showresultsonmap.ID = "showResultsOnMapContainer";
				showresultsonmap.Attributes.Add("class", m_showResultsOnMapOptionsContainerCssClass);

				// Checked by default, with its label shown to the left of the box.
				CheckBox togglevisibility = new CheckBox
				                            	{
				                            		ID = "ToggleOnOffShowAllResults",
				                            		CssClass = "sqcheckboxbutton",
				                            		Checked = true,
				                            		Text = this.m_showResultsOnMapText,
				                            		TextAlign = TextAlign.Left
				                            	};

				showresultsonmap.Controls.Add(togglevisibility);
				
				resultscontainerdiv.Controls.Add(showresultsonmap);

				HtmlGenericControl finishedbuttoncontainer  = new HtmlGenericControl("div");
				finishedbuttoncontainer.ID = "SQFinishedButtonContainer";
				if (!string.IsNullOrEmpty(m_sqFinishedButtonContainerCssClass))
					finishedbuttoncontainer.Attributes.Add("class", m_sqFinishedButtonContainerCssClass);

                // Export and New search are server-side button elements, so their ids exportBtn
                // and NewSearch get the naming-container prefix, unlike the Literal buttons.
                HtmlGenericControl exportbutton = new HtmlGenericControl("button");
                exportbutton.ID = "exportBtn";
                exportbutton.Attributes.Add("class", m_exportLinkCssClass );
                exportbutton.InnerHtml = this.m_sqWizardExportText;

				HtmlGenericControl newsearchbutton = new HtmlGenericControl("button");
				newsearchbutton.ID = "NewSearch";
				newsearchbutton.Attributes.Add("class", this.m_sqWizardNewSearchButtonCSSClass);
				newsearchbutton.InnerHtml = this.m_newSearchText;

                
				finishedbuttoncontainer.Controls.Add(exportbutton);
				finishedbuttoncontainer.Controls.Add(newsearchbutton);
				finishedbuttoncontainer.Controls.Add(
					new Literal()
					{
						Text ="<div class=\"spacer\" ></div>"
					});
				resultscontainerdiv.Controls.Add(finishedbuttoncontainer);
					
				

		
				HtmlGenericControl searchingContainerDiv  = new HtmlGenericControl("div");
				searchingContainerDiv.ID = "SQSearchingDiv";
				// The searching panel starts hidden, and its class is LoadingPanelCssClass plus
				// hidden.
				searchingContainerDiv.Attributes.Add("class", string.Format( "{0} hidden",LoadingPanelCssClass));
				// LoadingText appears both as visible text and as the spinner's alt text,
				// unencoded. The .Value reads cannot fail, because both size properties return 16
				// in place of null.
				searchingContainerDiv.Controls.Add(
					new Literal()
					{
						Text = string.Format(
							"{0}&nbsp;<img class=\"spinner\" height=\"{1}\" alt=\"{0}\" src=\"{2}\" width=\"{3}\" \\/>",
							new object[] {LoadingText, LoadingImageHeight.Value, LoadingImage, LoadingImageWidth.Value})
					});

				rootdiv.Controls.Add(searchingContainerDiv); 

				// ReallyFindControl is inherited. A missing control, or one that is not a Map,
				// leaves map null, and every drawing and selection hook below is then skipped.
				Map map = ReallyFindControl(Page.Controls,AssociatedMapID) as Map;
				if (map != null)
				{
					// This code creates an OpenLayers software widget in response
					// to the SQ UI and Web Map control.
					OLDrawPolygon draw = new OLDrawPolygon();
					// Tool IDs are built from the server ID: SpatialQuery1button for the polygon,
					// SpatialQuery1circlebutton for the circle and SpatialQuery1_singleClick for
					// the click tool.
					draw.ID = this.ID + "button";
					// This is a JavaScript expression, not a value. It binds featureAdded to
					// window.<ID>, the object Render creates, so both must use the same server ID.
					draw.ClientSideFeatureAdded = "Talbenor.Util.createDelegate(window."+ this.ID +", window."+ this.ID +".featureAdded)";
					// The tool title comes from the resource key SQ_DrawPolygonTitle. A missing or
					// empty resource falls back to the English text below, and either text is
					// escaped before use.
					string drawingPolygonTitle = GetValue("SQ_DrawPolygonTitle");
					if (string.IsNullOrEmpty(drawingPolygonTitle))
					{
						drawingPolygonTitle = "Draw an area to query against";
					}
					draw.title = EscapeInvalidJavascriptChars(drawingPolygonTitle);
					// Both drawing tools draw into the client object's drawingLayer, which is also
					// reached through window.<ID>.
					draw.DrawingLayer = "window." + this.ID + ".drawingLayer";
					if (string.IsNullOrEmpty(m_clientSideDrawActivated))
					{
						draw.ClientControlActivated = "window." + this.ID + ".drawActivated";
					}
					else
					{	// Hook into our code first then user's
						// The user value is called with eventArgs, so it must be a function
						// expression. For myActivated the handler becomes function(eventArgs){
						// window.SpatialQuery1.drawActivated(eventArgs); myActivated(eventArgs);
						// }.
						draw.ClientControlActivated = "function(eventArgs){ window."+ this.ID +".drawActivated(eventArgs); " + m_clientSideDrawActivated + "(eventArgs); }";
					}
					if (!string.IsNullOrEmpty(m_clientSideDrawDeActivated))
					{
						draw.ClientControlDeactivated = m_clientSideDrawDeActivated;
					}
					// Appended to the map's OLControls collection, which the select-feature search
					// below also walks.
					map.OLControls.Add(draw);

					OLRegularPolygon draw2 = new OLRegularPolygon();
					draw2.ID = this.ID + "circlebutton";
					draw2.ClientSideFeatureAdded = "Talbenor.Util.createDelegate(window." + this.ID + ", window." + this.ID + ".featureAdded)";
					draw2.DrawingLayer = "window." + this.ID + ".drawingLayer";
					// The circle tool reuses the polygon tool's activation string, so a custom
					// ClientSideDrawActivated handler runs for both tools.
					draw2.ClientControlActivated = draw.ClientControlActivated;
					draw2.Shape = RegularPolygonShape.circle;
					if (!string.IsNullOrEmpty(m_clientSideDrawDeActivated))
					{
						draw2.ClientControlDeactivated = m_clientSideDrawDeActivated;
					}
					map.OLControls.Add(draw2);

					// Single click control used to locate point intersections
					// on the map rather than area.
					OLSingleClick sc = new OLSingleClick();
					sc.ID = this.ID + "_singleClick";
					// Single clicks are routed to mapClicked on the client object, bound the same
					// way as featureAdded.
					sc.OnClientClick = "Talbenor.Util.createDelegate(window." + this.ID + ", window." + this.ID + ".mapClicked)";
					// Passed to the click control unchanged, as an options string.
					sc.Options = "stopSingle:true";
					map.OLControls.Add(sc);

					// A Select FeatureOL may already exist. Look for one and use it
					// if it exists otherwise use our own
					OLSelectFeature selectFeature = null;
					if (map.OLControls.Count > 0)
					{
						// Stops at the first OLSelectFeature in the collection, which by now also
						// holds the three tools just added. A new control is created only when
						// none is found.
						for (int i = 0; selectFeature == null && i < map.OLControls.Count; i++)
						{
							selectFeature = map.OLControls[i] as OLSelectFeature;
						}
					}

					if (selectFeature == null)
					{
						selectFeature = new OLSelectFeature();
						selectFeature.ID = this.ID + "_selFeature";
						selectFeature.AutoActivate = true; // we want to trigger the code behind selection
						// HighlightOnly false and ClickOut false are set only on a control created
						// here; an existing control keeps its own settings.
						selectFeature.HighlightOnly = false;
						selectFeature.ClickOut = false;
						map.OLControls.Add(selectFeature);
					}
					// Ensure that the select feature refers to our spatial query layer
					selectFeature.BeforeFeatureHighlighted.Add(new ClientEvent("window." + this.ID + ".beforeHighlightFeature", "window." + this.ID));
					// The layer name is appended to a comma-separated list: Roads becomes
					// "Roads,Spatial Query Layer", and an empty list becomes just "Spatial Query
					// Layer". The highlight hook above is added whether the control is new or
					// already existed.
					if (string.IsNullOrEmpty(selectFeature.Layers))
						selectFeature.Layers = "Spatial Query Layer";
					else
						selectFeature.Layers += ",Spatial Query Layer";
					
					// createSpatialQueryLayer is queued to run after the map creates its layers,
					// and initialiseControls after map initialisation. Both are called on
					// window.<ID>.
					map.ClientSideAfterLayersCreatedCollection.Add(new ClientEvent("window." + this.ID + ".createSpatialQueryLayer"));
					map.ClientSideAfterInitCollection.Add(new ClientEvent("window." + this.ID + ".initialiseControls"));
				}
			}
		}

		/// <summary>
		/// Gets /Sets
		/// This css class is applied to the div element that contains the search results.
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Results")]
		[Localizable(false)]
		public string ResultsDataCssClass
		{
			get
			{
				return m_resultsDataCssClass;
			}

			set
			{
				m_resultsDataCssClass = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("Select overlay to query against......")]
		[Localizable(true)]
		public string OverlaysListInitialText
		{
			get
			{
				return m_overlaysListInitialText;
			}
		
			set
			{
				m_overlaysListInitialText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		[Category("GeographyQuery")]
		[DefaultValue("All Overlays.....")]
		[Localizable(true)]
		public string AllOverlaysText
		{
			get
			{
				return m_allOverlaysText;
			}

			set
			{
				m_allOverlaysText = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public EditingOverlay[] SearchWithOverlays
		{
			get
			{
				// Reads lazily from the session key sqsearchwithoverlays. While the session has no
				// entry the field stays null, so each get reads the session again. An entry of
				// another type makes the cast throw InvalidCastException.
				if (m_searchWithOverlays == null)
				{
					m_searchWithOverlays = (EditingOverlay[])Page.Session["sqsearchwithoverlays"];
				}
				return m_searchWithOverlays;
			}
			set
			{
				m_searchWithOverlays = value;
				// Writes the field and the session together, so later requests in the same session
				// see the value. The key is fixed, so every SQControl in one session shares it.
				Page.Session["sqsearchwithoverlays"] = value;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public EditingOverlay[] SearchForOverlays
		{
			get
			{
				// Same pattern with the key sqsearchforoverlays. Both properties need session
				// state, because they go through Page.Session.
				if (m_searchForOverlays == null)
				{
					m_searchForOverlays = (EditingOverlay[])Page.Session["sqsearchforoverlays"];
				}
				return m_searchForOverlays;
			}

			set
			{
				m_searchForOverlays = value;
				// Assigning null clears the field and stores null under the key, so the next get
				// reads null back from the session.
				Page.Session["sqsearchforoverlays"] = value;
			}
		}
	}
}
