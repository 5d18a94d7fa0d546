/*
 * Lists every stored Local Knowledge entry by building a LocalKnowledgeControl for each and
 * collecting their configurations into one array in its own config. The child controls created in
 * GetConfig are used only to produce text and are not added to the control tree. The repeater
 * handler builds the same kind of child and adds it to the content container created in
 * CreateChildControls, so that container must exist before item binding. The six label properties
 * are copied down to every child; the child's other labels stay unset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml.XPath;
using Talbenor.Configuration;
using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Util;
using System.Xml.Xsl;

namespace Talbenor.Web.UI.Controls.Admin.LocalKnowledge
{
    #region ManageLocalKnowledgeControl Class

    /// <summary>
    /// Server control for managing Local Knowledge Elements.  Contains other LocalKnowledgeControls.
    /// </summary>
    [ToolboxData("<{0}:ManageLocalKnowledgeControl runat=server></{0}:ManageLocalKnowledgeControl>")]
    [ToolboxItem(true), PersistChildren(false), ParseChildren(ChildrenAsProperties = false)]
    public class ManageLocalKnowledgeControl : AdminControlBase, INamingContainer
    {
        #region Private Fields

        Repeater m_localKnowledgeRepeater;
        /// <summary>
        /// Created in CreateChildControls; LocalKnowledgeRepeater_ItemDataBound adds child controls
        /// to it.
        /// </summary>
        HtmlGenericControl m_controlContainer;
        private string m_nameLabel, m_swdLabel, m_defaultNothingFoundTemplateLabel, m_defaultFullTemplateLabel;
        private string m_defaultSummaryTemplateLabel, m_geognoSIS8UrlLabel;

        #endregion
        #region Constructor

        /// <summary>
        /// Init ManageLocalKnowledgeControl
        /// </summary>
        public ManageLocalKnowledgeControl()
        {
            ControlClass = "Talbenor.UI.Admin.LocalKnowledge.ManageLocalKnowledgeControl";
            // Set on the base class alongside ControlClass; the value is the namespace prefix of
            // that class name.
            IdPrefix = "Talbenor.UI.Admin.LocalKnowledge.";
            // Registers the LocalKnowledgeControl script with this control, because the children
            // built in GetConfig are never added to the page and so never emit their own script in
            // OnPreRender.
            ControlScriptCollection.Add("LocalKnowledgeControl.js", "Talbenor.Web.UI.Controls.Admin.LocalKnowledge.Resources.LocalKnowledgeControl.js");
        }

        #endregion

        #region Protected Methods

        protected override void CreateChildControls()
        {
            // Set before base.CreateChildControls so the base already has the instruction text
            // when it runs. An empty fallback means no text when the resource is missing.
            InstructionText = GetTextFromResources("", "LayersAdmin_ManageLocalKnowledge_InstructionText", "");

            base.CreateChildControls();    

            m_controlContainer = new HtmlGenericControl("div");
            m_controlContainer.ID = "ContentContainer";

            this.Controls.Add(m_controlContainer);

        }

        #region Private Methods

        public override string GetConfig()
        {
            // The child configs go into a bracketed array after the base config. With no stored
            // entries the array is empty: "[  ]".
            return String.Format("{0}, localKnowledgeControlsConfig: [ {1} ]",
                base.GetConfig(), GetLocalKnowledgeControls());
        }

        /// <summary>
        /// Get the config of a LocalKnowledgeControl for each Local Knowledge entry.
        /// </summary>
        /// <returns></returns>
        private string GetLocalKnowledgeControls()
        {
            // Collects one braced child config per entry.
            List<string> data = new List<string>();

            IDBConfigReader connector = Utilities.GetConfigConnector();
            int index = 0;
            // Each child built here calls GetConfig, which queries the connector for templates
            // twice, for layer templates once and for icons once. Three entries therefore mean at
            // least twelve reads on top of GetLocalKnowledgeData.
            foreach (LocalKnowledgeData localKnowledge in connector.GetLocalKnowledgeData())
            {
                LocalKnowledgeControl lkControl = new LocalKnowledgeControl();
                // Ids run LocalKnowledgeControl0, LocalKnowledgeControl1, and so on in the
                // connector's order, because index is only incremented after the id is assigned.
                lkControl.ID = "LocalKnowledgeControl" + index;
                lkControl.LocalKnowledgeId = localKnowledge.LocalKnowledgeID;
                // Stored entries are never in add state; this sets addState:false in each child's
                // config.
                lkControl.AddState = false;
                lkControl.Name = localKnowledge.Name;
                lkControl.SwdPath = localKnowledge.SwdPath;
                lkControl.DefaultNothingFoundTemplateId = localKnowledge.NothingFoundTemplateId;
                lkControl.DefaultFullTemplateId = localKnowledge.FullTemplateId;
                lkControl.DefaultSummaryTemplateId = localKnowledge.SummaryTemplateId;
                // Shared so the child's script output goes to the same placeholder as this
                // control's.
                lkControl.ScriptContentPlaceHolder = this.ScriptContentPlaceHolder;
                // Only these six labels are passed down. Button texts and layer-template labels
                // stay null in the child.
                lkControl.NameLabel = this.NameLabel;
                lkControl.SwdLabel = this.SwdLabel;
                lkControl.DefaultNothingFoundTemplateLabel = this.DefaultNothingFoundTemplateLabel;
                lkControl.DefaultSummaryTemplateLabel = this.DefaultSummaryTemplateLabel;
                lkControl.DefaultFullTemplateLabel = this.DefaultFullTemplateLabel;
                lkControl.GeognoSIS8UrlLabel = this.GeognoSIS8UrlLabel;

                index++;

                // The extra braces turn the child's bare key:value list into an object literal,
                // one element of localKnowledgeConfigs.
                data.Add(
                    String.Format("{{ {0} }}", lkControl.GetConfig()));
            }
            // Commas only between elements; with no entries the result is an empty string.
            return String.Join(",", data.ToArray());
        }
        #endregion

        /// <summary>
        /// Builds a child the same way as GetLocalKnowledgeControls, but from a repeater item, and
        /// adds it to the control tree.
        /// </summary>
        protected void LocalKnowledgeRepeater_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator items carry no data item, so only normal and
            // alternating rows build a child.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                LocalKnowledgeData lkValue = (LocalKnowledgeData)e.Item.DataItem;

                LocalKnowledgeControl lkControl = new LocalKnowledgeControl();
                // ItemIndex counts only data rows from 0, which gives the same id sequence as the
                // loop in GetLocalKnowledgeControls.
                lkControl.ID = "LocalKnowledgeControl" + e.Item.ItemIndex;
                lkControl.LocalKnowledgeId = lkValue.LocalKnowledgeID;
                lkControl.AddState = false;
                lkControl.Name = lkValue.Name;
                lkControl.SwdPath = lkValue.SwdPath;
                lkControl.DefaultNothingFoundTemplateId = lkValue.NothingFoundTemplateId;
                lkControl.DefaultFullTemplateId = lkValue.FullTemplateId;
                lkControl.DefaultSummaryTemplateId = lkValue.SummaryTemplateId;
                lkControl.ScriptContentPlaceHolder = this.ScriptContentPlaceHolder;
                lkControl.NameLabel = this.NameLabel;
                lkControl.SwdLabel = this.SwdLabel;
                lkControl.DefaultNothingFoundTemplateLabel = this.DefaultNothingFoundTemplateLabel;
                lkControl.DefaultSummaryTemplateLabel = this.DefaultSummaryTemplateLabel;
                lkControl.DefaultFullTemplateLabel = this.DefaultFullTemplateLabel;
                lkControl.GeognoSIS8UrlLabel = this.GeognoSIS8UrlLabel;

               // m_controlContainer is set in CreateChildControls; if binding ran first, this line
               // would throw a NullReferenceException.
               m_controlContainer.Controls.Add(lkControl);
            }
        }
        #endregion
        #region Public Properties

        /// <summary>
        /// Each of these labels is copied onto every child LocalKnowledgeControl.
        /// </summary>
        public string NameLabel
        {
            get { return m_nameLabel; }
            set { m_nameLabel = value; }
        }

        public string SwdLabel
        {
            get { return m_swdLabel; }
            set { m_swdLabel = value; }
        }

        public string DefaultNothingFoundTemplateLabel
        {
            get { return m_defaultNothingFoundTemplateLabel; }
            set { m_defaultNothingFoundTemplateLabel = value; }
        }

        public string DefaultFullTemplateLabel
        {
            get { return m_defaultFullTemplateLabel; }
            set { m_defaultFullTemplateLabel = value; }
        }

        public string DefaultSummaryTemplateLabel
        {
            get { return m_defaultSummaryTemplateLabel; }
            set { m_defaultSummaryTemplateLabel = value; }
        }

        public string GeognoSIS8UrlLabel
        {
            get { return m_geognoSIS8UrlLabel; }
            set { m_geognoSIS8UrlLabel = value; }
        }

        #endregion
    }
    #endregion
}
