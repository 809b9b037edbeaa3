// Stand-in for DevExpress WinForms for this project, built on System.Windows.Forms, not DevExpress.
// Dock panels (captioned panels docked at a side of the host with a Splitter, floating tool windows, or
// tabs of a tab container) and tabbed MDI documents (a ToolStrip of tabs above the MdiClient for each
// document group; the MDI children fill their group's part of the client area without a border; closing a
// tab closes its form).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace DevExpress.XtraBars.Docking
{
    public enum DockingStyle { Float, Top, Bottom, Left, Right, Fill }

    public class DockPanelOptions
    {
        private readonly DockPanel _panel;
        private bool _showCloseButton = true;

        internal DockPanelOptions(DockPanel panel)
        {
            _panel = panel;
        }

        public bool ShowCloseButton { get { return _showCloseButton; } set { _showCloseButton = value; _panel.UpdateCaption(); } }
        public bool ShowMaximizeButton { get; set; }
    }

    /// <summary>Creates dock panels inside the host (Form); keeps the controls named in TopZIndexControls outermost.</summary>
    public class DockManager : Component, ISupportInitialize
    {
        internal readonly List<DockPanel> Panels = new List<DockPanel>();

        public DockManager() { }

        public DockManager(IContainer container)
        {
            container?.Add(this);
        }

        public ContainerControl Form { get; set; }

        /// <summary>Type names (full names) of the host's controls that stay outside all dock panels.</summary>
        public StringCollection TopZIndexControls { get; } = new StringCollection();

        public DockPanel AddPanel(DockingStyle dock)
        {
            var panel = new DockPanel(this) { Text = "Panel" + (Panels.Count + 1) };
            Panels.Add(panel);
            panel.DockTo(dock, Form);
            return panel;
        }

        /// <summary>Takes the panel out of the host (its controls stay usable).</summary>
        public void RemovePanel(DockPanel panel)
        {
            if (panel.ParentPanel != null) panel.ParentPanel.RemoveTab(panel);
            panel.Detach();
            Panels.Remove(panel);
        }

        /// <summary>Keeps the docked panels inside the outermost controls and inside nothing else: fill controls dock last.</summary>
        internal void ArrangeZOrder(Control host)
        {
            foreach (Control top in host.Controls.Cast<Control>()
                .Where(c => TopZIndexControls.Contains(c.GetType().FullName))
                .OrderBy(c => host.Controls.GetChildIndex(c)).ToArray())
                top.SendToBack();
            foreach (Control fill in host.Controls.Cast<Control>().Where(c => c.Dock == DockStyle.Fill && !(c is DockPanel)).ToArray())
                fill.BringToFront();
        }

        /// <summary>Writes every panel's ID, caption, dock side, size and visibility.</summary>
        public void SaveLayoutToXml(string xmlFile)
        {
            new XDocument(new XElement("DockLayout", Panels.Select(p => new XElement("Panel",
                new XAttribute("ID", p.ID), new XAttribute("Text", p.Text ?? string.Empty),
                new XAttribute("Dock", p.DockingStyle), new XAttribute("Width", p.Width),
                new XAttribute("Height", p.Height), new XAttribute("Visible", p.PanelVisible))))).Save(xmlFile);
        }

        /// <summary>Applies a saved layout to the panels with the same IDs. A missing file throws FileNotFoundException.</summary>
        public void RestoreLayoutFromXml(string xmlFile)
        {
            if (!System.IO.File.Exists(xmlFile)) throw new System.IO.FileNotFoundException("No saved layout.", xmlFile);
            XDocument document = XDocument.Load(xmlFile);
            foreach (XElement element in document.Root.Elements("Panel"))
            {
                DockPanel panel = Panels.FirstOrDefault(p => p.ID == new Guid((string)element.Attribute("ID")));
                if (panel == null || panel.ParentPanel != null) continue;
                var dock = (DockingStyle)Enum.Parse(typeof(DockingStyle), (string)element.Attribute("Dock"));
                if (dock != panel.DockingStyle) panel.DockTo(dock, Form);
                panel.Width = int.Parse((string)element.Attribute("Width"), CultureInfo.InvariantCulture);
                panel.Height = int.Parse((string)element.Attribute("Height"), CultureInfo.InvariantCulture);
                panel.PanelVisible = bool.Parse((string)element.Attribute("Visible"));
            }
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    /// <summary>
    /// A captioned panel. Docked at a side it has a Splitter; floating it lives in a tool window; as a tab it
    /// sits in a TabPage of its ParentPanel, whose ActiveChild is the selected tab.
    /// </summary>
    public class DockPanel : Panel
    {
        private readonly DockManager _manager;
        private readonly Panel _captionBar;
        private readonly Label _captionLabel;
        private readonly Button _closeButton;
        private Splitter _splitter;
        private Form _floatForm;
        private TabControl _tabControl;
        private string _tabText;

        internal DockPanel(DockManager manager)
        {
            _manager = manager;
            Options = new DockPanelOptions(this);
            _captionBar = new Panel { Dock = DockStyle.Top, Height = 20, BackColor = SystemColors.ActiveCaption };
            _captionLabel = new Label { Dock = DockStyle.Fill, ForeColor = SystemColors.ActiveCaptionText, TextAlign = ContentAlignment.MiddleLeft };
            _closeButton = new Button { Dock = DockStyle.Right, Width = 20, Text = "\u00D7", FlatStyle = FlatStyle.Flat, TabStop = false };
            _closeButton.FlatAppearance.BorderSize = 0;
            _closeButton.Click += (s, e) => PanelVisible = false;
            _captionBar.Controls.Add(_captionLabel);
            _captionBar.Controls.Add(_closeButton);
            Controls.Add(_captionBar);
            Width = 200;
            Height = 200;
        }

        public DockPanelOptions Options { get; private set; }
        public Guid ID { get; set; } = Guid.NewGuid();
        public DockPanel ParentPanel { get; private set; }
        internal DockingStyle DockingStyle { get; private set; }

        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; UpdateCaption(); }
        }

        /// <summary>The text of the panel's tab; the caption text when not set.</summary>
        public string TabText
        {
            get { return _tabText ?? Text; }
            set { _tabText = value; if (Parent is TabPage) Parent.Text = TabText; }
        }

        /// <summary>The selected tab of a tab container.</summary>
        public DockPanel ActiveChild
        {
            get { return _tabControl?.SelectedTab?.Controls.OfType<DockPanel>().FirstOrDefault(); }
            set
            {
                if (_tabControl != null && value != null && value.Parent is TabPage && value.Parent.Parent == _tabControl)
                    _tabControl.SelectedTab = (TabPage)value.Parent;
            }
        }

        /// <summary>Shown or hidden by the close button (hidden panels keep their place).</summary>
        internal bool PanelVisible
        {
            get { return !_hidden; }
            set
            {
                _hidden = !value;
                if (_floatForm != null) _floatForm.Visible = value;
                Visible = value;
                if (_splitter != null) _splitter.Visible = value;
            }
        }

        private bool _hidden;

        internal void UpdateCaption()
        {
            _captionLabel.Text = _tabControl != null ? ActiveChild?.Text : Text;
            _closeButton.Visible = Options.ShowCloseButton;
            // A tab shows its text on the tab, so it has no caption bar of its own.
            _captionBar.Visible = !(Parent is TabPage);
            if (_floatForm != null) _floatForm.Text = Text;
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // Content docks inside the caption bar, so it must come first in z-order.
            if (e.Control != _captionBar) e.Control.BringToFront();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // A panel taken out of its host directly takes its splitter along.
            if (Parent == null && _splitter != null)
            {
                _splitter.Parent?.Controls.Remove(_splitter);
                _splitter.Dispose();
                _splitter = null;
            }
            UpdateCaption();
        }

        /// <summary>Docks the panel at a side of the host, fills it, or floats it in a tool window.</summary>
        internal void DockTo(DockingStyle style, Control host)
        {
            Detach();
            DockingStyle = style;
            if (style == DockingStyle.Float)
            {
                _floatForm = new Form
                {
                    FormBorderStyle = FormBorderStyle.SizableToolWindow, ShowInTaskbar = false, Text = Text,
                    StartPosition = FormStartPosition.Manual, Size = new Size(Math.Max(Width, 200), Math.Max(Height, 200)),
                };
                Dock = DockStyle.Fill;
                _floatForm.Controls.Add(this);
                _floatForm.FormClosing += (s, e) =>
                {
                    if (e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; PanelVisible = false; }
                };
                Form owner = host?.FindForm();
                if (owner != null)
                {
                    _floatForm.Owner = owner;
                    _floatForm.Location = new Point(owner.Left + 60, owner.Top + 120);
                    if (owner.Visible) _floatForm.Show();
                    else owner.Shown += (s, e) => { if (_floatForm != null && !_hidden) _floatForm.Show(); };
                }
                return;
            }
            if (host == null) return;
            Dock = (DockStyle)Enum.Parse(typeof(DockStyle), style.ToString());
            if (style != DockingStyle.Fill)
            {
                _splitter = new Splitter { Dock = Dock };
                host.Controls.Add(_splitter);
            }
            host.Controls.Add(this);
            _manager.ArrangeZOrder(host);
            if (style == DockingStyle.Fill) BringToFront();
        }

        /// <summary>Takes the panel (and its splitter or tool window) out of where it is shown.</summary>
        internal void Detach()
        {
            if (_splitter != null)
            {
                _splitter.Parent?.Controls.Remove(_splitter);
                _splitter.Dispose();
                _splitter = null;
            }
            if (_floatForm != null)
            {
                Form form = _floatForm;
                _floatForm = null;
                form.Controls.Remove(this);
                form.Dispose();
            }
            Parent?.Controls.Remove(this);
        }

        /// <summary>Makes this panel a tab next to the target; the target becomes a tab of a new container when it is none yet.</summary>
        public void DockAsTab(DockPanel panel)
        {
            DockPanel container = panel._tabControl != null ? panel : panel.ParentPanel;
            if (container == null)
            {
                container = new DockPanel(_manager) { ID = Guid.NewGuid() };
                container._tabControl = new TabControl { Dock = DockStyle.Fill };
                container._tabControl.SelectedIndexChanged += (s, e) => container.UpdateCaption();
                container.Controls.Add(container._tabControl);
                _manager.Panels.Add(container);
                Control host = panel.Parent ?? _manager.Form;
                container.Size = panel.Size;
                DockingStyle style = panel.DockingStyle == DockingStyle.Float ? DockingStyle.Left : panel.DockingStyle;
                panel.Detach();
                container.DockTo(style, host);
                container.AddTab(panel);
            }
            Detach();
            container.AddTab(this);
        }

        private void AddTab(DockPanel panel)
        {
            var page = new TabPage(panel.TabText);
            panel.Dock = DockStyle.Fill;
            page.Controls.Add(panel);
            panel.ParentPanel = this;
            _tabControl.TabPages.Add(page);
            UpdateCaption();
        }

        /// <summary>Removes a tab of this panel's tab container; a container left with one tab gives its place back to it.</summary>
        public void RemovePanel(DockPanel panel)
        {
            DockPanel container = _tabControl != null ? this : ParentPanel;
            if (container == null || panel.ParentPanel != container)
            {
                if (panel.Parent == this) Controls.Remove(panel);
                return;
            }
            container.RemoveTab(panel);
        }

        internal void RemoveTab(DockPanel panel)
        {
            var page = (TabPage)panel.Parent;
            page.Controls.Remove(panel);
            _tabControl.TabPages.Remove(page);
            page.Dispose();
            panel.ParentPanel = null;
            if (_tabControl.TabPages.Count == 1)
            {
                // The last tab takes the container's place again.
                DockPanel last = _tabControl.TabPages[0].Controls.OfType<DockPanel>().First();
                Control host = Parent;
                _tabControl.TabPages[0].Controls.Remove(last);
                _tabControl.TabPages.Clear();
                last.ParentPanel = null;
                last.Size = Size;
                Detach();
                _manager.Panels.Remove(this);
                if (host != null) last.DockTo(DockingStyle, host);
            }
            UpdateCaption();
        }
    }
}

namespace DevExpress.XtraBars.Docking2010
{
    using DevExpress.XtraBars.Docking2010.Views;
    using DevExpress.XtraBars.Docking2010.Views.Tabbed;

    public class BaseViewCollection : IEnumerable<BaseView>
    {
        private readonly List<BaseView> _views = new List<BaseView>();

        public void Add(BaseView view)
        {
            if (!_views.Contains(view)) _views.Add(view);
        }

        public void AddRange(BaseView[] views)
        {
            foreach (BaseView view in views) Add(view);
        }

        public IEnumerator<BaseView> GetEnumerator() { return _views.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>
    /// Shows the MDI children of MdiParent as documents of its View, kept in document groups: each group has a
    /// tab strip above the MdiClient, one tab per child (created as soon as the child's MdiParent is set), its
    /// front child's tab checked. The groups share the client area side by side in equal widths.
    /// </summary>
    public class DocumentManager : Component, ISupportInitialize
    {
        private Form _mdiParent;
        private MdiClient _client;
        private Panel _tabBar;
        private readonly List<ToolStrip> _groups = new List<ToolStrip>();
        private BaseView _view;

        public DocumentManager() { }

        public DocumentManager(IContainer container)
        {
            container?.Add(this);
        }

        public object MenuManager { get; set; }
        public BaseViewCollection ViewCollection { get; } = new BaseViewCollection();

        public Form MdiParent
        {
            get { return _mdiParent; }
            set
            {
                if (_mdiParent != null) _mdiParent.ControlAdded -= MdiParent_ControlAdded;
                _mdiParent = value;
                if (_mdiParent != null)
                {
                    _mdiParent.ControlAdded += MdiParent_ControlAdded;
                    Attach();
                }
            }
        }

        public BaseView View
        {
            get { return _view; }
            set
            {
                _view = value;
                if (_view != null)
                {
                    _view.Manager = this;
                    ViewCollection.Add(_view);
                }
                Attach();
            }
        }

        /// <summary>What is at a point given in MdiClient coordinates; a TabbedViewHitInfo whose Document is the tab there (or null).</summary>
        public object CalcHitInfo(Point point)
        {
            BaseDocument document = null;
            if (_client != null)
            {
                Point screenPoint = _client.PointToScreen(point);
                document = _groups.Select(g => g.GetItemAt(g.PointToClient(screenPoint))?.Tag as BaseDocument).FirstOrDefault(d => d != null);
            }
            return new TabbedViewHitInfo(document);
        }

        private void MdiParent_ControlAdded(object sender, ControlEventArgs e)
        {
            if (e.Control is MdiClient) Attach();
        }

        private void Attach()
        {
            if (_mdiParent == null || _view == null || _client != null) return;
            _client = _mdiParent.Controls.OfType<MdiClient>().FirstOrDefault();
            if (_client == null) return;
            _tabBar = new Panel { Dock = DockStyle.Top, Visible = false };
            _mdiParent.Controls.Add(_tabBar);
            _tabBar.Height = AddGroup(0).Height;
            // The tab strips dock right above the MDI client, inside the ribbon, status bar and dock panels.
            _tabBar.BringToFront();
            _client.BringToFront();
            _client.Resize += (s, e) => LayoutGroups();
            _client.ControlAdded += (s, e) => { var form = e.Control as Form; if (form != null) AddDocument(form); };
            _client.ControlRemoved += (s, e) => { var form = e.Control as Form; if (form != null) RemoveDocument(form); };
            _mdiParent.MdiChildActivate += (s, e) => UpdateTabs();
            foreach (Form child in _client.Controls.OfType<Form>()) AddDocument(child);
        }

        /// <summary>A new document group at this place: a tab strip whose close button closes the group's front child.</summary>
        private ToolStrip AddGroup(int index)
        {
            var strip = new ToolStrip { AutoSize = false, Dock = DockStyle.None, GripStyle = ToolStripGripStyle.Hidden, Name = "documentTabs", ShowItemToolTips = true };
            var closeButton = new ToolStripButton("\u00D7") { Alignment = ToolStripItemAlignment.Right, ToolTipText = "Close", Name = "closeDocument" };
            closeButton.Click += (s, e) => FrontForm(strip)?.Close();
            strip.Items.Add(closeButton);
            _groups.Insert(index, strip);
            _tabBar.Controls.Add(strip);
            return strip;
        }

        private static IEnumerable<BaseDocument> GroupDocuments(ToolStrip group)
        {
            return group.Items.Cast<ToolStripItem>().Select(i => i.Tag as BaseDocument).Where(d => d != null);
        }

        /// <summary>The group's child that is shown: the active child, else the group's frontmost visible child.</summary>
        private Form FrontForm(ToolStrip group)
        {
            Form[] forms = GroupDocuments(group).Select(d => d.Form).Where(f => f.Parent == _client && f.Visible).ToArray();
            Form active = _mdiParent.ActiveMdiChild;
            return forms.Contains(active) ? active : forms.OrderBy(f => _client.Controls.GetChildIndex(f)).FirstOrDefault();
        }

        /// <summary>One group fills the client area; several share it side by side, each child in its group's part.</summary>
        private void LayoutGroups()
        {
            int count = _groups.Count, barWidth = _tabBar.ClientSize.Width, width = _client.ClientSize.Width;
            for (int i = 0; i < count; i++)
            {
                _groups[i].SetBounds(barWidth * i / count, 0, barWidth * (i + 1) / count - barWidth * i / count, _tabBar.Height);
                var bounds = new Rectangle(width * i / count, 0, width * (i + 1) / count - width * i / count, _client.ClientSize.Height);
                foreach (BaseDocument document in GroupDocuments(_groups[i]))
                {
                    document.Form.Dock = count == 1 ? DockStyle.Fill : DockStyle.None;
                    if (count > 1) document.Form.Bounds = bounds;
                }
            }
        }

        /// <summary>
        /// Moves the document into a new group after its own (only when its group keeps another document), or
        /// into the group <paramref name="step"/> places away; a group left empty disappears.
        /// </summary>
        internal bool MoveDocument(BaseDocument document, bool newGroup, int step)
        {
            ToolStrip group = document?.Tab.Owner;
            if (group == null || !_groups.Contains(group)) return false;
            int index = _groups.IndexOf(group) + step;
            if (newGroup)
            {
                if (GroupDocuments(group).Count() < 2) return false;
                AddGroup(index);
            }
            else if (index < 0 || index >= _groups.Count) return false;
            group.Items.Remove(document.Tab);
            _groups[index].Items.Insert(_groups[index].Items.Count - 1, document.Tab);
            RemoveIfEmpty(group);
            return true;
        }

        private void RemoveIfEmpty(ToolStrip group)
        {
            if (_groups.Count > 1 && !GroupDocuments(group).Any())
            {
                _groups.Remove(group);
                group.Dispose();
            }
            LayoutGroups();
            UpdateTabs();
        }

        private void AddDocument(Form form)
        {
            BaseDocument existing;
            if (_view.Documents.TryGetValue(form, out existing)) return;
            // A new document joins the group of the active document, or the first group.
            ToolStrip group = _view.ActiveDocument?.Tab.Owner ?? _groups[0];
            BaseDocument document = _view.CreateDocument(form);
            _view.Documents.Add(document);
            form.FormBorderStyle = FormBorderStyle.None;
            // Where a form stands is its group's part of the client area, not the MDI default location.
            form.StartPosition = FormStartPosition.Manual;
            var tab = new ToolStripButton { Tag = document, DisplayStyle = ToolStripItemDisplayStyle.ImageAndText };
            tab.Click += (s, e) => form.Activate();
            // A document whose form gets the focus becomes the active one, as in the tabbed view.
            form.GotFocus += (s, e) => form.Activate();
            tab.MouseUp += (s, e) => { if (e.Button == MouseButtons.Middle) form.Close(); };
            document.Tab = tab;
            form.TextChanged += (s, e) => UpdateTabs();
            form.VisibleChanged += (s, e) => UpdateTabs();
            group.Items.Insert(group.Items.Count - 1, tab);
            LayoutGroups();
            UpdateTabs();
        }

        private void RemoveDocument(Form form)
        {
            BaseDocument document;
            if (!_view.Documents.TryGetValue(form, out document)) return;
            _view.Documents.Remove(document);
            ToolStrip group = document.Tab.Owner;
            group.Items.Remove(document.Tab);
            document.Tab.Dispose();
            RemoveIfEmpty(group);
        }

        internal void UpdateTabs()
        {
            if (_tabBar == null) return;
            foreach (ToolStrip group in _groups)
            foreach (BaseDocument document in GroupDocuments(group))
            {
                Form form = document.Form;
                document.Tab.Text = form.Text;
                document.Tab.Available = !form.IsDisposed && (form.Visible || !form.IsHandleCreated);
                document.Tab.Checked = form == FrontForm(group);
                Image image = document.Image;
                if (image == null && _view.DocumentProperties.UseFormIconAsDocumentImage && form.Icon != null)
                    image = document.FormIconImage;
                document.Tab.Image = image;
            }
            _tabBar.Visible = _view.Documents.Count > 0;
        }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit()
        {
            Attach();
        }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views
{
    using DevExpress.XtraBars.Docking2010.Views.Tabbed;

    public class BaseDocumentProperties
    {
        private readonly BaseView _view;
        private bool _useFormIcon;

        internal BaseDocumentProperties(BaseView view)
        {
            _view = view;
        }

        public bool UseFormIconAsDocumentImage
        {
            get { return _useFormIcon; }
            set { _useFormIcon = value; _view.Manager?.UpdateTabs(); }
        }
    }

    /// <summary>An MDI child shown as a document (a tab).</summary>
    public class BaseDocument
    {
        private Image _image, _formIconImage;

        internal BaseDocument(BaseView view, Control control)
        {
            View = view;
            Control = control;
        }

        internal BaseView View { get; private set; }
        internal ToolStripButton Tab { get; set; }

        public Control Control { get; private set; }
        public Form Form { get { return Control as Form; } }

        /// <summary>The tab image.</summary>
        public Image Image
        {
            get { return _image; }
            set { _image = value; View.Manager?.UpdateTabs(); }
        }

        internal Image FormIconImage
        {
            get
            {
                if (_formIconImage == null)
                {
                    using (var icon = new Icon(Form.Icon, 16, 16)) _formIconImage = icon.ToBitmap();
                }
                return _formIconImage;
            }
        }
    }

    public class BaseDocumentCollection : IEnumerable<BaseDocument>
    {
        private readonly List<BaseDocument> _documents = new List<BaseDocument>();

        public int Count { get { return _documents.Count; } }

        public BaseDocument this[int index] { get { return _documents[index]; } }

        public bool TryGetValue(Control control, out BaseDocument document)
        {
            document = _documents.FirstOrDefault(d => d.Control == control);
            return document != null;
        }

        internal void Add(BaseDocument document) { _documents.Add(document); }
        internal void Remove(BaseDocument document) { _documents.Remove(document); }

        public IEnumerator<BaseDocument> GetEnumerator() { return _documents.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public abstract class BaseView : Component, ISupportInitialize
    {
        protected BaseView()
        {
            Documents = new BaseDocumentCollection();
            DocumentProperties = new BaseDocumentProperties(this);
        }

        internal DocumentManager Manager { get; set; }

        public BaseDocumentCollection Documents { get; private set; }
        public BaseDocumentProperties DocumentProperties { get; private set; }

        /// <summary>The document of the active MDI child.</summary>
        public BaseDocument ActiveDocument
        {
            get
            {
                Form active = Manager?.MdiParent?.ActiveMdiChild;
                BaseDocument document;
                return active != null && Documents.TryGetValue(active, out document) ? document : null;
            }
        }

        internal abstract BaseDocument CreateDocument(Control control);

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views.Tabbed
{
    using DevExpress.XtraBars.Docking2010.Views;

    public class Document : BaseDocument
    {
        internal Document(BaseView view, Control control) : base(view, control) { }
    }

    public class TabbedView : BaseView
    {
        public TabbedView() { Controller = new TabbedViewController(this); }

        public TabbedView(IContainer container) : this()
        {
            container?.Add(this);
        }

        public TabbedViewController Controller { get; private set; }

        internal override BaseDocument CreateDocument(Control control)
        {
            return new Document(this, control);
        }
    }

    /// <summary>
    /// Moves documents between the view's document groups, shown side by side (the orientation is not looked at):
    /// into a new group after the document's own, or to the following or preceding group. Each call reports
    /// false, changing nothing, where the document is not in the view or there is no group to move it to.
    /// </summary>
    public class TabbedViewController
    {
        private readonly TabbedView _view;

        internal TabbedViewController(TabbedView view)
        {
            _view = view;
        }

        public bool CreateNewDocumentGroup(Document document, Orientation orientation)
        {
            return _view.Manager != null && _view.Manager.MoveDocument(document, true, 1);
        }

        public bool MoveToDocumentGroup(Document document, bool next)
        {
            return _view.Manager != null && _view.Manager.MoveDocument(document, false, next ? 1 : -1);
        }
    }

    public class TabbedViewHitInfo
    {
        internal TabbedViewHitInfo(BaseDocument document)
        {
            Document = document;
        }

        /// <summary>The document whose tab is at the point, or null.</summary>
        public BaseDocument Document { get; private set; }
    }
}
