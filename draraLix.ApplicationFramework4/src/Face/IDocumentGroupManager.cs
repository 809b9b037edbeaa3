/*
 * Puts a window into a new oriented document group, or moves it between groups.
 */
namespace draraLix.ApplicationFramework4.Face
{
    public interface IDocumentGroupManager
    {
        bool CreateNewDocumentGroup(IWindow window, System.Windows.Forms.Orientation orientation);
        bool MoveToDocumentGroup(IWindow window, bool next);
    }
}
