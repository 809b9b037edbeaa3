// Stand-in for DevExpress WinForms for this project, built on System.Windows.Forms, not DevExpress.
// A tree list on a TreeView: nodes hold one value per column and show the visible columns' values; the
// focused node is the TreeView's selected node; Ctrl+click adds nodes to the selection when MultiSelect is on;
// a data source (IList) gives one node per record.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class FocusedNodeChangedEventArgs : EventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node)
        {
            OldNode = oldNode;
            Node = node;
        }

        public TreeListNode OldNode { get; private set; }
        public TreeListNode Node { get; private set; }
    }

    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    public class GetStateImageEventArgs : EventArgs
    {
        public GetStateImageEventArgs(TreeListNode node)
        {
            Node = node;
            NodeImageIndex = -1;
        }

        public TreeListNode Node { get; private set; }
        public int NodeImageIndex { get; set; }
    }

    public delegate void GetStateImageEventHandler(object sender, GetStateImageEventArgs e);

    public class TreeListOptionsBehavior
    {
        private readonly TreeList _tree;
        private bool _editable = true, _readOnly;

        internal TreeListOptionsBehavior(TreeList tree)
        {
            _tree = tree;
        }

        /// <summary>Editable and not ReadOnly: the node text can be edited in place (F2 or a slow second click).</summary>
        public bool Editable { get { return _editable; } set { _editable = value; _tree.UpdateLabelEdit(); } }
        public bool ReadOnly { get { return _readOnly; } set { _readOnly = value; _tree.UpdateLabelEdit(); } }
        public bool AllowIncrementalSearch { get; set; }
        public bool PopulateServiceColumns { get; set; }
    }

    public class TreeListOptionsView
    {
        private readonly TreeList _tree;
        private bool _showColumns = true;

        internal TreeListOptionsView(TreeList tree)
        {
            _tree = tree;
        }

        /// <summary>Shows the captions of the visible columns above the nodes.</summary>
        public bool ShowColumns { get { return _showColumns; } set { _showColumns = value; _tree.UpdateHeader(); } }
        public bool ShowHorzLines { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
        public bool ShowVertLines { get; set; } = true;
    }

    public class TreeListOptionsSelection
    {
        private readonly TreeList _tree;
        private bool _multiSelect;

        internal TreeListOptionsSelection(TreeList tree)
        {
            _tree = tree;
        }

        public bool MultiSelect
        {
            get { return _multiSelect; }
            set { _multiSelect = value; if (!value) _tree.ResetSelection(); }
        }
    }

    public class TreeListOptionsFind
    {
        public bool AllowFindPanel { get; set; } = true;
    }

    /// <summary>The selected nodes; the focused node is among them.</summary>
    public class TreeListMultiSelection : IEnumerable<TreeListNode>
    {
        internal readonly List<TreeListNode> Nodes = new List<TreeListNode>();

        public int Count { get { return Nodes.Count; } }

        public TreeListNode this[int index] { get { return Nodes[index]; } }

        public IEnumerator<TreeListNode> GetEnumerator() { return Nodes.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>The visible columns in VisibleIndex order.</summary>
    public class TreeListVisibleColumns : IEnumerable<TreeListColumn>
    {
        private readonly TreeList _tree;

        internal TreeListVisibleColumns(TreeList tree)
        {
            _tree = tree;
        }

        private List<TreeListColumn> List
        {
            get { return _tree.Columns.Where(c => c.VisibleIndex >= 0).OrderBy(c => c.VisibleIndex).ToList(); }
        }

        public int Count { get { return List.Count; } }

        public TreeListColumn this[int index] { get { return List[index]; } }

        public IEnumerator<TreeListColumn> GetEnumerator() { return List.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class TreeList : Control, ISupportInitialize
    {
        private readonly TreeView _view;
        private readonly Label _header;
        private TextBox _findBox;
        private TreeListNode _focused;
        private object _dataSource;
        private object _stateImageList;
        private bool _imageRefreshPending;

        public TreeList()
        {
            Columns = new TreeListColumnCollection(this);
            Nodes = new TreeListNodes(this, null);
            OptionsBehavior = new TreeListOptionsBehavior(this);
            OptionsView = new TreeListOptionsView(this);
            OptionsSelection = new TreeListOptionsSelection(this);
            OptionsFind = new TreeListOptionsFind();
            Selection = new TreeListMultiSelection();
            VisibleColumns = new TreeListVisibleColumns(this);

            _view = new TreeView { Dock = DockStyle.Fill, HideSelection = false, FullRowSelect = true, ShowLines = true };
            _header = new Label { Dock = DockStyle.Top, Height = 20, BorderStyle = BorderStyle.FixedSingle, TextAlign = ContentAlignment.MiddleLeft, Visible = false };
            _view.AfterSelect += View_AfterSelect;
            _view.DoubleClick += (s, e) => OnDoubleClick(e);
            _view.AfterLabelEdit += View_AfterLabelEdit;
            Controls.Add(_view);
            Controls.Add(_header);
            UpdateLabelEdit();
        }

        public event FocusedNodeChangedEventHandler FocusedNodeChanged;
        public event GetStateImageEventHandler GetStateImage;

        public TreeListColumnCollection Columns { get; private set; }
        public TreeListNodes Nodes { get; private set; }
        public TreeListOptionsBehavior OptionsBehavior { get; private set; }
        public TreeListOptionsView OptionsView { get; private set; }
        public TreeListOptionsSelection OptionsSelection { get; private set; }
        public TreeListOptionsFind OptionsFind { get; private set; }
        public TreeListMultiSelection Selection { get; private set; }
        public TreeListVisibleColumns VisibleColumns { get; private set; }

        public int ColumnPanelRowHeight
        {
            get { return _header.Height; }
            set { _header.Height = value; }
        }

        internal TreeView View { get { return _view; } }

        /// <summary>The images for GetStateImage: an ImageCollection or an ImageList.</summary>
        public object StateImageList
        {
            get { return _stateImageList; }
            set
            {
                var collection = _stateImageList as Utils.ImageCollection;
                if (collection != null) collection.Changed -= StateImages_Changed;
                _stateImageList = value;
                collection = value as Utils.ImageCollection;
                if (collection != null) collection.Changed += StateImages_Changed;
                BuildImageList();
            }
        }

        public TreeListNode FocusedNode
        {
            get { return _focused; }
            set
            {
                _view.SelectedNode = value?.TreeNode;
                // Without a window (or for null) the TreeView raises no AfterSelect, so the focus is moved here.
                if (_focused != value)
                {
                    Selection.Nodes.Clear();
                    if (value != null) Selection.Nodes.Add(value);
                    PaintSelection();
                    SetFocused(value);
                }
            }
        }

        /// <summary>Nodes come from the records of an IList (or IListSource); the column FieldNames name their properties.</summary>
        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                var oldBindingList = DataList as IBindingList;
                if (oldBindingList != null) oldBindingList.ListChanged -= DataList_ListChanged;
                _dataSource = value;
                var bindingList = DataList as IBindingList;
                if (bindingList != null) bindingList.ListChanged += DataList_ListChanged;
                LoadDataSource();
            }
        }

        private IList DataList
        {
            get
            {
                var source = _dataSource as IListSource;
                return source != null ? source.GetList() : _dataSource as IList;
            }
        }

        public int AllNodesCount
        {
            get { return Nodes.AllNodes().Count(); }
        }

        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
        {
            return AppendNode(nodeData, parentNode, null);
        }

        /// <summary>Adds a node under the parent (or at the root); nodeData is an array of column values or one value.</summary>
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag)
        {
            object[] values = nodeData as object[] ?? new[] { nodeData };
            var node = new TreeListNode(this, values) { Tag = tag };
            (parentNode == null ? Nodes : parentNode.Nodes).Add(node);
            return node;
        }

        public object GetDataRecordByNode(TreeListNode node)
        {
            return node?.DataRecord;
        }

        public TreeListColumn GetColumnByVisibleIndex(int visibleIndex)
        {
            return Columns.FirstOrDefault(c => c.VisibleIndex == visibleIndex);
        }

        public void BeginUpdate() { _view.BeginUpdate(); }

        public void EndUpdate()
        {
            _view.EndUpdate();
            RefreshStateImages();
        }

        public void BeginInit() { BeginUpdate(); }
        public void EndInit() { EndUpdate(); }

        public void ExpandAll() { _view.ExpandAll(); }
        public void CollapseAll() { _view.CollapseAll(); }

        /// <summary>Shows a search box above the nodes; typing focuses the first node whose text contains the search text.</summary>
        public void ShowFindPanel()
        {
            if (_findBox == null)
            {
                _findBox = new TextBox { Dock = DockStyle.Top };
                _findBox.TextChanged += (s, e) =>
                {
                    string text = _findBox.Text;
                    TreeListNode match = text.Length == 0 ? null : Nodes.AllNodes()
                        .FirstOrDefault(n => n.TreeNode.Text.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0);
                    if (match != null) FocusedNode = match;
                };
                _findBox.KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) { _findBox.Visible = false; _view.Focus(); } };
                Controls.Add(_findBox);
                _findBox.SendToBack();
            }
            _findBox.Visible = true;
            _findBox.Focus();
        }

        internal static TreeListNode Node(TreeNode treeNode)
        {
            return treeNode?.Tag as TreeListNode;
        }

        private void View_AfterSelect(object sender, TreeViewEventArgs e)
        {
            TreeListNode node = Node(e.Node);
            bool add = OptionsSelection.MultiSelect && (ModifierKeys & Keys.Control) != 0 && e.Action != TreeViewAction.Unknown;
            if (!add) Selection.Nodes.Clear();
            if (node != null && !Selection.Nodes.Contains(node)) Selection.Nodes.Add(node);
            PaintSelection();
            SetFocused(node);
        }

        private void SetFocused(TreeListNode node)
        {
            if (node == _focused) return;
            TreeListNode old = _focused;
            _focused = node;
            FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, node));
        }

        internal void ResetSelection()
        {
            Selection.Nodes.Clear();
            if (_focused != null) Selection.Nodes.Add(_focused);
            PaintSelection();
        }

        /// <summary>Called after nodes were removed: drops them from the selection and the focus.</summary>
        internal void OnNodesRemoved()
        {
            Selection.Nodes.RemoveAll(n => n.TreeNode.TreeView == null);
            PaintSelection();
            if (_focused != null && _focused.TreeNode.TreeView == null) SetFocused(Node(_view.SelectedNode));
        }

        private void PaintSelection()
        {
            foreach (TreeListNode node in Nodes.AllNodes())
            {
                bool marked = Selection.Nodes.Contains(node) && node != _focused;
                node.TreeNode.BackColor = marked ? SystemColors.Highlight : Color.Empty;
                node.TreeNode.ForeColor = marked ? SystemColors.HighlightText : Color.Empty;
            }
        }

        internal void UpdateLabelEdit()
        {
            _view.LabelEdit = OptionsBehavior.Editable && !OptionsBehavior.ReadOnly;
        }

        private void View_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            TreeListNode node = Node(e.Node);
            TreeListColumn column = VisibleColumns.FirstOrDefault();
            if (e.Label == null || node == null || column == null) return;
            node.SetValue(column, e.Label);
        }

        internal void UpdateHeader()
        {
            _header.Text = string.Join("   ", VisibleColumns.Select(c => c.Caption));
            _header.Visible = OptionsView.ShowColumns && VisibleColumns.Count > 0;
        }

        internal void OnColumnsChanged()
        {
            UpdateHeader();
            foreach (TreeListNode node in Nodes.AllNodes()) node.UpdateText();
        }

        private void LoadDataSource()
        {
            _view.BeginUpdate();
            Nodes.Clear();
            IList list = DataList;
            if (list != null)
            {
                if (Columns.Count == 0 && list.Count > 0)
                {
                    foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(list[0]))
                    {
                        TreeListColumn column = Columns.Add();
                        column.FieldName = property.Name;
                        column.Caption = property.DisplayName;
                        column.VisibleIndex = Columns.Count - 1;
                    }
                }
                foreach (object record in list)
                    Nodes.Add(new TreeListNode(this, new object[0]) { DataRecord = record });
            }
            _view.EndUpdate();
            RefreshStateImages();
        }

        private void DataList_ListChanged(object sender, ListChangedEventArgs e)
        {
            LoadDataSource();
        }

        private void StateImages_Changed(object sender, EventArgs e)
        {
            BuildImageList();
        }

        private void BuildImageList()
        {
            IEnumerable<Image> images = null;
            var collection = _stateImageList as Utils.ImageCollection;
            if (collection != null) images = Enumerable.Range(0, collection.Images.Count).Select(i => collection.Images[i]);
            var imageList = _stateImageList as ImageList;
            if (imageList != null) images = imageList.Images.Cast<Image>();
            if (images == null)
            {
                _view.ImageList = null;
                return;
            }
            // Index 0 is blank: it is what a node without a state image shows.
            var list = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };
            list.Images.Add(new Bitmap(16, 16));
            foreach (Image image in images) list.Images.Add(image ?? new Bitmap(16, 16));
            _view.ImageList = list;
            RefreshStateImages();
        }

        /// <summary>Asks GetStateImage for every node's image (soon, once, when called repeatedly).</summary>
        internal void ScheduleStateImageRefresh()
        {
            if (_imageRefreshPending || !IsHandleCreated || GetStateImage == null) return;
            _imageRefreshPending = true;
            BeginInvoke((Action)RefreshStateImages);
        }

        private void RefreshStateImages()
        {
            _imageRefreshPending = false;
            if (_view.ImageList == null || GetStateImage == null) return;
            foreach (TreeListNode node in Nodes.AllNodes())
            {
                var e = new GetStateImageEventArgs(node);
                GetStateImage(this, e);
                node.TreeNode.ImageIndex = node.TreeNode.SelectedImageIndex = e.NodeImageIndex + 1;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            RefreshStateImages();
        }

        void ISupportInitialize.BeginInit() { BeginInit(); }
        void ISupportInitialize.EndInit() { EndInit(); }
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn
    {
        private string _caption;
        private int _visibleIndex = -1;

        internal TreeList TreeList { get; set; }

        internal int AbsoluteIndex { get { return TreeList == null ? -1 : TreeList.Columns.IndexOf(this); } }

        public string Name { get; set; }
        public string FieldName { get; set; }
        public int MinWidth { get; set; }
        public int Width { get; set; } = 75;

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; TreeList?.OnColumnsChanged(); }
        }

        /// <summary>The position among the shown columns; -1 hides the column.</summary>
        public int VisibleIndex
        {
            get { return _visibleIndex; }
            set { _visibleIndex = value; TreeList?.OnColumnsChanged(); }
        }

        public bool Visible
        {
            get { return _visibleIndex >= 0; }
            set
            {
                if (value == Visible) return;
                VisibleIndex = value ? (TreeList == null ? 0 : TreeList.VisibleColumns.Count) : -1;
            }
        }
    }

    public class TreeListColumnCollection : IEnumerable<TreeListColumn>
    {
        private readonly TreeList _tree;
        private readonly List<TreeListColumn> _columns = new List<TreeListColumn>();

        internal TreeListColumnCollection(TreeList tree)
        {
            _tree = tree;
        }

        public int Count { get { return _columns.Count; } }

        public TreeListColumn this[int index] { get { return _columns[index]; } }

        /// <summary>A new column, hidden until its VisibleIndex is set.</summary>
        public TreeListColumn Add()
        {
            var column = new TreeListColumn();
            Add(column);
            return column;
        }

        public void Add(TreeListColumn column)
        {
            column.TreeList = _tree;
            _columns.Add(column);
            _tree.OnColumnsChanged();
        }

        public void AddRange(TreeListColumn[] columns)
        {
            foreach (TreeListColumn column in columns) Add(column);
        }

        internal int IndexOf(TreeListColumn column)
        {
            return _columns.IndexOf(column);
        }

        public IEnumerator<TreeListColumn> GetEnumerator() { return _columns.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    using DevExpress.XtraTreeList.Columns;

    /// <summary>A node: one value per column (by column position), or a data record read by FieldName.</summary>
    public class TreeListNode
    {
        private readonly TreeList _tree;
        private readonly object[] _values;
        private object _tag;
        private object _dataRecord;

        internal TreeListNode(TreeList tree, object[] values)
        {
            _tree = tree;
            _values = values;
            TreeNode = new TreeNode { Tag = this };
            Nodes = new TreeListNodes(tree, this);
            UpdateText();
        }

        internal TreeNode TreeNode { get; private set; }

        public TreeListNodes Nodes { get; private set; }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; _tree.ScheduleStateImageRefresh(); }
        }

        internal object DataRecord
        {
            get { return _dataRecord; }
            set { _dataRecord = value; UpdateText(); }
        }

        /// <summary>The value of a column (a TreeListColumn, a column position or a field name) as text.</summary>
        public string GetDisplayText(object column)
        {
            return Convert.ToString(GetValue(ResolveColumn(column)), CultureInfo.CurrentCulture) ?? string.Empty;
        }

        private TreeListColumn ResolveColumn(object column)
        {
            if (column is TreeListColumn) return (TreeListColumn)column;
            if (column is int) return (int)column >= 0 && (int)column < _tree.Columns.Count ? _tree.Columns[(int)column] : null;
            return _tree.Columns.FirstOrDefault(c => c.FieldName == column as string);
        }

        private object GetValue(TreeListColumn column)
        {
            if (column == null) return null;
            if (_dataRecord != null)
            {
                PropertyDescriptor property = TypeDescriptor.GetProperties(_dataRecord)[column.FieldName ?? string.Empty];
                return property?.GetValue(_dataRecord);
            }
            int index = column.AbsoluteIndex;
            return index >= 0 && index < _values.Length ? _values[index] : null;
        }

        internal void SetValue(TreeListColumn column, object value)
        {
            if (_dataRecord != null)
            {
                TypeDescriptor.GetProperties(_dataRecord)[column.FieldName ?? string.Empty]?.SetValue(_dataRecord, value);
            }
            else if (column.AbsoluteIndex >= 0 && column.AbsoluteIndex < _values.Length)
            {
                _values[column.AbsoluteIndex] = value;
            }
            UpdateText();
        }

        internal void UpdateText()
        {
            List<TreeListColumn> columns = _tree.VisibleColumns.ToList();
            TreeNode.Text = columns.Count == 0
                ? Convert.ToString(_values.FirstOrDefault(), CultureInfo.CurrentCulture) ?? string.Empty
                : string.Join("   ", columns.Select(GetDisplayText));
        }
    }

    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        private readonly TreeList _tree;
        private readonly TreeListNode _owner;

        internal TreeListNodes(TreeList tree, TreeListNode owner)
        {
            _tree = tree;
            _owner = owner;
        }

        private TreeNodeCollection TreeNodes
        {
            get { return _owner == null ? _tree.View.Nodes : _owner.TreeNode.Nodes; }
        }

        public int Count { get { return TreeNodes.Count; } }

        public TreeListNode this[int index] { get { return TreeList.Node(TreeNodes[index]); } }

        public TreeListNode FirstNode { get { return Count > 0 ? this[0] : null; } }

        internal void Add(TreeListNode node)
        {
            TreeNodes.Add(node.TreeNode);
            _tree.ScheduleStateImageRefresh();
        }

        public void Clear()
        {
            TreeNodes.Clear();
            _tree.OnNodesRemoved();
        }

        /// <summary>These nodes and all their descendants, depth first.</summary>
        internal IEnumerable<TreeListNode> AllNodes()
        {
            foreach (TreeListNode node in this)
            {
                yield return node;
                foreach (TreeListNode child in node.Nodes.AllNodes()) yield return child;
            }
        }

        public IEnumerator<TreeListNode> GetEnumerator()
        {
            return TreeNodes.Cast<TreeNode>().Select(TreeList.Node).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
