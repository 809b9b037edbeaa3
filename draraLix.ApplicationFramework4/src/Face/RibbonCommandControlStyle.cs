using System;

namespace draraLix.ApplicationFramework4.Face
{
  /// <summary>
  /// Specifies the sizes in which a command control may be shown on the ribbon.
  /// </summary>
  [Flags]
  public enum RibbonCommandControlStyle
  {
    /// <summary>
    /// Zero means no size restriction is given.
    /// </summary>
    Default = 0,

    /// <summary>
    /// Only the top four bits are used, so the style can be combined with other values in the lower
    /// bits; Mask extracts it.
    /// </summary>
    Large = 0x10000000,

    SmallWithText = 0x20000000,

    SmallWithoutText = 0x40000000,

    Small = SmallWithText | SmallWithoutText,

    All = Large | Small,

    /// <summary>
    /// unchecked is needed because 0xF0000000 is out of range for int.
    /// </summary>
    Mask = unchecked((int)0xF0000000)
  }
}
