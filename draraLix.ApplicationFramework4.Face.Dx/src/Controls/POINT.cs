/*
 * Holds an x and y integer pair, used for ShowHelp's mouse position.
 */
namespace draraLix.ApplicationFramework4.Face.Dx.Controls
{
    internal struct POINT
    {
        public int x;
        public int y;
    }
}
