/*
 * Provides an MDI application face built on a ribbon form. Initialize creates the form and wraps
 * its ribbon and status bar as the framework's Ribbon and StatusBar. Run then sets the caption,
 * follows active document changes and starts the base face. Windows added to or removed from the
 * face are handed to the form, and the dock layout can be saved to or restored from an XML file.
 * Windows hosted as tabbed documents can be split into new groups or moved between groups, and the
 * Tools.Options command opens or refocuses a single settings window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using draraLix.ApplicationFramework4.Face;
using draraLix.ApplicationFramework4.Documents;
using draraLix.ApplicationFramework4.Modules;
using System.ComponentModel;
using DevExpress.LookAndFeel;
using draraLix.ApplicationFramework4.Configuration;
using draraLix.ApplicationFramework4.Commands;
using DevExpress.XtraBars.Docking2010.Views;
using log4net;

namespace draraLix.ApplicationFramework4.Face.Dx
{
    public class DxRibbonMDIFace : DxBaseFace, ILayoutFilePersistence, IDocumentGroupManager
    {
        DxRibbonMDIFaceForm _ribbonForm;
        DxRibbon _ribbon;
        DxStatusBar _statusBar;

        #region Properties

        /// <summary>
        /// Forwards to the form, so it can be used only after Initialize has created it.
        /// </summary>
        public MDITabIcons TabIcons
        {
            get { return _ribbonForm.TabIcons; }
            set { _ribbonForm.TabIcons = value; }
        }

        #endregion

        #region Overrides

        public override StatusBar StatusBar
        {
            get 
            {
                return _statusBar;
            }
        }

        public override Ribbon Ribbon
        {
            get 
            {
                return _ribbon;
            }
        }

        /// <summary>
        /// Uses the form created in Initialize, so Initialize has to run first.
        /// </summary>
        public override void Run()
        {
            _ribbonForm.Ribbon.ApplicationCaption = AppFramework.ApplicationTitle;
            AppFramework.DocumentManager.ActiveDocumentChanged += new EventHandler<DocumentChangeEventArgs>(DocumentManager_ActiveDocumentChanged);
            
            base.Run();
        }

        void DocumentManager_ActiveDocumentChanged(object sender, DocumentChangeEventArgs e)
        {
            _ribbonForm.ActiveDocumentChanged(e.Document);
        }

        public override void Initialize(IAppFramework appFramework)
        {
            base.Initialize(appFramework);
            
            // The same form is stored both as the base Form and as the typed field used by the
            // members below.
            Form = _ribbonForm = new DxRibbonMDIFaceForm(this);

            _ribbon = new DxRibbon(AppFramework, _ribbonForm.Ribbon);
            _statusBar = new DxStatusBar(AppFramework, _ribbonForm.StatusBar);

            // Expects a command named Tools.Options to be registered by the time the face is
            // initialized.
            ICommand command = appFramework.CommandManager.Commands["Tools.Options"];
            command.Executed += new HandledEventHandler(ShowConfigurationCommand_Executed);
        }

        /// <summary>
        /// Shows the active document's title in the ribbon caption, or sets the caption to null
        /// when no document is active.
        /// </summary>
        protected override void RefreshDocumentTitle()
        {
            string title = null;

            if (AppFramework.DocumentManager.ActiveDocument != null)
                title = AppFramework.DocumentManager.ActiveDocument.Title;

            _ribbonForm.Ribbon.ApplicationDocumentCaption = title;
        }

        internal override void Window_Added(string name, IWindow window)
        {
            _ribbonForm.AddWindow(window);
        }

        internal override void Window_Removed(string name, IWindow window)
        {
            _ribbonForm.RemoveWindow(window);
        }

        #endregion
        
        #region ILayoutFilePersistence Members

        public void SaveLayoutToFile(string fileName)
        {
            _ribbonForm.dockManager.SaveLayoutToXml(fileName);
        }

        /// <summary>
        /// A missing layout file is ignored and the current layout stays as it is. Other errors
        /// from the restore still propagate.
        /// </summary>
        public void RestoreLayoutFromFile(string fileName)
        {
            try
            {
                _ribbonForm.dockManager.RestoreLayoutFromXml(fileName);
            }
            catch (System.IO.FileNotFoundException) { }
        }

        #endregion
        
        #region IDocumentGroupManager Members

        /// <summary>
        /// Returns false when the window's control is not a WinForms Control, is not hosted in the
        /// tabbed view, or is hosted as something other than a tabbed Document. Otherwise it
        /// returns what the view controller reports.
        /// </summary>
        public bool CreateNewDocumentGroup(IWindow window, Orientation orientation)
        {
            Control ctrl = window.Control as Control;
            if (ctrl != null)
            {
                BaseDocument baseDocument;
                if (_ribbonForm.tabbedView1.Documents.TryGetValue(ctrl, out baseDocument))
                {
                    DevExpress.XtraBars.Docking2010.Views.Tabbed.Document document = null;

                    if (baseDocument != null)
                    {
                        document = baseDocument as DevExpress.XtraBars.Docking2010.Views.Tabbed.Document;
                        if (document == null)
                            return false;
                    }

                    return _ribbonForm.tabbedView1.Controller.CreateNewDocumentGroup(document, Orientation.Vertical);
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same lookup as CreateNewDocumentGroup. The next flag picks the direction of the
        /// move, and the controller's result is returned.
        /// </summary>
        public bool MoveToDocumentGroup(IWindow window, bool next)
        {
            Control ctrl = window.Control as Control;
            if (ctrl != null)
            {
                BaseDocument baseDocument;
                if (_ribbonForm.tabbedView1.Documents.TryGetValue(ctrl, out baseDocument))
                {
                    DevExpress.XtraBars.Docking2010.Views.Tabbed.Document document = null;

                    if (baseDocument != null)
                    {
                        document = baseDocument as DevExpress.XtraBars.Docking2010.Views.Tabbed.Document;
                        if (document == null)
                            return false;
                    }

                    return _ribbonForm.tabbedView1.Controller.MoveToDocumentGroup(document, next);
                }
            }

            return false;
        }

        #region ConfigurationCommand

        /// <summary>
        /// The settings window is created once and registered under "SettingsWindow", and later
        /// runs reuse it. Every run reloads its pages and gives it focus.
        /// </summary>
        private void ShowConfigurationCommand_Executed(object sender, HandledEventArgs e)
        {
            IWindow settingsWindow = Windows["SettingsWindow"];
            if (settingsWindow == null)
            {
                bool hasChildren = false;
                // Multi-level mode is chosen as soon as any configuration page reports children;
                // otherwise the simple mode is used.
                foreach (IConfigurationPage page in AppFramework.ConfigurationManager.ConfigurationPages)
                    if (page.HasChildren)
                    {
                        hasChildren = true;
                        break;
                    }

                SettingsMenuMode mode = SettingsMenuMode.SimpleLevel;

                if (hasChildren)
                    mode = SettingsMenuMode.MultiLevel;

                SettingsWindow sw = new SettingsWindow(AppFramework, mode);
                AppFramework.Face.Windows["SettingsWindow"] = sw;
            }

            // The window is looked up again because it may have just been created above.
            SettingsWindow asw = Windows["SettingsWindow"].Control as SettingsWindow;
            if (asw != null)
            {
                asw.ReinitializePages();
                asw.Focus();
            }
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Stores the main window's bounds and state under the windowBounds and windowState attributes.
    /// The getters cast the stored values to Rectangle and FormWindowState.
    /// </summary>
    public class DxFaceConfiguration : System.Configuration.ConfigurationSection
    {
        [System.Configuration.ConfigurationProperty("windowBounds")]
        public Rectangle WindowBounds
        {
            get { return (Rectangle)this["windowBounds"]; }
            set { this["windowBounds"] = value; }
        }

        [System.Configuration.ConfigurationProperty("windowState")]
        public FormWindowState WindowState
        {
            get { return (FormWindowState)this["windowState"]; }
            set { this["windowState"] = value; }
        }
    }
}
