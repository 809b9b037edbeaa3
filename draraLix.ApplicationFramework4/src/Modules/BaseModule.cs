/*
 * Base for framework modules that holds the module info and framework, exposes activation events
 * and enforces a fixed life cycle. Initialize must come first, then Configure, then Run, after
 * which Stop and Run alternate. SetModuleState throws InvalidOperationException for any other
 * step. Activation is not supported at this level: Activate and Deactivate throw, and IsActive is
 * false, until a derived class such as BaseFaceModule overrides them.
 */
using System;
using System.ComponentModel;
using System.Reflection;

using draraLix.ApplicationFramework4.Resources;

namespace draraLix.ApplicationFramework4.Modules
{
    public class BaseModule : IModule
    {
        #region Variables

        private IAppFramework _appFramework;
        private ModuleState _moduleState;
        private IModuleInfo _moduleInfo;

        #endregion

        #region Activation

        public virtual void Activate() { throw new InvalidOperationException(Messages.BaseModule_InvalidOp); }

        public event EventHandler Activated;
        protected virtual void OnActivated()
        {
            if (Activated != null)
                Activated(this, EventArgs.Empty);
        }

        public event EventHandler<CancelEventArgs> Activating;
        /// <summary>
        /// All handlers receive the same args object, so a Cancel set by any of them is visible to
        /// the caller.
        /// </summary>
        protected virtual void OnActivating(CancelEventArgs e)
        {
            if (Activating != null)
                Activating(this, e);
        }

        #endregion

        public virtual void Deactivate() { throw new InvalidOperationException(Messages.BaseModule_InvalidOp); }

        #region Deactive

        public event EventHandler Deactivated;
        protected virtual void OnDeactivated()
        {
            if (Deactivated != null)
                Deactivated(this, EventArgs.Empty);
        }

        #endregion

        public virtual bool IsActive { get { return false; } }

        /// <summary>
        /// Reads the module info, so it throws NullReferenceException before Initialize.
        /// </summary>
        public string Name { get { return _moduleInfo.Name; } }

        /// <summary>
        /// Uses the AssemblyTitle of the assembly that defines the concrete module type and falls
        /// back to Name when the attribute is missing or empty. Modules in the same assembly
        /// therefore share a title.
        /// </summary>
        public virtual string Title
        {
            get
            {
                Assembly assembly = this.GetType().Assembly;
                var atts = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(
                    assembly, typeof(AssemblyTitleAttribute));
                if (atts != null && !String.IsNullOrEmpty(atts.Title))
                    return atts.Title;
                else
                    return Name;
            }
        }

        public ModuleState State { get { return _moduleState; } }

        public IModuleInfo Info { get { return _moduleInfo; } }

        /// <summary>
        /// Must be the first life-cycle call, because a second Initialize throws once the state is
        /// no longer Uninitialized. The fields are stored before that check runs.
        /// </summary>
        public virtual void Initialize(IModuleInfo moduleInfo, IAppFramework framework)
        {
            _moduleInfo = moduleInfo;
            _appFramework = framework;

            SetModuleState(ModuleState.Initialized);
        }

        public virtual void Configure() { SetModuleState(ModuleState.Configured); }

        #region State

        /// <summary>
        /// Allows only Uninitialized to Initialized, Initialized to Configured, Configured or
        /// Stopped to Running, and Running to Stopped. Requesting Uninitialized or an unknown value
        /// throws ArgumentException. The state changes only after the check passes.
        /// </summary>
        protected void SetModuleState(ModuleState moduleState)
        {
            switch(moduleState)
            {
                case ModuleState.Initialized:
                    if(_moduleState != ModuleState.Uninitialized)
                        throw new InvalidOperationException(Messages.BaseModule_InvalidState);
                    break;

                case ModuleState.Configured:
                    if(_moduleState != ModuleState.Initialized)
                        throw new InvalidOperationException(Messages.BaseModule_InvalidState);
                    break;

                case ModuleState.Running:
                    if(_moduleState != ModuleState.Configured && _moduleState != ModuleState.Stopped)
                        throw new InvalidOperationException(Messages.BaseModule_InvalidState);
                    break;

                case ModuleState.Stopped:
                    if(_moduleState != ModuleState.Running)
                        throw new InvalidOperationException(Messages.BaseModule_InvalidState);
                    break;

                default:
                    throw new ArgumentException("moduleState");
            }

            _moduleState = moduleState;
        }

        #endregion

        /// <summary>
        /// Configures on the way when the module is only initialized, so Initialize followed by Run
        /// works. From Stopped it returns to Running without configuring again.
        /// </summary>
        public virtual void Run()
        {
            if(_moduleState == ModuleState.Initialized)
                Configure();

            SetModuleState(ModuleState.Running);
        }

        /// <summary>
        /// Valid only while Running.
        /// </summary>
        public virtual void Stop() { SetModuleState(ModuleState.Stopped); }

        protected IAppFramework AppFramework { get { return _appFramework; } }

        /// <summary>
        /// Starting Uninitialized makes Initialize the only valid first transition.
        /// </summary>
        protected BaseModule()
        {
            _moduleState = ModuleState.Uninitialized;
        }
    }
}
