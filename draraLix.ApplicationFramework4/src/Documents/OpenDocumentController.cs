using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using draraLix.ApplicationFramework4.Resources;

namespace draraLix.ApplicationFramework4.Documents
{
    /// <summary>
    /// Drives one open operation of the <see cref="DocumentManager"/>: it chooses the location,
    /// the document types to try, and what happens with failures and with the opened document.
    /// Every step is virtual so a caller can change one of them.
    /// </summary>
    public class OpenDocumentController
    {
        /// <summary>
        /// What the document manager does when a document type fails to open the location.
        /// </summary>
        public enum ExceptionHandler
        {
            /// <summary>The exception leaves the open operation.</summary>
            Throw,

            /// <summary>The next document type is tried.</summary>
            Continue,

            /// <summary>The open operation ends without a document.</summary>
            Abort
        }

        private readonly IAppFramework _appFramework;

        public OpenDocumentController(IAppFramework appFramework)
        {
            _appFramework = appFramework;
            ActivateDocument = true;
        }

        protected IAppFramework AppFramework
        {
            get { return _appFramework; }
        }

        /// <summary>
        /// Whether the opened document becomes the active one.
        /// </summary>
        public bool ActivateDocument { get; set; }

        /// <summary>
        /// Whether the next document type is tried when one returns no document.
        /// </summary>
        public bool ContinueOnNullDocument { get; set; }

        /// <summary>
        /// Asks the user for the file to open; a cancelled dialog throws
        /// <see cref="OperationCanceledException"/>.
        /// </summary>
        public virtual string SelectDocumentLocation()
        {
            var documentManager = _appFramework.DocumentManager;
            using (var dlg = new OpenFileDialog())
            {
                dlg.Title = Messages.DocumentManager_OpenFileDialog_Title;
                dlg.Filter = DocumentManager.BuildFileFilter(GetTestDocumentTypes(), true);
                dlg.FilterIndex = documentManager.GetFilterIndex(dlg.Filter);

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    return dlg.FileName;
                }
            }

            throw new OperationCanceledException();
        }

        /// <summary>
        /// The registered document types that can open documents, in registration order.
        /// </summary>
        public virtual IEnumerable<IDocumentType> GetTestDocumentTypes()
        {
            return _appFramework.DocumentManager.DocumentTypes
                .Where(docType => (docType.Capabilities & DocumentTypeCapabilities.CanOpen) != 0)
                .ToList();
        }

        public virtual bool CanOpenDocument(IDocumentType documentType, string location, ref Document hint)
        {
            return documentType.CanOpenDocument(location, ref hint);
        }

        public virtual Document OpenDocument(IDocumentType documentType, string location, Document hint)
        {
            return documentType.OpenDocument(location, hint);
        }

        public virtual ExceptionHandler HandleException(Exception exception)
        {
            return ExceptionHandler.Throw;
        }

        public virtual bool CanAddToDocumentList(Document document)
        {
            return true;
        }

        public virtual bool CanInsertToMruList(Document document)
        {
            return true;
        }

        /// <summary>
        /// Called when no document type could open the location.
        /// </summary>
        public virtual Document DocumentTypeUnhandled()
        {
            throw new DocumentManagerException(Messages.DocumentManager_OpenUnhandled);
        }
    }
}
