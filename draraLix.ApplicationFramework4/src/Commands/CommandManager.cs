using System.Collections.Generic;

namespace draraLix.ApplicationFramework4.Commands
{
    using draraLix.ApplicationFramework4.Commands.Standard;

    /// <summary>
    /// A command management implementation.
    /// </summary>
    public class CommandManager
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommandManager" /> class.
        /// </summary>
        /// <param name="appFramework">The <see cref="IAppFramework" /> implementations that owns the command manager.</param>
        public CommandManager(IAppFramework appFramework)
        {
            // The framework has to be stored before Initialize, which reads its UserManager.
            this._appFramework = appFramework;
            // The collection is passed this manager, which it can reach back into.
            this._commands = new CommandCollection(this);
            // Lookups are kept in registration order; GetCommandTarget searches them newest first.
            this._commandTargetLookups = new List<ICommandTargetLookup>();
        }

        /// <summary>
        /// Gets a collection of commands.
        /// </summary>
        /// <value>
        /// The commands.
        /// </value>
        public CommandCollection Commands
        {
            get { return this._commands; }
        }

        /// <summary>
        /// Gets the owner <see cref="IAppFramework" /> implementations.
        /// </summary>
        internal IAppFramework AppFramework
        {
            get { return this._appFramework; }
        }

        /// <summary>
        /// Initializes the command manager, by adding all standard commands.
        /// </summary>
        public void Initialize()
        {
            // Adding application commands
            this.Commands.Add(typeof(ApplicationExitCommand));

            // if there is a chance that a user must authenticate, add user related commands
            if (this._appFramework.UserManager.IsAuthenticationRequired)
            {
                // The toggle command is added after logon and logoff so that both exist when its
                // AppFramework is set and it resolves its inner command by name.
                this.Commands.Add(typeof(ApplicationLogonCommand));
                this.Commands.Add(typeof(ApplicationLogoffCommand));
                this.Commands.Add(typeof(ApplicationLogonToggleCommand));
            }

            // Adding clipboard commands
            this.Commands.Add(typeof(ClipboardCopyCommand));
            this.Commands.Add(typeof(ClipboardCutCommand));
            this.Commands.Add(typeof(ClipboardPasteCommand));

            // Adding edit commands
            this.Commands.Add(typeof(EditUndoCommand));
            this.Commands.Add(typeof(EditRedoCommand));
            this.Commands.Add(typeof(EditRepeatCommand));
            // This must come after redo and repeat, which it looks up by name to delegate to.
            this.Commands.Add(typeof(EditCombinedRedoRepeatCommand));

            this.Commands.Add(typeof(EditDeleteCommand));

            this.Commands.Add(typeof(EditFindCommand));

            // Adding file commands
            this.Commands.Add(typeof(FileNewCommand));
            this.Commands.Add(typeof(FileOpenCommand));

            this.Commands.Add(typeof(FileSaveCommand));
            this.Commands.Add(typeof(FileSaveAllCommand));
            this.Commands.Add(typeof(FileSaveAsCommand));

            this.Commands.Add(typeof(FilePrintCommand));

            // Adding help commands
            this.Commands.Add(typeof(HelpAboutCommand));
            this.Commands.Add(typeof(ContextHelpCommand));

            // Adding tools commands
            this.Commands.Add(typeof(ToolsOptionsCommand));
        }

        /// <summary>
        /// Gets the command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        public ICommandTarget GetCommandTarget(ICommand command)
        {
            // The search runs backwards, so the most recently added lookup, for example the
            // innermost active view, has priority over older ones.
            for (int index = this._commandTargetLookups.Count - 1; index >= 0; index -= 1)
            {
                ICommandTarget commandTarget = this._commandTargetLookups[index].LookupCommandTarget(command);
                // A lookup's answer is accepted only if the target confirms it handles this
                // command; otherwise older lookups are still tried.
                if (commandTarget != null && commandTarget.HandlesCommand(command))
                    return commandTarget;
            }

            // Null means no registered lookup offers a willing target.
            return null;
        }

        /// <summary>
        /// Adds the command target look up.
        /// </summary>
        /// <param name="lookup">The look up.</param>
        public void AddCommandTargetLookup(ICommandTargetLookup lookup)
        {
            // Duplicates are not checked, so adding the same lookup twice makes it be consulted
            // twice.
            this._commandTargetLookups.Add(lookup);
        }

        /// <summary>
        /// Removes the command target look up.
        /// </summary>
        /// <param name="lookup">The look up.</param>
        public void RemoveCommandTargetLookup(ICommandTargetLookup lookup)
        {
            // Only the first occurrence is removed.
            this._commandTargetLookups.Remove(lookup);
        }

        private CommandCollection _commands;

        private IAppFramework _appFramework;

        private List<ICommandTargetLookup> _commandTargetLookups;
    }
}
