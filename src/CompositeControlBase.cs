using System;
using System.Linq;
using Talbenor.Web.UI.OpenLayers;
using System.Text.RegularExpressions;
using System.ComponentModel;
using Talbenor.Web.UI.Common.Util;

namespace Talbenor.Web.UI
{
    /// <summary>
    /// Base class for controls with multiple sub-controls (e.g. composite controls)
    /// </summary>
    [ToolboxItem(false)]
	public class CompositeControlBase : ControlBase
	{
        private string m_noItemsFoundText;
        private string m_errorText;
        private string m_connectorClass;
        private string m_callbackPrefix;
        /// <summary>
        /// Any of these characters would break a single- or double-quoted JavaScript string
        /// literal, so ReplaceInvalidJavascriptChars turns each into an underscore.
        /// </summary>
        private char[] m_invalidinjavascriptChars = new char[] { '\r', '\n', '\'', '"', '\\' };

		protected CompositeControlBase()
		{
		}
        /// <summary>
        /// Get a string to prefix control ids with.  This string is not
        /// guaranteed to be the id of any of the contained controls.
        /// </summary>
        /// <returns></returns>
		protected string GetControlPrefix()
		{
			// Returns the full ClientID, so prefixes stay unique when the control sits inside
			// naming containers.
			return ClientID;
		}

        /// <summary>
        /// Determine whether the given string is a URL.
        /// This is a naive approach and should be replaced with something
        /// more sophisticated.
        /// </summary>
        /// <param name="inputUrl">The test URL</param>
        /// <returns>True if the supplied string is a URL</returns>
        protected bool IsUrl(string inputUrl)
        {
            // Only http and https schemes match, and the whole string must be one URL because of
            // the ^ and $ anchors. The [...] class contains the range "+-=", which also admits
            // every character between '+' and '='.
            string pattern = @"^(((https?):((//)|(\\\\))+[\w\d:#@%/;$()~_?\+-=\\\.&]*))$";

            Match match = Regex.Match(inputUrl, pattern);

            return match.Success;
        }

        /// <summary>
        /// Text to show in the node in the catalogue if there are
        /// no responses from the service.
        /// </summary> 
        public string NoItemsFoundText
        {
            get { return m_noItemsFoundText; }
            set { m_noItemsFoundText = value; }
        }

        /// <summary>
        /// Text to show in the node in the catalogue if an error
        /// takes place when contacting the service.
        /// </summary> 
         public string ErrorText
        {
            get { return m_errorText; }
            set { m_errorText = value; }
        }

        /// <summary>
        /// Convert the given URL to a HTML hyperlink
        /// </summary>
        /// <param name="inputString">The input URL</param>
        /// <returns>String URL as HTML</returns>
        protected string ConvertToLink(string inputString)
        {
            string updatedString = Uri.EscapeUriString(inputString);

            if (IsUrl(updatedString))
            {
                return (string.Format("<a href=\"{0}\" target=\"_blank\">Click Here</a>", updatedString));
            }
            else
            {
                // When the input is not a URL, the original unescaped string is returned rather
                // than the escaped one.
                return inputString;
            }
        }

        /// <summary>
        /// Convert the given URL to a HTML hyperlink
        /// </summary>
        /// <param name="inputUrl">The input URL</param>
        /// <param name="inputText">The text of the link</param>
        /// <returns>String URL as HTML</returns>
        protected string ConvertToLink(string inputUrl, string inputText)
        {
            string updatedString = Uri.EscapeUriString(inputUrl);

            if (IsUrl(updatedString))
            {
                return (string.Format("<a href=\"{0}\" target=\"_blank\">{1}</a>", updatedString, inputText));
            }
            else
            {
                // When the URL is not a URL, only the link text is returned and the URL is
                // dropped.
                return inputText;
            }
        }

        protected string ReplaceInvalidJavascriptChars(string testString)
        {
            // The IndexOfAny pre-check means strings that need no change are returned without
            // allocating. A null testString throws here.
            if (testString.IndexOfAny(m_invalidinjavascriptChars) >= 0)
            {
                for (int charIndex = 0; charIndex < m_invalidinjavascriptChars.Length; charIndex++)
                {
                    testString = testString.Replace(m_invalidinjavascriptChars[charIndex], '_');
                }
            }

            return testString;
        }

        public string ConnectorClass
        {
            get
            {
                return m_connectorClass;
            }
            set
            {
                m_connectorClass = value;
            }
        }

        /// <summary>
        /// Creates the type named by ConnectorClass through its public parameterless constructor.
        /// ConnectorClass must be an assembly-qualified name unless the type lives in this assembly
        /// or mscorlib, because Type.GetType only searches those otherwise.
        /// </summary>
        protected object GetConnector()
        {
            // This fails before the lookup, because Type.GetType(null) would throw a less
            // descriptive error.
            if (string.IsNullOrEmpty(m_connectorClass)) throw new ArgumentException("Type is null or empty", "Type");

            Type type = Type.GetType(m_connectorClass);

            if (type == null) throw new Exception(string.Format("Unknown type {0}. Please make sure you have specified the full class name/assembly name and included the relevant assembly in the bin folder.", m_connectorClass));

            var contructorInfo = type.GetConstructor(Type.EmptyTypes);
            if (contructorInfo == null) throw new Exception(string.Format("Class {0} has no zero-argument constructor", m_connectorClass));

            var connector = contructorInfo.Invoke(null);
            if (connector == null) throw new Exception(string.Format("Unable to create type {0}", m_connectorClass));

            return connector;
        }

        /// <summary>
        /// Helper method to render an error message to the user when
        /// something goes wrong.  
        /// </summary>
        /// <param name="message">The message to be shown</param>
        /// <param name="writer">The rendering buffer to write to</param>
        protected void RenderMessage(string message, System.Web.UI.HtmlTextWriter writer)
        {
            // The wrapper div is disposed after rendering, and it takes the Label with it as its
            // only child.
            using (var errorDiv = new System.Web.UI.HtmlControls.HtmlGenericControl("div"))
            {
                errorDiv.Attributes.Add("class", "errorcontainer");

                System.Web.UI.WebControls.Label msg = new System.Web.UI.WebControls.Label
                {
                    CssClass = "errortext",
                    Text = message
                };

                errorDiv.Controls.Add(msg);

                errorDiv.RenderControl(writer);
            }
        }

        public string CallbackPrefix
        {
            get
            {
                return m_callbackPrefix;
            }
            set
            {
                m_callbackPrefix = value;
            }
        }
	}
}
