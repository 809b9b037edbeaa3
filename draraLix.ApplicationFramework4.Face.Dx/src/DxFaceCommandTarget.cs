/*
 * Adapts focused WinForms and DevExpress controls to the command framework so the standard edit
 * commands (cut, copy, paste, delete, find) can be queried and run on them. Create picks an
 * adapter by control type. It returns a proxy for controls that implement the clipboard or edit
 * interfaces themselves, or a wrapper for text boxes, text edits, grids and tree lists, or else
 * the owned document when that is a command target. Each adapter works by command name in three
 * steps: HandlesCommand says whether a name is known, UpdateCommand reports whether it is
 * currently enabled, and ExecuteCommand runs it through the matching interface member. Unknown
 * names report false in both query methods and are ignored by ExecuteCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using draraLix.ApplicationFramework4.Commands;

using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using draraLix.ApplicationFramework4.Commands.Standard;
using draraLix.ApplicationFramework4.Documents;

namespace draraLix.ApplicationFramework4.Face.Dx {
    /// <summary>
    /// Abstract Dx command target.
    /// </summary>
    internal abstract class DxFaceCommandTarget : ICommandTarget {

        /// <inheritdoc />
        public abstract bool HandlesCommand(ICommand command);

        /// <inheritdoc />
        public abstract bool UpdateCommand(ICommand command);

        /// <inheritdoc />
        public abstract void ExecuteCommand(ICommand command);

        /// <summary>
        /// The checks are ordered so the interface proxies win over the concrete control types: a
        /// control implementing ISupportsClipboardOperations is proxied for a ClipboardCommand even
        /// if it is also a TextBox or grid. A control implementing both interfaces gets the
        /// clipboard proxy for a ClipboardCommand and the edit proxy for an EditTargetedCommand.
        /// The result is null when nothing matches.
        /// </summary>
        internal static ICommandTarget Create(Control control, ICommand command) {
            // right commands?
            if (control is ISupportsClipboardOperations && command is ClipboardCommand) {
                // clipboard proxy
                return new ClipboardOperationProxyCommandTarget((ISupportsClipboardOperations)control);
            }
            // right commands?
            if (control is ISupportsEditOperations && command is EditTargetedCommand) {
                // edit proxy
                return new EditOperationProxyCommandTarget((ISupportsEditOperations)control);
            }

            // From here on the command is not looked at: a TextBox yields its wrapper even for
            // Edit.Find, which that wrapper does not handle, so callers still have to ask
            // HandlesCommand.
            TextBox textBox = control as TextBox;
            if (textBox != null) {
                return new WinTextBoxCommandTarget(textBox);
            }

            TextEdit textEdit = control as TextEdit;
            if (textEdit != null) {
                return new DxTextEditCommandTarget(textEdit);
            }

            GridControl grid = control as GridControl;
            if (grid != null) {
                return new DxGridCommandTarget(grid);
            }

            TreeList treeList = control as TreeList;
            if (treeList != null) {
                return new DxTreeListCommandTarget(treeList);
            }

            // Falls back to the control's document; the null-conditional makes a control that is
            // not an IDocumentOwner and an owner with no document both yield null, as does a
            // document that is not an ICommandTarget.
            ICommandTarget target = (control as IDocumentOwner)?.Document as ICommandTarget;
            if (target != null) {
                return target;
            }

            return null;
        }
    }

	/// <summary>
	/// Forwards only the three clipboard commands to the wrapped ISupportsClipboardOperations;
	/// Edit.Delete and Edit.Find are not handled by this proxy even when the wrapped object could
	/// support them.
	/// </summary>
	internal class ClipboardOperationProxyCommandTarget : DxFaceCommandTarget, ISupportsClipboardOperations {
		private ISupportsClipboardOperations _ops;

		internal ClipboardOperationProxyCommandTarget(ISupportsClipboardOperations clipboardOperations) {
			_ops = clipboardOperations;
		}

		public override bool HandlesCommand(ICommand command) {
			switch (command.Name) {
				case "Edit.Cut":
				case "Edit.Copy":
				case "Edit.Paste":
					return true;
				default:
					return false;
			}
		}

		public override bool UpdateCommand(ICommand command) {
			switch (command.Name) {
				case "Edit.Cut":
					return CanCut;
				case "Edit.Copy":
					return CanCopy;
				case "Edit.Paste":
					return CanPaste;
				default:
					return false;
			}
		}

		public override void ExecuteCommand(ICommand command) {
			switch (command.Name) {
				case "Edit.Cut":
					ClipboardCut();
					break;
				case "Edit.Copy":
					ClipboardCopy();
					break;
				case "Edit.Paste":
					ClipboardPaste();
					break;
			}
		}

		#region ISupportsClipboardOperations Members

		public bool CanCut {
			get { return _ops.CanCut; }
		}

		public bool CanCopy {
			get { return _ops.CanCopy; }
		}

		public bool CanPaste {
			get { return _ops.CanPaste; }
		}

		public void ClipboardCut() {
			_ops.ClipboardCut();
		}

		public void ClipboardCopy() {
			_ops.ClipboardCopy();
		}

		public void ClipboardPaste() {
			_ops.ClipboardPaste();
		}
		#endregion
	}

	/// <summary>
	/// Same forwarding as the clipboard proxy, but only for Edit.Delete and Edit.Find.
	/// </summary>
	internal class EditOperationProxyCommandTarget : DxFaceCommandTarget, ISupportsEditOperations {
		private ISupportsEditOperations _ops;

		internal EditOperationProxyCommandTarget(ISupportsEditOperations editOperations) {
			_ops = editOperations;
		}

		public override bool HandlesCommand(ICommand command) {
			switch (command.Name) {
				case "Edit.Delete":
				case "Edit.Find":
					return true;
				default:
					return false;
			}
		}

		public override bool UpdateCommand(ICommand command) {
			switch (command.Name) {
				case "Edit.Delete":
					return CanDelete;
				case "Edit.Find":
					return CanFind;
				default:
					return false;
			}
		}

		public override void ExecuteCommand(ICommand command) {
			switch (command.Name) {
				case "Edit.Delete":
					EditDelete();
					break;
				case "Edit.Find":
					EditFind();
					break;
			}
		}

		#region ISupportsEditOperations Members

		public bool CanDelete {
			get { return _ops.CanDelete; }
		}

		public bool CanFind {
			get { return _ops.CanFind; }
		}

		public void EditDelete() {
			_ops.EditDelete();
		}

		public void EditFind() {
			_ops.EditFind();
		}
		#endregion
	}

	/// <summary>
	/// Handles cut, copy, paste and delete for a WinForms TextBox; Edit.Find is not in
	/// HandlesCommand, so CanFind and EditFind only fill the interface.
	/// </summary>
	internal class WinTextBoxCommandTarget : DxFaceCommandTarget, ISupportsClipboardOperations, ISupportsEditOperations {
		private TextBox _edit;

		internal WinTextBoxCommandTarget(TextBox textBox) {
			_edit = textBox;
		}

		public override bool HandlesCommand(ICommand command) {
			switch (command.Name) {
				case "Edit.Cut":
				case "Edit.Copy":
				case "Edit.Paste":
				case "Edit.Delete":
					return true;
				default:
					return false;
			}
		}

		public override bool UpdateCommand(ICommand command) {
			switch (command.Name) {
				case "Edit.Cut":
					return CanCut;
				case "Edit.Copy":
					return CanCopy;
				case "Edit.Paste":
					return CanPaste;
				case "Edit.Delete":
					return CanDelete;
				default:
					return false;
			}
		}

		public override void ExecuteCommand(ICommand command) {
			switch (command.Name) {
				case "Edit.Cut":
					ClipboardCut();
					break;
				case "Edit.Copy":
					ClipboardCopy();
					break;
				case "Edit.Paste":
					ClipboardPaste();
					break;
				case "Edit.Delete":
					EditDelete();
					break;
			}
		}

		#region ISupportsClipboardOperations Members

		public bool CanCut {
			// Cut needs a writable box, no password masking (PasswordChar 0) and a non-empty
			// selection, so masked text is never put on the clipboard.
			get { return (!_edit.ReadOnly && _edit.PasswordChar == 0 && _edit.SelectionLength > 0); }
		}

		public bool CanCopy {
			// Copy does not change the text, so ReadOnly is not checked; masking or an empty
			// selection still disable it.
			get { return (_edit.PasswordChar == 0 && _edit.SelectionLength > 0); }
		}

		public bool CanPaste {
			// Paste needs no selection, only a writable box and text on the clipboard.
			get { return (!_edit.ReadOnly && Clipboard.ContainsText()); }
		}

		public void ClipboardCut() {
			_edit.Cut();
		}

		public void ClipboardCopy() {
			_edit.Copy();
		}

		public void ClipboardPaste() {
			_edit.Paste();
		}

		#endregion

		#region ISupportsEditOperations Members

		public bool CanDelete {
			// Delete is enabled under the same rules as Cut: a non-empty selection in a writable,
			// unmasked box.
			get { return CanCut; }
		}

		/// <summary>
		/// Rebuilds Text around the selection. For "abcdef" with SelectionStart 2 and
		/// SelectionLength 3, the result is "ab" + "f" = "abf". With no selection it removes the
		/// character before the caret: caret at 3 gives "ab" + "def" = "abdef", and caret at 0
		/// leaves the text unchanged. The selection length is set to 0 afterwards in every case.
		/// </summary>
		public void EditDelete() {
			int start = _edit.SelectionStart;
			int length = _edit.SelectionLength;
			if (length != 0) {
				_edit.Text = _edit.Text.Substring(0, start) + _edit.Text.Substring(start + length, _edit.Text.Length - (start + length));
			} else if (start > 0) {
				_edit.Text = _edit.Text.Substring(0, start - 1) + _edit.Text.Substring(start, _edit.Text.Length - start);
			}
			_edit.SelectionLength = 0;
		}

		public bool CanFind {
			get { return false; }
		}

		public void EditFind() {
		}
		#endregion
	}

	/// <summary>
	/// Mirrors WinTextBoxCommandTarget for a DevExpress TextEdit; the read-only and password
	/// settings are read from Properties instead of from the control.
	/// </summary>
	internal class DxTextEditCommandTarget : DxFaceCommandTarget, ISupportsClipboardOperations, ISupportsEditOperations {
		private TextEdit _edit;

		internal DxTextEditCommandTarget(TextEdit textEdit) {
			_edit = textEdit;
		}

		public override bool HandlesCommand(ICommand command) {
			switch (command.Name) {
				case "Edit.Cut":
				case "Edit.Copy":
				case "Edit.Paste":
				case "Edit.Delete":
					return true;
				default:
					return false;
			}
		}

		public override bool UpdateCommand(ICommand command) {
			switch (command.Name) {
				case "Edit.Cut":
					return CanCut;
				case "Edit.Copy":
					return CanCopy;
				case "Edit.Paste":
					return CanPaste;
				case "Edit.Delete":
					return CanDelete;
				default:
					return false;
			}
		}

		public override void ExecuteCommand(ICommand command) {
			switch (command.Name) {
				case "Edit.Cut":
					ClipboardCut();
					break;
				case "Edit.Copy":
					ClipboardCopy();
					break;
				case "Edit.Paste":
					ClipboardPaste();
					break;
				case "Edit.Delete":
					EditDelete();
					break;
			}
		}

		#region ISupportsClipboardOperations Members

		public bool CanCut {
			get { return (!_edit.Properties.ReadOnly && _edit.Properties.PasswordChar == 0 && _edit.SelectionLength > 0); }
		}

		public bool CanCopy {
			get { return (_edit.Properties.PasswordChar == 0 && _edit.SelectionLength > 0); }
		}

		public bool CanPaste {
			get { return (!_edit.Properties.ReadOnly && Clipboard.ContainsText()); }
		}

		public void ClipboardCut() {
			_edit.Cut();
		}

		public void ClipboardCopy() {
			_edit.Copy();
		}

		public void ClipboardPaste() {
			_edit.Paste();
		}

		#endregion

		#region ISupportsEditOperations Members

		public bool CanDelete {
			get { return CanCut; }
		}

		/// <summary>
		/// Same rebuild as the TextBox version: a selection is cut out, otherwise the character
		/// before the caret is removed.
		/// </summary>
		public void EditDelete() {
			int start = _edit.SelectionStart;
			int length = _edit.SelectionLength;
			if (length != 0) {
				_edit.Text = _edit.Text.Substring(0, start) + _edit.Text.Substring(start + length, _edit.Text.Length - (start + length));
			} else if (start > 0) {
				_edit.Text = _edit.Text.Substring(0, start - 1) + _edit.Text.Substring(start, _edit.Text.Length - start);
			}
			_edit.SelectionLength = 0;
		}

		public bool CanFind {
			get { return false; }
		}

		public void EditFind() {
		}
		#endregion
	}

	/// <summary>
	/// Copies the whole tree as tab-separated text, deletes selected records from an IList data
	/// source and opens the find panel. Cut and paste always report disabled, and their execute
	/// methods throw NotSupportedException if called anyway.
	/// </summary>
	internal class DxTreeListCommandTarget : DxFaceCommandTarget, ISupportsClipboardOperations, ISupportsEditOperations {
		/// <summary>
		/// Tab separates column values within a line and is also the indentation added per tree
		/// level.
		/// </summary>
		const string Delimiter = "\t";
		private TreeList _treeList;

		internal DxTreeListCommandTarget(TreeList treeList) {
			_treeList = treeList;
		}

		public override bool HandlesCommand(ICommand command) {
			switch (command.Name) {
				case "Edit.Cut":
				case "Edit.Copy":
				case "Edit.Paste":
				case "Edit.Delete":
				case "Edit.Find":
					return true;
				default:
					return false;
			}
		}

		public override bool UpdateCommand(ICommand command) {
			switch (command.Name) {
				case "Edit.Cut":
					return CanCut;
				case "Edit.Copy":
					return CanCopy;
				case "Edit.Paste":
					return CanPaste;
				case "Edit.Delete":
					return CanDelete;
				case "Edit.Find":
					return CanFind;
				default:
					return false;
			}
		}

		public override void ExecuteCommand(ICommand command) {
			switch (command.Name) {
				case "Edit.Cut":
					ClipboardCut();
					break;
				case "Edit.Copy":
					ClipboardCopy();
					break;
				case "Edit.Paste":
					ClipboardPaste();
					break;
				case "Edit.Delete":
					EditDelete();
					break;
				case "Edit.Find":
					EditFind();
					break;
			}
		}

		#region ISupportsClipboardOperations Members

		public bool CanCut {
			get { return false; }
		}

		public bool CanCopy {
			// Enabled whenever the tree has any node; the selection is not considered, because
			// ClipboardCopy writes every node.
			get { return (_treeList.AllNodesCount > 0); }
		}

		public bool CanPaste {
			get { return false; }
		}

		public void ClipboardCut() {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Joins the display texts of the given columns with tabs. For example, values "a" and "b"
		/// give "a\tb\t", which the trim turns into "a\tb". With no columns the builder stays empty
		/// and nothing is trimmed; a null node also yields an empty string.
		/// </summary>
		static string GetNodeText(TreeListNode node, TreeListColumn[] columns) {
			if (node == null) { return String.Empty; }
			StringBuilder text = new StringBuilder();
			foreach (TreeListColumn col in columns) {
				text.Append(node.GetDisplayText(col));
				text.Append(Delimiter);
			}
			if (text.ToString().EndsWith(Delimiter)) {
				// delete last delimiter
				text.Remove(text.Length - Delimiter.Length, Delimiter.Length);
			}
			return text.ToString();
		}

		/// <summary>
		/// Writes one line per node, depth first, so each child follows its parent and precedes the
		/// parent's next sibling. The indent gains one tab per level: a root "r" with child "c"
		/// gives the lines "r" and "\tc".
		/// </summary>
		static void RecursiveAppendNodes(StringBuilder sb, TreeListNodes nodes, TreeListColumn[] columns, string indent) {
			foreach (TreeListNode node in nodes) {
				sb.Append(indent);
				sb.Append(GetNodeText(node, columns));
				sb.AppendLine();
				if (node.Nodes != null && node.Nodes.Count > 0) {
					// recursive
					RecursiveAppendNodes(sb, node.Nodes, columns, indent + Delimiter); // create deeper indent
				}
			}
		}

		public void ClipboardCopy() {
			// get visible columns
			TreeListColumn[] columns = new TreeListColumn[_treeList.VisibleColumns.Count];
			// Columns are collected by visible index, so hidden columns are left out and the
			// copied order matches the on-screen order.
			for (int i = 0; i < _treeList.VisibleColumns.Count; i++) {
				columns[i] = _treeList.GetColumnByVisibleIndex(i);
			}
			// (recursively) add nodes
			StringBuilder sb = new StringBuilder();
			RecursiveAppendNodes(sb, _treeList.Nodes, columns, String.Empty);
			// set to clipboard
			Clipboard.SetText(sb.ToString());
		}

		public void ClipboardPaste() {
			throw new NotSupportedException();
		}

		#endregion

		#region ISupportsEditOperations Members

		public bool CanDelete {
			get {
				// Requires a tree that is not read-only and at least one selected node; whether
				// the data source can remove records is not checked here, so EditDelete may still
				// do nothing.
				if (!_treeList.OptionsBehavior.ReadOnly && _treeList.Selection != null && _treeList.Selection.Count > 0) {
					return true;
				}
				return false;
			}
		}

		public void EditDelete() {
			// Only a data source that is an IList is changed; any other source makes the command a
			// no-op. Each record is removed through IList.Remove, which removes the first element
			// equal to it.
			if (_treeList.DataSource is System.Collections.IList) {
				System.Collections.IList dataView = (System.Collections.IList)_treeList.DataSource;
				object o;
				List<object> records = new List<object>();
				foreach (TreeListNode node in _treeList.Selection) {
					// The data records are fetched for all nodes before any is removed, because the
					// nodes' row handles become invalid once the list changes.
					o = _treeList.GetDataRecordByNode(node); // row handle in view becomes invalid immediately
					records.Add(o);
				}
				foreach (object record in records) {
					dataView.Remove(record);
				}
			}
		}

		public bool CanFind {
			get { return _treeList.OptionsFind.AllowFindPanel; }
		}

		public void EditFind() {
			_treeList.ShowFindPanel();
		}

		#endregion
	}

	/// <summary>
	/// Works on the grid's focused view, which can change between calls, so every member reads
	/// FocusedView again. Cut and paste always report disabled, and their execute methods do
	/// nothing.
	/// </summary>
	internal class DxGridCommandTarget : DxFaceCommandTarget, ISupportsClipboardOperations, ISupportsEditOperations {
		private GridControl _grid;

		internal DxGridCommandTarget(GridControl grid) {
			_grid = grid;
		}

		public override bool HandlesCommand(ICommand command) {
			switch (command.Name) {
				case "Edit.Cut":
				case "Edit.Copy":
				case "Edit.Paste":
				case "Edit.Delete":
				case "Edit.Find":
					return true;
				default:
					return false;
			}
		}

		public override bool UpdateCommand(ICommand command) {
			switch (command.Name) {
				case "Edit.Cut":
					return CanCut;
				case "Edit.Copy":
					return CanCopy;
				case "Edit.Paste":
					return CanPaste;
				case "Edit.Delete":
					return CanDelete;
				case "Edit.Find":
					return CanFind;
				default:
					return false;
			}
		}

		public override void ExecuteCommand(ICommand command) {
			switch (command.Name) {
				case "Edit.Cut":
					ClipboardCut();
					break;
				case "Edit.Copy":
					ClipboardCopy();
					break;
				case "Edit.Paste":
					ClipboardPaste();
					break;
				case "Edit.Delete":
					EditDelete();
					break;
				case "Edit.Find":
					EditFind();
					break;
			}
		}

		#region ISupportsClipboardOperations Members

		public bool CanCut {
			get { return false; }
		}

		public bool CanCopy {
			// Enabled whenever some view has focus; what gets copied is decided by that view's
			// CopyToClipboard.
			get { return (_grid.FocusedView != null); }
		}

		public bool CanPaste {
			get { return false; }
		}

		public void ClipboardCut() {
		}

		public void ClipboardCopy() {
			DevExpress.XtraGrid.Views.Base.BaseView view = _grid.FocusedView;
			if (view != null) {
				view.CopyToClipboard();
			}
		}

		public void ClipboardPaste() {
		}

		#endregion

		#region ISupportsEditOperations Members

		public bool CanDelete {
			get {
				// Requires a focused ColumnView with selected rows whose AllowDeleteRows is
				// explicitly True; DefaultBoolean.Default and False both report false.
				if (_grid.FocusedView is DevExpress.XtraGrid.Views.Base.ColumnView) {
					DevExpress.XtraGrid.Views.Base.ColumnView view = (DevExpress.XtraGrid.Views.Base.ColumnView)_grid.FocusedView;
					if (view.SelectedRowsCount > 0) {
						if (view.OptionsBehavior.AllowDeleteRows == DevExpress.Utils.DefaultBoolean.True) { return true; } else { return false; }
					}
				}
				return false;
			}
		}

		public void EditDelete() {
			DevExpress.XtraGrid.Views.Base.ColumnView view = _grid.FocusedView as DevExpress.XtraGrid.Views.Base.ColumnView;
			if (view != null) {
				view.DeleteSelectedRows();
			}
		}

		public bool CanFind {
			get {
				// The find panel is offered only for a focused ColumnView that allows it; other
				// views report false.
				return (_grid.FocusedView is DevExpress.XtraGrid.Views.Base.ColumnView &&
					((DevExpress.XtraGrid.Views.Base.ColumnView)_grid.FocusedView).OptionsFind.AllowFindPanel);
			}
		}

		public void EditFind() {
			DevExpress.XtraGrid.Views.Base.ColumnView view = _grid.FocusedView as DevExpress.XtraGrid.Views.Base.ColumnView;
			if (view != null) {
				view.ShowFindPanel();
			}
		}

		#endregion
	}
}
