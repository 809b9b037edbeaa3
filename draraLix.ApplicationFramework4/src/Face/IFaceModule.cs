/*
 * A module with a large and a small image, the same pair IIconProvider declares, without
 * inheriting it.
 */
using System.Drawing;
using draraLix.ApplicationFramework4.Commands.Standard;
using draraLix.ApplicationFramework4.Documents;
using draraLix.ApplicationFramework4.Modules;
using draraLix.ApplicationFramework4.Security;

namespace draraLix.ApplicationFramework4.Face
{
  public interface IFaceModule : IModule
  {
    Image LargeIcon { get; }
    Image SmallIcon { get; }
  }
}
