/*
 * Sides on which a status bar control can be aligned.
 */
namespace draraLix.ApplicationFramework4.Face
{
  public enum StatusBarControlAlignment
  {
    Left,
    Right
  }
}
