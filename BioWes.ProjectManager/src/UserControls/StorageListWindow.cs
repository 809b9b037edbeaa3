using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using BioWes.DataLayer.Client;
using BioWes.ProjectManager.Commands;
using DevExpress.XtraEditors;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Commands;
using draraLix.ApplicationFramework4.Face;

namespace BioWes.ProjectManager.UserControls
{
	/// <summary>
	/// A list of the objects of the module's storage, shown as a document tab of the main window.
	/// It asks the module for the storage at every load, because each log-on replaces it, and it
	/// loads again when the shared refresh command runs.
	/// </summary>
	internal abstract class StorageListWindow<T> : XtraForm, IWindow where T : class
	{
		private readonly ProjectManagerGuiModule _module;
		private readonly ICommand _refreshCommand;
		private readonly string _title;
		protected readonly ItemList<T> List = new ItemList<T>();

		protected StorageListWindow(ProjectManagerGuiModule module, IAppFramework appFramework, string title)
		{
			_module = module;
			_title = title;
			Text = title;
			Controls.Add(List);
			List.Picked += (sender, e) => OnPicked(List.Marked);
			_refreshCommand = appFramework.CommandManager.Commands[RefreshCommand.Name];
			_refreshCommand.Executed += RefreshCommand_Executed;
		}

		public string Title
		{
			get { return _title; }
		}

		public WindowDocking Docking
		{
			get { return WindowDocking.DockAsTab; }
		}

		public object Control
		{
			get { return this; }
		}

		/// <summary>
		/// Reads the objects from the storage again; the storage's cache of them is dropped first,
		/// so objects created or downloaded since the last load are shown.
		/// </summary>
		public void ReloadData()
		{
			_module.ProtocolStorage.ClearCache(typeof(T));
			List.SetItems(GetItems(_module.ProtocolStorage));
		}

		protected abstract IEnumerable<T> GetItems(ProtocolStorage storage);

		/// <summary>
		/// Called when the user picks an object of the list.
		/// </summary>
		protected abstract void OnPicked(T item);

		private void RefreshCommand_Executed(object sender, HandledEventArgs e)
		{
			ReloadData();
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			_refreshCommand.Executed -= RefreshCommand_Executed;
			base.OnFormClosed(e);
		}
	}
}
