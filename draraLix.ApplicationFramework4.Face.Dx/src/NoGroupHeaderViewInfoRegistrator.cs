using DevExpress.XtraNavBar;
using DevExpress.XtraNavBar.ViewInfo;

namespace draraLix.ApplicationFramework4.Face.Dx
{
    /// <summary>
    /// The skinned navigation pane view without group headers: the settings window lists its pages
    /// in one group that needs no caption.
    /// </summary>
    internal class NoGroupHeaderViewInfoRegistrator : SkinNavigationPaneViewInfoRegistrator
    {
        public override bool ShowGroupCaption(NavBarGroup group)
        {
            return false;
        }
    }
}
