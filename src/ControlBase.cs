using System;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web;
using System.ComponentModel;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Web.UI.Controls;
using Talbenor.Util;
using System.Diagnostics;

namespace Talbenor.Web.UI
{
    /// <summary>
    /// Base class for all 'objects' exposed by the TalbenorWebUI.dll.
    /// properties and methods that are intended to be available to
    /// all web UI objects should be exposed here. 
    /// </summary>
    [ToolboxItem(false)]
	public class ControlBase : WebControl
	{
        private const string RESOURCE_BASE = "Talbenor.Web.Resources";
        private string m_scriptContentPlaceHolder;

        /// <summary>
        /// Any exception from the licence check is logged and treated as unlicensed, so a failure
        /// hides the control instead of breaking the page.
        /// </summary>
        protected bool IsLicenced(string feature, string version)
        {
            bool lic = false;

            try
            {
                Stopwatch stopWatch = null;
                // Stopwatch creation and use are both guarded by the same trace flag, which is
                // checked twice.
                if (Context.Trace.IsEnabled)
                    stopWatch = Stopwatch.StartNew();

                lic = Common.Util.Licence.IsLicenced(feature, version);

                if (Context.Trace.IsEnabled)
                {
                    stopWatch.Stop();
                    System.Web.HttpContext.Current.Trace.Write(ID, string.Format("Is Licenced for feature {0} version {1} for {2} took {3} ms", feature, version, ID, stopWatch.ElapsedMilliseconds));
                }
            }
            catch(Exception exp)
            {
                ErrorReporter.WriteError(string.Format("{0} in control base IsLicenced" , ID), exp, Utilities.GetErrorLogFolder());
            }

            return lic;
        }

        public virtual bool IsLicenced()
        {
            // Every control that does not override this checks the same feature and version.
            return IsLicenced("GeognoSIS|Webmap", "9.0");
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Stopwatch stopWatch = null;
            if (Context.Trace.IsEnabled)
                stopWatch = Stopwatch.StartNew();

            // Child controls are created in OnLoad so that postback state and events reach them
            // before PreRender.
            EnsureChildControls();

            if (Context.Trace.IsEnabled)
            {
                stopWatch.Stop();
                Context.Trace.Write(ID, string.Format("ensure child controls took {0} ms", stopWatch.ElapsedMilliseconds));
            }
        }

        /// <summary>
        /// Emit Javascript for the specific enum type provided in a TalbenorEnums object. TalbenorEnums object will
        /// be created if it does not exist already. Enums are always declared in ALLCAPS. The returned text
        /// is wrapped in its own script tags. Example of use:
        /// 
        /// <%=GetEnumJavascript(typeof(BasePositions)) %>
        /// 
        /// This will translate an enum in the form:
        /// 
        /// public enum Something { Value1, Value2 } 
        /// 
        /// into:
        /// 
        /// var TalbenorEnums = TalbenorEnums || {};
        /// TalbenorEnums.Something={};TalbenorEnums.Something.VALUE1=0;TalbenorEnums.Something.VALUE2=1;
        /// </summary>
        /// <param name="enumType">Name of enum type to render</param>
        protected string GetEnumJavascript(Type enumType)
        {
            StringBuilder builder = new StringBuilder();

            string typename = enumType.UnderlyingSystemType.Name;

            builder.AppendFormat("<script type=\"text/javascript\">"
                + "//<![CDATA[\r\n"
                + "var TalbenorEnums = TalbenorEnums || {{}};\r\n"
                + "TalbenorEnums.{0}={{}};", typename);

            // Each enum value is unboxed to int, so enums with a different underlying type (long,
            // byte) would throw here.
            foreach (int enumVal in Enum.GetValues(enumType))
            {
                string fieldName = Enum.GetName(enumType, enumVal);
                builder.AppendFormat("TalbenorEnums.{0}.{1}={2};", typename, fieldName.ToUpper(), enumVal);
            }

            builder.Append("\r\n"
                + "//]]\r\n"
                + "</script>");

            return (builder.ToString());
        }

        /// <summary>
        /// Method to include client script from an embedded web resource.
        /// </summary>
        /// <param name="blockName">Name of script block</param>
        /// <param name="location">Location of script</param>
        protected virtual void EmitJavascriptFrom(string blockName, string location)
        {
            EmitJavascriptFrom(blockName, location, typeof(ControlBase));
        }

        /// <summary>
        /// Method to include client script from an embedded web resource.
        /// </summary>
        /// <param name="blockName">Name of script block</param>
        /// <param name="location">Location of script</param>
        /// <param name="type">Type to use in generating URL to script file</param>
        protected virtual void EmitJavascriptFrom(string blockName, string location, Type type)
        {
            // With no placeholder configured, standard ClientScript includes are used, and those
            // are deduplicated per type and block name.
            if (string.IsNullOrEmpty(m_scriptContentPlaceHolder))
            {
                if (!Page.ClientScript.IsClientScriptIncludeRegistered(type, blockName))
                    Page.ClientScript.RegisterClientScriptInclude(type, blockName, 
                        Page.Server.HtmlEncode(Page.ClientScript.GetWebResourceUrl(type, location)));
            }
            else
            {
                // HttpContext.Items is shared by all controls in the request, so a block name is
                // emitted once per request even across different types. It is also shared with
                // RenderJavascript keys, so names must not collide between includes and inline
                // scripts.
                bool rendered = HttpContext.Current.Items.Contains(blockName);
                Control contentPlaceHolder = null;
                if (Page.Master != null)
                    contentPlaceHolder = Page.Master.FindControl(m_scriptContentPlaceHolder);
                else
                    contentPlaceHolder = Page.FindControl(m_scriptContentPlaceHolder);

                // Find a common location for all scripts to be rendered at
                WebMapLayersPage layersPage = Page as WebMapLayersPage;

                if (contentPlaceHolder != null)
                {
                    Control container = null;
                    if (layersPage != null)
                        container = layersPage.ScriptTagContainer;
                    if (container == null)
                        container = ReallyFindControl(contentPlaceHolder.Controls, "scriptTagContainer");

                    if (container == null)
                    {
                        container = new HtmlGenericControl("div") { ID = "scriptTagContainer" };
                        contentPlaceHolder.Controls.Add(container);
                        if (layersPage != null)
                            layersPage.ScriptTagContainer = container;
                    }

                    if (!rendered)
                    {
                        // The key is recorded before the script is added, so even an exception in
                        // URL generation means later calls skip this block.
                        HttpContext.Current.Items.Add(blockName, true);
                        container.Controls.Add(new LiteralControl
                        {
                            Text = string.Format("<script src=\"{0}\" type=\"text/javascript\"></script>\r\n",
                                Page.Server.HtmlEncode(Page.ClientScript.GetWebResourceUrl(type, location)))
                        });
                    }
                }
                else
                {
                    // Fallback to registering script as a startup script if we can't locate the ContentPlaceHolder for script declarations.
                    if (!Page.ClientScript.IsClientScriptIncludeRegistered(type, blockName))
                        Page.ClientScript.RegisterClientScriptInclude(type, blockName, Page.Server.HtmlEncode(Page.ClientScript.GetWebResourceUrl(type, location)));
                }
            }
        }

        /// <summary>
        /// Method to include inline javascript as a startup script, so that it is rendered
        /// out when the page is rendered.
        /// </summary>
        /// <param name="blockName">Name of script block</param>
        /// <param name="script">Script to render</param>
        protected virtual bool RenderJavascript(string blockName, string script)
        {
            // Returns true when the script was added in this call or an earlier one. When the
            // block is new and a placeholder was found, it also returns true.
            Control contentPlaceHolder = null;
            bool rendered = HttpContext.Current.Items.Contains(blockName);
            if (!string.IsNullOrEmpty(m_scriptContentPlaceHolder))
            {
                if (!rendered)
                {
                    if (Page.Master != null)
                        contentPlaceHolder = Page.Master.FindControl(m_scriptContentPlaceHolder);
                    else
                        contentPlaceHolder = Page.FindControl(m_scriptContentPlaceHolder);

                    WebMapLayersPage layersPage = Page as WebMapLayersPage;
                    if (contentPlaceHolder != null)
                    {
                        Control container = null;
                        if (layersPage != null)
                            container = layersPage.ScriptInLineContainer;

                        if (container == null)
                            container = ReallyFindControl(contentPlaceHolder.Controls, "scriptinlineContainer");

                        if (container == null)
                        {
                            container = new HtmlGenericControl("div") { ID = "scriptinlineContainer" };
                            contentPlaceHolder.Controls.Add(container);
                            if (layersPage != null)
                                layersPage.ScriptInLineContainer = container;
                        }

                        // This is reached only when the key is absent, so Items.Add cannot throw
                        // on a duplicate here.
                        HttpContext.Current.Items.Add(blockName, true);

                        container.Controls.Add(new LiteralControl { Text = script });
                    }    
                }
            }
            else
            {
                // Startup scripts are deduplicated by ClientScript. Items is also marked, but
                // Items.Add would throw if the key already came from another path.
                if (!Page.ClientScript.IsStartupScriptRegistered(typeof(ControlBase), blockName))
                {
                    Page.ClientScript.RegisterStartupScript(typeof(ControlBase), blockName, script , false);
                    HttpContext.Current.Items.Add(blockName, true);
                    rendered = true;
                }
            }

            // When no placeholder is configured this method does nothing and returns whether the
            // block name was already recorded.
            return (rendered ? rendered : contentPlaceHolder != null);
        }

        /// <summary>
        /// Method to include a javascript file in the script content placeholder, so that it is rendered
        /// out when the page is rendered.
        /// </summary>
        /// <param name="blockName">Name of script block</param>
        /// <param name="url">url of the javascript file</param>
        protected virtual bool RenderJavascriptInclude(string blockName, string url)
        {
            Control contentPlaceHolder = null;
            bool rendered = HttpContext.Current.Items.Contains(blockName);
            if (!string.IsNullOrEmpty(m_scriptContentPlaceHolder))
            {
                if (!rendered)
                {
                    if (Page.Master != null)
                        contentPlaceHolder = Page.Master.FindControl(m_scriptContentPlaceHolder);
                    else
                        contentPlaceHolder = Page.FindControl(m_scriptContentPlaceHolder);

                    WebMapLayersPage layersPage = Page as WebMapLayersPage;
                    if (contentPlaceHolder != null)
                    {
                        Control container = null;
                        if (layersPage != null)
                            container = layersPage.ScriptInLineContainer;

                        // The key is recorded only after the placeholder is found, so a missing
                        // placeholder leaves the include unrecorded. A later call will then try
                        // again.
                        HttpContext.Current.Items.Add(blockName, true);
                        if (container == null)
                            container = ReallyFindControl(contentPlaceHolder.Controls, "scriptinlineContainer");
                        if (container != null)
                        {
                            // The include is inserted before the inline container, so script files
                            // load ahead of the inline code that uses them.
                            int index = contentPlaceHolder.Controls.IndexOf(container);
                            contentPlaceHolder.Controls.AddAt(index, new LiteralControl { Text = string.Format("<script src=\"{0}\" type=\"text/javascript\"></script>", url) });
                            if (layersPage != null)
                                layersPage.ScriptInLineContainer = container;
                        }
                        else
                            contentPlaceHolder.Controls.Add(new LiteralControl { Text = string.Format("<script src=\"{0}\" type=\"text/javascript\"></script>", url) });
                    }
                }
            }
            
            return (rendered ? rendered : contentPlaceHolder != null);
        }

        /// <summary>
        /// A variant of FindControl that will search through child containers recursively.
        /// </summary>
        /// <param name="cntrlCol"></param>
        /// <param name="cntrlToFind"></param>
        /// <returns></returns>
        protected Control ReallyFindControl(ControlCollection cntrlCol, string cntrlToFind)
        {
            Stopwatch stopWatch = null;
            if (Context.Trace.IsEnabled)
                stopWatch = Stopwatch.StartNew();

            Control toReturn = Utilities.ReallyFindControl(cntrlCol, cntrlToFind);
            if (Context.Trace.IsEnabled)
            {
                stopWatch.Stop();
                Context.Trace.Write(ID, string.Format("ReallyFindControl found {0} in {1} ms", cntrlToFind, stopWatch.ElapsedMilliseconds));
            }
            return toReturn;
        }

        /// <summary>
        /// The check runs once, because the recursive call either returns a control or recurses
        /// further. Reaching the root with no match returns null.
        /// </summary>
        protected Control ReallyFindControlInParents(Control control, string cntrlToFind)
        {
            if (control == null)
                return null;

            Control returnControl = null;

            if (returnControl == null)
            {
                if (control.FindControl(cntrlToFind) != null)
                {
                    returnControl = control.FindControl(cntrlToFind);
                }
                else
                {
                    returnControl = ReallyFindControlInParents(control.Parent, cntrlToFind);
                }
            }

            return returnControl;
        }

        /// <summary>
        /// attempt to find a string resource in the base controlbase resource
        /// (currently controlbase is used for common things like required/ required text in the combobox)
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        protected virtual string GetValue(string key)
        {
            return Utilities.GetResourceString(RESOURCE_BASE, key);
        }

        protected virtual string GetValue(string classKey, string key)
        {
            return Utilities.GetResourceString(classKey, key);
        }

        protected string EscapeInvalidJavascriptChars(string testString)
        {
            return Utilities.EscapeInvalidJavascriptChars(testString);
        }
        
        /// <summary>
        /// String containing the name of the contentplaceholder on the master pages that will be used
        /// to render script out rather than using registerstartupscript. This is less buggy with updatepanels. If this value is not set, then the
        /// default behaviour is to use registerstartupscript to render the script and hope that it
        /// is in an updatepanel. If you have issues like client controls not re-rendered with the controls themselves
        /// then you will probably have to set this value to the name of the contentplaceholder.
        /// </summary>
        public string ScriptContentPlaceHolder
        {
            get
            {
                return m_scriptContentPlaceHolder;
            }
            set
            {
                m_scriptContentPlaceHolder = value;
            }
        }
        #region JSON RELATED METHODS

        protected string GetJsonArray(string val)
        {
            return Utilities.GetJsonArray(val);
        }

        protected string GetJsonString(string val)
        {
            return Utilities.GetJsonString(val);
        }

        protected string GetJsonFunction(string value)
        {
            return Utilities.GetJsonFunction(value);
        }

        protected string GetJsonInt(string value)
        {
            return Utilities.GetJsonInt(value);
        }

        protected string GetJsonRegEx(string value)
        {
            return Utilities.GetJsonRegEx(value);
        }

        protected string GetJsonObject(string value)
        {
            return Utilities.GetJsonObject(value);
        }

        #endregion

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Visible && IsLicenced())
            {
                if (HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("Talbenor.Polyfills.Array.indexOf.js", "Talbenor.Web.UI.Script.polyfills.Array.indexOf.js");
                    EmitJavascriptFrom("Talbenor.js", "Talbenor.Web.UI.Script.Talbenor.js");
                    EmitJavascriptFrom("Talbenor.Util.jQuery.js", "Talbenor.Web.UI.Script.Talbenor.Util.jQuery.js");
                }
                else
                {
                    EmitJavascriptFrom("Talbenor.Polyfill.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.Polyfill.js");
                    EmitJavascriptFrom("Talbenor.js", "Talbenor.Web.UI.Script.MinimisedScripts.TalbenorMini.js");
                }
            }
        }

        /// <summary>
        /// These are the characters replaced with '_' to make identifier-like strings. A null
        /// string throws.
        /// </summary>
        private char[] m_invalidChars = new char[] { ' ', '/', '.', ',', '\\', ';', ':', '@', '\'', '#', '"', '!', '£', '$', '%', '^', '&', '*', '(', ')', '-', '=', '+' };
        protected string ReplaceInvalidChars(string testString)
        {
            if (testString.IndexOfAny(m_invalidChars) >= 0)
            {
                for (int charIndex = 0; charIndex < m_invalidChars.Length; charIndex++)
                {
                    testString = testString.Replace(m_invalidChars[charIndex], '_');
                }
            }

            return testString;
        }
        /// <summary>
        /// The precedence is: an explicit value, then the resource, then the default. Empty counts
        /// as missing at each step.
        /// </summary>
        public string GetTextFromResources(string originalValue, string resourceId, string defaultValue)
        {
            string returnValue = defaultValue;

            if (!string.IsNullOrEmpty(originalValue))
            {
                returnValue = originalValue;
            }
            else
            {
                string resourceValue = GetValue(resourceId);
                if (!string.IsNullOrEmpty(resourceValue))
                {
                    returnValue = resourceValue;
                }
            }
            return returnValue;
        }


        public string GetTextFromResources(string originalValue, string resourceId, string defaultValue, string classKey)
        {
            string returnValue = defaultValue;

            if (!string.IsNullOrEmpty(originalValue))
            {
                returnValue = originalValue;
            }
            else
            {
                string resourceValue = GetValue(classKey, resourceId);
                if (!string.IsNullOrEmpty(resourceValue))
                {
                    returnValue = resourceValue;
                }
            }
            return returnValue;
        }
    }
}
