/*
 * Builds the JavaScript configuration that drives the client-side admin UI for adding, editing or
 * managing a map's searches, and chooses which client class hosts it. Mode is read in three
 * places: CreateChildControls picks the client class name, GetConfig picks the shape of the
 * config, and the search-column helpers set their addMode flag. GetConfig loads the map's searches
 * and ID, then GetSearchUIConfig joins localised labels and option lists (connectors, connections,
 * icons, projections, resolutions, OS filters) into one comma-separated property list. Connector
 * discovery scans referenced assemblies by reflection and registers each visible connector in
 * configuration as a side effect. OnPreRender emits either the single control script or the
 * minimised admin bundle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Web;
using System.Web.Compilation;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Talbenor.Configuration;
using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Util;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Web.UI.GazetteerControl;
using Talbenor.Configuration.ConnectionStrings;
using Newtonsoft.Json;
using Talbenor.Util;

namespace Talbenor.Web.UI.Controls.Admin.Searches
{
	/// <summary>
	/// The class is an INamingContainer, so ASP.NET prefixes the client IDs of its children, such
	/// as ControlContainer, with this control's ID.
	/// </summary>
	[ToolboxData("<{0}:ConfigureSearchesControl runat=server></{0}:ConfigureSearchesControl>")]
	[ToolboxItem(true)]
	[PersistChildren(false)]
	[ParseChildren(ChildrenAsProperties = false)]
	public class ConfigureSearchesControl : AdminControlBase, INamingContainer
	{
		#region User Control Macro Fields

		/// <summary>
		/// Each value selects both a client class name in CreateChildControls and a config shape in
		/// GetConfig.
		/// </summary>
		public enum ControlState
		{
			Add,
			Edit,
			ManageSingle
		}

		/// <summary>
		/// When Mode is never set this field holds Add, because Add is the first enum member and
		/// has the value 0.
		/// </summary>
		private ControlState m_mode;
		/// <summary>
		/// These texts are passed as the first argument to GetText with a resource key and a
		/// default, so they are null when the properties are never set.
		/// </summary>
		private string m_moveUpButtonText;
		private string m_moveDownButtonText;
        /// <summary>
        /// Loaded once per control instance and serialised into the openNameFilterTypes property by
        /// GetConfigOSFilters.
        /// </summary>
        private List<OSOpenNameFilterType> m_osFilters;

		#endregion

		public ConfigureSearchesControl()
		{
            m_osFilters = ConfigurationManager.GetOsOpenNameFilterTypes();
		}

		/// <summary>
		/// A Mode outside the three cases leaves ControlClass as it was before the base call.
		/// </summary>
		protected override void CreateChildControls()
		{
			//Swap operational mode based on the control state.
			//This allows us to reuse a single control between multiple use cases.

			switch (Mode)
			{
				case ControlState.Add:
					ControlClass = "Talbenor.UI.Admin.Searches.AddSearchUI";                   
					break;
				case ControlState.Edit:
					ControlClass = "Talbenor.UI.Admin.Searches.ManageSearchesControl";
					break;
				case ControlState.ManageSingle:
					ControlClass = "Talbenor.UI.Admin.Searches.SearchUI";
					break;
			}
			
			// ControlClass is assigned above before this base call runs.
			base.CreateChildControls();
			
			//This container control holds the search UIs.
			HtmlGenericControl container = new HtmlGenericControl("div");
			// The naming container prefixes this ID on the client.
			container.ID = "ControlContainer";
			Controls.Add(container);
		}

		//Get a javascrip snippet for database connection strings.
		private string GetConnectionStringsJS()
		{
			// Each entry is an object literal with a JSON-quoted name and an unquoted numeric ID,
			// and the entries are joined without brackets because GetSearchUIConfig wraps them in
			// [ ]; two connections give "{ name:"A", value:1 },{ name:"B", value:2 }", and none
			// give an empty string.
			List<string> connectionStrings = new List<string>();
			DBConnectionBase[] connections = ConfigurationManager.GetConnectionStrings();
			foreach (DBConnectionBase connection in connections)
			{
				connectionStrings.Add(string.Format("{{ name:{0}, value:{1} }}", GetJsonString(EscapeInvalidJavascriptChars(connection.Name)), connection.ID));
			}
			return string.Join(",", connectionStrings.ToArray());
		}

		//Get a javascrip snippet for icons.
		private string GetIconsJS()
		{
			List<string> icons = new List<string>();
			ImageInfo[] iconInfo = ConfigurationManager.GetIcons();
			foreach (ImageInfo icon in iconInfo)
			{
				icons.Add(string.Format("{{ name:{0}, value:{1} }}", GetJsonString(EscapeInvalidJavascriptChars(icon.ImageName)), icon.id));
			}
			return string.Join(",", icons.ToArray());
		}

		//Get a javascrip snippet for projections.
		private string GetProjectionsJS()
		{
			List<string> projections = new List<string>();
			// Same output form as the connections list, with the dictionary key as the name and
			// its int as the value.
			Dictionary<string, int> projectionInfo = ConfigurationManager.GetProjections();
			foreach (KeyValuePair<string, int> projection in projectionInfo)
			{
				projections.Add(string.Format("{{ name:{0}, value:{1} }}", GetJsonString(EscapeInvalidJavascriptChars(projection.Key)), projection.Value));
			}
			return string.Join(",", projections.ToArray());
		}

		//Get a javascript snippet for the map resolutions.
		private string GetResolutionsJS()
		{
			List<string> resolutionJs = new List<string>();
			Dictionary<string, int> resolutions = ConfigurationManager.GetResolutions(MapName);
			// GetResolutions may return null for this map; the method then returns an empty
			// string, so the client gets "resolutions: []".
			if(resolutions != null)
			{
				foreach (KeyValuePair<string, int> resolution in resolutions)
				{
					resolutionJs.Add(string.Format("{{ name:{0}, value:{1} }}", GetJsonString(EscapeInvalidJavascriptChars(resolution.Key)), resolution.Value));
				}
			}
			return string.Join(",", resolutionJs.ToArray());
		}

		//Gets a javascript snippet for the search connectors.
		//Searches all assemblies known by BuildManager for classes that implement the Talbenor.Web.UI.GazetteerControl.ISingleSearch interface.
		//The connectors found are added to the map configuration if they are not there yet.
		private string GetConnectorClasses()
		{
			// All discovery runs inside one try, so an exception stops the scan at that type but
			// keeps the connectors already found.
			List<string> connectors = new List<string>();
			try
			{
				//Trace the gazetteer connector initalisation time to the ASPX trace.
				Stopwatch s = null;
				// The stopwatch is created only when tracing is on.
				if(Context.Trace.IsEnabled)
					s = Stopwatch.StartNew(); 
				var referencedAssemblies = BuildManager.GetReferencedAssemblies();
				foreach(var ass in referencedAssemblies)
				{
					// Assembly.GetTypes throws ReflectionTypeLoadException when some types cannot
					// load, and the catch below turns that into a partial list.
					foreach(Type type in ((Assembly)ass).GetTypes())
					{
						//If the type is a class that can be created and implements our search interface...
						if (type.IsClass && !type.IsAbstract && TypeImplementsInterface(type, typeof(ISingleSearch)))
						{
							//Get a 0 arg constructor for the type...
							Type[] emptyTypes = new Type[] { };
							// GetConstructor with an empty Type array finds only a public
							// parameterless constructor; when there is none, the throw below ends
							// the whole scan through the catch.
							ConstructorInfo ci = type.GetConstructor(emptyTypes);
							if (ci == null)
								throw new Exception("Gazetteer Connector " + type.FullName + " has no 0-argument constructor");
							//Create the connector instance and check its not meant to be ignored...
							ISingleSearch connector = ci.Invoke(emptyTypes) as ISingleSearch;
							//Not all connector classes should be shown to the user.
							if(!connector.Ignore)
							{
								//Check the connector info is added to the configuration - this means the system will be able to load and create the connector.
								ConfigurationManager.CheckAddConnectorInfo(type.FullName + "," + type.Assembly.FullName.Substring(0, type.Assembly.FullName.IndexOf(',')),
																		   connector.ConfigurationClass.FullName + "," + connector.ConfigurationClass.Assembly.FullName.Substring(0, connector.ConfigurationClass.Assembly.FullName.IndexOf(',')));
								//Add the connector to the client-side config...
								connectors.Add(string.Format("{{ name: {0}, value:{1} }}",
														      GetJsonString(GetTextFromResources("",
																				                  connector.ConnectorResXTag, 
																				                  type.FullName)),
																				                  GetJsonString(EscapeInvalidJavascriptChars(type.FullName + "," + type.Assembly.FullName.Substring(0, type.Assembly.FullName.IndexOf(','))))));
							}                        
						}
					}
				}
				// Writes the elapsed time to the page trace under the "AddIn Loader" category.
				if(HttpContext.Current.Trace.IsEnabled)
				{
					s.Stop();
					HttpContext.Current.Trace.Write("AddIn Loader", String.Format("Configure searches GetConnectorClasses took {0} ms", s.ElapsedMilliseconds));
				}
			}
			catch(Exception ex)
			{
				// The error is logged and not rethrown, so the page still renders with whatever
				// connectors were found.
				ErrorReporter.WriteError("ConfigureSearchesControl", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
			}
            //These two are built-in connectors
            connectors.Add("{ name: 'OS Open Names', value: 'OSOpenNames' }");
            // The built-in connectors are appended after the try, so they appear even when
            // discovery fails. Their values are plain identifiers rather than assembly-qualified
            // names.
            connectors.Add("{ name: 'OS Places', value: 'OSPlaces' }");
			return string.Join(",", connectors.ToArray());
		}

		//WorkOut if a connector class implements the ISingleSearch interface.
		private bool TypeImplementsInterface(Type type, Type interfaceType)
		{
			// Type.GetInterface matches by full name and finds interfaces that are implemented
			// directly or inherited through base types.
			string intfName = interfaceType.FullName;
			return type.GetInterface(intfName) != null;
		}	
	
		//Called from ClientConfig in the parent class to get the javascript configuration for the user control.
		public override string GetConfig()
		{
			//Get all exisitng searches for the map		
			SearchDataBase[] searches = ConfigurationManager.GetSearchesForMapName(MapName);
			// mapId stays -1 when no map row has this name.
			IDBConfigReader config = Talbenor.Configuration.Util.Utilities.GetConfigConnector();
			ConfigurationDataSet.MapDataTable mapTable = config.GetMap(MapName);
			long mapId = -1;
			if(mapTable.Count > 0)
				mapId = mapTable[0].MapID;
			
			string modeConfig = "";
			
			switch (Mode)
			{
				case ControlState.Add:
					//In this mode a single 'empty' search needs to be displayed
					SearchDataBase searchData = new SingleSearchData();
					searchData.SearchID = -1;
					// MapID is a long in the map table but is cast to int here.
					searchData.MapID = (int)mapId;
					modeConfig = GetSearchUIConfig(searchData);
					break;
				case ControlState.Edit:
					modeConfig = GetManageConfig(searches);
					break;
				// In this mode the first stored search is shown, or an empty one with SearchID -1
				// when the map has none.
				case ControlState.ManageSingle:
					//In this mode only the SearchUI user controls is shown.
					// With no stored search, the empty one of Add mode is shown, as ReportItControl does.
					modeConfig = GetSearchUIConfig(searches.Length > 0 ? searches[0] : new SingleSearchData { SearchID = -1, MapID = (int)mapId });
					break;
			}
			
			// For map ID 7 in Edit mode, the result is "<base config>,mapId:7, <manage config>".
			// When Mode matches no case, modeConfig is empty and the string ends in ", ".
			return string.Format("{0},mapId:{1}, {2}", base.GetConfig(), mapId, modeConfig);
		}

        //Gets the configuation for the ui element in ConfigureSearches.ts , hence the naming.
		//This actually doesn't just used the SearchUI.js control, its the general configuration used by all search controls.
		private string GetSearchUIConfig(SearchDataBase searchData)
		{			
			// Returns bare properties without braces, so callers wrap the result. The placeholders
			// run from 0 to 56, and the argument order must match them exactly. {38} splices in
			// the base config's properties, search is the JSON-serialised searchData, and the two
			// mode flags become lowercase "true" or "false". GetConnectorClasses runs its full
			// reflection scan on every call.
			return string.Format("addMode: {0}, " +
								"connectionStringLabel: {1}, " +
								"connectorClassLabel: {2}, " +
								"caseSensitiveLabel: {3}, " +
								"zoomResolutionLabel: {4}, " +
								"zoomScaleLabel: {5}, " +
								"tableNameLabel: {6}, " +
								"eastingColumnLabel: {7}, " +
								"northingColumnLabel: {8}, " +
								"resultsColumnLabel: {9}, " +
								"iconLabel: {10}, " +
								"projectionLabel: {11}, " +
								"searchNameLabel: {12}, " +
								"searchColumnsLabel: {13}, " +
								"resultsColumnsLabel: {14}, " +
								"orderByColumnsLabel:{15}, " +
								"manageSearchColumnsConfig: {{ {16} }}, " +
								"connectors: [ {17} ], " +
								"selectConnectorsText: {18}, " +
								"noConnectorsFoundText:{19}, " +
								"connections: [ {20} ], " +
								"selectConnectionText: {21}, " +
								"noConnectionsFoundText: {22}, " +
								"selectTablesText: {23}, "+
								"noTablesFoundText: {24}, " +
								"selectColumnsText: {25}, " +
								"noColumnsFoundText:{26}, " +
								"notApplicableText: {27}, " +
								"icons:[{28}], " +
								"projections: [{29}], " +
								"selectIconsText: {30}, " +
								"noIconsFoundText: {31}, " +
								"selectProjectionsText: {32}, " +
								"noProjectionsFoundText: {33}, " +
								"resolutions: [{34}], " +
								"selectResoutionsText: {35}, " +
								"noResolutionsFoundText:{36}, " +
								"getTablesButtonText: {37}, " +
								"{38}, " +
								"search: {39}, " +
								"manageSingleMode: {40}, " +
								"validationFailedMessage:{41}, " +
								"openNameFilterTypes:{42}, " +
								"northingPropertyText:{43}, " +
								"eastingPropertyText:{44}, " +
								"resultPropertyText:{45}, " +
								"apiKeyText:{46}, " +
								"localTypeFilterText:{47}, " +
								"selectFilterText:{48}, " +
								"noFiltersFoundText:{49}, " +
								"secondaryResultsText:{50}, " +
								"resultsDelimiterText:{51}, " +
								"copySearchText:{52}," +
								"copySearchButtonText:{53}," +
								"copySearchLabel:{54}," +
								"copySearchOptionText:{55}, " +
								"createNewSearchText:{56}", 
								(Mode == ControlState.Add).ToString().ToLower(),
								GetText(null, "LayersAdmin_Search_DatabaseConnection", "Database Connection"), 
								GetText(null, "LayersAdmin_Search_ConnectorType", "Connector Type"),
								GetText(null, "LayersAdmin_Search_CaseSensitive", "Case Sensitive"),
								GetText(null, "LayersAdmin_Search_ZoomResolution", "Zoom Resolution"),
								GetText(null, "LayersAdmin_Search_ZoomScale", "Zoom Scale"),
								GetText(null, "LayersAdmin_Search_TableName", "Table Name"),
								GetText(null, "LayersAdmin_Search_EastingColumn", "Easting Column"),
								GetText(null, "LayersAdmin_Search_NorthingColumn", "Northing Column"),
								GetText(null, "LayersAdmin_Search_ResultsColumn", "Results Column"),
								GetText(null, "LayersAdmin_Search_Icon", "Icon"),
								GetText(null, "LayersAdmin_Search_Projection", "Projection"),
								GetText(null, "LayersAdmin_Search_Name", "Name"),
								GetText(null, "LayersAdmin_SearchColumns_Name", "Search Columns"),
								GetText(null, "LayersAdmin_ResultsColumns_Name", "Results Columns"),
								GetText(null, "LayersAdmin_OrderByColumns_Name", "Order By Columns"),
								GetManageSearchColumnsConfig(),
								GetConnectorClasses(),
								GetText(null, "LayersAdmin_SelectConnectors_Text", "Select Connector Type"),
								GetText(null, "LayersAdmin_NoConnectors_Text", "No Connectors Found"),
								GetConnectionStringsJS(),
								GetText(null, "LayersAdmin_SelectDBConnection_Text", "Select DB Connection"),
								GetText(null, "LayersAdmin_NoDBConnectionFound_Text", "No DB Connection Found"),
								GetText(null, "LayersAdmin_SelectTables_Text", "Select Tables"),
								GetText(null, "LayersAdmin_NoTablesFound_Text", "No Tables Found"), 
								GetText(null, "LayersAdmin_SelectColumns_Text", "Select Columns"), 
								GetText(null, "LayersAdmin_NoColumnsFound_Text", "No Columns Found"),
								GetText(null, "LayersAdmin_NotApplicable_Text", "Not Applicable"),
								GetIconsJS(),
								GetProjectionsJS(),
								GetText(null, "LayersAdmin_SelectIcons_Text", "Select Icons"),
								GetText(null, "LayersAdmin_NoIconsFound_Text", "No Icons Found"),
								GetText(null, "LayersAdmin_SelectProjections_Text", "Select Projections"),
								GetText(null, "LayersAdmin_NoProjectionsFound_Text", "No Projections Found"),
								GetResolutionsJS(),
								GetText(null, "LayersAdmin_SelectResolutions_Text", "Select Resolutions"),
								GetText(null, "LayersAdmin_NoResolutionsFound_Text", "No Resolutions Found"),
								GetText(null, "LayersAdmin_GetTablesButton_Text", "Get Tables"),
                                base.GetConfig(),
								JsonConvert.SerializeObject(searchData),
								(Mode == ControlState.ManageSingle).ToString().ToLower(),
								GetText(null, "LayersAdmin_Search_ValidationFailed_Text", "Validation Failed"),
                                GetConfigOSFilters(m_osFilters),
								GetText(null, "LayersAdmin_Search_OS_NorthingProperty_Text", "Northing Property"),
								GetText(null, "LayersAdmin_Search_OS_EastingProperty_Text", "Easting Property"),
								GetText(null, "LayersAdmin_Search_OS_ResultProperty_Text", "Result Property"),
								GetText(null, "LayersAdmin_Search_OS_APIKey_Text", "API Key"),
								GetText(null, "LayersAdmin_Search_OS_LocalTypeFilter_Text", "Local Type Filter"),
								GetText(null, "LayersAdmin_Search_OS_SelectFilter_Text", "Select Filter"),
								GetText(null, "LayersAdmin_Search_OS_NoFiltersFound_Text", "No Filters Found"),
								GetText(null, "LayersAdmin_Search_OS_SecondaryResults_Text", "SecondaryResults"),
								GetText(null, "LayersAdmin_Search_OS_ResultsDelimiter_Text", "Results Delimiter"),
								GetText(null, "LayersAdmin_Search_CopySearch_Text","select a search to copy"),
								GetText(null, "LayersAdmin_Search_CopySearch_Button_Text","copy"),
								GetText(null, "LayersAdmin_Search_CopySearch_Label_Text","select search"),
								GetText(null, "LayersAdmin_Search_CopySearch_InitialText","select a search to copy"),
								GetText(null, "LayersAdmin_Search_CreateNewSearch_Text","create a new search")
								);
		}

		//Gets the configuration for the ui element in ManageSearchesControl.ts
		private string GetManageConfig(SearchDataBase[] searches)
		{
			// The searchUIConfig is built for an empty search with SearchID -1 whose MapID is
			// never set, and the stored searches are serialised as a JSON array.
			string configStr = "{0}, searchUIConfig:{{ {1} }}, searches:{2}";

			string baseConfig = base.GetConfig();

			SearchDataBase searchData = new SingleSearchData();
			searchData.SearchID = -1;
			return string.Format(configStr, baseConfig, GetSearchUIConfig(searchData), JsonConvert.SerializeObject(searches));
		}

		//Gets configuration for the SearchColumnUI control.
		private string GetManageSearchColumnsConfig()
		{
			// The column settings are nested inside braces under searchColumnConfig, and this
			// whole list is itself wrapped in braces by GetSearchUIConfig as
			// manageSearchColumnsConfig.
			return string.Format("{0}, searchColumnConfig: {{ {1} }}, addButtonText: {2}, addMode: {3}, noColumnsSetText: {4}",
								  base.GetConfig(),
								  GetSearchColumnUIConfig(),
								  GetText("Add Column", "LayersAdmin_SearchColumns_AddButton_Text", "Add Column"),
								  (Mode == ControlState.Add).ToString().ToLower(),
								  GetText("No Columns Set", "LayersAdmin_SearchColumns_NoColumnsSet_Text", "No Columns Set"));
		}

		//Gets configuration for the SearchColumnUI control.
		private string GetSearchColumnUIConfig()
		{
			// The move-up and move-down texts come from the MoveUpButtonText and
			// MoveDownButtonText properties; every other first argument is a fixed literal.
			return string.Format("{0}, " +
								 "selectColumnText: {1}, " +
								 "nameLabel: {2}, " +
								 "aliasLabel: {3}, " +
								 "noColumnsFoundText:{4}, " +
								 "addMode: {5}, " +
								 "noColumnSetText:{6}, " +
								 "moveUpButtonText: {7}, " +
								 "moveDownButtonText: {8}, " +
								 "okButtonText:{9}, "+
								 "noColumnSetText:{10}",
								 base.GetConfig(),
								 GetText("Select Columns", "LayersAdmin_SearchColumns_SelectColumns_Text", "Select Columns"),
								 GetText("Name", "LayersAdmin_SearchColumns_Name_Text", "Name"),
								 GetText("Alias", "LayersAdmin_SearchColumns_Alias_Text", "Alias"),
								 GetText("No Columns Available", "LayersAdmin_SearchColumns_NoColumns_Text", "No Columns Available"),
								 (Mode == ControlState.Add).ToString().ToLower(),
								 GetText("No Column Set", "LayersAdmin_SearchColumns_NoColumnSet_Text", "No Column Set"),
								 GetText(m_moveUpButtonText, "LayersAdmin_SearchColumns_MoveUpButton_Text", "Move Up"),
								 GetText(m_moveDownButtonText, "LayersAdmin_SearchColumns_MoveDownButton_Text", "Move Down"),
								 GetText("OK", "LayersAdmin_SearchColumns_OKButton_Text", "OK"),
								 GetText("Not Set", "LayersAdmin_SearchColumns_NotSet_Text", "Not Set")
								);
		}

		/// <summary>
		/// Serialises the filters as a JSON array of name/value pairs with the ID turned into a
		/// string; for example, ID 3 named "City" gives [{"value":"3","name":"City"}].
		/// </summary>
		private string GetConfigOSFilters(List<OSOpenNameFilterType> filterTypes)
		{
            var filterTypesList = new List<Dictionary<string, string>>();
			foreach (var filterType in filterTypes)
			{
                filterTypesList.Add(new Dictionary<string, string> { { "value", filterType.FilterTypeID.ToString() }, { "name", filterType.Name } });
			}

			return JsonConvert.SerializeObject(filterTypesList);
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			//Emit the minimised admin script, if we're in production.
			if(HttpContext.Current.IsDebuggingEnabled)
			{
				//Emit the TS output js
				EmitJavascriptFrom("ConfigureSearchesControl.js", "Talbenor.Web.UI.Controls.Admin.Searches.Resources.ConfigureSearchesControl.js");   
			}
			else
			{
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");   
			}       
		}

		#region Properties

		/// <summary>
		/// Set this before CreateChildControls and GetConfig run, because both read it to choose
		/// their output.
		/// </summary>
		public ControlState Mode
		{
			get
			{
				return m_mode;
			}
			set
			{
				m_mode = value;
			}
		}

		public string MoveUpButtonText
		{
			get
			{
				return m_moveUpButtonText;
			}
			set
			{
				m_moveUpButtonText = value;
			}
		}

		public string MoveDownButtonText
		{
			get
			{
				return m_moveDownButtonText;
			}
			set
			{
				m_moveDownButtonText = value;
			}
		}

		#endregion
	}
}
