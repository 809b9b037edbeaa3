/*
 * Adapts a DevExpress RibbonPage to the framework's RibbonTab. Title and Visible pass straight
 * through to the page, and the page's Tag points back at this tab. Groups added to or removed from
 * the framework Groups collection are mirrored into the page's group list at the same index, using
 * the DxRibbonTabGroup instances that CreateGroup supplies. Category moves the page between
 * DevExpress page categories and registers a category on the ribbon when it is missing there.
 */
using System;
using draraLix.ApplicationFramework4.Commands;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;

namespace draraLix.ApplicationFramework4.Face.Dx
{
    /// <summary>
    /// Implementation of a Ribbon Tab using the DevExpress XtraBars library
    /// </summary>
    internal class DxRibbonTab : RibbonTab, IControlOwner
    {
        /// <summary>
        /// Created in the constructor and exposed through IControlOwner.Control.
        /// </summary>
        internal RibbonPage PageControl { get; set; }

        #region IRibbonTab members

        public override string Title 
        {
            get { return PageControl.Text; }
            set { PageControl.Text = value; }
        }

        public override bool Visible
        {
            get { return PageControl.Visible; }
            set { PageControl.Visible = value; }
        }
        
        /// <summary>
        /// The getter reads the back-reference stored in the page category's Tag; a page with no
        /// category, or a Tag of another type, gives null.
        /// </summary>
        public override RibbonTabCategory Category 
        { 
            get 
            {
                RibbonPageCategory pageCategory = PageControl.Category;
                DxRibbonTabCategory tabCategory = pageCategory == null ? null : pageCategory.Tag as DxRibbonTabCategory;
                return tabCategory;
            }
            // A null value is ignored, so setting null leaves the page in its current category; a
            // non-null value must be a DxRibbonTabCategory or the cast throws.
            set 
            {
                if (value != null)
                {
                    DxRibbonTabCategory     tabCategory         = (DxRibbonTabCategory)value;
                    RibbonPageCategory      pageCategory        = tabCategory.CategoryControl;
                    // ribbon is null while the page is not on a ribbon, and in that case the
                    // category is not registered anywhere.
                    RibbonControl           ribbon              = PageControl.Ribbon;

                    if ( ribbon != null && ribbon.PageCategories.GetCategoryByName(tabCategory.Name) == null)
                        // if there is an associated ribbon and the transferring categor is not yet ready on it, add it
                        ribbon.PageCategories.Add(pageCategory);

                    // if we currently have a category, remove this tab from it
                    if ( PageControl.Category != null )
                        PageControl.Category.Pages.Remove(PageControl);

                    // add this page as part of the new category
                    if ( pageCategory.Pages.GetPageByName(base.Name) == null )
                        pageCategory.Pages.Add(PageControl);

                }
            }
        }
        #endregion

        #region constructor
        /// <summary>
        /// name.Name becomes the control name used for name lookups, and name.Title the visible
        /// text.
        /// </summary>
        internal DxRibbonTab(RibbonTabCollection owner, UIName name, int order):base(owner, name, order)
        {
            this.PageControl = new RibbonPage();
            PageControl.Tag  = this;
            PageControl.Name = name.Name;
            PageControl.Text = name.Title;
            this.Groups.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Groups_CollectionChanged);
        }
        #endregion

        #region RibbonTab methods
        /// <summary>
        /// Every group in this tab is a DxRibbonTabGroup, which the collection-changed handler
        /// below relies on when it casts.
        /// </summary>
        protected override RibbonTabGroup CreateGroup(RibbonTabGroupCollection owner, int order, string name)
        {
            return new DxRibbonTabGroup(owner, order, name);
        }
        #endregion

        /// <summary>
        /// Only the first added item is inserted, at e.NewStartingIndex, and removal drops the
        /// group at e.OldStartingIndex, which keeps both lists in the same order; other actions
        /// such as Replace or Reset are not mirrored.
        /// </summary>
        void Groups_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add )
            {
                this.PageControl.Groups.Insert( e.NewStartingIndex, ((DxRibbonTabGroup)e.NewItems[0]).GroupControl);
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove )
            {
                this.PageControl.Groups.RemoveAt(e.OldStartingIndex);
            }
        }

        #region IControlOwner Members
        public object Control
        {
            get {return this.PageControl;}
        }

        #endregion
    }
}
