/*
 * Adapts the framework's Ribbon model to a DevExpress RibbonControl. Tabs and tab categories are
 * created as DevExpress-backed objects, and changes to the Tabs and TabCategories collections are
 * copied into the control's pages and page categories. The application menu and quick access
 * toolbar wrappers are built from this ribbon in the constructor. When a control is attached, each
 * idle pass refreshes the help header item and the item links of the selected page, and page
 * selection changes are raised as active-tab changes. Without a control, as with ribbons from
 * CreateRibbon, members that need the control do nothing or return null.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using draraLix.ApplicationFramework4.Face;
using DevExpress.XtraBars.Ribbon;
using System.Windows.Forms;
using DevExpress.XtraBars;
using draraLix.ApplicationFramework4.Face.Dx.Resources;
using draraLix.ApplicationFramework4.Commands;

namespace draraLix.ApplicationFramework4.Face.Dx
{
    internal class DxRibbon : Ribbon, IControlOwner
    {
        private DxRibbonApplicationMenu _applicationMenu;
        private DxRibbonQuickAccessToolbar _quickAccessToolbar;

        internal RibbonControl RibbonControl { get; set; }

        #region Constructor

        /// <summary>
        /// The menu and toolbar wrappers read RibbonControl in their own constructors, so it must
        /// be assigned before they are created.
        /// </summary>
        internal DxRibbon(IAppFramework appFramework, RibbonControl control = null)
            : base(appFramework)
        {
            this.RibbonControl = control;
            this._applicationMenu = new DxRibbonApplicationMenu(this, appFramework);
            this._quickAccessToolbar = new DxRibbonQuickAccessToolbar(this);

            if (RibbonControl != null)
            {
                // Events are hooked up only when a control exists, so the handlers below can
                // assume RibbonControl is not null.
                RibbonControl.ApplicationButtonDropDownControl = _applicationMenu.ApplicationMenuControl;
                Application.Idle += new EventHandler(Application_Idle);                
                
                Tabs.CollectionChanged += new NotifyCollectionChangedEventHandler(Tabs_CollectionChanged);
                TabCategories.CollectionChanged += new NotifyCollectionChangedEventHandler(TabCategories_CollectionChanged);
                RibbonControl.SelectedPageChanged += new EventHandler(RibbonControl_SelectedPageChanged);
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Creates a ribbon without a control, so it gets menu and toolbar wrappers but no event
        /// wiring.
        /// </summary>
        public override Ribbon CreateRibbon()
        {
            return new DxRibbon(this.AppFramework);
        }

        public override RibbonApplicationMenu ApplicationMenu
        {
            get { return this._applicationMenu; }
        }

        public override RibbonQuickAccessToolbar QuickAccessToolbar
        {
            get { return this._quickAccessToolbar; }
        }

        public override RibbonTab ActiveTab
        {
            get
            {
                if (RibbonControl == null || RibbonControl.SelectedPage == null)
                    return null;

                // Each page's Tag must hold its RibbonTab, which the getter returns directly.
                return (RibbonTab)RibbonControl.SelectedPage.Tag;
            }
            set
            {
                // The assigned value must be a DxRibbonTab, because its PageControl is what gets
                // selected.
                if (RibbonControl != null)
                    RibbonControl.SelectedPage = ((DxRibbonTab)value).PageControl;
            }
        }

        protected override RibbonTab CreateTab(RibbonTabCollection owner, UIName name, int order)
        {
            DxRibbonTab tab = new DxRibbonTab(owner, name, order);
            return tab;
        }

        protected override RibbonTabCategory CreateTabCategory(RibbonTabCategoryCollection owner, string name)
        {
            DxRibbonTabCategory category = new DxRibbonTabCategory(owner, name);
            return category;
        }

        public override Commands.ICommand HelpButtonCommand
        {
            get { return base.HelpButtonCommand; }
            set
            {
                // Each non-null command assigned while a control exists adds a new page header
                // item built from it. Setting null only clears the base value.
                base.HelpButtonCommand = value;

                if (RibbonControl != null && value != null)
                {
                    BarItem item = BarItemHelper.CreateBarItem(value, RibbonControl);
                    if (item != null)
                        RibbonControl.PageHeaderItemLinks.Add(item);
                }
            }
        }

        protected override void BeginUpdate()
        {
            if (RibbonControl != null)
                this.RibbonControl.Manager.BeginUpdate();
        }

        protected override void EndUpdate()
        {
            if (RibbonControl != null)
                this.RibbonControl.Manager.EndUpdate();
        }

        #endregion

        #region IControlOwner Members

        public object Control
        {
            get { return this.RibbonControl; }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Runs on every idle pass. It touches only the first page header link and the groups of
        /// the selected page, so items on other pages are refreshed once their page is selected.
        /// </summary>
        private void RefreshRibbonCommands()
        {
            // A hidden help command gets no header item.
            if (this.HelpButtonCommand != null && RibbonControl.PageHeaderItemLinks.Count > 0)
                BarItemHelper.UpdateBarItem(RibbonControl.PageHeaderItemLinks[0].Item);

            if (RibbonControl.SelectedPage == null)
                return;

            foreach (DevExpress.XtraBars.Ribbon.RibbonPageGroup group in RibbonControl.SelectedPage.Groups)
            {
                // update bar item links
                BarItemHelper.UpdateBarItemLinkCollection(group.ItemLinks);
            }
        }

        private void Application_Idle(object sender, EventArgs e)
        {
            RefreshRibbonCommands();
        }

        /// <summary>
        /// Finds the first page whose tab order is greater than the new tab's and inserts before
        /// it, so tabs with equal order keep their insertion order. Example: page orders 1, 3, 3, 5
        /// and a new tab with order 3 stop the loop at i = 3, placing the tab before the 5. Every
        /// existing page's Tag must be a DxRibbonTab.
        /// </summary>
        private void InsertPageRespectOrder(DxRibbonTab tab)
        {
            int i = 0;
            int n = RibbonControl.Pages.Count;
            while (i < n && ((DxRibbonTab)RibbonControl.Pages[i].Tag).Order <= tab.Order) i++;

            RibbonControl.Pages.Insert(i, tab.PageControl);
        }

        private void Tabs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled, and only the first element of NewItems or OldItems
            // is used.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                InsertPageRespectOrder((DxRibbonTab)e.NewItems[0]);
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                RibbonControl.Pages.Remove(((DxRibbonTab)e.OldItems[0]).PageControl);
                return;
            }
        }

        private void TabCategories_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Categories are placed by the collection's own index, so PageCategories must stay
                // in the same order as TabCategories for RemoveAt below to remove the right entry.
                RibbonControl.PageCategories.Insert(e.NewStartingIndex, ((DxRibbonTabCategory)e.NewItems[0]).CategoryControl);
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                RibbonControl.PageCategories.RemoveAt(e.OldStartingIndex);
                return;
            }
        }

        #endregion

        private void RibbonControl_SelectedPageChanged(object sender, EventArgs e)
        {
            this.OnActiveTabChanged();
        }
    }
}
