/*
 * Base for security form controls: it keeps its child controls inside one inner div and offers
 * helpers that wrap fields and buttons in styled div rows. At pre-render it emits the shared
 * client scripts plus a script block that constructs the matching client object. Subclasses set
 * ControlClass, add their scripts to ControlScriptCollection or NonDebugScriptCollection, and may
 * extend GetConfig. GetJSObject combines the message texts with GetConfig into one constructor
 * call. Because the Controls property is redirected to the inner div, every helper that adds to
 * Controls places its output inside that div.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls.Security
{
    public class SecurityControlBase : ControlBase, INamingContainer
    {
        /// <summary>
        /// Maps a script key to an embedded resource name. These entries are emitted only when
        /// debugging is enabled.
        /// </summary>
        private Dictionary<string, string> m_controlScriptCollection = new Dictionary<string, string>();

        public Dictionary<string, string> ControlScriptCollection
        {
            get { return m_controlScriptCollection; }
            set { m_controlScriptCollection = value; }
        }

        /// <summary>
        /// Emitted only when debugging is disabled, after the minimised bundle.
        /// </summary>
        private Dictionary<string, string> m_nonDebugScriptCollection = new Dictionary<string, string>();

        public Dictionary<string, string> NonDebugScriptCollection
        {
            get { return m_nonDebugScriptCollection; }
            set { m_nonDebugScriptCollection = value; }
        }

        /// <summary>
        /// Prefix of the global name that GetJSObject assigns the client object to.
        /// </summary>
        private string m_idPrefix = "Talbenor.UI.";

        private string m_failedText;
        private string m_loadingText;
        private string m_successText;

        private HtmlGenericControl m_contents;
        private string m_controlClass;

        public string SuccessText { get { return m_successText; } set { m_successText = value; } }

        public string FailedText { get { return m_failedText; } set { m_failedText = value; } }

        public string LoadingText { get { return m_loadingText; } set { m_loadingText = value; } }

        /// <summary>
        /// Emits an assignment of a new client object to a global named from the prefix and the
        /// server ID, for example "Talbenor.UI.reset1 = new Talbenor.UI.ResetPasswordControl({...})".
        /// </summary>
        public virtual string GetJSObject()
        {
            // The message texts are escaped for JavaScript and then passed through GetJsonString.
            // The doubled braces are literal braces, so the config ends up inside a single object
            // literal.
            return string.Format(@"{0}{1} = new {2}({{ successMessage: {3},failedMessage: {4}, loadingText:{5}, {6} }})"
                , m_idPrefix, this.ID, m_controlClass, this.GetJsonString(EscapeInvalidJavascriptChars(SuccessText)),
                GetJsonString(EscapeInvalidJavascriptChars(FailedText)), GetJsonString(EscapeInvalidJavascriptChars(LoadingText)), GetConfig());
        }

        public virtual string GetConfig()
        {
            // ID and ClientID are placed between single quotes. Subclasses prepend this result and
            // append their own key-value pairs.
            return string.Format(@"id:'{0}', parentControl:'{1}'", ID, ClientID);
        }

        public SecurityControlBase()
        {
            // The fields are still null here, so each resource lookup receives null along with its
            // key and fallback text. Properties set later overwrite the results.
            m_loadingText = GetTextFromResources(m_loadingText, "UI_Security_Loading_Text", "Loading");
            m_failedText = GetTextFromResources(m_failedText, "UI_Security_UpdateFailed_Text", "Update failed");
            m_successText = GetTextFromResources(m_successText, "UI_Security_UpdateSuccessful_Text", "Update successful");

            // The inner div is added through base.Controls because Controls below is redirected to
            // it. Adding it through this.Controls would add it to itself.
            m_contents = new HtmlGenericControl("div");
            m_contents.ID = "container";
            base.Controls.Add(m_contents);
        }

        /// <summary>
        /// Every child added by callers or subclasses lands in the inner container div.
        /// </summary>
        public override System.Web.UI.ControlCollection Controls
        {
            get
            {
                return m_contents.Controls;
            }
        }

 protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Nothing is emitted for a hidden control or when the licence check fails.
            if (this.Visible && IsLicenced())
            {
                EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");
                EmitJavascriptFrom("jquery-ui-min.js", "Talbenor.Web.UI.Script.jquery.jquery-ui-min.js");
                EmitJavascriptFrom("json2Mini.js", "Talbenor.Web.UI.Script.json2.json2Mini.js");

                // Debug mode emits each library script separately plus ControlScriptCollection.
                // Otherwise only the minimised bundle and NonDebugScriptCollection are emitted, so
                // a script a subclass adds only to ControlScriptCollection is not emitted then.
                if(HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("talbenorOpenLayers", "Talbenor.Web.UI.Script.openlayers.OpenLayers.debug.js");
                    EmitJavascriptFrom("AjaxLoading.js", "Talbenor.Web.UI.Controls.Resources.AjaxLoading.js");
                    EmitJavascriptFrom("UserMessage.js", "Talbenor.Web.UI.Controls.Resources.UserMessage.js");
                    EmitJavascriptFrom("ModalDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.ModalDialog.js");
                    EmitJavascriptFrom("ConfirmDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.ConfirmDialog.js");
                    EmitJavascriptFrom("ErrorDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.ErrorDialog.js");
                    EmitJavascriptFrom("SecurityControlBase.js", "Talbenor.Web.UI.Controls.Security.Resources.SecurityControlBase.js");

                    foreach (var script in ControlScriptCollection)
                    {
                        EmitJavascriptFrom(script.Key, script.Value);
                    }
                }
                else
                {
                    EmitJavascriptFrom("talbenorOpenLayers", "Talbenor.Web.UI.Script.openlayers.OpenLayers.js");
                    EmitJavascriptFrom("TalbenorMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.TalbenorMini.js");
                    foreach (var script in NonDebugScriptCollection)
                    {
                        EmitJavascriptFrom(script.Key, script.Value);
                    }
                }

                // The constructor call is wrapped in a script element with CDATA markers. If
                // GetJSObject returns null, the block contains no code.
                string jsObject =
    string.Format("<script type=\"text/javascript\">\r\n//<![CDATA[\r\n {0} \r\n//]]\r\n</script>", GetJSObject());
                // When RenderJavascript returns false, the block is registered once per ID under
                // the ControlBase type. A second control with the same ID on the page therefore
                // gets no block of its own.
                if (!RenderJavascript(ID, jsObject))
                {
                    if (!Page.ClientScript.IsClientScriptBlockRegistered(typeof(ControlBase), ID))
                        Page.ClientScript.RegisterClientScriptBlock(typeof(ControlBase), ID, jsObject);
                }
            }
        }

        public override bool IsLicenced()
        {
            // Delegates to the base licence check with a fixed feature string and version.
            return base.IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

        public void AddControlWithContainer(Control formControl, Label labelControl)
        { 
            // A null container ID and a null target mean the row div gets no ID and goes into this
            // control's inner div.
            AddControlWithContainer(formControl,  labelControl, null, null);
        }

        public void AddControlWithContainer(Control formControl, Label labelControl, string containerID, Control controlToAddTo)
        {
            HtmlGenericControl container = new HtmlGenericControl("div"){ ID = containerID};
            container.Attributes.Add("class", "adminFormField");

            // The label goes before the form control. Its AssociatedControlID is then overwritten
            // with the form control's ID, whatever the caller set.
            if (labelControl != null)
            {
                container.Controls.Add(labelControl);
            }
            container.Controls.Add(formControl);

            if (labelControl != null)
            {
                labelControl.AssociatedControlID = formControl.ID;
            }

            // With no target given, the row is added through the redirected Controls, so it lands
            // in the inner div.
            if (controlToAddTo == null)
            {
                Controls.Add(container);
            }
            else
            {
                controlToAddTo.Controls.Add(container);
            }
        }

        public HtmlGenericControl AddFloatControls(Control floatLeft,
            Control floatRight)
        {
            return AddFloatControls(floatLeft, floatRight, this.Controls);
        }

        /// <summary>
        /// Builds an adminFormField adminFloat row holding whichever of the left and right controls
        /// are non-null, followed by an adminClear div. It adds the row to parentContainer and
        /// returns it so callers can add more.
        /// </summary>
        public HtmlGenericControl AddFloatControls(Control floatLeft, Control floatRight, ControlCollection parentContainer)
        {
            HtmlGenericControl container = new HtmlGenericControl("div");
            container.Attributes.Add("class", "adminFormField adminFloat");

            if (floatLeft != null)
            {
                container.Controls.Add(floatLeft);
            }
            if (floatRight != null)
            {
                container.Controls.Add(floatRight);
            }
            HtmlGenericControl clear = new HtmlGenericControl("div");
            clear.Attributes.Add("class", "adminClear");
            container.Controls.Add(clear);
            parentContainer.Add(container);
            return container;
        }

        public void AddSubmitButton(Control button)
        {
            AddSubmitButton(null, button);
        }
        public void AddSubmitButton(Control leftButton, Control rightButton)
        {
            AddSubmitButton(leftButton, rightButton, Controls);
        }
        /// <summary>
        /// Both buttons go into the right-hand container in left-then-right order, and the empty
        /// left container fills the left float slot. With one button, AddSubmitButton(button)
        /// places it on the right.
        /// </summary>
        public void AddSubmitButton(Control leftButton, Control rightButton, ControlCollection parentContainer)
        {
            HtmlGenericControl leftContainer = new HtmlGenericControl("div");
            leftContainer.Attributes.Add("class", "adminFormLeftContainer");
            HtmlGenericControl rightContainer = new HtmlGenericControl("div");
            rightContainer.Attributes.Add("class", "adminFormRightContainer");
            if (leftButton != null)
            {
                rightContainer.Controls.Add(leftButton);
            }
            if (rightButton != null)
            {
                rightContainer.Controls.Add(rightButton);
            }

            AddFloatControls(leftContainer, rightContainer, parentContainer);
        }

        /// <summary>
        /// Used as the constructor name in GetJSObject; it is null unless a subclass sets it.
        /// </summary>
        public string ControlClass
        {
            get
            {
                return m_controlClass;
            }
            set
            {
                m_controlClass = value;
            }
        }
    }
}
