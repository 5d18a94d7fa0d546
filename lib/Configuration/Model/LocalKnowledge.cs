using System;
using System.Collections.Generic;

namespace Talbenor.Configuration
{
    /// <summary>
    /// A stored local knowledge configuration as the admin pages list it.
    /// </summary>
    [Serializable]
    public partial class LocalKnowledgeData
    {
        /// <summary>The configuration's id.</summary>
        public int LocalKnowledgeID { get; set; }

        /// <summary>The configuration's name.</summary>
        public string Name { get; set; }

        /// <summary>Path of the GeognoSIS workspace definition queried.</summary>
        public string SwdPath { get; set; }

        /// <summary>Template shown when nothing is found.</summary>
        public int NothingFoundTemplateId { get; set; }

        /// <summary>Template of the full result.</summary>
        public int FullTemplateId { get; set; }

        /// <summary>Template of the summary.</summary>
        public int SummaryTemplateId { get; set; }
    }

    /// <summary>
    /// How one layer is shown in local knowledge results.
    /// </summary>
    [Serializable]
    public partial class LayerTemplateData
    {
        /// <summary>The row's id.</summary>
        public int layerTemplateId { get; set; }

        /// <summary>The local knowledge configuration it belongs to.</summary>
        public int localKnowledgeId { get; set; }

        /// <summary>The layer (overlay) name.</summary>
        public string overlayName { get; set; }

        /// <summary>Template of the full result.</summary>
        public int fullTemplateId { get; set; }

        /// <summary>Template of the summary.</summary>
        public int summaryTemplateId { get; set; }

        /// <summary>Template shown when nothing is found.</summary>
        public int nothingFoundTemplateId { get; set; }

        /// <summary>Icon of the layer's results; -1 for none.</summary>
        public int iconId { get; set; }
    }

    /// <summary>
    /// A local knowledge configuration as the local knowledge dialog uses it: the templates its
    /// results are bound with, the icons of each layer and the database searches it runs.
    /// </summary>
    [Serializable]
    public partial class LocalKnowledge
    {
        /// <summary>Creates an empty configuration.</summary>
        public LocalKnowledge()
        {
            Templates = new Dictionary<string, string>();
            Icons = new Dictionary<string, ImageInfo>();
            DBSearches = new List<LocalKnowledgeDBSearch>();
            LayerTemplates = new LayerTemplateData[0];
        }

        /// <summary>The configuration's id.</summary>
        public int LocalKnowledgeID { get; set; }

        /// <summary>The configuration's name.</summary>
        public string Name { get; set; }

        /// <summary>Path of the GeognoSIS workspace definition queried.</summary>
        public string SwdPath { get; set; }

        /// <summary>The layer templates.</summary>
        public LayerTemplateData[] LayerTemplates { get; set; }

        /// <summary>Template HTML by template name.</summary>
        public Dictionary<string, string> Templates { get; set; }

        /// <summary>Icons by layer name.</summary>
        public Dictionary<string, ImageInfo> Icons { get; set; }

        /// <summary>The database searches.</summary>
        public List<LocalKnowledgeDBSearch> DBSearches { get; set; }

        /// <summary>Whether any layer has an icon.</summary>
        public bool hasIcons()
        {
            return Icons != null && Icons.Count > 0;
        }

        /// <summary>
        /// The icons as object members without braces: <c>'layer': {...}, 'other': {...}</c>.
        /// </summary>
        public string GetImageJSON()
        {
            List<string> members = new List<string>();
            if (Icons != null)
            {
                foreach (KeyValuePair<string, ImageInfo> icon in Icons)
                {
                    members.Add(string.Format("{0}: {1}", JsWriter.Str(icon.Key), icon.Value == null ? "null" : icon.Value.ToJSON()));
                }
            }
            return string.Join(", ", members.ToArray());
        }

        /// <summary>
        /// The templates as an object: <c>{'name': '&lt;html&gt;', ...}</c>.
        /// </summary>
        public string GetTemplateJSON()
        {
            return global::Talbenor.Configuration.Templates.TemplateCache.ToTemplateObject(Templates);
        }

        /// <summary>
        /// The database searches as an array; <c>null</c> when there are none.
        /// </summary>
        public string GetDBSearchJSON()
        {
            if (DBSearches == null || DBSearches.Count == 0)
            {
                return "null";
            }
            List<string> items = new List<string>();
            foreach (LocalKnowledgeDBSearch s in DBSearches)
            {
                items.Add(s.ToJSON());
            }
            return "[" + string.Join(",", items.ToArray()) + "]";
        }
    }

    /// <summary>
    /// A database search of a local knowledge configuration.
    /// </summary>
    [Serializable]
    public partial class LocalKnowledgeDBSearch
    {
        /// <summary>The search's id.</summary>
        public int SearchID { get; set; }

        /// <summary>The search's name.</summary>
        public string Name { get; set; }

        /// <summary>The template its results are bound with.</summary>
        public string TemplateName { get; set; }

        /// <summary><c>{ searchId: 1, name: '...', templateName: '...' }</c>.</summary>
        public string ToJSON()
        {
            return new JsObjectBuilder()
                .Add("searchId", JsWriter.Num(SearchID))
                .Add("name", JsWriter.Str(Name))
                .Add("templateName", JsWriter.Str(TemplateName))
                .ToString();
        }
    }
}
