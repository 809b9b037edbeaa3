using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Docking;
using System.Drawing;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraBars.Docking2010;
namespace draraLix.ApplicationFramework4.Face.Dx {
    internal partial class DxRibbonMDIFaceForm {

        private IContainer components;
        private RibbonControl ribbonControl;

        private RibbonStatusBar ribbonStatusBar;

        internal TabbedView tabbedView1;
        internal DockManager dockManager;
        internal DocumentManager documentManager;

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new Container();
            this.ribbonControl = new RibbonControl();
            this.ribbonStatusBar = new RibbonStatusBar();
            this.dockManager = new DevExpress.XtraBars.Docking.DockManager(components);
            this.documentManager = new DevExpress.XtraBars.Docking2010.DocumentManager(components);
            this.tabbedView1 = new TabbedView(components);
            ((ISupportInitialize)(this.ribbonControl)).BeginInit();
            ((ISupportInitialize)(this.dockManager)).BeginInit();
            ((ISupportInitialize)(this.documentManager)).BeginInit();
            ((ISupportInitialize)(this.tabbedView1)).BeginInit();
            this.SuspendLayout();
            // 
            // ribbonControl
            // 
            this.ribbonControl.ApplicationButtonText = null;
            this.ribbonControl.ExpandCollapseItem.Id = 0;
            this.ribbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.ribbonControl.ExpandCollapseItem});
            this.ribbonControl.Location = new Point(0, 0);
            this.ribbonControl.MaxItemId = 1;
            this.ribbonControl.Name = "ribbonControl";
            this.ribbonControl.RibbonStyle = RibbonControlStyle.Office2010;
            this.ribbonControl.Size = new Size(953, 49);
            this.ribbonControl.StatusBar = this.ribbonStatusBar;
            this.ribbonControl.ToolbarLocation = RibbonQuickAccessToolbarLocation.Below;
            this.ribbonControl.TransparentEditors = true;
            // 
            // ribbonStatusBar
            // 
            this.ribbonStatusBar.Location = new Point(0, 557);
            this.ribbonStatusBar.Name = "ribbonStatusBar";
            this.ribbonStatusBar.Ribbon = this.ribbonControl;
            this.ribbonStatusBar.Size = new Size(953, 31);
            // 
            // dockManager
            // 
            this.dockManager.Form = this;
            this.dockManager.TopZIndexControls.AddRange(new string[] {
            "DevExpress.XtraBars.BarDockControl",
            "DevExpress.XtraBars.StandaloneBarDockControl",
            "System.Windows.Forms.StatusBar",
            "DevExpress.XtraBars.Ribbon.RibbonStatusBar",
            "DevExpress.XtraBars.Ribbon.RibbonControl"});
            // 
            // documentManager
            // 
            this.documentManager.MdiParent = this;
            this.documentManager.MenuManager = this.ribbonControl;
            this.documentManager.View = this.tabbedView1;
            this.documentManager.ViewCollection.AddRange(new DevExpress.XtraBars.Docking2010.Views.BaseView[] {
            this.tabbedView1});
            // 
            // DxRibbonMDIFaceForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(953, 588);
            this.Controls.Add(this.ribbonStatusBar);
            this.Controls.Add(this.ribbonControl);
            this.IsMdiContainer = true;
            this.Name = "DxRibbonMDIFaceForm";
            this.Ribbon = this.ribbonControl;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.StatusBar = this.ribbonStatusBar;
            this.Text = "DxFace";
            this.Load += new System.EventHandler(this.DxRibbonMDIFaceForm_Load);
            ((ISupportInitialize)(this.ribbonControl)).EndInit();
            ((ISupportInitialize)(this.dockManager)).EndInit();
            ((ISupportInitialize)(this.documentManager)).EndInit();
            ((ISupportInitialize)(this.tabbedView1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
