using draraLix.ApplicationFramework4.Commands;
using draraLix.ApplicationFramework4.Documents;
namespace draraLix.ApplicationFramework4.Face
{
  #region CommandControl enumeration

  /// <summary>
  /// Specifies the type of control that should be used to display the
  /// command.
  /// </summary>
  public enum CommandControl
  {
    /// <summary>
    /// Specifies a push button, which is executed when pressed.
    /// </summary>
    Button,

    /// <summary>
    /// Specifies a check box, which displays whether a
    /// toggle command is checked.
    /// </summary>
    CheckBox,

    /// <summary>
    /// Specifies a combo box, which can be populated with the items
    /// from an <see cref="IItemCollectionCommand"/>.
    /// </summary>
    ComboBox,

    /// <summary>
    /// Opens a drop-down list of further commands.
    /// </summary>
    DropDownButton,

    /// <summary>
    /// Specifies a spinner, which can be used to change the value
    /// of a command implementing <see cref="IValueCommand&lt;T&gt;"/>.
    /// </summary>
    Spinner,

    /// <summary>
    /// A button that runs the command and also has a drop-down part.
    /// </summary>
    SplitButton,

    ToggleButton,

    DropDownGallery,

    InRibbonGallery,

    /// <summary>
    /// The spinner under its full name.
    /// </summary>
    UpDownSpinner = Spinner,

    /// <summary>
    /// Flag bit: a separator is shown before the control.
    /// </summary>
    BeginGroup = 0x00010000,

    /// <summary>
    /// Keeps the control kind, dropping the BeginGroup flag and the
    /// <see cref="RibbonCommandControlStyle"/> bits.
    /// </summary>
    Mask = 0x0000FFFF
  }


  #endregion

  #region CommandLinkCollection Interface

  /// <summary>
  /// Acts as a hook itself, so it presumably combines the commands of the hooks registered with it.
  /// </summary>
  public interface IContextMenuService : IContextMenuHook
  {
    #region Operations

    void RegisterHook(IContextMenuHook hook);
    void UnregisterHook(IContextMenuHook hook);

    #endregion
  }

  public interface IContextMenuHook
  {
    #region Operations

    /// <summary>
    /// Returns the commands contributed for the clicked target.
    /// </summary>
    CommandLinkCollection GetCommands(object target);

    #endregion
  }

  public interface IContextMenuProvider
  {
    #region Properties

    CommandLinkCollection Commands { get; }

    #endregion
  }

  public interface ICommandLinkFactory
  {
    #region Operations

    /// <summary>
    /// Builds a link derived from the given one.
    /// </summary>
    CommandLink CreateCommandLink(CommandLink link);

    #endregion
  }

  #endregion  
}
