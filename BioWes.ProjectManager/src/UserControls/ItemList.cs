using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BioWes.ProjectManager.UserControls
{
	/// <summary>
	/// A read-only list of storage objects, one row each, in the columns given. The object of the
	/// marked row is kept in a field, so it can be read from any thread; a double-click on a row
	/// picks it.
	/// </summary>
	internal class ItemList<T> : DataGridView where T : class
	{
		private readonly List<Func<T, object>> _values = new List<Func<T, object>>();
		private T _marked;

		public ItemList()
		{
			Dock = DockStyle.Fill;
			ReadOnly = true;
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			AllowUserToResizeRows = false;
			MultiSelect = false;
			RowHeadersVisible = false;
			SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			BackgroundColor = SystemColors.Window;
		}

		/// <summary>
		/// Raised when the user picks the marked object.
		/// </summary>
		public event EventHandler Picked;

		/// <summary>
		/// The object of the marked row, or null.
		/// </summary>
		public T Marked
		{
			get { return _marked; }
		}

		public ItemList<T> AddColumn(string header, Func<T, object> value)
		{
			Columns.Add("column" + Columns.Count, header);
			_values.Add(value);
			return this;
		}

		public void SetItems(IEnumerable<T> items)
		{
			Rows.Clear();
			foreach (T item in items)
			{
				Rows[Rows.Add(_values.Select(value => value(item)).ToArray())].Tag = item;
			}
			UpdateMarked();
		}

		private void UpdateMarked()
		{
			_marked = SelectedRows.Count > 0 ? SelectedRows[0].Tag as T : null;
		}

		protected override void OnSelectionChanged(EventArgs e)
		{
			UpdateMarked();
			base.OnSelectionChanged(e);
		}

		protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
		{
			base.OnCellDoubleClick(e);
			if (e.RowIndex >= 0 && _marked != null && Picked != null)
			{
				Picked(this, EventArgs.Empty);
			}
		}
	}
}
