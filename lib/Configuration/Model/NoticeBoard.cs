using System;
using System.Collections.Generic;

namespace Talbenor.Configuration
{
    /// <summary>
    /// Notice boards: pages of notices, in columns, each notice showing what local knowledge
    /// finds near a location.
    /// </summary>
    public static partial class NoticeBoard
    {
        /// <summary>
        /// A notice board as its control shows it.
        /// </summary>
        [Serializable]
        public partial class NoticeBoardConfiguration
        {
            /// <summary>Creates an empty board in no projection (-1).</summary>
            public NoticeBoardConfiguration()
            {
                epsgCode = -1;
                Columns = new NoticeBoardColumn[0];
                KnownProjections = new KnownProjections();
                Templates = new Dictionary<string, string>();
            }

            /// <summary>The board's id.</summary>
            public int NoticeBoardID { get; set; }

            /// <summary>The board's name.</summary>
            public string Name { get; set; }

            /// <summary>The local knowledge configuration the notices query.</summary>
            public int LocalKnowledgeID { get; set; }

            /// <summary>EPSG code of locations; -1 for none.</summary>
            public int epsgCode { get; set; }

            /// <summary>The projection definitions the board's page loads.</summary>
            public KnownProjections KnownProjections { get; set; }

            /// <summary>The board's columns in order.</summary>
            public NoticeBoardColumn[] Columns { get; set; }

            /// <summary>Template HTML by template name.</summary>
            public Dictionary<string, string> Templates { get; set; }

            /// <summary>The templates as an object literal.</summary>
            public string GetTemplateJSON()
            {
                return global::Talbenor.Configuration.Templates.TemplateCache.ToTemplateObject(Templates);
            }

            /// <summary>
            /// Every notice of every column as an array:
            /// <c>[{ id: 1, title: '...', column: 0, layers: [...] }, ...]</c>.
            /// </summary>
            public string GetNoticeJSON()
            {
                List<string> items = new List<string>();
                if (Columns != null)
                {
                    for (int c = 0; c < Columns.Length; c++)
                    {
                        if (Columns[c] == null || Columns[c].Notices == null)
                        {
                            continue;
                        }
                        foreach (NoticeBoardNotice n in Columns[c].Notices)
                        {
                            items.Add(n.ToJSON(c));
                        }
                    }
                }
                return "[" + string.Join(",", items.ToArray()) + "]";
            }
        }

        /// <summary>
        /// A column of a notice board.
        /// </summary>
        [Serializable]
        public partial class NoticeBoardColumn
        {
            /// <summary>Creates an empty column.</summary>
            public NoticeBoardColumn()
            {
                Notices = new NoticeBoardNotice[0];
            }

            /// <summary>The column's id.</summary>
            public int NoticeBoardColumnID { get; set; }

            /// <summary>The column's notices in order.</summary>
            public NoticeBoardNotice[] Notices { get; set; }
        }

        /// <summary>
        /// A notice: a title and the layers whose nearby features it lists.
        /// </summary>
        [Serializable]
        public partial class NoticeBoardNotice
        {
            /// <summary>Creates a notice with no layers.</summary>
            public NoticeBoardNotice()
            {
                Layers = new NoticeBoardLayerData[0];
            }

            /// <summary>The notice's id.</summary>
            public int NoticeBoardNoticeID { get; set; }

            /// <summary>The notice's title (HTML).</summary>
            public string Title { get; set; }

            /// <summary>Template of the notice's content.</summary>
            public string TemplateName { get; set; }

            /// <summary>The layers listed.</summary>
            public NoticeBoardLayerData[] Layers { get; set; }

            /// <summary>The notice for the client script.</summary>
            public string ToJSON(int column)
            {
                List<string> layers = new List<string>();
                if (Layers != null)
                {
                    foreach (NoticeBoardLayerData l in Layers)
                    {
                        layers.Add(new JsObjectBuilder()
                            .Add("id", JsWriter.Num(l.NoticeBoardLayerID))
                            .Add("overlayName", JsWriter.Str(l.OverlayName))
                            .Add("radius", JsWriter.Num(l.Radius))
                            .Add("maxResults", JsWriter.Num(l.MaxResults))
                            .ToString());
                    }
                }
                return new JsObjectBuilder()
                    .Add("id", JsWriter.Num(NoticeBoardNoticeID))
                    .Add("title", JsWriter.Str(Title))
                    .Add("templateName", JsWriter.Str(TemplateName))
                    .Add("column", JsWriter.Num(column))
                    .Add("layers", "[" + string.Join(",", layers.ToArray()) + "]")
                    .ToString();
            }
        }
    }

    /// <summary>A stored notice board (admin).</summary>
    [Serializable]
    public partial class NoticeBoardData
    {
        /// <summary>The board's id; 0 or less for a new one.</summary>
        public int NoticeBoardID { get; set; }

        /// <summary>The board's name.</summary>
        public string Name { get; set; }

        /// <summary>The local knowledge configuration the notices query.</summary>
        public int LocalKnowledgeID { get; set; }

        /// <summary>EPSG code of locations.</summary>
        public int EpsgCode { get; set; }
    }

    /// <summary>A stored notice board column (admin).</summary>
    [Serializable]
    public partial class NoticeBoardColumnData
    {
        /// <summary>The column's id; 0 or less for a new one.</summary>
        public int NoticeBoardColumnID { get; set; }

        /// <summary>The board it belongs to.</summary>
        public int NoticeBoardID { get; set; }

        /// <summary>Position on the board.</summary>
        public int ColumnOrder { get; set; }
    }

    /// <summary>A stored notice (admin).</summary>
    [Serializable]
    public partial class NoticeBoardNoticeData
    {
        /// <summary>The notice's id; 0 or less for a new one.</summary>
        public int NoticeBoardNoticeID { get; set; }

        /// <summary>The column it belongs to.</summary>
        public int NoticeBoardColumnID { get; set; }

        /// <summary>The notice's title.</summary>
        public string Title { get; set; }

        /// <summary>Template of the notice's content.</summary>
        public int TemplateId { get; set; }

        /// <summary>Position in the column.</summary>
        public int NoticeOrder { get; set; }
    }

    /// <summary>A stored layer of a notice (admin).</summary>
    [Serializable]
    public partial class NoticeBoardLayerData
    {
        /// <summary>The row's id; 0 or less for a new one.</summary>
        public int NoticeBoardLayerID { get; set; }

        /// <summary>The notice it belongs to.</summary>
        public int NoticeBoardNoticeID { get; set; }

        /// <summary>The layer (overlay) name.</summary>
        public string OverlayName { get; set; }

        /// <summary>Search radius in map units.</summary>
        public double Radius { get; set; }

        /// <summary>Most results listed.</summary>
        public int MaxResults { get; set; }
    }
}
