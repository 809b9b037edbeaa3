/*
 * Turns each module entry of the configuration section into a ModuleInfo and hands it to the
 * ModuleManager, in configuration order.
 */
using draraLix.ApplicationFramework4.Configuration;
using log4net;

namespace draraLix.ApplicationFramework4.Modules
{
    /// <summary>
    /// <see cref="IModuleLocator"/> based on application configuration.
    /// </summary>
    public class ConfigModuleLocator : IModuleLocator
    {
        ModuleManager _moduleManager;
        ModuleElementCollection _moduleConfigCollection;
        ILog _log = LogManager.GetLogger(typeof(ConfigModuleLocator));

        public ConfigModuleLocator(ModuleManager moduleManager, ModuleElementCollection moduleConfigCollection)
        {
            _moduleManager = moduleManager;
            _moduleConfigCollection = moduleConfigCollection;
        }

        public void Locate()
        {
            // Load runs inside the loop for each entry, so an exception thrown for one entry stops
            // the entries that follow it.
            foreach (ModuleElement moduleConfig in _moduleConfigCollection)
            {
                var moduleInfo = new ModuleInfo(moduleConfig.Type, moduleConfig.Name, moduleConfig.StartMode, moduleConfig.ErrorControl);
                _log.Debug(Resources.Messages.ConfigModuleLocator_ModuleInfoCreated);
                _moduleManager.Load(moduleInfo);
            }
        }
    }
}
