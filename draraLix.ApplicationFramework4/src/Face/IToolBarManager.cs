namespace draraLix.ApplicationFramework4.Face
{
  /// <summary>
  /// The tool bars of a face; a face without tool bars returns null for it.
  /// </summary>
  public interface IToolBarManager
  {
  }
}
