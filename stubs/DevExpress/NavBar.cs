// Stand-in for DevExpress WinForms for this project, built on System.Windows.Forms, not DevExpress.
// A navigation bar: a scrolling FlowLayoutPanel of group header buttons and link buttons. In the navigation
// pane style only the active group's links show; in the explorer bar style every expanded group's links show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraNavBar.ViewInfo;

namespace DevExpress.XtraNavBar
{
    public enum LinkSelectionModeType { None, OneInGroup, OneInControl, OneInGroupAndAllowAutoSelect }

    public enum NavBarGroupStyle { Default, LargeIconsText, SmallIconsText, SmallIconsList, LargeIconsList }

    public enum NavBarImage { Default, Large, Small }

    public enum NavBarViewKind { Default, ExplorerBar, NavigationPane, SideBar }

    public class NavBarAppearances
    {
        public AppearanceObject ItemDisabled { get; } = new AppearanceObject();
        public AppearanceObject ItemHotTracked { get; } = new AppearanceObject();
        public AppearanceObject ItemPressed { get; } = new AppearanceObject();
    }

    public class NavPaneOptions
    {
        public int ExpandedWidth { get; set; } = 200;
        public bool ShowExpandButton { get; set; } = true;
        public bool ShowOverflowButton { get; set; } = true;
        public bool ShowOverflowPanel { get; set; } = true;
        public bool ShowSplitter { get; set; } = true;
    }

    public class NavBarLinkEventArgs : EventArgs
    {
        public NavBarLinkEventArgs(NavBarItemLink link)
        {
            Link = link;
        }

        public NavBarItemLink Link { get; private set; }
    }

    public delegate void NavBarLinkEventHandler(object sender, NavBarLinkEventArgs e);

    public class NavBarSelectedLinkChangedEventArgs : EventArgs
    {
        public NavBarSelectedLinkChangedEventArgs(NavBarGroup group, NavBarItemLink link)
        {
            Group = group;
            Link = link;
        }

        public NavBarGroup Group { get; private set; }
        public NavBarItemLink Link { get; private set; }
    }

    public delegate void NavBarSelectedLinkChangedEventHandler(object sender, NavBarSelectedLinkChangedEventArgs e);

    /// <summary>An entry of the nav bar; each group shows it through a link. A click on a link raises LinkClicked.</summary>
    public class NavBarItem
    {
        public NavBarItem() { }

        public NavBarItem(string caption)
        {
            Caption = caption;
        }

        public event NavBarLinkEventHandler LinkClicked;

        public string Caption { get; set; }
        public Image LargeImage { get; set; }
        public Image SmallImage { get; set; }
        public object Tag { get; set; }

        internal void RaiseLinkClicked(object sender, NavBarItemLink link)
        {
            LinkClicked?.Invoke(sender, new NavBarLinkEventArgs(link));
        }
    }

    public class NavBarItemLink
    {
        public NavBarItemLink(NavBarItem item)
        {
            Item = item;
        }

        public NavBarItem Item { get; private set; }
        internal NavBarGroup Group { get; set; }
    }

    public class NavBarItemLinkCollection : IEnumerable<NavBarItemLink>
    {
        private readonly NavBarGroup _group;
        internal readonly List<NavBarItemLink> Links = new List<NavBarItemLink>();

        internal NavBarItemLinkCollection(NavBarGroup group)
        {
            _group = group;
        }

        public int Count { get { return Links.Count; } }

        public NavBarItemLink this[int index] { get { return Links[index]; } }

        public NavBarItemLink Add(NavBarItem item)
        {
            var link = new NavBarItemLink(item);
            AddRange(new[] { link });
            return link;
        }

        public void AddRange(NavBarItemLink[] links)
        {
            foreach (NavBarItemLink link in links)
            {
                link.Group = _group;
                Links.Add(link);
            }
            _group.NavBar?.OnGroupLinksChanged(_group);
        }

        public IEnumerator<NavBarItemLink> GetEnumerator() { return Links.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class NavBarGroup
    {
        private bool _expanded;

        public NavBarGroup()
        {
            ItemLinks = new NavBarItemLinkCollection(this);
        }

        internal NavBarControl NavBar { get; set; }

        public NavBarItemLinkCollection ItemLinks { get; private set; }
        public AppearanceObject AppearanceBackground { get; } = new AppearanceObject();
        public string Caption { get; set; }
        public string Name { get; set; }
        public NavBarImage GroupCaptionUseImage { get; set; }
        public NavBarGroupStyle GroupStyle { get; set; }

        public bool Expanded
        {
            get { return _expanded; }
            set { _expanded = value; NavBar?.Rebuild(); }
        }

        /// <summary>The position of the selected link in this group (-1: none); setting it selects that link.</summary>
        public int SelectedLinkIndex
        {
            get { return NavBar?.SelectedLink == null ? -1 : ItemLinks.Links.IndexOf(NavBar.SelectedLink); }
            set
            {
                if (NavBar != null && value >= 0 && value < ItemLinks.Count) NavBar.SelectedLink = ItemLinks[value];
            }
        }
    }

    public class NavBarGroupCollection : IEnumerable<NavBarGroup>
    {
        private readonly NavBarControl _navBar;
        private readonly List<NavBarGroup> _groups = new List<NavBarGroup>();

        internal NavBarGroupCollection(NavBarControl navBar)
        {
            _navBar = navBar;
        }

        public int Count { get { return _groups.Count; } }

        public NavBarGroup this[int index] { get { return _groups[index]; } }

        public void Add(NavBarGroup group)
        {
            AddRange(new[] { group });
        }

        public void AddRange(NavBarGroup[] groups)
        {
            foreach (NavBarGroup group in groups)
            {
                _groups.Add(group);
                group.NavBar = _navBar;
                _navBar.OnGroupLinksChanged(group);
            }
            _navBar.Rebuild();
        }

        public IEnumerator<NavBarGroup> GetEnumerator() { return _groups.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>The items of a nav bar (an item linked into one of its groups is added here too). Clear also drops their links.</summary>
    public class NavBarItemCollection : IEnumerable<NavBarItem>
    {
        private readonly NavBarControl _navBar;
        internal readonly List<NavBarItem> Items = new List<NavBarItem>();

        internal NavBarItemCollection(NavBarControl navBar)
        {
            _navBar = navBar;
        }

        public int Count { get { return Items.Count; } }

        public void Add(NavBarItem item)
        {
            if (!Items.Contains(item)) Items.Add(item);
            _navBar.Rebuild();
        }

        public void AddRange(NavBarItem[] items)
        {
            foreach (NavBarItem item in items)
                if (!Items.Contains(item)) Items.Add(item);
            _navBar.Rebuild();
        }

        public void Clear()
        {
            foreach (NavBarGroup group in _navBar.Groups)
                group.ItemLinks.Links.RemoveAll(link => Items.Contains(link.Item));
            if (_navBar.SelectedLink != null && Items.Contains(_navBar.SelectedLink.Item)) _navBar.SelectedLink = null;
            Items.Clear();
            _navBar.Rebuild();
        }

        public IEnumerator<NavBarItem> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class NavBarControl : Control, ISupportInitialize
    {
        private readonly FlowLayoutPanel _panel;
        private NavBarGroup _activeGroup;
        private NavBarItemLink _selectedLink;
        private BaseViewInfoRegistrator _view;
        private NavBarViewKind _paintStyleKind;
        private bool _hideGroupCaptions;
        private int _updateCount;
        private bool _rebuildPending;

        public NavBarControl()
        {
            Groups = new NavBarGroupCollection(this);
            Items = new NavBarItemCollection(this);
            Appearance = new NavBarAppearances();
            OptionsNavPane = new NavPaneOptions();
            _panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
            _panel.Resize += (s, e) => FitWidths();
            Controls.Add(_panel);
        }

        public event NavBarSelectedLinkChangedEventHandler SelectedLinkChanged;

        public NavBarGroupCollection Groups { get; private set; }
        public NavBarItemCollection Items { get; private set; }
        public NavBarAppearances Appearance { get; private set; }
        public NavPaneOptions OptionsNavPane { get; private set; }
        public LinkSelectionModeType LinkSelectionMode { get; set; }
        public string ContentButtonHint { get; set; }
        public bool ExplorerBarShowGroupButtons { get; set; } = true;
        public Cursor HotTrackedItemCursor { get; set; } = Cursors.Hand;
        public bool StoreDefaultPaintStyleName { get; set; }

        public bool HideGroupCaptions { get { return _hideGroupCaptions; } set { _hideGroupCaptions = value; Rebuild(); } }
        public NavBarViewKind PaintStyleKind { get { return _paintStyleKind; } set { _paintStyleKind = value; Rebuild(); } }
        public BaseViewInfoRegistrator View { get { return _view; } set { _view = value; Rebuild(); } }

        /// <summary>The group whose links the navigation pane shows.</summary>
        public NavBarGroup ActiveGroup
        {
            get { return _activeGroup ?? Groups.FirstOrDefault(); }
            set { _activeGroup = value; Rebuild(); }
        }

        /// <summary>The selected link; a change raises SelectedLinkChanged (also during BeginUpdate).</summary>
        public NavBarItemLink SelectedLink
        {
            get { return _selectedLink; }
            set
            {
                if (value == _selectedLink) return;
                _selectedLink = value;
                PaintSelection();
                SelectedLinkChanged?.Invoke(this, new NavBarSelectedLinkChangedEventArgs(value?.Group, value));
            }
        }

        public void BeginUpdate()
        {
            _updateCount++;
        }

        public void EndUpdate()
        {
            if (_updateCount > 0 && --_updateCount == 0 && _rebuildPending) Rebuild();
        }

        /// <summary>Does what a click on the link does: raises the item's LinkClicked and selects the link.</summary>
        internal void ClickLink(NavBarItemLink link)
        {
            link.Item.RaiseLinkClicked(this, link);
            if (LinkSelectionMode != LinkSelectionModeType.None) SelectedLink = link;
        }

        internal void OnGroupLinksChanged(NavBarGroup group)
        {
            foreach (NavBarItemLink link in group.ItemLinks)
                if (!Items.Items.Contains(link.Item)) Items.Items.Add(link.Item);
            Rebuild();
        }

        internal void Rebuild()
        {
            if (_updateCount > 0)
            {
                _rebuildPending = true;
                return;
            }
            _rebuildPending = false;
            foreach (Control old in _panel.Controls.Cast<Control>().ToArray()) old.Dispose();
            bool pane = PaintStyleKind != NavBarViewKind.ExplorerBar;
            foreach (NavBarGroup group in Groups)
            {
                if (!HideGroupCaptions && (View == null || View.ShowGroupCaption(group)))
                {
                    var header = new Button { Text = group.Caption, FlatStyle = FlatStyle.Flat, Height = 26, TextAlign = ContentAlignment.MiddleLeft, Tag = group };
                    header.Font = new Font(header.Font, FontStyle.Bold);
                    NavBarGroup current = group;
                    // The rebuild disposes the header, so it runs after the click has finished.
                    header.Click += (s, e) => BeginInvoke((Action)(() =>
                    {
                        if (pane) ActiveGroup = current;
                        else current.Expanded = !current.Expanded;
                    }));
                    _panel.Controls.Add(header);
                }
                if (pane ? group != ActiveGroup : !group.Expanded) continue;
                foreach (NavBarItemLink link in group.ItemLinks)
                    _panel.Controls.Add(CreateLinkButton(group, link));
            }
            FitWidths();
            PaintSelection();
        }

        private Button CreateLinkButton(NavBarGroup group, NavBarItemLink link)
        {
            bool large = group.GroupStyle == NavBarGroupStyle.LargeIconsText || group.GroupStyle == NavBarGroupStyle.LargeIconsList;
            var button = new Button
            {
                Text = link.Item.Caption, Tag = link, FlatStyle = FlatStyle.Flat, Cursor = HotTrackedItemCursor,
                Image = large ? (link.Item.LargeImage ?? link.Item.SmallImage) : (link.Item.SmallImage ?? link.Item.LargeImage),
                TextImageRelation = large ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText,
                TextAlign = large ? ContentAlignment.MiddleCenter : ContentAlignment.MiddleLeft,
                ImageAlign = large ? ContentAlignment.MiddleCenter : ContentAlignment.MiddleLeft,
                Height = large ? 60 : 24,
            };
            button.FlatAppearance.BorderSize = 0;
            button.Click += (s, e) => ClickLink(link);
            return button;
        }

        private void FitWidths()
        {
            int width = _panel.ClientSize.Width - _panel.Padding.Horizontal - 6;
            foreach (Control control in _panel.Controls) control.Width = Math.Max(width, 20);
        }

        private void PaintSelection()
        {
            foreach (Button button in _panel.Controls.OfType<Button>().Where(b => b.Tag is NavBarItemLink))
            {
                bool selected = button.Tag == _selectedLink;
                button.BackColor = selected ? SystemColors.Highlight : SystemColors.Control;
                button.ForeColor = selected ? SystemColors.HighlightText : SystemColors.ControlText;
            }
        }

        void ISupportInitialize.BeginInit() { BeginUpdate(); }
        void ISupportInitialize.EndInit() { EndUpdate(); }
    }
}

namespace DevExpress.XtraNavBar.ViewInfo
{
    /// <summary>The paint style of a nav bar. A subclass can hide group captions by overriding ShowGroupCaption.</summary>
    public abstract class BaseViewInfoRegistrator
    {
        public virtual bool ShowGroupCaption(NavBarGroup group)
        {
            return true;
        }
    }

    public class SkinNavigationPaneViewInfoRegistrator : BaseViewInfoRegistrator { }
}
