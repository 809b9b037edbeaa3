/*
 * Keeps a tab's groups keyed by name and sorted by Order, and creates a group only when none with
 * that name exists. New groups come from the tab's CreateGroup factory. InsertItem places each one
 * after every group whose Order is less than or equal to its own.
 */
using System.Collections.Generic;
using draraLix.Collections.ObjectModel;

namespace draraLix.ApplicationFramework4.Face
{
    public class RibbonTabGroupCollection : ObservableKeyedCollection<string, RibbonTabGroup>
    {
        internal RibbonTab Tab { get; private set; }

        internal RibbonTabGroupCollection(RibbonTab owner)
        {
            Tab = owner;
        }

        private RibbonTabGroup CreateGroup(UIName name, int order, out bool created)
        {
            RibbonTabGroup cmdLink;
            // A null Dictionary counts as no match, so the group is created.
            if (Dictionary == null || !Dictionary.TryGetValue(name.Name, out cmdLink))
            {
                cmdLink = Tab.CreateGroup(this, order, name.Name);
                cmdLink.Title = name.Title;
                Add(cmdLink);
                created = true;
            }
            else
            {
                created = false;
            }

            return cmdLink;
        }

        internal RibbonTabGroup CreateGroup(RibbonTabGroup template)
        {
            bool created;
            // The template's name, title and order are used. An existing group with the same name
            // is returned unchanged.
            var g = CreateGroup(new UIName(template.Name, template.Title), template.Order, out created);
            if (created)
            {
                g.Title =  template.Title;
            }

            return g;
        }

        public RibbonTabGroup CreateGroup(UIName name)
        {
            bool created;
            // Without an explicit order a group gets 0, so it sorts before any group with a
            // positive order.
            return CreateGroup(name, 0, out created);
        }

        public RibbonTabGroup CreateGroup(UIName name, int order)
        {
            bool created;
            return CreateGroup(name, order, out created);
        }

        protected override string GetKeyForItem(RibbonTabGroup item)
        {
            return item.Name;
        }

        protected override void InsertItem(int index, RibbonTabGroup item)
        {
            int newOrder = item.Order;

            // Example: with orders [0, 2, 2, 5] and a new order of 2, the scan stops at index 3.
            // Equal orders therefore keep their insertion order, and the new group lands before 5.
            int i = 0;
            int n = Count;

            // find an index based on order
            while (i < n && this[i].Order <= newOrder)
            {
                ++i;
            }

            base.InsertItem(i, item);
        }
    }
}
