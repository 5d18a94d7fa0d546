/*
 * Base for dialog controls that render as a wrapper div and describe themselves to client script.
 * Its Controls property is redirected to an inner div made in the constructor, so children added
 * in code or parsed from markup all land there. Prerender sets that div's CSS class, emits the
 * jQuery and dialog scripts, and registers the width enum as script. GetJSObject wraps the
 * key/value text from GetConfig in a constructor call of the class named by DialogClass.
 * Subclasses extend GetConfig by appending to the base string, and they read map settings through
 * GetMapConfiguration.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ComponentModel;
using Talbenor.Web.UI.Common.Util;
using System.Diagnostics;

namespace Talbenor.Web.UI.Controls.Dialog
{
    /// <summary>
    /// Base class for dialogs.
    /// </summary>
    [PersistChildren(false)]
    [ParseChildren(ChildrenAsProperties = false)]
    [ToolboxItem(false)]
    public class DialogBase : ControlBase, INamingContainer
    {
        #region Class Variables

        private string m_mapId;
        private string m_menuId;
        private string m_menuItemID;
        private string m_footerId;
        private string m_titleText;
        private string m_contentCssClass;
        /// <summary>
        /// Name of the client class that GetJSObject constructs. It defaults to the generic dialog
        /// class, and subclasses pass their own through the constructor.
        /// </summary>
        private string m_dialogClass; //in case we are derived from a type

        /// <summary>
        /// The inner div that receives every child control. See the Controls override.
        /// </summary>
        private HtmlGenericControl m_contents;
        private string m_closeText;

        /// <summary>
        /// These flags reach the client as the lowercase words true and false.
        /// </summary>
        private bool m_modal;
        private bool m_alreadyOpen;
        private bool m_stayOpen;

        /// <summary>
        /// The width is sent as the enum's integer value. A height factor of zero or below is sent
        /// as 1.
        /// </summary>
        private DialogWidthEnum m_dialogWidth;
        private double m_dialogHeightFactor;
        #endregion

        #region Functional properties

        /// <summary>
        /// When inheriting, set DialogClass to a more specific type.
        /// </summary>
        public string DialogClass
        {
            get 
            { 
                return m_dialogClass; 
            }
            set 
            { 
                m_dialogClass = value; 
            }
        }
        #endregion

        #region Initialisation

        /// <summary>
        /// Create an instance of DialogBase.
        /// </summary>
        public DialogBase()
        {
            // Parameterless construction uses the generic client dialog class.
            Initialise( "Talbenor.UI.DialogBase" );
        }

        /// <summary>
        /// Create an instance of DialogBase.
        /// </summary>
        public DialogBase( string dialogClass )
        {
            Initialise( dialogClass );
        }

        /// <summary>
        /// Both constructors run this, so the inner div exists before any child can be added
        /// through the Controls override.
        /// </summary>
        private void Initialise( string dialogClass )
        {
            m_contents = new HtmlGenericControl( "div" );
            // This uses base.Controls because this.Controls returns the inner div's own
            // collection. Adding through the override would try to put the div inside itself.
            base.Controls.Add( m_contents );
            m_dialogClass = dialogClass;
            m_modal = false;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit (e);
            // The ID is set at init, and this control is a naming container, so the div's client
            // ID is prefixed with the dialog's ID.
            m_contents.ID = "container";
        }

        /// <summary>
        /// Emit client-side javascript we need.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Falls back to a default class name when ContentCssClass is null or empty.
            if (String.IsNullOrEmpty(m_contentCssClass))
                m_contentCssClass = "dialogContentContainer";
            m_contents.Attributes.Add("class", m_contentCssClass);

            if (Visible && IsLicenced()) 
            {
                EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");
                EmitJavascriptFrom("jquery-ui-min.js", "Talbenor.Web.UI.Script.jquery.jquery-ui-min.js");

                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    // during development we access the javascript as raw files
                    EmitJavascriptFrom("DialogBase.js", "Talbenor.Web.UI.Controls.Dialog.Resources.DialogBase.js");
                    EmitJavascriptFrom("ModalDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.ModalDialog.js");
                    EmitJavascriptFrom("ErrorDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.ErrorDialog.js");
                    
                }
                //register the dialog width constant 
                Page.ClientScript.RegisterClientScriptBlock(typeof(ControlBase), "dialogwidthconstant", GetEnumJavascript(typeof(DialogWidthEnum)));
            }
        }
       
        #endregion 

        /// <summary>
        /// Redirects all child access, including access from subclasses and the page parser, to the
        /// inner div.
        /// </summary>
        public override ControlCollection Controls
        {
            get
            {
                return m_contents.Controls;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // A hidden or unlicensed dialog writes no markup at all. The outer div takes the
            // server ID rather than ClientID.
            if (Visible && IsLicenced()) 
            {
                writer.WriteLine( "<div id=\"{0}\" class=\"{1}\" >", ID, CssClass );
                RenderChildren( writer );
                writer.WriteLine( "</div>" );
            }
        }

        /// <summary>
        /// Markup children go through the redirected Controls, so they also land in the inner div.
        /// </summary>
        protected override void AddParsedSubObject(object obj)
        {
            this.Controls.Add((Control)obj);
        }

        /// <summary>
        /// Get the javascript parameters structure from the subclass
        /// </summary>
        /// <returns></returns>
        public virtual string GetJSObject()
        {
            // Returns an empty string when the dialog is unlicensed or hidden, so a caller can
            // join the results of many dialogs without extra checks.
            string renderJs = "";
            if (IsLicenced() && Visible)
            {
                // The doubled braces are literal braces. For ID "d1" this gives: var d1 = new
                // Talbenor.UI.DialogBase({ id:'d1', ... });
                renderJs = string.Format("var {0} = new {1}({{ {2} }});\r\n",
                                         ID, m_dialogClass, GetConfig());
            }
            return renderJs;
        }

        /// <summary>
        /// Get the javascript parameters structure from the subclass
        /// </summary>
        /// <returns></returns>
        public virtual string GetConfig()
        {
            // Reads the browser capability string "IsMobile". If it is missing or does not parse,
            // isMobile stays false.
            System.String isMobileStr = System.Web.HttpContext.Current.Request.Browser["IsMobile"];
            bool isMobile = false;
            if (!String.IsNullOrEmpty(isMobileStr)) 
            {
                Boolean.TryParse(isMobileStr, out isMobile);
            }

            // The invariant culture keeps the decimal point in the height factor, so 0.75 is
            // written as 0.75 in every server culture. Example: factor 0 or -2 is written as 1,
            // and factor 0.8 stays 0.8.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "id:'{0}', prefix:'{1}', mapId: {2}, menuId:{3}, menuItemId:{4}, footerId:{5}, titleText:{6}, closeText:{7}, modal:{8}, "
                                 + "alreadyOpen:{9}, stayOpen:{10},dialogWidth:{11},heightFactor:{12},isMobileDevice:{13}",
                                 ID, ClientID, GetJsonString(m_mapId), GetJsonString(m_menuId), GetJsonString(m_menuItemID), GetJsonString(m_footerId),
                                 GetJsonString(EscapeInvalidJavascriptChars(m_titleText)), GetJsonString(EscapeInvalidJavascriptChars(m_closeText)), Modal.ToString().ToLower(),
                                 AlreadyOpen.ToString().ToLower(), StayOpen.ToString().ToLower(), (int)m_dialogWidth,
                                 m_dialogHeightFactor <= 0 ? 1 : m_dialogHeightFactor, isMobile.ToString().ToLower());
        }

        #region Public set/get Properties
        
        public bool Modal
        {
            get { return m_modal; }
            set { m_modal = value; }
        }

        public bool StayOpen
        {
            get { return m_stayOpen; }
            set { m_stayOpen = value; }
        }

        public string CloseText
        {
            get { return m_closeText; }
            set { m_closeText = value; }
        }

        public string MapId
        {
            get { return m_mapId; }
            set { m_mapId = value; }
        }

        public string MenuId
        {
            get { return m_menuId; }
            set { m_menuId = value; }
        }

        public string MenuItemID
        {
            get { return m_menuItemID; }
            set { m_menuItemID = value; }
        }

        public string FooterId
        {
            get { return m_footerId; }
            set { m_footerId = value; }
        }

        public string TitleText
        {
            get { return m_titleText; }
            set { m_titleText = value; }
        }

        public string ContentCssClass
        {
            get { return m_contentCssClass; }
            set { m_contentCssClass = value; }
        }

        public bool AlreadyOpen
        {
            get { return m_alreadyOpen; }
            set { m_alreadyOpen = value; }
        }

        public DialogWidthEnum DialogWidth
        {
            get { return m_dialogWidth; }
            set { m_dialogWidth = value; }
        }

        public double DialogHeightFactor
        {
            get { return m_dialogHeightFactor; }
            set { m_dialogHeightFactor = value; }
        }
        
        /// <summary>
        /// Get the map configuration associated with the dialog.
        /// Will look up the MapId property based on the current Page.
        /// </summary>
        /// <returns>Map Configuration</returns>
        public Talbenor.Configuration.MapConfiguration GetMapConfiguration()
        {
            // Timing runs only when page tracing is on, and the elapsed time goes to the trace
            // log.
            Stopwatch stopwatch = null;
            if (this.Context.Trace.IsEnabled)
                stopwatch = Stopwatch.StartNew();

            Talbenor.Web.UI.OpenLayers.Map map;
            // Searches the page's controls for the control named by MapId. The direct cast throws
            // if the control found is of another type.
            map = (Talbenor.Web.UI.OpenLayers.Map)ReallyFindControl(this.Page.Controls, this.MapId);
            Talbenor.Configuration.MapConfiguration mapConfiguration;
            mapConfiguration = map.GetMapConfiguration();

            if (this.Context.Trace.IsEnabled)
            {
                stopwatch.Stop();
                this.Context.Trace.Write(this.ID, string.Format("DialogBase - GetMapConfiguration for {0} took {1} ms", this.ID, stopwatch.ElapsedMilliseconds));
            }
            return mapConfiguration;
        }

        private string m_instructionText;

        public string InstructionText
        {
            get { return m_instructionText; }
            set { m_instructionText = value; }
        }

        /// <summary>
        /// DialogController sets this to its own ID for every dialog it holds.
        /// </summary>
        private string m_dialogControllerID;

        public string DialogControllerID
        {
            get { return m_dialogControllerID; }
            set { m_dialogControllerID = value; }
        }
        #endregion
    }
}
