using DALMELIO.Core.ViewModels;

namespace DALMELIO.Core.Documents
{
    /// <summary>What a document viewer is asked to open (IDocumentHandler.Load).</summary>
    public class Options
    {
        public string FileName { get; set; }

        /// <summary>A bookmark to go to after loading.</summary>
        public string Bookmark { get; set; }

        public bool ReadOnly { get; set; }

        public bool ShowBookMark { get; set; }

        /// <summary>The GUID of the data item the document belongs to.</summary>
        public string GUID { get; set; }

        /// <summary>The data model the document is bound to.</summary>
        public DataModel model { get; set; }
    }
}
