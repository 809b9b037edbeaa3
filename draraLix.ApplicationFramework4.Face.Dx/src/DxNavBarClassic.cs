/*
 * Builds a navigation-pane side bar from the module list. Each module that implements IFaceModule
 * gets its own group, and that group holds a single link to an item showing the module title and
 * large icon. Clicking an item reads the module back from the item's Tag and calls Activate on it.
 * Modules that are not IFaceModule are skipped, and a null module manager only logs an error and
 * leaves the bar unconfigured and empty. The IWindow members let the face place the bar anchored
 * on the left with no title.
 */
using DevExpress.Utils;
using DevExpress.XtraNavBar;
using draraLix.ApplicationFramework4.Modules;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using log4net;

namespace draraLix.ApplicationFramework4.Face.Dx
{
    public class DxNavBarClassic : NavBarControl, IWindow
    {
        private ILog _log = LogManager.GetLogger(typeof(DxNavBarClassic));

        public DxNavBarClassic(ModuleManager moduleManager)
        {
            // With a null manager the constructor stops here, so none of the appearance settings
            // or groups below are applied.
            if (moduleManager == null)
            {
                _log.ErrorFormat(Resources.Messages.DxNavBar_NullModuleManager, "DxNavBarClassis");
                return;
            }

            base.LinkSelectionMode = LinkSelectionModeType.OneInGroupAndAllowAutoSelect;            
            this.Appearance.ItemDisabled.Options.UseTextOptions = true;
            this.Appearance.ItemDisabled.TextOptions.HAlignment = HorzAlignment.Center;
            this.Appearance.ItemDisabled.TextOptions.WordWrap = WordWrap.NoWrap;
            this.Appearance.ItemHotTracked.Options.UseTextOptions = true;
            this.Appearance.ItemHotTracked.TextOptions.HAlignment = HorzAlignment.Center;
            this.Appearance.ItemHotTracked.TextOptions.WordWrap = WordWrap.NoWrap;
            this.Appearance.ItemPressed.Options.UseTextOptions = true;
            this.Appearance.ItemPressed.TextOptions.HAlignment = HorzAlignment.Center;
            this.Appearance.ItemPressed.TextOptions.WordWrap = WordWrap.NoWrap;            
            this.ContentButtonHint = null;
            this.Dock = DockStyle.Fill;
            this.OptionsNavPane.ExpandedWidth = 172;
            this.PaintStyleKind = NavBarViewKind.NavigationPane;
            this.Size = new Size(172, 352);
            this.StoreDefaultPaintStyleName = true;

            List<NavBarItem> items = new List<NavBarItem>();
            List<NavBarGroup> groups = new List<NavBarGroup>();

            // Items and groups are collected first and added to the control in one batch after the
            // loop. Their order follows the order of moduleManager.Modules.
            foreach (IModule module in moduleManager.Modules)
            {
                IFaceModule iface = module as IFaceModule;
                if (iface != null)
                {
                    string moduleTitle = module.Title;
                    Image moduleImage = iface.LargeIcon;

                    NavBarItem nvi = new NavBarItem();
                    nvi.Caption = moduleTitle;
                    // The click handler relies on Tag holding the IFaceModule, so it must be set
                    // on every item.
                    nvi.Tag = iface;
                    nvi.LargeImage = moduleImage;
                    nvi.LinkClicked += new NavBarLinkEventHandler(ActivateModulClicked);
                    items.Add(nvi);

                    NavBarGroup nvg = new NavBarGroup();
                    nvg.Caption = moduleTitle;
                    nvg.GroupCaptionUseImage = NavBarImage.Large;
                    nvg.GroupStyle = NavBarGroupStyle.LargeIconsText;
                    nvg.ItemLinks.AddRange(new NavBarItemLink[] { new NavBarItemLink(nvi) });
                    groups.Add(nvg);
                }
            }

            NavBarItem[] itemsArray = new NavBarItem[items.Count];
            int j = 0;
            foreach (NavBarItem item in items)
            {
                itemsArray[j] = item;
                j++;
            }

            NavBarGroup[] groupsArray = new NavBarGroup[groups.Count];
            j = 0;
            // The first group in module order is expanded and made the active group. With no face
            // modules the loop body never runs and no group is active.
            foreach (NavBarGroup group in groups)
            {
                if (j == 0)
                {
                    group.Expanded = true;
                    this.ActiveGroup = group;
                }
                groupsArray[j] = group;
                j++;
            }

            // Groups go in before the item array, but the links inside them already point to these
            // items.
            this.Groups.AddRange(groupsArray);
            this.Items.AddRange(itemsArray);
        }

        /// <summary>
        /// Casts the clicked link's item Tag back to IFaceModule, so it works only for items built
        /// in the constructor.
        /// </summary>
        private void ActivateModulClicked(object sender, NavBarLinkEventArgs e)
        {
            IFaceModule module = (IFaceModule)e.Link.Item.Tag;
            module.Activate();
        }

        #region IWindow Members

        public WindowDocking Docking
        {
            get { return WindowDocking.AnchorLeft; }
        }

        public string Title
        {
            get { return null; }
        }

        /// <summary>
        /// Returns the bar itself as the control the face hosts.
        /// </summary>
        public object Control
        {
            get { return this; }
        }

        #endregion

    }
}
