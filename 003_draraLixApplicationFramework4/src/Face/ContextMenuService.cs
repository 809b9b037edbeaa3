using System.Windows.Forms;
using draraLix.ApplicationFramework4.Documents;
using draraLix.ApplicationFramework4.Face.Standard;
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
}
