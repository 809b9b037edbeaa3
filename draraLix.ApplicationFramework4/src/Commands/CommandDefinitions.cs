using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace draraLix.ApplicationFramework4.Commands
{
  #region Command Interface

  /// <summary>
  /// A named action whose enabled state comes from Update and which is run with Execute.
  /// </summary>
  public interface ICommand
  {
    #region Properties

    string Name { get; }

    bool Enabled { get; }

    #endregion

    #region Methods

    /// <summary>
    /// Returns whether the command was carried out.
    /// </summary>
    bool Execute();

    /// <summary>
    /// Recomputes state such as Enabled; the return value reports whether it changed.
    /// </summary>
    bool Update();

    #endregion

    #region Events

    /// <summary>
    /// Handlers can set Handled to stop further processing.
    /// </summary>
    event HandledEventHandler Executed;

    event EventHandler Changed;

    #endregion
  }

  #endregion

  #region Visual Command Interface

  /// <summary>
  /// Represents a command with display properties.
  /// </summary>
  public interface IVisualCommand : ICommand
  {
    #region Properties

    Image LargeIcon { get; }

    Image SmallIcon { get; }

    string Title { get; }

    string Description { get; }

    string ToolTip { get; }

    string ToolTipTitle { get; }

    bool Visible { get; }
    
    /// <summary>
    /// A text to paint near the button: hint about this item
    /// </summary>
    string ShortcutText { get; }

    #endregion
  }

  #endregion

  #region IRibbonCommand Interface

  /// <summary>
  /// A command placed on a ribbon tab and group by name; both names are marked as never null.
  /// </summary>
  public interface IRibbonCommand : IVisualCommand
  {
    #region Properties

    Face.UIName/*!*/ RibbonTabName { get; }
    Face.UIName/*!*/ RibbonGroupName { get; }

    #endregion
  }

  #endregion


  #region IToggleCommand Interface

  /// <summary>
  /// Checked commands that share a GroupIndex behave as a group; AllowAllUnchecked controls whether
  /// the group may end up with none checked.
  /// </summary>
  public interface IToggleCommand
  {
    #region Properties

    bool Checked { get; set; }

    int GroupIndex { get; }

    bool AllowAllUnchecked { get; }

    #endregion
  }

  #endregion

  #region IValueCommand Interface

  /// <summary>
  /// A numeric value that moves by Delta between MinValue and MaxValue and is shown with
  /// FormatString.
  /// </summary>
  public interface IValueCommand<T> where T : struct
  {
    #region Properties

    T Value { get; set; }

    T MinValue { get; }

    T MaxValue { get; }

    T Delta { get; }

    string FormatString { get; }

    #endregion
  }

  #endregion

  #region ICommandLinkCollectionCommand Interface

  public interface ICommandLinkCollectionCommand
  {
    #region Properties

    Face.CommandLinkCollection/*!*/ CommandLinks { get; }

    #endregion
  }

  #endregion

  #region ICommandCollectionCommand Interface

  public interface ICommandCollectionCommand
  {
    #region Properties

    CommandCollection/*!*/ Commands { get; }

    #endregion
  }

  #endregion

  #region IItemCollectionCommand Interface

  /// <summary>
  /// Commands offering a list of items; Preview and CancelPreview let a selection be shown before
  /// it is committed.
  /// </summary>
  public interface IItemCollectionCommand
  {
    #region Properties

    IList<IItemCollectionItem>/*!*/ Items { get; }

    int SelectedIndex { get; }

    #endregion

    #region Methods

    void Preview();

    void CancelPreview();

    #endregion
  }

  public interface IItemCollectionItem
  {
    #region Properties

    string Title { get; }

    #endregion
  }

  #endregion

  #region ICommandSubstitution Interface

  [Flags]
  public enum SubstituteCommandAttributes
  {
    /// <summary>
    /// Specifies that no attributes are substituted. This allows to modify UI properties
    /// of a command without renaming the control in the UI.
    /// </summary>
    None = 0,

    /// <summary>
    /// Specifies that the routing of the command is substituted. Routing is performed
    /// by calling ExecuteCommand on the the ICommandTarget returned from the ICommandTargetLookup.
    /// </summary>
    Routing = 1,

    /// <summary>
    /// Specifies that the title of the command is substituted. The title is identified by
    /// IVisualCommand.Title.
    /// </summary>
    Title = 2,

    /// <summary>
    /// Specifies that the description of the command is substituted. The description is
    /// identified by IVisualCommand.Description.
    /// </summary>
    Description = 4,

    /// <summary>
    /// Specifies that the tool tip of the command is substituted. The tool tip is identified by
    /// IVisualCommand.ToolTip.
    /// </summary>
    ToolTip = 8,

    /// <summary>
    /// Specifies that the tool tip title of the command is substituted. The tool tip title is identified by
    /// IVisualCommand.ToolTipTitle.
    /// </summary>
    ToolTipTitle = 16,

    /// <summary>
    /// Specifies that the all text properties of the command are substituted.
    /// </summary>
    Texts = Title | Description | ToolTip | ToolTipTitle,

    /// <summary>
    /// Specifies that the icon properties of the command are substituted.
    /// </summary>
    Icons = 32,

    /// <summary>
    /// Specifies that the all attributes are substituted.
    /// </summary>
    All = -1
  }

  /// <summary>
  /// Lets a command stand in for SubstituteCommand; the flags choose which attributes are taken
  /// over.
  /// </summary>
  public interface ICommandSubstitution
  {
    #region Properties

    ICommand SubstituteCommand { get; set; }

    SubstituteCommandAttributes SubstituteAttributes { get; set; }

    #endregion
  }

  #endregion

  #region ICommandOrder Interface

  /// <summary>
  /// Ordering key for commands; how ties are handled is not defined here.
  /// </summary>
  public interface ICommandOrder
  {
    #region Properties

    int Order { get; }

    #endregion
  }

  #endregion

  #region ICommandTarget Interface

  /// <summary>
  /// Receives routed commands: HandlesCommand decides whether this target takes the command,
  /// UpdateCommand refreshes its state, and ExecuteCommand runs it.
  /// </summary>
  public interface ICommandTarget
  {
    #region Methods

    bool HandlesCommand(ICommand command);

    bool UpdateCommand(ICommand command);

    void ExecuteCommand(ICommand command);

    #endregion
  }

  /// <summary>
  /// Finds the target for a command; the substitution Routing flag uses it.
  /// </summary>
  public interface ICommandTargetLookup
  {
    #region Methods

    ICommandTarget LookupCommandTarget(ICommand command);

    #endregion
  }

  #endregion
}
