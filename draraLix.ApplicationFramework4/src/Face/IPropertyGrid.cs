namespace draraLix.ApplicationFramework4.Face
{
  /// <summary>
  /// Represents a property grid window.
  /// </summary>
  public interface IPropertyGrid
  {
    #region Properties

    /// <summary>
    /// The object whose properties the grid shows; it is settable so the grid can be retargeted.
    /// </summary>
    object SelectedObject { get; set; }

    #endregion
  }
}
