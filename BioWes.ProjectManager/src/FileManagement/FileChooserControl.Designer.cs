namespace BioWes.ProjectManager.FileManagement
{
    partial class FileChooserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileChooserControl));
            this.treeList1 = new DevExpress.XtraTreeList.TreeList();
            this.treeColName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.imageCollection1 = new DevExpress.Utils.ImageCollection();
            ((System.ComponentModel.ISupportInitialize)(this.treeList1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).BeginInit();
            this.SuspendLayout();
            // 
            // treeList1
            // 
            this.treeList1.ColumnPanelRowHeight = 20;
            this.treeList1.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeColName});
            this.treeList1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeList1.Location = new System.Drawing.Point(0, 0);
            this.treeList1.Name = "treeList1";
            this.treeList1.OptionsBehavior.AllowIncrementalSearch = true;
            this.treeList1.OptionsBehavior.Editable = false;
            this.treeList1.OptionsBehavior.PopulateServiceColumns = true;
            this.treeList1.OptionsSelection.MultiSelect = true;
            this.treeList1.OptionsView.ShowIndicator = false;
            this.treeList1.Size = new System.Drawing.Size(603, 393);
            this.treeList1.StateImageList = this.imageCollection1;
            this.treeList1.TabIndex = 1;
            this.treeList1.GetStateImage += new DevExpress.XtraTreeList.GetStateImageEventHandler(this.TreeList1_GetStateImage);
            this.treeList1.DoubleClick += new System.EventHandler(this.treeList1_DoubleClick);
            // 
            // treeColName
            // 
            this.treeColName.Caption = "Files";
            this.treeColName.FieldName = "Name";
            this.treeColName.MinWidth = 33;
            this.treeColName.Name = "treeColName";
            this.treeColName.Visible = true;
            this.treeColName.VisibleIndex = 0;
            this.treeColName.Width = 92;
            // 
            // imageCollection1
            // 
            this.imageCollection1.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection1.ImageStream")));
            this.imageCollection1.InsertImage(global::BioWes.ProjectManager.Properties.Resources.folder1, "folder1", typeof(global::BioWes.ProjectManager.Properties.Resources), 0);
            this.imageCollection1.Images.SetKeyName(0, "folder1");
            this.imageCollection1.InsertImage(global::BioWes.ProjectManager.Properties.Resources.file1, "file1", typeof(global::BioWes.ProjectManager.Properties.Resources), 1);
            this.imageCollection1.Images.SetKeyName(1, "file1");
            // 
            // FileChooserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.treeList1);
            this.Name = "FileChooserControl";
            this.Size = new System.Drawing.Size(603, 393);
            ((System.ComponentModel.ISupportInitialize)(this.treeList1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraTreeList.TreeList treeList1;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeColName;
        private DevExpress.Utils.ImageCollection imageCollection1;
    }
}
