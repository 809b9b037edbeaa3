/*
 * Hosts windows in a ribbon MDI main form, turning each window's Docking value into one of three
 * placements: a dock panel from the dock manager, a tabbed MDI child form, or a control added
 * straight to the form. Two maps carry state between calls: dock panels keyed by the window's
 * control, so RemoveWindow can find them, and tab forms keyed by their Document, so modified
 * flags, closing and activation can be routed between tab and document. Closing a tab reports back
 * through the face's Window_Closed. RemoveWindow works out the placement again from Docking, so a
 * window's Docking must not change between AddWindow and RemoveWindow.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;

using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Docking;
using DevExpress.Utils.Mdi;
using DevExpress.XtraBars.Utils;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;

using draraLix.Core;
using draraLix.ApplicationFramework4.Documents;
using draraLix.ApplicationFramework4.Face;
using draraLix.ComponentModel;
using draraLix.ApplicationFramework4.Commands.Standard;
using Document = draraLix.ApplicationFramework4.Documents.Document;

namespace draraLix.ApplicationFramework4.Face.Dx {
    internal partial class DxRibbonMDIFaceForm : RibbonForm, IContextHelpProvider {
        /// <summary>
        /// Two documents count as the same tab key only if they are equal and also have the same
        /// Title; the hash ignores the title, so a lookup finds an entry only while the document's
        /// Title matches the one it had when the tab was added.
        /// </summary>
        private class DocumentTabEqualityComparer : IEqualityComparer<Document> {
            public bool Equals(Document x, Document y) {
                return x.Equals(y) && x.Title == y.Title;
            }

            public int GetHashCode(Document obj) {
                return obj.GetHashCode();
            }
        }
        private DxRibbonMDIFace _face;
        private Dictionary<Control, DockPanel> _registeredDockPanels;
        private Dictionary<Document, Control> _documentTabs;
        private MDITabIcons _tabIcons;

        /// <summary>
        /// Only a real change updates the view; image use from the form icon is switched on for
        /// UseFormIcon alone, and every other value switches it off.
        /// </summary>
        internal MDITabIcons TabIcons {
            get {
                return _tabIcons;
            }
            set {
                if(_tabIcons != value) {
                    _tabIcons = value;
                    documentManager.View.DocumentProperties.UseFormIconAsDocumentImage = (_tabIcons == MDITabIcons.UseFormIcon);
                }
            }
        }

        public DxRibbonMDIFaceForm(DxRibbonMDIFace face) {
            _face = face;
            _registeredDockPanels = new Dictionary<Control, DockPanel>();
            // The maps are created before InitializeComponent so they already exist when any
            // window is added.
            _documentTabs = new Dictionary<Document, Control>(new DocumentTabEqualityComparer());

            InitializeComponent();
        }

        /// <summary>
        /// Resolves Docking into flags first; any value not listed ends up as a dock panel on the
        /// left.
        /// </summary>
        internal void AddWindow(IWindow window) {
            const int DOCK_PADDING = 3;
            bool isDockingWindow = false;
            bool isDocumentTab = false;

            DockingStyle dockingStyle = DockingStyle.Left;
            DockStyle windowDock = DockStyle.Left;
            if(window.Docking == WindowDocking.AnchorBottom) {
                dockingStyle = DockingStyle.Bottom;
                isDockingWindow = true;
            } else if(window.Docking == WindowDocking.AnchorRight) {
                dockingStyle = DockingStyle.Right;
                isDockingWindow = true;
            } else if(window.Docking == WindowDocking.AnchorTop) {
                dockingStyle = DockingStyle.Top;
                isDockingWindow = true;
            } else if(window.Docking == WindowDocking.AnchorLeft) {
                dockingStyle = DockingStyle.Left;
                isDockingWindow = true;
            } else if(window.Docking == WindowDocking.AnchorNone) {
                dockingStyle = DockingStyle.Float;
                isDockingWindow = true;
            } else if(window.Docking == WindowDocking.AnchorFill) {
                dockingStyle = DockingStyle.Fill;
                isDockingWindow = true;
            } else if(window.Docking == WindowDocking.DockLeft) {
                windowDock = DockStyle.Left;
                isDockingWindow = false;
            } else if(window.Docking == WindowDocking.DockRight) {
                windowDock = DockStyle.Right;
                isDockingWindow = false;
            } else if(window.Docking == WindowDocking.DockTop) {
                windowDock = DockStyle.Top;
                isDockingWindow = false;
            } else if(window.Docking == WindowDocking.DockBottom) {
                windowDock = DockStyle.Bottom;
                isDockingWindow = false;
            } else if(window.Docking == WindowDocking.DockFill) {
                windowDock = DockStyle.Fill;
                isDockingWindow = false;
            } else if(window.Docking == WindowDocking.DockFloat) {
                // DockFloat adds the control to the form without docking it.
                windowDock = DockStyle.None;
                isDockingWindow = false;
            } else if(window.Docking == WindowDocking.DockAsTab) {
                isDocumentTab = true;
            } else { // default to docking
                dockingStyle = DockingStyle.Left;
                isDockingWindow = true;
            }

            // Dock panel path: the window's control fills a new panel, and the panel is tagged
            // with the window and registered under that control.
            if(isDockingWindow) {
                DockPanel dockPanel = dockManager.AddPanel(dockingStyle);

                dockPanel.Text = window.Title;

                var ctrl = (Control)((IControlOwner)window).Control;
                ctrl.Dock = System.Windows.Forms.DockStyle.Fill;

                dockPanel.Tag = window;

                // set the id, useful for saving and restoring a layout
                if(window is IUniqueId) {
                    var id = ((IUniqueId)window).UniqueId;
                    try {
                        // Only a boxed Guid becomes the panel ID; any other id type throws
                        // InvalidCastException here, and the panel keeps the ID the dock manager
                        // gave it.
                        dockPanel.ID = (Guid)id;
                    } catch(InvalidCastException) {
                        // ignore it
                    }
                }

                // Panel width is the control width plus padding on both sides, for example a 200
                // pixel control gives 200 + 2 * 3 = 206.
                dockPanel.Width = ctrl.Width + 2 * DOCK_PADDING;
                dockPanel.Controls.Add(ctrl);

                // Dictionary.Add throws on a key already present, so the same control cannot be
                // placed in two panels.
                _registeredDockPanels.Add(ctrl, dockPanel);
            } else if(isDocumentTab) {
                // DockAsTab windows must own a Form, since the tab is the form itself.
                Form form = ((IControlOwner)window).Control as Form;
                form.Text = window.Title;

                // document tabs have formclose special handling
                if(window is IDocumentOwner) {
                    var doc = ((IDocumentOwner)window).Document;
                    if(doc != null) {
                        // A document can have only one tab here, since Add throws if an equal
                        // document with the same title is already registered.
                        _documentTabs.Add(doc, form);
                        UpdateDocumentTabTitle(form, doc);
                        doc.ModifiedChanged += new EventHandler(Document_ModifiedChanged);
                        UpdateDocumentTabLocation(form, doc);
                        doc.LocationChanged += new EventHandler(Document_LocationChanged);

                        form.FormClosing += new FormClosingEventHandler(DocumentTab_FormClosing);
                        form.Activated += new EventHandler(DocumentTab_Activated);
                    }
                } else {
                    form.FormClosing += new FormClosingEventHandler(GeneralTab_FormClosing);
                }

                // Because the document manager's MdiParent is this form, setting MdiParent makes
                // it create the tab, which is why the BaseDocument can be looked up only after
                // this line.
                form.MdiParent = this;
                if(((TabIcons == MDITabIcons.UseResizedSmallFormIcon) && (form.Icon != null)) && (tabbedView1.Documents.TryGetValue(form, out BaseDocument document))) {
                    try {
                        Bitmap bitmap = null;
                        // The form icon is scaled to 16 by 16 and copied to a bitmap; the
                        // temporary icon is disposed while the bitmap stays on the tab.
                        using(Icon smallIcon = new Icon(form.Icon, 16, 16)) {
                            bitmap = smallIcon.ToBitmap();
                        }
                        if(bitmap != null) {
                            document.Image = bitmap;
                        }
                    } catch {
                    }
                }

                form.Show();
            } else {
                Control c = (Control)((IControlOwner)window).Control;

                c.Dock = windowDock;
                c.Visible = true;
                Controls.Add(c);
            }
        }

        /// <summary>
        /// Must classify the window the same way AddWindow did, or it would look in the wrong
        /// place.
        /// </summary>
        internal void RemoveWindow(IWindow window) {
            if(window == null)
                return;

            object o = ((IControlOwner)window).Control;
            Control c = (Control)o;

            bool isDockingWindow = false;
            bool isDocumentTab = false;

            if(window.Docking == WindowDocking.AnchorBottom) {
                isDockingWindow = true;
            } else if(window.Docking == WindowDocking.AnchorRight) {
                isDockingWindow = true;
            } else if(window.Docking == WindowDocking.AnchorTop) {
                isDockingWindow = true;
            } else if(window.Docking == WindowDocking.AnchorLeft) {
                isDockingWindow = true;
            } else if(window.Docking == WindowDocking.AnchorNone) {
                isDockingWindow = true;
            } else if(window.Docking == WindowDocking.AnchorFill) {
                isDockingWindow = true;
            } else if(window.Docking == WindowDocking.DockLeft) {
                isDockingWindow = false;
            } else if(window.Docking == WindowDocking.DockRight) {
                isDockingWindow = false;
            } else if(window.Docking == WindowDocking.DockTop) {
                isDockingWindow = false;
            } else if(window.Docking == WindowDocking.DockBottom) {
                isDockingWindow = false;
            } else if(window.Docking == WindowDocking.DockFill) {
                isDockingWindow = false;
            } else if(window.Docking == WindowDocking.DockFloat) {
                isDockingWindow = false;
            } else if(window.Docking == WindowDocking.DockAsTab) {
                isDocumentTab = true;
            } else { // default to docking
                isDockingWindow = true;
            }

            if(isDockingWindow) {
                // The dictionary indexer throws KeyNotFoundException if this control was never
                // registered as a dock panel.
                DockPanel p = _registeredDockPanels[c];

                if(p != null) {
                    dockManager.RemovePanel(p);
                    _registeredDockPanels.Remove(c);
                }
            } else if(isDocumentTab) {
                Form f = o as Form;
                if(f != null) {
                    // Closing the form raises its FormClosing handler, which does the map and face
                    // cleanup for tabs.
                    f.Close();
                }
            } else {
                this.Controls.Remove(c);
            }
        }

        /// <summary>
        /// The sender is the document itself; its tab is found through the map so the title can
        /// show the new modified state.
        /// </summary>
        private void Document_ModifiedChanged(object sender, EventArgs e) {
            Document doc = (Document)sender;
            Control ctrl = _documentTabs[doc];

            UpdateDocumentTabTitle(ctrl, doc);
        }

        private void Document_LocationChanged(object sender, EventArgs e) {
        }

        /// <summary>
        /// Builds the tab caption, for example a modified document titled Report shows as "Report
        /// *".
        /// </summary>
        private void UpdateDocumentTabTitle(Control tabControl, Document document) {
            string title = document.Title;

            if(document.IsModified)
                title += " *";

            tabControl.Text = title;
        }

        private void UpdateDocumentTabLocation(Control tabControl, Document document) {
        }

        /// <summary>
        /// Searches by value, since the map is keyed by document; when no form matches,
        /// FirstOrDefault yields a pair with null key and value, which the comparison with default
        /// catches so null is returned.
        /// </summary>
        private Document GetDocumentForForm(object sender) {
            var entry = _documentTabs.FirstOrDefault(x => (x.Value == sender));
            if(!entry.Equals(default(KeyValuePair<Document, Control>))) { //! note: defaultable on structs only
                return entry.Key;
            } else return null;
        }

        private void DocumentTab_FormClosing(object sender, FormClosingEventArgs e) {
            var doc = GetDocumentForForm(sender);
            if(doc != null) {
                try {
                    // When the MDI parent is closing or the application is exiting, the document's
                    // own Close is skipped and only the bookkeeping below runs.
                    bool canClose = (e.CloseReason == CloseReason.MdiFormClosing)
                                 || (e.CloseReason == CloseReason.ApplicationExitCall);

                    if(!canClose) {
                        // Document.Close may throw OperationCanceledException; the catch then
                        // cancels the form close before any cleanup has been done, so the tab
                        // stays registered.
                        doc.Close();
                    }

                    doc.ModifiedChanged -= Document_ModifiedChanged;
                    _documentTabs.Remove(doc);

                    // The form that raised the event is passed on as the IWindow being closed.
                    _face.Window_Closed((IWindow)sender);
                } catch(OperationCanceledException) {
                    e.Cancel = true; // this will halt closing
                }
            }
        }

        /// <summary>
        /// Tabs without a document have no bookkeeping here and cannot be cancelled; the face is
        /// told only if the form is an IWindow.
        /// </summary>
        private void GeneralTab_FormClosing(object sender, FormClosingEventArgs e) {
            var wnd = sender as IWindow;
            if(wnd != null) {
                _face.Window_Closed(wnd);
            }
        }

        /// <summary>
        /// Activating a tab makes its document the active one; ActiveDocumentChanged handles the
        /// opposite direction.
        /// </summary>
        private void DocumentTab_Activated(object sender, EventArgs e) {
            var doc = GetDocumentForForm(sender);
            if(doc != null) {
                doc.Activate();
            }
        }

        /// <summary>
        /// Moves focus to the tab of the given document; a null document or one without a tab is
        /// ignored.
        /// </summary>
        internal void ActiveDocumentChanged(Document document) {
            if(document == null)
                return;

            Control tabControl;
            if(_documentTabs.TryGetValue(document, out tabControl)) {
                tabControl.Focus();
            }
        }

        #region Event Handlers

        /// <summary>
        /// Wired up as the Load handler in InitializeComponent; hooks mouse clicks on the MDI
        /// client area that the tabs are drawn over.
        /// </summary>
        private void DxRibbonMDIFaceForm_Load(object sender, EventArgs e) {
            MdiClient client = MdiClientSubclasser.GetMdiClient(this);
            client.MouseDown += new MouseEventHandler(MdiClient_MouseDown);
        }

        /// <summary>
        /// A hit test finds the tab under the click; when it belongs to a document, its form gets
        /// focus through its window handle.
        /// </summary>
        void MdiClient_MouseDown(object sender, MouseEventArgs e) {
            TabbedViewHitInfo tabbedViewHitInfo = documentManager.CalcHitInfo(e.Location) as TabbedViewHitInfo;
            if(tabbedViewHitInfo.Document == null)
                return;
            Form activateForm = tabbedViewHitInfo.Document.Form;

            FocusHelper.SetFocus(new HandleRef(activateForm, activateForm.Handle));
        }

        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);

            // Selects the first ribbon page on load, and only when the ribbon has any pages.
            if(ribbonControl.Pages.Count > 0)
                ribbonControl.SelectedPage = ribbonControl.Pages[0];
        }

        #endregion Event Handlers

        #region IContextHelpProvider Members

        /// <summary>
        /// Forwards to the control of the active tab when it provides context help; otherwise
        /// returns false with the default navigator and an empty topic.
        /// </summary>
        public bool GetContextHelpParams(out HelpNavigator navigator, out string topic) {
            var activeDocument = documentManager.View.ActiveDocument;
            var ctrl = activeDocument != null ? activeDocument.Control : null;

            var contextHelpProvider = ctrl as IContextHelpProvider;
            if(contextHelpProvider != null) {
                return contextHelpProvider.GetContextHelpParams(out navigator, out topic);
            }

            navigator = default(HelpNavigator);
            topic = string.Empty;

            return false;
        }

        #endregion IContextHelpProvider Members
    }
}
