/*
 * Lays out the shared page markup for the property-lookup controls and supplies their client
 * scripts and data connector. The constructor takes a prefix that CreateChildControls builds into
 * element IDs, hidden-input ids and the single-click id used in the change-location link.
 * CreateChildControls creates ControlsContainer. Holding the current-property text, an empty
 * current-property span and a hidden change-location block, and optionally adds a no-coordinates
 * block outside that container. OnPreRender emits OpenLayers, jQuery, the Binder and the shared
 * script, then writes the configured templates as the Talbenor.Templates global. Subclasses call
 * the base overrides before adding their own scripts and controls, and use GetFMNConnector to run
 * queries.
 */
using System;
using System.Security.Policy;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Talbenor.Configuration;
using Talbenor.Configuration.Templates;
using ComponentArt.Web.UI;

namespace Talbenor.Web.UI.FindMyNearest
{
    /// <summary>
    /// The text and CSS class properties below are plain stores. They are read only when
    /// CreateChildControls or a subclass builds markup, so they must be set before child controls
    /// are created.
    /// </summary>
    public class CompassAboutBase : CompositeControlBase
    {

        #region Protected and Private


        /// <summary>
        /// Null until CreateChildControls runs. Subclasses add their own children to it only after
        /// calling the base method.
        /// </summary>
        protected HtmlGenericControl ControlsContainer;
    
        /// <summary>
        /// Supplied by the subclass constructor, for example "AMP". It is built into the IDs
        /// "AMPControlContainer", "AMPcurrentProperty", "AMPnoCoordsContainer",
        /// "AMPchangeLocationContainer" and the "AMP_singleClick" click id.
        /// </summary>
        private string m_controlPrefix;
        
        
        private string m_noCoordinatesSelectedText;
        private string m_noCoordinatesContainerCssClass;
        private string m_noCoordinatesTextCssClass;
        private bool m_showNoCoordinates;


        
        private string m_currentPropetyText;
        private string m_currentPropertyTextCssClass;
        private string m_currentPropertyCssClass;
        private string m_changeLocationContainerCssClass;
        private string m_changeLocationTextCssClass;
        private string m_currentPropertyContainerCssClass;
        private string m_resultsTableCssClass;

        private string m_loadingImage;
        private string m_loadingText;
        private string m_loadingPanelCssClass;
        /// <summary>
        /// A null value means "use the default". The getters return 16 in that case, so the
        /// properties never yield null.
        /// </summary>
        private int? m_loadingImageWidth;
        private int? m_loadingImageHeight;

     
        private string m_selectedLocationMarkerText;
        private string m_userSelectedLocationText;
        private string m_userSelectedLinkText;

        private string m_clientSideUserSelectedLocation;
        
        #endregion

        #region Public Properties

        /// <summary>
        /// Identifies the id of any associated map control that a user can use to click on,
        /// to select an easting and northing.
        /// </summary>
        public string AssociatedMapID { get; set; }

        public string NoCoordinatesSelectedText
        {
            get { return m_noCoordinatesSelectedText; }
            set { m_noCoordinatesSelectedText = value; }
        }

        public string NoCoordinatesContainerCssClass
        {
            get { return m_noCoordinatesContainerCssClass; }
            set { m_noCoordinatesContainerCssClass = value; }
        }

        public string NoCoordinatesTextCssClass
        {
            get { return m_noCoordinatesTextCssClass; }
            set { m_noCoordinatesTextCssClass = value; }
        }

        public bool ShowNoCoordinates
        {
            get { return m_showNoCoordinates; }
            set { m_showNoCoordinates = value; }
        }

        public string CurrentPropetyText
        {
            get { return m_currentPropetyText; }
            set { m_currentPropetyText = value; }
        }

        public string CurrentPropertyTextCssClass
        {
            get { return m_currentPropertyTextCssClass; }
            set { m_currentPropertyTextCssClass = value; }
        }

        public string CurrentPropertyCssClass
        {
            get { return m_currentPropertyCssClass; }
            set { m_currentPropertyCssClass = value; }
        }

        public string ChangeLocationContainerCssClass
        {
            get { return m_changeLocationContainerCssClass; }
            set { m_changeLocationContainerCssClass = value; }
        }

        public string ChangeLocationTextCssClass
        {
            get { return m_changeLocationTextCssClass; }
            set { m_changeLocationTextCssClass = value; }
        }


        public string CurrentPropertyContainerCssClass
        {
            get { return m_currentPropertyContainerCssClass; }
            set { m_currentPropertyContainerCssClass = value; }
        }

        public string ResultsTableCssClass
        {
            get { return m_resultsTableCssClass; }
            set { m_resultsTableCssClass = value; }
        }



        public string LoadingImage
        {
            // An empty string is returned instead of null, so the value can go straight into
            // markup.
            get { return m_loadingImage ?? ""; }
            set { m_loadingImage = value; }
        }

        public string LoadingText
        {
            // Used as the loading-panel text when no value has been set.
            get { return m_loadingText ?? "Loading...."; }
            set { m_loadingText = value; }
        }

        public string LoadingPanelCssClass
        {
            get { return m_loadingPanelCssClass ?? ""; }
            set { m_loadingPanelCssClass = value; }
        }

        public int? LoadingImageWidth
        {
            get { return m_loadingImageWidth ?? 16; }
            set { m_loadingImageWidth = value; }
        }

        public int? LoadingImageHeight
        {
            get { return m_loadingImageHeight ?? 16; }
            set { m_loadingImageHeight = value; }
        }
 

       

        public string UserSelectedLocationMarkerText
        {
            get { return m_selectedLocationMarkerText; }
            set { m_selectedLocationMarkerText = value; }
        }

        public string UserSelectedLocationText
        {
            get { return m_userSelectedLocationText; }
            set { m_userSelectedLocationText = value; }
        }

        public string UserSelectedLinkText
        {
            get { return m_userSelectedLinkText; }
            set { m_userSelectedLinkText = value; }
        }

        public string ClientSideUserSelectedLocation
        {
            get { return m_clientSideUserSelectedLocation; }
            set { m_clientSideUserSelectedLocation = value; }
        }



        #endregion


        #region Constructor

        /// <summary>
        /// Protected, so only subclasses can create this control and each one must choose its
        /// prefix.
        /// </summary>
        protected CompassAboutBase(string controlPrefix)
        {
            m_controlPrefix = controlPrefix;
        }
        #endregion

        #region Private Functions

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Adds the shared scripts plus the template JSON as the Talbenor.Templates global.
            // Subclasses add their own script after calling this, so the shared scripts come
            // first.
            if (this.Visible && IsLicenced())
            {
                EmitJavascriptFrom("talbenorOpenLayers", "Talbenor.Web.UI.Script.openlayers.OpenLayers.js");
                EmitJavascriptFrom("jquery.min.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");
                // A debugging-enabled site gets the full Binder and shared scripts. Any other site
                // gets the minified files, registered under the same "Binder" and "talbenor" keys.
                if (System.Web.HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("Binder", "Talbenor.Web.UI.Script.templates.Talbenor.Templates.Binder.js");

                    EmitJavascriptFrom("talbenor", "Talbenor.Web.UI.Script.Script.js");

                }
                else
                {
                    EmitJavascriptFrom("Binder", "Talbenor.Web.UI.Script.templates.Talbenor.Templates.BinderMini.js");
                    EmitJavascriptFrom("talbenor", "Talbenor.Web.UI.Script.ScriptMini.js");
                }

                // The template JSON from configuration becomes Talbenor.Templates. The AMP setup
                // script then reads Talbenor.Templates['amp'] from that object.
                TemplateCache theTemplates = ConfigurationManager.GetTemplates();

                this.RenderJavascript("templates", String.Format("<script type=\"text/javascript\">\r\n//<![CDATA[" +
                                                        "\r\nTalbenor.Templates={0};\r\n" +
                                       "//]]></script>\r\n", theTemplates.GetJSON()));
            }
        }

        protected override void CreateChildControls()
        {
            // The base method runs first, and only then is ControlsContainer created and added.
            base.CreateChildControls();

            // Containers..

            this.ControlsContainer = new HtmlGenericControl("div");
            this.ControlsContainer.ID = String.Format("{0}ControlContainer", this.m_controlPrefix);
            this.Controls.Add(this.ControlsContainer);


            // Stuff that's always present



            if (this.ShowNoCoordinates)
            {
                //hidden because we're not showing it yet...
                ControlsContainer.Attributes.Add("class", "hidden");
            }
            else
            {
                if (!String.IsNullOrEmpty(CssClass))
                    ControlsContainer.Attributes.Add("class", CssClass);
            }


            //current property

            HtmlGenericControl currentPropertyContainer = new HtmlGenericControl("div");
            // The class attribute is added whether or not CurrentPropertyContainerCssClass is set.
            currentPropertyContainer.Attributes.Add("class", this.CurrentPropertyContainerCssClass);
            ControlsContainer.Controls.Add(currentPropertyContainer);


            HtmlGenericControl currentPropertyTextSpan = new HtmlGenericControl("span");
            currentPropertyTextSpan.Attributes.Add("class", this.m_currentPropertyTextCssClass);
            // This text is written as InnerHtml, so any markup in CurrentPropetyText is rendered,
            // not encoded.
            currentPropertyTextSpan.InnerHtml = this.m_currentPropetyText;

            currentPropertyContainer.Controls.Add(currentPropertyTextSpan);


            Literal currentPropertyBreak = new Literal();
            currentPropertyBreak.Text = "<br />";
            currentPropertyContainer.Controls.Add(currentPropertyBreak);


            HtmlGenericControl currentPropertySpan = new HtmlGenericControl("span");
            currentPropertySpan.Attributes.Add("class", this.m_currentPropertyCssClass);
            // The span is left empty on the server. Only its ID, such as "AMPcurrentProperty",
            // identifies it.
            currentPropertySpan.ID = String.Format("{0}currentProperty", this.m_controlPrefix);
            currentPropertyContainer.Controls.Add(currentPropertySpan);



            // Reads the same field as ShowNoCoordinates, so the hidden class above and this block
            // always go together.
            if (m_showNoCoordinates)
            {

                //No coords selected

                HtmlGenericControl noCoordsContainer = new HtmlGenericControl("div")
                {
                    ID = String.Format("{0}noCoordsContainer", this.m_controlPrefix)
                };
                // Added to this.Controls, outside ControlsContainer, so it is not hidden along
                // with that container.
                this.Controls.Add(noCoordsContainer);

                if (!String.IsNullOrEmpty(m_noCoordinatesContainerCssClass))
                    noCoordsContainer.Attributes.Add("class", m_noCoordinatesContainerCssClass);


                HtmlGenericControl noCoordsTextSpan = new HtmlGenericControl("span");
                if (!String.IsNullOrEmpty(m_noCoordinatesTextCssClass))
                    noCoordsTextSpan.Attributes.Add("class", m_noCoordinatesTextCssClass);
                noCoordsContainer.Controls.Add(noCoordsTextSpan);
                // InnerHtml is used here too, so NoCoordinatesSelectedText may carry markup.
                noCoordsTextSpan.InnerHtml = m_noCoordinatesSelectedText;
            }

            // Change Location elements
            HtmlGenericControl changeLocationContainer = new HtmlGenericControl("div");

            // Because the input is raw HTML, its id is exactly
            // "{prefix}changeLocationContainerCss", for example "AMPchangeLocationContainerCss",
            // and the naming container does not rewrite it.
            changeLocationContainer.Controls.Add(new Literal()
            {
                Text = String.Format("<input type=\"hidden\" id=\"{0}changeLocationContainerCss\" value=\"{1}\" />", this.m_controlPrefix, this.m_changeLocationContainerCssClass)
            });

            // InnerText HTML-encodes UserSelectedLocationText, unlike the InnerHtml used for the
            // current-property text.
            HtmlGenericControl changeNoCoordTextSpan = new HtmlGenericControl("span")
            {
                InnerText = this.m_userSelectedLocationText
            };
            changeNoCoordTextSpan.Attributes.Add("class", this.m_changeLocationTextCssClass);
            changeLocationContainer.Controls.Add(changeNoCoordTextSpan);

            // The change-location block always starts with the class "hidden".
            changeLocationContainer.Attributes.Add("class", "hidden");
            changeLocationContainer.ID = String.Format("{0}changeLocationContainer", this.m_controlPrefix);

            // The void href together with "return false" in onclick keeps the link from
            // navigating. With prefix "AMP" and AssociatedMapID "Map1", the handler becomes
            // Talbenor.FMN.EnableClick(Talbenor.Map1,'AMP_singleClick');return false;.
            HtmlAnchor changeLocationLink = new HtmlAnchor() { HRef = "javascript:void(null)" };

            // The map is the one the map control creates as Talbenor.<AssociatedMapID>, and the
            // single-click id must match the one the subclass registers on the map.
            changeLocationLink.Attributes.Add("onclick", String.Format("Talbenor.FMN.EnableClick(Talbenor.{1},'{0}_singleClick');return false;", this.m_controlPrefix, this.AssociatedMapID));

            changeLocationLink.InnerText = this.UserSelectedLinkText;

            
            changeLocationContainer.Controls.Add(changeLocationLink);

            // The change-location block is nested in the current-property container, after the
            // current-property span.
            currentPropertyContainer.Controls.Add(changeLocationContainer);

      
        }

        /// <summary>
        /// Returns null when GetConnector returns null, so callers must allow for a missing
        /// connector.
        /// </summary>
        protected FMNInterface GetFMNConnector()
        {
            object o = this.GetConnector();

            FMNInterface conn = null;

            if (o != null)
            {
                conn = o as FMNInterface;
                // A configured connector of the wrong type throws, and the message names
                // ConnectorClass.
                if (conn == null)
                    throw new Exception(String.Format("{0} does not implement FMNInterface", this.ConnectorClass));
            }

            return conn;
        }

        #endregion


    }
}
