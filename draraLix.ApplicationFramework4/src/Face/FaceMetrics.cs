/*
 * Icon sizes for a face, starting from the system's large and small icon sizes and changeable
 * afterwards.
 */
using System.Drawing;
using System.Windows.Forms;

namespace draraLix.ApplicationFramework4.Face
{
    public class FaceMetrics : IFaceMetrics
    {
        public Size LargeIconSize { get; set; }
        public Size SmallIconSize { get; set; }

        public FaceMetrics()
        {
            this.LargeIconSize = SystemInformation.IconSize;
            this.SmallIconSize = SystemInformation.SmallIconSize;
        }
    }
}
