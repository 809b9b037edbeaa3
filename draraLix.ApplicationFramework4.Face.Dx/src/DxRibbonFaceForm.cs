/*
 * Hosts the ribbon, the status bar and a central midPanel, and places framework windows inside
 * midPanel according to each window's Docking value. Anchor values become DockManager panels. Dock
 * values add the window's control straight into midPanel with a WinForms DockStyle. DockAsTab puts
 * the control in a floating panel tabbed into one shared container panel. Dock-manager and tab
 * panels are recorded in two dictionaries keyed by the window's control so RemoveWindow can find
 * them; RemoveWindow repeats the same Docking mapping, so a window must keep its Docking value
 * between being added and removed.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using draraLix.ApplicationFramework4.Face.Dx.Resources;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Ribbon;

namespace draraLix.ApplicationFramework4.Face.Dx
{
    /// <summary>
    /// DxFaceForm - The basic form for a Face using a RibbonFaceForm object
    /// </summary>
    internal class DxRibbonFaceForm : RibbonForm
    {
        #region private
        /// <summary>
        /// Kept from construction; nothing in this form reads it.
        /// </summary>
        private DxRibbonFace _face;
        /// <summary>
        /// Shared host for DockAsTab windows, created on the first such window and reset to null
        /// once the last one is removed.
        /// </summary>
        private DevExpress.XtraBars.Docking.DockPanel tabContainer;
        /// <summary>
        /// Keys are the window's own control, even when an error box is placed in the panel
        /// instead. Values are the hosting panel, so removal can find it.
        /// </summary>
        private Dictionary<Control, DockPanel> _registeredDockPanels;
        /// <summary>
        /// Same keying as _registeredDockPanels, but for windows docked as tabs.
        /// </summary>
        private Dictionary<Control, DockPanel> _registeredTabPanels;

        #endregion

        #region constructor
        public DxRibbonFaceForm(DxRibbonFace face)
        {
            _face = face;
            _registeredDockPanels = new Dictionary<System.Windows.Forms.Control, DockPanel>();
            _registeredTabPanels = new Dictionary<Control, DockPanel>();

            // Builds ribbonControl, midPanel and dockManager, which AddWindow, RemoveWindow and
            // OnLoad all rely on.
            InitializeComponent();
            
        }

        #endregion

        #region Add and Remove windows
        internal void AddWindow(IWindow window)
        {
            // Border allowance per side: a 200-pixel-wide control gives a 206-pixel-wide panel.
            const int   CSBORDER            = 3;
            // The two flags pick one of three placement paths; with both left false, the control
            // goes straight into midPanel using dockStyle.
            bool        useDockManager      = false;
            bool        useTabDocking       = false;
            DockingStyle dockingStyle       = DockingStyle.Left;
            DockStyle dockStyle             = DockStyle.Left;
            // determine the docking style
            if ( window.Docking == WindowDocking.AnchorLeft )
            {
                dockingStyle        = DockingStyle.Left;
                useDockManager      = true;
            }
            else if ( window.Docking == WindowDocking.AnchorRight )
            {
                dockingStyle = DockingStyle.Right;
                useDockManager = true;
            }
            else if ( window.Docking == WindowDocking.AnchorTop )
            {
                dockingStyle = DockingStyle.Top;
                useDockManager = true;
            }
            else if ( window.Docking == WindowDocking.AnchorBottom )
            {
                dockingStyle = DockingStyle.Bottom;
                useDockManager = true;
            }
            else if ( window.Docking == WindowDocking.AnchorFill )
            {
                dockingStyle = DockingStyle.Fill;
                useDockManager = true;
            }
            else if ( window.Docking == WindowDocking.AnchorNone )
            {
                // no specific side: the panel floats
                dockingStyle = DockingStyle.Float;
                useDockManager = true;
            }
            else if ( window.Docking == WindowDocking.DockLeft )
            {
                // manual docking
                dockStyle = DockStyle.Left;
            }
            else if ( window.Docking == WindowDocking.DockRight )
            {
                // manual docking
                dockStyle = DockStyle.Right;
            }
            else if ( window.Docking == WindowDocking.DockTop )
            {
                // manual docking
                dockStyle = DockStyle.Top;
            }
            else if ( window.Docking == WindowDocking.DockBottom )
            {
                // manual docking
                dockStyle = DockStyle.Bottom;
            }
            else if ( window.Docking == WindowDocking.DockFill )
            {
                // manual docking
                dockStyle = DockStyle.Fill;
            }
            else if ( window.Docking == WindowDocking.DockFloat )
            {
                // manual docking
                dockStyle = DockStyle.None;
            }
            else if ( window.Docking == WindowDocking.DockAsTab )
            {
                useTabDocking = true;
            }
            else 
            {
                // Any Docking value not listed above falls back to a left-docked dock-manager
                // panel, the same as AnchorLeft.
                dockingStyle = DockingStyle.Left;
                useDockManager = true;
            }

            // add the window to the client control
            Control ctrl = (Control)((IControlOwner)window).Control;
            // The surrogate is what actually gets placed, while ctrl stays the dictionary key, so
            // removal works from the window's own control.
            Control controlSurrogate;
            if ( ctrl is Form )
            {
                // A form cannot be a child of another form so an error box is shown in its place
                RichTextBox errorbox    = new RichTextBox();
                errorbox.ForeColor      = Color.Red;
                // This 150-pixel width feeds the panel width below, giving 156 with the border
                // allowance.
                errorbox.Size           = new Size (150,200);
                errorbox.Text = Resources.Messages.DxFaceError_WindowCannotBeForm;
                controlSurrogate = errorbox;
            }
            else 
            {
                controlSurrogate = ctrl;
            }

            if ( useDockManager )
            {
                // Panels from DockManager end up inside midPanel because the designer sets
                // dockManager.Form to midPanel.
                DockPanel panel         = dockManager.AddPanel(dockingStyle);
                panel.Text              = window.Title;
                controlSurrogate.Dock   = DockStyle.Fill;
                // The width is read before the control is added to the panel.
                panel.Width             = controlSurrogate.Width + (2 * CSBORDER);
                panel.Controls.Add(controlSurrogate);
                // Dictionary.Add throws ArgumentException if the same control is added again, and
                // by then the panel has already been created.
                _registeredDockPanels.Add(ctrl, panel);
            }
            else if( useTabDocking)
            {
                // Created lazily on the first tab window; its close button is hidden, so it goes
                // away only when RemoveWindow empties it.
                if (tabContainer == null)
                {
                    tabContainer        = dockManager.AddPanel(DockingStyle.Left);
                    tabContainer.Text   = "";
                    tabContainer.Options.ShowCloseButton    = false;
                    tabContainer.Options.ShowMaximizeButton = true;
                    midPanel.Controls.Add(tabContainer);
                }
                // Each tab window gets its own floating panel, which is then tabbed into the
                // shared container.
                DockPanel panel = dockManager.AddPanel(DockingStyle.Float);
                panel.Controls.Add(controlSurrogate);
                panel.TabText = window.Title;
                panel.DockAsTab(tabContainer);
                // Makes the newly added window the selected tab.
                tabContainer.ParentPanel.ActiveChild = panel;
                _registeredTabPanels.Add(ctrl, panel);
            }
            else
            {
                // Manual docking is not recorded in either dictionary; removal simply takes ctrl
                // back out of midPanel.
                controlSurrogate.Dock    = dockStyle;
                controlSurrogate.Visible = true;

                midPanel.Controls.Add(controlSurrogate);
            }
        }

        /// <summary>
        /// Undoes AddWindow by recomputing the placement path from window.Docking; a null window is
        /// ignored.
        /// </summary>
        internal void RemoveWindow(IWindow window)
        {
            if (window == null) return;

            var c = ((IControlOwner)window).Control;
            Control ctrl = (Control)c;

            bool useDockManager = false;
            bool useTabDocking = false;
            // determine the docking style
            if (window.Docking == WindowDocking.AnchorLeft)
            {
                useDockManager = true;
            }
            else if (window.Docking == WindowDocking.AnchorRight)
            {
                useDockManager = true;
            }
            else if (window.Docking == WindowDocking.AnchorTop)
            {
                useDockManager = true;
            }
            else if (window.Docking == WindowDocking.AnchorBottom)
            {
                useDockManager = true;
            }
            else if (window.Docking == WindowDocking.AnchorFill)
            {
                useDockManager = true;
            }
            else if (window.Docking == WindowDocking.AnchorNone)
            {
                useDockManager = true;
            }
            else if (window.Docking == WindowDocking.DockLeft)
            {
                useDockManager = false;
            }
            else if (window.Docking == WindowDocking.DockRight)
            {
                useDockManager = false;
            }
            else if (window.Docking == WindowDocking.DockTop)
            {
                useDockManager = false;
            }
            else if (window.Docking == WindowDocking.DockBottom)
            {
                useDockManager = false;
            }
            else if (window.Docking == WindowDocking.DockFill)
            {
                useDockManager = false;
            }
            else if (window.Docking == WindowDocking.DockFloat)
            {
                useDockManager = false;
            }
            else if (window.Docking == WindowDocking.DockAsTab)
            {
                useTabDocking = true;
            }
            else
            {
                // Mirrors the fallback in AddWindow, so unknown values are looked up among the
                // dock-manager panels.
                useDockManager = true;
            }

            // remove the window from the client control
            if (useDockManager)
            {
                // we look up the DockPanel
                DockPanel dockpanel = _registeredDockPanels[ctrl];
                // The dictionary indexer above throws KeyNotFoundException when the control was
                // never registered; once found, the panel is removed from the dock manager and the
                // entry dropped.
                if (dockpanel != null)
                {
                    dockManager.RemovePanel(dockpanel);
                    _registeredDockPanels.Remove(ctrl);
                }
            }
            else if(useTabDocking )
            {
                // Same lookup for tab panels; an unregistered control throws KeyNotFoundException
                // here.
                DockPanel dockpanel = _registeredTabPanels[ctrl];
                if (dockpanel != null)
                {
                   this.tabContainer.RemovePanel(dockpanel);
                    _registeredTabPanels.Remove(ctrl);
                  
                    // If we have removed all the tab windows, since when it was closed it does not seem to 
                    // close the tabs container too.
                    if (_registeredTabPanels.Count == 0)
                    {
                        // Resetting the field lets the next DockAsTab window create a fresh
                        // container.
                        this.midPanel.Controls.Remove(this.tabContainer);
                        this.tabContainer = null;
                    }
                }
            }
            else
            {
                // Controls.Remove does nothing when the control is not a child of midPanel.
                midPanel.Controls.Remove(ctrl);
            }

        }
        #endregion

        /// <summary>
        /// If the ribbon has any pages, make the first page the selected page
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            // With no pages, the selection is left as it is.
            if (ribbonControl.Pages.Count > 0)
            {
                ribbonControl.SelectedPage = ribbonControl.Pages[0];
            }
        }
        
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is the designer container that dockManager was created with, so disposing
            // it disposes the dock manager as well.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Form generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private DevExpress.XtraBars.Ribbon.RibbonControl ribbonControl;
        private RibbonStatusBar ribbonStatusBar;
        private System.Windows.Forms.UserControl midPanel;
        /// <summary>
        /// Created in InitializeComponent inside components; its Form is midPanel, so all its
        /// panels dock within the central area below the ribbon.
        /// </summary>
        public DevExpress.XtraBars.Docking.DockManager dockManager;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.midPanel = new System.Windows.Forms.UserControl();
            this.ribbonControl = new DevExpress.XtraBars.Ribbon.RibbonControl();
            this.ribbonStatusBar = new DevExpress.XtraBars.Ribbon.RibbonStatusBar();
            this.dockManager = new DevExpress.XtraBars.Docking.DockManager(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ribbonControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dockManager)).BeginInit();
            this.SuspendLayout();
            // 
            // midPanel
            // 
            this.midPanel.BackColor = System.Drawing.Color.White;
            this.midPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.midPanel.Location = new System.Drawing.Point(0, 49);
            this.midPanel.Name = "midPanel";
            this.midPanel.Size = new System.Drawing.Size(953, 508);
            this.midPanel.TabIndex = 0;
            // 
            // ribbonControl
            // 
            this.ribbonControl.ApplicationButtonText = null;
            this.ribbonControl.ExpandCollapseItem.Id = 0;
            this.ribbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.ribbonControl.ExpandCollapseItem});
            this.ribbonControl.Location = new System.Drawing.Point(0, 0);
            this.ribbonControl.MaxItemId = 1;
            this.ribbonControl.Name = "ribbonControl";
            this.ribbonControl.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonControlStyle.Office2010;
            this.ribbonControl.Size = new System.Drawing.Size(953, 49);
            this.ribbonControl.StatusBar = this.ribbonStatusBar;
            this.ribbonControl.ToolbarLocation = DevExpress.XtraBars.Ribbon.RibbonQuickAccessToolbarLocation.Above;
            this.ribbonControl.TransparentEditors = true;
            // 
            // ribbonStatusBar
            // 
            this.ribbonStatusBar.Location = new System.Drawing.Point(0, 557);
            this.ribbonStatusBar.Name = "ribbonStatusBar";
            this.ribbonStatusBar.Ribbon = this.ribbonControl;
            this.ribbonStatusBar.Size = new System.Drawing.Size(953, 31);
            // 
            // dockManager
            // 
            this.dockManager.Form = this.midPanel;
            this.dockManager.TopZIndexControls.AddRange(new string[] {
            "DevExpress.XtraBars.BarDockControl",
            "DevExpress.XtraBars.StandaloneBarDockControl",
            "System.Windows.Forms.StatusBar",
            "DevExpress.XtraBars.Ribbon.RibbonStatusBar",
            "DevExpress.XtraBars.Ribbon.RibbonControl"});
            // 
            // DxRibbonFaceForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(953, 588);
            this.Controls.Add(this.midPanel);
            this.Controls.Add(this.ribbonStatusBar);
            this.Controls.Add(this.ribbonControl);
            this.Name = "DxRibbonFaceForm";
            this.Ribbon = this.ribbonControl;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.StatusBar = this.ribbonStatusBar;
            this.Text = "DxFace";
            ((System.ComponentModel.ISupportInitialize)(this.ribbonControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dockManager)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
