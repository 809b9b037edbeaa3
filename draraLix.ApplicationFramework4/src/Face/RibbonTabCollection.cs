/*
 * Declares ribbon tab categories and the ribbon's tab list. A category only declares name, title,
 * colour and visibility for derived ribbons, plus a hide method and empty merge hooks. The tab
 * collection is keyed by tab name and gets or creates tabs by name through the owning ribbon. It
 * keeps tabs sorted by Order and merges another collection's tabs into the matching tabs here. On
 * unmerge it drops any tab left without groups.
 */
using System.Collections.Generic;

using draraLix.ApplicationFramework4.Resources;
using draraLix.Collections.ObjectModel;

namespace draraLix.ApplicationFramework4.Face
{
    public abstract class RibbonTabCategory
    {
        #region Constructors and Destructors

        protected RibbonTabCategory()
        {
        }

        #endregion
        public abstract string Name { get;  }
        public abstract string Title { get; set; }
        public abstract System.Drawing.Color Color { get; set; }
        public abstract bool Visible { get; set; }

        public abstract void Show(RibbonTabCategoryShowOption option);
        
        /// <summary>
        /// The default hide only clears Visible.
        /// </summary>
        public virtual void Hide() { this.Visible = false; }

        /// <summary>
        /// Both hooks are empty, so merging or unmerging a category does nothing unless a derived
        /// category overrides them.
        /// </summary>
        protected internal virtual void MergeInto(RibbonTabCategory dstCategory)
        {
        }

        protected internal virtual void UnmergeFrom(RibbonTabCategory dstCategory)
        {
        }
    }

    public class RibbonTabCollection : ObservableKeyedCollection<string, RibbonTab>
    {
        #region Constructors and Destructors

        internal RibbonTabCollection(Ribbon owner)
        {
            this.Ribbon = owner;
        }

        #endregion
        internal Ribbon Ribbon { get; private set; }

        #region Ribbon Building Part

        /// <summary>
        /// Works as get-or-create by name. An existing tab is returned as it is, with its title and
        /// order untouched, and created is false. The keyed dictionary can be null, which counts as
        /// no match. Otherwise the owning ribbon makes the tab, which is then titled and added, so
        /// it lands by order.
        /// </summary>
        private RibbonTab CreateTab(UIName name, int order, out bool created)
        {
            RibbonTab tab;
            if (this.Dictionary == null || !this.Dictionary.TryGetValue(name.Name, out tab))
            {
                tab = Ribbon.CreateTab(this, name, order);
                tab.Title = name.Title;
                this.Add(tab);
                created = true;
            }
            else
                created = false;
            return tab;
        }

        internal RibbonTab CreateTab(RibbonTab template)
        {
            bool tabCreated;
            RibbonTab tab = CreateTab(new UIName(template.Name, template.Title), template.Order, out tabCreated);

            return tab;
        }

        public RibbonTab CreateTab(UIName name, int order)
        {
            bool tabCreated;
            RibbonTab tab = CreateTab(name, order, out tabCreated);
            return tab;
        }

        /// <summary>
        /// The Home tab gets order 0 and sorts first. Every other tab gets 1, so those keep their
        /// insertion order after Home.
        /// </summary>
        private static int CalculateTabOrder(string tabName)
        {
            if (tabName == StandardRibbonTabUIName.Home.Name)
                return 0;
            else 
                return 1;
        }

        public RibbonTab CreateTab(UIName name)
        {
            bool tabCreated;
            int order = CalculateTabOrder(name.Name);
            RibbonTab tab = CreateTab(name, order, out tabCreated);
            return tab;
        }

        #endregion

        /// <summary>
        /// For each of the other collection's tabs, finds or creates the tab with the same name,
        /// title and order here, then merges the template's contents into it.
        /// </summary>
        internal void Merge(RibbonTabCollection otherCollection)
        {
            foreach (RibbonTab tabToMerge in otherCollection)
            {
                RibbonTab tab = CreateTab(tabToMerge);
                tab.Merge(tabToMerge);
            }
        }

        /// <summary>
        /// Tabs not present here are skipped. A tab whose group count is zero after unmerging is
        /// removed.
        /// </summary>
        internal void Unmerge(RibbonTabCollection otherCollection)
        {
            foreach (RibbonTab tabToUnmerge in otherCollection)
            {
                RibbonTab realTab;

                if (this.TryGetValue(tabToUnmerge.Name, out realTab))
                {
                    realTab.Unmerge(tabToUnmerge);
                    if (realTab.Groups.Count == 0)
                        this.Remove(realTab);
                }
            }
        }

        protected override string GetKeyForItem(RibbonTab item)
        {
            return item.Name;
        }

        #region Order Handling

        /// <summary>
        /// Ignores the requested index and places the tab after every tab of equal or lower order.
        /// Example: with orders 0, 1, 1, a new tab of order 0 stops at the first 1 and lands at
        /// index 1.
        /// </summary>
        protected override void InsertItem(int index, RibbonTab item)
        {
            int itemOrder = item.Order;

            int realIndex = 0;
            for (int length = this.Count; realIndex < length; realIndex++)
            {
                int indexOrder = this[realIndex].Order;
                if (indexOrder > itemOrder)
                    break;
            }

            base.InsertItem(realIndex, item);
        }

        #endregion
    }
}
