/*
 * Property description panel that the framework can host as a window: it always docks at the
 * bottom, takes its title from localized messages, and returns itself as the control to place.
 */
using draraLix.ApplicationFramework4.Face;
using draraLix.ApplicationFramework4.Face.Dx.Resources;
using DevExpress.XtraEditors;
using DevExpress.XtraVerticalGrid;
using System.Windows.Forms;

namespace draraLix.ApplicationFramework4.Face.Dx
{
    public class DxPropertyDescriptor
        : PropertyDescriptionControl
        , IWindow
        , IControlOwner
    {
        #region IWindow Members

        public WindowDocking Docking
        {
            get { return WindowDocking.AnchorBottom; }
        }

        public string Title
        {
            get { return Messages.PropertyDescriptor_Title; }
        }

        public object Control
        {
            get { return this; }
        }

        #endregion
    }
}
