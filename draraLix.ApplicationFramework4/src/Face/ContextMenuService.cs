using System.Collections.Generic;
using System.Windows.Forms;
using draraLix.ApplicationFramework4.Documents;
using draraLix.ApplicationFramework4.Resources;

namespace draraLix.ApplicationFramework4.Face
{
  public interface IControlOwner
  {
    /// <summary>
    /// Typed as object so the UI toolkit is not fixed by this interface.
    /// </summary>
    object Control
    {
      get;
    }
  }

  public interface IWindow : IControlOwner
  {
    #region Properties

    /// <summary>
    /// Initial docking of the window.
    /// </summary>
    WindowDocking Docking { get; }

    #endregion

    #region Properties

    string Title { get; }

    #endregion

  }

  /// <summary>
  /// Wraps any control, e.g. a status bar item, so it can be handed where an
  /// <see cref="IControlOwner"/> is expected.
  /// </summary>
  public class ControlOwner : IControlOwner
  {
    private readonly object _control;

    public ControlOwner(object control)
    {
      _control = control;
    }

    public object Control
    {
      get { return _control; }
    }
  }

  /// <summary>
  /// The framework's context menu service: the commands for a target are the commands of all
  /// registered hooks, merged in registration order.
  /// </summary>
  public class ContextMenuService : IContextMenuService
  {
    private readonly IAppFramework _appFramework;
    private readonly List<IContextMenuHook> _hooks = new List<IContextMenuHook>();

    public ContextMenuService(IAppFramework appFramework)
    {
      _appFramework = appFramework;
    }

    public void RegisterHook(IContextMenuHook hook)
    {
      _hooks.Add(hook);
    }

    public void UnregisterHook(IContextMenuHook hook)
    {
      _hooks.Remove(hook);
    }

    public CommandLinkCollection GetCommands(object target)
    {
      var commands = new CommandLinkCollection(_appFramework);
      foreach (var hook in _hooks)
      {
        var hookCommands = hook.GetCommands(target);
        if (hookCommands != null)
        {
          commands.Merge(hookCommands);
        }
      }
      return commands;
    }
  }
}
