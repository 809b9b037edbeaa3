/*
 * Declares a document type that creates, opens and saves documents and reports its capability
 * flags and file filter, plus an owner interface exposing one document.
 */
using draraLix.ApplicationFramework4.Resources;

namespace draraLix.ApplicationFramework4.Documents
{
    #region IDocumentOwner interface

    public interface IDocumentOwner
    {
        #region Properties

        Document Document { get; }

        #endregion
    }

    #endregion

    public interface IDocumentType
    {
        string Name { get; }

        string Title { get; }
        string FileFilter { get; }

        DocumentTypeCapabilities Capabilities { get; }

        #region Methods

        Document CreateNewDocument();

        /// <summary>
        /// The hint is passed by ref, so the check may swap it for the instance that OpenDocument
        /// should then receive.
        /// </summary>
        bool CanOpenDocument(string location, ref Document hint);
        Document OpenDocument(string location, Document hint);

        bool CanSaveDocument(Document document);
        void SaveDocument(Document document, string location);

        string GetUnsavedTitle();

        #endregion
    }

}
