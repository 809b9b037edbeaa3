/*
 * Defines the tab event data and the abstract ribbon tab. A tab owns an ordered collection of
 * groups and reaches its ribbon through the owning tab collection. Merge copies another tab's
 * groups in, group by group, and adopts the matching category from this ribbon. Unmerge takes
 * those commands back out and drops any group left empty.
 */
using System;
using System.Collections.Generic;
using draraLix.ApplicationFramework4.Commands;
namespace draraLix.ApplicationFramework4.Face
{
    public class RibbonTabEventArgs : EventArgs
    {
        public RibbonTab Tab { get; protected set; }

        public RibbonTabEventArgs(RibbonTab tab)
        {
            Tab = tab;
        }
    }

    public abstract class RibbonTab
    {
        internal RibbonTabCollection _owner;

        private RibbonTabGroupCollection _groups;
        private int _order;

        protected Ribbon Ribbon
        {
            get { return _owner.Ribbon; }
        }

        public string Name { get; protected set; }

        public abstract string Title { get; set; }

        public RibbonTabGroupCollection Groups
        {
            get { return _groups; }
        }

        public int Order
        {
            get { return _order; }
        }

        public abstract RibbonTabCategory Category { get; set; }

        public abstract bool Visible { get; set; }

        protected internal abstract RibbonTabGroup CreateGroup(RibbonTabGroupCollection owner, int order, string name);

        protected RibbonTab(RibbonTabCollection owner, UIName name, int order)
        {
            Name = name.Name;
            _owner = owner;
            _order = order;
            _groups = new RibbonTabGroupCollection(this);
        }

        internal void Merge(RibbonTab srcTab)
        {
            foreach (var srcGroup in srcTab.Groups)
            {
                // Finds or creates the group with the source group's name, giving a new group the
                // source's order, and then merges in its commands and dialog launcher.
                var dstGroup = Groups.CreateGroup(srcGroup);
                dstGroup.Merge(srcGroup);
            }

            RibbonTabCategory dstCategory = null;
            if (srcTab.Category != null)
            {
                // The lookup is by name, so the tab points at this ribbon's own category object. A
                // source tab without a category clears this tab's category.
                dstCategory = Ribbon.TabCategories[srcTab.Category.Name];
            }
            Category = dstCategory;
        }
        
        internal void Unmerge(RibbonTab srcTab)
        {
            RibbonTabGroup dstGroup;
            foreach (var srcGroup in srcTab.Groups)
            {
                if (Groups.TryGetValue(srcGroup.Name, out dstGroup))
                {
                    dstGroup.Unmerge(srcGroup);
                    // A group left with no commands is removed. Groups the source does not name
                    // are not touched.
                    if (dstGroup.Commands.Count == 0)
                    {
                        Groups.Remove(dstGroup);
                    }
                }
            }
        }
    }
}
