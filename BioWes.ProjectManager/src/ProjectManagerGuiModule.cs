using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using BioWes.DataLayer.Client;
using BioWes.DataLayer.Client.Authentication;
using BioWes.DataLayer.Client.Connection;
using BioWes.ProjectManager.Authentication;
using BioWes.ProjectManager.Commands;
using BioWes.ProjectManager.Configuration;
using BioWes.ProjectManager.FileManagement;
using draraLix.ApplicationFramework4.Commands;
using draraLix.ApplicationFramework4.Security.Users;
using draraLix.ApplicationFramework4.Face;
using draraLix.ApplicationFramework4.Face.Dx;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using log4net;
using BioWes.ProjectManager.UserControls;
using BioWes.ProjectManager.Resources;
using System.Net;

namespace BioWes.ProjectManager
{
	/// <summary>
	/// Represents graphical user interface of Protocol storage management.
	/// </summary>
	public class ProjectManagerGuiModule : BaseFaceModule, IDataManager, IProtocolManagerService
	{
		#region Private fields

		/// <summary>
		/// One logger shared by every instance of the module; tab creation failures are written to
		/// it.
		/// </summary>
		private static ILog _log = LogManager.GetLogger(typeof(ProjectManagerGuiModule));
		private string _title = Messages.ProjectManagerGuiModule_Title;
		private Ribbon _moduleRibbon;
		private ProtocolStorage _protocolStorage = null;
		private ProtocolsWindow _protocolsWindow = null;
		private ProtocolTemplatesWindow _protocolTemplatesWindow = null;
		private ProtocolTemplateGroupsWindow _protocolTemplateGroupsWindow = null;
		private RibbonTabCategory _protocolsTabCategory;
		private RibbonTabCategory _protocolTemplatesTabCategory;
		private RibbonTabCategory _protocolTemplateGroupsTabCategory;
		/// <summary>
		/// Non-null while a replication or download runs. This single field is what allows only one
		/// transfer at a time, and it is cleared only in AttemptToStopReplication.
		/// </summary>
		private BackgroundWorker _currentBackgroundWorker = null;
		/// <summary>
		/// These two status bar items are created once and reused for every transfer. They are
		/// added when a transfer starts and removed when it completes.
		/// </summary>
		private BarButtonItem _replicationProgressButtonItem = null;
		private BarEditItem _replicationProgressEditItem = null;
		private ReplicationWaitDialog _currentReplicationDialog = null;

		#endregion
		#region Public properties

		/// <summary>
		/// Title of the module.
		/// </summary>
		public override string Title
		{
			get { return _title; }
		}

		/// <summary>
		/// dataStorage of the module.
		/// </summary>
		internal ProtocolStorage ProtocolStorage
		{
			get { return _protocolStorage; }
		}

		/// <summary>
		/// Control that displays list of the protocols.
		/// </summary>
		internal ProtocolsWindow ProtocolsWindow
		{
			// A closed form cannot be shown again, so a new window is created whenever the
			// previous one was disposed, and its event handlers are attached again.
			get
			{
				if (_protocolsWindow == null || _protocolsWindow.IsDisposed)
				{
					_protocolsWindow = new ProtocolsWindow(this, AppFramework);
					_protocolsWindow.ProtocolSelected += ProtocolsWindow_ProtocolSelected;
					_protocolsWindow.FormClosed += ProtocolsWindow_FormClosed;
					_protocolsWindow.Activated += ProtocolsWindow_Activated;
					_protocolsWindow.Deactivate += ProtocolsWindow_Deactivate;
				}
				return _protocolsWindow;
			}
		}

		/// <summary>
		/// Control that displays list of the protocol templates.
		/// </summary>
		internal ProtocolTemplatesWindow ProtocolTemplatesWindow
		{
			get
			{
				if (_protocolTemplatesWindow == null || _protocolTemplatesWindow.IsDisposed)
				{
					_protocolTemplatesWindow = new ProtocolTemplatesWindow(this, AppFramework);
					_protocolTemplatesWindow.ProtocolTemplateSelected += ProtocolTemplatesWindow_ProtocolTemplateSelected;
					_protocolTemplatesWindow.FormClosed += ProtocolTemplatesWindow_FormClosed;
					_protocolTemplatesWindow.Activated += ProtocolTemplatesWindow_Activated;
					_protocolTemplatesWindow.Deactivate += ProtocolTemplatesWindow_Deactivate;
				}
				return _protocolTemplatesWindow;
			}
		}

		/// <summary>
		/// Control that displays list of the protocol template groups.
		/// </summary>
		internal ProtocolTemplateGroupsWindow ProtocolTemplateGroupsWindow
		{
			get
			{
				if (_protocolTemplateGroupsWindow == null || _protocolTemplateGroupsWindow.IsDisposed)
				{
					_protocolTemplateGroupsWindow = new ProtocolTemplateGroupsWindow(this, AppFramework);
					_protocolTemplateGroupsWindow.ProtocolTemplateGroupSelected += ProtocolTemplateGroupsWindow_ProtocolTemplateGroupSelected;
					_protocolTemplateGroupsWindow.FormClosed += ProtocolTemplateGroupsWindow_FormClosed;
					_protocolTemplateGroupsWindow.Activated += ProtocolTemplateGroupsWindow_Activated;
					_protocolTemplateGroupsWindow.Deactivate += ProtocolTemplateGroupsWindow_Deactivate;
				}
				return _protocolTemplateGroupsWindow;
			}
		}

		/// <summary>
		/// Currently marked protocol.
		/// </summary>
		internal Protocol MarkedProtocol
		{
			// Reads the field, not the property, so asking for the mark never creates the window.
			// If the window has never been opened, the result is null.
			get
			{
				if (_protocolsWindow != null)
				{
					return _protocolsWindow.MarkedProtocol;
				}
				return null;
			}
		}

		/// <summary>
		/// Currently marked protocol template.
		/// </summary>
		internal ProtocolTemplate MarkedProtocolTemplate
		{
			// Reads the field, so no window is created. Gives null until the templates window
			// exists.
			get
			{
				if (_protocolTemplatesWindow != null)
				{
					return _protocolTemplatesWindow.MarkedProtocolTemplate;
				}
				return null;
			}
		}

		/// <summary>
		/// Currently marked protocol template group.
		/// </summary>
		internal ProtocolTemplateGroup MarkedProtocolTemplateGroup
		{
			// Reads the field, so no window is created. Gives null until the groups window exists.
			get
			{
				if (_protocolTemplateGroupsWindow != null)
				{
					return _protocolTemplateGroupsWindow.MarkedProtocolTemplateGroup;
				}
				return null;
			}
		}

		#endregion
		#region Constructions and initializations

		/// <summary>
		/// Creates new instance of ProjectManagerGuiModule.
		/// </summary>
		public ProjectManagerGuiModule()
		{
			// The status bar items are built here so the first transfer already has them. Clicking
			// the caption opens the wait dialog, which offers cancellation.
			_replicationProgressButtonItem = new BarButtonItem();
			_replicationProgressButtonItem.Alignment = BarItemLinkAlignment.Left;
			_replicationProgressButtonItem.ButtonStyle = BarButtonStyle.Default;
			_replicationProgressButtonItem.Caption = Messages.ReplicationMessage_ReplicationInProgress;
			_replicationProgressButtonItem.ItemClick += ReplicationStatusBar_ItemClick;
			_replicationProgressEditItem = new BarEditItem();
			// A marquee bar only shows activity, because the transfers report no percentage here.
			RepositoryItemMarqueeProgressBar repositoryItemMarqueeProgressBar = new RepositoryItemMarqueeProgressBar();
			_replicationProgressEditItem.Edit = repositoryItemMarqueeProgressBar;
		}

		#endregion
		#region Module running methods

		/// <summary>
		/// Configures this instance.
		/// </summary>
		public override void Configure()
		{
			base.Configure();
		}

		/// <summary>
		/// Represents methods to run module.
		/// </summary>
		public override void Run()
		{
			// The order matters. Services are registered before the database is opened, and the
			// storage must exist before the ribbon commands can use it.
			base.Run();

			#region Registering own services

			// The framework instance is cast to the registry interface. If it does not implement
			// that interface, the cast throws InvalidCastException.
			var serviceRegistry = (draraLix.ComponentModel.IServiceRegistry) AppFramework;
			serviceRegistry.RegisterService(typeof(IDataManager), this);
			serviceRegistry.RegisterService(typeof(IProtocolManagerService), this);
			serviceRegistry.RegisterService(typeof(IFileService), new FileService());

			#endregion

			// Opens the local storage at start-up. The same call runs again after each log-on,
			// because log-off disposes the storage; so a failure, which the user has been shown,
			// does not stop the module.
			try
			{
				ConnectToLocalDatabase();
			}
			catch (Exception ex)
			{
				_log.Error(ex);
			}

			CreateBaseRibbon();

			// Hook on User Manager events
			AppFramework.UserManager.UserLoggedOn += UserManager_UserLoggedOn;
			AppFramework.UserManager.UserLoggedOff += UserManager_UserLoggedOff;
			AppFramework.UserManager.UserLoggingOff += UserManager_UserLoggingOff;

		}

		/// <summary>
		/// Performs actions when this instance is activated.
		/// </summary>
		protected override void OnActivated()
		{
			base.OnActivated();
			ShowRibbon();
		}

		/// <summary>
		/// Performs actions when this instance is deactivated.
		/// </summary>
		protected override void OnDeactivated()
		{
			base.OnDeactivated();
			HideRibbon();
		}

		#endregion
		#region User Interface Handling

		/// <summary>
		/// Creates the base ribbon aspects that are always displayed in the ProtocolStorage.
		/// </summary>
		private void CreateBaseRibbon()
		{
			// Create ribbon
			if (_moduleRibbon == null)
			{
				// The ribbon is built only once. Later activations merge the same instance, so
				// commands are never registered twice.
				_moduleRibbon = AppFramework.Face.Ribbon.CreateRibbon();

				#region Tabs

				RibbonTab homeTab = CreateRibbonTab(StandardRibbonTabUIName.Home);

				// View Group
				RibbonTabGroup viewGroup = homeTab.Groups.CreateGroup(ProjectManagerUINames.ViewGroup);
				// Protocols
				ICommand viewProtocolsCommand = new ShowProtocolsCommand(this, AppFramework);
				// Each command is registered with the framework's command manager and also placed
				// in a ribbon group. AttemptToContinueDownload later looks up the refresh command
				// by name in that manager.
				AppFramework.CommandManager.Commands.Add(viewProtocolsCommand);
				// Protocol templates
				ICommand viewProtocolTemplatesCommand = new ShowProtocolTemplatesCommand(this, AppFramework);
				AppFramework.CommandManager.Commands.Add(viewProtocolTemplatesCommand);
				// Protocol template groups
				ICommand viewProtocolTemplateGroupsCommand = new ShowProtocolTemplateGroupsCommand(this, AppFramework);
				AppFramework.CommandManager.Commands.Add(viewProtocolTemplateGroupsCommand);
				// Add commands
				if (viewGroup != null)
				{
					viewGroup.Commands.Add(viewProtocolsCommand);
					viewGroup.Commands.Add(viewProtocolTemplatesCommand);
					viewGroup.Commands.Add(viewProtocolTemplateGroupsCommand);
				}

				// Protocols
				RibbonTab protocolsTab = CreateRibbonTab(ProjectManagerUINames.ProtocolsTab);
				// Each contextual tab gets its own category, so it appears only while the matching
				// window is active (see the Activated and Deactivate handlers).
				_protocolsTabCategory = _moduleRibbon.TabCategories.CreateTabCategory(ProjectManagerUINames.ProtocolsTabCategory);
				protocolsTab.Category = _protocolsTabCategory;
				// Edit Group
				RibbonTabGroup protocolsEditGroup = protocolsTab.Groups.CreateGroup(ProjectManagerUINames.ProtocolsEditGroup);
				// One refresh command instance is registered once and shared by the protocols,
				// templates and groups edit groups.
				ICommand protocolsRefreshCommand = new RefreshCommand(AppFramework);
				AppFramework.CommandManager.Commands.Add(protocolsRefreshCommand);
				protocolsEditGroup.Commands.Add(protocolsRefreshCommand);
				ICommand addProtocolCommand = new AddProtocolCommand(this, AppFramework);
				AppFramework.CommandManager.Commands.Add(addProtocolCommand);
				protocolsEditGroup.Commands.Add(addProtocolCommand);
				ICommand protocolsSelectCommand = new SelectProtocolCommand(this, AppFramework);
				AppFramework.CommandManager.Commands.Add(protocolsSelectCommand);
				protocolsEditGroup.Commands.Add(protocolsSelectCommand);
				// Replication Group
				RibbonTabGroup protocolsReplicationGroup = protocolsTab.Groups.CreateGroup(ProjectManagerUINames.ProtocolsReplicationGroup);
				ICommand replicateProtocolCommand = new ReplicateProtocolCommand(this, AppFramework);
				AppFramework.CommandManager.Commands.Add(replicateProtocolCommand);
				protocolsReplicationGroup.Commands.Add(replicateProtocolCommand);
				ICommand protocolsDownloadCommand = new DownloadProtocolCommand(this, AppFramework);
				AppFramework.CommandManager.Commands.Add(protocolsDownloadCommand);
				protocolsReplicationGroup.Commands.Add(protocolsDownloadCommand);

				// Protocol templates
				RibbonTab protocolTemplatesTab = CreateRibbonTab(ProjectManagerUINames.ProtocolTemplatesTab);
				_protocolTemplatesTabCategory = _moduleRibbon.TabCategories.CreateTabCategory(ProjectManagerUINames.ProtocolTemplatesTabCategory);
				protocolTemplatesTab.Category = _protocolTemplatesTabCategory;
				// Edit Group
				RibbonTabGroup protocolTemplatesEditGroup = protocolTemplatesTab.Groups.CreateGroup(ProjectManagerUINames.ProtocolTemplatesEditGroup);
				protocolTemplatesEditGroup.Commands.Add(protocolsRefreshCommand);
				ICommand addProtocolTemplateCommand = new AddProtocolTemplateCommand(this, AppFramework);
				AppFramework.CommandManager.Commands.Add(addProtocolTemplateCommand);
				protocolTemplatesEditGroup.Commands.Add(addProtocolTemplateCommand);
				ICommand protocolTemplatesSelectCommand = new SelectProtocolTemplateCommand(this, AppFramework);
				AppFramework.CommandManager.Commands.Add(protocolTemplatesSelectCommand);
				protocolTemplatesEditGroup.Commands.Add(protocolTemplatesSelectCommand);
				// Replication Group
				RibbonTabGroup protocolTemplatesReplicationGroup = protocolTemplatesTab.Groups.CreateGroup(ProjectManagerUINames.ProtocolTemplatesReplicationGroup);
				ICommand replicateProtocolTemplateCommand = new ReplicateProtocolTemplateCommand(this, AppFramework);
				AppFramework.CommandManager.Commands.Add(replicateProtocolTemplateCommand);
				protocolTemplatesReplicationGroup.Commands.Add(replicateProtocolTemplateCommand);
				ICommand protocolTemplatesDownloadCommand = new DownloadProtocolTemplateCommand(this, AppFramework);
				AppFramework.CommandManager.Commands.Add(protocolTemplatesDownloadCommand);
				protocolTemplatesReplicationGroup.Commands.Add(protocolTemplatesDownloadCommand);

				// Protocol template groups
				RibbonTab protocolTemplateGroupsTab = CreateRibbonTab(ProjectManagerUINames.ProtocolTemplateGroupsTab);
				_protocolTemplateGroupsTabCategory = _moduleRibbon.TabCategories.CreateTabCategory(ProjectManagerUINames.ProtocolTemplateGroupsTabCategory);
				protocolTemplateGroupsTab.Category = _protocolTemplateGroupsTabCategory;
				// Edit Group
				RibbonTabGroup protocolTemplateGroupsEditGroup = protocolTemplateGroupsTab.Groups.CreateGroup(ProjectManagerUINames.ProtocolTemplateGroupsEditGroup);
				protocolTemplateGroupsEditGroup.Commands.Add(protocolsRefreshCommand);
				ICommand addProtocolTemplateGroupCommand = new AddProtocolTemplateGroupCommand(this, AppFramework);
				AppFramework.CommandManager.Commands.Add(addProtocolTemplateGroupCommand);
				protocolTemplateGroupsEditGroup.Commands.Add(addProtocolTemplateGroupCommand);
				ICommand protocolTemplateGroupsSelectCommand = new SelectProtocolTemplateGroupCommand(this, AppFramework);
				AppFramework.CommandManager.Commands.Add(protocolTemplateGroupsSelectCommand);
				protocolTemplateGroupsEditGroup.Commands.Add(protocolTemplateGroupsSelectCommand);

				#endregion

			}
		}

		/// <summary>
		/// Connects to the local database.
		/// </summary>
		private void ConnectToLocalDatabase()
		{
			// Check setting
			ProjectManagerSection section = ProjectManagerSection.GetSection();
			// Without the configuration section the database name is unknown, so the storage cannot
			// be opened; Run logs the exception and the module starts without a storage.
			if (section == null)
			{
				throw new Exception(Messages.Exception_ProjectManagerSectionMissing);
			}

			// Check databases
			draraLix.Data.Common.DatabaseSetup databaseSetup = AppFramework.DatabaseList[section.DatabaseName];
			// The database is looked up by the name from the configuration section.
			if (databaseSetup == null)
			{
				// Show message that database was not found
				string databaseName = section.DatabaseName;
				AppFramework.Face.ShowMessageBox(
					string.Format(Messages.Exception_CouldNotEstablishConnectionToDatabase, databaseName),
					Messages.MessageBoxHeader_Error,
					MessageBoxButtons.OK,
					MessageBoxIcon.Hand);
				return;
			}

			// Connect to the database
			LocalStorageConnection connection = new LocalStorageConnection(AppFramework, databaseSetup);
			// A new storage object is created on every connect, replacing any previous one.
			_protocolStorage = new ProtocolStorage();

			// On failure the user sees the configured name and the database name. The exception is
			// then rethrown to the caller: Run logs it, the log-on handler passes it on.
			try
			{
				_protocolStorage.Open(connection);

			}
			catch
			{
				string message = databaseSetup.Name + ", " + databaseSetup.DatabaseName;
				AppFramework.Face.ShowMessageBox(
					string.Format(Messages.Exception_CouldNotEstablishConnectionToDatabase, message),
					Messages.MessageBoxHeader_Error,
					MessageBoxButtons.OK,
					MessageBoxIcon.Hand);

				throw;
			}
			// Reload protocols
			if (_protocolsWindow != null)
			{
				_protocolsWindow.ReloadData();
			}
			if (_protocolTemplatesWindow != null)
			{
				_protocolTemplatesWindow.ReloadData();
			}
			if (_protocolTemplateGroupsWindow != null)
			{
				_protocolTemplateGroupsWindow.ReloadData();
			}
		}    

		/// <summary>
		/// Handles the UserLoggedOn event of the UserManager control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="UserEventArgs"/> instance containing the event data.</param>
		void UserManager_UserLoggedOn(object sender, UserEventArgs e)
		{
			// Reconnects on every log-on, because the storage was disposed at the previous
			// log-off.
			ConnectToLocalDatabase();
		}

		/// <summary>
		/// Handles the UserLoggedOff event of the UserManager control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="UserEventArgs"/> instance containing the event data.</param>
		void UserManager_UserLoggedOff(object sender, UserEventArgs e)
		{
			// Close all tabs
			CloseAllTabs();

			// Break connection
			_protocolStorage.Dispose();
		}

		/// <summary>
		/// Handles the UserLoggingOff event of the UserManager control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="UserChangingEventArgs"/> instance containing the event data.</param>
		void UserManager_UserLoggingOff(object sender, UserChangingEventArgs e)
		{
		
		}

		#endregion
		#region Handlers
		#region ProtocolsWindow handlers
		/// <summary>
		/// Handles the ProtocolSelected event of the ProtocolsWindow control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="ProtocolEventArgs"/> instance containing the event data.</param>
		void ProtocolsWindow_ProtocolSelected(object sender, ProtocolEventArgs e)
		{
			OnProtocolSelected(e.Protocol);
		}

		/// <summary>
		/// Handles the FormClosed event of the ProtocolsWindow control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="FormClosedEventArgs"/> instance containing the event data.</param>
		void ProtocolsWindow_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Only the selection and close handlers are detached here. The window is recreated on
			// the next property access anyway.
			ProtocolsWindow protocolsWindow = sender as ProtocolsWindow;
			if (protocolsWindow != null)
			{
				protocolsWindow.ProtocolSelected -= ProtocolsWindow_ProtocolSelected;
				protocolsWindow.FormClosed -= ProtocolsWindow_FormClosed;
			}
		}

		private void ProtocolsWindow_Activated(object sender, EventArgs e)
		{
			// Shows and activates the protocols contextual tab while its window has focus.
			_protocolsTabCategory.Show(RibbonTabCategoryShowOption.ActivatePreviouslySelectedTabOrFirst);
		}

		private void ProtocolsWindow_Deactivate(object sender, EventArgs e)
		{
			_protocolsTabCategory.Hide();
		}
		#endregion
		#region ProtocolTemplatesWindow handlers
		/// <summary>
		/// Handles the ProtocolTemplateSelected event of the ProtocolTemplatesWindow control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="ProtocolTemplateEventArgs"/> instance containing the event data.</param>
		void ProtocolTemplatesWindow_ProtocolTemplateSelected(object sender, ProtocolTemplateEventArgs e)
		{
			OnProtocolTemplateSelected(e.ProtocolTemplate);
		}

		/// <summary>
		/// Handles the FormClosed event of the ProtocolTemplatesWindow control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="FormClosedEventArgs"/> instance containing the event data.</param>
		void ProtocolTemplatesWindow_FormClosed(object sender, FormClosedEventArgs e)
		{
			ProtocolTemplatesWindow protocolTemplatesWindow = sender as ProtocolTemplatesWindow;
			if (protocolTemplatesWindow != null)
			{
				protocolTemplatesWindow.ProtocolTemplateSelected -= ProtocolTemplatesWindow_ProtocolTemplateSelected;
				protocolTemplatesWindow.FormClosed -= ProtocolTemplatesWindow_FormClosed;
			}
		}

		private void ProtocolTemplatesWindow_Activated(object sender, EventArgs e)
		{
			_protocolTemplatesTabCategory.Show(RibbonTabCategoryShowOption.ActivatePreviouslySelectedTabOrFirst);
		}

		private void ProtocolTemplatesWindow_Deactivate(object sender, EventArgs e)
		{
			_protocolTemplatesTabCategory.Hide();
		}
		#endregion
		#region ProtocolTemplateGroupsWindow handlers
		/// <summary>
		/// Handles the ProtocolTemplateGroupSelected event of the ProtocolTemplateGroupsWindow control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="ProtocolTemplateGroupEventArgs"/> instance containing the event data.</param>
		void ProtocolTemplateGroupsWindow_ProtocolTemplateGroupSelected(object sender, ProtocolTemplateGroupEventArgs e)
		{
			OnProtocolTemplateGroupSelected(e.ProtocolTemplateGroup);
		}

		/// <summary>
		/// Handles the FormClosed event of the ProtocolTemplateGroupsWindow control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="FormClosedEventArgs"/> instance containing the event data.</param>
		void ProtocolTemplateGroupsWindow_FormClosed(object sender, FormClosedEventArgs e)
		{
			ProtocolTemplateGroupsWindow protocolTemplateGroupsWindow = sender as ProtocolTemplateGroupsWindow;
			if (protocolTemplateGroupsWindow != null)
			{
				protocolTemplateGroupsWindow.ProtocolTemplateGroupSelected -= ProtocolTemplateGroupsWindow_ProtocolTemplateGroupSelected;
				protocolTemplateGroupsWindow.FormClosed -= ProtocolTemplateGroupsWindow_FormClosed;
			}
		}

		private void ProtocolTemplateGroupsWindow_Activated(object sender, EventArgs e)
		{
			_protocolTemplateGroupsTabCategory.Show(RibbonTabCategoryShowOption.ActivatePreviouslySelectedTabOrFirst);
		}

		private void ProtocolTemplateGroupsWindow_Deactivate(object sender, EventArgs e)
		{
			_protocolTemplateGroupsTabCategory.Hide();
		}
		#endregion
		#endregion

		/// <summary>
		/// Shows the ribbon of the ProtocolStorage.
		/// </summary>
		private void ShowRibbon()
		{
			AppFramework.Face.Ribbon.Merge(_moduleRibbon);
		}

		/// <summary>
		/// Hides the ribbon of the ProtocolStorage.
		/// </summary>
		private void HideRibbon()
		{
			AppFramework.Face.Ribbon.Unmerge(_moduleRibbon);
		}

		/// <summary>
		/// Closes all tabs.
		/// </summary>
		private void CloseAllTabs()
		{
			// Create list of windows
			List<IWindow> windowList = new List<IWindow>();
			// Document windows are first collected into a separate list, because closing a form
			// can change the Windows collection while it is being enumerated.
			foreach (KeyValuePair<string, IWindow> pair in AppFramework.Face.Windows)
			{
				// Find document windows
				if (pair.Value.Docking == WindowDocking.DockAsTab)
				{
					windowList.Add(pair.Value);
				}
			}

			// Close all tabs
			foreach (IWindow window in windowList)
			{
				// Only windows whose control is a Form can be closed. Other document windows stay
				// open.
				Form form = window.Control as Form;
				if (form != null)
				{
					form.Close();
				}
			}
		}


		#region Auxiliary methods

		/// <summary>
		/// Creates the ribbon tab with specified name.
		/// </summary>
		/// <param name="tabName">Name of the tab.</param>
		private RibbonTab CreateRibbonTab(UIName tabName)
		{
			try
			{
				// On failure the error is logged and null is returned, so callers receive null
				// instead of an exception.
				return _moduleRibbon.Tabs.CreateTab(tabName);
			}
			catch (Exception ex)
			{
				_log.Error("Nepodarilo se vytvorit RibbonTab se jmenem " + tabName.Name + ": " + ex);
				return null;
			}
		}
		#endregion

		/// <summary>
		/// Shows the protocols window.
		/// </summary>
		internal void ShowProtocolsWindow()
		{
			// Windows are keyed by title. A second request focuses the existing window instead of
			// adding a duplicate key.
			if (AppFramework.Face.Windows.ContainsKey(ProtocolsWindow.Title))
			{
				ProtocolsWindow.Focus();
				return;
			}

			AppFramework.Face.Windows.Add(ProtocolsWindow.Title, ProtocolsWindow);
		}

		/// <summary>
		/// Shows the protocol templates window.
		/// </summary>
		internal void ShowProtocolTemplatesWindow()
		{
			if (AppFramework.Face.Windows.ContainsKey(ProtocolTemplatesWindow.Title))
			{
				ProtocolTemplatesWindow.Focus();
				return;
			}

			AppFramework.Face.Windows.Add(ProtocolTemplatesWindow.Title, ProtocolTemplatesWindow);
		}

		/// <summary>
		/// Shows the protocol template groups window.
		/// </summary>
		internal void ShowProtocolTemplateGroupsWindow()
		{
			if (AppFramework.Face.Windows.ContainsKey(ProtocolTemplateGroupsWindow.Title))
			{
				ProtocolTemplateGroupsWindow.Focus();
				return;
			}

			AppFramework.Face.Windows.Add(ProtocolTemplateGroupsWindow.Title, ProtocolTemplateGroupsWindow);
		}

		/// <summary>
		/// Raises the protocol selection event.
		/// </summary>
		internal void RaiseProtocolSelection()
		{
			// Selection is raised only when something is marked, so subscribers never receive a
			// null protocol from this path.
			if (MarkedProtocol != null)
			{
				OnProtocolSelected(MarkedProtocol);
			}
		}

		/// <summary>
		/// Raises the protocol template selection event.
		/// </summary>
		internal void RaiseProtocolTemplateSelection()
		{
			if (MarkedProtocolTemplate != null)
			{
				OnProtocolTemplateSelected(MarkedProtocolTemplate);
			}
		}

		/// <summary>
		/// Raises the protocol template group selection event.
		/// </summary>
		internal void RaiseProtocolTemplateGroupSelection()
		{
			if (MarkedProtocolTemplateGroup != null)
			{
				OnProtocolTemplateGroupSelected(MarkedProtocolTemplateGroup);
			}
		}

		/// <summary>
		/// Creates the new protocol from the specified template.
		/// </summary>
		/// <param name="template">The template to create protocol from.</param>
		/// <param name="protocolName">Name of the protocol.</param>
		/// <param name="sourceProtocols">Protocols that are used as sources.</param>
		internal void CreateNewProtocolFromTemplate(ProtocolTemplate template, string protocolName, List<Protocol> sourceProtocols)
		{
			// The new protocol copies annotation, keywords, description and ambient conditions
			// from the template. It is passed to subscribers through ProtocolCreated, not saved
			// here.
			Protocol createdProtocol = new Protocol(template, protocolName,
				template.Annotation, template.Keywords, template.Description, template.AmbientConditions);

			// A null list means there are no source protocols. Each listed protocol is added in
			// the given order.
			if (sourceProtocols != null)
			{
				foreach (Protocol sourceProtocol in sourceProtocols)
				{
					createdProtocol.SourceProtocols.Add(sourceProtocol);
				}
			}

			OnProtocolCreated(createdProtocol);
		}

		/// <summary>
		/// Creates the new protocol template.
		/// </summary>
		/// <param name="protocolTemplateName">Name of the protocol template.</param>
		internal void CreateNewProtocolTemplate(string protocolTemplateName)
		{
			// The storage creates the template. OnProtocolTemplateCreated then fills in the texts
			// and saves it.
			ProtocolTemplate protocolTemplate = _protocolStorage.CreateNewProtocolTemplate(protocolTemplateName);
			OnProtocolTemplateCreated(protocolTemplate);
		}

		/// <summary>
		/// Creates the protocol template group.
		/// </summary>
		/// <param name="groupName">Name of the group.</param>
		internal void CreateNewProtocolTemplateGroup(string groupName)
		{
			ProtocolTemplateGroup group = _protocolStorage.CreateNewProtocolTemplateGroup(groupName);
			OnProtocolTemplateGroupCreated(group);
		}

		/// <summary>
		/// Replicates selected protocol template to the central database.
		/// </summary>
		internal void ReplicateSelectedProtocolTemplate()
		{
			if (MarkedProtocolTemplate != null)
			{
				try
				{
					#region Check current replication status

					// Refuses to start while another transfer is running. The check is repeated in
					// AttemptToStartReplication, after the dialogs.
					if (!CheckIfReplicationNotInProgress()) return;

					// Only completed templates that have not been replicated yet can be published.
					// Both checks stop before any dialog or log-on is shown.
					if (!MarkedProtocolTemplate.IsCompleted)
					{
						AppFramework.Face.ShowMessageBox(Messages.ProtocolTemplate_CannotReplicateIncompleteTemplate,
							Messages.MessageBoxHeader_Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}

					if (MarkedProtocolTemplate.IsReplicated)
					{
						AppFramework.Face.ShowMessageBox(Messages.ProtocolTemplate_CannotReplicateAlreadyReplicatedTemplate,
							Messages.MessageBoxHeader_Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}

					#endregion

					#region Ask for public or private from user

					bool showMode = true;
					string publicMessage = Messages.ProtocolTemplate_ReplicateAsPublicQuestion;
					bool showTransfer = false;
					string transferMessage = string.Empty;
					// Only the public or private choice is asked for templates, so the file
					// transfer option is hidden and its message is empty.
					ReplicationDetailsDialog replicationDetailsDialog = new ReplicationDetailsDialog(showMode, publicMessage, showTransfer, transferMessage);
					if (replicationDetailsDialog.ShowDialog() == DialogResult.Cancel)
					{
						return;
					}
					bool makePublic = replicationDetailsDialog.MakePublic;

					#endregion

					#region Attempt to login to the central database

					// The same view model is reused across attempts, so the name entered stays in
					// the form. A credentials error is shown as the initial message of the next
					// form.
					FakeLogonFormViewModel logonViewModel = new FakeLogonFormViewModel();
					logonViewModel.Caption = Messages.ReplicationLogon_Caption;
					// The loop repeats only when BadCredentialsException is thrown. OK, Cancel and
					// any other outcome leave through the break; other exceptions go to the outer
					// catch.
					while (true)
					{
						try
						{
							LogonForm logonForm = new LogonForm(logonViewModel);
							DialogResult dialogResult = logonForm.ShowDialog();
							if (dialogResult == DialogResult.OK)
							{
								#region Create backgound worker

								ReplicationInfo repInfo = new ReplicationInfo();
								// The password is taken from the log-on form and travels with the
								// replication info to the worker.
								repInfo.Credentials = new NetworkCredential(logonViewModel.Name, logonViewModel.Password);
								repInfo.IsPublic = makePublic;

								BackgroundWorker worker = new BackgroundWorker();
								// Required so that the wait dialog and the exit prompt can call
								// CancelAsync; BackgroundWorker throws InvalidOperationException
								// on CancelAsync without it.
								worker.WorkerSupportsCancellation = true;
								worker.DoWork += (o, ea) =>
									{
										// The replication runs on the worker thread. The worker
										// and its DoWork arguments are passed to the storage,
										// which sets the result or the cancellation.
										_protocolStorage.ReplicateProtocolTemplateAsync(MarkedProtocolTemplate, repInfo, worker, ea);
									};
								#endregion


								AttemptToStartReplication(worker, Messages.ProtocolTemplate_ReplicationOk);
							}
							break;
						}
						catch (BadCredentialsException ex)
						{
							logonViewModel.InitialErrorMessage = ex.Message;
						}
					}
					#endregion
				}
				catch (Exception ex)
				{
					AppFramework.Face.ShowMessageBox(
						string.Format("{0} {1}", Messages.ProtocolTemplate_ReplicationError, ex.Message),
						Messages.MessageBoxHeader_Error,
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Replicates selected protocol to the central database.
		/// </summary>
		internal void ReplicateSelectedProtocol()
		{
			if (MarkedProtocol != null)
			{
				try
				{
					#region Check current replication status

					if (!CheckIfReplicationNotInProgress()) return;

					// A protocol with unsaved changes is not replicated; the user gets a warning
					// instead.
					if (MarkedProtocol.IsModified)
					{
						AppFramework.Face.ShowMessageBox(Messages.Protocol_CannotReplicateModifiedProtocol,
							Messages.MessageBoxHeader_Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}

					#endregion

					#region Ask for public or private from user + transfer of files

					bool showMode = true;
					string publicMessage = Messages.Protocol_ReplicateAsPublicQuestion;
					bool showTransfer = false;
					string transferMessage = string.Empty;

					// The file transfer question is shown only when the protocol has files with a
					// non-zero total size.
					int totalFiles = MarkedProtocol.GetTotalFileSize();
					if (totalFiles > 0)
					{
						showTransfer = true;
						// The size is converted to a double before dividing, so the integer
						// division does not drop the fraction. For example, 3,670,016 bytes is
						// 3.50 MB.
						double totalFilesInMB = totalFiles;
						totalFilesInMB /= (1024*1024);//Dividing to get size in MB
						string sizeInString = totalFilesInMB.ToString("F2");
						// Below one megabyte the size is shown in kilobytes instead. For example,
						// 524,288 bytes gives 0.50 MB, shown as 512.00 kB.
						if (totalFilesInMB < 1)
						{
							double kiloBytes = totalFilesInMB*1024;
							string sizeInKbString = kiloBytes.ToString("F2");
							transferMessage = string.Format(Messages.ProtocolReplication_TransferBigFilesQuestion_kB, sizeInKbString);
						}
						else
						{
							transferMessage = string.Format(Messages.ProtocolReplication_TransferBigFilesQuestion_MB, sizeInString);
						}
					}
					ReplicationDetailsDialog replicationDetailsDialog = new ReplicationDetailsDialog(showMode, publicMessage, showTransfer, transferMessage);
					if (replicationDetailsDialog.ShowDialog() == DialogResult.Cancel)
					{
						return;
					}
					bool makePublic = replicationDetailsDialog.MakePublic;
					// The file transfer choice is read even when the question was hidden; the
					// dialog's default value is then passed on.
					bool transferFiles = replicationDetailsDialog.TransferFiles;
					#endregion

					#region Attempt to login to the central database

					FakeLogonFormViewModel logonViewModel = new FakeLogonFormViewModel();
					logonViewModel.Caption = Messages.ReplicationLogon_Caption;
					while (true)
					{
						try
						{
							LogonForm logonForm = new LogonForm(logonViewModel);
							DialogResult dialogResult = logonForm.ShowDialog();
							if (dialogResult == DialogResult.OK)
							{
								ReplicationInfo repInfo = new ReplicationInfo();
								repInfo.Credentials = new NetworkCredential(logonViewModel.Name, logonViewModel.Password);
								repInfo.IsPublic = makePublic;
								BackgroundWorker worker = new BackgroundWorker();
								worker.WorkerSupportsCancellation = true;
								worker.DoWork += (o, ea) =>
								{
									_protocolStorage.ReplicateProtocolAsync(MarkedProtocol, repInfo, transferFiles, worker, ea);
								};
								AttemptToStartReplication(worker, Messages.Protocol_ReplicationOk);
							}
							break;
						}
						catch (BadCredentialsException ex)
						{
							logonViewModel.InitialErrorMessage = ex.Message;
						}
					}
					#endregion
				}
				catch (Exception ex)
				{
					AppFramework.Face.ShowMessageBox(
						string.Format("{0} {1}", Messages.Protocol_ReplicationError, ex.Message),
						Messages.MessageBoxHeader_Error,
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Downloads selected protocol template from central database.
		/// </summary>
		internal void DownloadProtocolTemplate()
		{
			DownloadFromCentralDatabase((info, worker, args) => _protocolStorage.GetUpperProtocolTemplatesAsync(info, worker, args), Messages.ProtocolTemplate_DownloadError);
		}

		/// <summary>
		/// Downloads a protocol, which the user chooses, from the central database; as the
		/// template download, in two phases: the list of protocols, then the chosen one.
		/// </summary>
		internal void DownloadProtocol()
		{
			DownloadFromCentralDatabase((info, worker, args) => _protocolStorage.GetUpperProtocolsAsync(info, worker, args), Messages.Protocol_DownloadError);
		}

		/// <summary>
		/// Logs on to the central database and lists there, with the given call, what the user may
		/// download; the chosen item is downloaded by a second worker.
		/// </summary>
		private void DownloadFromCentralDatabase(Action<ReplicationInfo, BackgroundWorker, DoWorkEventArgs> getUpperList, string errorMessage)
		{
			try
			{
				#region Attempt to login to the central database

				// No caption is set here, unlike the replication log-on forms.
				FakeLogonFormViewModel logonViewModel = new FakeLogonFormViewModel();
				while (true)
				{
					try
					{
						// The in-progress check runs inside the loop, so it is repeated before
						// every log-on attempt.
						if (!CheckIfReplicationNotInProgress()) return;

						LogonForm logonForm = new LogonForm(logonViewModel);
						DialogResult dialogResult = logonForm.ShowDialog();
						if (dialogResult == DialogResult.OK)
						{
							#region Create backgound worker

							ReplicationInfo repInfo = new ReplicationInfo();
							repInfo.Credentials = new NetworkCredential(logonViewModel.Name, logonViewModel.Password);

							BackgroundWorker worker = new BackgroundWorker();
							worker.WorkerSupportsCancellation = true;
							worker.DoWork += (o, ea) =>
							{
								// The first phase only fetches the list of what is available
								// centrally. The chosen item is downloaded by a second worker.
								getUpperList(repInfo, worker, ea);
							};

							#endregion

							AttemptToStartDownload(worker);
						}
						break;
					}
					catch (BadCredentialsException ex)
					{
						logonViewModel.InitialErrorMessage = ex.Message;
					}
				}
				#endregion
			}
			catch (Exception ex)
			{
				AppFramework.Face.ShowMessageBox(
					string.Format("{0} {1}", errorMessage, ex.Message),
					Messages.MessageBoxHeader_Error,
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Attempts to start replication using the specified background worker.
		/// </summary>
		/// <param name="worker">The worker.</param>
		/// <param name="okMessage">The ok message.</param>
		private void AttemptToStartReplication(BackgroundWorker worker, string okMessage)
		{
			// Last check before the transfer starts, in case another transfer began while the
			// dialogs were open.
			if (!CheckIfReplicationNotInProgress()) return;

			// Subscribed for the duration of the transfer, so closing the application asks for
			// confirmation. AttemptToStopReplication unsubscribes it.
			AppFramework.Exiting += this.AppFramework_Exiting_WhileReplicationInProgress;
			AppFramework.Face.StatusBar.Controls.Add(new ControlOwner(_replicationProgressButtonItem), StatusBarControlAlignment.Left);
			AppFramework.Face.StatusBar.Controls.Add(new ControlOwner(_replicationProgressEditItem), StatusBarControlAlignment.Left);

			// Hook on work completed event
			worker.RunWorkerCompleted += (o, ea) =>
				{
					// Runs first in every outcome, so the busy state and the status bar are reset
					// even after an error or a cancellation.
					AttemptToStopReplication();

					if (ea.Cancelled)
					{
						 //Do not report anything, user cancelled the replication
						return;
					}

					// Check and report result
					if (ea.Error != null)
					{

						// Errors thrown inside DoWork arrive here through ea.Error. Only the
						// message is shown.
						AppFramework.Face.ShowMessageBox(
							ea.Error.Message,
							Messages.MessageBoxHeader_Error,
							MessageBoxButtons.OK,
							MessageBoxIcon.Error);
						return;
					}

					// Report success
					AppFramework.Face.ShowMessageBox(
						okMessage, // From arguments
						Messages.MessageBoxHeader_Info,
						MessageBoxButtons.OK,
						MessageBoxIcon.Information);
				};

			// Start worker
			_currentBackgroundWorker = worker;
			_currentBackgroundWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Attempts to start download using the specified background worker.
		/// </summary>
		/// <param name="worker">The worker.</param>
		private void AttemptToStartDownload(BackgroundWorker worker)
		{
			if (!CheckIfReplicationNotInProgress()) return;

			AppFramework.Exiting += this.AppFramework_Exiting_WhileReplicationInProgress;
			AppFramework.Face.StatusBar.Controls.Add(new ControlOwner(_replicationProgressButtonItem), StatusBarControlAlignment.Left);
			AppFramework.Face.StatusBar.Controls.Add(new ControlOwner(_replicationProgressEditItem), StatusBarControlAlignment.Left);

			// Hook on work completed event
			worker.RunWorkerCompleted += (o, ea) =>
				{
					// Clears the busy state before the second phase starts. Without this,
					// AttemptToContinueDownload would refuse to run because the first worker would
					// still count as active.
					AttemptToStopReplication();

					if (ea.Cancelled)
					{
						// Do not report anything, user cancelled the replication
						return;
					}

					// Check and report result
					if (ea.Error != null)
					{

						AppFramework.Face.ShowMessageBox(
							ea.Error.Message,
							Messages.MessageBoxHeader_Error,
							MessageBoxButtons.OK,
							MessageBoxIcon.Error);
						return;
					}

					// Download was successful, but we need to get the selection from user

					if (ea.Result is List<ProtocolTemplate>)
					{
						List<ProtocolTemplate> downloadedProtocolTemplates = ea.Result as List<ProtocolTemplate>;

						// An empty or null list tells the user that no template is available.
						if (downloadedProtocolTemplates != null && downloadedProtocolTemplates.Count > 0)
						{

							//If some protocols, show selection
							DownloadTemplatesDialog chooseTemplateDialog = new DownloadTemplatesDialog(downloadedProtocolTemplates);
							// The second phase starts only when the user confirms and a template
							// is marked. Cancelling ends the download without a message.
							if (chooseTemplateDialog.ShowDialog() == DialogResult.OK && chooseTemplateDialog.MarkedProtocolTemplate != null)
							{
								BackgroundWorker newWorker = new BackgroundWorker();
								newWorker.WorkerSupportsCancellation = true;
								newWorker.DoWork +=
									(o2, ea2) =>
									{
										_protocolStorage.
											DownloadProtocolTemplateAsync(chooseTemplateDialog.MarkedProtocolTemplate, newWorker, ea2);
									};
								AttemptToContinueDownload(newWorker, Messages.ProtocolTemplate_DownloadOk);
							}
						}
						else
						{
							AppFramework.Face.ShowMessageBox(Messages.DownloadProtocolTemplate_NoTemplateAvailable, Messages.MessageBoxHeader_Info,

								MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
					}
					else if (ea.Result is List<Protocol>)
					{
						// The protocols are offered the same way as the templates.
						List<Protocol> protocols = (List<Protocol>)ea.Result;
						if (protocols.Count > 0)
						{
							DownloadProtocolsDialog chooseProtocolDialog = new DownloadProtocolsDialog(protocols);
							if (chooseProtocolDialog.ShowDialog() == DialogResult.OK && chooseProtocolDialog.MarkedProtocol != null)
							{
								BackgroundWorker newWorker = new BackgroundWorker();
								newWorker.WorkerSupportsCancellation = true;
								newWorker.DoWork += (o2, ea2) => _protocolStorage.DownloadProtocolAsync(chooseProtocolDialog.MarkedProtocol, newWorker, ea2);
								AttemptToContinueDownload(newWorker, Messages.Protocol_DownloadOk);
							}
						}
						else
						{
							AppFramework.Face.ShowMessageBox(Messages.DownloadProtocol_NoProtocolAvailable, Messages.MessageBoxHeader_Info,
								MessageBoxButtons.OK, MessageBoxIcon.Information);
						}
					}
				};
			// Start worker
			_currentBackgroundWorker = worker;
			_currentBackgroundWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Attempts to start continuation of download using the specified background worker.
		/// </summary>
		/// <param name="worker">The worker.</param>
		/// <param name="okMessage">The ok message.</param>
		private void AttemptToContinueDownload(BackgroundWorker worker, string okMessage)
		{
			if (!CheckIfReplicationNotInProgress()) return;

			AppFramework.Exiting += this.AppFramework_Exiting_WhileReplicationInProgress;
			AppFramework.Face.StatusBar.Controls.Add(new ControlOwner(_replicationProgressButtonItem), StatusBarControlAlignment.Left);
			AppFramework.Face.StatusBar.Controls.Add(new ControlOwner(_replicationProgressEditItem), StatusBarControlAlignment.Left);

			// Hook on work completed event
			worker.RunWorkerCompleted += (o, ea) =>
				{
					AttemptToStopReplication();

					if (ea.Cancelled)
					{
						// Do not report anything, user cancelled the replication
						return;
					}

					// Check and report result
					if (ea.Error != null)
					{

						AppFramework.Face.ShowMessageBox(
							ea.Error.Message,
							Messages.MessageBoxHeader_Error,
							MessageBoxButtons.OK,
							MessageBoxIcon.Error);
						return;
					}

					// The list views are refreshed through the shared refresh command, so the
					// downloaded template appears in them.
					ICommand refreshCommand = AppFramework.CommandManager.Commands[RefreshCommand.Name];
					refreshCommand.Execute();
					// Report success
					AppFramework.Face.ShowMessageBox(
						okMessage,
						Messages.MessageBoxHeader_Info,
						MessageBoxButtons.OK,
						MessageBoxIcon.Information);
				};

			// Start worker
			_currentBackgroundWorker = worker;
			_currentBackgroundWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Handles the ItemClick event of the ReplicationStatusBar control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="ItemClickEventArgs"/> instance containing the event data.</param>
		private void ReplicationStatusBar_ItemClick(object sender, ItemClickEventArgs e)
		{
			// A new wait dialog is created on every click. Only the latest one is kept in the
			// field and closed on completion.
			_currentReplicationDialog = new ReplicationWaitDialog();
			_currentReplicationDialog.Canceled += new EventHandler(waitDialog_Canceled);
			_currentReplicationDialog.Show();
		}

		/// <summary>
		/// Attempts to stop the replication.
		/// </summary>
		private void AttemptToStopReplication()
		{
			// Runs on completion and stays harmless when no worker is set: the status bar items
			// are removed only if a transfer was active.
			if (_currentBackgroundWorker != null)
			{
				_currentBackgroundWorker = null;
				AppFramework.Face.StatusBar.Controls.Remove(new ControlOwner(_replicationProgressButtonItem));
				AppFramework.Face.StatusBar.Controls.Remove(new ControlOwner(_replicationProgressEditItem));
			}

			if (_currentReplicationDialog != null)
			{
				_currentReplicationDialog.Hide();
				_currentReplicationDialog.Close();
				_currentReplicationDialog = null;
			}
			// Removing a handler that is not subscribed has no effect, so this call is allowed to
			// run every time.
			AppFramework.Exiting -= this.AppFramework_Exiting_WhileReplicationInProgress;
		}

		/// <summary>
		/// If there is an ongoing replication, returns a boolean to forbid another replication.
		/// </summary>
		/// <returns>Returns a boolean to forbid replication if process in progress</returns>
		private bool CheckIfReplicationNotInProgress()
		{
			// Returns true when no transfer is running. Otherwise it shows an error and returns
			// false.
			if (_currentBackgroundWorker != null)
			{
				AppFramework.Face.ShowMessageBox(
					Messages.ReplicationError_ReplicationAlreadyInProgress,
					Messages.MessageBoxHeader_Error,
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
				return false;
			}
			return true;
		}


		private void waitDialog_Canceled(object sender, EventArgs e)
		{
			if (_currentBackgroundWorker != null)
			{
				// CancelAsync only requests cancellation; the storage method running the work has
				// to stop and report it. The busy state is cleared later, on completion.
				_currentBackgroundWorker.CancelAsync();
			}

			if (_currentReplicationDialog != null)
			{
				_currentReplicationDialog.Hide();
				_currentReplicationDialog.Close();
				_currentReplicationDialog = null;
			}
		}

		/// <summary>
		/// Handles the Exiting event of the AppFramework control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
		private void AppFramework_Exiting_WhileReplicationInProgress(object sender, CancelEventArgs e)
		{
			ExitingWhileReplicationDialog exitingDialog = new ExitingWhileReplicationDialog();
			// Cancel keeps the application running. Any other answer requests cancellation and
			// lets the exit go on without waiting for the worker.
			if (exitingDialog.ShowDialog() == DialogResult.Cancel)
			{
				e.Cancel = true;
			}
			else
			{
				if (_currentBackgroundWorker != null)
				{
					_currentBackgroundWorker.CancelAsync();
				}
			}
		}

		#region IDataManager methods
		/// <summary>
		/// Gets all protocol templates.
		/// </summary>
		/// <returns>All protocol templates.</returns>
		public IEnumerable<ProtocolTemplate> GetAllProtocolTemplates()
		{
			// Returns the storage's collections directly. These calls need an open storage, so
			// they fail after log-off disposed it.
			return _protocolStorage.ProtocolTemplates;
		}

		/// <summary>
		/// Gets all protocols.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<Protocol> GetAllProtocols()
		{
			return _protocolStorage.Protocols;
		}

		/// <summary>
		/// Gets all experiment phases.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<ExperimentPhase> GetAllExperimentPhases()
		{
			return _protocolStorage.ExperimentPhases;
		}

		/// <summary>
		/// Gets all value types.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<BioWes.DataLayer.Client.ValueType> GetAllValueTypes()
		{
			return _protocolStorage.ValueTypes;
		}

		/// <summary>
		/// Gets all additional info categories.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<AdditionalInfoCategory> GetAllAdditionalInfoCategories()
		{
			return _protocolStorage.AdditionalInfoCategories;
		}

		/// <summary>
		/// Gets all file interfaces.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<FileInterface> GetAllFileInterfaces()
		{
			return _protocolStorage.FileInterfaces;
		}

		/// <summary>
		/// Gets all file types.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<FileType> GetAllFileTypes()
		{
			return _protocolStorage.FileTypes;
		}

		/// <summary>
		/// Gets all file categories.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<FileCategory> GetAllFileCategories()
		{
			return _protocolStorage.FileCategories;
		}

		/// <summary>
		/// Gets all file relation types.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<FileRelationType> GetAllFileRelationTypes()
		{
			return _protocolStorage.FileRelationTypes;
		}

		/// <summary>
		/// Creates the new file relation.
		/// </summary>
		/// <param name="fileA">The file A.</param>
		/// <param name="fileB">The file B.</param>
		/// <param name="relationType">Type of the relation.</param>
		/// <returns>Newly created file relation.</returns>
		public FileRelation CreateNewFileRelation(File fileA, File fileB, FileRelationType relationType)
		{
			return _protocolStorage.CreateNewFileRelation(fileA, fileB, relationType);
		}

		#endregion


		#region IProtocolManagerService

		/// <summary>
		/// Occurs when protocol is selected.
		/// To make your module receive this event, you must handle it as follows:
		/// <code>
		/// protected override void OnActivated()
		/// {
		///		base.OnActivated();
		///		var managerService = GetService<IProtocolManagerService>();
		///		managerService.ProtocolSelected += ProtocolEvent;
		/// }
		/// protected override void OnDeactivated()
		/// {
		/// 	base.OnDeactivated();
		/// 	var managerService = GetService<IProtocolManagerService>();
		/// 	managerService.ProtocolSelected -= ProtocolEvent;
		/// }
		/// private void ProtocolEvent(object sender, ProtocolEventArgs e)
		/// {
		///		Protocol protocol = e.Protocol;
		/// }
		/// </code>
		/// </summary>
		public event EventHandler<ProtocolEventArgs> ProtocolSelected;

		/// <summary>
		/// Occurs when new protocol is created.
		/// </summary>
		public event EventHandler<ProtocolEventArgs> ProtocolCreated;

		/// <summary>
		/// Raises the <see cref="ProtocolSelected" /> event.
		/// </summary>
		/// <param name="protocol">The protocol.</param>
		protected virtual void OnProtocolSelected(Protocol protocol)
		{
			// Events are raised only when there are subscribers; the module's own state does not
			// depend on them.
			if (this.ProtocolSelected != null)
			{
				this.ProtocolSelected(this, new ProtocolEventArgs(protocol));
			}
		}

		/// <summary>
		/// Raises the <see cref="ProtocolCreated" /> event.
		/// </summary>
		/// <param name="protocol">The protocol.</param>
		protected virtual void OnProtocolCreated(Protocol protocol)
		{
			if (this.ProtocolCreated != null)
			{
				this.ProtocolCreated(this, new ProtocolEventArgs(protocol));
			}
		}

		/// <summary>
		/// Occurs when protocol template is selected.
		/// </summary>
		public event EventHandler<ProtocolTemplateEventArgs> ProtocolTemplateSelected;

		/// <summary>
		/// Raises the <see cref="ProtocolTemplateSelected" /> event.
		/// </summary>
		/// <param name="protocolTemplate">The protocol template.</param>
		protected virtual void OnProtocolTemplateSelected(ProtocolTemplate protocolTemplate)
		{
			if (this.ProtocolTemplateSelected != null)
			{
				this.ProtocolTemplateSelected(this, new ProtocolTemplateEventArgs(protocolTemplate));
			}
		}

		/// <summary>
		/// Occurs when new protocol template is created.
		/// </summary>
		public event EventHandler<ProtocolTemplateEventArgs> ProtocolTemplateCreated;

		/// <summary>
		/// Raises the <see cref="ProtocolTemplateCreated" /> event.
		/// </summary>
		/// <param name="protocolTemplate">The protocol template.</param>
		protected virtual void OnProtocolTemplateCreated(ProtocolTemplate protocolTemplate)
		{
			// The new template gets fixed annotation and description texts and is saved before the
			// event is raised, so subscribers receive a template that is already stored.
			protocolTemplate.Annotation = "Anotacka";
			protocolTemplate.Description = "Descripcka";
			protocolTemplate.Save();
			if (this.ProtocolTemplateCreated != null)
			{
				this.ProtocolTemplateCreated(this, new ProtocolTemplateEventArgs(protocolTemplate));
			}
		}

		/// <summary>
		/// Occurs when protocol template group is selected.
		/// </summary>
		public event EventHandler<ProtocolTemplateGroupEventArgs> ProtocolTemplateGroupSelected;

		/// <summary>
		/// Raises the <see cref="ProtocolTemplateGroupSelected" /> event.
		/// </summary>
		/// <param name="protocolTemplateGroup">The protocol template group.</param>
		protected virtual void OnProtocolTemplateGroupSelected(ProtocolTemplateGroup protocolTemplateGroup)
		{
			if (this.ProtocolTemplateGroupSelected != null)
			{
				this.ProtocolTemplateGroupSelected(this, new ProtocolTemplateGroupEventArgs(protocolTemplateGroup));
			}
		}

		/// <summary>
		/// Occurs when new protocol template group is created.
		/// </summary>
		public event EventHandler<ProtocolTemplateGroupEventArgs> ProtocolTemplateGroupCreated;

		/// <summary>
		/// Raises the <see cref="ProtocolTemplateGroupCreated" /> event.
		/// </summary>
		/// <param name="protocolTemplateGroup">The protocol template group.</param>
		protected virtual void OnProtocolTemplateGroupCreated(ProtocolTemplateGroup protocolTemplateGroup)
		{
			if (this.ProtocolTemplateGroupCreated != null)
			{
				this.ProtocolTemplateGroupCreated(this, new ProtocolTemplateGroupEventArgs(protocolTemplateGroup));
			}
		}

		/// <summary>
		/// Gets currently selected protocol (could be null).
		/// </summary>
		public Protocol SelectedProtocol
		{
			get
			{
				// Reading the property creates the protocols window if none exists, so this branch
				// is always taken.
				if (this.ProtocolsWindow != null)
				{
					return this.ProtocolsWindow.MarkedProtocol;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Gets currently selected protocol template (could be null).
		/// </summary>
		public ProtocolTemplate SelectedProtocolTemplate
		{
			get
			{
				// The check uses the protocols window, while the value comes from the templates
				// window property, which creates that window if needed.
				if (this.ProtocolsWindow != null)
				{
					return this.ProtocolTemplatesWindow.MarkedProtocolTemplate;
				}
				else
				{
					return null;
				}
			}
		}
		#endregion
	}
}
