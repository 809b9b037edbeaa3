using System.Drawing;

namespace draraLix.ApplicationFramework4.Face
{
  /// <summary>
  /// Provides a large and a small icon.
  /// </summary>
  public interface IIconProvider
  {
    #region Properties

    /// <summary>
    /// The sizes are given by IFaceMetrics.
    /// </summary>
    Image LargeIcon { get; }

    Image SmallIcon { get; }

    #endregion
  }
}
