using System.Drawing;

namespace draraLix.ApplicationFramework4.Face
{
  /// <summary>
  /// Contains the size of the various icon types.
  /// </summary>
  public interface IFaceMetrics
  {
    #region Properties

    /// <summary>
    /// Pixel size expected for large icons, such as IIconProvider.LargeIcon.
    /// </summary>
    Size LargeIconSize { get; }

    Size SmallIconSize { get; }

    #endregion
  }
}
