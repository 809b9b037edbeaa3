/*
 * Mirrors the framework quick access toolbar onto the DevExpress ribbon toolbar. Commands added to
 * the Commands collection become bar items inserted at matching positions. Every change to the
 * toolbar's links renumbers their key tips, and each idle pass refreshes the links' state. Without
 * a ribbon control nothing is wired.
 */
using System;
using System.Windows.Forms;
using draraLix.ApplicationFramework4.Face;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;

namespace draraLix.ApplicationFramework4.Face.Dx
{
    internal class DxRibbonQuickAccessToolbar : RibbonQuickAccessToolbar
    {
        private DevExpress.XtraBars.Ribbon.RibbonQuickAccessToolbar _toolbarControl;

        internal DxRibbonQuickAccessToolbar(DxRibbon ribbon)
            : base(ribbon)
        {
            if (ribbon.RibbonControl != null)
            {
                _toolbarControl = ribbon.RibbonControl.Toolbar;
                _toolbarControl.ItemLinks.CollectionChanged += new CollectionChangeEventHandler(ItemLinks_CollectionChanged);
                this.Commands.CollectionChanged += new NotifyCollectionChangedEventHandler(Commands_CollectionChanged);

                Application.Idle += new EventHandler(Application_Idle);
            }
        }

        void ItemLinks_CollectionChanged(object sender, CollectionChangeEventArgs e)
        {
            RenumberKeyTips();
        }

        /// <summary>
        /// Key tips follow position. Links 1 to 9 get "1" to "9", and links 10 to 18 get "09" down
        /// to "01". From link 19 on, a digit counting blocks of 26 is followed by a letter from A,
        /// so link 19 gets "0A", 44 gets "0Z" and 45 gets "1A".
        /// </summary>
        private void RenumberKeyTips()
        {
            int index = 1;

            foreach (BarItemLink itemLink in _toolbarControl.ItemLinks)
            {
                string keyTip = null;
                if (index < 10)
                {
                    keyTip = String.Format(CultureInfo.InvariantCulture, "{0}", index);
                }
                else if (index < 19)
                {
                    keyTip = String.Format(CultureInfo.InvariantCulture, "0{0}", 19 - index);
                }
                else
                {
                    int ind = (index - 19);
                    int hi = ind / 26;
                    // Adding 65 turns 0 to 25 into the ASCII letters A to Z.
                    char lo = (char)((ind % 26) + 65);
                    keyTip = String.Format(CultureInfo.InvariantCulture, "{0}{1}", hi, lo);
                }

                itemLink.KeyTip = keyTip;
                index++;
            }
        }

        /// <summary>
        /// Only additions are mirrored. The insert index advances only for commands that produced a
        /// bar item, so skipped commands leave no gaps.
        /// </summary>
        void Commands_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                int index = e.NewStartingIndex;

                foreach (CommandLink cmdLink in e.NewItems)
                {
                    BarItem item = BarItemHelper.CreateBarItem(cmdLink, _toolbarControl.Ribbon);
                    if (item != null)
                    {
                        _toolbarControl.ItemLinks.Insert(index, item);
                        index++;
                    }
                }
            }
        }

        void Application_Idle(object sender, EventArgs e)
        {
            BarItemHelper.UpdateBarItemLinkCollection(_toolbarControl.ItemLinks);
        }
    }
}
