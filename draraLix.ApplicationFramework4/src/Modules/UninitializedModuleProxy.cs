/*
 * Stands in for a module until it is needed. On first use it loads the real module by name through
 * ModuleManager.EnsureModuleLoaded and forwards every later call to it. Name and Info come from
 * the module info and never load anything. IsActive and State report inactive and Uninitialized
 * until the module is loaded. Stop, unlike the other methods, does not load: calling it first
 * throws InvalidOperationException.
 */
using System;
namespace draraLix.ApplicationFramework4.Modules
{
    sealed class UninitializedModuleProxy : IModule
    {
        ModuleManager _owner;
        IModuleInfo _moduleInfo;
        IModule _underlyingModule;

        public void Activate()
        {
            EnsureModuleLoaded();
            _underlyingModule.Activate();
        }

        public event EventHandler Activated
        {
            // Subscribing or unsubscribing loads the module, because handlers go onto the real
            // module's event and are not stored here.
            add { EnsureModuleLoaded(); _underlyingModule.Activated += value; }
            remove { EnsureModuleLoaded(); _underlyingModule.Activated -= value; }
        }

        public event EventHandler<System.ComponentModel.CancelEventArgs> Activating
        {
            add { EnsureModuleLoaded(); _underlyingModule.Activating += value; }
            remove { EnsureModuleLoaded(); _underlyingModule.Activating -= value; }
        }

        public void Deactivate()
        {
            EnsureModuleLoaded();
            _underlyingModule.Deactivate();
        }

        public event EventHandler Deactivated
        {
            add { EnsureModuleLoaded(); _underlyingModule.Deactivated += value; }
            remove { EnsureModuleLoaded(); _underlyingModule.Deactivated -= value; }
        }

        public bool IsActive { get { return _underlyingModule == null ? false : _underlyingModule.IsActive; } }

        public string Name { get { return _moduleInfo.Name; } }

        public string Title { get { EnsureModuleLoaded(); return _underlyingModule.Title; } }

        public ModuleState State { get { return _underlyingModule == null ? ModuleState.Uninitialized : _underlyingModule.State; } }

        public IModuleInfo Info { get { return _moduleInfo; } }

        public void Initialize(IModuleInfo moduleInfo, IAppFramework framework)
        {
            EnsureModuleLoaded();
            // The moduleInfo argument is passed through as given, not the proxy's own _moduleInfo.
            _underlyingModule.Initialize(moduleInfo, framework);
        }

        public void Configure()
        {
            EnsureModuleLoaded();
            _underlyingModule.Configure();
        }

        public void Run()
        {
            EnsureModuleLoaded();
            _underlyingModule.Run();
        }

        public void Stop()
        {
            if (_underlyingModule == null)
            {
                throw new InvalidOperationException();
            }

            _underlyingModule.Stop();
        }

        void EnsureModuleLoaded()
        {
            if (_underlyingModule == null)
            {
                // The result is cached, so the manager is asked only once per proxy, unless it
                // returns null.
                _underlyingModule = _owner.EnsureModuleLoaded(_moduleInfo.Name);
            }
        }

        internal UninitializedModuleProxy(ModuleManager owner, IModuleInfo moduleInfo)
        {
            _owner = owner;
            _moduleInfo = moduleInfo;
        }
    }
}
