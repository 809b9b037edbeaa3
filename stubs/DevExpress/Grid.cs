// Stand-in for DevExpress WinForms for this project, built on System.Windows.Forms, not DevExpress.
// A grid on a DataGridView bound to DataSource. A row handle is the row's position in the bound list.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControl : Control, ISupportInitialize
    {
        private readonly DataGridView _grid;
        private readonly GridView _mainView;

        public GridControl()
        {
            _grid = new DataGridView
            {
                Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect, AutoGenerateColumns = true,
                ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithAutoHeaderText,
            };
            Controls.Add(_grid);
            _mainView = new GridView(_grid);
        }

        public object DataSource
        {
            get { return _grid.DataSource; }
            set { _grid.DataSource = value; }
        }

        public BaseView FocusedView { get { return _mainView; } }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public class ColumnViewOptionsBehavior
    {
        /// <summary>Only True allows DeleteSelectedRows callers to offer deletion.</summary>
        public DefaultBoolean AllowDeleteRows { get; set; }
    }

    public class ColumnViewOptionsFind
    {
        public bool AllowFindPanel { get; set; } = true;
    }

    public abstract class BaseView
    {
        internal BaseView(DataGridView grid)
        {
            Grid = grid;
        }

        internal DataGridView Grid { get; private set; }

        /// <summary>Copies the selected rows to the clipboard as text (tab separated, with headers).</summary>
        public void CopyToClipboard()
        {
            DataObject data = Grid.GetClipboardContent();
            if (data != null) Clipboard.SetDataObject(data);
        }
    }

    public abstract class ColumnView : BaseView
    {
        private TextBox _findBox;

        internal ColumnView(DataGridView grid) : base(grid)
        {
            OptionsBehavior = new ColumnViewOptionsBehavior();
            OptionsFind = new ColumnViewOptionsFind();
        }

        public ColumnViewOptionsBehavior OptionsBehavior { get; private set; }
        public ColumnViewOptionsFind OptionsFind { get; private set; }

        public int SelectedRowsCount { get { return Grid.SelectedRows.Count; } }

        /// <summary>Removes the records of the selected rows from the bound list.</summary>
        public void DeleteSelectedRows()
        {
            if (Grid.DataSource == null) return;
            var manager = (CurrencyManager)Grid.BindingContext[Grid.DataSource, Grid.DataMember];
            foreach (int index in Grid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderByDescending(i => i).ToArray())
                manager.RemoveAt(index);
        }

        /// <summary>Shows a search box above the grid; typing selects the first row with a cell containing the text.</summary>
        public void ShowFindPanel()
        {
            if (_findBox == null)
            {
                _findBox = new TextBox { Dock = DockStyle.Top };
                _findBox.TextChanged += (s, e) =>
                {
                    string text = _findBox.Text;
                    DataGridViewRow row = text.Length == 0 ? null : Grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r =>
                        r.Cells.Cast<DataGridViewCell>().Any(c => Convert.ToString(c.FormattedValue).IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0));
                    if (row == null) return;
                    Grid.ClearSelection();
                    row.Selected = true;
                    Grid.CurrentCell = row.Cells.Cast<DataGridViewCell>().FirstOrDefault(c => c.Visible);
                };
                _findBox.KeyDown += (s, e) => { if (e.KeyCode == Keys.Escape) { _findBox.Visible = false; Grid.Focus(); } };
                Grid.Parent.Controls.Add(_findBox);
                _findBox.SendToBack();
            }
            _findBox.Visible = true;
            _findBox.Focus();
        }
    }
}

namespace DevExpress.XtraGrid.Views.Base.ViewInfo
{
    /// <summary>View state of a grid (callers import the namespace only).</summary>
    internal class ColumnViewInfo { }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridView : ColumnView
    {
        internal GridView(DataGridView grid) : base(grid) { }

        /// <summary>The number of data rows shown.</summary>
        public int DataRowCount
        {
            get { return Grid.Rows.Cast<DataGridViewRow>().Count(r => r.Visible && !r.IsNewRow); }
        }

        /// <summary>The number of rows shown (this stand-in has no group rows, so the data rows).</summary>
        public int RowCount
        {
            get { return DataRowCount; }
        }

        /// <summary>The row handle of the row at a position among the shown rows.</summary>
        public int GetVisibleRowHandle(int rowVisibleIndex)
        {
            DataGridViewRow row = Grid.Rows.Cast<DataGridViewRow>().Where(r => r.Visible && !r.IsNewRow).ElementAtOrDefault(rowVisibleIndex);
            return row == null ? int.MinValue : row.Index;
        }

        /// <summary>The record of a row handle, or null.</summary>
        public object GetRow(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < Grid.Rows.Count ? Grid.Rows[rowHandle].DataBoundItem : null;
        }
    }
}
