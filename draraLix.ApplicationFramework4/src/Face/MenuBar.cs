/*
 * Base for a face's menu bar. It keeps the framework and one ordered, reference-counted command
 * link collection, created over that framework at construction.
 */
using draraLix.ApplicationFramework4.Commands;

namespace draraLix.ApplicationFramework4.Face
{
    public abstract class MenuBar
    {
        #region Variables

        CommandLinkCollection _commands;
        #endregion

        public IAppFramework AppFramework { get; private set; }

        public CommandLinkCollection Commands { get { return _commands; } }

        protected MenuBar( IAppFramework appFramework )
        {
            this.AppFramework = appFramework;
            _commands = new CommandLinkCollection( this.AppFramework );
        }
    }
}
