/*
 * Picks a default control kind for a command from the interfaces the command implements.
 */
using draraLix.ApplicationFramework4.Commands;
using draraLix.ApplicationFramework4.Commands.Standard;

namespace draraLix.ApplicationFramework4.Face
{
    public static class CommandHelper
    {
        /// <summary>
        /// A toggle command takes precedence over everything else. Collection commands get a split
        /// button unless they are a StandardCommand without a handler, which gets a plain
        /// drop-down. All other commands get a plain button.
        /// </summary>
        public static CommandControl AutoSelectControlForCommand( ICommand command )
        {
            // select toggle
            if ( command is IToggleCommand )
                return CommandControl.ToggleButton;

            // select split or drop-down
            if ( command is ICommandCollectionCommand || command is ICommandLinkCollectionCommand )
            {
                var standardCommand = command as StandardCommand;
                if ( standardCommand == null || standardCommand.HasHandler )
                    return CommandControl.SplitButton;

                return CommandControl.DropDownButton;
            }

            return CommandControl.Button;
        }
    }
}
