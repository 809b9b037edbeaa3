
/*
 * Saves a layout to a named file and restores it from one.
 */
namespace draraLix.ApplicationFramework4.Face.Dx
{
    public interface ILayoutFilePersistence
    {
        void SaveLayoutToFile(string fileName);

        void RestoreLayoutFromFile(string fileName);
    }
}
