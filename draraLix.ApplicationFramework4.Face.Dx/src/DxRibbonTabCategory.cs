/*
 * Wraps a ribbon page category so the framework can show, hide, recolor and retitle it, and keeps
 * a merged copy in another ribbon in step. After MergeInto, visibility changes are applied to both
 * the own and the merged category, and page selection is handled on the merged category's ribbon.
 * That ribbon's SelectedPageChanged handler keeps the last page chosen outside the merged
 * category, so Hide can switch back to it. Hide and the Visible setter also record which of the
 * category's pages was selected, so a later Show can restore it.
 */
using System;
using System.Drawing;
using DevX = DevExpress.XtraBars.Ribbon;
using dpF4F = draraLix.ApplicationFramework4.Face;
using DevExpress.XtraBars.Ribbon;

namespace draraLix.ApplicationFramework4.Face.Dx {
    internal class DxRibbonTabCategory : dpF4F.RibbonTabCategory {
        private RibbonPageCategory _category;
        /// <summary>
        /// Category in the destination ribbon; it is null until MergeInto runs, and while it is
        /// null Show selects no page and Hide switches no page.
        /// </summary>
        private RibbonPageCategory _categoryMerged;
        private RibbonPage _previouslySelectedPage;
        private RibbonPage _switchBackPage;
        /// <summary>
        /// Set by the first Show that has a merged category and an activating option; after that,
        /// the fallback to the first page no longer applies.
        /// </summary>
        private bool _alreadyShown;

        internal RibbonPageCategory CategoryControl {
            get { return _category; }
        }

        public override string Title {
            get { return _category.Text; }
            set { _category.Text = value; }
        }

        public override bool Visible {
            get { return _category.Visible; }
            set {
                // Hiding through Visible records the selected page as Hide does, but does not
                // switch the ribbon back to another page.
                if (value != _category.Visible) {
                    if (!value) { // remember selectedPage before hiding category
                        RememberSelectedPage();
                    }
                    SetVisibleCore(value);

                }
            }
        }

        private void SetVisibleCore(bool value) {
            _category.Visible = value;
            if (_categoryMerged != null) {
                _categoryMerged.Visible = value;
            }
        }

        private void RememberSelectedPage() {
            _previouslySelectedPage = null;
            if (_categoryMerged != null) {
                RibbonPage selectedPage = _categoryMerged.Ribbon.SelectedPage;
                // Only a page belonging to the merged category is remembered; otherwise the field
                // stays null and Show falls back as its option allows.
                if (selectedPage.Category == _categoryMerged) {
                    _previouslySelectedPage = selectedPage;
                }
            }
        }

        public override Color Color {
            get { return _category.Color; }
            set { _category.Color = value; }
        }

        public override string Name {
            get { return _category.Name; }
        }

        protected override void MergeInto(dpF4F.RibbonTabCategory dstCategory) {
            DxRibbonTabCategory dxDstCategory = (DxRibbonTabCategory)dstCategory;

            _categoryMerged = dxDstCategory._category;
            _switchBackPage = _categoryMerged.Ribbon.SelectedPage;
            _categoryMerged.Ribbon.SelectedPageChanged += new EventHandler(Ribbon_SelectedPageChanged);
        }

        void Ribbon_SelectedPageChanged(object sender, EventArgs e) {
            RibbonPage selectedPage = ((RibbonControl)sender).SelectedPage;
            if (selectedPage != null) {
                if (selectedPage.IsInDefaultCategory || selectedPage.Category != _categoryMerged) {
                    _switchBackPage = selectedPage;
                }
            }
        }

        public override void Show(dpF4F.RibbonTabCategoryShowOption option) {
            // Returns early when already visible, so repeated Show calls do not change the
            // selected page or _alreadyShown.
            if (_category.Visible == true) return;
            SetVisibleCore(true);
            if (_categoryMerged != null && option != dpF4F.RibbonTabCategoryShowOption.NoActivate) {
                RibbonPage selectedPage = null;
                if (option == dpF4F.RibbonTabCategoryShowOption.ActivateFirstTab) {
                    if (_categoryMerged.Pages.Count > 0) selectedPage = _categoryMerged.Pages[0];
                } else { // previously selected page
                    selectedPage = _previouslySelectedPage;
                }
                // no page might have been restored or wanted to show first page if not already shown so automatically show first
                if (selectedPage == null && option == dpF4F.RibbonTabCategoryShowOption.ActivatePreviouslySelectedTabOrFirst && _alreadyShown == false && _categoryMerged.Pages.Count > 0) {
                    selectedPage = _categoryMerged.Pages[0];
                }
                _alreadyShown = true; // mark category having been made visible at least once
                if (selectedPage != null) {
                    _categoryMerged.Ribbon.SelectedPage = selectedPage;
                }
            }
        }

        public override void Hide() {
            if (_category.Visible == false) return;
            RememberSelectedPage();
            if (_categoryMerged != null && _switchBackPage != null) {
                // Switches back only to a page that stays visible, meaning one in the default
                // category or in a category that is currently shown.
                if (_switchBackPage.IsInDefaultCategory || _switchBackPage.Category.Visible) {
                    _categoryMerged.Ribbon.SelectedPage = _switchBackPage;
                }
            }
            SetVisibleCore(false);
        }

        internal DxRibbonTabCategory(dpF4F.RibbonTabCategoryCollection owner, string name) {
            _category = new RibbonPageCategory();
            _category.Name = name;
            _category.Tag = this;
        }
    }
}
