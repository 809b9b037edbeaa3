// Stand-in for DevExpress WinForms for this project, built on System.Windows.Forms, not DevExpress.
// The ribbon: a header ToolStrip (application button, quick access toolbar above, page header items), a
// TabControl with one TabPage per visible page (default pages first, then the pages of visible categories),
// each page a row of GroupBoxes, each group a ToolStrip of its item links; the quick access toolbar below.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Ribbon
{
    [Flags]
    public enum RibbonItemStyles { Default = 0, Large = 1, SmallWithText = 2, SmallWithoutText = 4, All = 7 }

    public enum RibbonControlColorScheme { Yellow, Blue, Green, Orange, Purple }

    public enum RibbonControlStyle { Default, Office2007, Office2010, Office2013 }

    public enum RibbonQuickAccessToolbarLocation { Default, Above, Below, Hidden }

    /// <summary>The bar manager of a ribbon; ending an update redraws what changed meanwhile.</summary>
    public class RibbonBarManager : BarManager
    {
        internal RibbonBarManager(RibbonControl ribbon)
        {
            Ribbon = ribbon;
        }

        internal RibbonControl Ribbon { get; private set; }

        internal override void OnUpdateEnded()
        {
            Ribbon.FlushPendingSyncs();
        }
    }

    public class RibbonControl : Control, ISupportInitialize
    {
        private const int PageAreaHeight = 118;
        private readonly ToolStrip _header;
        private readonly ToolStrip _qatBelow;
        private readonly TabControl _tabs;
        private readonly Dictionary<object, Action> _pendingSyncs = new Dictionary<object, Action>();
        private RibbonPage _selectedPage;
        private bool _syncingTabs, _qatBelowShown;
        private string _applicationCaption, _applicationDocumentCaption, _applicationButtonText;
        private PopupControl _applicationButtonDropDownControl;
        private RibbonQuickAccessToolbarLocation _toolbarLocation;

        public RibbonControl()
        {
            Manager = new RibbonBarManager(this);
            Pages = new RibbonPageCollection(this, null);
            PageCategories = new RibbonPageCategoryCollection(this);
            PageHeaderItemLinks = new BarItemLinkCollection(() => Manager);
            PageHeaderItemLinks.Changed += (s, e) => RequestSync("header", SyncHeader);
            Toolbar = new RibbonQuickAccessToolbar(this);
            Toolbar.ItemLinks.Changed += (s, e) => RequestSync("header", SyncHeader);
            ExpandCollapseItem = new BarButtonItem();

            _header = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, Name = "ribbonHeader" };
            _tabs = new TabControl { Dock = DockStyle.Top, Height = PageAreaHeight, Name = "ribbonPages" };
            _qatBelow = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, Name = "ribbonToolbarBelow" };
            _tabs.SelectedIndexChanged += Tabs_SelectedIndexChanged;
            // The last added control docks first, so the header ends up on top.
            Controls.Add(_qatBelow);
            Controls.Add(_tabs);
            Controls.Add(_header);
            Dock = DockStyle.Top;
            SyncHeader();
        }

        public event EventHandler SelectedPageChanged;

        public RibbonBarManager Manager { get; private set; }
        public BarItems Items { get { return Manager.Items; } }
        public int MaxItemId { get { return Manager.MaxItemId; } set { Manager.MaxItemId = value; } }
        public RibbonPageCollection Pages { get; private set; }
        public RibbonPageCategoryCollection PageCategories { get; private set; }
        public BarItemLinkCollection PageHeaderItemLinks { get; private set; }
        public RibbonQuickAccessToolbar Toolbar { get; private set; }
        public BarButtonItem ExpandCollapseItem { get; private set; }
        public RibbonStatusBar StatusBar { get; set; }
        public RibbonControlStyle RibbonStyle { get; set; }
        public RibbonControlColorScheme ColorScheme { get; set; }
        public bool TransparentEditors { get; set; }
        public string ApplicationButtonKeyTip { get; set; }

        public string ApplicationButtonText
        {
            get { return _applicationButtonText; }
            set { _applicationButtonText = value; RequestSync("header", SyncHeader); }
        }

        /// <summary>The menu the application button opens (an ApplicationMenu or PopupMenu).</summary>
        public PopupControl ApplicationButtonDropDownControl
        {
            get { return _applicationButtonDropDownControl; }
            set { _applicationButtonDropDownControl = value; RequestSync("header", SyncHeader); }
        }

        public RibbonQuickAccessToolbarLocation ToolbarLocation
        {
            get { return _toolbarLocation; }
            set { _toolbarLocation = value; RequestSync("header", SyncHeader); }
        }

        /// <summary>The application title; the form shows "document caption - application caption".</summary>
        public string ApplicationCaption
        {
            get { return _applicationCaption; }
            set { _applicationCaption = value; UpdateFormText(); }
        }

        public string ApplicationDocumentCaption
        {
            get { return _applicationDocumentCaption; }
            set { _applicationDocumentCaption = value; UpdateFormText(); }
        }

        internal Form OwnerForm { get; set; }

        /// <summary>The selected page. Only a shown page (its category visible) can be selected.</summary>
        public RibbonPage SelectedPage
        {
            get { return _selectedPage; }
            set
            {
                if (value == _selectedPage || (value != null && !VisiblePages().Contains(value))) return;
                SetSelectedPage(value);
            }
        }

        private void SetSelectedPage(RibbonPage page)
        {
            _selectedPage = page;
            ShowSelectedTab();
            SelectedPageChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void UpdateFormText()
        {
            Form form = OwnerForm ?? FindForm();
            if (form == null || (_applicationCaption == null && _applicationDocumentCaption == null)) return;
            form.Text = string.IsNullOrEmpty(_applicationDocumentCaption)
                ? _applicationCaption
                : _applicationDocumentCaption + " - " + _applicationCaption;
        }

        /// <summary>The pages as shown: visible default pages, then the visible pages of visible categories.</summary>
        internal List<RibbonPage> VisiblePages()
        {
            var pages = Pages.Where(p => p.Visible).ToList();
            foreach (RibbonPageCategory category in PageCategories)
                if (category.Visible) pages.AddRange(category.Pages.Where(p => p.Visible));
            return pages;
        }

        /// <summary>Runs a redraw now, or once at the end of the manager's update.</summary>
        internal void RequestSync(object key, Action sync)
        {
            if (Manager.IsUpdating) _pendingSyncs[key] = sync;
            else sync();
        }

        internal void FlushPendingSyncs()
        {
            var syncs = _pendingSyncs.Values.ToArray();
            _pendingSyncs.Clear();
            foreach (Action sync in syncs) sync();
        }

        internal void RequestPagesSync()
        {
            RequestSync("pages", SyncPages);
        }

        private void SyncPages()
        {
            List<RibbonPage> pages = VisiblePages();
            TabPage[] tabPages = pages.Select(p => p.GetTabPage()).ToArray();
            if (!tabPages.SequenceEqual(_tabs.TabPages.Cast<TabPage>()))
            {
                _syncingTabs = true;
                try
                {
                    _tabs.TabPages.Clear();
                    _tabs.TabPages.AddRange(tabPages);
                }
                finally
                {
                    _syncingTabs = false;
                }
            }
            if (_selectedPage == null || !pages.Contains(_selectedPage)) SetSelectedPage(pages.FirstOrDefault());
            else ShowSelectedTab();
        }

        private void ShowSelectedTab()
        {
            TabPage tab = _selectedPage == null ? null : _selectedPage.GetTabPage();
            if (tab == null || !_tabs.TabPages.Contains(tab) || _tabs.SelectedTab == tab) return;
            _syncingTabs = true;
            try
            {
                _tabs.SelectedTab = tab;
            }
            finally
            {
                _syncingTabs = false;
            }
        }

        private void Tabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_syncingTabs || _tabs.SelectedTab == null) return;
            SelectedPage = (RibbonPage)_tabs.SelectedTab.Tag;
        }

        private void SyncHeader()
        {
            BarItemLinkCollection.DisposeItems(_header.Items);
            var menu = ApplicationButtonDropDownControl as PopupMenu;
            if (menu != null)
            {
                var appButton = new ToolStripButton(string.IsNullOrEmpty(ApplicationButtonText) ? "File" : ApplicationButtonText) { Name = "applicationButton" };
                appButton.Click += (s, e) => menu.Show(_header, new Point(appButton.Bounds.Left, appButton.Bounds.Bottom));
                _header.Items.Add(appButton);
            }
            bool below = ToolbarLocation == RibbonQuickAccessToolbarLocation.Below;
            BarItemLinkCollection.DisposeItems(_qatBelow.Items);
            (below ? _qatBelow.Items : _header.Items).AddRange(Toolbar.ItemLinks.CreateViews(BarViewKind.Toolbar).ToArray());
            foreach (ToolStripItem item in PageHeaderItemLinks.CreateViews(BarViewKind.Toolbar))
            {
                item.Alignment = ToolStripItemAlignment.Right;
                _header.Items.Add(item);
            }
            _qatBelowShown = below && _qatBelow.Items.Count > 0;
            _qatBelow.Visible = _qatBelowShown;
            UpdateHeight();
        }

        private int ContentHeight
        {
            get { return _header.Height + _tabs.Height + (_qatBelowShown ? _qatBelow.Height : 0); }
        }

        private void UpdateHeight()
        {
            Height = ContentHeight;
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // The height follows the content; a designer height is ignored.
            if (_qatBelow != null) height = ContentHeight;
            base.SetBoundsCore(x, y, width, height, specified);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            UpdateFormText();
        }

        void ISupportInitialize.BeginInit()
        {
            Manager.BeginUpdate();
        }

        void ISupportInitialize.EndInit()
        {
            Manager.EndUpdate();
        }
    }

    public class RibbonPageCollection : IEnumerable<RibbonPage>
    {
        private readonly List<RibbonPage> _pages = new List<RibbonPage>();
        private readonly RibbonControl _ribbon;
        private readonly RibbonPageCategory _category;

        internal RibbonPageCollection(RibbonControl ribbon, RibbonPageCategory category)
        {
            _ribbon = ribbon;
            _category = category;
        }

        internal RibbonControl Ribbon { get { return _ribbon ?? _category?.Ribbon; } }
        internal RibbonPageCategory Category { get { return _category; } }

        public int Count { get { return _pages.Count; } }

        public RibbonPage this[int index] { get { return _pages[index]; } }

        public void Add(RibbonPage page)
        {
            Insert(_pages.Count, page);
        }

        /// <summary>Adds a page at the index (clamped); a page is in one collection at a time, so it leaves its former one.</summary>
        public void Insert(int index, RibbonPage page)
        {
            page.Collection?.RemoveCore(page);
            index = Math.Max(0, Math.Min(index, _pages.Count));
            _pages.Insert(index, page);
            page.Collection = this;
            Ribbon?.RequestPagesSync();
        }

        /// <summary>Removes the page; for a ribbon's own pages this also finds the page in the ribbon's categories.</summary>
        public void Remove(RibbonPage page)
        {
            if (_pages.Contains(page))
            {
                RemoveCore(page);
            }
            else if (_ribbon != null)
            {
                RibbonPageCategory category = _ribbon.PageCategories.FirstOrDefault(c => c.Pages._pages.Contains(page));
                category?.Pages.RemoveCore(page);
            }
        }

        public void RemoveAt(int index)
        {
            RemoveCore(_pages[index]);
        }

        public RibbonPage GetPageByName(string name)
        {
            return _pages.FirstOrDefault(p => p.Name == name);
        }

        private void RemoveCore(RibbonPage page)
        {
            RibbonControl ribbon = Ribbon;
            _pages.Remove(page);
            page.Collection = null;
            ribbon?.RequestPagesSync();
        }

        public IEnumerator<RibbonPage> GetEnumerator() { return _pages.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A ribbon tab: a TabPage with a row of group boxes.</summary>
    public class RibbonPage
    {
        private string _text;
        private bool _visible = true;
        private TabPage _tabPage;
        private FlowLayoutPanel _groupPanel;

        public RibbonPage()
        {
            Groups = new RibbonPageGroupCollection(this);
        }

        internal RibbonPageCollection Collection { get; set; }

        public RibbonPageGroupCollection Groups { get; private set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public RibbonControl Ribbon { get { return Collection?.Ribbon; } }
        public RibbonPageCategory Category { get { return Collection?.Category; } }
        public bool IsInDefaultCategory { get { return Category == null; } }

        public string Text
        {
            get { return _text; }
            set { _text = value; if (_tabPage != null) _tabPage.Text = value; }
        }

        public bool Visible
        {
            get { return _visible; }
            set { if (_visible != value) { _visible = value; Ribbon?.RequestPagesSync(); } }
        }

        internal TabPage GetTabPage()
        {
            if (_tabPage == null)
            {
                _tabPage = new TabPage(_text) { Tag = this, Name = Name };
                _groupPanel = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, AutoScroll = true };
                _tabPage.Controls.Add(_groupPanel);
                SyncGroups();
            }
            // A contextual page is tinted with its category's colour.
            Color color = Category == null ? Color.Empty : Category.Color;
            _tabPage.BackColor = color.IsEmpty ? SystemColors.Control
                : Color.FromArgb((color.R + 3 * 240) / 4, (color.G + 3 * 240) / 4, (color.B + 3 * 240) / 4);
            _tabPage.ToolTipText = Category?.Text;
            return _tabPage;
        }

        internal void RequestGroupsSync()
        {
            if (Ribbon != null) Ribbon.RequestSync(Groups, SyncGroups);
            else SyncGroups();
        }

        private void SyncGroups()
        {
            if (_groupPanel == null) return;
            _groupPanel.Controls.Clear();
            foreach (RibbonPageGroup group in Groups) _groupPanel.Controls.Add(group.GetBox());
        }
    }

    public class RibbonPageGroupCollection : IEnumerable<RibbonPageGroup>
    {
        private readonly RibbonPage _page;
        private readonly List<RibbonPageGroup> _groups = new List<RibbonPageGroup>();

        internal RibbonPageGroupCollection(RibbonPage page)
        {
            _page = page;
        }

        public void Insert(int index, RibbonPageGroup group)
        {
            index = Math.Max(0, Math.Min(index, _groups.Count));
            _groups.Insert(index, group);
            group.Page = _page;
            _page.RequestGroupsSync();
        }

        public void RemoveAt(int index)
        {
            RibbonPageGroup group = _groups[index];
            _groups.RemoveAt(index);
            group.Page = null;
            _page.RequestGroupsSync();
        }

        public IEnumerator<RibbonPageGroup> GetEnumerator() { return _groups.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class RibbonPageGroupEventArgs : EventArgs
    {
        public RibbonPageGroupEventArgs(RibbonPageGroup pageGroup)
        {
            PageGroup = pageGroup;
        }

        public RibbonPageGroup PageGroup { get; private set; }
    }

    public delegate void RibbonPageGroupEventHandler(object sender, RibbonPageGroupEventArgs e);

    /// <summary>A group of a page: a GroupBox titled with the group text, holding a ToolStrip of the item links.</summary>
    public class RibbonPageGroup
    {
        private string _text;
        private bool _showCaptionButton = true;
        private DevExpress.Utils.SuperToolTip _superTip;
        private GroupBox _box;
        private ToolStrip _strip;
        private Button _captionButton;
        private ToolTip _toolTip;

        public RibbonPageGroup()
        {
            ItemLinks = new BarItemLinkCollection(() => Ribbon?.Manager);
            ItemLinks.Changed += (s, e) => RequestItemsSync();
        }

        public event RibbonPageGroupEventHandler CaptionButtonClick;

        internal RibbonPage Page { get; set; }

        public BarItemLinkCollection ItemLinks { get; private set; }
        public object Tag { get; set; }
        public RibbonControl Ribbon { get { return Page?.Ribbon; } }

        public string Text
        {
            get { return _text; }
            set { _text = value; if (_box != null) _box.Text = value; }
        }

        /// <summary>Shows the small dialog launcher button that raises CaptionButtonClick.</summary>
        public bool ShowCaptionButton
        {
            get { return _showCaptionButton; }
            set { _showCaptionButton = value; UpdateCaptionButton(); }
        }

        public DevExpress.Utils.SuperToolTip SuperTip
        {
            get { return _superTip; }
            set { _superTip = value; UpdateCaptionButton(); }
        }

        /// <summary>Raises CaptionButtonClick, as a click on the dialog launcher button does.</summary>
        internal void PerformCaptionButtonClick()
        {
            CaptionButtonClick?.Invoke(this, new RibbonPageGroupEventArgs(this));
        }

        internal GroupBox GetBox()
        {
            if (_box == null)
            {
                _box = new GroupBox { Text = _text, Height = 90, Padding = new Padding(3, 3, 3, 3), Margin = new Padding(2) };
                _strip = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden, CanOverflow = false, BackColor = Color.Transparent };
                _captionButton = new Button { Text = "...", Size = new Size(22, 16), FlatStyle = FlatStyle.Flat, Anchor = AnchorStyles.Right | AnchorStyles.Top, TabStop = false, Padding = Padding.Empty, Font = new Font(SystemFonts.DefaultFont.FontFamily, 6f) };
                _captionButton.Click += (s, e) => PerformCaptionButtonClick();
                _toolTip = new ToolTip();
                _box.Controls.Add(_strip);
                _box.Controls.Add(_captionButton);
                _box.Disposed += (s, e) => _toolTip.Dispose();
                SyncItems();
                UpdateCaptionButton();
            }
            return _box;
        }

        private void UpdateCaptionButton()
        {
            if (_captionButton == null) return;
            _captionButton.Visible = _showCaptionButton;
            _captionButton.Location = new Point(_box.Width - _captionButton.Width - 2, 0);
            _captionButton.BringToFront();
            _toolTip.SetToolTip(_captionButton, _superTip != null ? _superTip.ToString() : _text);
        }

        private void RequestItemsSync()
        {
            if (Ribbon != null) Ribbon.RequestSync(ItemLinks, SyncItems);
            else SyncItems();
        }

        private void SyncItems()
        {
            if (_strip == null) return;
            ItemLinks.FillViews(_strip.Items, BarViewKind.Ribbon);
            int width = _strip.GetPreferredSize(Size.Empty).Width + _box.Padding.Horizontal + 8;
            if (_box.Text != null) width = Math.Max(width, TextRenderer.MeasureText(_box.Text, _box.Font).Width + 30);
            _box.Width = width;
            UpdateCaptionButton();
        }
    }

    public class RibbonPageCategoryCollection : IEnumerable<RibbonPageCategory>
    {
        private readonly RibbonControl _ribbon;
        private readonly List<RibbonPageCategory> _categories = new List<RibbonPageCategory>();

        internal RibbonPageCategoryCollection(RibbonControl ribbon)
        {
            _ribbon = ribbon;
        }

        public void Add(RibbonPageCategory category)
        {
            Insert(_categories.Count, category);
        }

        public void Insert(int index, RibbonPageCategory category)
        {
            if (_categories.Contains(category)) return;
            index = Math.Max(0, Math.Min(index, _categories.Count));
            _categories.Insert(index, category);
            category.Ribbon = _ribbon;
            _ribbon.RequestPagesSync();
        }

        public void Remove(RibbonPageCategory category)
        {
            if (!_categories.Remove(category)) return;
            category.Ribbon = null;
            _ribbon.RequestPagesSync();
        }

        public void RemoveAt(int index)
        {
            Remove(_categories[index]);
        }

        public RibbonPageCategory GetCategoryByName(string name)
        {
            return _categories.FirstOrDefault(c => c.Name == name);
        }

        public IEnumerator<RibbonPageCategory> GetEnumerator() { return _categories.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A contextual tab category: its pages are shown after the default pages while it is visible.</summary>
    public class RibbonPageCategory
    {
        private bool _visible = true;
        private Color _color;

        public RibbonPageCategory()
        {
            Pages = new RibbonPageCollection(null, this);
        }

        public RibbonPageCollection Pages { get; private set; }
        public RibbonControl Ribbon { get; internal set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public object Tag { get; set; }

        public Color Color
        {
            get { return _color; }
            set { _color = value; Ribbon?.RequestPagesSync(); }
        }

        public bool Visible
        {
            get { return _visible; }
            set { if (_visible != value) { _visible = value; Ribbon?.RequestPagesSync(); } }
        }
    }

    public class RibbonQuickAccessToolbar
    {
        internal RibbonQuickAccessToolbar(RibbonControl ribbon)
        {
            Ribbon = ribbon;
            ItemLinks = new BarItemLinkCollection(() => ribbon.Manager);
        }

        public BarItemLinkCollection ItemLinks { get; private set; }
        public RibbonControl Ribbon { get; private set; }
    }

    /// <summary>The status bar: a ToolStrip of item links (aligned left or right); plain controls dock beside it.</summary>
    public class RibbonStatusBar : Control
    {
        private readonly ToolStrip _strip;

        public RibbonStatusBar()
        {
            _strip = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden, Name = "statusItems" };
            Controls.Add(_strip);
            ItemLinks = new BarItemLinkCollection(() => Ribbon?.Manager);
            ItemLinks.Changed += (s, e) => ItemLinks.FillViews(_strip.Items, BarViewKind.Toolbar);
            Dock = DockStyle.Bottom;
            Height = 31;
        }

        public BarItemLinkCollection ItemLinks { get; private set; }
        public RibbonControl Ribbon { get; set; }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // The item strip fills what the docked controls leave, so it must dock last.
            if (e.Control != _strip) _strip.BringToFront();
        }
    }

    /// <summary>A form with a ribbon on top and a status bar; the ribbon's captions become the form title.</summary>
    public class RibbonForm : DevExpress.XtraEditors.XtraForm
    {
        private RibbonControl _ribbon;

        public RibbonControl Ribbon
        {
            get { return _ribbon; }
            set
            {
                if (_ribbon != null) _ribbon.OwnerForm = null;
                _ribbon = value;
                if (_ribbon != null)
                {
                    _ribbon.OwnerForm = this;
                    _ribbon.UpdateFormText();
                }
            }
        }

        public RibbonStatusBar StatusBar { get; set; }
    }

    /// <summary>The application button's menu; LargeImagesText shows 32 pixel glyphs.</summary>
    public class ApplicationMenu : PopupMenu
    {
        public MenuDrawMode MenuDrawMode { get; set; }

        internal override BarViewKind MenuKind
        {
            get { return MenuDrawMode == MenuDrawMode.LargeImagesText ? BarViewKind.LargeMenu : BarViewKind.Menu; }
        }
    }

    public class GalleryItemClickEventArgs : EventArgs
    {
        public GalleryItemClickEventArgs(GalleryItem item)
        {
            Item = item;
        }

        public GalleryItem Item { get; private set; }
    }

    public delegate void GalleryItemClickEventHandler(object sender, GalleryItemClickEventArgs e);

    public class InplaceGalleryEventArgs : EventArgs
    {
        public InplaceGalleryEventArgs(Gallery.PopupGallery popupGallery)
        {
            PopupGallery = popupGallery;
        }

        public Gallery.PopupGallery PopupGallery { get; private set; }
    }

    public delegate void InplaceGalleryEventHandler(object sender, InplaceGalleryEventArgs e);

    /// <summary>A gallery entry; a click on it in the ribbon raises its ItemClick (sender: the item).</summary>
    public class GalleryItem
    {
        public event GalleryItemClickEventHandler ItemClick;

        public string Caption { get; set; }
        public string Description { get; set; }
        public Image Image { get; set; }
        public object Tag { get; set; }
        public bool Visible { get; set; } = true;

        internal void RaiseItemClick()
        {
            ItemClick?.Invoke(this, new GalleryItemClickEventArgs(this));
        }
    }

    public class GalleryItemCollection : IEnumerable<GalleryItem>
    {
        private readonly List<GalleryItem> _items = new List<GalleryItem>();

        public void Add(GalleryItem item)
        {
            _items.Add(item);
        }

        public IEnumerator<GalleryItem> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class GalleryItemGroup
    {
        public GalleryItemGroup()
        {
            Items = new GalleryItemCollection();
        }

        public GalleryItemCollection Items { get; private set; }
    }

    /// <summary>A bar item showing a gallery: the first ColumnCount items inline, all of them in a drop-down.</summary>
    public class RibbonGalleryBarItem : BarItem
    {
        public RibbonGalleryBarItem(BarManager manager)
        {
            Gallery = new Gallery.InRibbonGallery();
            manager?.Items.Add(this);
        }

        public Gallery.InRibbonGallery Gallery { get; private set; }

        internal override ToolStripItem CreateView(BarItemLink link, BarViewKind kind)
        {
            Control strip = Gallery.CreateStrip();
            strip.MinimumSize = strip.GetPreferredSize(Size.Empty);
            var host = new ToolStripControlHost(strip) { AutoSize = false, Size = strip.MinimumSize };
            host.Disposed += (s, e) => strip.Dispose();
            return host;
        }

        internal override void UpdateView(ToolStripItem view, BarViewKind kind)
        {
            view.Enabled = Enabled;
            view.Available = Visibility != BarItemVisibility.Never;
            view.ToolTipText = SuperTip != null ? SuperTip.ToString() : Hint;
        }
    }
}

namespace DevExpress.XtraBars.Ribbon.Gallery
{
    public class GalleryItemGroupCollection : IEnumerable<GalleryItemGroup>
    {
        private readonly List<GalleryItemGroup> _groups = new List<GalleryItemGroup>();

        public void Add(GalleryItemGroup group)
        {
            _groups.Add(group);
        }

        public IEnumerator<GalleryItemGroup> GetEnumerator() { return _groups.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>The drop-down of an in-ribbon gallery; a click in it raises its ItemClick (not the item's).</summary>
    public class PopupGallery
    {
        public event GalleryItemClickEventHandler ItemClick;

        public bool SynchWithInRibbonGallery { get; set; }

        internal void RaiseItemClick(GalleryItem item)
        {
            ItemClick?.Invoke(this, new GalleryItemClickEventArgs(item));
        }
    }

    public class InRibbonGallery
    {
        private PopupGallery _popup;
        private ToolStripDropDown _dropDown;

        internal InRibbonGallery()
        {
            Groups = new GalleryItemGroupCollection();
        }

        /// <summary>Raised once, before the drop-down gallery is first shown.</summary>
        public event InplaceGalleryEventHandler InitDropDownGallery;

        public GalleryItemGroupCollection Groups { get; private set; }
        public int ColumnCount { get; set; } = 4;
        public Size ImageSize { get; set; } = new Size(32, 32);
        public bool ShowItemText { get; set; }

        private IEnumerable<GalleryItem> VisibleItems
        {
            get { return Groups.SelectMany(g => g.Items).Where(i => i.Visible); }
        }

        private Button CreateItemButton(GalleryItem item, Action click)
        {
            var button = new Button
            {
                Image = item.Image == null ? null : new Bitmap(item.Image, ImageSize),
                Text = ShowItemText ? item.Caption : string.Empty,
                TextImageRelation = TextImageRelation.ImageAboveText,
                FlatStyle = FlatStyle.Flat,
                Size = new Size(ImageSize.Width + 40, ImageSize.Height + (ShowItemText ? 24 : 8)),
                Margin = new Padding(1),
                Tag = item,
            };
            button.FlatAppearance.BorderSize = 0;
            button.Click += (s, e) => click();
            return button;
        }

        /// <summary>The control shown in the ribbon: a row of item buttons and a drop-down arrow.</summary>
        internal Control CreateStrip()
        {
            var panel = new FlowLayoutPanel { WrapContents = false, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
            foreach (GalleryItem item in VisibleItems.Take(ColumnCount))
            {
                GalleryItem current = item;
                panel.Controls.Add(CreateItemButton(item, current.RaiseItemClick));
            }
            var arrow = new Button { Text = "\u25BE", Width = 18, Height = ImageSize.Height + (ShowItemText ? 24 : 8), FlatStyle = FlatStyle.Flat };
            arrow.Click += (s, e) => ShowDropDown(arrow);
            panel.Disposed += (s, e) => { _dropDown?.Dispose(); _dropDown = null; };
            panel.Controls.Add(arrow);
            return panel;
        }

        private void ShowDropDown(Control anchor)
        {
            if (_popup == null)
            {
                _popup = new PopupGallery();
                InitDropDownGallery?.Invoke(this, new InplaceGalleryEventArgs(_popup));
            }
            if (_dropDown == null)
            {
                // Built once and shown again at each opening, until the ribbon's strip goes.
                _dropDown = new ToolStripDropDown();
                var flow = new FlowLayoutPanel { WrapContents = true };
                foreach (GalleryItem item in VisibleItems)
                {
                    GalleryItem current = item;
                    flow.Controls.Add(CreateItemButton(item, () =>
                    {
                        _dropDown.Close();
                        _popup.RaiseItemClick(current);
                    }));
                }
                // Sized from its buttons: Mono leaves an auto-sized panel in a drop-down at its default size.
                int count = flow.Controls.Count, columns = Math.Max(1, Math.Min(ColumnCount, count));
                Size cell = count == 0 ? Size.Empty : flow.Controls[0].Size + new Size(2, 2);
                flow.Size = new Size(cell.Width * columns, cell.Height * ((count + columns - 1) / columns));
                _dropDown.Items.Add(new ToolStripControlHost(flow) { AutoSize = false, Size = flow.Size });
            }
            _dropDown.Show(anchor, new Point(0, anchor.Height));
        }
    }
}
