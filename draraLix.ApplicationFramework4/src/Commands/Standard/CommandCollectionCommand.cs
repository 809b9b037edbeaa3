namespace draraLix.ApplicationFramework4.Commands.Standard
{
    /// <summary>
    /// A <see cref="ICommand" /> implementation that embeds a <see cref="CommandCollection" /> and
    /// provides it via the <see cref="ICommandCollectionCommand" /> interface.
    /// </summary>
    public class CommandCollectionCommand : StandardCommand, ICommandCollectionCommand
    {
        /// <summary>
        /// Gets a collection of commands associated to the command.
        /// </summary>
        /// <value>
        /// The commands associated to the command.
        /// </value>
        public CommandCollection Commands
        {
            // Null until AppFramework is assigned.
            get { return this._commands; }
        }

        /// <summary>
        /// Gets the <see cref="IAppFramework" /> implementations that owns the command.
        /// </summary>
        public override IAppFramework AppFramework
        {
            get { return base.AppFramework; }
            set
            {
                // The base is assigned first, and the value must not be null, since its
                // CommandManager is read straight away.
                base.AppFramework = value;
                // Every assignment creates a new, empty collection, so commands added before a
                // reassignment are dropped.
                this._commands = new CommandCollection(value.CommandManager);
            }
        }

        private CommandCollection _commands;
    }
}
