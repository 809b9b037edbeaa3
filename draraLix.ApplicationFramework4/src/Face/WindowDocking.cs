using System.Runtime.CompilerServices;
using draraLix.ApplicationFramework4;
using System.Windows.Forms;

namespace draraLix.ApplicationFramework4.Face
{
  /// <summary>
  /// Dock values attach a window to an edge, Anchor values pin it, and DockAsTab adds it as a tab.
  /// </summary>
  public enum WindowDocking
  {
    DockLeft,
    DockRight, 
    DockTop, 
    DockBottom,
    DockFill,
    DockFloat,

    AnchorLeft,
    AnchorRight,
    AnchorTop,
    AnchorBottom,
    AnchorFill,
    AnchorNone,
    DockAsTab,

    /// <summary>
    /// The face chooses where the window goes.
    /// </summary>
    Auto
  }
}
