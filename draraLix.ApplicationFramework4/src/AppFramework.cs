/*
 * Hosts an application: it builds the user, module, localization, command, document, undo,
 * configuration and telemetry managers, then drives them through start-up and shutdown. The
 * constructor must run on the thread meant to be the UI thread, because it records that thread.
 * Run calls Initialize unless the host already did, then loads configuration, runs the modules and
 * opens a document from the command line. It then starts telemetry and the initialization tasks
 * and hands control to the face. Everything after Face.Run happens once that call returns:
 * finalization tasks, saving configuration, and the Exited event.
 */
namespace draraLix.ApplicationFramework4
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.Reflection;
    using System.Threading;
    using draraLix.Collections.ObjectModel;
    using draraLix.ComponentModel;
    using draraLix.ApplicationFramework4.Commands;
    using draraLix.ApplicationFramework4.Commands.Standard;
    using draraLix.ApplicationFramework4.Configuration;
    using draraLix.ApplicationFramework4.Documents;
    using draraLix.ApplicationFramework4.Face;
    using draraLix.ApplicationFramework4.Localization;
    using draraLix.ApplicationFramework4.Modules;
    using draraLix.ApplicationFramework4.Patriot;
    using draraLix.ApplicationFramework4.Resources;
    using draraLix.ApplicationFramework4.Security.Users;
    using draraLix.ApplicationFramework4.Undo;
    using draraLix.Configuration;
    using draraLix.Data.Common;
    using draraLix.ExceptionHandling;
    using draraLix.Threading;
    using log4net;
    using log4net.Config;
    using draraLix.Reflection;
    using System.IO;
    using log4net.Appender;
    using System.ComponentModel;
    using draraLix.Telemetry;
    using draraLix.Telemetry.Nodes;
    using ConfigurationManager = draraLix.ApplicationFramework4.Configuration.ConfigurationManager;

    /// <summary>
    /// This class represents an application that has been completely encapsulated by the application framework.
    /// </summary>
    public class AppFramework : ApplicationFramework4.IAppFramework
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(AppFramework));

        UserManager _userManager;
        ModuleManager _moduleManager;
        DatabaseSetupList _databaseList;
        LocalizationManager _localizationManager;
        BaseFace _face;
        DocumentManager _documentManager;
        CommandManager _commandManager;
        UndoManager _globalUndoManager;
        /// <summary>
        /// Points at the undo manager of the active document, or at the global undo manager when
        /// none applies; the ActiveDocumentChanged handler keeps it current.
        /// </summary>
        UndoManager _currentUndoManager;
        ConfigurationManager _configurationManager;
        ISplashScreen _splashScreen;
        TelemetryManager _telemetry;
        TaskQueue _initializationTasks;
        TaskQueue _finalizationTasks;
        /// <summary>
        /// Service registry keyed by the exact Type passed to RegisterService; lookups do not match
        /// base types or interfaces of a registered type.
        /// </summary>
        Dictionary<Type, object> _services = new Dictionary<Type, object>();

        FrameworkState _state;
        Thread _uiThread;
        /// <summary>
        /// Stays null until Run captures SynchronizationContext.Current, so posting to the UI
        /// thread is only possible after Run has begun.
        /// </summary>
        SynchronizationContext _uiSynchronizationContext;

        string _appTitle;
        string _appName;
        string _appVersion;
        string _companyName;
        Icon _appIcon;

        #region Construction & Initialization
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public AppFramework()
        {
            // State moves from Uninitialized to Initialized (end of Initialize), then to Starting
            // and Running inside Run.
            _state = FrameworkState.Uninitialized;

            _uiThread = Thread.CurrentThread;
            // A thread's Name can be assigned only once, so an existing name is kept instead of
            // being overwritten, which would throw.
            if (_uiThread.Name == null) { _uiThread.Name = "Application Framework UI Thread"; }

            // Logging is set up before anything else here so the managers created below can log
            // from the start.
            InitializeLogger();

            // Initializing only when needed keeps an exception manager that the host set up
            // earlier.
            if (!ExceptionManager.IsInitialized)
            {
                ExceptionManager.Initialize();
            }

            // Without a database section the list is empty rather than null, so SetDbNames and the
            // Patriot lookup in Initialize can use it unchecked.
            DatabaseSetupListSection dbConfigSection = DatabaseSetupListSection.GetSection();
            if (dbConfigSection != null)
            {
                _databaseList = dbConfigSection.Databases;
            } else
            {
                _databaseList = new DatabaseSetupList();
            }
            _userManager = new UserManager(this);
            _moduleManager = new ModuleManager(this);
            _localizationManager = new LocalizationManager();
            _commandManager = new CommandManager(this);
            _documentManager = new DocumentManager(this);
            // Subscribed before any document can become active, so every change of active document
            // updates the current undo manager.
            _documentManager.ActiveDocumentChanged += DocumentManager_ActiveDocumentChanged;
            _globalUndoManager = new UndoManager();
            // Until a document with its own undo support becomes active, undo and redo go to the
            // global manager.
            _currentUndoManager = _globalUndoManager;
            _configurationManager = new ConfigurationManager(this);
            _telemetry = new TelemetryManager();
            // Created here so the host and the modules can queue work before Run starts them.
            _initializationTasks = new TaskQueue("Initialization Tasks");
            _finalizationTasks = new TaskQueue("Finalization Tasks");
        }

        private void DocumentManager_ActiveDocumentChanged(object sender, DocumentChangeEventArgs e)
        {
            // Falls back to the global manager when neither the new document nor any of its
            // ancestors supports undo, including when e.Document is null.
            _currentUndoManager = FindDocumentUndoManager(e.Document);
            if (_currentUndoManager == null)
            {
                _currentUndoManager = _globalUndoManager;
            }
        }


        /// <summary>
        /// Walks up the ParentDocument chain and returns the first undo manager found. Example: a
        /// child document that is not IUndoable inside a parent that is yields the parent's
        /// manager; a chain with no IUndoable returns null.
        /// </summary>
        private UndoManager FindDocumentUndoManager(Document document)
        {
            while (document != null)
            {
                IUndoable udoable = document as IUndoable;
                if (udoable != null)
                {
                    return udoable.UndoManager;
                }
                document = document.ParentDocument;
            }
            return null;
        }

        /// <summary>
        /// Only records the new state; no event is raised, so callers must poll State to see
        /// transitions.
        /// </summary>
        void ChangeState(FrameworkState newState)
        {
            _state = newState;
        }

        /// <summary>
        /// Gets the application framework's user manager.
        /// </summary>
        public UserManager UserManager
        {
            get { return _userManager; }
        }

        /// <summary>
        /// Gets the application framework's module manager.
        /// </summary>
        public ModuleManager ModuleManager
        {
            get { return _moduleManager; }
        }

        /// <summary>
        /// Gets the list of active database setups.
        /// </summary>
        public IDictionary<string, DatabaseSetup> DatabaseList
        {
            get { return _databaseList; }
        }

        /// <summary>
        /// Gets the application framework's localizatoin manager.
        /// </summary>
        public ILocalizationManager LocalizationManager
        {
            get { return _localizationManager; }
        }

        /// <summary>
        /// Gets the current state of the application framework.
        /// </summary>
        public FrameworkState State
        {
            get { return _state; }
        }

        /// <summary>
        /// Gets or sets the application title.
        /// </summary>
        public string ApplicationTitle
        {
            get { return _appTitle; }
            set { _appTitle = value; }
        }

        /// <summary>
        /// Gets or sets the application name.
        /// </summary>
        public string ApplicationName
        {
            get { return _appName; }
            set { _appName = value; }
        }

        /// <summary>
        /// Gets or sets the application version string.
        /// </summary>
        public string ApplicationVersion
        {
            get { return _appVersion; }
            set { _appVersion = value; }
        }

        /// <summary>
        /// Gets or sets the name of the company that develops the application.
        /// </summary>
        public string CompanyName {
            get { return _companyName; }
            set { _companyName = value; }
        }

        /// <summary>
        /// Gets or sets the application icon.
        /// </summary>
        public Icon ApplicationIcon
        {
            get { return _appIcon; }
            set { _appIcon = value; }
        }

        /// <summary>
        /// Gets the UI thread for which the application framework was initialized.
        /// </summary>
        public Thread UIThread
        {
            get { return _uiThread; }
        }

        /// <summary>
        /// Gets the synchronization context of the UI thread.
        /// </summary>
        public SynchronizationContext UISynchronizationContext
        {
            get { return _uiSynchronizationContext; }
        }

        /// <summary>
        /// Gets the queue of start-up initialization tasks.
        /// </summary>
        public TaskQueue InitializationTasks
        {
            get { return _initializationTasks; }
        }

        /// <summary>
        /// Gets the queue of tear-down finalization tasks.
        /// </summary>
        public TaskQueue FinalizationTasks
        {
            get { return _finalizationTasks; }
        }

        /// <summary>
        /// Gets or sets the user interface framework.
        /// </summary>
        public BaseFace Face
        {
            get { return _face; }
            set { _face = value; }
        }

        /// <summary>
        /// Gets the document manager.
        /// </summary>
        public DocumentManager DocumentManager
        {
            get { return _documentManager; }
        }

        /// <summary>
        /// Gets the command manager.
        /// </summary>
        public CommandManager CommandManager
        {
            get { return _commandManager; }
        }

        /// <summary>
        /// Gets the undo manager currently in use by the application.
        /// </summary>
        public UndoManager UndoManager
        {
            // Follows the active document, so the returned instance can change whenever the active
            // document changes.
            get { return _currentUndoManager; }
        }

        /// <summary>
        /// Gets the configuration manager.
        /// </summary>
        public ConfigurationManager ConfigurationManager
        {
            get { return _configurationManager; }
        }

        /// <summary>
        /// Gets or sets the <see cref="ISplashScreen"/> instance associated with this framework instance.
        /// </summary>
        public ISplashScreen SplashScreen
        {
            get { return _splashScreen; }
            set { _splashScreen = value; }
        }
        #endregion

        #region Exit

        /// <summary>
        /// Exit raises Exiting first, so handlers can veto before anything is stopped.
        /// </summary>
        public void Exit()
        {
            CancelEventArgs cancelArgs = new CancelEventArgs(false);
            OnExiting(cancelArgs);
            if (cancelArgs.Cancel)
            {
                // A vetoed exit surfaces as an exception, so callers of Exit must catch
                // OperationCanceledException to treat a cancel as normal.
                throw new OperationCanceledException(Messages.Application_ExitCanceled);
            }
            // Modules are stopped before the face exits, so they shut down while the user
            // interface still exists.
            _moduleManager.StopModules();
            _face.Exit();
        }
        #endregion

        #region Events

        /// <summary>
        /// Occurs after the application framework has been successfully initialized.
        /// </summary>
        public event EventHandler Started;

        /// <summary>
        /// Occurs before the application framework is terminated. The event handler may cancel the exit.
        /// </summary>
        public event CancelEventHandler Exiting;

        /// <summary>
        /// Occurs after the application framework has stopped.
        /// </summary>
        public event EventHandler Exited;
        #endregion

        #region Telemetry
        public TelemetryManager Telemetry
        {
            get { return _telemetry; }
        }
        #endregion

        public string HelpUrl { get; set; }

        #region Dispose

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_databaseList != null)
                {
                    _databaseList = null;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Run

        /// <summary>
        /// Runs the application framework.
        /// </summary>
        public void Run()
        {
            // A host may call Initialize itself beforehand (for example to inspect the managers),
            // in which case it is not repeated here.
            if (_state == FrameworkState.Uninitialized) Initialize();
            ChangeState(FrameworkState.Starting);

            // Runs after Initialize because the application name used for the connection strings
            // is filled in by InitializeProduct.
            SetDbNames();

            _configurationManager.LoadAll();

            // Captured here, on the thread calling Run, so later background work can post back to
            // it, as AutoLogonFailed does.
            _uiSynchronizationContext = SynchronizationContext.Current;
                                                     
            _moduleManager.RunModules();

            //Handle command-line arguments
            string[] commandLineArgsWithAppName = Environment.GetCommandLineArgs();
            // Element 0 is the program path, so index 1 is the first real argument; it is treated
            // as a document only if it names an existing file.
            if (commandLineArgsWithAppName.Length > 1 && File.Exists(commandLineArgsWithAppName[1]))
            {
                try
                {
                    // The document is opened before the startup module is activated, and a failure
                    // to open it does not stop start-up.
                    _documentManager.OpenDocument(commandLineArgsWithAppName[1]);
                }
                catch
                {
                    //Trap and continue if file at startup cannot be opened.
                }
            }

            _moduleManager.ActivateStartupModule();

            // Telemetry is set up after Initialize has settled the application name and title,
            // which it copies into the telemetry manager.
            InitializeTelemetry();
            _telemetry.StartServers();
            _initializationTasks.Start();
            ChangeState(FrameworkState.Running);
            // The state is Running before the face takes over, so code reached from the user
            // interface sees Running.
            _face.Run();
            // Finalization tasks, saving all configuration and Exited run only after Face.Run
            // returns.
            _finalizationTasks.Start();
            _configurationManager.SaveAll();
            OnExited();
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Initializes the framework.
        /// </summary>
        public void Initialize()
        {
            // Get configuration settings

            AppFrameworkSectionGroup config = AppFrameworkSectionGroup.GetGroup();
            // The framework's configuration section group is required; without it initialization
            // stops with a configuration error.
            if (config == null)
            {
                throw new ConfigurationErrorsException(Messages.AppFramework_ConfigNotFound);
            }

            
            // Applied first so that Messages and the thread culture are set before any localized
            // text is used in the steps below.
            SetLocalization();

            // A telemetry configuration failure is only logged, so the application still starts
            // without it.
            try
            {
                _telemetry.Configure();
            }
            catch (Exception x)
            {
                _log.Error(Messages.AppFramework_TelemetryInitFail, x);
            }

            // A startup module chosen by the host in code takes precedence over the one named in
            // configuration.
            if (_moduleManager.StartupModuleName == null && !string.IsNullOrEmpty(config.ModulesSection.StartupModule))
            {
                _moduleManager.StartupModuleName = config.ModulesSection.StartupModule;
            }

            ConfigModuleLocator configModuleLocator = new ConfigModuleLocator(_moduleManager, config.ModulesSection.Modules);
            _moduleManager.RegisterLocator(configModuleLocator);


            bool enablePatriot = false;

            string patriotAlias = PatriotSetup.DatabaseAlias;

            DatabaseSetup patriotDBSetup = null;
            // Patriot support is enabled only when an alias is set and that alias exists in the
            // configured database list; otherwise both the Patriot locator and provider are
            // skipped.
            if (!string.IsNullOrEmpty(patriotAlias))
            {
                if (_databaseList.TryGetValue(patriotAlias, out patriotDBSetup))
                {
                    PatriotSetup.CreateInstance(_databaseList);
                    _moduleManager.RegisterLocator(new PatriotModuleLocator(this));
                    PatriotSetup.Instance.Initialize();
                    enablePatriot = true;
                }
            }


            SecuritySectionGroup securityGroup = SecuritySectionGroup.GetGroup();

            if (securityGroup != null)
            {
                AuthenticationSection authInfo = securityGroup.AuthenticationSection;
                if (authInfo != null)
                {
                    // The configured type name is resolved with throwOnError set, so a wrong name
                    // throws TypeLoadException instead of returning null.
                    Type authenticationProviderType = Type.GetType(authInfo.Type, true);
                    // The provider type must offer a public constructor taking a single
                    // IAppFramework, and it must implement IAuthenticationProvider for the cast
                    // below.
                    System.Reflection.ConstructorInfo ctor = authenticationProviderType.GetConstructor(new Type[] { typeof(IAppFramework) });
                    object authenticationProvider = ctor.Invoke(new object[] { this });
                    ConfigurationHelper.Configure(authenticationProvider, authInfo.Parameters);
                    _userManager.RegisterAuthenticationProvider((IAuthenticationProvider)authenticationProvider);
                }
            }

            // The Patriot provider is only a fallback, used when Patriot is enabled and no
            // provider was configured in the security section.
            if (enablePatriot && !_userManager.IsAuthenticationProviderInstalled)
            {
                _userManager.RegisterAuthenticationProvider(new PatriotAuthenticationProvider(this));
            }


            // Product data is filled in before the face is created, so the face can read the
            // title, name and version during its own initialization.
            InitializeProduct();
            _moduleManager.Initialize();
            _commandManager.Initialize();
            _documentManager.Initialize();
            InitializeFace();


            // Modules are configured last, after the command manager, document manager and face
            // exist.
            _moduleManager.ConfigureModules();
            ChangeState(FrameworkState.Initialized);
        }

        static void InitializeLogger()
        {
            // Keeps any log4net configuration the host already loaded; otherwise
            // XmlConfigurator.Configure() reads it from the application configuration file.
            if (!LogManager.GetRepository().Configured)
            {
                XmlConfigurator.Configure();
            }
        }

        void InitializeFace()
        {
            // A face assigned by the host before initialization is used as is; only without one is
            // the type named in configuration created.
            if (_face == null)
            {
                FaceSection faceInfo = AppFrameworkSectionGroup.GetGroup().FaceSection;
                // The type must have a public parameterless constructor and derive from BaseFace,
                // or creation or the cast throws.
                Type type = Type.GetType(faceInfo.Type, true);
                object o = Activator.CreateInstance(type);
                _face = (BaseFace)o;
            }

            // Initialization runs for both host-supplied and configured faces.
            _face.Initialize(this);

            if (_face.Ribbon != null)
            {
                _face.Ribbon.ApplicationMenu.Title = Messages.Ribbon_AppMenuTitle;
                _face.Ribbon.ApplicationMenu.KeyTip = Messages.Ribbon_AppMenuKeyTip;
            }

            ContextMenuService ctxMenuService = new ContextMenuService(this);
            // RegisterService uses Dictionary.Add, so a second call here would throw
            // ArgumentException for the already registered IContextMenuService.
            RegisterService(typeof(IContextMenuService), ctxMenuService);
        }

        /// <summary>
        /// Fills in title, name, company and version only where the host left them null, using
        /// attributes of the entry assembly.
        /// </summary>
        void InitializeProduct()
        {
            Assembly assembly = Assembly.GetEntryAssembly();

            AssemblyProductAttribute productInfo = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));

            string product = null;
            // An empty product string counts as missing, so the title attribute is tried next.
            if (productInfo != null && productInfo.Product != null && productInfo.Product.Length > 0)
            {
                product = productInfo.Product;
            }

            if (product == null)
            {
                AssemblyTitleAttribute titleInfo = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute));
                if (titleInfo != null && titleInfo.Title != null && titleInfo.Title.Length > 0)
                {
                    product = titleInfo.Title;
                }
            }

            // When neither attribute gives a value, title and name stay null unless the host set
            // them.
            if (product != null)
            {
                if (_appTitle == null) { _appTitle = product; }
                if (_appName == null) { _appName = product; }
            }

            // Falls back to a fixed company name when the host gave none.
            if (_companyName == null) { _companyName = "draraLix"; }

            if (_appVersion == null)
            {
                Version version = assembly.GetName().Version;
                if (version.Major == 0) {
                    _appVersion = string.Empty;
                } else {
                    _appVersion = version.Major.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }
        }

        private void InitializeTelemetry()
        {
            _telemetry.ApplicationName = _appName;
            _telemetry.ApplicationTitle = _appTitle;

            // The process, entry assembly and module nodes are added only when telemetry is
            // enabled; the appender wiring below runs either way.
            if (_telemetry.IsEnabled)
            {
                _telemetry.AppendNode(new ProcessNode("CurrentProcess"));
                _telemetry.AppendNode(new AssemblyNode(Assembly.GetEntryAssembly(), "EntryAssembly"));
                _telemetry.AppendNode(_moduleManager.TelemetryNode);
            }
            // Every log4net repository is scanned so that each TelemetryTriggerAppender, wherever
            // it is configured, reports to this framework's telemetry manager.
            var repos = LogManager.GetAllRepositories();
            if (repos != null)
            {
                for (var i = 0; i < repos.Length; i++)
                {
                    var appenders = repos[i].GetAppenders();
                    if (appenders != null)
                    {
                        for (var j = 0; j < appenders.Length; j++)
                        {
                            TelemetryTriggerAppender tta = appenders[j] as TelemetryTriggerAppender;
                            if (tta != null)
                            {
                                tta.TelemetryManager = _telemetry;
                            }
                        }
                    }
                }
            }
        }



        private void CheckAutoLogon()
        {
            // Auto-logon is tried only when an authentication provider is installed and the option
            // is not Disabled.
            if (_userManager.IsAuthenticationProviderInstalled && _userManager.AutoLogonOption != AutoLogonOption.Disabled)
            {
                UserCredentials creds;
                try
                {
                    // An error while reading stored credentials is logged as missing credentials
                    // and handled like a failed logon.
                    creds = _configurationManager.GetAutoLogonCredentials();
                }
                catch (Exception e)
                {
                    _log.Info(Messages.AppFramework_AutoLogonNoCredentials, e);
                    AutoLogonFailed();
                    return;
                }
                // Both user name and password must be present; either one being null counts as a
                // failure.
                if (creds.UserName != null && creds.Password != null)
                {
                    _log.InfoFormat(Messages.AppFramework_AutoLogonBegin, creds.UserName);
                    // The return value is not used, so the outcome of the logon is not handled in
                    // this method.
                    _userManager.AutoLogonAsync(creds.UserName, creds.Password);
                }
                else
                {
                    _log.Info(Messages.AppFramework_AutoLogonNoCredentials);
                    AutoLogonFailed();
                }
            }
        }

        internal void UserManager_AutoLogonSucceeded()
        {
            _log.Debug(Messages.AppFramework_AutoLogonSucceeded);
        }

        internal void UserManager_AutoLogonFailed()
        {
            _log.Error(Messages.AppFramework_AutoLogonFailure);
            AutoLogonFailed();
        }

        /// <summary>
        /// Only the Interactive option leads to a logon prompt; for any other option a failed
        /// auto-logon stays silent apart from logging.
        /// </summary>
        private void AutoLogonFailed()
        {
            // Show logon dialog
            if (_userManager.AutoLogonOption == AutoLogonOption.Interactive)
            {
                // The null check skips the prompt when no command for this name is returned.
                ICommand logonCmd = _commandManager.Commands["User.Logon"];
                if (logonCmd != null)
                {
                    // Runs the command directly on the UI thread; from any other thread it is
                    // posted to the UI context, which returns without waiting for it.
                    if (Thread.CurrentThread == UIThread)
                    {
                        logonCmd.Execute();
                    }
                    else
                    {
                        UISynchronizationContext.Post(o => logonCmd.Execute(), null);
                    }
                }
            }
        }

        /// <summary>
        /// Sets database names with the application name.
        /// </summary>
        public void SetDbNames()
        {
            // Tags each connection with the application name, so sessions can be told apart on the
            // database server.
            foreach (KeyValuePair<string,DatabaseSetup> kvp in _databaseList)
            {
                // A failure on one setup is ignored so the remaining setups are still updated.
                try
                {
                    kvp.Value.ConnectionString["Application Name"] = _appName;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Sets the current thread's culture according to the application configuration.
        /// </summary>
        public static void SetLocalization()
        {
            AppFrameworkSectionGroup group = AppFrameworkSectionGroup.GetGroup();
            if (group != null)
            {
                // Nothing changes when the section is missing or names no culture; the thread
                // keeps its existing culture.
                LocalizationSection localization = group.Sections["localization"] as LocalizationSection;
                if (localization != null && !string.IsNullOrEmpty(localization.Culture))
                {
                    try
                    {
                        // Throws CultureNotFoundException for an unknown name, which is caught
                        // below before any culture has been changed.
                        var cultureInfo = new System.Globalization.CultureInfo(localization.Culture);
                        // Only the calling thread is affected; other threads keep their own
                        // culture.
                        System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
                        System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
                        // The exception manager and the resource class are given the same culture,
                        // so their messages match the UI language.
                        if (ExceptionManager.IsInitialized)
                        {
                            ExceptionManager.Instance.ApplicationCulture = cultureInfo;
                        }
                        Messages.Culture = cultureInfo;
                    }
                    catch (System.Globalization.CultureNotFoundException ex)
                    {
                        // The culture name is put into the logged message, so the unknown name is
                        // visible in the log.
                        _log.Error(
                            string.Format(
                                System.Globalization.CultureInfo.CurrentCulture,
                                Messages.AppFramework_SetLocalizationFailed,
                                localization.Culture), ex);
                    }
                }
            }
        }

        /// <summary>
        /// Occurs after the application framework has been successfully initialized.
        /// </summary>
        internal void OnStarted()
        {
            // An auto-logon error is only logged, so Started handlers still run.
            try
            {
                CheckAutoLogon();
            }
            catch (Exception x)
            {
                _log.Error(Messages.AppFramework_AutoLogonFailure, x);
            }
            // Copying the delegate first means that a handler removed by another thread between
            // the null check and the call does not cause a null call.
            EventHandler h = Started;
            if (h != null)
            {
                h(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs before the application framework is terminated.
        /// </summary>
        void OnExiting(CancelEventArgs args)
        {
            CancelEventHandler h = Exiting;
            if (h != null)
            {
                // Handlers share the same args object, so any of them can set Cancel, and Exit
                // reads it after they return.
                h(this, args);
            }
        }

        /// <summary>
        /// Occurs after the application framework has stopped.
        /// </summary>
        void OnExited()
        {
            EventHandler h = Exited;
            if (h != null)
            {
                h(this, EventArgs.Empty);
            }
        }
        #endregion

        #region IServiceProvider Members

        /// <summary>
        /// Gets the service object of the specified type.
        /// </summary>
        /// <param name="serviceType">An object that specifies the type of service object to get. </param>
        /// <returns>A service object of type serviceType.-or- null if no service object of type serviceType exists.</returns>
        public object GetService(Type serviceType)
        {
            object service;
            // TryGetValue leaves service null when the type is not registered, so a missing
            // service returns null rather than throwing.
            _services.TryGetValue(serviceType, out service);
            return service;
        }

        #endregion

        #region IServiceRegistry

        public void RegisterService(Type type, object service)
        {
            // Each type can be registered only once; a second registration throws
            // ArgumentException until the type is unregistered.
            _services.Add(type, service);
        }

        public void UnregisterService(Type type)
        {
            // Removing a type that is not registered does nothing.
            _services.Remove(type);
        }
        #endregion
    }


    public static class AppFrameworkExtensions
    {
        public static T GetService<T>(this IAppFramework appFramework)
        {
            IServiceProvider svcProvider = appFramework;
            // A missing service gives null for a reference type T; for a value type T, unboxing
            // that null throws.
            return (T)svcProvider.GetService(typeof(T));
        }
    }
}
