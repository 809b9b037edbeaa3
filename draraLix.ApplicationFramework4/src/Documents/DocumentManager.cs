/*
 * Manages an application's open documents, its registered document types, a recent-documents list
 * and the save-and-close step when the application exits. Opening and creating go through
 * SDICloseActiveDocument, a document-type probe or factory, the DocumentCollection and
 * SDIActivateDocument. The collection then calls back into DocumentList_Add and
 * DocumentList_Remove, and documents call Document_Activate, Document_Close and Document_Saved,
 * which keep _activeDocument, the MRU list and the manager events in step. Two capability flags
 * choose single- or multi-document behaviour and become fixed once the manager first reads them.
 * On exit, modified documents are gathered into a tree of SaveDocumentInfo, offered to the user,
 * saved children first, and then every document is closed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using draraLix.ApplicationFramework4.Configuration;
using draraLix.ApplicationFramework4.Face;
using draraLix.ApplicationFramework4.Resources;
using draraLix.ComponentModel;

namespace draraLix.ApplicationFramework4.Documents
{

  public class DocumentManager : IServiceRegistry, IServiceProvider
  {
    /// <summary>
    /// Exposed internally so document and controller code can reach the framework; it is also
    /// handed to every OpenDocumentController this class creates.
    /// </summary>
    internal IAppFramework _appFramework;

    #region Capabilities
    /// <summary>
    /// Bit flags stored in _capabilities; All is the mask used to pin both flags at once.
    /// </summary>
    private enum Capability : uint
    {
      MDI = 1,
      Hierarchy = 2,
      All = MDI | Hierarchy
    }

    /// <summary>
    /// _capabilities holds the chosen values and _capabilitiesSet marks which flags may no longer
    /// be changed; a flag never set reads as false.
    /// </summary>
    private uint _capabilities;
    private uint _capabilitiesSet;

    public bool SupportsMultipleDocuments
    {
      get { return GetCapability(Capability.MDI); }
      set { SetCapability(Capability.MDI, value); }
    }

    public bool SupportsDocumentHierarchy
    {
      get { return GetCapability(Capability.Hierarchy); }
      set { SetCapability(Capability.Hierarchy, value); }
    }

    /// <summary>
    /// Pins every capability, not only the one asked for, so after the first internal read both
    /// SupportsMultipleDocuments and SupportsDocumentHierarchy throw on set.
    /// </summary>
    private bool GetCapabilityAndPin(Capability capability)
    {
      _capabilitiesSet |= (uint)Capability.All;
      return (_capabilities & (uint)capability) != 0;
    }

    private bool GetCapability(Capability capability)
    {
      return (_capabilities & (uint)capability) != 0;
    }

    /// <summary>
    /// Each capability can be assigned once, and only before it is pinned; a second assignment
    /// throws InvalidOperationException even if the value is the same.
    /// </summary>
    private void SetCapability(Capability capability, bool value)
    {
      if ((_capabilitiesSet & (uint)capability) != 0)
      {
        throw new InvalidOperationException();
      }

      _capabilitiesSet |= (uint)capability;

      if (value)
      {
        _capabilities |= (uint)capability;
      }
      else
      {
        _capabilities &= ~(uint)capability;
      }
    }

    #endregion 

    #region Documents

    private Document _activeDocument;
    public Document ActiveDocument { get { return _activeDocument; } }

    private DocumentCollection _documents;
    public DocumentCollection Documents { get { return _documents; } }

    #endregion 

    #region Document Types

    private List<IDocumentType> _documentTypes;
    public IList<IDocumentType> DocumentTypes { get { return _documentTypes; } }

    private IDocumentType _defaultDocumentType;
    /// <summary>
    /// Falls back lazily to the first registered type, so setting null makes the next get return
    /// DocumentTypes[0] again, or null when no types are registered.
    /// </summary>
    public IDocumentType DefaultDocumentType
    {
      get
      {
        if (_defaultDocumentType == null)
        {
          _defaultDocumentType = _documentTypes != null && _documentTypes.Count > 0 ? _documentTypes[0] : null;
        }

        return _defaultDocumentType;
      }

      set
      {
        if (_defaultDocumentType != value)
        {
          _defaultDocumentType = value;
        }
      }
    }
    #endregion 

    #region Recent Documents

    private MruList _mruList;
    public MruList MruList
    {
      get { return _mruList; }
    }
    #endregion 

    #region Document Type Context
    /// <summary>
    /// Per-type bag of arbitrary key/value data, keyed first by the Type passed in and then by the
    /// caller's key.
    /// </summary>
    private Dictionary<Type, Dictionary<object, object>> _documentTypeContext;

    #endregion
    
    #region Open Documents

    public Document OpenDocument()
    {
      return OpenDocument(true);
    }

    /// <summary>
    /// Builds a default controller whose ActivateDocument flag is passed to SDIActivateDocument
    /// after a successful open.
    /// </summary>
    public Document OpenDocument(bool activate)
    {
      var controller = new OpenDocumentController(_appFramework);
      controller.ActivateDocument = activate;
      return OpenDocument(controller);
    }

    /// <summary>
    /// The controller picks the location, for example through a file dialog, and the same
    /// controller then decides which types to try.
    /// </summary>
    public Document OpenDocument(OpenDocumentController controller)
    {
      string location = controller.SelectDocumentLocation();
      return OpenDocument(location, controller);
    }

    /// <summary>
    /// Each type adds a "Title (pattern)|pattern" pair, joined by "|"; a type titled Text with
    /// filter *.txt gives "Text (*.txt)|*.txt". With no types and no all-files entry the result is
    /// an empty string.
    /// </summary>
    public static string BuildFileFilter(IEnumerable<IDocumentType> docTypes, bool addAllFilesFilter)
    {
      var sb = new StringBuilder();
      foreach (var docType in docTypes)
      {
        if (sb.Length > 0)
        {
          sb.Append("|");
        }
        sb.AppendFormat("{0} ({1})|{1}", docType.Title, docType.FileFilter);
      }
      if (addAllFilesFilter)
      {
        if (sb.Length > 0)
        {
          sb.Append("|");
        }
        sb.Append(Messages.DocumentManager_AllFilesFilter);
      }
      return sb.ToString();
    }

    public static string BuildFileFilter(IDocumentType docType, bool addAllFilesFilter)
    {
      return BuildFileFilter(new IDocumentType[] { docType }, addAllFilesFilter);
    }

    /// <summary>
    /// Maps the default type to a one-based dialog filter index. For "Text (*.txt)|*.txt|Image
    /// (*.png)|*.png" and a default filter of *.png, the stripped list is [Text (txt), txt, Image
    /// (png), png]; "png" is found at 3, and (3+1)/2 gives 2.
    /// </summary>
    internal int GetFilterIndex(string fileFilter)
    {
      if (DefaultDocumentType != null)
      {
        var fileFilters = fileFilter.Replace("*.", string.Empty).Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries).ToList();
        var currentFilter = DefaultDocumentType.FileFilter.Replace("*.", string.Empty).Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
        if (currentFilter.Count() > 0 && fileFilters.Count > 0)
        {
          var index = fileFilters.IndexOf(currentFilter[0]);
          // An index of 0 or -1, meaning not found, falls through to the first filter.
          if (index > 0)
          {
            return (index + 1) / 2;
          }
        }
      }
      return 1;
    }

    public Document OpenDocument(string location)
    {
      return OpenDocument(location, new OpenDocumentController(_appFramework));
    }

    /// <summary>
    /// Each candidate type is asked in turn whether it can open the location; the first one that
    /// accepts and yields a document is used, and the others are not tried.
    /// </summary>
    public Document OpenDocument(string location, OpenDocumentController controller)
    {
      // Close the open document first --this minimizes the memory footprint.
      SDICloseActiveDocument();

      // A partly loaded document that CanOpenDocument may create and pass on to later types, so
      // the file need not be read again for each probe.
      Document hintDocument = null;

      var testTypes = controller.GetTestDocumentTypes();
      try
      {
        foreach (var docType in testTypes)
        {
          var prevHintDocument = hintDocument;
          bool canOpen = controller.CanOpenDocument(docType, location, ref hintDocument);

          // Dispose the hint document from previous iteration
          // The hintDocument could have been changed by the CanOpenDocument call.
          if (prevHintDocument != hintDocument)
          {
            BaseDocumentType.DisposeHintDocument(prevHintDocument);
          }

          if (canOpen)
          {
            // Handle open failure.
            Document doc;
            try
            {
              // On failure the controller picks one of three outcomes: rethrow, try the next type,
              // or give up with null.
              doc = controller.OpenDocument(docType, location, hintDocument);
            }
            catch (System.Exception ex)
            {
              OpenDocumentController.ExceptionHandler handling = controller.HandleException(ex);
              if (handling == OpenDocumentController.ExceptionHandler.Throw)
                throw;
              else if (handling == OpenDocumentController.ExceptionHandler.Continue)
                continue;
              else
              {
                //Open has failed, so no document has been opened (!close , ?error)
                return null;
              }
            }

            // A null document means the type declined after all; the controller decides whether
            // later types still get a try.
            if (doc == null)
            {
              if (controller.ContinueOnNullDocument)
                continue;
              else
                return null;
            }

            // Adding to _documents triggers DocumentList_Add, which sets the document's manager
            // and raises DocumentOpened before activation.
            if (controller.CanAddToDocumentList(doc))
            {
              _documents.Add(doc);
              SDIActivateDocument(doc, controller.ActivateDocument);
            }

            if (controller.CanInsertToMruList(doc))
            {
              _mruList.InsertDocument(doc);
            }

            return doc;
          }
        }
      }
      catch (System.OperationCanceledException)
      {
        throw;
      }
      catch (DocumentManagerException)
      {
        throw;
      }
      catch (System.Exception ex)
      {
        throw new DocumentManagerException(Messages.DocumentManager_OpenFailed, ex);
      }
      finally
      {
        // Runs on every exit path, including the returns inside the loop, so the last hint
        // document is always passed for disposal.
        BaseDocumentType.DisposeHintDocument(hintDocument);
      }

      // Reached only when no test type accepted the location; the controller decides the result.
      return controller.DocumentTypeUnhandled();
    }

    #endregion 

    #region Create New Document

    public Document CreateNewDocument(bool activate = true)
    {
      var docType = SelectNewDocumentType();

      return CreateNewDocument(docType, activate);
    }

    /// <summary>
    /// Picks the first registered type that has the CanCreate flag, in registration order.
    /// </summary>
    private IDocumentType SelectNewDocumentType()
    {
      foreach (IDocumentType docType in _documentTypes)
      {
        if ((docType.Capabilities & DocumentTypeCapabilities.CanCreate) != 0)
        {
          return docType;
        }
      }

      throw new InvalidOperationException(Messages.DocumentManager_NoTypeToCreate);
    }


    public Document CreateNewDocument(IDocumentType docType, bool activate = true)
    {
      // Checked before the active document is closed, so a type that cannot create leaves the
      // current document open.
      if ((docType.Capabilities & DocumentTypeCapabilities.CanCreate) == 0)
      {
        throw new NotSupportedException(string.Format(Messages.DocumentManager_CannotCreate, docType.Title));
      }

      // Close the open document first --this minimizes the memory footprint.
      SDICloseActiveDocument();

      Document doc = docType.CreateNewDocument();
      _documents.Add(doc);
      SDIActivateDocument(doc, activate);
      return doc;
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Only in single-document mode: the current document is closed before another one replaces it.
    /// This read also pins the capabilities.
    /// </summary>
    private void SDICloseActiveDocument()
    {
      if (!GetCapabilityAndPin(Capability.MDI))
      {
        if (_activeDocument != null)
        {
          _activeDocument.Close();
        }
      }
    }

    /// <summary>
    /// In single-document mode the new document is always activated, whatever the caller asked; in
    /// MDI mode only when activate is true.
    /// </summary>
    private void SDIActivateDocument(Document doc, bool activate)
    {
      if (activate || !GetCapability(Capability.MDI))
      {
        doc.Activate();
      }
    }

    /// <summary>
    /// Shows a save dialog listing every type that can save the document and returns the chosen
    /// path along with the chosen type. Cancelling throws OperationCanceledException, which
    /// AppFramework_Exiting turns into a cancelled exit.
    /// </summary>
    internal string SelectSaveFileName(Document doc, out IDocumentType documentType)
    {
      using (var dlg = new SaveFileDialog())
      {
        int filterIndex;
        IList<IDocumentType> docTypes = GetDocumentTypesForSave(doc, out filterIndex);

        if (docTypes.Count == 0)
        {
          throw new NotSupportedException(Messages.DocumentManager_NoTypeToSave);
        }

        dlg.Title = Messages.DocumentManager_SaveFileDialog_Title;
        dlg.Filter = BuildFileFilter(docTypes, false);
        dlg.FilterIndex = filterIndex;

        // Starts from the saved path when the document has one; a new document offers its title as
        // the file name.
        if (doc.Location != null)
        {
          dlg.FileName = doc.Location;
        }
        else
        {
          dlg.FileName = doc.Title;
        }

        DialogResult dlgResult = dlg.ShowDialog();
        if (dlgResult == DialogResult.OK)
        {
          // The dialog's filter index is one-based.
          documentType = docTypes[System.Math.Max(dlg.FilterIndex - 1, 0)];
          return dlg.FileName;
        }
      }

      throw new System.OperationCanceledException();
    }

    /// <summary>
    /// The document's own type comes first when it has CanSave, so it is the first filter in the
    /// dialog; each other registered type is added if CanSaveDocument accepts this document.
    /// </summary>
    private IList<IDocumentType> GetDocumentTypesForSave(draraLix.ApplicationFramework4.Documents.Document doc, out int filterIndex)
    {
      var argDocTypes = new List<IDocumentType>();

      // Put the document type of the saving doc to the first.
      IDocumentType docType = doc.DocumentType;
      if ((docType.Capabilities & DocumentTypeCapabilities.CanSave) != 0)
      {
        argDocTypes.Add(docType);
      }

      for (int i = 0; i < _documentTypes.Count; ++i)
      {
        IDocumentType checkDocType = _documentTypes[i];

        // Skips the document's own type so it is never listed twice.
        if (object.Equals(docType, checkDocType))
          continue;

        if (checkDocType.CanSaveDocument(doc))
        {
          argDocTypes.Add(checkDocType);
        }
      }

      filterIndex = 0;
      return argDocTypes;
    }


    #endregion


    #region Manager Events

    public event EventHandler<DocumentChangeEventArgs> ActiveDocumentChanged;

    /// <summary>
    /// Handlers are checked for null before raising, so an event without subscribers is simply
    /// skipped; the same pattern is used by the other raisers below.
    /// </summary>
    private void OnActiveDocumentChanged(DocumentChangeEventArgs args)
    {
      if (ActiveDocumentChanged != null)
      {
        ActiveDocumentChanged(this, args);
      }
    }

    public event EventHandler ActiveDocumentTitleChanged;

    private void OnActiveDocumentTitleChanged()
    {
      if (ActiveDocumentTitleChanged != null)
      {
        ActiveDocumentTitleChanged(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Subscribed only to the currently active document, so title changes of inactive documents do
    /// not raise ActiveDocumentTitleChanged.
    /// </summary>
    void ActiveDocument_TitleChanged(object sender, EventArgs e)
    {
      OnActiveDocumentTitleChanged();
    }

    public event EventHandler<DocumentEventArgs> DocumentOpened;

    private void OnDocumentOpened(DocumentEventArgs args)
    {
      if (DocumentOpened != null)
      {
        DocumentOpened(this, args);
      }
    }

    public event EventHandler<DocumentEventArgs> DocumentClosed;

    private void OnDocumentClosed(DocumentEventArgs args)
    {
      if (DocumentClosed != null)
      {
        DocumentClosed(this, args);
      }
    }
    #endregion

    public DocumentTitleFormat DocumentTitleFormat
    {
      get { return _documentTitleFormat; }
      set { _documentTitleFormat = value; }
    }
    private DocumentTitleFormat _documentTitleFormat;

    /// <summary>
    /// Creates the collections empty and hooks the framework's Exiting event, so open documents are
    /// saved or closed when the application exits.
    /// </summary>
    public DocumentManager(IAppFramework appFramework)
    {
      _appFramework = appFramework;

      _documents = new DocumentCollection(this);
      _documentTypes = new List<IDocumentType>();
      _mruList = new MruList();
      _documentTypeContext = new Dictionary<Type, Dictionary<object, object>>();
      _appFramework.Exiting += new System.ComponentModel.CancelEventHandler(AppFramework_Exiting);
    }

    #region Document Events

    #region Close

    internal void Document_Close(Document document)
    {
      if (_documents.Contains(document))
      {
        _documents.Remove(document);
      }
    }
    #endregion


    #region Activate

    /// <summary>
    /// Passing null deactivates the current document and leaves none active.
    /// </summary>
    internal void Document_Activate(Document document)
    {
      if (_activeDocument != document)
      {
        // First deactivate the active document (if any)
        if (_activeDocument != null)
        {
          // The old document is unhooked and deactivated before _activeDocument changes, so its
          // handlers still see it as current.
          _activeDocument.TitleChanged -= ActiveDocument_TitleChanged;
          _activeDocument.OnDeactivated();
        }

        // Built before the field is overwritten so the event args carry both the new and the
        // previous document.
        var args = new DocumentChangeEventArgs(document, _activeDocument);

        _activeDocument = document;

        OnActiveDocumentChanged(args);
        OnActiveDocumentTitleChanged();

        // Activate the new document (if any)
        if (_activeDocument != null)
        {
          // The new document is told it is active after the change events have fired, and only
          // then is its title tracked.
          _activeDocument.OnActivated();
          _activeDocument.TitleChanged += ActiveDocument_TitleChanged;
        }
      }
    }
    #endregion 

    #region Saved

    /// <summary>
    /// A saved document is inserted into, or moved to the front of, the recent list.
    /// </summary>
    internal void Document_Saved(Document document)
    {
      _mruList.InsertDocument(document);
    }

    #endregion
    #endregion

    #region DocumentList Events

    #region Remove

    /// <summary>
    /// Called when the collection removes a document: it drops active status first, then raises
    /// DocumentClosed, then detaches the manager.
    /// </summary>
    internal void DocumentList_Remove(Document document)
    {
      if (_activeDocument == document)
      {
        Document_Activate(null);
      }

      OnDocumentClosed(new DocumentEventArgs(document));
      document.DocumentManager = null;
    }
    #endregion

    #region Add

    internal void DocumentList_Add(Document document)
    {
      // Validation runs before the document is attached and the opened event fires; it pins the
      // capabilities.
      ValidateDocument(document);
      document.DocumentManager = this;
      OnDocumentOpened(new DocumentEventArgs(document));
    }
    #endregion 

    #endregion

    #region Save / Close Documents on Exit

    [Flags]
    private enum SaveSelectionOptions
    {
      HonorIsModified = 0x01,
      HonorCapability = 0x02,
      Default = HonorIsModified | HonorCapability,
    }

    /// <summary>
    /// Cancel or Abort in the prompt stops the exit; Yes or OK saves the listed documents; any
    /// other answer, such as No, closes them without saving.
    /// </summary>
    private void AppFramework_Exiting(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // Save Documents

      IList<SaveDocumentInfo> saveList = GetDocumentsToSave(SaveSelectionOptions.Default);

      if (saveList.Count > 0)
      {
        DialogResult result = AskForSaveDocuments(saveList);
        if (result == DialogResult.Cancel || result == DialogResult.Abort)
        {
          // user cancelled the exit process
          e.Cancel = true;
        }
        else if (result == DialogResult.Yes || result == DialogResult.OK)
        {
          try
          {
            SaveDocuments(saveList);
          }
          catch (OperationCanceledException)
          {
            // A save cancelled part way, for example in the save dialog, also stops the exit, and
            // no documents are closed.
            e.Cancel = true;
          }
        }
      }

      if (!e.Cancel)
      {
        CloseAllDocuments();
      }
    }

    /// <summary>
    /// Builds a tree mirroring the document hierarchy. A document gets an entry if it is modified
    /// and its type can save, or if any of its descendants needs saving. A parent that only has
    /// such descendants gets a placeholder whose Save is null.
    /// </summary>
    private static void GetDocumentsToSave(IList<Document> documents, IList<SaveDocumentInfo> saveDocuments, SaveSelectionOptions selection)
    {
      for (int i = 0; i < documents.Count; ++i)
      {
        var doc = documents[i];

        SaveDocumentInfo saveInfo = null;
        if (doc.IsModified
          && (doc.DocumentType.Capabilities & DocumentTypeCapabilities.CanSave) != 0)
        {
          saveInfo = new SaveDocumentInfo(doc);
        }

        if (doc.ChildDocuments != null && doc.ChildDocuments.Count > 0)
        {
          if (saveInfo == null)
          {
            saveInfo = new SaveDocumentInfo(doc);
            saveInfo.Save = null;
          }

          GetDocumentsToSave(doc.ChildDocuments, saveInfo.ChildDocuments, selection);

          // A placeholder whose children needed nothing is dropped, so branches with no pending
          // saves do not appear.
          if (saveInfo.ChildDocuments.Count == 0)
          {
            if (saveInfo.Save == null)
              saveInfo = null;
          }
        }

        if (saveInfo != null)
        {
          saveDocuments.Add(saveInfo);
        }
      }
    }

    private IList<SaveDocumentInfo> GetDocumentsToSave(SaveSelectionOptions selection)
    {
      var saveDocuments = new List<SaveDocumentInfo>();
      GetDocumentsToSave(_documents, saveDocuments, selection);
      return saveDocuments;
    }

    /// <summary>
    /// Lists every descendant of the given documents before the documents themselves, depth first,
    /// so children come ahead of their parents. A null child collection contributes nothing.
    /// </summary>
    private static IEnumerable<Document> GetAllDocuments(IEnumerable<Document> documents)
    {
      if (documents == null)
      {
        return new Document[0]; 
      }

      return documents.SelectMany(doc => GetAllDocuments(doc.ChildDocuments)).Concat(documents);
    }

    private void CloseAllDocuments()
    {
      var allDocuments = GetAllDocuments(_documents);
      // Evaluates the lazy query once, so the loop walks a fixed snapshot rather than collections
      // that closing may change.
      allDocuments = allDocuments.ToList(); // copy the list
      foreach (var doc in allDocuments)
      {
        // Closed with false, after the save step in AppFramework_Exiting has already run.
        doc.Close(false);
      }
    }

    /// <summary>
    /// Children are saved before their parent. Placeholder entries (Save null) and entries the user
    /// unticked (Save false) are not saved themselves.
    /// </summary>
    private void SaveDocuments(IList<SaveDocumentInfo> saveList)
    {
      for (int i = 0; i < saveList.Count; ++i)
      {
        var saveInfo = saveList[i];

        if (saveInfo.HasChildren)
        {
          SaveDocuments(saveInfo.ChildDocuments);
        }

        if (saveInfo.Save != null)
        {
          if (saveInfo.Save == true)
          {
            saveInfo.Document.Save();
          }
        }
      }
    }

    /// <summary>
    /// Saves every modified, savable document without asking the user.
    /// </summary>
    public void SaveAllDocuments()
    {
      var saveList = GetDocumentsToSave(SaveSelectionOptions.Default);
      SaveDocuments(saveList);
    }

    private ISaveDocumentDialog _saveDocumentDialog;

    /// <summary>
    /// A dialog registered through IServiceRegistry takes precedence over a Face that implements
    /// ISaveDocumentDialog; otherwise a single document gets a Yes/No/Cancel message box.
    /// </summary>
    private DialogResult AskForSaveDocuments(IList<SaveDocumentInfo> saveList)
    {
      DialogResult dlgResult;
      ISaveDocumentDialog dlg = _saveDocumentDialog ?? (_appFramework.Face as ISaveDocumentDialog);

      if (dlg != null)
      {
        var options = new SaveDocumentDialogOptions();
        // The dialog is told the current capability values without pinning them.
        options.MultipleDocuments = GetCapability(Capability.MDI);
        options.Hierarchy = GetCapability(Capability.Hierarchy);
        dlgResult = dlg.ShowSaveDocumentDialog(saveList, options);
      }
      else if (saveList.Count == 1)
      {
        dlgResult = _appFramework.Face.ShowMessageBox(String.Format(Messages.Document_SaveChanges, saveList[0].Document.Title),
          null, MessageBoxButtons.YesNoCancel);
      }
      else
      {
        throw new NotImplementedException();
      }

      return dlgResult;
    }

    /// <summary>
    /// Wraps one document in a one-entry save list so the same prompt logic is used.
    /// </summary>
    internal DialogResult AskForSaveDocument(Document document)
    {
      return AskForSaveDocuments(new[] { new SaveDocumentInfo(document) });
    }

    #endregion 

    #region Validation

    /// <summary>
    /// Reading the Hierarchy flag here pins both capabilities, so once a document has been added
    /// neither can be changed.
    /// </summary>
    private void ValidateDocument(Document document)
    {
      if (!GetCapabilityAndPin(DocumentManager.Capability.Hierarchy))
      {
        if (document.ParentDocument == null)
        {
          var docColl = document.ChildDocuments;
        }
      }
    }

    #endregion

    /// <summary>
    /// Also used by MruList as the configuration section name for the recent-documents entries.
    /// </summary>
    public static string DOCUMENT_MANAGER_SECTION_NAME = "DocumentManager";

    /// <summary>
    /// Connects the MRU list to configuration load and save; until this is called the recent list
    /// is neither restored nor persisted.
    /// </summary>
    public void Initialize()
    {
      _appFramework.ConfigurationManager.LoadingConfiguration += _mruList.ConfigurationManager_LoadingConfiguration;
      _appFramework.ConfigurationManager.SavingConfiguration += _mruList.ConfigurationManager_SavingConfiguration;
    }

    /// <summary>
    /// Gets the context info for a document type
    /// </summary>
    /// <param name="docType">Context class which is using this methods</param>
    /// <param name="contextKey">Key which is used to store and retrieve the context data</param>
    /// <returns>Context info. Null if no context is available</returns>
    public object GetDocumentTypeContext(Type docType, object contextKey)
    {
      // Any lookup failure, such as an unknown type or key, is turned into a null result instead
      // of an exception.
      try
      {
        return _documentTypeContext[docType][contextKey];
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Sets the context info for a document type
    /// </summary>
    /// <param name="docType">Context class to store</param>
    /// <param name="contextKey">Key which is used to store and retrieve the context data</param>
    /// <param name="contextValue">Context data to store</param>
    public void SetDocumentTypeContext(Type docType, object contextKey, object contextValue)
    {
      // Overwrites an existing key, adds a new key to a known type, or creates the type's
      // dictionary on first use.
      if (_documentTypeContext.ContainsKey(docType))
      {
        var data = _documentTypeContext[docType];
        if (data.ContainsKey(contextKey))
        {
          data[contextKey] = contextValue;
          return;
        }
        else
        {
          data.Add(contextKey, contextValue);
          return;
        }
      }
      var newData = new Dictionary<object, object>();
      newData.Add(contextKey, contextValue);
      _documentTypeContext.Add(docType, newData);
    }

    /// <summary>
    /// Gets a document type without generics parameters
    /// </summary>
    /// <param name="t">Type of the documenttype</param>
    /// <returns>Returns the document type instance</returns>
    public IDocumentType GetDocumentType(Type t)
    {
      // Matches the exact runtime type only, so a subclass of t is not returned; the first match
      // in registration order wins.
      foreach (var item in this.DocumentTypes)
      {
        if (item.GetType() == t)
        {
          return item;
        }
      }
      return null;
    }

    /// <summary>
    /// Gets the document type instance of a specified type
    /// </summary>
    /// <typeparam name="T">Type of the document type to retrieve</typeparam>
    /// <returns>Returns the document type instance</returns>
    public T GetDocumentType<T>() where T:class,IDocumentType
    {
      foreach (var item in this.DocumentTypes)
      {
        // Uses the same exact-type test as the non-generic overload, so a derived type registered
        // instead of T yields null.
        if (item.GetType() == typeof(T))
        {
          return (T)item;
        }
      }
      return null;
    }

    /// <summary>
    /// Only ISaveDocumentDialog is handled; registering any other type does nothing.
    /// </summary>
    void IServiceRegistry.RegisterService(Type type, object service)
    {
      if (type == typeof(ISaveDocumentDialog))
      {
        _saveDocumentDialog = (ISaveDocumentDialog)service;
      }
    }

    void IServiceRegistry.UnregisterService(Type type)
    {
      if (type == typeof(ISaveDocumentDialog))
      {
        _saveDocumentDialog = null;
      }
    }

    /// <summary>
    /// Returns the registered save dialog, or null for any other service type or when none is
    /// registered.
    /// </summary>
    object IServiceProvider.GetService(Type serviceType)
    {
      object result = null;

      if (serviceType == typeof(ISaveDocumentDialog))
      {
        result = _saveDocumentDialog;
      }

      return result;
    }
  }
}
