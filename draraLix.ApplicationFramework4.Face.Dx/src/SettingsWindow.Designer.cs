namespace draraLix.ApplicationFramework4.Face.Dx
{
    partial class SettingsWindow
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsWindow));
            this.itemsTreeList = new DevExpress.XtraTreeList.TreeList();
            this.mainPanel = new DevExpress.XtraEditors.PanelControl();
            this.itemsNavBar = new DevExpress.XtraNavBar.NavBarControl();
            this.settingsNavBarGroup = new DevExpress.XtraNavBar.NavBarGroup();
            ((System.ComponentModel.ISupportInitialize)(this.itemsTreeList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mainPanel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemsNavBar)).BeginInit();
            this.SuspendLayout();
            // 
            // itemsTreeList
            // 
            resources.ApplyResources(this.itemsTreeList, "itemsTreeList");
            this.itemsTreeList.Name = "itemsTreeList";
            this.itemsTreeList.OptionsBehavior.Editable = false;
            this.itemsTreeList.OptionsView.ShowColumns = false;
            this.itemsTreeList.OptionsView.ShowHorzLines = false;
            this.itemsTreeList.OptionsView.ShowIndicator = false;
            this.itemsTreeList.OptionsView.ShowVertLines = false;
            // 
            // mainPanel
            // 
            resources.ApplyResources(this.mainPanel, "mainPanel");
            this.mainPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.mainPanel.Name = "mainPanel";
            // 
            // itemsNavBar
            // 
            resources.ApplyResources(this.itemsNavBar, "itemsNavBar");
            this.itemsNavBar.ActiveGroup = this.settingsNavBarGroup;
            this.itemsNavBar.LinkSelectionMode = DevExpress.XtraNavBar.LinkSelectionModeType.OneInControl;
            this.itemsNavBar.ExplorerBarShowGroupButtons = false;
            this.itemsNavBar.Groups.AddRange(new DevExpress.XtraNavBar.NavBarGroup[] {
            this.settingsNavBarGroup});
            this.itemsNavBar.HideGroupCaptions = true;
            this.itemsNavBar.HotTrackedItemCursor = System.Windows.Forms.Cursors.Default;
            this.itemsNavBar.Name = "itemsNavBar";
            this.itemsNavBar.OptionsNavPane.ExpandedWidth = ((int)(resources.GetObject("resource.ExpandedWidth")));
            this.itemsNavBar.OptionsNavPane.ShowExpandButton = false;
            this.itemsNavBar.OptionsNavPane.ShowOverflowButton = false;
            this.itemsNavBar.OptionsNavPane.ShowOverflowPanel = false;
            this.itemsNavBar.OptionsNavPane.ShowSplitter = false;
            this.itemsNavBar.PaintStyleKind = DevExpress.XtraNavBar.NavBarViewKind.NavigationPane;
            this.itemsNavBar.View = new DevExpress.XtraNavBar.ViewInfo.SkinNavigationPaneViewInfoRegistrator();
            // 
            // settingsNavBarGroup
            // 
            this.settingsNavBarGroup.AppearanceBackground.BackColor = ((System.Drawing.Color)(resources.GetObject("settingsNavBarGroup.AppearanceBackground.BackColor")));
            this.settingsNavBarGroup.AppearanceBackground.GradientMode = ((System.Drawing.Drawing2D.LinearGradientMode)(resources.GetObject("settingsNavBarGroup.AppearanceBackground.GradientMode")));
            this.settingsNavBarGroup.AppearanceBackground.Image = ((System.Drawing.Image)(resources.GetObject("settingsNavBarGroup.AppearanceBackground.Image")));
            this.settingsNavBarGroup.AppearanceBackground.Options.UseBackColor = true;
            resources.ApplyResources(this.settingsNavBarGroup, "settingsNavBarGroup");
            this.settingsNavBarGroup.Expanded = true;
            this.settingsNavBarGroup.Name = "settingsNavBarGroup";
            // 
            // SettingsWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.itemsTreeList);
            this.Controls.Add(this.itemsNavBar);
            this.Name = "SettingsWindow";
            ((System.ComponentModel.ISupportInitialize)(this.itemsTreeList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mainPanel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemsNavBar)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraTreeList.TreeList itemsTreeList;
        private DevExpress.XtraEditors.PanelControl mainPanel;
        private DevExpress.XtraNavBar.NavBarControl itemsNavBar;
        private DevExpress.XtraNavBar.NavBarGroup settingsNavBarGroup;
    }
}
