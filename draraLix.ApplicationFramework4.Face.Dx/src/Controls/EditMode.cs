/*
 * Lists three modes by name: EditExisting, EditNew and ViewOnly.
 */
namespace draraLix.ApplicationFramework4.Face.Dx.Controls
{
    public enum EditMode
    {
        EditExisting,
        EditNew,
        ViewOnly
    }
}
