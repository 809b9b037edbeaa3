/*
 * A named, ordered group of commands on a ribbon tab, with an optional dialog launcher command.
 * Its command list gets the framework through the chain owner collection → tab → tab collection →
 * ribbon, so that chain must be wired before construction. Merge and Unmerge add and remove
 * another group's commands.
 */
using draraLix.ApplicationFramework4.Commands;

namespace draraLix.ApplicationFramework4.Face
{
    public abstract class RibbonTabGroup
    {
        private RibbonTabGroupCollection _owner;
        string _name;
        ICommand _dialogLauncherCommand;
        CommandLinkCollection _commands;
        int _order;

        protected RibbonTabGroup(RibbonTabGroupCollection owner, string name, int order)
        {
            _owner = owner;
            _name = name;
            _order = order; 
            _commands = new CommandLinkCollection(_owner.Tab._owner.Ribbon.AppFramework);
        }

        public string Name { get { return _name; } }

        public abstract string Title { get; set; }

        public virtual ICommand DialogLauncherCommand { get { return _dialogLauncherCommand; } set { _dialogLauncherCommand = value; } }

        public CommandLinkCollection Commands { get { return _commands; } }

        public int Order { get { return _order; } }

        internal void Merge(RibbonTabGroup srcGroup)
        {
            Commands.Merge(srcGroup.Commands);
            // A dialog launcher that is already set is kept. Only an empty slot takes the source's
            // launcher.
            if (DialogLauncherCommand == null && srcGroup.DialogLauncherCommand != null)
            {
                DialogLauncherCommand = srcGroup.DialogLauncherCommand;
            }
        }

        internal void Unmerge(RibbonTabGroup srcGroup)
        {
            Commands.Unmerge(srcGroup.Commands);
            // The launcher is cleared only when it is the same instance the source group carries.
            if (DialogLauncherCommand == srcGroup.DialogLauncherCommand)
            {
                DialogLauncherCommand = null;
            }
        }
    }
}
