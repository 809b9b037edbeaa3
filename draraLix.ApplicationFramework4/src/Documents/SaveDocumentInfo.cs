using System.Collections.Generic;

namespace draraLix.ApplicationFramework4.Documents
{
    /// <summary>
    /// One entry of the list of documents to save, with the entries of its child documents.
    /// </summary>
    public class SaveDocumentInfo
    {
        private readonly List<SaveDocumentInfo> _childDocuments = new List<SaveDocumentInfo>();

        public SaveDocumentInfo(Document document)
        {
            Document = document;
            Save = true;
        }

        public Document Document { get; private set; }

        /// <summary>
        /// True saves the document, false skips it; null marks an entry that is only listed as the
        /// parent of its children.
        /// </summary>
        public bool? Save { get; set; }

        public IList<SaveDocumentInfo> ChildDocuments
        {
            get { return _childDocuments; }
        }

        public bool HasChildren
        {
            get { return _childDocuments.Count > 0; }
        }
    }
}
