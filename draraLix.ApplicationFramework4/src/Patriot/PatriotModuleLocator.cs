/*
 * Passes the modules listed by the PatriotSetup singleton to the framework's module manager,
 * loading only those marked IsAllowed; Locate needs PatriotSetup.Instance to exist.
 */
using draraLix.ApplicationFramework4.Configuration;
using draraLix.ApplicationFramework4.Modules;
using draraLix.Data.Common;
using log4net;

namespace draraLix.ApplicationFramework4.Patriot
{
    internal class PatriotModuleLocator : IModuleLocator
    {
        private IAppFramework _appFramework;

        private log4net.ILog _log = LogManager.GetLogger(typeof(draraLix.ApplicationFramework4.Modules.ConfigModuleLocator));

        internal PatriotModuleLocator(IAppFramework appFramework) 
        {
            _appFramework = appFramework;
        }

        /// <summary>
        /// Visits all IModuleInfo items in the Patriot database and attempts to create their types for usage.
        /// </summary>
        public void Locate()
        {
            bool isWhiteList = AppFrameworkSectionGroup.GetGroup().PatriotSection.ModuleRules.IsWhiteList;
            // The foreach casts each entry to PatriotModuleInfo; modules whose IsAllowed is false
            // are skipped without logging.
            foreach (PatriotModuleInfo module in PatriotSetup.Instance.Modules)
            {
                if (module.IsAllowed)
                {
                    _appFramework.ModuleManager.Load(module);
                }
            }
        }
    }
}
