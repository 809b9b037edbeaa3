namespace draraLix.ApplicationFramework4.Commands.Standard
{
    /// <summary>
    /// Standard implementation of <see cref="IRibbonCommand" />, <see cref="ICommandSubstitution" /> edit commands.
    /// </summary>
    public abstract class EditCommand : StandardEmbeddedCommand
    {
        /// <summary>
        /// Gets the name of the ribbon tab.
        /// </summary>
        /// <value>
        /// The name of the ribbon tab.
        /// </value>
        public override Face.UIName RibbonTabName
        {
            get { return Face.StandardRibbonTabUIName.Home; }
        }

        /// <summary>
        /// Gets the name of the ribbon group.
        /// </summary>
        /// <value>
        /// The name of the ribbon group.
        /// </value>
        public override Face.UIName RibbonGroupName
        {
            // Untargeted edit commands work through AppFramework services such as the undo manager
            // instead of a command target.
            get { return Face.StandardRibbonGroupUIName.Edit; }
        }
    }

    /// <summary>
    /// Standard implementation of <see cref="IRibbonCommand" />, <see cref="ICommandSubstitution" /> targeted edit commands.
    /// </summary>
    public abstract class EditTargetedCommand : TargetedCommand
    {
        /// <summary>
        /// Gets the name of the ribbon tab.
        /// </summary>
        /// <value>
        /// The name of the ribbon tab.
        /// </value>
        public override Face.UIName RibbonTabName
        {
            get { return Face.StandardRibbonTabUIName.Home; }
        }

        /// <summary>
        /// Gets the name of the ribbon group.
        /// </summary>
        /// <value>
        /// The name of the ribbon group.
        /// </value>
        public override Face.UIName RibbonGroupName
        {
            get { return Face.StandardRibbonGroupUIName.Edit; }
        }

        /// <summary>
        /// Gets the <see cref="System.Resources.ResourceManager" /> of images.
        /// </summary>
        protected override System.Resources.ResourceManager ImageResources
        {
            get { return draraLix.ApplicationFramework4.Resources.Images.ResourceManager; }
        }

        /// <summary>
        /// Gets the <see cref="System.Resources.ResourceManager" /> of strings.
        /// </summary>
        protected override System.Resources.ResourceManager StringResources
        {
            get { return draraLix.ApplicationFramework4.Resources.Messages.ResourceManager; }
        }

        /// <summary>
        /// Gets a value indicating whether the command class contains an implementation for the
        /// <see cref="StandardCommand.ExecuteDefault" /> method.
        /// The <see cref="StandardCommand.Executed" /> event will be raised either way.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the command class contains an implementation for the
        /// <see cref="StandardCommand.ExecuteDefault" /> method; otherwise, <c>false</c>.
        /// </value>
        public override bool HasDefaultHandler
        {
            get { return true; }
        }

        /// <summary>
        /// Updates the command.
        /// </summary>
        /// <returns>
        /// True, if the changed was changed. False, if the changed was not changed.
        /// </returns>
        public override bool Update()
        {
            // Same order as the clipboard commands: the generic target update first, then the
            // edit-specific check overrides it.
            bool wasEnabled = this.Enabled;
            bool result = base.Update();

            if (this.IsRoutingSubstituted)
            {
                this.SetEnabled(base.Enabled);
                return result;
            }

            ISupportsEditOperations editTarget = this.Target as ISupportsEditOperations;

            if (editTarget != null)
            {
                // For edit targets, enabled state comes from CanDoEditOperation instead of
                // UpdateCommand.
                this.SetEnabled(this.CanDoEditOperation(editTarget));
                return this.Enabled != wasEnabled;
            }
            else
                return base.Update() || result;
        }

        /// <summary>
        /// The default method that is executed if no <see cref="StandardCommand.Executed" /> event is subscribed.
        /// </summary>
        public override void ExecuteDefault()
        {
            ISupportsEditOperations editTarget = this.Target as ISupportsEditOperations;

            // Edit targets are called directly, without the enabled gate used by the base
            // ExecuteDefault.
            if (editTarget != null)
                this.DoEditOperation(editTarget);
            else
                base.ExecuteDefault();
        }

        /// <summary>
        /// Determines whether "can do edit operation" to the specified edit target.
        /// </summary>
        /// <param name="targetToEdit">The edit target.</param>
        /// <returns>
        /// true, if "can do edit operation" to the specified edit target; otherwise, false.
        /// </returns>
        protected abstract bool CanDoEditOperation(ISupportsEditOperations targetToEdit);

        /// <summary>
        /// Does the edit operation with the edit target.
        /// </summary>
        /// <param name="targetToEdit">The edit target.</param>
        protected abstract void DoEditOperation(ISupportsEditOperations targetToEdit);
    }

    /// <summary>
    /// Standard implementation of <see cref="IRibbonCommand" />, <see cref="ICommandSubstitution" /> edit undo commands.
    /// </summary>
    public class EditUndoCommand : EditCommand
    {
        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        /// <value>
        /// The name of the command.
        /// </value>
        /// <remarks>
        /// The command name must be unique within <see cref="IAppFramework" /> implementations that owns the command.
        /// </remarks>
        public override string Name
        {
            get { return "Edit.Undo"; }
        }

        /// <summary>
        /// Gets the text of the ToolTip of a command.
        /// </summary>
        /// <value>
        /// The text of the ToolTip.
        /// </value>
        /// <remarks>
        /// This property is optional. If not set, <see cref="StandardCommand.Title" /> will be used instead.
        /// </remarks>
        public override string ToolTip
        {
            get
            {
                // The tooltip shows the title of the action to be undone; with no undo manager it
                // is null.
                if (this.AppFramework.UndoManager != null)
                    return this.AppFramework.UndoManager.LastUndoTitle;
                return null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the command is currently enabled.
        /// </summary>
        /// <value>
        /// true, if the command is enabled. false, if the command is disabled.
        /// </value>
        public override bool Enabled
        {
            get
            {
                // Having no undo manager disables the command instead of throwing.
                if (this.AppFramework.UndoManager == null)
                    return false;
                // This ignores DisableIfNoHandler and the substitution state; only the undo
                // manager decides.
                return this.AppFramework.UndoManager.CanUndo;
            }
        }

        /// <summary>
        /// The default method that is executed if no <see cref="StandardCommand.Executed" /> event is subscribed.
        /// </summary>
        public override void ExecuteDefault()
        {
            if (this.AppFramework.UndoManager != null)
                this.AppFramework.UndoManager.Undo(1);
        }
    }

    /// <summary>
    /// Standard implementation of <see cref="IRibbonCommand" />, <see cref="ICommandSubstitution" /> edit redo commands.
    /// </summary>
    public class EditRedoCommand : EditCommand
    {
        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        /// <value>
        /// The name of the command.
        /// </value>
        /// <remarks>
        /// The command name must be unique within <see cref="IAppFramework" /> implementations that owns the command.
        /// </remarks>
        public override string Name
        {
            get { return "Edit.Redo"; }
        }

        /// <summary>
        /// Gets the text of the ToolTip of a command.
        /// </summary>
        /// <value>
        /// The text of the ToolTip.
        /// </value>
        /// <remarks>
        /// This property is optional. If not set, <see cref="StandardCommand.Title" /> will be used instead.
        /// </remarks>
        public override string ToolTip
        {
            get
            {
                if (this.AppFramework.UndoManager != null)
                    return this.AppFramework.UndoManager.LastRedoTitle;
                return null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the command is currently enabled.
        /// </summary>
        /// <value>
        /// true, if the command is enabled. false, if the command is disabled.
        /// </value>
        public override bool Enabled
        {
            get
            {
                if (this.AppFramework.UndoManager == null)
                    return false;
                return this.AppFramework.UndoManager.CanRedo;
            }
        }

        /// <summary>
        /// The default method that is executed if no <see cref="StandardCommand.Executed" /> event is subscribed.
        /// </summary>
        public override void ExecuteDefault()
        {
            if (this.AppFramework.UndoManager != null)
                this.AppFramework.UndoManager.Redo(1);
        }
    }

    /// <summary>
    /// Standard implementation of <see cref="IRibbonCommand" />, <see cref="ICommandSubstitution" /> edit repeat commands.
    /// </summary>
    public class EditRepeatCommand : EditCommand
    {
        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        /// <value>
        /// The name of the command.
        /// </value>
        /// <remarks>
        /// The command name must be unique within <see cref="IAppFramework" /> implementations that owns the command.
        /// </remarks>
        public override string Name
        {
            get { return "Edit.Repeat"; }
        }

        /// <summary>
        /// Gets the text of the ToolTip of a command.
        /// </summary>
        /// <value>
        /// The text of the ToolTip.
        /// </value>
        /// <remarks>
        /// This property is optional. If not set, <see cref="StandardCommand.Title" /> will be used instead.
        /// </remarks>
        public override string ToolTip
        {
            get
            {
                if (this.AppFramework.UndoManager != null)
                    return this.AppFramework.UndoManager.RepeatTitle;
                return null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the command is currently enabled.
        /// </summary>
        /// <value>
        /// true, if the command is enabled. false, if the command is disabled.
        /// </value>
        public override bool Enabled
        {
            get
            {
                if (this.AppFramework.UndoManager == null)
                    return false;
                return this.AppFramework.UndoManager.CanRepeat;
            }
        }

        /// <summary>
        /// The default method that is executed if no <see cref="StandardCommand.Executed" /> event is subscribed.
        /// </summary>
        public override void ExecuteDefault()
        {
            if (this.AppFramework.UndoManager != null)
                this.AppFramework.UndoManager.Repeat();
        }
    }

    /// <summary>
    /// Standard implementation of <see cref="IRibbonCommand" />, <see cref="ICommandSubstitution" /> edit redo or repeat commands.
    /// </summary>
    public class EditCombinedRedoRepeatCommand : EditCommand
    {
        private CommandCollection _commands;

        private CommandCollection Commands
        {
            get
            {
                // The collection is cached on first use, so AppFramework must already be set then,
                // and a later framework change is not seen.
                if (this._commands == null)
                    this._commands = this.AppFramework.CommandManager.Commands;

                return this._commands;
            }
        }

        private IVisualCommand CurrentCommand
        {
            get
            {
                // Redo has priority: when it is enabled this command acts as redo, otherwise it
                // acts as repeat even if repeat is disabled.
                ICommand command = this.Commands["Edit.Redo"];
                // Redo's Enabled, not Update, is consulted, which for EditRedoCommand reads the
                // undo manager directly.
                if (command != null && command.Enabled)
                    return command as IVisualCommand;
                else
                    return this.Commands["Edit.Repeat"] as IVisualCommand;
            }
        }

        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        /// <value>
        /// The name of the command.
        /// </value>
        /// <remarks>
        /// The command name must be unique within <see cref="IAppFramework" /> implementations that owns the command.
        /// </remarks>
        public override string Name
        {
            get { return "Edit.RedoOrRepeat"; }
        }

        /// <summary>
        /// Gets a value indicating whether the command is currently enabled.
        /// </summary>
        /// <value>
        /// true, if the command is enabled. false, if the command is disabled.
        /// </value>
        public override bool Enabled
        {
            get
            {
                IVisualCommand command = this.CurrentCommand;
                // This is false when the chosen command is missing, for example when repeat is not
                // registered.
                return command != null && command.Enabled;
            }
        }

        /// <summary>
        /// Gets an image that satify the requirements for a large icon of a command.
        /// </summary>
        /// <value>
        /// The image to use as large icon.
        /// </value>
        public override System.Drawing.Image LargeIcon
        {
            get
            {
                IVisualCommand command = this.CurrentCommand;
                if (command != null)
                    return command.LargeIcon;
                return null;
            }
        }

        /// <summary>
        /// Gets an image that satify the requirements for a small icon of a command.
        /// </summary>
        /// <value>
        /// The image to use as small icon.
        /// </value>
        public override System.Drawing.Image SmallIcon
        {
            get
            {
                IVisualCommand command = this.CurrentCommand;
                if (command != null)
                    return command.SmallIcon;
                return null;
            }
        }

        /// <summary>
        /// Gets the title of a command.
        /// </summary>
        /// <value>
        /// The text of the title.
        /// </value>
        /// <remarks>
        /// The title of a command shoul be as much context independend. The title should be readable and not use a '.' in the title.
        /// </remarks>
        public override string Title
        {
            get
            {
                IVisualCommand command = this.CurrentCommand;
                if (command != null)
                    return command.Title;
                return null;
            }
        }

        /// <summary>
        /// Gets the detailed description of a command.
        /// </summary>
        /// <value>
        /// The text of the description.
        /// </value>
        /// <remarks>
        /// The description of a command should explain the command in detail.
        /// </remarks>
        public override string Description
        {
            get
            {
                IVisualCommand command = this.CurrentCommand;
                if (command != null)
                    return command.Description;
                return null;
            }
        }

        /// <summary>
        /// Gets the text of the ToolTip of a command.
        /// </summary>
        /// <value>
        /// The text of the ToolTip.
        /// </value>
        /// <remarks>
        /// This property is optional. If not set, <see cref="StandardCommand.Title" /> will be used instead.
        /// </remarks>
        public override string ToolTip
        {
            get
            {
                IVisualCommand command = this.CurrentCommand;
                if (command != null)
                    return command.ToolTip;
                return null;
            }
        }

        /// <summary>
        /// Gets the text for the ToolTip title of a command.
        /// </summary>
        /// <value>
        /// The text of the ToolTip title.
        /// </value>
        /// <remarks>
        /// This property is optional. If not set, <see cref="StandardCommand.Title" /> will be used instead.
        /// </remarks>
        public override string ToolTipTitle
        {
            get
            {
                IVisualCommand command = this.CurrentCommand;
                if (command != null)
                    return command.ToolTipTitle;
                return null;
            }
        }

        /// <summary>
        /// Gets a value indicating wheter the command locked.
        /// </summary>
        /// <value>
        /// <c>true</c> if the command lock; otherwise, <c>false</c>.
        /// </value>
        public override bool Visible
        {
            get
            {
                IVisualCommand command = this.CurrentCommand;
                return command != null && command.Visible;
            }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <returns>
        /// True, if the command was executed. False, if the command was cancled and not executed.
        /// </returns>
        public override bool Execute()
        {
            IVisualCommand command = this.CurrentCommand;
            // Execution is delegated whole, so this command's own Executed event and substitution
            // are never used.
            return command != null && command.Execute();
        }

        /// <summary>
        /// Updates the command.
        /// </summary>
        /// <returns>
        /// True, if the changed was changed. False, if the changed was not changed.
        /// </returns>
        public override bool Update()
        {
            IVisualCommand command = this.CurrentCommand;
            // Updated subscribers on this command are never raised; only the delegated command
            // updates.
            return command != null && command.Update();
        }
    }

    /// <summary>
    /// Standard implementation of <see cref="IRibbonCommand" />, <see cref="ICommandSubstitution" />
    /// edit delete commands.
    /// </summary>
    public class EditDeleteCommand : EditTargetedCommand
    {
        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        /// <value>
        /// The name of the command.
        /// </value>
        /// <remarks>
        /// The command name must be unique within <see cref="IAppFramework" /> implementations that owns the command.
        /// </remarks>
        public override string Name
        {
            get { return "Edit.Delete"; }
        }

        /// <summary>
        /// Gets a value indicating whether the command class contains an implementation for the
        /// <see cref="StandardCommand.ExecuteDefault" /> method.
        /// The <see cref="StandardCommand.Executed" /> event will be raised either way.
        /// </summary>
        /// <value>
        /// true if the command class contains an implementation for the
        /// <see cref="StandardCommand.ExecuteDefault" /> method; otherwise, false.
        /// </value>
        public override bool HasDefaultHandler
        {
            // Without a subscriber DisableIfNoHandler would disable delete, but TargetedCommand's
            // Enabled ignores that rule and keeps following Update.
            get { return false; }
        }

        /// <summary>
        /// Determines whether "can do edit operation" to the specified edit target.
        /// </summary>
        /// <param name="targetToEdit">The edit target.</param>
        /// <returns>
        /// True, if "can do edit operation" to the specified edit target; otherwise, false.
        /// </returns>
        protected override bool CanDoEditOperation(ISupportsEditOperations targetToEdit)
        {
            return targetToEdit.CanDelete;
        }

        /// <summary>
        /// Does the edit operation with the edit target.
        /// </summary>
        /// <param name="targetToEdit">The edit target.</param>
        protected override void DoEditOperation(ISupportsEditOperations targetToEdit)
        {
            targetToEdit.EditDelete();
        }
    }

    /// <summary>
    /// Standard implementation of <see cref="IRibbonCommand" />, <see cref="ICommandSubstitution" /> edit find commands.
    /// </summary>
    public class EditFindCommand : EditCommand
    {
        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        /// <value>
        /// The name of the command.
        /// </value>
        /// <remarks>
        /// The command name must be unique within <see cref="IAppFramework" /> implementations that owns the command.
        /// </remarks>
        public override string Name
        {
            get { return "Edit.Find"; }
        }

        /// <summary>
        /// Gets a value indicating whether the command class contains an implementation for the
        /// <see cref="StandardCommand.ExecuteDefault" /> method.
        /// The <see cref="StandardCommand.Executed" /> event will be raised either way.
        /// </summary>
        /// <value>
        /// true if the command class contains an implementation for the
        /// <see cref="StandardCommand.ExecuteDefault" /> method; otherwise, false.
        /// </value>
        public override bool HasDefaultHandler
        {
            // With no default action, find is enabled only once an Executed subscriber exists, and
            // then only the subscriber acts.
            get { return false; }
        }
    }
}
