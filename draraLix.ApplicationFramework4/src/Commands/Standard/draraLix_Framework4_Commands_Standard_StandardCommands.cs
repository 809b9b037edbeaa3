/*
 * Standard File menu commands. Each command that has an action runs it through
 * AppFramework.DocumentManager or the active document and catches only OperationCanceledException,
 * so a cancelled operation ends quietly while any other exception propagates. Save and Save As are
 * enabled only with an active document, and Save All only with at least one open document.
 * FileNewDocumentCommand is bound to one IDocumentType and derives its name, title and icons from
 * it. FilePrintCommand supplies no action of its own.
 */
using System;
using System.Drawing;

using draraLix.ApplicationFramework4.Commands;
using System.Windows.Forms;
using draraLix.ApplicationFramework4.Documents;
using draraLix.ApplicationFramework4.Face;

namespace draraLix.ApplicationFramework4.Commands.Standard
{
    public abstract class FileCommand : StandardEmbeddedCommand
    {
        protected FileCommand()
        {
        }
    }

    public class FileOpenCommand : FileCommand
    {
        public override string Name
        {
            get { return "File.Open"; }
        }

        public override void ExecuteDefault()
        {
            try
            {
                AppFramework.DocumentManager.OpenDocument(true);
            }
            catch (OperationCanceledException)
            {
            }
        }
    }

    public class FileSaveCommand : FileCommand
    {
        public override string Name
        {
            get { return "File.Save"; }
        }

        public override void ExecuteDefault()
        {
            try
            {
                // Assumes an active document, as Enabled requires. If it is null, a
                // NullReferenceException escapes, since only cancellation is caught.
                AppFramework.DocumentManager.ActiveDocument.Save();
            }
            catch (OperationCanceledException)
            {
            }
        }

        public override bool Enabled
        {
            get
            {
                return AppFramework.DocumentManager.ActiveDocument != null;
            }
        }
    }

    public class FileSaveAllCommand : FileCommand
    {
        public override string Name
        {
            get { return "File.SaveAll"; }
        }

        public override void ExecuteDefault()
        {
            try
            {
                AppFramework.DocumentManager.SaveAllDocuments();
            }
            catch (OperationCanceledException)
            {
            }
        }

        public override bool Enabled
        {
            get
            {
                // With zero open documents, for example before any file is opened, Save All is
                // disabled.
                return AppFramework.DocumentManager.Documents.Count > 0;
            }
        }
    }

    public class FileSaveAsCommand : FileCommand
    {
        public override string Name
        {
            get { return "File.SaveAs"; }
        }

        public override void ExecuteDefault()
        {
            try
            {
                // Same path as FileSaveCommand except for the null argument passed to Save.
                AppFramework.DocumentManager.ActiveDocument.Save(null);
            }
            catch (OperationCanceledException)
            {
            }
        }

        public override bool Enabled
        {
            get
            {
                return AppFramework.DocumentManager.ActiveDocument != null;
            }
        }
    }

    public class FileNewCommand : FileCommand
    {
        public override string Name
        {
            get { return "File.New"; }
        }

        public override void ExecuteDefault()
        {
            try
            {
                AppFramework.DocumentManager.CreateNewDocument(true);
            }
            catch (OperationCanceledException)
            {
            }
        }
    }

    public class FileNewDocumentCommand : FileCommand
    {
        /// <summary>
        /// Set by the constructor and dereferenced by Name, Title, both icons and ExecuteDefault,
        /// so a null type makes each of them throw.
        /// </summary>
        private IDocumentType _documentType;

        protected IDocumentType DocumentType
        {
            get { return this._documentType; }
            set { this._documentType = value; }
        }

        public FileNewDocumentCommand(IDocumentType documentType)
            : base()
        {
            _documentType = documentType;
        }

        public override string Name
        {
            // A type named "Text" yields the command name "File.New.Text", so each document type
            // gets its own command name.
            get { return ("File.New." + _documentType.Name); }
        }

        public override string Title
        {
            // The resource prefix, a space, then the type title in single quotes. For example,
            // prefix "New" and title "Drawing" give "New 'Drawing'".
            get { return Resources.Messages.FileCommands_GeneralNewFilePreText + " '" + _documentType.Title + "'"; }
        }

        public override Image LargeIcon
        {
            get
            {
                Image image = null;

                // Icons come only from types that implement IIconProvider; any other type leaves
                // the command with a null icon.
                IIconProvider iconProvider = _documentType as IIconProvider;

                if (iconProvider != null)
                {
                    image = iconProvider.LargeIcon;
                }

                return image;
            }
        }

        public override Image SmallIcon
        {
            get
            {
                Image image = null;

                IIconProvider iconProvider = _documentType as IIconProvider;

                if (iconProvider != null)
                {
                    image = iconProvider.SmallIcon;
                }

                return image;
            }
        }

        public override void ExecuteDefault()
        {
            try
            {
                // Creation goes straight through the document type. The new document is activated
                // first and only then given its DocumentManager.
                Document document = _documentType.CreateNewDocument();
                AppFramework.DocumentManager.Document_Activate(document);
                document.DocumentManager = this.AppFramework.DocumentManager;
            }
            catch (OperationCanceledException)
            {
            }
        }

    }

    public class FilePrintCommand : FileCommand
    {
        public FilePrintCommand()
            : base()
        {
            // Combined with HasDefaultHandler returning false, this class sets up the print
            // command without defining any print action itself.
            DisableIfNoHandler = true;
        }

        public override string Name
        {
            get { return "File.Print"; }
        }

        public override bool HasDefaultHandler
        {
            get { return false; }
        }
    }


}
