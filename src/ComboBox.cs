/*
 * Server control that renders an ExtJS-based combo box. ListItem children from markup and the
 * property settings are collected on the server, then written at render time as a div plus an
 * inline script that builds the client Talbenor.UI.ComboBox and fills it. Pre-render registers the
 * scripts the client object needs after the base class's core scripts, and emits the ComboBoxStyle
 * constants once per request. Nothing is registered or rendered unless the control is visible and
 * IsLicenced returns true. AjaxComboBox reuses GetLoadingJson.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.ComponentModel;
using System.Web;
using System.Resources;

namespace Talbenor.Web.UI
{
    /// <summary>
    /// Component One inputcombobox alternative
    /// minimal feature set, assorted changes just for this.
    /// </summary>
    [ToolboxData("<{0}:ComboBox runat=server></{0}:ComboBox>")]
    [PersistChildren(false)]
    [ParseChildren(ChildrenAsProperties=false)]
	public class ComboBox : ControlBase
	{
        // initial value on client
        private string m_initialText;
        /// <summary>
        /// The loading fields stay null until set, and the property getters supply the defaults, so
        /// setting one back to null restores its default.
        /// </summary>
        private string m_loadingImage;
        private string m_loadingText;
        private string m_loadingPanelCssClass;
        private int? m_loadingImageWidth;
        private int? m_loadingImageHeight;
        private string m_rowSelectedCallback;
        private string m_errorText;
        private bool m_disabled;
        private ComboBoxStyle m_dropDownStyle;
        /// <summary>
        /// Holds both the ListItems parsed from markup and any added through Items; it is written
        /// to the client only in Render.
        /// </summary>
        private ListItemCollection m_items;

        /// <summary>
        /// A new combo is enabled and uses the DropDownList style unless markup or code sets
        /// otherwise.
        /// </summary>
        public ComboBox()
        {
            m_items = new ListItemCollection();
            m_disabled = false;
            m_dropDownStyle = ComboBoxStyle.DropDownList;
        }

        public string InitialText
        {
            get
            {
                return m_initialText;
            }
            set
            {
                m_initialText = value;
            }
        }

        public string LoadingImage
        {
            get
            {
                return m_loadingImage ?? "";
            }
            set
            {
                m_loadingImage = value;
            }
        }

        public string LoadingText
        {
            get
            {
                return m_loadingText ?? "Loading....";
            }
            set
            {
                m_loadingText = value;
            }
        }

        public string LoadingPanelCssClass
        {
            get
            {
                return m_loadingPanelCssClass ?? "";
            }
            set
            {
                m_loadingPanelCssClass = value;
            }
        }

        /// <summary>
        /// The nullable type only lets the setter clear the value; the getter falls back to 16, so
        /// it never returns null.
        /// </summary>
        public int? LoadingImageWidth
        {
            get
            {
                return m_loadingImageWidth ?? 16;
            }
            set
            {
                m_loadingImageWidth = value;
            }
        }

        public int? LoadingImageHeight
        {
            get
            {
                return m_loadingImageHeight ?? 16;
            }
            set
            {
                m_loadingImageHeight = value;
            }
        }

        /// <summary>
        /// Name of Javascript function to call if one of the 
        /// nodes is selected.
        /// </summary>
        public string ClientSideRowSelected
        {
            get
            {
                return m_rowSelectedCallback;
            }
            set
            {
                m_rowSelectedCallback = value;
            }
        }

        public string ErrorText
        {
            get
            {
                return m_errorText;
            }
            set
            {
                m_errorText = value;
            }
        }

        /// <summary>
        /// Set to true if the control should be disabled at
        /// startup.
        /// </summary>
        public bool Disabled
        {
            get
            {
                return m_disabled;
            }
            set
            {
                m_disabled = value;
            }
        }

        public ComboBoxStyle DropDownStyle
        {
            get
            {
                return m_dropDownStyle;
            }
            set
            {
                m_dropDownStyle = value;
            }
        }

        /// <summary>
        /// Read-only, so the collection filled by AddParsedSubObject is the same one that code adds
        /// to.
        /// </summary>
        public ListItemCollection Items
        {
            get
            { 
                return m_items;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // gneral non-GIS extjs control
            if (Visible && IsLicenced())
            {
                // ext-base is the ExtJS adapter and is registered before ext-all, which relies on
                // it. EmitJavascriptFrom skips a block name that is already registered, so several
                // combo boxes on one page include each file once.
                EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");
                EmitJavascriptFrom("ext-base.js", "Talbenor.Web.UI.Script.ExtJS.adapter.ext.ext-base.js");
                EmitJavascriptFrom("ext-all.js", "Talbenor.Web.UI.Script.ExtJS.ext-all.js");
                // Debug builds load the readable ComboBox.js; otherwise the minified bundle is
                // emitted instead.
                if (HttpContext.Current.IsDebuggingEnabled)
                    EmitJavascriptFrom("ComboBox", "Talbenor.Web.UI.Controls.Resources.ComboBox.js");
                else
                {
                    EmitJavascriptFrom("ExtJsMini.js", "Talbenor.Web.UI.Script.MinifiedScripts.Talbenor.ExtJsMini.js");
                }
                // The enum constants are rendered once per request under the block name
                // "comboconstant". That lets the client compare comboStyle against
                // TalbenorEnums.ComboBoxStyle.
                RenderJavascript("comboconstant", GetEnumJavascript(typeof(ComboBoxStyle)));
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (Visible && IsLicenced())
            {

                writer.Write("<div id=\"{0}\" class=\"{1}\"></div>\r\n", ID, CssClass);

                // Placeholder {3}, the item script, follows the constructor statement, so the
                // client variable exists before replaceData and selectItem run. Disabled becomes
                // the literal true or false, and the style is written as its enum number to match
                // the TalbenorEnums constants.
                writer.Write("<script type=\"text/javascript\" >\r\n"
                    + "//<![CDATA[\r\n"
                    + "var {0} = new Talbenor.UI.ComboBox(" +
                    "{{id:'{0}',applyTo:'{0}',initialText:{1}, rowSelectedCallback:{2}, loading:{4}, errorText:{5}, disabled:{6}, comboStyle:{7}}});\r\n{3}\r\n"
                    + "//]]\r\n"
                    + "</script>",
                    ID,
                    GetJsonString(m_initialText),
                    GetJsonString(m_rowSelectedCallback),
                    GetItemPopulationJson(),
                    GetLoadingJson(),
                    GetJsonString(m_errorText),
                    m_disabled.ToString().ToLower(),
                    (int)m_dropDownStyle);
                    
            }
        }

        protected override void AddParsedSubObject(object obj)
        {
            // Only ListItem children from markup are kept; any other parsed object, including
            // literal text, is dropped.
            ListItem listItem = obj as ListItem;
            if (listItem != null)
                m_items.Add(listItem);
        }

        protected string GetItemPopulationJson()
        {
            StringBuilder text = new StringBuilder();
            // With no items the result is an empty string, so Render writes no population script.
            if (m_items.Count > 0)
            {
                // The array variable is named after the control ID, so for ID cb it is cbdata, a
                // page-level variable.
                text.AppendFormat("var {0}data = [", ID); //data to repopulate ajaxcombo
                int selectedIndex = -1;
                for (int i = 0; i < m_items.Count; i++)
                {
                    ListItem li = m_items[i];
                    // Text and value are JavaScript-string-encoded so quotes and line breaks
                    // cannot end the single-quoted literals.
                    text.AppendFormat("{{ text:'{0}', value:'{1}' }},",
                        HttpUtility.JavaScriptStringEncode(li.Text),
                        HttpUtility.JavaScriptStringEncode(li.Value));
                    // If several items are selected, the index of the last one wins.
                    if (li.Selected)
                        selectedIndex = i;
                }
                // Each entry ends with a comma, so the final one is removed. For items A
                // (selected) and B on control cb this gives var cbdata = [{ text:'A', value:'a'
                // },{ text:'B', value:'b' }]; followed by cb.replaceData(cbdata); and
                // cb.selectItem(0);.
                if (text[text.Length - 1] == ',')
                    text.Remove(text.Length - 1, 1);
                text.Append("];\r\n");

                // probably safest to always fill with items, may want to consider changing this though if we have only stressed the combobox with blank lists at startup
                text.AppendFormat("{0}.replaceData({0}data);\r\n", ID);

                if (selectedIndex != -1)
                    text.AppendFormat("{0}.selectItem({1});\r\n", ID, selectedIndex);
            }
            return (text.ToString());
        }

        protected string GetLoadingJson()
        {
            // Only the text is escaped for its single quotes. Every value comes from its getter,
            // with its default.
            return string.Format("{{ image:'{0}',imageHeight:{1},imageWidth:{2}, cssClass:'{3}', text:'{4}'}}",
                LoadingImage, LoadingImageHeight, LoadingImageWidth, LoadingPanelCssClass, HttpUtility.JavaScriptStringEncode(LoadingText));
        }
	}
}
