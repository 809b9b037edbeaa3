/*
 * Carries the module an event concerns; only this class and subclasses can reassign it.
 */
using System;
using draraLix.ApplicationFramework4.Modules;

namespace draraLix.ApplicationFramework4.Modules
{
    public class ModuleEventArgs: EventArgs
    {
        public IModule Module { get; protected set; }

        public ModuleEventArgs(IModule module)
        {
            this.Module = module;
        }
    }
}
