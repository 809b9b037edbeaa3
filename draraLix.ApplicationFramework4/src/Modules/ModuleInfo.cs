/*
 * An immutable description of a module to load: activator class name, module name, start mode and
 * error control, all fixed at construction.
 */
namespace draraLix.ApplicationFramework4.Modules
{
    public class ModuleInfo : IModuleInfo
    {
        private string _className;
        private string _name;
        private StartMode _startMode;
        private ErrorControl _errorControl;

        public string ActivatorClass { get { return _className; } }

        public string Name { get { return _name; } }

        public StartMode StartMode { get { return _startMode; } }

        public ErrorControl ErrorControl { get { return _errorControl; } }

        public ModuleInfo(string className, string name, StartMode startMode, ErrorControl errorControl)
        {
            _className = className;
            _name = name;
            _startMode = startMode;
            _errorControl = errorControl;
        }

        /// <summary>
        /// When no error control is given, ErrorControl.Abort is used.
        /// </summary>
        public ModuleInfo(string className, string name, StartMode startMode)
            : this(className, name, startMode, ErrorControl.Abort)
        {
        }
    }
}
