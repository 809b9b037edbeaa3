/*
 * An abstract status bar with a simple-text mode and a collection of hosted controls. The base
 * constructor calls the abstract CreateControlCollection, so an override runs before the
 * subclass's own constructor body and must not depend on fields that body sets.
 */
namespace draraLix.ApplicationFramework4.Face
{
    public abstract class StatusBar
    {
        StatusBarControlCollection _controls;

        public abstract bool SimpleMode { get; set; }

        public abstract string SimpleText { get; set; }

        public StatusBarControlCollection Controls
        {
            get { return _controls; }
        }

        protected abstract StatusBarControlCollection CreateControlCollection();

        protected IAppFramework AppFramework { get; private set; }

        protected StatusBar(IAppFramework appFramework)
        {
            AppFramework = appFramework;
            _controls = CreateControlCollection();
        }
    }
}
