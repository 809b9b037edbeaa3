/*
 * Shows the framework's configuration pages in one window, listed either as a tree with nested
 * children or as a flat navigation bar, depending on the menu mode fixed at construction. The
 * constructor keeps only the selector for that mode and subscribes to its selection event.
 * ReinitializePages fills that selector from the configuration manager. Each selection deactivates
 * the current page, empties the main panel and hands the chosen page to ActivatePage, which reuses
 * one cached window per page. Form activation and deactivation are passed on to the active page,
 * and context help requests are forwarded to it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraNavBar;
using DevExpress.XtraNavBar.ViewInfo;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;

using draraLix.ApplicationFramework4.Configuration;
using draraLix.ApplicationFramework4.Face.Dx.Resources;
using draraLix.ApplicationFramework4.Commands.Standard;

namespace draraLix.ApplicationFramework4.Face.Dx
{


/// <summary>
/// MultiLevel uses the tree list and walks page children; SimpleLevel uses the nav bar and shows
/// only top-level pages.
/// </summary>
public enum SettingsMenuMode
{
    SimpleLevel,
    MultiLevel
}

public partial class SettingsWindow : XtraForm, IWindow, IControlOwner, IContextHelpProvider
{
    private IAppFramework _appFramework;
    /// <summary>
    /// Filled on a page's first selection and never cleared here, so a page's window and its state
    /// survive switching away and back, and also survive ReinitializePages.
    /// </summary>
    private Dictionary<IConfigurationPage, IWindow> _existingWindows = new Dictionary<IConfigurationPage, IWindow>();
    /// <summary>
    /// Null until the first successful activation; the form's Activated and Deactivate handlers act
    /// on it.
    /// </summary>
    private IConfigurationPage _activePage;
    private SettingsMenuMode _menuMode;

    public SettingsWindow(IAppFramework appFramework, SettingsMenuMode menuMode)
    {
        _appFramework = appFramework;
        _menuMode = menuMode;
        InitializeComponent();

        // Must run after InitializeComponent, because it replaces the view the designer assigned.
        itemsNavBar.View = new NoGroupHeaderViewInfoRegistrator();
        // The selector not used by this mode is taken out of Controls, so only one list appears
        // next to the main panel.
        if (_menuMode == SettingsMenuMode.MultiLevel)
        {
            CreateTreelistColumns();
            itemsTreeList.FocusedNodeChanged += ItemsTreeList_FocusedNodeChanged;
            Controls.Remove(itemsNavBar);
        }
        else if (_menuMode == SettingsMenuMode.SimpleLevel)
        {
            itemsNavBar.SelectedLinkChanged += ItemsNavBar_SelectedLinkChanged;
            Controls.Remove(itemsTreeList);
        }

        this.Activated += SettingsWindow_Activated;
        this.Deactivate += SettingsWindow_Deactivate;
    }

    /// <summary>
    /// AppendNode's first value fills this single column, so each node shows the page title.
    /// </summary>
    private void CreateTreelistColumns()
    {
        itemsTreeList.BeginUpdate();
            TreeListColumn column1 = itemsTreeList.Columns.Add();
            column1.Caption = "Setting";
            column1.VisibleIndex = 0;
        itemsTreeList.EndUpdate();
    }

    /// <summary>
    /// The constructor does not call this, so the selector stays empty until it is called. In
    /// SimpleLevel, setting SelectedLinkIndex to 0 selects the first link.
    /// </summary>
    public void ReinitializePages()
    {
        this.mainPanel.Controls.Clear();
        if (_menuMode == SettingsMenuMode.MultiLevel)
        {
            this.itemsTreeList.Nodes.Clear();
            foreach (IConfigurationPage page in _appFramework.ConfigurationManager.ConfigurationPages)
                CreateTreeListNode(null, page);
        }
        else if (_menuMode == SettingsMenuMode.SimpleLevel)
        {
            itemsNavBar.BeginUpdate();
            try
            {
                itemsNavBar.Items.Clear();
                foreach (IConfigurationPage page in _appFramework.ConfigurationManager.ConfigurationPages)
                {
                    NavBarItem navbarItem = CreateNavBarItem(page);
                    if (navbarItem != null)
                        this.settingsNavBarGroup.ItemLinks.Add(navbarItem);
                }
                this.settingsNavBarGroup.SelectedLinkIndex = 0;
            }
            finally
            {
                itemsNavBar.EndUpdate();
            }
        }
    }

    /// <summary>
    /// Recursive: a hidden page returns before its children are visited, so its whole subtree is
    /// left out. For example, a hidden parent with two visible children adds no nodes. Null
    /// Children marks a leaf.
    /// </summary>
    private TreeListNode CreateTreeListNode(TreeListNode parent, IConfigurationPage childPage)
    {
        if (!childPage.ShouldDisplay)
            return null;

        TreeListNode ret = itemsTreeList.AppendNode(new object[] { childPage.Title }, parent, childPage);
        if (childPage.Children != null)
        {
            foreach (IConfigurationPage grandChild in childPage.Children)
                CreateTreeListNode(ret, grandChild);
        }
        ret.Tag = childPage;

        return ret;
    }

    private NavBarItem CreateNavBarItem(IConfigurationPage childPage)
    {
        if (!childPage.ShouldDisplay)
            return null;

        NavBarItem ret = new NavBarItem(childPage.Title);
        ret.Tag = childPage;
        return ret;
    }

    /// <summary>
    /// Reads the first selected node rather than e.Node. The old page is deactivated before its
    /// control is removed from the panel.
    /// </summary>
    private void ItemsTreeList_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
    {
        if (itemsTreeList.Selection != null && itemsTreeList.Selection.Count > 0)
        {
            if (_activePage != null)
            {
                _activePage.Deactivate();
            }
            this.mainPanel.Controls.Clear();

            TreeListNode selNode = itemsTreeList.Selection[0];
            IConfigurationPage page = selNode.Tag as IConfigurationPage;
            if (page != null)
                ActivatePage(page);
        }
    }

    private void ItemsNavBar_SelectedLinkChanged(object sender, NavBarSelectedLinkChangedEventArgs e)
    {
        if (itemsNavBar.SelectedLink != null)
        {
            if (_activePage != null)
            {
                _activePage.Deactivate();
            }
            this.mainPanel.Controls.Clear();

            IConfigurationPage page = itemsNavBar.SelectedLink.Item.Tag as IConfigurationPage;
            if (page != null)
                ActivatePage(page);
        }
    }

    /// <summary>
    /// The first call for a page runs CreateWindow, and later calls take the window from the cache.
    /// If the window's Control is not an XtraUserControl, nothing is shown and _activePage stays
    /// unchanged. Activate runs only after the control is docked into the panel.
    /// </summary>
    private void ActivatePage(IConfigurationPage page)
    {
        IWindow window;
        if (!_existingWindows.ContainsKey(page))
        {
            window = page.CreateWindow();
            _existingWindows.Add(page, window);
        }
        else
            window = _existingWindows[page];

        XtraUserControl control = window.Control as XtraUserControl;
        if (control != null)
        {
            control.Dock = DockStyle.Fill;
            this.mainPanel.Controls.Add(control);
            page.Activate();
            _activePage = page;
        }
    }

    /// <summary>
    /// When the close comes from Application.Exit, base.OnFormClosing is skipped, so FormClosing
    /// handlers are not raised.
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        if (e.CloseReason != CloseReason.ApplicationExitCall)
            base.OnFormClosing(e);                
    }

    /// <summary>
    /// Deactivating the form deactivates the page, and activating it again reactivates the same
    /// page.
    /// </summary>
    private void SettingsWindow_Deactivate(object sender, EventArgs e)
    {
        if (_activePage != null)
            _activePage.Deactivate();
    }

    private void SettingsWindow_Activated(object sender, EventArgs e)
    {
        if (_activePage != null)
            _activePage.Activate();
    }

    public WindowDocking Docking
    {
        get
        {
            // The window is a form: of the main window's places only a tab of the MDI area can
            // hold one.
            return WindowDocking.DockAsTab;
        }
    }

    public string Title
    {
        get
        {
            return Messages.SettingsWindow_Title;
        }
    }
    /// <summary>
    /// The form itself is handed out, so the host places the whole settings form.
    /// </summary>
    public object Control
    {
        get
        {
            return this;
        }
    }

    #region IContextHelpProvider Members

    /// <summary>
    /// Delegates to the active page when it provides help. Otherwise it returns false with an empty
    /// topic and the default navigator.
    /// </summary>
    public bool GetContextHelpParams(out HelpNavigator navigator, out string topic)
    {
        IContextHelpProvider contextHelpProvider = _activePage as IContextHelpProvider;
        if (contextHelpProvider != null)
            return contextHelpProvider.GetContextHelpParams(out navigator, out topic);

        navigator = default(HelpNavigator);
        topic = string.Empty;
        return false;
    }

    #endregion
}
}
