/*
 * Builds an explorer-bar side bar with one expanded "Modules" group. The group holds one link per
 * IFaceModule module, each showing its title and small icon. Clicking a link reads the module back
 * from the item's Tag and activates it. Other module types are skipped, and a null module manager
 * only logs an error and leaves the bar empty and unconfigured. Through IWindow the bar is
 * anchored left, untitled, and hosts itself as its control.
 */
using DevExpress.XtraNavBar;
using draraLix.ApplicationFramework4.Modules;
using System.Collections.Generic;
using System.Drawing;
using log4net;

namespace draraLix.ApplicationFramework4.Face.Dx
{
    public class DxNavBarSmallIcons : NavBarControl, IWindow
    {
        private ILog _log = LogManager.GetLogger(typeof(DxNavBarSmallIcons));

        public DxNavBarSmallIcons(ModuleManager moduleManager)
        {
            if (moduleManager == null)
            {
                _log.ErrorFormat(Resources.Messages.DxNavBar_NullModuleManager, "DxNavBarSmallIcons");
                return;
            }

            // The group is created and made active before it is filled. Its caption, style and
            // links are set further down, and it joins Groups only at the end.
            NavBarGroup nvg = new NavBarGroup();
            this.ActiveGroup = nvg;
            
            base.LinkSelectionMode = LinkSelectionModeType.OneInGroupAndAllowAutoSelect;
            this.Appearance.ItemDisabled.Options.UseTextOptions = true;
            this.Appearance.ItemDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.Appearance.ItemDisabled.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.Appearance.ItemHotTracked.Options.UseTextOptions = true;
            this.Appearance.ItemHotTracked.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.Appearance.ItemHotTracked.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.Appearance.ItemPressed.Options.UseTextOptions = true;
            this.Appearance.ItemPressed.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.Appearance.ItemPressed.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.ContentButtonHint = null;
            this.OptionsNavPane.ExpandedWidth = 200;
            this.OptionsNavPane.ShowSplitter = false;
            this.PaintStyleKind = NavBarViewKind.ExplorerBar;
            this.Size = new Size(200, 2052);
            this.StoreDefaultPaintStyleName = true;
            
            nvg.Caption = "Modules";
            nvg.Expanded = true;
            nvg.GroupCaptionUseImage = NavBarImage.Small;
            nvg.GroupStyle = NavBarGroupStyle.SmallIconsText;

            List<NavBarItem> items = new List<NavBarItem>();

            // Items follow the order of moduleManager.Modules, which also fixes the order of links
            // in the group.
            foreach (IModule module in moduleManager.Modules)
            {
                IFaceModule iface = module as IFaceModule;
                if (iface != null)
                {
                    string moduleTitle = module.Title;
                    Image moduleImage = iface.SmallIcon;

                    NavBarItem nvi = new NavBarItem();
                    nvi.Caption = moduleTitle;
                    nvi.Tag = iface;
                    nvi.SmallImage = moduleImage;
                    nvi.LinkClicked += new NavBarLinkEventHandler(ActivateModulClicked);
                    items.Add(nvi);
                }
            }

            NavBarItem[] itemsArray = new NavBarItem[items.Count];
            NavBarItemLink[] itemLinks = new NavBarItemLink[items.Count];
            int j = 0;
            // Builds the item array and a parallel array of links, so link j always points to item
            // j. With no face modules both arrays are empty and the group has no links.
            foreach (NavBarItem item in items)
            {
                itemsArray[j] = item;
                itemLinks[j] = new NavBarItemLink(item);
                j++;
            }

            // Links are attached to the group before the group and the items are added to the
            // control.
            nvg.ItemLinks.AddRange(itemLinks);
            this.Groups.AddRange(new NavBarGroup[] { nvg });
            this.Items.AddRange(itemsArray);
        }

        /// <summary>
        /// Works only for items whose Tag holds an IFaceModule, as set in the constructor.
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

        public object Control
        {
            get { return this; }
        }

        #endregion

    }
}
