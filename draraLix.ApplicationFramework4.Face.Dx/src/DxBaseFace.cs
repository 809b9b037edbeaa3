/*
 * Implements a WinForms application face skinned with DevExpress: it wires the framework's logon
 * and help commands, shows message boxes and save prompts, persists the main window's bounds and
 * state, and resolves which control receives edit, clipboard and help commands. Initialize must
 * run first, because it hooks configuration events and registers this face as a command target
 * lookup. Run then attaches the form's lifecycle handlers and enters the message loop. Closing
 * goes through AppFramework.Exit and comes back as an ApplicationExitCall close. The normal window
 * bounds are captured at close time into a field that SaveConfiguration later writes out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.XtraEditors;

using draraLix.ApplicationFramework4.Commands;
using draraLix.ApplicationFramework4.Commands.Standard;
using draraLix.ApplicationFramework4.Configuration;
using draraLix.ApplicationFramework4.Documents;
using draraLix.ApplicationFramework4.Face.Dx.Resources;

namespace draraLix.ApplicationFramework4.Face.Dx
{
	public abstract class DxBaseFace : BaseFace, IControlOwner, ICommandTargetLookup, ISaveDocumentDialog
	{
		/// <summary>
		/// Run, ShowMessageBox, GetMsgBoxParent and the configuration methods all dereference this,
		/// so a derived class must assign it before Run is called.
		/// </summary>
		protected internal XtraForm Form
		{
			get;
			set;
		}


		/// <summary>
		/// Section name shared by LoadConfiguration and SaveConfiguration, so both read and write
		/// the same DxFaceConfiguration entry.
		/// </summary>
		private const string _configurationSectionName = "dxFaceSection";
		private DxWindowCollection _windows;
		private FaceMetrics _metrics;
		/// <summary>
		/// Restored (non-maximized, non-minimized) window rectangle, captured in FormClosed or,
		/// under Mono, in FormClosing; until one of those runs it holds Rectangle.Empty, which
		/// SaveConfiguration would write as is.
		/// </summary>
		private Rectangle _savedNormalBounds;


		private ConfigurationPersistence ConfigurationPersistence
		{
			get;
			set;
		}

		/// <summary>
		/// Called once by Run before the message loop starts, and again each time the document
		/// manager reports a new active document title.
		/// </summary>
		protected abstract void RefreshDocumentTitle();

		internal IAppFramework AppFrameworkInternal
		{
			get { return AppFramework; }
		}


		public DxBaseFace()
		{
			_windows = new DxWindowCollection(this);

			_metrics = new FaceMetrics();

			// Default is passed along with ConfigurationLevel.Global to decide which
			// configuration levels this face loads and saves.
			ConfigurationPersistence = ConfigurationPersistence.Default;
		}


		/// <summary>
		/// If no "User.Logon" command is registered, nothing is bound and this face never shows the
		/// logon form.
		/// </summary>
		private void BindCommands()
		{
			ICommand cmd;

			// Execute logon screen when requested.
			if (AppFramework.CommandManager.Commands.TryGetValue("User.Logon", out cmd))
				cmd.Executed += new HandledEventHandler(LogonCommand_Executed);
		}

		/// <summary>
		/// The logon form is modal over the main form and is disposed when ShowDialog returns;
		/// e.Handled is left untouched.
		/// </summary>
		void LogonCommand_Executed(object sender, HandledEventArgs e)
		{
			using (LogonForm f = new LogonForm(new DxLogonFormViewModel(AppFramework)))
				f.ShowDialog(Form);
		}

		/// <summary>
		/// Prefers whatever form is active, such as an open dialog, so message boxes stack above
		/// it; otherwise it uses the main form once its handle exists, and returns null before
		/// that.
		/// </summary>
		private IWin32Window GetMsgBoxParent()
		{
			IWin32Window owner = System.Windows.Forms.Form.ActiveForm;
			if (owner == null && Form.IsHandleCreated)
				owner = Form;

			return owner;
		}


		/// <summary>
		/// AppFramework is read by the handlers wired here, so base.Initialize must run first to
		/// store the framework that this method receives.
		/// </summary>
		public override void Initialize(IAppFramework appFramework)
		{
			base.Initialize(appFramework);

			InitializeSkinning();

			BindCommands();

			appFramework.ConfigurationManager.LoadingConfiguration
				+= new EventHandler<ConfigurationEventArgs>(ConfigurationManager_LoadingConfiguration);
			appFramework.ConfigurationManager.SavingConfiguration
				+= new EventHandler<ConfigurationEventArgs>(ConfigurationManager_SavingConfiguration);
			appFramework.CommandManager.AddCommandTargetLookup(this);

			if (ExceptionHandling.ExceptionManager.IsInitialized)
			{
				// Configure exception handling.
				Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
			}
		}

		/// <summary>
		/// Precedence runs from the built-in default, to the OS-based default, to configuration.
		/// For example, on Windows 7 with a section whose SkinStyle is empty and EnableFormSkins
		/// unset, the result is "Office 2010 Blue" with form skins off.
		/// </summary>
		private static void InitializeSkinning()
		{
			// Windows 7 (6.1), Vista (6.0), Server 2003 (5.2), XP (5.1 and 5.2), 2000 (5.0), NT 4 (4.0 , 95 or 98)

			// Default skin style.
			string skinStyle = "Office 2010 Blue";
			bool enableFormSkins = false;

			// Windows 8 or later
			if (Environment.OSVersion.Version >= new Version(6, 2))
			{
				skinStyle = "Office 2013";
				enableFormSkins = true;
			}

			// Load section from configuration.
			DxFaceSection section = AppFrameworkSectionGroup.GetGroup().FaceSection as DxFaceSection;
			if (section != null)
			{
				if (!string.IsNullOrEmpty(section.SkinStyle))
					skinStyle = section.SkinStyle;

				// Because the value is nullable, configuration can also explicitly turn form skins
				// off on Windows 8 or later, rather than only turning them on.
				if (section.EnableFormSkins.HasValue)
					enableFormSkins = section.EnableFormSkins.Value;
			}

			// Apply skinning.
			UserLookAndFeel.Default.SetSkinStyle(skinStyle);
			if (enableFormSkins)
				DevExpress.Skins.SkinManager.EnableFormSkins();
		}

		/// <summary>
		/// The handlers must be attached before Application.Run, because Load fires while Run is
		/// showing the form.
		/// </summary>
		public override void Run()
		{
			// Work around: Streaming an image from the resources into the form.Icon doesn't work causing the
			// designer to crash. We assign the icon at runtime instead.
			Icon icon = AppFramework.ApplicationIcon;
			if (icon != null)
				Form.Icon = icon;

			// Sets the title before the form is first shown; later changes arrive through
			// DocumentManager_ActiveDocumentTitleChanged, which Form_Load subscribes.
			RefreshDocumentTitle();

			Form.FormClosing += new FormClosingEventHandler(Form_FormClosing);
			Form.FormClosed += new FormClosedEventHandler(Form_FormClosed);
			Form.Load += new EventHandler(Form_Load);
			Form.HelpRequested += new HelpEventHandler(Form_HelpRequested);

			// Blocks until the message loop ends, which happens after Exit calls Application.Exit.
			Application.Run(Form);
		}

		/// <summary>
		/// Application.Exit closes open forms with CloseReason.ApplicationExitCall, which
		/// Form_FormClosing lets through without calling AppFramework.Exit again.
		/// </summary>
		public override void Exit()
		{
			Application.Exit();
		}

		public override WindowCollection Windows
		{
			get { return _windows; }
		}

		public override IFaceMetrics Metrics
		{
			get { return _metrics; }
		}


		/// <summary>
		/// The single text becomes the task dialog's main instruction, with no detail text, and the
		/// null caption is replaced by the application title.
		/// </summary>
		public override DialogResult ShowMessageBox(string text, string caption,
			MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defButton)
		{
			return ShowMessageBox(text, null, null, buttons, icon, defButton);
		}

		/// <summary>
		/// Tries a TaskDialog first and maps its result back to a DialogResult. Any exception
		/// inside the try, including the argument checks below, is swallowed, and the call falls
		/// back to XtraMessageBox with the same arguments.
		/// </summary>
		public DialogResult ShowMessageBox(string mainInstruction, string message, string caption,
			MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defButton)
		{
			if (caption == null)
				caption = AppFramework.ApplicationTitle;

			try
			{
				if (Microsoft.WindowsAPICodePack.Dialogs.TaskDialog.IsPlatformSupported)
				{
					using (Microsoft.WindowsAPICodePack.Dialogs.TaskDialog taskDialog = new Microsoft.WindowsAPICodePack.Dialogs.TaskDialog())
					{
						taskDialog.Caption = caption;
						taskDialog.InstructionText = mainInstruction;
						taskDialog.Text = message;

						// These hold the TaskDialog results that Button1, Button2 and Button3
						// select as the default; 0 means that position has no button.
						Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult yes = 0;
						Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult no = 0;
						Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult cancel = 0;

						switch (buttons)
						{
							// Abort appears as a Yes button and Ignore is reached through Cancel;
							// both are mapped back to Abort and Ignore after Show returns.
							case MessageBoxButtons.AbortRetryIgnore:
								taskDialog.StandardButtons = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStandardButtons.Yes |
									Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStandardButtons.Retry |
									Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStandardButtons.Cancel;
								yes = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.Yes;
								no = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.Retry;
								cancel = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.Cancel;
								break;

							// Made cancelable so that the close box and Escape work with a single
							// button; the Cancel result this produces is reported as OK below.
							case MessageBoxButtons.OK:
								taskDialog.Cancelable = true;
								taskDialog.StandardButtons = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStandardButtons.Ok;
								yes = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.Ok;
								break;

							case MessageBoxButtons.OKCancel:
								taskDialog.StandardButtons = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStandardButtons.Ok |
									Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStandardButtons.Cancel;
								yes = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.Ok;
								no = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.Cancel;
								break;

							case MessageBoxButtons.RetryCancel:
								taskDialog.StandardButtons = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStandardButtons.Retry |
									Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStandardButtons.Cancel;
								yes = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.Retry;
								no = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.Cancel;
								break;

							// Cancelable so the close box and Escape work; that Cancel result is
							// reported as No below.
							case MessageBoxButtons.YesNo:
								taskDialog.Cancelable = true;
								taskDialog.StandardButtons = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStandardButtons.Yes |
									Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStandardButtons.No;
								yes = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.Yes;
								no = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.No;
								break;

							case MessageBoxButtons.YesNoCancel:
								taskDialog.StandardButtons = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStandardButtons.Yes |
									Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStandardButtons.No |
									Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStandardButtons.Cancel;
								yes = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.Yes;
								no = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.No;
								cancel = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.Cancel;
								break;

							// Reached only for values outside the six handled button sets; the
							// catch below routes such calls to XtraMessageBox.
							default:
								throw new ArgumentException("buttons");
						}

						// Hand, Exclamation and Asterisk share their values with Error/Stop,
						// Warning and Information, so those are covered too; Question and None
						// show no icon.
						switch (icon)
						{
							case MessageBoxIcon.Hand:
								taskDialog.Icon = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStandardIcon.Error;
								break;
							case MessageBoxIcon.Exclamation:
								taskDialog.Icon = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStandardIcon.Warning;
								break;
							case MessageBoxIcon.Asterisk:
								taskDialog.Icon = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStandardIcon.Information;
								break;
						}

						taskDialog.StartupLocation = Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStartupLocation.CenterOwner;

						// Sets the owner so that CenterOwner has a window to center on; with no
						// owner, no handle is assigned.
						IWin32Window msgBoxParent = GetMsgBoxParent();
						if (msgBoxParent != null)
							taskDialog.OwnerWindowHandle = msgBoxParent.Handle;

						// Example: OK with Button2 picks no, which is still 0, so the check below
						// throws and the catch shows XtraMessageBox instead.
						Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult tdDefButton = 0;
						switch (defButton)
						{
							case MessageBoxDefaultButton.Button1:
								tdDefButton = yes;
								break;

							case MessageBoxDefaultButton.Button2:
								tdDefButton = no;
								break;

							case MessageBoxDefaultButton.Button3:
								tdDefButton = cancel;
								break;
						}

						if (tdDefButton == 0)
							throw new ArgumentOutOfRangeException("defButton");

						taskDialog.DefaultStandardButton = tdDefButton;

						Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult result = taskDialog.Show();
						// Any result not matched here leaves the switch, and the code after the
						// try runs and shows XtraMessageBox.
						switch (result)
						{
							// Cancel comes from the close box or Escape as well as a Cancel
							// button, so it is translated by button set: OK-only gives OK, Yes/No
							// gives No, AbortRetryIgnore gives Ignore, and anything else gives
							// Cancel.
							case Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.Cancel: // close button, no button, cancel button, escape key
								if (taskDialog.StandardButtons == Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStandardButtons.Ok)
									return DialogResult.OK;
								else if (taskDialog.StandardButtons == (Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStandardButtons.Yes |
									Microsoft.WindowsAPICodePack.Dialogs.TaskDialogStandardButtons.No))
									return DialogResult.No;
								else if (buttons == MessageBoxButtons.AbortRetryIgnore)
									return DialogResult.Ignore;
								else
									return DialogResult.Cancel;

							case Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.No: // no button
								return DialogResult.No;

							case Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.Ok: // ok button
								return DialogResult.OK;

							case Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.Retry: // retry
								return DialogResult.Retry;

							// In an AbortRetryIgnore dialog the Yes button plays the Abort role.
							case Microsoft.WindowsAPICodePack.Dialogs.TaskDialogResult.Yes: // yes button
								if (buttons == MessageBoxButtons.AbortRetryIgnore)
									return DialogResult.Abort;
								return DialogResult.Yes;
						}
					}
				}
			}
			catch
			{ }

			// XtraMessageBox has a single text, so the detail follows the instruction after a
			// blank line; "Save?" with message "a.txt" becomes "Save?\r\n\r\na.txt".
			string text = mainInstruction;
			if (!string.IsNullOrEmpty(message))
			{
				text += "\r\n\r\n";
				text += message;
			}

			return XtraMessageBox.Show(GetMsgBoxParent(),
				text, caption, buttons, icon, defButton);
		}

		/// <summary>
		/// This face offers no status bar, menu bar, ribbon or toolbar manager; this member and the
		/// three that follow all return null.
		/// </summary>
		public override StatusBar StatusBar
		{
			get { return null; }
		}

		public override MenuBar MenuBar
		{
			get { return null; }
		}

		public override Ribbon Ribbon
		{
			get { return null; }
		}

		public override IToolBarManager ToolBarManager
		{
			get { return null; }
		}


		/// <summary>
		/// Returns the same owner choice as message boxes, or null while no form is active and the
		/// main form has no handle.
		/// </summary>
		public override object GetMessageBoxOwner()
		{
			return GetMsgBoxParent();
		}

		/// <summary>
		/// IControlOwner exposes the main form itself as the owned control.
		/// </summary>
		public object Control
		{
			get { return Form; }
		}


		private void DocumentManager_ActiveDocumentTitleChanged(object sender, EventArgs e)
		{
			RefreshDocumentTitle();
		}

		/// <summary>
		/// A user close is always cancelled here and turned into a framework exit. The form
		/// actually closes only when the reason is ApplicationExitCall, as raised by
		/// Application.Exit.
		/// </summary>
		private void Form_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.ApplicationExitCall)
			{
				// Mono's Application.Exit raises no FormClosed, so there the bounds are taken now.
				if (_isMono)
					_savedNormalBounds = GetWindowNormalBounds();
				// Clears any cancel set by earlier handlers, so an exit the framework has already
				// approved is never blocked.
				e.Cancel = false;
				return;
			}

			// Try to exit the application, vetoing cancellations.
			try
			{
				// OperationCanceledException is treated as the user declining to exit, so the form
				// simply stays open.
				AppFramework.Exit();
			}
			catch (OperationCanceledException)
			{ }

			// If the framework did exit, Application.Exit has already closed the form with its own
			// ApplicationExitCall pass, so cancelling this close changes nothing.
			e.Cancel = true;
		}
		
		private void Form_FormClosed(object sender, EventArgs e)
		{
			// Save the normal window bounds.  We must do this here because the note in MSDN that says
			// we can query for this information in the Closing event handler is not true.  We
			// can only query for this information _after_ the form is closed.

			_savedNormalBounds = GetWindowNormalBounds();
		}

		/// <summary>
		/// Exception dialogs are owned through DialogOwnerWin32Window from here on. The saved
		/// window layout is applied to the form, any splash screen is closed, and OnStarted is
		/// queued to run afterwards.
		/// </summary>
		private void Form_Load(object sender, EventArgs e)
		{
			// Override exception dialog owner
			if (ExceptionHandling.ExceptionManager.IsInitialized)
			{
				draraLix.ExceptionHandling.ExceptionManager.Instance.DialogOwner =
					new DialogOwnerWin32Window(this);
			}

			// Subscribed only once the form is loading, so title changes before that are covered
			// by the RefreshDocumentTitle call in Run.
			AppFramework.DocumentManager.ActiveDocumentTitleChanged += new EventHandler(DocumentManager_ActiveDocumentTitleChanged);

			// Uses the same persistence and level filter as the configuration event handlers, so
			// startup applies exactly what a later load event would apply.
			LoadConfiguration(AppFramework.ConfigurationManager.GetConfiguration(
				ConfigurationPersistence, ConfigurationLevel.Global));

			if (AppFramework.SplashScreen != null)
				AppFramework.SplashScreen.Close();

			// Posting defers OnStarted until the message loop processes it after Load returns, so
			// it runs once the form is fully shown.
			AppFramework.UISynchronizationContext.Post((object o) =>
			{
				OnStarted();
			}, null);
		}

		/// <summary>
		/// F1 runs "Help.Context" if it is registered and does nothing otherwise; e.Handled is not
		/// set.
		/// </summary>
		private void Form_HelpRequested(object sender, HelpEventArgs e)
		{
			// Display the help index for the application.
			ICommand command;
			if (AppFramework.CommandManager.Commands.TryGetValue("Help.Context", out command))
				command.Execute();
		}


		/// <summary>
		/// Reacts only to configuration levels that match this face's persistence at the Global
		/// level; other levels are ignored.
		/// </summary>
		private void ConfigurationManager_LoadingConfiguration(object sender, ConfigurationEventArgs e)
		{
			// Load the configuration from the configuration.
			if (ConfigurationManager.MatchesPersistenceLevel(
				e.ConfigurationLevel, ConfigurationPersistence, ConfigurationLevel.Global))
			{
				LoadConfiguration(e.Configuration);
			}
		}

		private void ConfigurationManager_SavingConfiguration(object sender, ConfigurationEventArgs e)
		{
			// Save the configuration to the configuration.
			if (ConfigurationManager.MatchesPersistenceLevel(
				e.ConfigurationLevel, ConfigurationPersistence, ConfigurationLevel.Global))
			{
				SaveConfiguration(e.Configuration);
			}
		}


		/// <summary>
		/// Removes the window silently: notifications are suppressed and the previous setting is
		/// restored in the finally block, even if the removal throws.
		/// </summary>
		internal void Window_Closed(IWindow window)
		{
			bool oldSuppressNotifications = _windows.SuppressNotifications;
			_windows.SuppressNotifications = true;
			try
			{
				// Stops after the first match, so the collection is never enumerated after it has
				// been modified; if no entry equals the window, nothing changes.
				foreach (KeyValuePair<string, IWindow> pair in _windows)
					if (pair.Value.Equals(window))
					{
						// don't issue WindowRemoved on an indirect close
						_windows.Remove(pair);
						break;
					}
			}
			finally
			{
				_windows.SuppressNotifications = oldSuppressNotifications;
			}
		}

		internal abstract void Window_Added(string name, IWindow window);

		internal abstract void Window_Removed(string name, IWindow window);


		/// <summary>
		/// A null configuration or a missing section leaves the form's current bounds and state
		/// unchanged.
		/// </summary>
		private void LoadConfiguration(System.Configuration.Configuration configuration)
		{
			if (configuration != null)
			{
				DxFaceConfiguration faceSection = configuration.GetSection(_configurationSectionName) as DxFaceConfiguration;
				if (faceSection != null)
				{
					// Bounds are applied before the state, so a saved Maximized state keeps the
					// saved normal rectangle as the restore size.
					Form.Bounds = faceSection.WindowBounds;

					// prevent from forbidden 'Minimized' state to occur
					if (faceSection.WindowState != FormWindowState.Minimized)
						Form.WindowState = faceSection.WindowState;
				}
			}
		}

		/// <summary>
		/// Writes _savedNormalBounds rather than Form.Bounds, so a maximized window stores its
		/// restored rectangle; a null configuration writes nothing.
		/// </summary>
		private void SaveConfiguration(System.Configuration.Configuration configuration)
		{
			if (configuration != null)
			{
				// A section loaded from the file is updated in place; Mono cannot add a section again
				// under the name of one removed from a loaded file.
				DxFaceConfiguration faceSection = configuration.GetSection(_configurationSectionName) as DxFaceConfiguration;
				if (faceSection == null)
				{
					faceSection = new DxFaceConfiguration();
					// Clears anything under that name that is not a DxFaceConfiguration, so Add
					// does not collide with an existing entry.
					configuration.Sections.Remove(_configurationSectionName);
					configuration.Sections.Add(_configurationSectionName, faceSection);
				}

				// Use the normal bounds from within the close event handler because the window has not
				// yet been destroyed.
				faceSection.WindowBounds = _savedNormalBounds;

				// A Minimized state may be stored here, but LoadConfiguration skips it when
				// applying.
				faceSection.WindowState = Form.WindowState;
			}
		}


		// Under Mono there is no user32: the focus, its parent and the window's normal bounds come
		// from WinForms itself (the focused control is found from the form that contains it).
		private static readonly bool _isMono = Type.GetType("Mono.Runtime") != null;

		/// <summary>
		/// Returns the handle of the focused control, or IntPtr.Zero. Under Mono it starts at the
		/// open form that contains focus and descends through the child that contains focus until
		/// it reaches the control that has it.
		/// </summary>
		internal static IntPtr GetFocus()
		{
			if (!_isMono)
				return SafeNativeMethods.GetFocus();

			Control focused = Application.OpenForms.Cast<Control>().FirstOrDefault(form => form.ContainsFocus);
			// Stops when no child reports ContainsFocus, and returns IntPtr.Zero for that path.
			while (focused != null && !focused.Focused)
				focused = focused.Controls.Cast<Control>().FirstOrDefault(child => child.ContainsFocus);
			return focused != null ? focused.Handle : IntPtr.Zero;
		}

		/// <summary>
		/// Under Mono the restored rectangle comes from WinForms: Bounds when the window is in its
		/// normal state, RestoreBounds otherwise. Elsewhere it reads the native window placement.
		/// </summary>
		private Rectangle GetWindowNormalBounds()
		{
			if (_isMono)
				return Form.WindowState == FormWindowState.Normal ? Form.Bounds : Form.RestoreBounds;

			SafeNativeMethods.WINDOWPLACEMENT w;
			w = new SafeNativeMethods.WINDOWPLACEMENT();
			// WINDOWPLACEMENT must carry its own size before GetWindowPlacement will fill it.
			w.length = Marshal.SizeOf(w);

			if (SafeNativeMethods.GetWindowPlacement(Form.Handle, ref w))
			{
				// Converts the edges to a position and size; left 100, top 50, right 900, bottom
				// 650 gives a 800×600 rectangle at (100, 50).
				return new Rectangle(
					w.rcNormalPosition_left,
					w.rcNormalPosition_top,
					w.rcNormalPosition_right - w.rcNormalPosition_left,
					w.rcNormalPosition_bottom - w.rcNormalPosition_top);
			}
			else
			{
				// On failure, Rectangle.Empty is returned, and SaveConfiguration stores it as the
				// bounds.
				return Rectangle.Empty;
			}
		}


		// dialog to act as owner for exception dialogs
		private sealed class DialogOwnerWin32Window : IWin32Window
		{
			/// <summary>
			/// Kept so that Handle can query the face each time it is read, rather than fixing one
			/// window when the object is created.
			/// </summary>
			private DxBaseFace _face;

			internal DialogOwnerWin32Window(DxBaseFace face)
			{
				_face = face;
			}

			/// <summary>
			/// Evaluated on every read, so exception dialogs follow whichever form is active at
			/// that moment; IntPtr.Zero means no owner.
			/// </summary>
			public IntPtr Handle
			{
				get
				{
					IntPtr handle = IntPtr.Zero;

					IWin32Window msgBoxParent = _face.GetMsgBoxParent();
					if (msgBoxParent != null)
						handle = msgBoxParent.Handle;

					return handle;
				}
			}
		}


		/// <summary>
		/// Remembers the resolved target together with the control it was resolved for, so the next
		/// lookup can reuse the target while focus stays on the same control.
		/// </summary>
		private struct CommandTargetCacheEntry
		{
			public ICommandTarget Target;
			public Control        Control;
		}

		/// <summary>
		/// _Max sizes the cache array to the three real categories; None (-1) is never used as an
		/// index.
		/// </summary>
		private enum CommandTargetCategory
		{
			FocusedControlTarget,
			FirstSuitableFocusedParent,
			HelpTarget,

			_Max,
			None = -1
		}

		private CommandTargetCacheEntry[] _commandTargetCache = new CommandTargetCacheEntry[(int)CommandTargetCategory._Max];

		/// <summary>
		/// The checks run in order, so a command that is a ClipboardCommand is never classified by
		/// the later tests; anything unmatched gets None and resolves to no target.
		/// </summary>
		private static CommandTargetCategory GetCommandTargetCategory(ICommand command)
		{
			if (command is ClipboardCommand)
			{
				return CommandTargetCategory.FocusedControlTarget;
			}
			else if (command is EditTargetedCommand)
			{
				return CommandTargetCategory.FirstSuitableFocusedParent;
			}
			else if (command.Name == "Help.Context")
			{
				return CommandTargetCategory.HelpTarget;
			}

			return CommandTargetCategory.None;
		}

		/// <summary>
		/// Clipboard commands target the focused control itself. Edit-targeted commands target the
		/// nearest focused ICommandTarget ancestor, falling back to the focused control. Help
		/// targets a HelpCommandTarget only while HelpUrl is set.
		/// </summary>
		public ICommandTarget LookupCommandTarget(ICommand command)
		{
			CommandTargetCategory category = GetCommandTargetCategory(command);

			// Critical path: ClipboardCommand
			if (category == CommandTargetCategory.FocusedControlTarget)
			{
				IntPtr focusedHandle = GetFocus();
				if (focusedHandle == IntPtr.Zero)
					return null;

				Control focusedControl = System.Windows.Forms.Control.FromHandle(focusedHandle);
				if (focusedControl == null)
					return null;

				// A target is rebuilt only when the cached one is null or was resolved for a
				// different control; otherwise the cached target is returned.
				CommandTargetCacheEntry entry = _commandTargetCache[(int)CommandTargetCategory.FocusedControlTarget];
				if (entry.Target == null || entry.Control != focusedControl)
				{
					entry.Target = focusedControl as ICommandTarget;				// offer control as adapter by default
					if (entry.Target == null)
						entry.Target = DxFaceCommandTarget.Create(focusedControl, command);  // offer a face command target as last resort
					entry.Control = focusedControl;

					_commandTargetCache[(int)CommandTargetCategory.FocusedControlTarget] = entry;
				}

				return entry.Target;
			}
			else if (category == CommandTargetCategory.FirstSuitableFocusedParent)
			{
				IntPtr focusedHandle = GetFocus();
				if (focusedHandle == IntPtr.Zero)
					return null;

				Control focusedControl = System.Windows.Forms.Control.FromHandle(focusedHandle);
				// Walks up the WinForms parent chain; it stops at the first control that
				// implements ICommandTarget, or at null.
				while (focusedControl != null && !(focusedControl is ICommandTarget))
					focusedControl = focusedControl.Parent;

				if (focusedControl == null)
				{
					// Covers focus on a native window that has no WinForms control, by starting
					// again from its native parent. Under Mono, IntPtr.Zero is used, and
					// FromHandle then finds no control.
					IntPtr parentHandle = _isMono ? IntPtr.Zero : SafeNativeMethods.GetParent(focusedHandle);
					focusedControl = System.Windows.Forms.Control.FromHandle(parentHandle);
					while (focusedControl != null && !(focusedControl is ICommandTarget))
						focusedControl = focusedControl.Parent;
				}

				if (focusedControl is ICommandTarget)
				{
					// Stores into the same slot as the clipboard path; since focusedControl is an
					// ICommandTarget here, the cast always succeeds and Create is not reached.
					CommandTargetCacheEntry entry = _commandTargetCache[(int)CommandTargetCategory.FocusedControlTarget];
					if (entry.Target == null || entry.Control != focusedControl)
					{
						entry.Target = focusedControl as ICommandTarget;				// offer control as adapter by default
						if (entry.Target == null)
							entry.Target = DxFaceCommandTarget.Create(focusedControl, command);  // offer a face command target as last resort
						entry.Control = focusedControl;

						_commandTargetCache[(int)CommandTargetCategory.FocusedControlTarget] = entry;
					}

					return entry.Target;
				}

				// No ICommandTarget ancestor exists, so the focused control itself is adapted, by
				// cast or by DxFaceCommandTarget.Create, exactly as for clipboard commands.
				focusedControl = System.Windows.Forms.Control.FromHandle(focusedHandle);
				if (focusedControl == null)
					return null;

				CommandTargetCacheEntry entry2 = _commandTargetCache[(int)CommandTargetCategory.FocusedControlTarget];
				if (entry2.Target == null || entry2.Control != focusedControl)
				{
					entry2.Target = focusedControl as ICommandTarget;				// offer control as adapter by default
					if (entry2.Target == null)
						entry2.Target = DxFaceCommandTarget.Create(focusedControl, command);  // offer a face command target as last resort
					entry2.Control = focusedControl;

					_commandTargetCache[(int)CommandTargetCategory.FocusedControlTarget] = entry2;
				}

				return entry2.Target;
			}

			// Other targets
			if (category == CommandTargetCategory.HelpTarget)
			{
				// While HelpUrl is null, help commands find no target at all.
				if (AppFramework.HelpUrl != null)
				{
					CommandTargetCacheEntry entry = _commandTargetCache[(int)CommandTargetCategory.HelpTarget];
					if (entry.Target == null)
					{
						// Created once and reused for the rest of the face's lifetime; later
						// changes to HelpUrl do not rebuild it.
						entry.Target = new HelpCommandTarget(this);
						_commandTargetCache[(int)CommandTargetCategory.HelpTarget] = entry;
					}

					return entry.Target;
				}
			}

			return null;
		}


		/// <summary>
		/// Appends one title line per listed document, indented four spaces per nesting level, and
		/// returns how many lines were added.
		/// </summary>
		private static int BuildSaveFileList(IList<SaveDocumentInfo> saveInfo, StringBuilder list, int level)
		{
			int count = 0;
			string spaces = level > 0 ? new String(' ', level * 4) : String.Empty;

			for (int i = 0; i < saveInfo.Count; i++)
			{
				SaveDocumentInfo info = saveInfo[i];

				// A parent with children is listed even when it is not itself marked for saving.
				// Example: parent P (Save false) with child C (Save true) produces "P" and then "
				// C", with a count of 2.
				if ((info.Save.HasValue && info.Save.Value) || info.ChildDocuments.Count > 0)
				{
					if (list.Length > 0)
						list.Append("\r\n");

					list.Append(spaces);
					list.Append(info.Document.Title);

					if (info.ChildDocuments.Count > 0)
						count += BuildSaveFileList(info.ChildDocuments, list, level + 1);

					// Counts this entry after its children, so nested entries add to the same
					// total.
					count++;
				}
			}

			return count;
		}

		/// <summary>
		/// Returns the DialogResult of a Yes/No/Cancel box, with Yes as the default and the
		/// application title as the caption.
		/// </summary>
		public DialogResult ShowSaveDocumentDialog(IList<SaveDocumentInfo> saveInfo, SaveDocumentDialogOptions options)
		{
			// Build the file list.
			StringBuilder list = new StringBuilder();
			int fileCount = BuildSaveFileList(saveInfo, list, 0);

			// Show the dialog box.
			string question = fileCount > 1 ?
				Messages.DxFace_SaveDocumentPluralQuestion : Messages.DxFace_SaveDocumentSingularQuestion;
			// The plural question is chosen when more than one line was listed; the list itself
			// becomes the detail text under the question.
			return ShowMessageBox(question, list.ToString(), null,
				MessageBoxButtons.YesNoCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}
	}
}
