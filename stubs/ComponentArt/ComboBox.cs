// Stand-in for ComponentArt.Web.UI.ComboBox (outside code no registry serves). Own code written from this
// product's callers, with its own wire format: in CallBack running mode, a request whose form fields (or query
// string) carry Cart_<ClientID>_DataRequest is a data request to this combo box, with Cart_<ClientID>_Filter,
// Cart_<ClientID>_StartIndex and Cart_<ClientID>_NumItems. It raises DataRequested and is answered with the items
// the handler added, as JSON: {"itemCount":n,"items":[{"text":..,"value":..},..]}.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ComponentArt.Web.UI
{
    /// <summary>
    /// A type-ahead combo box whose items can be fetched page by page from the server as the user types.
    /// </summary>
    public class ComboBox : WebControl
    {
        /// <summary>
        /// Handles a data request of the combo box.
        /// </summary>
        public delegate void DataRequestedEventHandler(object sender, ComboBoxDataRequestedEventArgs e);

        private const string ClientScriptFormat =
            "window['{0}'] = {{ id: '{0}', url: '{1}', field: '{2}', settings: {3}, loadingPanel: '{4}', change: {5},\r\n" +
            "  requestData: function (filter, startIndex, numItems, done) {{\r\n" +
            "    var f = this.field, x = new XMLHttpRequest();\r\n" +
            "    x.open('POST', this.url, true);\r\n" +
            "    x.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded');\r\n" +
            "    x.onreadystatechange = function () {{ if (x.readyState == 4 && x.status == 200) done(JSON.parse(x.responseText)); }};\r\n" +
            "    x.send(encodeURIComponent(f + '_DataRequest') + '=1&' + encodeURIComponent(f + '_Filter') + '=' + encodeURIComponent(filter) +\r\n" +
            "      '&' + encodeURIComponent(f + '_StartIndex') + '=' + startIndex + '&' + encodeURIComponent(f + '_NumItems') + '=' + numItems);\r\n" +
            "  }}\r\n" +
            "}};\r\n";

        private readonly List<ComboBoxItem> m_items = new List<ComboBoxItem>();
        private readonly List<ClientTemplate> m_clientTemplates = new List<ClientTemplate>();
        private readonly ComboBoxClientEvents m_clientEvents = new ComboBoxClientEvents();

        /// <summary>
        /// Raised, in CallBack running mode, when the client asks for a page of items; the handler adds them to
        /// <see cref="Items"/> and sets <see cref="ItemCount"/>.
        /// </summary>
        public event DataRequestedEventHandler DataRequested;

        /// <summary>
        /// Creates a combo box that renders its items with the page.
        /// </summary>
        public ComboBox()
        {
            RunningMode = ComboBoxRunningMode.Client;
            DropDownPageSize = 10;
        }

        /// <summary>
        /// Where the combo box gets its items.
        /// </summary>
        public ComboBoxRunningMode RunningMode { get; set; }

        /// <summary>
        /// The items: those rendered with the page, or those added by a DataRequested handler.
        /// </summary>
        public List<ComboBoxItem> Items
        {
            get { return m_items; }
        }

        /// <summary>
        /// How many items there are in all, so the client knows whether it can scroll for more.
        /// </summary>
        public int ItemCount { get; set; }

        /// <summary>
        /// The client-side event handlers.
        /// </summary>
        public ComboBoxClientEvents ClientEvents
        {
            get { return m_clientEvents; }
        }

        /// <summary>
        /// The client templates the combo box can show, by ID.
        /// </summary>
        public List<ClientTemplate> ClientTemplates
        {
            get { return m_clientTemplates; }
        }

        /// <summary>
        /// The ID of the client template shown while a data request is under way.
        /// </summary>
        public string LoadingClientTemplateId { get; set; }

        /// <summary>
        /// The text in the text box.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// How many items the client asks for at a time.
        /// </summary>
        public int DropDownPageSize { get; set; }

        /// <summary>
        /// The height of the drop-down, in pixels.
        /// </summary>
        public int DropDownHeight { get; set; }

        /// <summary>
        /// Whether the client highlights the first matching item.
        /// </summary>
        public bool AutoHighlight { get; set; }

        /// <summary>
        /// Whether the client completes the text with the first matching item.
        /// </summary>
        public bool AutoComplete { get; set; }

        /// <summary>
        /// Whether the items are filtered by the typed text.
        /// </summary>
        public bool AutoFilter { get; set; }

        /// <summary>
        /// Whether the client reports its requests and errors.
        /// </summary>
        public bool Debug { get; set; }

        /// <summary>CSS class of the combo box under the pointer.</summary>
        public string HoverCssClass { get; set; }

        /// <summary>CSS class of the combo box with the focus.</summary>
        public string FocusedCssClass { get; set; }

        /// <summary>CSS class of the text box.</summary>
        public string TextBoxCssClass { get; set; }

        /// <summary>CSS class of the text box under the pointer.</summary>
        public string TextBoxHoverCssClass { get; set; }

        /// <summary>CSS class of the drop-down.</summary>
        public string DropDownCssClass { get; set; }

        /// <summary>CSS class of an item.</summary>
        public string ItemCssClass { get; set; }

        /// <summary>CSS class of an item under the pointer.</summary>
        public string ItemHoverCssClass { get; set; }

        /// <summary>CSS class of the selected item.</summary>
        public string SelectedItemCssClass { get; set; }

        /// <summary>Image of the drop button under the pointer.</summary>
        public string DropHoverImageUrl { get; set; }

        /// <summary>Image of the drop button.</summary>
        public string DropImageUrl { get; set; }

        /// <summary>
        /// Answers the request when it is a data request to this combo box in CallBack running mode. This runs at
        /// PreRender so that handlers attached while the page's child controls are created are in place.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            if (RunningMode != ComboBoxRunningMode.CallBack)
                return;

            NameValueCollection fields = CallbackRequest.Find(Context, CallbackRequest.FieldName(this, "DataRequest"));

            if (fields == null)
                return;

            string startIndex = fields[CallbackRequest.FieldName(this, "StartIndex")];
            string numItems = fields[CallbackRequest.FieldName(this, "NumItems")];

            ComboBoxDataRequestedEventArgs args = new ComboBoxDataRequestedEventArgs(
                fields[CallbackRequest.FieldName(this, "Filter")] ?? string.Empty,
                string.IsNullOrEmpty(startIndex) ? 0 : int.Parse(startIndex, CultureInfo.InvariantCulture),
                string.IsNullOrEmpty(numItems) ? DropDownPageSize : int.Parse(numItems, CultureInfo.InvariantCulture));

            m_items.Clear();
            ItemCount = 0;

            if (DataRequested != null)
                DataRequested(this, args);

            CallbackRequest.Answer(Page, 200, "application/json", ItemsJson());
        }

        /// <summary>
        /// Renders the text box and the drop-down with the items it has, and the client object (named by the
        /// client ID) holding the settings and <c>requestData(filter, startIndex, numItems, done)</c>.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            if (!string.IsNullOrEmpty(CssClass))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
            if (!Width.IsEmpty)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Width, Width.ToString(CultureInfo.InvariantCulture));
            writer.RenderBeginTag(HtmlTextWriterTag.Div);

            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_Input");
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.AutoComplete, "off");
            if (!string.IsNullOrEmpty(TextBoxCssClass))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, TextBoxCssClass);
            if (!string.IsNullOrEmpty(Text))
                writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();

            if (!string.IsNullOrEmpty(DropImageUrl))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_Drop");
                writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveUrl(DropImageUrl));
                writer.AddAttribute(HtmlTextWriterAttribute.Alt, string.Empty);
                writer.RenderBeginTag(HtmlTextWriterTag.Img);
                writer.RenderEndTag();
            }

            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_DropDown");
            if (!string.IsNullOrEmpty(DropDownCssClass))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, DropDownCssClass);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            if (DropDownHeight > 0)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Height, DropDownHeight + "px");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);

            foreach (ComboBoxItem item in m_items)
            {
                if (!string.IsNullOrEmpty(ItemCssClass))
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, ItemCssClass);
                writer.AddAttribute("data-value", item.Value ?? string.Empty);
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                writer.WriteEncodedText(item.Text ?? string.Empty);
                writer.RenderEndTag();
            }

            writer.RenderEndTag();
            writer.RenderEndTag();

            writer.Write("<script type=\"text/javascript\">\r\n//<![CDATA[\r\n");
            writer.Write(ClientScriptFormat, ClientID, HttpUtility.JavaScriptStringEncode(Page.Request.RawUrl),
                CallbackRequest.FieldName(this, string.Empty).TrimEnd('_'), SettingsJson(), LoadingTemplateText(),
                ClientEvents.Change == null ? "null" : ClientEvents.Change.EventHandler);
            writer.Write("//]]>\r\n</script>");
        }

        private string ItemsJson()
        {
            List<object> items = new List<object>();

            foreach (ComboBoxItem item in m_items)
                items.Add(new Dictionary<string, object> { { "text", item.Text }, { "value", item.Value } });

            return new JavaScriptSerializer().Serialize(new Dictionary<string, object> { { "itemCount", ItemCount }, { "items", items } });
        }

        private string SettingsJson()
        {
            return new JavaScriptSerializer().Serialize(new Dictionary<string, object>
            {
                { "callBack", RunningMode == ComboBoxRunningMode.CallBack },
                { "pageSize", DropDownPageSize },
                { "autoHighlight", AutoHighlight },
                { "autoComplete", AutoComplete },
                { "autoFilter", AutoFilter },
                { "debug", Debug },
                { "hoverCssClass", HoverCssClass },
                { "focusedCssClass", FocusedCssClass },
                { "textBoxHoverCssClass", TextBoxHoverCssClass },
                { "itemCssClass", ItemCssClass },
                { "itemHoverCssClass", ItemHoverCssClass },
                { "selectedItemCssClass", SelectedItemCssClass },
                { "dropImageUrl", DropImageUrl },
                { "dropHoverImageUrl", DropHoverImageUrl }
            });
        }

        private string LoadingTemplateText()
        {
            ClientTemplate template = m_clientTemplates.Find(t => t.ID == LoadingClientTemplateId);
            return template == null ? string.Empty : template.Text;
        }
    }

    /// <summary>
    /// The client-side event handlers of a combo box.
    /// </summary>
    public class ComboBoxClientEvents
    {
        /// <summary>
        /// Called on the client when the selected item changes.
        /// </summary>
        public ClientEvent Change { get; set; }
    }
}
