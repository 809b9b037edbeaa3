using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;

using log4net;

using draraLix.Telemetry;
using draraLix.Telemetry.Nodes;
using draraLix.ApplicationFramework4.Resources;

namespace draraLix.ApplicationFramework4.Modules
{
    /// <summary>
    /// The ModuleManager provides functionality for loading, unloading and maintaining
    /// IModule objects.
    /// </summary>
    public class ModuleManager : ITelemetryProvider
    {
        private List<IModuleLocator> _locators;
        private string _startupModuleName;
        private ModuleCollection _modules;
        private object _moduleListLock;
        private IModule _activeModule;
        private IAppFramework _appFramework;
        private VoidNode _telemetryRoot;
        private ILog _log = LogManager.GetLogger(typeof(ModuleManager));

        /// <summary>
        /// Gets or sets the name of the module that is started at framework start up.
        /// </summary>
        public string StartupModuleName
        {
            get { return _startupModuleName; }
            set { _startupModuleName = value; }
        }

        /// <summary>
        /// Gets collection of modules, if any, currently loaded in the system.
        /// </summary>
        public ModuleCollection Modules
        {
            get { return _modules; }
        }

        /// <summary>
        /// Gets the currently active module in the application.
        /// </summary>
        public IModule ActiveModule
        {
            get { return _activeModule; }
        }

        /// <summary>
        /// Gets the TelemetryNode object associated with the ModuleManager.
        /// </summary>
        public ITelemetryNode TelemetryNode
        {
            get
            {
                if (_telemetryRoot == null)
                {
                    _telemetryRoot = new VoidNode(Messages.ModuleManager_TelemetryRootTitle, "Modules");
                }

                return _telemetryRoot;
            }
        }

        /// <summary>
        /// Initializes a new instance of the ModuleManager class.
        /// </summary>
        /// <param name="appFramework"></param>
        public ModuleManager(IAppFramework appFramework)
        {
            _appFramework = appFramework;
            _locators = new List<IModuleLocator>();
            _modules = new ModuleCollection();
            _moduleListLock = new object();
        }

        internal void Initialize()
        {
            LoadModules();
        }

        private void LoadModules()
        {
            // Do everything in module locators
            foreach (IModuleLocator locator in _locators)
            {
                locator.Locate();
            }
        }

        internal void ConfigureModules()
        {
            foreach (IModule module in _modules)
            {
                if (module.State == ModuleState.Initialized)
                {
                    module.Configure();
                }
            }
        }

        internal void RunModules()
        {
            // Start modules that need starting
            foreach (IModule module in _modules)
            {
                if ((module.State == ModuleState.Configured) && (module.Info.StartMode == StartMode.StartImmediately))
                {
                    try
                    {
                        module.Run();
                    }
                    catch (Exception ex)
                    {
                        _log.Error(string.Format(Messages.ModuleManager_RunFailed, module.Name), ex);

                        if (module.Info.ErrorControl == ErrorControl.Abort)
                        {
                            throw;
                        }
                    }
                }
            }
        }

        internal void StopModules()
        {
            // Stop modules that are running
            foreach (IModule module in _modules)
            {
                if (module.State == ModuleState.Running)
                {
                    module.Stop();
                }
            }
        }

        internal void ActivateStartupModule()
        {
            if (_startupModuleName != null)
            {
                IModule startupModule = _modules.Contains(_startupModuleName) ? _modules[_startupModuleName] : null;
                if (startupModule != null)
                {
                    startupModule.Activate();
                }
            }
        }

        /// <summary>
        /// Loads the module pointed to by the given IModule info interface.
        /// It is assumed that the module information interface has been
        /// initialized with the correct information - closer checking is 
        /// done by the CreateModule method performed by the Load method.
        /// </summary>
        /// <param name="info">Pointer to IModuleInfo interface.</param>
        public void Load(IModuleInfo info)
        {
            if (info.StartMode == StartMode.StartImmediately)
            {
                IModule module = CreateModule(info);
                if (module != null)
                {
                    AddModule(module);

                    // If framework is already running, finalize startup immediately
                    FrameworkState frameworkState = _appFramework.State;
                    if ((frameworkState != FrameworkState.Uninitialized) && (frameworkState != FrameworkState.Initialized))
                    {
                        module.Configure();
                        module.Run();
                    }
                }
            }
            else if (info.StartMode == StartMode.StartOnRequest)
            {
                // Only record the module information in this case
                AddModule(new UninitializedModuleProxy(this, info));
                _log.InfoFormat(Messages.ModuleManager_ModuleAddedInfo1, info.Name);
            }
        }

        private IModule CreateModule(IModuleInfo info)
        {
            Type activatorType = Type.GetType(info.ActivatorClass, true, false);
            ConstructorInfo constructor = activatorType.GetConstructor(Type.EmptyTypes);
            object activatorObject = constructor.Invoke(null);
            if (activatorObject != null)
            {
                if (activatorObject is IModule)
                {
                    IModule module = (IModule)activatorObject;

                    try
                    {
                        module.Initialize(info, _appFramework);

                        module.Activating += ModuleActivating_EventHandler;
                        module.Activated += ModuleActivated_EventHandler;
                        module.Deactivated += ModuleDeactivated_EventHandler;
                    }
                    catch (Exception e)
                    {
                        _log.Error(e.Message);
                        _log.ErrorFormat(Messages.ModuleManager_ModulCouldNotBeInitialized, info.Name);

                        if (info.ErrorControl == ErrorControl.Abort)
                        {
                            throw;
                        }

                        return null;
                    }

                    _log.InfoFormat(Messages.ModuleManager_ModuleAddedInfo2, info.Name);
                    return module;
                }
                else
                {
                    _log.Error(Messages.ModuleManager_ObjectIsNotIModule);
                }
            }
            else
            {
                _log.Error(Messages.ModuleManager_CouldNotCreateObjectFromClassName);
            }

            return null;
        }

        /// <summary>
        /// Creates a fully initialized module object, if one is defined by the module
        /// name given.
        /// </summary>
        /// <param name="name">String name of module to create and initialize.</param>
        /// <returns>If exists, returns IModule interface pointer to module.</returns>
        internal IModule EnsureModuleLoaded(string name)
        {
            IModule module = null;

            lock (_moduleListLock)
            {
                int module_index = _modules.GetItemIndexUnsafe(name);
                if (module_index >= 0)
                {
                    module = _modules[module_index];
                    UninitializedModuleProxy moduleProxy = module as UninitializedModuleProxy;
                    if (moduleProxy != null)
                    {
                        // Load Module
                        module = CreateModule(moduleProxy.Info);
                        if (module != null)
                        {
                            _modules[module_index] = module;

                            // Once the framework has started, a module loaded on request is
                            // configured and run like one loaded by Load at that time.
                            FrameworkState frameworkState = _appFramework.State;
                            if ((frameworkState != FrameworkState.Uninitialized) && (frameworkState != FrameworkState.Initialized))
                            {
                                module.Configure();
                                module.Run();
                            }
                        }
                    }
                }
            }

            if (module == null)
            {
                throw new KeyNotFoundException(string.Format(Messages.ModuleManager_ModuleNotFound, name));
            }

            return module;
        }

        private void AddModule(IModule module)
        {
            _modules.Add(module);

            OnModuleLoaded(new ModuleEventArgs(module));
        }

        /// <summary>
        /// Registers the given module locator with the module manager.
        /// </summary>
        /// <param name="locator">Pointer to IModuleLocator intreface.</param>
        public void RegisterLocator(IModuleLocator locator)
        {
            _locators.Add(locator);
        }

        /// <summary>
        /// Raised when module has been successfully loaded. This does not mean the
        /// module is configured or running. 
        /// </summary>
        public event EventHandler<ModuleEventArgs> ModuleLoaded;
        private void OnModuleLoaded(ModuleEventArgs args)
        {
            if (ModuleLoaded != null)
            {
                ModuleLoaded(this, args);
            }
        }

        /// <summary>
        /// Raised when a module's view is made active.
        /// </summary>
        public event EventHandler<ModuleEventArgs> ModuleActivated;
        private void OnModuleActivated(ModuleEventArgs args)
        {
            if (ModuleActivated != null)
            {
                ModuleActivated(this, args);
            }
        }

        /// <summary>
        /// Raised when a module is deactivated.
        /// </summary>
        public event EventHandler<ModuleEventArgs> ModuleDeactivated;
        private void OnModuleDeactivated(ModuleEventArgs args)
        {
            if (ModuleDeactivated != null)
            {
                ModuleDeactivated(this, args);
            }
        }
        private void ModuleActivating_EventHandler(object sender, CancelEventArgs e)
        {
            if (e.Cancel) // If activating was cancelled by module by any other manager
            {
                return; // do not change the state
            }

            if (_activeModule != null)
            {
                if (sender != _activeModule)
                {
                    _activeModule.Deactivate();
                }
            }
        }

        private void ModuleActivated_EventHandler(object sender, EventArgs e)
        {
            if (sender != _activeModule)
            {
                _activeModule = (IModule)sender;

                // Notify anyone interested of the new module
                OnModuleActivated(new ModuleEventArgs(_activeModule));
            }
        }

        private void ModuleDeactivated_EventHandler(object sender, EventArgs e)
        {
            OnModuleDeactivated(new ModuleEventArgs((IModule)sender));
            _activeModule = null;
        }
    }
}
