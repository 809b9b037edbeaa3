using System.Collections.Generic;

namespace draraLix.Configuration {
    /// <summary>
    /// An object configured with the whole parameter dictionary at once
    /// (see <see cref="ConfigurationHelper.Configure(object, IDictionary{string, object}, log4net.ILog)"/>).
    /// </summary>
    public interface IDictionaryConfigurable {
        void Configure(IDictionary<string, object> parameters);
    }
}
