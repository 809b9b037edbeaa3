using System;

namespace draraLix.ApplicationFramework4.Commands.Standard
{
    using draraLix.ApplicationFramework4.Security.Users;

    /// <summary>
    /// A standard application command implementation.
    /// </summary>
    public abstract class ApplicationCommand : StandardEmbeddedCommand
    {
    }

    /// <summary>
    /// A standard application exit command implementation.
    /// </summary>
    public class ApplicationExitCommand : ApplicationCommand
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
            get { return "Application.Exit"; }
        }

        /// <summary>
        /// The default method that is executed if no <see cref="StandardCommand.Executed" /> event is subscribed.
        /// </summary>
        public override void ExecuteDefault()
        {
            try
            {
                // AppFramework must be assigned before execution, or this throws.
                this.AppFramework.Exit();
            }
            catch (OperationCanceledException)
            {
            }
        }
    }

    /// <summary>
    /// A standard user logon command implementation.
    /// </summary>
    public class ApplicationLogonCommand : ApplicationCommand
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
            get { return "User.Logon"; }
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
            // Logon has no built-in action, so with DisableIfNoHandler it stays disabled until
            // something subscribes to Executed.
            get { return false; }
        }
    }

    /// <summary>
    /// A standard user logoff command implementation.
    /// </summary>
    public class ApplicationLogoffCommand : ApplicationCommand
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
            get { return "User.Logoff"; }
        }

        /// <summary>
        /// Gets a value indicating whether the command is currently enabled.
        /// </summary>
        /// <value>
        /// true, if the command is enabled. false, if the command is disabled.
        /// </value>
        public override bool Enabled
        {
            // This replaces the handler-based rule from the base class; it is enabled only while a
            // user is logged on, whether or not a handler exists.
            get { return this.AppFramework.UserManager.CurrentUser != null; }
        }

        /// <summary>
        /// The default method that is executed if no <see cref="StandardCommand.Executed" /> event is subscribed.
        /// </summary>
        public override void ExecuteDefault()
        {
            this.AppFramework.UserManager.Logoff();
        }
    }

    /// <summary>
    /// A standard application logon/logoff command implementation.
    /// </summary>
    public class ApplicationLogonToggleCommand : ApplicationCommand
    {
        private ICommand _innerCommand;

        private string GetInnerCommandName()
        {
            // The names must match the Name values of the logon and logoff commands exactly.
            return this.AppFramework.UserManager.CurrentUser == null ? "User.Logon" : "User.Logoff";
        }

        private ICommand GetInnerCommand(string commandName)
        {
            ICommand command;
            // A missing name leaves command null, which disables the toggle and does not throw.
            this.AppFramework.CommandManager.Commands.TryGetValue(commandName, out command);
            return command;
        }

        /// <summary>
        /// Gets the <see cref="IAppFramework" /> implementations that owns the command.
        /// </summary>
        public override IAppFramework AppFramework
        {
            get { return base.AppFramework; }
            set
            {
                // Detaching happens only when the framework changes; assigning the same one again
                // skips it and the next block subscribes a second time, so each logon event then
                // runs twice.
                if (!ReferenceEquals(value, base.AppFramework))
                {
                    if (base.AppFramework != null)
                    {
                        base.AppFramework.UserManager.UserLoggedOn -= this.UserManager_UserLoggedOn;
                        base.AppFramework.UserManager.UserLoggedOff -= this.UserManager_UserLoggedOff;
                        // The inner command from the old framework must not be run against the new
                        // one.
                        this._innerCommand = null;
                    }
                }

                base.AppFramework = value;

                if (base.AppFramework != null)
                {
                    base.AppFramework.UserManager.UserLoggedOn += this.UserManager_UserLoggedOn;
                    base.AppFramework.UserManager.UserLoggedOff += this.UserManager_UserLoggedOff;

                    // The initial inner command is chosen from the current user state, since no
                    // logon event will report it.
                    this._innerCommand = this.GetInnerCommand(this.GetInnerCommandName());
                }
            }
        }

        private void UserManager_UserLoggedOn(object sender, UserEventArgs e)
        {
            // After logon the toggle acts as logoff; OnChanged makes the UI fetch the new title
            // and icons.
            this._innerCommand = this.GetInnerCommand("User.Logoff");
            this.OnChanged();
        }

        private void UserManager_UserLoggedOff(object sender, UserEventArgs e)
        {
            this._innerCommand = this.GetInnerCommand("User.Logon");
            this.OnChanged();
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
            get { return "User.LogonToggle"; }
        }

        /// <summary>
        /// Gets a value indicating whether the command is currently enabled.
        /// </summary>
        /// <value>
        /// true, if the command is enabled. false, if the command is disabled.
        /// </value>
        public override bool Enabled
        {
            // The enabled state of the inner command itself is not consulted here.
            get { return this._innerCommand != null; }
        }

        /// <summary>
        /// The default method that is executed if no <see cref="StandardCommand.Executed" /> event is subscribed.
        /// </summary>
        public override void ExecuteDefault()
        {
            if (this._innerCommand != null)
                this._innerCommand.Execute();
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
                // An empty string rather than null is returned when there is no inner command,
                // unlike the base property.
                string title = String.Empty;
                IVisualCommand command = this._innerCommand as IVisualCommand;
                if (command != null)
                    title = command.Title;
                return title;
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
                string description = String.Empty;
                IVisualCommand command = this._innerCommand as IVisualCommand;
                if (command != null)
                    description = command.Description;
                return description;
            }
        }

        /// <summary>
        /// Gets the text of the ToolTip of a command.
        /// </summary>
        /// <value>
        /// The text of the ToolTip.
        /// </value>
        /// <remarks>
        /// This property is optional. If not set, <see cref="Title" /> will be used instead.
        /// </remarks>
        public override string ToolTip
        {
            get
            {
                string toolTip = String.Empty;
                IVisualCommand command = this._innerCommand as IVisualCommand;
                if (command != null)
                    toolTip = command.ToolTip;
                return toolTip;
            }
        }

        /// <summary>
        /// Gets the text for the ToolTip title of a command.
        /// </summary>
        /// <value>
        /// The text of the ToolTip title.
        /// </value>
        /// <remarks>
        /// This property is optional. If not set, <see cref="Title" /> will be used instead.
        /// </remarks>
        public override string ToolTipTitle
        {
            get
            {
                string toolTipTitle = String.Empty;
                IVisualCommand command = this._innerCommand as IVisualCommand;
                if (command != null)
                    toolTipTitle = command.ToolTipTitle;
                return toolTipTitle;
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
                System.Drawing.Image icon = null;

                IVisualCommand command = this._innerCommand as IVisualCommand;
                if (command != null)
                    icon = command.LargeIcon;

                return icon;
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
                System.Drawing.Image icon = null;

                IVisualCommand command = this._innerCommand as IVisualCommand;
                if (command != null)
                    icon = command.SmallIcon;

                return icon;
            }
        }
    }

}
