// Stand-in for DevExpress WinForms for this project, built on System.Windows.Forms, not DevExpress.
// Bar items and their links. An item is a model object; each link of it that is shown somewhere (a ribbon
// group, the quick access toolbar, a status bar, a popup menu) becomes a ToolStripItem whose Tag is the
// BarItemLink. Clicking that ToolStripItem, or calling BarItem.PerformClick(), raises ItemClick.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }

    public enum BarItemLinkAlignment { Default, Left, Right }

    public enum BarButtonStyle { Default, Check, DropDown, CheckDropDown }

    public enum MenuDrawMode { Default, LargeImagesText, SmallImagesText }

    /// <summary>Where a link is shown; it decides the ToolStripItem kind and the glyph size.</summary>
    internal enum BarViewKind { Ribbon, Toolbar, Menu, LargeMenu }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link)
        {
            Item = item;
            Link = link;
        }

        public BarItem Item { get; private set; }
        public BarItemLink Link { get; private set; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>Owns bar items. Between BeginUpdate and EndUpdate the ribbon that uses it postpones redrawing.</summary>
    public class BarManager : Component
    {
        private int _updateCount;

        public BarManager()
        {
            Items = new BarItems(this);
        }

        public BarItems Items { get; private set; }

        public int MaxItemId { get; set; }

        internal bool IsUpdating { get { return _updateCount > 0; } }

        public void BeginUpdate()
        {
            _updateCount++;
        }

        public void EndUpdate()
        {
            if (_updateCount > 0 && --_updateCount == 0)
                OnUpdateEnded();
        }

        internal virtual void OnUpdateEnded() { }
    }

    /// <summary>The items of a bar manager. Removing an item also removes every link to it.</summary>
    public class BarItems : IEnumerable<BarItem>
    {
        private readonly BarManager _manager;
        private readonly List<BarItem> _items = new List<BarItem>();

        internal BarItems(BarManager manager)
        {
            _manager = manager;
        }

        public void Add(BarItem item)
        {
            if (item == null || _items.Contains(item)) return;
            _items.Add(item);
            item.Manager = _manager;
            if (item.Id < 0) item.Id = _manager.MaxItemId++;
            else if (item.Id >= _manager.MaxItemId) _manager.MaxItemId = item.Id + 1;
        }

        public void AddRange(BarItem[] items)
        {
            foreach (BarItem item in items) Add(item);
        }

        public void Remove(BarItem item)
        {
            if (item == null) return;
            foreach (BarItemLink link in item.Links.ToArray())
                link.Collection.Remove(link);
            if (_items.Remove(item) && item.Manager == _manager) item.Manager = null;
        }

        public IEnumerator<BarItem> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// A command item. Property changes are pushed to every ToolStripItem that shows one of its links;
    /// between BeginUpdate and EndUpdate they are pushed once, at the end.
    /// </summary>
    public class BarItem : Component
    {
        private string _caption;
        private bool _enabled = true;
        private Image _glyph, _largeGlyph;
        private string _hint;
        private SuperToolTip _superTip;
        private BarItemVisibility _visibility;
        private RibbonItemStyles _ribbonStyle;
        private BarItemLinkAlignment _alignment;
        private int _updateCount;
        private bool _changedInUpdate;

        internal readonly List<BarItemLink> Links = new List<BarItemLink>();

        public event ItemClickEventHandler ItemClick;

        /// <summary>Raised after a visible property changed; the ToolStripItems showing the item listen to it.</summary>
        internal event EventHandler Changed;

        public int Id { get; set; } = -1;
        public object Tag { get; set; }
        public BarManager Manager { get; internal set; }

        public string Caption { get { return _caption; } set { if (_caption != value) { _caption = value; OnChanged(); } } }
        public bool Enabled { get { return _enabled; } set { if (_enabled != value) { _enabled = value; OnChanged(); } } }
        public Image Glyph { get { return _glyph; } set { if (_glyph != value) { _glyph = value; OnChanged(); } } }
        public Image LargeGlyph { get { return _largeGlyph; } set { if (_largeGlyph != value) { _largeGlyph = value; OnChanged(); } } }
        public string Hint { get { return _hint; } set { if (_hint != value) { _hint = value; OnChanged(); } } }
        public BarItemVisibility Visibility { get { return _visibility; } set { if (_visibility != value) { _visibility = value; OnChanged(); } } }
        public RibbonItemStyles RibbonStyle { get { return _ribbonStyle; } set { if (_ribbonStyle != value) { _ribbonStyle = value; OnChanged(); } } }
        public BarItemLinkAlignment Alignment { get { return _alignment; } set { if (_alignment != value) { _alignment = value; OnChanged(); } } }

        public SuperToolTip SuperTip
        {
            get { return _superTip; }
            set
            {
                if (value == _superTip || (value != null && value.SameAs(_superTip))) return;
                _superTip = value;
                OnChanged();
            }
        }

        public void BeginUpdate()
        {
            _updateCount++;
        }

        public void EndUpdate()
        {
            if (_updateCount > 0 && --_updateCount == 0 && _changedInUpdate)
            {
                _changedInUpdate = false;
                OnChanged();
            }
        }

        internal bool IsUpdating { get { return _updateCount > 0; } }

        protected void OnChanged()
        {
            if (_updateCount > 0)
            {
                _changedInUpdate = true;
                return;
            }
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Does what a user click does: nothing while the item is disabled or hidden, else raises ItemClick.</summary>
        public void PerformClick()
        {
            PerformClick(Links.FirstOrDefault());
        }

        internal void PerformClick(BarItemLink link)
        {
            if (!Enabled || Visibility == BarItemVisibility.Never) return;
            OnClick(link);
        }

        internal virtual void OnClick(BarItemLink link)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, link));
        }

        internal bool IsLarge
        {
            get { return (RibbonStyle & RibbonItemStyles.Large) != 0 || (RibbonStyle == RibbonItemStyles.Default && LargeGlyph != null); }
        }

        /// <summary>Creates the ToolStripItem that shows a link of this item.</summary>
        internal virtual ToolStripItem CreateView(BarItemLink link, BarViewKind kind)
        {
            ToolStripItem view = kind >= BarViewKind.Menu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
            view.Click += (s, e) => PerformClick(link);
            return view;
        }

        /// <summary>Copies caption, state, glyph and tooltip to a ToolStripItem.</summary>
        internal virtual void UpdateView(ToolStripItem view, BarViewKind kind)
        {
            bool large = (kind == BarViewKind.Ribbon && IsLarge) || kind == BarViewKind.LargeMenu;
            Image image = large ? (LargeGlyph ?? Glyph) : (Glyph ?? LargeGlyph);
            view.Text = Caption;
            view.Enabled = Enabled;
            view.Available = Visibility != BarItemVisibility.Never;
            view.Image = image;
            view.ImageScaling = large ? ToolStripItemImageScaling.None : ToolStripItemImageScaling.SizeToFit;
            view.TextImageRelation = kind == BarViewKind.Ribbon && large ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText;
            bool textShown = image == null || kind != BarViewKind.Ribbon || (RibbonStyle & RibbonItemStyles.SmallWithoutText) == 0 || large;
            view.DisplayStyle = image == null ? ToolStripItemDisplayStyle.Text
                : textShown ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Image;
            view.ToolTipText = SuperTip != null ? SuperTip.ToString() : Hint;
            view.Alignment = Alignment == BarItemLinkAlignment.Right ? ToolStripItemAlignment.Right : ToolStripItemAlignment.Left;
        }

        /// <summary>Creates and binds the view of a link: it follows the item's changes until it is disposed.</summary>
        internal ToolStripItem CreateBoundView(BarItemLink link, BarViewKind kind)
        {
            ToolStripItem view = CreateView(link, kind);
            view.Tag = link;
            EventHandler update = (s, e) => UpdateView(view, kind);
            Changed += update;
            view.Disposed += (s, e) => Changed -= update;
            UpdateView(view, kind);
            return view;
        }
    }

    /// <summary>A button that can also be a check button (ButtonStyle Check) with radio groups (GroupIndex).</summary>
    public class BarBaseButtonItem : BarItem
    {
        private bool _down;
        private BarButtonStyle _buttonStyle;

        public int GroupIndex { get; set; }
        public bool AllowAllUp { get; set; } = true;

        public BarButtonStyle ButtonStyle { get { return _buttonStyle; } set { if (_buttonStyle != value) { _buttonStyle = value; OnChanged(); } } }

        /// <summary>The pressed state of a check button. Setting it does not raise the toggle events.</summary>
        public bool Down
        {
            get { return _down; }
            set { SetDown(value); }
        }

        internal virtual bool IsCheckButton
        {
            get { return ButtonStyle == BarButtonStyle.Check || ButtonStyle == BarButtonStyle.CheckDropDown; }
        }

        private bool SetDown(bool value)
        {
            if (_down == value) return false;
            _down = value;
            // Pressing one button of a radio group releases the other buttons of that group.
            if (value && GroupIndex != 0 && Manager != null)
            {
                foreach (BarBaseButtonItem other in Manager.Items.OfType<BarBaseButtonItem>())
                    if (other != this && other.GroupIndex == GroupIndex) other.SetDown(false);
            }
            OnChanged();
            return true;
        }

        internal override void OnClick(BarItemLink link)
        {
            if (IsCheckButton)
            {
                bool newDown = !_down;
                // A pressed radio button stays pressed when its group may not be all up.
                if (newDown || GroupIndex == 0 || AllowAllUp)
                {
                    if (SetDown(newDown)) OnToggledByUser(link);
                }
            }
            base.OnClick(link);
        }

        internal virtual void OnToggledByUser(BarItemLink link) { }

        internal override void UpdateView(ToolStripItem view, BarViewKind kind)
        {
            base.UpdateView(view, kind);
            var button = view as ToolStripButton;
            if (button != null) button.Checked = _down;
            var menuItem = view as ToolStripMenuItem;
            if (menuItem != null) menuItem.Checked = _down;
        }
    }

    /// <summary>A button; with ButtonStyle DropDown and a PopupMenu as DropDownControl it is a split button.</summary>
    public class BarButtonItem : BarBaseButtonItem
    {
        private PopupControl _dropDownControl;

        public PopupControl DropDownControl { get { return _dropDownControl; } set { _dropDownControl = value; OnChanged(); } }

        internal override ToolStripItem CreateView(BarItemLink link, BarViewKind kind)
        {
            var menu = DropDownControl as PopupMenu;
            if (ButtonStyle != BarButtonStyle.DropDown || menu == null) return base.CreateView(link, kind);

            ToolStripDropDownItem view;
            if (kind >= BarViewKind.Menu)
            {
                view = new ToolStripMenuItem();
                view.Click += (s, e) => PerformClick(link);
            }
            else
            {
                var split = new ToolStripSplitButton();
                split.ButtonClick += (s, e) => PerformClick(link);
                view = split;
            }
            menu.Fill(view.DropDownItems);
            view.DropDownOpening += (s, e) =>
            {
                if (menu.RaiseBeforePopup()) menu.Fill(view.DropDownItems);
            };
            return view;
        }
    }

    /// <summary>A check button: Checked is the pressed state.</summary>
    public class BarCheckItem : BarBaseButtonItem
    {
        public bool Checked { get { return Down; } set { Down = value; } }

        internal override bool IsCheckButton { get { return true; } }
    }

    /// <summary>A toggle button; ToggleChanged is raised when the user toggles it (Down already holds the new state).</summary>
    public class BarToggleButtonItem : BarCheckItem
    {
        public event ItemClickEventHandler ToggleChanged;

        internal override void OnToggledByUser(BarItemLink link)
        {
            ToggleChanged?.Invoke(this, new ItemClickEventArgs(this, link));
        }
    }

    /// <summary>A drop-down of other items; Popup is raised each time it opens.</summary>
    public class BarSubItem : BarItem
    {
        public BarSubItem()
        {
            ItemLinks = new BarItemLinkCollection(() => Manager);
        }

        public event EventHandler Popup;

        public BarItemLinkCollection ItemLinks { get; private set; }

        public BarItemLink AddItem(BarItem item)
        {
            return ItemLinks.Add(item);
        }

        internal override ToolStripItem CreateView(BarItemLink link, BarViewKind kind)
        {
            ToolStripDropDownItem view = kind >= BarViewKind.Menu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
            BarViewKind itemKind = kind == BarViewKind.LargeMenu ? kind : BarViewKind.Menu;
            ItemLinks.FillViews(view.DropDownItems, itemKind);
            view.DropDownOpening += (s, e) =>
            {
                Popup?.Invoke(this, EventArgs.Empty);
                ItemLinks.FillViews(view.DropDownItems, itemKind);
            };
            return view;
        }
    }

    /// <summary>An item that shows an editor (spin, check box, text, progress bar) made from its repository item.</summary>
    public class BarEditItem : BarItem
    {
        private RepositoryItem _edit;
        private object _editValue;
        private int _width = 100;

        public BarEditItem() { }

        public BarEditItem(BarManager manager, RepositoryItem edit)
        {
            _edit = edit;
            manager?.Items.Add(this);
        }

        public event EventHandler EditValueChanged;

        /// <summary>Raised when EditValue changes, so the shown editors take the new value.</summary>
        internal event EventHandler EditValuePushed;

        public RepositoryItem Edit { get { return _edit; } set { if (_edit != value) { _edit = value; OnChanged(); } } }
        public HorzAlignment CaptionAlignment { get; set; }
        public int Width { get { return _width; } set { if (_width != value) { _width = value; OnChanged(); } } }

        /// <summary>The edited value. A change raises EditValueChanged, except between BeginUpdate and EndUpdate.</summary>
        public object EditValue
        {
            get { return _editValue; }
            set
            {
                if (Equals(_editValue, value)) return;
                _editValue = value;
                EditValuePushed?.Invoke(this, EventArgs.Empty);
                if (!IsUpdating) EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal override ToolStripItem CreateView(BarItemLink link, BarViewKind kind)
        {
            Control editor = Edit != null ? Edit.CreateInplaceEditor(this) : new Label();
            var panel = new EditorPanel(editor);
            var host = new ToolStripControlHost(panel) { AutoSize = false };
            host.Disposed += (s, e) => panel.Dispose();
            return host;
        }

        internal override void UpdateView(ToolStripItem view, BarViewKind kind)
        {
            var host = (ToolStripControlHost)view;
            var panel = (EditorPanel)host.Control;
            host.Enabled = Enabled;
            host.Available = Visibility != BarItemVisibility.Never;
            host.ToolTipText = SuperTip != null ? SuperTip.ToString() : Hint;
            host.Alignment = Alignment == BarItemLinkAlignment.Right ? ToolStripItemAlignment.Right : ToolStripItemAlignment.Left;
            var check = panel.Editor as DevExpress.XtraEditors.CheckEdit;
            // A check box shows the caption itself; other editors get a caption label on their left.
            if (check != null) check.Properties.Caption = Caption;
            panel.Caption.Text = check != null ? null : Caption;
            panel.Caption.Visible = !string.IsNullOrEmpty(panel.Caption.Text);
            int captionWidth = panel.Caption.Visible ? panel.Caption.PreferredWidth + 4 : 0;
            // The strip lays the host out at its control's preferred size, so the panel asks for this size.
            panel.MinimumSize = new Size(Width + captionWidth, panel.Height);
            host.Size = panel.MinimumSize;
        }

        /// <summary>The caption label and the editor of a shown edit item.</summary>
        private sealed class EditorPanel : Panel
        {
            internal readonly Label Caption = new Label { AutoSize = true, Dock = DockStyle.Left, TextAlign = ContentAlignment.MiddleLeft };
            internal readonly Control Editor;

            internal EditorPanel(Control editor)
            {
                Editor = editor;
                Height = Math.Max(editor.Height, 22);
                editor.Dock = DockStyle.Fill;
                Controls.Add(editor);
                Controls.Add(Caption);
            }
        }
    }

    /// <summary>A link of an item in one place (a group, a menu, a toolbar).</summary>
    public class BarItemLink
    {
        private bool _beginGroup;

        internal BarItemLink(BarItemLinkCollection collection, BarItem item)
        {
            Collection = collection;
            Item = item;
        }

        internal BarItemLinkCollection Collection { get; private set; }

        public BarItem Item { get; private set; }

        /// <summary>The manager of the place the link is in (for a ribbon group: the ribbon's manager).</summary>
        public BarManager Manager { get { return Collection.Manager ?? Item.Manager; } }

        public string KeyTip { get; set; }

        /// <summary>Starts a new visual group: a separator is shown before the link.</summary>
        public bool BeginGroup
        {
            get { return _beginGroup; }
            set { if (_beginGroup != value) { _beginGroup = value; Collection.OnChanged(CollectionChangeAction.Refresh, this); } }
        }
    }

    /// <summary>An ordered list of links; its owner redraws when it changes.</summary>
    public class BarItemLinkCollection : IEnumerable<BarItemLink>
    {
        private readonly List<BarItemLink> _links = new List<BarItemLink>();
        private readonly Func<BarManager> _manager;

        internal BarItemLinkCollection(Func<BarManager> manager)
        {
            _manager = manager;
        }

        public event CollectionChangeEventHandler CollectionChanged;

        /// <summary>Raised on every change, for the control that shows the links.</summary>
        internal event EventHandler Changed;

        internal BarManager Manager { get { return _manager(); } }

        public int Count { get { return _links.Count; } }

        public BarItemLink this[int index] { get { return _links[index]; } }

        public BarItemLink Add(BarItem item)
        {
            return Insert(_links.Count, item);
        }

        /// <summary>Adds a link at the index (clamped to the list). A null item adds nothing and gives null.</summary>
        public BarItemLink Insert(int index, BarItem item)
        {
            if (item == null) return null;
            index = Math.Max(0, Math.Min(index, _links.Count));
            var link = new BarItemLink(this, item);
            _links.Insert(index, link);
            item.Links.Add(link);
            OnChanged(CollectionChangeAction.Add, link);
            return link;
        }

        public void Remove(BarItemLink link)
        {
            if (link == null || !_links.Remove(link)) return;
            link.Item.Links.Remove(link);
            OnChanged(CollectionChangeAction.Remove, link);
        }

        public void Clear()
        {
            if (_links.Count == 0) return;
            foreach (BarItemLink link in _links) link.Item.Links.Remove(link);
            _links.Clear();
            OnChanged(CollectionChangeAction.Refresh, null);
        }

        internal void OnChanged(CollectionChangeAction action, BarItemLink link)
        {
            Changed?.Invoke(this, EventArgs.Empty);
            CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(action, link));
        }

        /// <summary>Replaces the ToolStripItems of a strip or menu with views of these links.</summary>
        internal void FillViews(ToolStripItemCollection target, BarViewKind kind)
        {
            DisposeItems(target);
            target.AddRange(CreateViews(kind).ToArray());
        }

        /// <summary>New views of these links, with a separator before each BeginGroup link.</summary>
        internal List<ToolStripItem> CreateViews(BarViewKind kind)
        {
            var views = new List<ToolStripItem>();
            foreach (BarItemLink link in _links)
            {
                if (link.BeginGroup && views.Count > 0) views.Add(new ToolStripSeparator());
                views.Add(link.Item.CreateBoundView(link, kind));
            }
            return views;
        }

        internal static void DisposeItems(ToolStripItemCollection items)
        {
            foreach (ToolStripItem old in items.Cast<ToolStripItem>().ToArray()) old.Dispose();
            items.Clear();
        }

        public IEnumerator<BarItemLink> GetEnumerator() { return _links.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>Base of the controls a button can drop down.</summary>
    public class PopupControl : Component { }

    /// <summary>A context menu of bar item links; BeforePopup is raised each time before it opens.</summary>
    public class PopupMenu : PopupControl
    {
        private ContextMenuStrip _strip;

        public PopupMenu()
        {
            ItemLinks = new BarItemLinkCollection(() => Manager ?? Ribbon?.Manager);
        }

        public event CancelEventHandler BeforePopup;

        public BarItemLinkCollection ItemLinks { get; private set; }
        public BarManager Manager { get; set; }
        public RibbonControl Ribbon { get; set; }

        internal virtual BarViewKind MenuKind { get { return BarViewKind.Menu; } }

        /// <summary>Raises BeforePopup; false when a handler cancelled the popup.</summary>
        internal bool RaiseBeforePopup()
        {
            var e = new CancelEventArgs();
            BeforePopup?.Invoke(this, e);
            return !e.Cancel;
        }

        internal void Fill(ToolStripItemCollection target)
        {
            ItemLinks.FillViews(target, MenuKind);
        }

        /// <summary>Opens the menu at a point of a control (after BeforePopup).</summary>
        internal void Show(Control control, Point location)
        {
            if (!RaiseBeforePopup()) return;
            if (_strip == null)
            {
                _strip = new ContextMenuStrip();
                if (MenuKind == BarViewKind.LargeMenu) _strip.ImageScalingSize = new Size(32, 32);
            }
            Fill(_strip.Items);
            _strip.Show(control, location);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _strip?.Dispose();
            base.Dispose(disposing);
        }
    }
}

namespace DevExpress.XtraBars.Utils
{
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public static class FocusHelper
    {
        /// <summary>Focuses the WinForms control behind a window handle (a form is activated).</summary>
        public static void SetFocus(HandleRef handle)
        {
            Control control = Control.FromHandle(handle.Handle);
            var form = control as Form;
            if (form != null) form.Activate();
            else control?.Focus();
        }
    }
}
