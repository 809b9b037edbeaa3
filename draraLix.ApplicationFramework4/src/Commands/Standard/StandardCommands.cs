using System;
using System.Windows.Forms;

namespace draraLix.ApplicationFramework4.Commands.Standard
{
  /// <summary>
  /// The strings are matched exactly, so renaming one breaks lookup by name. Logon and logoff use
  /// the User prefix, not Application.
  /// </summary>
  public static class CommandName
  {
    #region Public Constants

    public const string ApplicationExit = "Application.Exit";
    public const string ApplicationLogoff = "User.Logoff";
    public const string ApplicationLogon = "User.Logon";
    public const string ApplicationLogonToggle = "User.LogonToggle";
    public const string ClipboardCopy = "Edit.Copy";
    public const string ClipboardCut = "Edit.Cut";
    public const string ClipboardPaste = "Edit.Paste";
    public const string EditDelete = "Edit.Delete";
    public const string EditRedo = "Edit.Redo";
    public const string EditSelectAll = "Edit.SelectAll";
    public const string EditUndo = "Edit.Undo";
    public const string EditRepeat = "Edit.Repeat";
    /// <summary>
    /// One command bound to both redo and repeat.
    /// </summary>
    public const string EditRedoOrRepeat = "Edit.RedoOrRepeat";
    public const string EditFind = "Edit.Find";
    public const string FileNew = "File.New";
    public const string FileOpen = "File.Open";
    public const string FileSave = "File.Save";
    public const string FileSaveAll = "File.SaveAll";
    public const string FileSaveAs = "File.SaveAs";
    public const string FilePrint = "File.Print";
    public const string HelpAbout = "Help.About";
    public const string HelpContext = "Help.Context";
    public const string HelpIndex = "Help.Index";
    public const string HelpToc = "Help.TOC";
    public const string HelpFind = "Help.Find";
    public const string HelpPopup = "Help.Popup";
    public const string ToolsOptions = "Tools.Options";
    #endregion
  }

  #region ISupportsClipboardOperations Interface

  /// <summary>
  /// Extends an ICommandTarget to provide clipboard functionality
  /// which is passed on to commands implementing the
  /// <see cref="ICutCommand"/>, <see cref="ICopyCommand"/> and
  /// <see cref="IPasteCommand"/> interfaces.
  /// </summary>
  public interface ISupportsClipboardOperations
  {
    #region Properties

    /// <summary>
    /// The Can properties gate the matching methods below.
    /// </summary>
    bool CanCut { get; }

    bool CanCopy { get; }

    bool CanPaste { get; }

    #endregion

    #region Methods

    void ClipboardCut();

    void ClipboardCopy();

    void ClipboardPaste();

    #endregion
  }

  #endregion

  #region ISupportsEditOperations Interface

  /// <summary>
  /// Extends an ICommandTarget to provide support for delete and find
  /// functionality which is passed on to commands implementing the
  /// <see cref="IDeleteCommand"/> or <see cref="IFindCommand"/> interfaces.
  /// </summary>
  public interface ISupportsEditOperations
  {
    #region Properties

    bool CanDelete { get; }

    bool CanFind { get; }

    #endregion

    #region Methods

    void EditDelete();

    void EditFind();

    #endregion
  }

  #endregion

  #region IContextHelpProvider Interface

  /// <summary>
  /// Extends an ICommandTarget to provide Windows Forms context
  /// help functionality that is passed on to commands implementing
  /// the <see cref="IContextHelpCommand"/> interface.
  /// </summary>
  public interface IContextHelpProvider
  {
    #region Methods

    /// <summary>
    /// Returns false when no context help is available; the out values are then meaningless.
    /// </summary>
    bool GetContextHelpParams(out HelpNavigator navigator, out string topic);

    #endregion
  }

  #endregion
}
