using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Security.Claims;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Web.UI.Util;
using Talbenor.Configuration;
using Talbenor.Util;


namespace Talbenor.Web.UI.OpenLayers
{
	/// <summary>
	/// Renders an OpenLayers map onto a web page.
	/// </summary>
	[ToolboxData("<{0}:Map runat=server></{0}:Map>"),
	ToolboxItem(typeof(WebControlToolboxItem)),
	PersistChildren(false),
	ParseChildren(ChildrenAsProperties = false),
	Designer(typeof(MapDesigner))]
	public class Map : ControlBase, IPostBackEventHandler, IPostBackDataHandler, INamingContainer
	{
		#region Fields and Constructor

		/// <summary>
		/// Variable used to store whether this map supports add-ins or not.
		/// </summary>
		private bool m_allowAddIns;
		/// <summary>
		/// Variable used to store the name of the map.
		/// </summary>
		private string m_mapName;
		/// <summary>
		/// Variable used to store the event handler for the item completed event.
		/// </summary>
		private string m_onClientItemCompleted;
		/// <summary>
		/// Variable used to store the event handler for the feature edited event.
		/// </summary>
		private string m_onClientFeatureEdited;
		/// <summary>
		/// Variable used to store the event handler for the feature dragged event.
		/// </summary>
		private string m_onClientFeatureDragged;
		/// <summary>
		/// Variable used to store the client event handler for the mouse move event.
		/// </summary>
		private string m_onClientMouseMove;
		/// <summary>
		/// Variable used to store the client event handler for the zoom end event.
		/// </summary>
		private string m_onClientSideZoomEnd;
		/// <summary>
		/// Variable used to store the centre point of the map.
		/// </summary>
		private PointD m_centre;
		/// <summary>
		/// Variable used to store whether the map should be centred to where the URL specifies
		/// </summary>
		private bool m_centreByURLParam;
		/// <summary>
		/// Variable used to store the initial scale of the map
		/// </summary>
		private int m_scale;
		/// <summary>
		/// Variable used to store the resolution of the map
		/// </summary>
		private decimal m_resolution;
		/// <summary>
		/// Variable used to store the marker to be displayed at the initial map location.
		/// </summary>
		private Marker m_initialCoordinateMarker;
		/// <summary>
		/// Variable used to store the map config
		/// </summary>
		private MapConfiguration m_mapConfig;
		/// <summary>
		/// Variable used to store the overlays that the map displays.
		/// </summary>
		private OverlayBase[] m_overlays;
		/// <summary>
		/// Variable used to store the controls that will be displayed on the map.
		/// </summary>
		private OLControlList m_controls;
		/// <summary>
		/// Variable used to store whether the control should render the map container div.
		/// If this is false, then the map container Id must be set.
		/// </summary>
		private string m_mapContainerDiv;
		/// <summary>
		/// Variable used to store whether to render the map container div.
		/// </summary>
		private bool m_renderContainer;
		/// <summary>
		/// Variable used to store whether to render the javascript tags.
		/// </summary>
		private bool m_renderScriptTags;
		/// <summary>
		/// Variable used to store the screen resolution that the map is drawn at.
		/// </summary>
		private int m_dPI;
		/// <summary>
		/// Variable used to store the error page to go to if there are problems.
		/// </summary>
		private string m_errorPage;
		/// <summary>
		/// Variable used to store the client side events for before Init.
		/// </summary>
		private ClientEventCollection m_clientSideBeforeInitCollection;
		/// <summary>
		/// Variable used to store the client side events for after Init.
		/// </summary>
		private ClientEventCollection m_clientSideAfterInitCollection;
		/// <summary>
		/// Variable used to store the client side events for after the layers have been created.
		/// </summary>
		private ClientEventCollection m_clientSideAfterLayersCreatedCollection;

		/// <summary>
		/// Constructor initialising fields of this class
		/// </summary>
		public Map()
		{
			// Scale starts at -1 so that RenderJS skips zoomToScale unless the config or a caller
			// sets a positive scale. Resolution starts at zero for the same reason. DPI defaults
			// to 96.
			m_onClientItemCompleted = null;
			m_centre = PointD.Empty;
			m_controls = new OLControlList();
			// Every control added to OLControls is also put into the inherited Controls collection
			// by this handler, so it takes part in the page life cycle.
			m_controls.ItemAdded += m_controls_ItemAdded;
			m_renderContainer = true;
			m_renderScriptTags = true;
			RenderStyles = true;
			m_scale = -1;
			m_dPI = 96;
			m_clientSideAfterInitCollection = new ClientEventCollection();
			m_clientSideAfterLayersCreatedCollection = new ClientEventCollection();
			m_clientSideBeforeInitCollection = new ClientEventCollection();
			m_errorPage = "error.aspx";
		}

		#endregion // Fields and Constructor

		#region Override and Configuration methods

		/// <summary>
		/// Override the CreateChildControls so that our overlay controls and overlays
		/// are added after the map control
		/// </summary>
		protected override void CreateChildControls()
		{
			// Add-in controls are appended after any controls declared in markup, so RenderJS
			// emits them last.
			base.CreateChildControls();

			string userName = String.Empty;
			ClaimsPrincipal claimsPrincipal = null;
			if (Page != null && Page.User != null && Page.User.Identity != null)
			{
				userName = Page.User.Identity.Name;

				claimsPrincipal = Page.User as ClaimsPrincipal;
			}
			if (AllowAddIns)
			{
				//Get the controls that are API modules.
				var apiControls = AddinLoader.GetMapControls(claimsPrincipal, MapName);
				// Each add-in control gets this map's script placeholder so its script goes to the
				// same place as the map's own script.
				foreach (OLControlBase control in apiControls)
				{
					control.ScriptContentPlaceHolder = ScriptContentPlaceHolder;
					m_controls.Add(control);
				}

			}
		}

		/// <summary>
		/// Property to get or set whether this map support add-ins or not.
		/// </summary>
		public bool AllowAddIns
		{
			get { return m_allowAddIns; }
			set { m_allowAddIns = value; }
		}

		/// <summary>
		/// Event raised before HTML rendering for the current page has started.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> object that contains the event data.</param>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// Initialise runs in OnInit, so the configuration is loaded before MapName can be set
			// from code. After that, every MapName set reloads the configuration.
			Initialise();
		}

		/// <summary>
		/// Initialise the map from the configuration settings
		/// </summary>
		private void Initialise()
		{
			// GetMapConfiguration may replace m_mapName from the query string before the
			// configuration is looked up.
			m_mapConfig = GetMapConfiguration();

			//Manage scenario whereby user has defined a map name that is different
			//to that in their config.
			if (m_mapName != m_mapConfig.Name)
				m_mapName = m_mapConfig.Name;

			//Get the settings from the configuration
			m_overlays = m_mapConfig.Overlays;

			if (m_mapConfig.InitialLocation != null)
			{
				// The centre is taken only when both X and Y are non-zero. A configured point
				// lying on either axis, such as (0, 51.5), leaves the centre empty and the map
				// zooms to its full extent.
				if (m_mapConfig.InitialLocation.X != 0 && m_mapConfig.InitialLocation.Y != 0)
				{
					m_centre = new PointD(m_mapConfig.InitialLocation.X, m_mapConfig.InitialLocation.Y);
				}
				// A zero scale or resolution in the configuration keeps whatever value was already
				// set: -1 for scale and 0 for resolution by default.
				if (m_mapConfig.InitialLocation.Scale != 0)
				{
					m_scale = m_mapConfig.InitialLocation.Scale;
				}
				if (m_mapConfig.InitialLocation.Resolution != 0)
					m_resolution = m_mapConfig.InitialLocation.Resolution;

				// A marker is created only when a centre was found, because it is placed at
				// m_centre.
				if (m_mapConfig.InitialLocation.ShowMarker && !m_centre.IsEmpty)
					m_initialCoordinateMarker = new Marker("initiallocation",
						m_mapConfig.InitialLocation.Marker.FileName,
						new Size(m_mapConfig.InitialLocation.Marker.Width, m_mapConfig.InitialLocation.Marker.Height),
						m_centre,
						new Size(m_mapConfig.InitialLocation.Marker.OffsetX, m_mapConfig.InitialLocation.Marker.OffsetY));
			}
		}

		/// <summary>
		/// Gets the configuration for the map, this can be overridden for custom configuration.
		/// </summary>
		/// <returns></returns>
		public virtual MapConfiguration GetMapConfiguration()
		{
			//Is a different map name overriding this one?
			if (!string.IsNullOrEmpty(HttpContext.Current.Request.QueryString["MapName"]))
			{
				m_mapName = HttpContext.Current.Request.QueryString["MapName"];
			}

			MapConfiguration config = null;

			//Get the Map tag from the configuration
			try
			{
				Stopwatch watch = null;
				// The stopwatch exists only while tracing is enabled. Every later use is guarded
				// by the same check, so it is never read while null.
				if (Context.Trace.IsEnabled) watch = Stopwatch.StartNew();

				config = GetConfigFromManager(m_mapName);
				if (Context.Trace.IsEnabled)
				{
					watch.Stop();
					Context.Trace.Write(ID, $"Get Config for {m_mapName} took {watch.ElapsedMilliseconds} ms");
				}

			}
			catch (Talbenor.Configuration.Exceptions.MapNotFoundException mnfe)
			{
				// A missing map sends the browser to MapNotFound.aspx with the requested name.
				// Response.Redirect(string) ends the response, so no configuration is returned
				// from this branch.
				HttpContext.Current.Response.Redirect("~/MapNotFound.aspx?MapName=" + mnfe.MapName);
			}
			catch (Exception exc)
			{
				//Dump the settings in case the map was an embedded resource
				ErrorReporter.WriteError("GetMapConfiguration", exc, Utilities.GetErrorLogFolder());

				// If the manager fails for any other reason, the error is logged and the
				// web.config "maps" section is used. When that section has entries, a map name is
				// required and must match one of them. Otherwise the single "map" section is used.
				// A missing match throws ConfigurationErrorsException.
				Dictionary<string, MapConfiguration> mapTable = (Dictionary<string, MapConfiguration>)System.Configuration.ConfigurationManager.GetSection("maps");
				if (mapTable != null && mapTable.Count > 0)
				{
					//First check is we have a map name set
					if (!String.IsNullOrEmpty(m_mapName))
					{
						//If we do, use that to select the config.
						if (mapTable.ContainsKey(m_mapName))
						{
							config = mapTable[m_mapName];
						}
						else
						{
							throw new ConfigurationErrorsException("No map configuration exists for '" + m_mapName + "'");
						}
					}
					else
					{
						//Throw an error if the map name is not specified.
						throw new ConfigurationErrorsException("No MapName property has been set for the map control.");
					}
				}
				else
				{
					//Use the default map configuration, if one exists
					config = (MapConfiguration)System.Configuration.ConfigurationManager.GetSection("map");
					if (config == null)
					{
						throw new ConfigurationErrorsException("Please ensure that you have set map configuration in your web.config.");
					}
				}
			}
			return config;
		}

		/// <summary>
		/// Override point so that a subclass or a test can supply configuration without the shared
		/// configuration manager.
		/// </summary>
		protected virtual MapConfiguration GetConfigFromManager(string mapName)
		{
			return Talbenor.Configuration.ConfigurationManager.GetMapConfiguration(mapName);
		}

		#endregion // Override and Configuration methods

		#region Properties

		/// <summary>
		/// Gets or sets the Map Name property used to get the correct configuration settings
		/// </summary>
		public string MapName
		{
			set
			{
				m_mapName = value;
				// If the config is set. Initialise the settings
				if (m_mapConfig != null)
				{
					Initialise();
				}
			}
			get { return m_mapName; }
		}

		/// <summary>
		/// Event handler used to allow controls added in parse time to appear
		/// in the Controls collection inherited from Control. Normally you would not need to
		/// worry about this event handler.
		/// </summary>
		/// <param name="sender">The object firing the event.</param>
		/// <param name="e">Arguments associated with this event.</param>
		private void m_controls_ItemAdded(object sender, ItemAddedEventArgs e)
		{
			// The Contains check stops a control from being added twice when a caller has already
			// put it into Controls.
			if (!Controls.Contains(e.Item)) Controls.Add(e.Item);
		}

		/// <summary>
		/// Gets or sets the event handler to be called when the map raises the item completed event.
		/// </summary>
		public string onClientItemCompleted
		{
			get { return m_onClientItemCompleted; }
			set { m_onClientItemCompleted = value; }
		}

		/// <summary>
		/// Gets or sets the event handler to be called when the map raises the feature edited event.
		/// This event is only raised when a user stops editing a feature.
		/// </summary>
		public string onClientFeatureEdited
		{
			get { return m_onClientFeatureEdited; }
			set { m_onClientFeatureEdited = value; }
		}

		/// <summary>
		/// Gets or sets the event handler to be called when the map raises the feature dragged event.
		/// This is for when a user is currently editing a feature, the feature is being moved and
		/// is being animated. Use this to update a position of a feature.
		/// </summary>
		public string onClientFeatureDragged
		{
			get { return m_onClientFeatureDragged; }
			set { m_onClientFeatureDragged = value; }
		}

		/// <summary>
		/// Gets or sets the event handler to be called when the mouse moves over the map.
		/// The signature this handler must have is
		/// function (evt) where evt is the MouseEvent. use evt.xy to get the pixel location
		/// on the map.
		/// </summary>
		public string onClientMouseMove
		{
			get { return m_onClientMouseMove; }
			set { m_onClientMouseMove = value; }
		}
		/// <summary>
		/// Gets or sets the event handler to be called when the map zoom has ended.
		/// The signature this handler must have is
		/// zoomEnd. No argumnets are passed.
		/// </summary>
		public string onClientSideZoomEnd
		{
			get { return m_onClientSideZoomEnd; }
			set { m_onClientSideZoomEnd = value; }
		}

		/// <summary>
		/// Gets or sets the centre of the map.
		/// </summary>
		public PointD Centre
		{
			get { return m_centre; }
			set { m_centre = value; }
		}

		public bool CentreByURLParam
		{
			get { return m_centreByURLParam; }
			set { m_centreByURLParam = value; }
		}

		/// <summary>
		/// Gets or sets the initial zoom scale of the map.
		/// </summary>
		public int Scale
		{
			get { return m_scale; }
			set { m_scale = value; }
		}

		/// <summary>
		/// Gets or sets the resolution of the map. If this is set then resolution overrides scale.
		/// </summary>
		public decimal Resolution
		{
			get { return m_resolution; }
			set { m_resolution = value; }
		}

		/// <summary>
		/// Gets or sets the marker that is shown at the centre of the intial map position
		/// </summary>
		public Marker InitialCoordinateMarker
		{
			get { return m_initialCoordinateMarker; }
			set { m_initialCoordinateMarker = value; }
		}

		/// <summary>
		/// Gets or sets the overlay details the map will show.
		/// </summary>
		public OverlayBase[] Overlays
		{
			get { return m_overlays; }
			set { m_overlays = value; }
		}

		/// <summary>
		/// Gets or sets the collection of controls held by this map, and displayed onto it.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public OLControlList OLControls
		{
			get { return m_controls; }
			set { m_controls = value; }
		}

		/// <summary>
		/// Gets or sets the name of the div that the map will be rendered into.
		/// If this the an empty string, then the control will render a container div and use that one.
		/// </summary>
		public string MapContainerDiv
		{
			get { return m_mapContainerDiv; }
			set { m_mapContainerDiv = value; }
		}

		/// <summary>
		/// Gets or sets whether this control should render its webcontrols container and the map container div.
		/// If this property is set to false, then the MapContainerDiv ID must be set.
		/// </summary>
		public bool RenderContainer
		{
			get { return m_renderContainer; }
			set { m_renderContainer = value; }
		}
		/// <summary>
		/// Gets or sets whether this control should render its script tags.
		/// This can be used where the client page needs to add event handlers prior to
		/// rendering.
		/// </summary>
		public bool RenderScriptTags
		{
			get { return m_renderScriptTags; }
			set { m_renderScriptTags = value; }
		}

		/// <summary>
		/// Gets or sets whether this control should render its styles
		/// </summary>
		public bool RenderStyles
		{ get; set; }

		/// <summary>
		/// Gets or sets the map DPI property used to set the DotsPerInch resolution
		/// </summary>
		[Obsolete("DPI is obsolete. Set <dpi></dpi> in the config file")]
		public int DPI
		{
			set { m_dPI = value; }
			get { return m_dPI; }
		}

		/// <summary>
		/// Gets or sets the page that should be used to display errors.  This is like 'ConfigFilename'
		/// this property can be used so that the user can set their own web.config settings for each map 
		/// on their site for example to set different error pages.
		/// </summary>
		public string ErrorPage
		{
			set { m_errorPage = value; }
			get { return m_errorPage; }
		}

		/// <summary>
		/// Gets or sets the script to run before init, i.e. the client can register for the before init
		/// event with: Talbenor.Framework.events.register('beforeinit', callback, this)
		/// If this event is not registered the event is just fired without having to check that the event
		/// has been fired.
		/// </summary>
		public string onClientSideBeforeInit
		{
			set
			{
				// Each assignment adds another handler and never replaces earlier ones. Setting
				// the property twice in markup or code registers both scripts.
				m_clientSideBeforeInitCollection.Add(new ClientEvent(value));
			}
		}

		/// <summary>
		/// Allows the user to add event listeners to the before init event.
		/// </summary>
		public ClientEventCollection ClientSideBeforeInitCollection
		{
			get { return m_clientSideBeforeInitCollection; }
		}

		/// <summary>
		/// Gets or sets the script to run after init, i.e. the client can register for the after init
		/// event with: Talbenor.Framework.events.register('init', callback, this)
		/// If this event is not registered the event is just fired without having to check that the event
		/// has been fired.
		/// </summary>
		public string onClientSideAfterInit
		{
			set
			{
				m_clientSideAfterInitCollection.Add(new ClientEvent(value));
			}
		}

		/// <summary>
		/// Allows the user to add event listeners to the after init event.
		/// </summary>
		public ClientEventCollection ClientSideAfterInitCollection
		{
			get { return m_clientSideAfterInitCollection; }
		}

		/// <summary>
		/// Gets or sets the script to run after the layers are created, but before
		/// the controls have been loaded, i.e. the client can register for
		/// the after layers created event with: Talbenor.Framework.events.register('layersCreated', callback, this)
		/// If this event is not registered the event is just fired without having to check that the event
		/// has been fired.
		/// </summary>
		public string onClientSideAfterLayersCreated
		{
			set
			{
				m_clientSideAfterLayersCreatedCollection.Add(new ClientEvent(value));
			}
		}

		/// <summary>
		/// Allows the user to add event listeners to the after layers created event.
		/// </summary>
		public ClientEventCollection ClientSideAfterLayersCreatedCollection
		{
			get
			{
				return m_clientSideAfterLayersCreatedCollection;
			}
			// Replacing this collection drops every handler added before, including those added
			// through onClientSideAfterLayersCreated.
			set { m_clientSideAfterLayersCreatedCollection = value; }
		}
		/// <summary>
		/// Gets or sets the header associated with this map. This will show in controls that create a search result dialog
		/// box.
		/// </summary>
		public string HeaderText
		{ get; set; }
		#endregion // Properties

		#region Rendering the control html

		/// <summary>
		/// Outputs control html into the specified writer.
		/// </summary>
		/// <param name="output">The writer to write into.</param>
		protected override void Render(HtmlTextWriter output)
		{
			// Render writes only the container div. The map script is built and registered in
			// OnPreRender, so it is not repeated here.
			var responseWriter = new StringBuilder();

			if (!DesignMode && Visible)
			{
				string mapDiv = "";
				//if required, output the container
				if (m_renderContainer)
				{
					if (string.IsNullOrEmpty(m_mapContainerDiv))
					{
						// The generated div id is "<ID>_container". RenderJS builds the same id
						// independently, so the two formats must stay identical.
						responseWriter.AppendFormat("<div id=\"{0}_container\" class=\"{1}\"></div>\r\n", ID, CssClass);
						mapDiv = $"{ID}_container";
					}
					else
					{
						//If not, then presume they will render their own container.
						mapDiv = m_mapContainerDiv;
					}
				}
				else
				{
					//Use the defined container ID.
					mapDiv = m_mapContainerDiv;
				}

			}

			output.Write(responseWriter.ToString());
		}

		/// <summary>
		/// Determines whether the control is licensed, if embargoed then renders the warning message.
		/// </summary>
		/// <returns></returns>
		public override bool IsLicenced()
		{
			return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
		}

		/// <summary>
		/// Creates the javascript that will be used to build up the OpenLayers map.
		/// </summary>
		/// <returns>The javascript.</returns>
		public string RenderJS()
		{
			// The mapDiv choice repeats the one in Render. With RenderContainer false and no
			// MapContainerDiv, the map is created against an empty element id.
			StringBuilder responseWriter = new StringBuilder();
			if (!DesignMode && Visible)
			{
				string mapDiv = "";
				//if required, output the container
				if (m_renderContainer)
				{
					if (string.IsNullOrEmpty(m_mapContainerDiv))
					{

						mapDiv = $"{ID}_container";
					}
					else
					{
						//If not, then presume they will render their own container.
						mapDiv = m_mapContainerDiv;
					}
				}
				else
				{
					//Use the defined container ID.
					mapDiv = m_mapContainerDiv;
				}

				//Output the javascript to initialise everything.
				if (m_renderScriptTags)
				{
					responseWriter.Append("<script type=\"text/javascript\">\r\n");
					responseWriter.Append("//<![CDATA[\r\n");
				}

				// The init function is always defined, even when the control is not licensed, so
				// page script that calls Talbenor.init<ID> keeps working. In that case the body is
				// empty.
				responseWriter.AppendFormat("Talbenor.{0} = function (){{\r\n", GetInitFunction());

				//This will ensure that the trial licence wont allow this control to display, but the page will remain intact.
				//You can check this bool on the client and adjust the controls in OnClientLoad
				if (Visible && IsLicenced())
				{
					Stopwatch mapRenderOverallTime = null;
					if (Context.Trace.IsEnabled) mapRenderOverallTime = Stopwatch.StartNew();

					//Set up the client event handlers
					if (m_clientSideBeforeInitCollection.Count > 0)
					{
						responseWriter.Append(m_clientSideBeforeInitCollection.GetFrameworkRegisterEventString("mapbeforeinit"));
					}

					if (ClientSideAfterLayersCreatedCollection.Count > 0)
					{
						responseWriter.Append(ClientSideAfterLayersCreatedCollection.GetFrameworkRegisterEventString("maplayerscreated"));
					}

					if (ClientSideAfterInitCollection.Count > 0)
					{
						responseWriter.Append(ClientSideAfterInitCollection.GetFrameworkRegisterEventString("mapafterinit"));
					}
					responseWriter.Append($"Talbenor.Framework.events.trigger('mapbeforeinit', null);\r\n");

					//Create the javascript that will drive OpenLayers
					string resolution = "";
					bool useScale = true;

					// Projection definitions are written before the map options, which create
					// OpenLayers.Projection objects from these codes.
					if (m_mapConfig.KnownProjections != null)
						responseWriter.Append(m_mapConfig.KnownProjections.GetProjectionsJS());

					// Resolutions take priority over scales. Only one of the two lists is ever
					// written into the map options.
					if (m_mapConfig.Resolutions != null && m_mapConfig.Resolutions.Length > 0)
					{
						var resolutionJS = new StringBuilder(", resolutions: [");
						// The list is written in reverse order of the configuration. For example,
						// a configured [0.5, 1, 2] becomes "resolutions: [2,1,0.5]". The invariant
						// culture keeps '.' as the decimal separator whatever the server culture.
						for (int i = m_mapConfig.Resolutions.Length - 1; i >= 0; i--)
						{
							resolutionJS.AppendFormat(System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
								"{0},", m_mapConfig.Resolutions[i]);
						}
						// The list holds at least one entry here, so the last character is always
						// the trailing comma from the loop.
						if (resolutionJS[resolutionJS.Length - 1] == ',')
						{
							resolutionJS.Remove(resolutionJS.Length - 1, 1);
						}
						resolutionJS.Append("]");
						resolution = resolutionJS.ToString();
					}
					else
					{
						if (m_mapConfig.Scales != null && m_mapConfig.Scales.Length > 0)
						{
							var scalesJS = new StringBuilder(", scales: [");

							// Scales are reversed in the same way as resolutions. For example,
							// [1000, 5000] becomes "scales: [5000,1000]".
							for (int i = m_mapConfig.Scales.Length - 1; i >= 0; i--)
							{
								scalesJS.AppendFormat(System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
									"{0},", m_mapConfig.Scales[i]);
							}
							if (scalesJS[scalesJS.Length - 1] == ',')
							{
								scalesJS.Remove(scalesJS.Length - 1, 1);
							}
							scalesJS.Append("]");
							resolution = scalesJS.ToString();
							// usingResolutions is written as false only when the scales list is
							// used. It stays true when the configuration gives neither list.
							useScale = false;
						}
					}

					responseWriter.Append("Proj4js.defsLookupService =" + "'" + "script/proj4js/defs'" + ";\r\n");
					// The configured DPI is used. The obsolete DPI property on this control is not
					// used here.
					responseWriter.AppendFormat("OpenLayers.DOTS_PER_INCH = {0};\r\n", m_mapConfig.DPI);

					if (!String.IsNullOrEmpty(m_mapConfig.ProxyHost))
						responseWriter.AppendFormat("OpenLayers.ProxyHost='{0}';\r\n", m_mapConfig.ProxyHost);

					// The options object is a page-level variable named "<ID>_options". With
					// several maps on one page, each ID must be a valid and unique JavaScript
					// identifier.
					responseWriter.AppendFormat("var {0}_options = {{theme: null, maxResolution: 'auto', " +
								@"restrictedExtent: {1}, projection: new OpenLayers.Projection('EPSG:{2}'), displayProjection: new OpenLayers.Projection('EPSG:{3}'), " +
								"units:'{4}', " +
								"controls:[] " +
								"{5}," +
								"addProblemLocation:false, id:'{6}', usingResolutions:{7} }};\r\n",
						ID,
								(m_mapConfig.RestrictedExtent == null) ? "null" : m_mapConfig.RestrictedExtent.GetNewBoundsJSON(),
								m_mapConfig.Projection,
								m_mapConfig.DisplayProjection,
								m_mapConfig.Units,
								resolution,
						ID,
						useScale.ToString().ToLower());

					responseWriter.AppendFormat("Talbenor.{0} = new OpenLayers.Map('{1}', {0}_options);\r\n", ID, mapDiv);
					// m_mapName is escaped for the single-quoted string literal.
					responseWriter.AppendFormat("Talbenor.{0}.mapName = '{1}';\r\n", ID, EscapeInvalidJavascriptChars(m_mapName));

					//The only event handling we need.
					responseWriter.AppendFormat("Talbenor.{0}.events.register('moveend', Talbenor.{0}, " +
						"Talbenor.Util.mapMoveEndHandler);\r\n", ID);
					responseWriter.AppendFormat("Talbenor.{0}.events.register('changelayer', Talbenor.{0}, " +
						"Talbenor.Util.layerVisibilityChanged );\r\n", ID);

					//User event handlers
					if (!string.IsNullOrEmpty(m_onClientSideZoomEnd))
						responseWriter.AppendFormat("Talbenor.{0}.events.register('zoomend', Talbenor.{0}, " +
							"{1});\r\n", ID, m_onClientSideZoomEnd);

					if (!string.IsNullOrEmpty(m_onClientMouseMove))
					{
						responseWriter.AppendFormat("Talbenor.{0}.events.register('mousemove', Talbenor.{0}, {1});\r\n",
							ID, m_onClientMouseMove);
					}

					// Every configured overlay shares one URL array named "<ID>_Locations", and
					// each overlay is given the index where its own URLs start.
					if (m_overlays != null && m_overlays.Length > 0)
					{
						UrlCollection urls = new UrlCollection();
						string urlArrayName = string.Format("{0}_Locations", ID);

						for (int i = 0; i < m_overlays.Length; i++)
						{
							// A failing overlay is logged and skipped, so the remaining overlays
							// are still added to the map.
							try
							{
								Stopwatch overlayRenderTime = null;
								if (Context.Trace.IsEnabled) overlayRenderTime = Stopwatch.StartNew();

								OverlayBase overlay = m_overlays[i];
								Url[] overlayUrls = overlay.GetUrls();

								//Overlay may not have Urls or may be using cookies then don't get the JS for it, everything
								//else happens in OverlaySchemaJs
								if (overlayUrls != null && overlayUrls.Length > 0)
								{
									// After AddRange, Count minus the overlay's URL count is the
									// index of its first URL. For example, with 3 URLs already
									// held and 2 added, Count is 5 and the start index is 3.
									urls.AddRange(overlayUrls);
									responseWriter.Append(
										overlay.RenderOverlayJS(urls.Count - overlayUrls.Length, urlArrayName));
								}
								else
									responseWriter.Append(overlay.RenderOverlayJS((urls.Count - 1), urlArrayName));

								responseWriter.AppendFormat("Talbenor.{0}.addLayers( [{1}] );\r\n",
									ID, overlay.GetJavaScriptVariableName());

								if (Context.Trace.IsEnabled)
								{
									overlayRenderTime.Stop();
									Context.Trace.Write(ID, $"Render overlay js for {overlay.GetJavaScriptVariableName()} took {overlayRenderTime.ElapsedMilliseconds} ms");
								}
							}
							catch (Exception exc)
							{
								ErrorReporter.WriteError("Map rendering overlays", exc, Utilities.GetErrorLogFolder());
							}
						}
						// The combined URL array is kept in session under "urls". The "urls"
						// script include registered in OnPreRender carries a new GUID seed on each
						// request, so its address never repeats.
						Context.Session["urls"] = urls.ToJSON(urlArrayName);
					}
					else
					{
						// With no overlays, the error is logged and the browser is redirected to
						// ErrorPage. A localised message is used when one exists.
						string errorMsg = GetValue("Error_NoOverlays");
						if (string.IsNullOrEmpty(errorMsg)) errorMsg = "No overlays specified in the web.config";
						ErrorReporter.WriteError("Map rendering overlays", errorMsg, Utilities.GetErrorLogFolder());
						Context.Response.Redirect(ErrorPage);
					}

					// The additional layers manager is shared through Talbenor.Framework. The first
					// map on a page creates it, and later maps reuse it and point it at their own
					// map name.
					responseWriter.AppendFormat("\r\nvar {0}_userAddedLayersManager = Talbenor.Framework.additionalLayersManager;\r\n", ID);

					responseWriter.AppendFormat("if(!{0}_userAddedLayersManager){{\r\n" +
						"\t{0}_userAddedLayersManager = new Talbenor.Util.AdditionalLayersManager();\r\n" +
						"\tTalbenor.Framework.additionalLayersManager={0}_userAddedLayersManager;\r\n" +
						"}}\r\n", ID);

					responseWriter.AppendFormat("{0}_userAddedLayersManager.mapName = {1};\r\nvar {0}_userAddedLayers = " +
						"{0}_userAddedLayersManager.getLayers();\r\n", ID, GetJsonString(MapName));

					// Only two layer classes are handled. A
					// 'Talbenor.GeognoSIS8AdditionalFileLayer' is added only when the map already
					// has a GeognoSISRest layer, to the first one found. Any other class is
					// ignored.
					responseWriter.AppendFormat("if({0}_userAddedLayers !== null && {0}_userAddedLayers.length > 0){{\r\n", ID);
					responseWriter.AppendFormat("\tvar {0}_geognoSIS8Layer = Talbenor.{0}.getLayersByClass('Talbenor.OpenLayers.Layer.GeognoSISRest');\r\n", ID);
					responseWriter.AppendFormat("\tfor(var counter = 0; counter < {0}_userAddedLayers.length; counter++){{\r\n", ID);
					responseWriter.AppendFormat("\t\tswitch ({0}_userAddedLayers[counter].CLASS_NAME) {{\r\n\t\t\tcase 'OpenLayers.Layer.TalbenorWMS':\r\n" + "\t\t\t\tTalbenor.{0}.addLayer({0}_userAddedLayers[counter]);\r\n\t\t\t\tbreak;\r\n", ID);
					responseWriter.AppendFormat("\t\t\tcase 'Talbenor.GeognoSIS8AdditionalFileLayer':\r\n\t\t\t\tif({0}_geognoSIS8Layer.length > 0){{\r\n " +
						"\t\t\t\t\t{0}_geognoSIS8Layer[0].addCookieLayer({0}_userAddedLayers[counter]);\r\n\t\t\t\t\tbreak;\r\n\t\t\t\t}}\r\n\t\t" +
						"}}\r\n", ID);
					responseWriter.Append("\t}\r\n}\r\n");

					string watermarksrc = "";
					string watermarksize = "";

					// A configured watermark URL also needs its own size. Otherwise the embedded
					// 300 x 300 image is used.
					if (m_mapConfig.Watermark != null && !string.IsNullOrEmpty(m_mapConfig.Watermark.Url))
					{
						watermarksrc = m_mapConfig.Watermark.Url;
						watermarksize = string.Format("new OpenLayers.Size({0}, {1})",
							m_mapConfig.Watermark.Width, m_mapConfig.Watermark.Height);
					}
					else
					{
						if (Page != null)
						{
							// IE 6 or older gets the variant without alpha transparency.
							if (Page.Request.Browser.Browser.ToLower() == "ie" && Page.Request.Browser.MajorVersion <= 6)
							{
								watermarksrc = Page.ClientScript.GetWebResourceUrl(GetType(),
									"Talbenor.Web.UI.images.watermarknoalpha.png");
							}
							else
							{
								watermarksrc = Page.ClientScript.GetWebResourceUrl(GetType(),
									"Talbenor.Web.UI.images.watermark.png");
							}
						}
						watermarksize = "new OpenLayers.Size(300, 300)";
					}

					// A disabled watermark still creates the layer with an empty image URL, so the
					// layer always exists on the map.
					if (!m_mapConfig.EnableWatermark)
					{
						watermarksrc = "";
					}

					// The watermark layer is added before the drawing, selection, snappable and
					// markers layers, so those layers are drawn above it.
					responseWriter.AppendFormat("var watermarkLayer = new OpenLayers.Layer.Image('Watermark', " +
						"'{0}',Talbenor.{1}.maxExtent, {2}, {{isBaseLayer: false, displayInLayerSwitcher: false, " +
						"maxResolution: 'auto', " +
						"TalbenorSystemLayer:true, alwaysInRange:true}});\r\n", watermarksrc, ID, watermarksize);

					responseWriter.AppendFormat("Talbenor.{0}.addLayer(watermarkLayer);\r\n", ID);

					//We'll use the display projection for the drawing layer unless we're just displaying the projected one
					responseWriter.AppendFormat("var drawingOptions = {{projection: new OpenLayers.Projection('EPSG:{0}'), " +
						"units:'{1}',isBaseLayer: false, displayInLayerSwitcher: false, TalbenorSystemLayer:true}}\r\n",
						m_mapConfig.DisplayProjection, m_mapConfig.Units);

					//Create the drawing layer that will display on the map.
					responseWriter.AppendFormat("Talbenor.{0}.drawingLayer = new OpenLayers.Layer.Vector('Drawing Layer', " +
						"drawingOptions);\r\n", ID);

					responseWriter.AppendFormat("Talbenor.{0}.addLayer(Talbenor.{0}.drawingLayer);\r\n", ID);

					//Build up the drawing styles. Anything on the drawing layer can accept the styles
					//(well as those intents e.g. modify only accept modify stuff).
					if (RenderStyles)
					{
						Stopwatch renderStyles = null;
						if (Context.Trace.IsEnabled) renderStyles = Stopwatch.StartNew();

						// The drawing styles are bound to this map's drawing layer by name. The
						// measuring and editing styles are written without a target.
						if (m_mapConfig.DrawingStyles != null && m_mapConfig.DrawingStyles.RenderIntent.Length > 0)
						{
							responseWriter.Append(m_mapConfig.DrawingStyles.ToString($"Talbenor.{ID}.drawingLayer"));
						}

						if (m_mapConfig.MeasuringStyles != null && m_mapConfig.MeasuringStyles.RenderIntent.Length > 0)
						{
							responseWriter.Append(m_mapConfig.MeasuringStyles.ToString());
						}

						if (m_mapConfig.EditingStyles != null && m_mapConfig.EditingStyles.RenderIntent.Length > 0)
						{
							responseWriter.Append(m_mapConfig.EditingStyles.ToString());
						}

						if (Context.Trace.IsEnabled)
						{
							renderStyles.Stop();
							Context.Trace.Write(ID, $"Render styles for {m_mapName} took {renderStyles.ElapsedMilliseconds} ms");
						}
					}

					//Now render the client event handler, this comes after the styles so the div for styles exists
					if (!string.IsNullOrEmpty(onClientItemCompleted))
					{
						// This handler is registered after the styles are written. No statement
						// separator or line break follows it, but the next statement begins on the
						// same line.
						responseWriter.AppendFormat("Talbenor.{0}.drawingLayer.events.register('featureadded', Talbenor.{0}.drawingLayer, {1});",
							ID, onClientItemCompleted);
					}
					// Mouse wheel events are grouped at a 300 ms interval. Kinetic dragging
					// follows the EnableKineticPan setting, lower-cased so it is a valid
					// JavaScript boolean.
					responseWriter.AppendFormat(@"Talbenor.{0}.addControl(new OpenLayers.Control.Navigation( {{ mouseWheelOptions: {{interval: 300}}, dragPanOptions: {{ enableKinetic: {1} }} }} ) );" + "\r\n", ID, m_mapConfig.EnableKineticPan.ToString().ToLower());

					//Create a layer to hold the selection geometry
					//Draw the selection layer in the same style but without modifying the size of points
					//Do not allow selection on this layer, ie intent not on as this makes it harder to select things on underlying layers
					string defaultSelectionStyle = null;
					// The selection style comes from the 'polygon' style of the 'select' intent.
					// When that style is missing, the selection layer gets style null.
					if (m_mapConfig.DrawingStyles != null && m_mapConfig.DrawingStyles.RenderIntent.Length > 0)
					{
						Intent selIntent = m_mapConfig.DrawingStyles.GetIntent("select");
						if (selIntent != null)
						{
							DrawingStyle polygonSelectStyle = selIntent.DrawingStyles["polygon"];
							if (polygonSelectStyle != null)
								defaultSelectionStyle = polygonSelectStyle.GetOpenlayersStyle("selection", true);
						}

						if (!string.IsNullOrEmpty(defaultSelectionStyle))
							responseWriter.Append(defaultSelectionStyle);
					}

					//Note that the selection layer and the snapable layer are private and only accessed via
					//the map properties getSelectionLayer and getSnappableLayer
					responseWriter.AppendFormat("var selectionOptions = {{style:{0}," +
						"projection: new OpenLayers.Projection('EPSG:{1}'), units:'{2}',isBaseLayer: false, displayInLayerSwitcher: false, TalbenorSystemLayer:true, visibility: true}}\r\n",
						(defaultSelectionStyle == null) ? "null" : "selectionStyle", m_mapConfig.DisplayProjection, m_mapConfig.Units);

					//Create the drawing layer that will display on the map.
					responseWriter.AppendFormat("Talbenor.{0}.selectionLayer = new OpenLayers.Layer.Vector('Selection Layer', selectionOptions);\r\n", ID);
					responseWriter.AppendFormat("Talbenor.{0}.addLayer(Talbenor.{0}.selectionLayer);\r\n", ID);

					//Create a layer to hold the snappable geometry
					responseWriter.AppendFormat("Talbenor.{0}.snappableLayer = new OpenLayers.Layer.Vector('Snappable Layer', selectionOptions);\r\n", ID);
					responseWriter.AppendFormat("Talbenor.{0}.addLayer(Talbenor.{0}.snappableLayer);\r\n", ID);

					//We'll use the display projection for the markers layer unless we're just displaying the projected one
					responseWriter.AppendFormat("var markersOptions = {{projection: new OpenLayers.Projection('EPSG:{0}'), " +
												"units:'{1}',isBaseLayer: false, displayInLayerSwitcher: false, TalbenorSystemLayer:true}}\r\n",
												m_mapConfig.DisplayProjection, m_mapConfig.Units,
												GetTextFromResources(HeaderText, "UI_Dialog_QuickSearch_Header_Text", "Found Location"));

					//Create the markers layer that will display on the map.
					responseWriter.AppendFormat("Talbenor.{0}.markersLayer = new OpenLayers.Layer.TalbenorMarkers('Markers'," +
																"markersOptions);\r\n", ID);

					responseWriter.AppendFormat("Talbenor.{0}.addLayer(Talbenor.{0}.markersLayer);\r\n", ID);

					// 'maplayerscreated' fires after every layer exists but before any map control
					// is added.
					responseWriter.Append($"Talbenor.Framework.events.trigger('maplayerscreated', {{ map: Talbenor.{ID} }} );\r\n");
					//Now render the map controls added to the map declaratively
					//Once we have rendered the controls, then do a Map.Zoom so that the map complete event will
					//be raised.
					if (OLControls != null && OLControls.Count > 0)
					{
						Stopwatch controlRender = null;
						if (Context.Trace.IsEnabled) controlRender = Stopwatch.StartNew();

						for (int i = 0; i < OLControls.Count; i++)
						{
							OLControlBase ctrl = OLControls[i];
							string html = ctrl.Render(ID);
							// A control whose Render returns nothing is not added to the map.
							// Otherwise the generated addControl line refers to a variable named
							// after the control's ID.
							if (!String.IsNullOrEmpty(html))
							{
								responseWriter.Append(html);
								responseWriter.AppendFormat("Talbenor.{0}.addControl({1});\r\n", ID, ctrl.ID);
							}
						}

						if (Context.Trace.IsEnabled)
						{
							controlRender.Stop();
							Context.Trace.Write(ID, $"Render controls for {m_mapName} took {controlRender.ElapsedMilliseconds} ms");
						}

					}
					// The attribution control is always added last, after every declared and
					// add-in control.
					responseWriter.AppendFormat("Talbenor.{0}.addControl(new OpenLayers.Control.Attribution({{displayClass:'olControlAttribution ui-widget'}}));\r\n", ID);

					if (!m_centre.IsEmpty)
					{
						// A centre without an EPSG code is taken to be in the map projection.
						// Otherwise it is transformed from its own code into the map's projection.
						if (string.IsNullOrEmpty(m_centre.EPSGCode))
						{
							responseWriter.AppendFormat(System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
								"Talbenor.{0}.initialLocation = new OpenLayers.LonLat({1},{2});\r\n", ID, m_centre.X, m_centre.Y);
						}
						else
						{
							responseWriter.AppendFormat(System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
							"Talbenor.{0}.initialLocation = new OpenLayers.LonLat({1},{2});\r\n", ID, m_centre.X, m_centre.Y);

							//We should transform it to the right projection.
							responseWriter.AppendFormat(System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
								"Talbenor.{0}.initialLocation.transform(new OpenLayers.Projection('EPSG:{1}'), " +
								"Talbenor.{0}.getProjectionObject());\r\n", ID, m_centre.EPSGCode);
						}
						//We still want to be centred somewhere in case the transformations mess it up.
						responseWriter.AppendFormat(System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
							"Talbenor.{0}.setCenter(Talbenor.{0}.initialLocation);\r\n", ID, m_centre.X, m_centre.Y);
					}
					else
						responseWriter.AppendFormat("Talbenor.{0}.zoomToMaxExtent();\r\n", ID);

					// A positive resolution takes priority over scale and re-centres the map at
					// the nearest zoom level. If no centre was set, initialLocation is undefined
					// in the emitted script.
					if (m_resolution > 0)
					{
						responseWriter.AppendFormat(System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
															"Talbenor.{0}.initialResolution = {1};\r\n", ID, m_resolution);

						//Resolution takes priority over scale.
						responseWriter.AppendFormat(System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
					"Talbenor.{0}.setCenter(Talbenor.{0}.initialLocation, Talbenor.{0}.getZoomForResolution({1}, false, false));\r\n",
					ID, m_resolution);
					}
					else if (m_scale > 0)
					{
						// The scale is applied only when no resolution was given and it is
						// positive, so the constructor default of -1 skips this step.
						responseWriter.AppendFormat(System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
							"Talbenor.{0}.initialScale = {1};\r\n", ID, m_scale);

						responseWriter.AppendFormat(System.Globalization.CultureInfo.InvariantCulture.NumberFormat,
	"Talbenor.{0}.zoomToScale({1}, true);\r\n",
	ID, m_scale);
					}

					if (m_initialCoordinateMarker != null)
					{
						responseWriter.Append(m_initialCoordinateMarker.RenderJS(
							string.Format("Talbenor.{0}.markersLayer", ID)));
					}

					//Add any bookmarks to a dialog JSON string.
					StringBuilder bookmarkBuilder = new StringBuilder();
					if (m_mapConfig.Bookmarks != null && m_mapConfig.Bookmarks.Length > 0)
					{
						Stopwatch bookmarkStopwatch = null;
						if (Context.Trace.IsEnabled) bookmarkStopwatch = Stopwatch.StartNew();

						// Bookmarks form an object keyed by escaped name. Two bookmarks with the
						// same name give duplicate keys, and JavaScript keeps the last one. With
						// no bookmarks, null is passed.
						bookmarkBuilder.Append("{");
						for (int i = 0; i < m_mapConfig.Bookmarks.Length; i++)
						{
							bookmarkBuilder.AppendFormat("'{0}': {1},",
								EscapeInvalidJavascriptChars(m_mapConfig.Bookmarks[i].Name),
								m_mapConfig.Bookmarks[i].GetDialogJson());
						}
						if (bookmarkBuilder[bookmarkBuilder.Length - 1] == ',')
							bookmarkBuilder.Remove(bookmarkBuilder.Length - 1, 1);

						bookmarkBuilder.Append("}");

						if (Context.Trace.IsEnabled)
						{
							bookmarkStopwatch.Stop();
							Context.Trace.Write(ID, $"Render bookmarks for {m_mapName} took {bookmarkStopwatch.ElapsedMilliseconds} ms");
						}
					}
					else
						bookmarkBuilder.Append("null");

					// The bookmark manager is created once per page and shared between maps, so
					// only the first map's bookmarks are passed to it.
					responseWriter.AppendFormat("if(!Talbenor.Framework.bookmarkManager){{\r\n" +
						"Talbenor.Framework.bookmarkManager = new Talbenor.UI.BookmarkManager({0});\r\n" +
						"Talbenor.Framework.bookmarkManager.recallUserBookmarks();\r\n" +
						"}}\r\n",
						bookmarkBuilder);

						// Unless the centre comes from the URL, a stored home location overrides
						// the centre, resolution and scale applied above.
						if(!m_centreByURLParam)
							responseWriter.AppendFormat("var {0}_homeLocation = Talbenor.Framework.bookmarkManager.getHomeLocation()\r\n" +
											"if({0}_homeLocation !== null){{\r\n" +
											"Talbenor.{0}.zoomToExtent({0}_homeLocation.bounds);\r\n}}\r\n", ID);

					// 'mapafterinit' fires last, after controls, the centre, the zoom and the home
					// location have all been applied.
					responseWriter.Append($"Talbenor.Framework.events.trigger('mapafterinit', {{ map: Talbenor.{ID} }} );\r\n");

					if (Context.Trace.IsEnabled)
					{
						mapRenderOverallTime.Stop();
						Context.Trace.Write(ID, $"Render js for map {m_mapName} took {mapRenderOverallTime.ElapsedMilliseconds} ms");
					}
				}

				// The closing brace is written whatever the licence result, so the init function
				// is always complete.
				responseWriter.Append("}\r\n");

				if (m_renderScriptTags)
				{
					responseWriter.Append("//]]\r\n");
					responseWriter.Append("</script>");
				}
			}
			return responseWriter.ToString();
		}

		public string GetInitFunction()
		{
			// The same name is used for the function defined in RenderJS, as "Talbenor.init<ID>".
			return $"init{ID}";
		}
		#endregion

		#region Event Handling Methods

		/// <summary>
		/// Override the OnPreRender method so that we can emit
		/// in front of any other Script include Javascript
		/// </summary>
		/// <param name="e">The EventArgs</param>
		protected override void OnPreRender(EventArgs e)
		{
			Stopwatch watch = null;
			if (Context.Trace.IsEnabled) watch = Stopwatch.StartNew();

			base.OnPreRender(e);
			// Debugging builds load the separate readable scripts. Otherwise the two minimised
			// bundles are loaded instead.
			if (HttpContext.Current.IsDebuggingEnabled)
			{
				EmitJavascriptFrom("talbenorOpenLayers", "Talbenor.Web.UI.Script.openlayers.OpenLayers.debug.js");
			}
			else
			{
				EmitJavascriptFrom("talbenorOpenLayers", "Talbenor.Web.UI.Script.openlayers.OpenLayers.js");
			}

			EmitJavascriptFrom("talbenorOpenLayersPRJ", "Talbenor.Web.UI.Script.proj4js.proj4js-compressed.js");

			//Emit any known projections we have.
			if (m_mapConfig.KnownProjections.EmbeddedProjections.ContainsKey(m_mapConfig.Projection))
				EmitJavascriptFrom($"talbenorOpenLayersPRJ{m_mapConfig.Projection}", m_mapConfig.KnownProjections.EmbeddedProjections[m_mapConfig.Projection], m_mapConfig.KnownProjections.GetType());
			if (m_mapConfig.KnownProjections.EmbeddedProjections.ContainsKey(m_mapConfig.DisplayProjection))
				EmitJavascriptFrom($"talbenorOpenLayersPRJ{m_mapConfig.DisplayProjection}", m_mapConfig.KnownProjections.EmbeddedProjections[m_mapConfig.DisplayProjection], m_mapConfig.KnownProjections.GetType());

			//Emit any added known projections
			if (m_mapConfig.KnownProjections.Projections != null && m_mapConfig.KnownProjections.Projections.Length > 0)
			{
				for (int i = 0; i < m_mapConfig.KnownProjections.Projections.Length; i++)
				{
					Projection p = m_mapConfig.KnownProjections.Projections[i];
					if (m_mapConfig.KnownProjections.EmbeddedProjections.ContainsKey(p.Code))
						EmitJavascriptFrom($"talbenorOpenLayersPRJ{p.Code}", m_mapConfig.KnownProjections.EmbeddedProjections[p.Code], m_mapConfig.KnownProjections.GetType());
				}
			}

			EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");
			EmitJavascriptFrom("jquery-ui-min.js", "Talbenor.Web.UI.Script.jquery.jquery-ui-min.js");

			if (HttpContext.Current.IsDebuggingEnabled)
			{
				EmitJavascriptFrom("Talbenor.FramedCloud.js", "Talbenor.Web.UI.Script.Talbenor.FramedCloud.js");
				EmitJavascriptFrom("Talbenor.js", "Talbenor.Web.UI.Script.Talbenor.js");
				EmitJavascriptFrom("Talbenor.Util.jQuery.js", "Talbenor.Web.UI.Script.Talbenor.Util.jQuery.js");

				EmitJavascriptFrom("AdditionalLayersManager.js", "Talbenor.Web.UI.Controls.Resources.AdditionalLayersManager.js");
				EmitJavascriptFrom("Bookmark.js", "Talbenor.Web.UI.Controls.Resources.Bookmark.js");
				EmitJavascriptFrom("BookmarkManager.js", "Talbenor.Web.UI.Controls.Resources.BookmarkManager.js");

				EmitJavascriptFrom("Talbenor.WMS.js", "Talbenor.Web.UI.Script.Talbenor.WMS.js");
				EmitJavascriptFrom("Talbenor.TileService", "Talbenor.Web.UI.Script.Talbenor.TileService.js");
				EmitJavascriptFrom("Talbenor.MetaData", "Talbenor.Web.UI.Script.Talbenor.MetaData.js");

				//Determined the GeognoSIS 8 way
				EmitJavascriptFrom("Talbenor.Constants", "Talbenor.Web.UI.Script.GeognoSIS.Constants.js");
				EmitJavascriptFrom("Talbenor.GeognoSIS8Layer", "Talbenor.Web.UI.Script.GeognoSIS.GeognoSIS8Layer.js");
				EmitJavascriptFrom("Talbenor.Overlay", "Talbenor.Web.UI.Script.GeognoSIS.Overlay.js");
				EmitJavascriptFrom("Talbenor.OverlaySchema", "Talbenor.Web.UI.Script.GeognoSIS.OverlaySchema.js");
				EmitJavascriptFrom("Talbenor.OverlayGetter", "Talbenor.Web.UI.Script.GeognoSIS.GeognoSISOverlayGetter.js");
				EmitJavascriptFrom("Talbenor.Theme", "Talbenor.Web.UI.Script.GeognoSIS.Theme.js");
				EmitJavascriptFrom("Talbenor.ThemeComponent", "Talbenor.Web.UI.Script.GeognoSIS.ThemeComponent.js");
				EmitJavascriptFrom("Talbenor.OverlayGroup", "Talbenor.Web.UI.Script.GeognoSIS.OverlayGroup.js");

				EmitJavascriptFrom("Talbenor.Markers.js", "Talbenor.Web.UI.Script.Talbenor.Markers.js");

				EmitJavascriptFrom("Talbenor.LayerVisibilityState", "Talbenor.Web.UI.Controls.Resources.LayerVisibilityState.js");

				EmitJavascriptFrom("Talbenor.VectorFeature.js", "Talbenor.Web.UI.Script.Talbenor.VectorFeature.js");

				EmitJavascriptFrom("Talbenor.SearchItemsList.js", "Talbenor.Web.UI.Script.Talbenor.SearchItemsList.js");
			}
			else
			{
				EmitJavascriptFrom("Talbenor.OLMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.OLMini.js");
				EmitJavascriptFrom("Talbenor.JQueryMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.JQueryMini.js");
			}

			// The new GUID gives each request a distinct include URL. The fallback registration is
			// keyed on ControlBase, so only one "urls" include is registered per page.
			string urlFile = "JavascriptHandler.axd?seed=" + Guid.NewGuid().ToString();
			if (!RenderJavascriptInclude("urls", urlFile))
			{
				if (!Page.ClientScript.IsClientScriptIncludeRegistered(typeof(ControlBase), "urls"))
					Page.ClientScript.RegisterClientScriptInclude(typeof(ControlBase), "urls", urlFile);
			}

			// The map script is built during PreRender, after add-in controls have been created,
			// so they are included. Each map registers its script under its own key.
			string jsToRender = RenderJS();
			if (!RenderJavascript("mapscript" + ID, jsToRender))
			{
				if (!Page.ClientScript.IsClientScriptBlockRegistered(typeof(ControlBase), "mapscript" + ID))
					Page.ClientScript.RegisterClientScriptBlock(typeof(ControlBase), "mapscript" + ID, jsToRender);
			}

			if (Context.Trace.IsEnabled)
			{
				watch.Stop();
				Context.Trace.Write(ID, $"Map id {ID} for {m_mapName} OnPreRender took {watch.ElapsedMilliseconds} ms");
			}
		}

		/// <summary>
		/// Used to extract resource names to put into documents, used when calling from web method.
		/// </summary>
		/// <returns></returns>
		public string[] GetScriptLocations()
		{
			// The URLs come from a new Page instead of the hosting one. OnInit and OnLoad run
			// again, which reloads the configuration.
			List<string> urls = new List<string>();
			Page pg = new Page();
			OnInit(new EventArgs());
			OnLoad(new EventArgs());

			ClientScriptManager csm = pg.ClientScript;

			urls.Add(csm.GetWebResourceUrl(GetType(),
				"Talbenor.Web.UI.Script.openlayers.OpenLayers.js"));

			urls.Add(csm.GetWebResourceUrl(GetType(),
				"Talbenor.Web.UI.Script.proj4js.proj4js-compressed.js"));

			//Emit any known projections we have.
			if (m_mapConfig.KnownProjections.EmbeddedProjections.ContainsKey(m_mapConfig.Projection))
				urls.Add(csm.GetWebResourceUrl(m_mapConfig.KnownProjections.GetType(),
					m_mapConfig.KnownProjections.EmbeddedProjections[m_mapConfig.Projection]));
			if (m_mapConfig.KnownProjections.EmbeddedProjections.ContainsKey(m_mapConfig.DisplayProjection))
				urls.Add(csm.GetWebResourceUrl(m_mapConfig.KnownProjections.GetType(),
					m_mapConfig.KnownProjections.EmbeddedProjections[m_mapConfig.DisplayProjection]));

			//Emit any added known projections
			if (m_mapConfig.KnownProjections.Projections != null && m_mapConfig.KnownProjections.Projections.Length > 0)
			{
				for (int i = 0; i < m_mapConfig.KnownProjections.Projections.Length; i++)
				{
					Projection p = m_mapConfig.KnownProjections.Projections[i];
					if (m_mapConfig.KnownProjections.EmbeddedProjections.ContainsKey(p.Code) &&
						!urls.Contains(csm.GetWebResourceUrl(m_mapConfig.KnownProjections.GetType(),
							m_mapConfig.KnownProjections.EmbeddedProjections[p.Code])))
						urls.Add(csm.GetWebResourceUrl(m_mapConfig.KnownProjections.GetType(),
							m_mapConfig.KnownProjections.EmbeddedProjections[p.Code]));
				}
			}

			// Only the minimised bundles are listed here, even when debugging is enabled.
			urls.Add(csm.GetWebResourceUrl(GetType(), "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.Polyfill.js"));

			urls.Add(csm.GetWebResourceUrl(GetType(), "Talbenor.Web.UI.Script.MinimisedScripts.EmbeddedMini.js"));
			urls.Add(csm.GetWebResourceUrl(GetType(), "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.OLMini.js"));

			string userName = String.Empty;
			ClaimsPrincipal claimsPrincipal = null;
			if (Page != null && Page.User != null && Page.User.Identity != null)
			{
				userName = Page.User.Identity.Name;

				claimsPrincipal = Page.User as ClaimsPrincipal;
			}
			if (AllowAddIns)
			{
				// Add-in scripts are resolved from the user's claims. Without a ClaimsPrincipal,
				// null is passed to the loader.
				Dictionary<string, Type> apiScripts = AddinLoader.GetWebResources(claimsPrincipal, MapName);
				if (apiScripts != null)
				{
					foreach (KeyValuePair<string, Type> script in apiScripts)
					{
						urls.Add(csm.GetWebResourceUrl(script.Value, script.Key));
					}
				}

			}
			return urls.ToArray();
		}
		#endregion Event Handling Methods

		#region Utility Methods

		/// <summary>
		/// Using reflection executes a method by its name (not case sensitive), pass the value of an event args to
		/// be passed to the method or null if it needs no args.
		/// </summary>
		/// <param name="targetObject">The object to search.</param>
		/// <param name="eventName">The non-case sensitive name of the event, asumes the method
		/// will be called On*eventName*</param>
		/// <param name="e">The EventArgs or null.</param>
		public static void FireEvent(object targetObject, string eventName, EventArgs e)
		{
			// The method name is "On" followed by eventName. GetMethod is case sensitive unless
			// BindingFlags.IgnoreCase is given, and only non-public instance methods are searched.
			string methodName = "On" + eventName;

			System.Reflection.MethodInfo mi =
				targetObject.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic);

			// A missing method throws ArgumentException rather than being ignored.
			if (mi == null)
				throw new ArgumentException("Cannot find event thrower named " + methodName);

			mi.Invoke(targetObject, new object[] { e });
		}

		#endregion

		#region AddParsedSubObject Override

		/// <summary>
		/// Override the added sub object when parsing declaratibvely
		/// so that we can add OLControls to our collection and also to the
		/// inherited controls collection.
		/// </summary>
		/// <param name="obj">The object that as been parsed and added.</param>
		protected override void AddParsedSubObject(object obj)
		{
			// Only OLControlBase children are kept. Literal text and other parsed objects are
			// dropped.
			if (obj is OLControlBase)
			{
				m_controls.Add((OLControlBase)obj);
				Controls.Add((OLControlBase)obj);
			}
		}

		#endregion

		#region Implementation of IPostBackEventHandler, IPostBackDataHandler

		/// <summary>
		/// Adds a control to the map's control collection and to the inherited controls collection.
		/// </summary>
		/// <param name="control">The control to add.</param>
		public void AddOLControl(OLControlBase control)
		{
			// This adds to OLControls, whose ItemAdded handler already puts the control into
			// Controls before the explicit Add.
			m_controls.Add(control);
			Controls.Add(control);
		}

		/// <summary>
		/// Not implemented.
		/// </summary>
		/// <param name="eventArgument">The event args.</param>
		/// <exception cref="Exception">Raises exception when called.</exception>
		public void RaisePostBackEvent(string eventArgument)
		{
			// Any postback routed to this control throws.
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Not implemented.
		/// </summary>
		/// <param name="postDataKey">Name of the key to search the Request collection by.</param>
		/// <param name="postCollection">The NameValueCollection passed in.</param>
		/// <exception cref="Exception">Raises exception when called.</exception>
		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// May not be used.
		/// </summary>
		/// <exception cref="Exception">Raises exception when called.</exception>
		public void RaisePostDataChangedEvent()
		{
			throw new Exception("The method or operation is not implemented.");
		}
		#endregion // Implementation of IPostBackEventHandler
	}
}
