namespace draraLix.Configuration {
    /// <summary>
    /// An object configured one parameter at a time
    /// (see <see cref="ConfigurationHelper.Configure(object, System.Collections.Generic.IDictionary{string, object}, log4net.ILog)"/>).
    /// </summary>
    public interface IParameterConfigurable {
        void SetParameter(string name, object value);
    }
}
