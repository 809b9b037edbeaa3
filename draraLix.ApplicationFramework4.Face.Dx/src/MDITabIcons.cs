/*
 * Three choices for MDI tab icons, valued zero to two.
 */
namespace draraLix.ApplicationFramework4.Face.Dx
{
    public enum MDITabIcons
    {
        None = 0,
        UseFormIcon = 1,
        UseResizedSmallFormIcon = 2,
    }
}
