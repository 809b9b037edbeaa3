/*
 * Holds the quick access toolbar's command list. The list is built from the owning ribbon's
 * AppFramework, so that property must already be set when the toolbar is constructed. Merge and
 * Unmerge pass another toolbar's commands to this list.
 */
using draraLix.ApplicationFramework4.Commands;

namespace draraLix.ApplicationFramework4.Face
{
    public class RibbonQuickAccessToolbar
    {
        Ribbon _ribbon;
        CommandLinkCollection _commands;

        public CommandLinkCollection Commands
        {
            get { return _commands; }
        }

        internal void Merge(RibbonQuickAccessToolbar srcQat)
        {
            Commands.Merge(srcQat.Commands);
        }

        internal void Unmerge(RibbonQuickAccessToolbar srcQat)
        {
            Commands.Unmerge(srcQat.Commands);
        }

        public RibbonQuickAccessToolbar(Ribbon ribbon)
        {
            _ribbon = ribbon;
            _commands = new CommandLinkCollection(_ribbon.AppFramework);
        }
    }
}
