/*
 * Describes the ribbon's application menu: an abstract title, key tip and button color for the
 * concrete UI, plus a command list. Merge and Unmerge grow and shrink that list from another
 * ribbon's menu. The list is created once in the constructor from the framework passed in and is
 * never replaced.
 */
using System.Drawing;

namespace draraLix.ApplicationFramework4.Face
{
    public abstract class RibbonApplicationMenu
    {
        private CommandLinkCollection _commands;

        protected Ribbon Ribbon { get; private set; }

        public abstract string Title { get; set; }

        public abstract string KeyTip { get; set; }

        public abstract Color ButtonColor { get; set; }

        public CommandLinkCollection Commands
        {
            get { return _commands; }
        }

        internal void Merge(RibbonApplicationMenu srcMenu)
        {
            Commands.Merge(srcMenu.Commands);
        }

        internal void Unmerge(RibbonApplicationMenu srcMenu)
        {
            Commands.Unmerge(srcMenu.Commands);
        }

        public RibbonApplicationMenu(Ribbon ribbon, IAppFramework framework)
        {
            Ribbon = ribbon;
            _commands = new CommandLinkCollection(framework);
        }
    }
}
