/*
 * Provides an address search as an autocompleting drop-down that loads its items from the server a
 * page at a time. CreateChildControls builds the combo box when visible and IsLicenced agrees,
 * applies the public settings through ConfigureComboBox, and adds a loading panel template. Each
 * page request reaches comboBox_DataRequested, which reads the "singlesearch" configuration
 * section and creates the connector by reflection. It then turns each usable row into an item
 * whose text is the address and whose value packs the coordinates and extra columns. ItemCount is
 * set afterwards so the drop-down knows whether to offer further scrolling. The remaining members
 * store settings, with most strings defaulting to empty.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ComponentArt.Web.UI;
using System.Diagnostics;
using System.ComponentModel;
using System.Reflection;
using System.Drawing;
using Talbenor.Configuration;
using System.Data;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Util;

namespace Talbenor.Web.UI.GazetteerControl
{
    using ComboBox = ComponentArt.Web.UI.ComboBox;
    [ToolboxData("<{0}:SingleSearchControl runat=server></{0}:SingleSearchControl>")]
    [ToolboxItem(true)]
    public class SingleSearchControl : CompositeControlBase, INamingContainer
    {
        #region MemberVariables
        /* Setting Attributes on Combos */
        private Boolean m_comboBoxAutoHighlight;
        /// <summary>
        /// Style and image settings copied onto the combo box by ConfigureComboBox; their getters
        /// turn null into an empty string.
        /// </summary>
        private string m_comboBoxCssClass;
        private string m_comboBoxHoverCssClass;
        private string m_comboBoxTextBoxCssClass;
        private string m_comboBoxTextBoxHoverCssClass;
        private string m_comboBoxDropDownCssClass;
        private string m_comboBoxItemCssClass;
        private string m_comboBoxItemHoverCssClass;
        private string m_comboBoxSelectedItemCssClass;
        private string m_comboBoxHoverImage;
        private string m_comboBoxDropImage;

        /// <summary>
        /// Width is applied only when set; page size defaults to 200 through its getter.
        /// </summary>
        private int? m_comboBoxWidth;
        private int? m_comboBoxDropDownPageSize;
        private string m_comboBoxFocusedCssClass;
        /// <summary>
        /// Name of a page-level JavaScript function called after the shared selection handler; null
        /// or empty means only the shared handler runs.
        /// </summary>
        private string m_clientChangedEvent;
        /* End setting Attributes on Combos */

        private ComboBox m_Search;

        /* General Combo Settings */
        private Boolean m_comboBoxAutoComplete;
        /// <summary>
        /// Both flags are copied straight onto the combo box.
        /// </summary>
        private Boolean m_comboBoxDebug;

        /* Loading Combo Values */
        private string m_loadingImage;
        /// <summary>
        /// Loading panel settings used for the template in CreateChildControls; width and height
        /// default to 16 and the text to Loading.... when unset.
        /// </summary>
        private string m_loadingText;
        private string m_loadingPanelCssClass;
        private int? m_loadingImageWidth;
        private int? m_loadingImageHeight;
        
        /* Initial Text for Search */
        private string m_initialText;

        #endregion

        #region Constructor
        /// <summary>
        /// The two flags are set to false explicitly, the same as their default values.
        /// </summary>
        public SingleSearchControl() : base()
        {
            m_comboBoxAutoComplete = false;
            m_comboBoxAutoHighlight = false;
        }
        #endregion Constructor


        /// <summary>
        /// Called from CreateChildControls before the combo box is added to Controls. Every value
        /// is read through the public getters, so unset strings arrive as empty and the page size
        /// as 200.
        /// </summary>
        private void ConfigureComboBox(ComboBox comboControl)
        {
            // In CallBack mode the items come from comboBox_DataRequested rather than being set
            // here.
            comboControl.RunningMode = ComponentArt.Web.UI.ComboBoxRunningMode.CallBack;
            
            // The combo box takes this control's own ID; because this control is a naming
            // container, the child's unique ID is still distinct from its parent's.
            comboControl.ID = ID;
            comboControl.AutoHighlight = ComboBoxAutoHighlight;
            comboControl.CssClass = ComboBoxCssClass;
            comboControl.HoverCssClass = ComboBoxHoverCssClass;
            comboControl.FocusedCssClass = ComboBoxFocusedCssClass;
            comboControl.TextBoxCssClass = ComboBoxTextBoxCssClass;
            comboControl.TextBoxHoverCssClass = ComboBoxTextBoxHoverCssClass;
            comboControl.DropDownCssClass = ComboBoxDropDownCssClass;
            comboControl.ItemCssClass = ComboBoxItemCssClass;
            comboControl.ItemHoverCssClass = ComboBoxItemHoverCssClass;
            comboControl.SelectedItemCssClass = ComboBoxSelectedItemCssClass;
            comboControl.DropHoverImageUrl = ComboBoxHoverImage;
            comboControl.DropImageUrl = ComboBoxDropImage;

            // Never null, since the getter falls back to 200, so .Value does not throw; the
            // drop-down height is fixed at 200.
            comboControl.DropDownPageSize = ComboBoxDropDownPageSize.Value;
            comboControl.DropDownHeight = 200;

            // Width is set only when a value was supplied, leaving the combo box default
            // otherwise.
            if (ComboBoxWidth.HasValue && ComboBoxWidth.HasValue)
                comboControl.Width = ComboBoxWidth.Value;

            comboControl.Debug = ComboBoxDebug;
            comboControl.AutoComplete = ComboBoxAutoComplete;
            comboControl.AutoFilter = true;

            if (!String.IsNullOrEmpty(m_initialText))
                comboControl.Text = m_initialText;
            
            // Every page the drop-down requests is served by comboBox_DataRequested, which fills
            // m_Search, the same combo box being configured here.
            comboControl.DataRequested += new ComponentArt.Web.UI.ComboBox.DataRequestedEventHandler(comboBox_DataRequested);            

            // always need to specify client side SelectionChanged event so can show the target bbox 
            if (!String.IsNullOrEmpty(m_clientChangedEvent))
            {
                // The doubled braces are Format escapes. With onPick set, the client gets
                // function(sender, eventArgs){ ...singleSearchItemSelected(sender, eventArgs);
                // onPick(sender, eventArgs); }, so the shared handler runs first.
                comboControl.ClientEvents.Change = new ClientEvent(
                    String.Format(@"function(sender, eventArgs){{ Talbenor.singleSearchItemSelected(sender, eventArgs); {0}(sender, eventArgs); }}", m_clientChangedEvent));
            }
            else
            {
                // Without a page function, the shared handler name is passed directly;
                // String.Format with no arguments returns the text unchanged.
                comboControl.ClientEvents.Change = new ClientEvent(
                    String.Format(@"Talbenor.singleSearchItemSelected"));
            }
        }

        /// <summary>
        /// Serves one page request: args.Filter is the typed text, and StartIndex and NumItems
        /// select the slice. Any exception, such as from a missing section, an unresolved type or a
        /// non-connector class, is logged and swallowed. The drop-down then gets no further items
        /// for that request.
        /// </summary>
        protected void comboBox_DataRequested(object sender, ComponentArt.Web.UI.ComboBoxDataRequestedEventArgs args)
        {
            try
            {
                SingleSearch search = (SingleSearch)System.Configuration.ConfigurationManager.GetSection("singlesearch");

                //dynamically create an instance of the underlying search class'
                Type connectorType = Type.GetType(search.SearchClass);
                // No checks are made here: a null type, missing constructor or class not
                // implementing ISingleSearch surfaces as an exception that lands in the catch.
                ConstructorInfo ctor = connectorType.GetConstructor(Type.EmptyTypes);
                ISingleSearch searchItem = ctor.Invoke(null) as ISingleSearch;

                // The third argument is start plus count, so StartIndex 50 and NumItems 50 pass 50
                // and 100.
                DataSet items = searchItem.GetItems(args.Filter, args.StartIndex, args.StartIndex + args.NumItems);

                if (items != null && items.Tables[0].Rows.Count > 0)
                {
                    // there are results to return 
                    for (int i = 0; i < items.Tables[0].Rows.Count; ++i)
                    {
                        DataRow item = items.Tables[0].Rows[i];

                        // Each column is looked up by its alias when one is configured, otherwise
                        // by its column name.
                        string name = String.IsNullOrEmpty(search.ResultsColumn.Alias) ? search.ResultsColumn.ColumnName : search.ResultsColumn.Alias;
                        string text = "";
                        // A null address leaves the text empty, which makes the row be skipped
                        // below.
                        if (!item.IsNull(name)) text = item[name].ToString();

                        name = String.IsNullOrEmpty(search.EastingColumn.Alias) ? search.EastingColumn.ColumnName : search.EastingColumn.Alias;
                        string x = "";
                        if (!item.IsNull(name)) x = item[name].ToString();

                        name = String.IsNullOrEmpty(search.NorthingColumn.Alias) ? search.NorthingColumn.ColumnName : search.NorthingColumn.Alias;
                        string y = "";
                        if (!item.IsNull(name)) y = item[name].ToString();

                        if (!String.IsNullOrEmpty(text) && !String.IsNullOrEmpty(x) && !String.IsNullOrEmpty(y))
                        {
                            StringBuilder additionalfields = new StringBuilder();

                            // add in the the additional columns if set..used for the results callback
                            if (search.AdditionalResultColumns != null && search.AdditionalResultColumns.Length > 0)
                            {
                                for (int j = 0; j < search.AdditionalResultColumns.Length; j++)
                                {
                                    name = String.IsNullOrEmpty(search.AdditionalResultColumns[j].Alias) ? search.AdditionalResultColumns[j].ColumnName : search.AdditionalResultColumns[j].Alias;
                                    string value = String.Empty;
                                    if (!item.IsNull(name)) value = item[name].ToString();
                                    // Each extra column adds :name¬value, using the alias or name
                                    // as configured, without lowercasing.
                                    additionalfields.AppendFormat(":{0}¬{1}", name, value);
                                }
                            }

                            // Text shows the address, and the value packs the coordinates and
                            // extra columns. For example, x 123, y 456 and a UPRN column of 789
                            // give 123:456:UPRN¬789.
                            ComboBoxItem comboItem = new ComboBoxItem(text)
                            {
                                Value = String.Format("{0}:{1}{2}", x, y, additionalfields.ToString())
                            };

                            // m_Search is set at this point because this handler is attached only
                            // after CreateChildControls creates the combo box.
                            m_Search.Items.Add(comboItem);
                        }
                    }

                    // if the number we are returning is less than was requested then this indicates we've got to the end of the results so use this value
                    // for the ItemCount.
                    // Otherwise add on a whole page so that there will be a scroll down
                    int max = Math.Min(args.NumItems, items.Tables[0].Rows.Count);
                    // Fewer rows than asked means the end was reached: StartIndex 0, NumItems 50
                    // and 30 rows give ItemCount 30. A full page adds one more page size, so 50
                    // rows with the default size of 200 give 250, leaving room to scroll on. Rows
                    // skipped above still count here.
                    if (max < args.NumItems)
                        m_Search.ItemCount = args.StartIndex + max;
                    else
                        m_Search.ItemCount = args.StartIndex + max + m_Search.DropDownPageSize;
                }
                // nothing was found
                else
                {
                    // With no rows the count stops at the start of the request, so the drop-down
                    // reports no further pages to scroll to.
                    m_Search.ItemCount = args.StartIndex;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged only; the combo box keeps whatever items were added before
                // the error.
                Talbenor.Util.ErrorReporter.WriteError("comboBox_DataRequested", ex, Utilities.GetErrorLogFolder());
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }


        protected override void Render(HtmlTextWriter writer)
        {
            // Only the child combo box is written, with no wrapping element, so nothing renders
            // when it was not created.
            RenderChildren(writer);
        }

          
        protected override void CreateChildControls()
        {
            // The base runs first; the combo box is then built only when visible and IsLicenced
            // returns true.
            base.CreateChildControls();
            if (Visible && IsLicenced("GeognoSIS|Webmap|EXP", "9.0"))
            {
                m_Search = new ComboBox();
                ConfigureComboBox(m_Search);

                // attach our own client template for the loading panel element 
                // so can gain control over which image is used for the animated gif.
                // These allow you to configure the loading plate in a way that is independent of configuration properties - 
                // e.g., CssClass, Height, Width, and LoadingText. 
                // Note: for template to be rendered the 'LoadingClientTemplateId' attribute must be assigned to the control
                m_Search.ClientTemplates.Add(new ClientTemplate 
                {
                    ID = "SingleSearchSearchingDiv",
                    Text = String.Format("<div id=\"SingleSearchSearchingDiv\" class=\"{0}\">{1}&nbsp;<img class=\"spinner\" height=\"{2}\" alt=\"{1}\" src=\"{3}\" width=\"{4}\" \\/><\\/div>", LoadingPanelCssClass, LoadingText, LoadingImageHeight.Value, LoadingImage, LoadingImageWidth.Value)
                });

                Controls.Add(m_Search);

                // Matches the ID given to the template above. Here the div id is fixed rather than
                // derived from this control's ID, and the alt text is the loading text.
                m_Search.LoadingClientTemplateId = "SingleSearchSearchingDiv";
            }
        }

        #region Combobox Configurations
        /// <summary>
        /// Gets/Sets the client side changed event
        /// </summary>
        public String ClientSideSelectionChanged
        {
            get { return m_clientChangedEvent; }
            set { m_clientChangedEvent = value; }
        }

        /// <summary>
        /// See http://www.componentart.com/documentation/ComponentArt_Web_UI_AJAX_Controls/WebHelp/frames.html?frmframe=ComboBox%20AutoHighlight%20Property
        /// </summary>
        public Boolean ComboBoxAutoHighlight
        {
            get { return m_comboBoxAutoHighlight; }
            set { m_comboBoxAutoHighlight = value; }
        }

        /// <summary>
        /// See http://www.componentart.com/documentation/ComponentArt_Web_UI_JavaScript_Controls/WebHelp/frames.html?frmframe=ComboBox%20AutoComplete%20Property
        /// </summary>
        public Boolean ComboBoxAutoComplete
        {
            get { return m_comboBoxAutoComplete; }
            set { m_comboBoxAutoComplete = value; }
        }

        /// <summary>
        /// See  http://www.componentart.com/documentation/ComponentArt_Web_UI_JavaScript_Controls/WebHelp/frames.html?frmframe=ComboBox%20Debug%20Property
        /// </summary>
        public Boolean ComboBoxDebug
        {
            get { return m_comboBoxDebug; }
            set { m_comboBoxDebug = value; }
        }


        /// <summary>
        /// See http://www.componentart.com/documentation/ComponentArt_Web_UI_JavaScript_Controls/WebHelp/frames.html?frmframe=ComboBox%20DropDown%20Properties%20--%20DropHoverImageUrl
        /// </summary>
        public string ComboBoxHoverImage
        {
            // The image and CSS getters return an empty string for null, so ConfigureComboBox
            // never assigns null for these settings.
            get { return m_comboBoxHoverImage ?? String.Empty; }
            set { m_comboBoxHoverImage = value; }
        }


        /// <summary>
        /// See http://www.componentart.com/documentation/ComponentArt_Web_UI_JavaScript_Controls/WebHelp/frames.html?frmframe=ComboBox%20DropDown%20Properties%20--%20DropImageUrl
        /// </summary>
        public string ComboBoxDropImage
        {
            get { return m_comboBoxDropImage ?? String.Empty; }
            set { m_comboBoxDropImage = value; }
        }


        /// <summary>
        /// See http://www.componentart.com/documentation/ComponentArt_Web_UI_JavaScript_Controls/WebHelp/frames.html?frmframe=ComboBox%20CssClass%20Property
        /// </summary>
        public string ComboBoxCssClass
        {
            get { return m_comboBoxCssClass ?? String.Empty; }
            set { m_comboBoxCssClass = value; }
        }


        /// <summary>
        /// See http://www.componentart.com/documentation/ComponentArt_Web_UI_JavaScript_Controls/WebHelp/frames.html?frmframe=ComboBox%20HoverCssClass%20Property
        /// </summary>
        public string ComboBoxHoverCssClass
        {
            get { return m_comboBoxHoverCssClass ?? String.Empty; }
            set { m_comboBoxHoverCssClass = value; }
        }


        /// <summary>
        /// See http://www.componentart.com/documentation/ComponentArt_Web_UI_JavaScript_Controls/WebHelp/frames.html?frmframe=ComboBox%20Focused%20CSS%20Class
        /// </summary>
        public string ComboBoxFocusedCssClass
        {
            get { return m_comboBoxFocusedCssClass ?? String.Empty; }
            set { m_comboBoxFocusedCssClass = value; }
        }


        /// <summary>
        /// See http://www.componentart.com/documentation/ComponentArt_Web_UI_JavaScript_Controls/WebHelp/frames.html?frmframe=ComboBox%20TextBoxCssClass%20Property
        /// </summary>
        public string ComboBoxTextBoxCssClass
        {
            get { return m_comboBoxTextBoxCssClass ?? String.Empty; }
            set { m_comboBoxTextBoxCssClass = value; }
        }


        /// <summary>
        /// See http://www.componentart.com/documentation/ComponentArt_Web_UI_JavaScript_Controls/WebHelp/frames.html?frmframe=ComboBox%20TextBoxHoverCssClass%20Property
        /// </summary>
        public string ComboBoxTextBoxHoverCssClass
        {
            get { return m_comboBoxTextBoxHoverCssClass ?? String.Empty; }
            set { m_comboBoxTextBoxHoverCssClass = value; }
        }


        /// <summary>
        /// See http://www.componentart.com/documentation/ComponentArt_Web_UI_JavaScript_Controls/WebHelp/frames.html?frmframe=ComboBox%20DropDownCssClass%20Property
        /// </summary>
        public string ComboBoxDropDownCssClass
        {
            get { return m_comboBoxDropDownCssClass ?? String.Empty; }
            set { m_comboBoxDropDownCssClass = value; }
        }


        /// <summary>
        /// See http://www.componentart.com/documentation/ComponentArt_Web_UI_JavaScript_Controls/WebHelp/frames.html?frmframe=ComboBox%20ItemCssClass%20Property
        /// </summary>
        public string ComboBoxItemCssClass
        {
            get { return m_comboBoxItemCssClass ?? String.Empty; }
            set { m_comboBoxItemCssClass = value; }
        }


        /// <summary>
        /// See http://www.componentart.com/documentation/ComponentArt_Web_UI_JavaScript_Controls/WebHelp/frames.html?frmframe=ComboBox%20ItemHoverCssClass%20Property
        /// </summary>
        public string ComboBoxItemHoverCssClass
        {
            get { return m_comboBoxItemHoverCssClass ?? String.Empty; }
            set { m_comboBoxItemHoverCssClass = value; }
        }


        /// <summary>
        /// See http://www.componentart.com/documentation/ComponentArt_Web_UI_JavaScript_Controls/WebHelp/frames.html?frmframe=ComboBox%20SelectedItemCssClass%20Property
        /// </summary>
        public string ComboBoxSelectedItemCssClass
        {
            get { return m_comboBoxSelectedItemCssClass ?? String.Empty; }
            set { m_comboBoxSelectedItemCssClass = value; }
        }


        /// <summary>
        /// See  http://www.componentart.com/documentation/ComponentArt_Web_UI_JavaScript_Controls/WebHelp/frames.html?frmframe=ComboBox%20Control%20%20--%20Width%20Property
        /// </summary>
        public int? ComboBoxWidth
        {
            // Null leaves the combo box width unchanged.
            get { return m_comboBoxWidth; }
            set { m_comboBoxWidth = value; }
        }


        /// <summary>
        /// See http://www.componentart.com/documentation/ComponentArt_Web_UI_JavaScript_Controls/WebHelp/frames.html?frmframe=ComboBox%20DropDownPageSize%20Property
        /// </summary>
        public int? ComboBoxDropDownPageSize
        {
            // Returns 200 when unset or set to null; this value is both the combo box page size
            // and the increment added to ItemCount after a full page.
            get { return m_comboBoxDropDownPageSize ?? 200; }
            set { m_comboBoxDropDownPageSize = value; }
        }
        #endregion Combobox Configurations

        #region Loading Configurations
        /// <summary>
        /// The Loading Image to be used whilst performing searches
        /// </summary>
        public string LoadingImage
        {
            get { return m_loadingImage ?? String.Empty; }
            set { m_loadingImage = value; }
        }

        /// <summary>
        /// The Loading Text displayed whilst performing searches.
        /// </summary>
        public string LoadingText
        {
            // Defaults to Loading.... and is placed both as visible text and as the image alt text
            // in the loading template.
            get { return m_loadingText ?? "Loading...."; }
            set { m_loadingText = value; }
        }

        /// <summary>
        /// The User supplied cssClass for the loading image and text.
        /// </summary>
        public string LoadingPanelCssClass
        {
            get { return m_loadingPanelCssClass ?? String.Empty; }
            set { m_loadingPanelCssClass = value; }
        }

        /// <summary>
        /// The Loading Image Width
        /// </summary>
        public int? LoadingImageWidth
        {
            // Width and height fall back to 16 even when set to null, so the template can read
            // .Value.
            get { return m_loadingImageWidth ?? 16; }
            set { m_loadingImageWidth = value; }
        }

        /// <summary>
        /// The Loading Image Height
        /// </summary>
        public int? LoadingImageHeight
        {
            get { return m_loadingImageHeight ?? 16; }
            set { m_loadingImageHeight = value; }
        }

        /// <summary>
        /// Specifies the initial text used for the single search
        /// </summary>
        public string InitialText
        {
            // Copied to the combo box text only when non-empty.
            get { return m_initialText; }
            set { m_initialText = value; }
        }

        #endregion Loading Configuration
    }
}
