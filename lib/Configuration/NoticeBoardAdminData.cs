namespace Talbenor.Configuration
{
    /// <summary>A stored notice board with its columns, as the notice board admin edits it.</summary>
    public partial class NoticeBoardData
    {
        /// <summary>The board's columns, in order.</summary>
        public NoticeBoardColumnData[] Columns { get; set; }
    }

    /// <summary>A stored notice board column with its notices.</summary>
    public partial class NoticeBoardColumnData
    {
        /// <summary>The column's notices, in order.</summary>
        public NoticeBoardNoticeData[] Notices { get; set; }
    }

    /// <summary>A stored notice with its layers.</summary>
    public partial class NoticeBoardNoticeData
    {
        /// <summary>The layers the notice searches.</summary>
        public NoticeBoardLayerData[] Layers { get; set; }
    }
}
