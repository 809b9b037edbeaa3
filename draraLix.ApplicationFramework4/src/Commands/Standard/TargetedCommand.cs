namespace draraLix.ApplicationFramework4.Commands.Standard
{
    /// <summary>
    /// Standard implementation of <see cref="IRibbonCommand" />, <see cref="ICommandSubstitution" /> targeted commands.
    /// </summary>
    public abstract class TargetedCommand : StandardCommand
    {
        /// <summary>
        /// Sets a value indicating whether the command is enabled.
        /// </summary>
        /// <param name="enabled">enabled is true, if the command is enabled; otherwise, <c>false</c>.</param>
        protected void SetEnabled(bool enabled)
        {
            // The stored value is what Enabled reports until the next Update.
            this._enabled = enabled;
        }

        /// <summary>
        /// Gets or sets the target of a command.
        /// </summary>
        /// <value>
        /// The target object or null if the command should search for the target automatically.
        /// </value>
        public ICommandTarget Target
        {
            get
            {
                // An explicit target always wins, even if it does not handle this command; with
                // none set, AppFramework must be assigned.
                if (this._explicitTarget != null)
                    return this._explicitTarget;
                else
                    return this.AppFramework.CommandManager.GetCommandTarget(this);
            }
            set { this._explicitTarget = value; }
        }

        /// <summary>
        /// Updates the command.
        /// </summary>
        /// <returns>
        /// True, if the changed was changed. False, if the changed was not changed.
        /// </returns>
        public override bool Update()
        {
            // The base call raises Updated, or forwards to the substitute when routing is
            // substituted.
            bool result = base.Update();

            if (this.IsRoutingSubstituted)
            {
                // base.Enabled forwards to the substitute's Enabled while routing is substituted.
                this._enabled = base.Enabled;
                return result;
            }

            ICommandTarget target = this.Target;
            bool wasEnabled = this._enabled;

            // Enabled comes from the target's answer, and with no target the command is disabled.
            if (target != null)
                this._enabled = target.UpdateCommand(this);
            else
                this._enabled = false;

            // A change is reported from the base call or from the enabled state.
            return result || wasEnabled != this._enabled;
        }

        /// <summary>
        /// The default method that is executed if no <see cref="StandardCommand.Executed" /> event is subscribed.
        /// </summary>
        public override void ExecuteDefault()
        {
            // ExecuteDefault relies on the state from the last Update; Execute always calls Update
            // first, but a direct call without one does nothing.
            if (this._enabled)
            {
                ICommandTarget target = this.Target;

                if (target != null)
                    target.ExecuteCommand(this);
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
            // Enabled ignores DisableIfNoHandler and reflects only the last Update.
            get { return this._enabled; }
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
            // Targeted commands count as handled, so availability depends only on the target.
            get { return true; }
        }

        private bool _enabled;

        private ICommandTarget _explicitTarget;
    }

    /// <summary>
    /// Standard implementation of <see cref="IRibbonCommand" />, <see cref="ICommandSubstitution" /> embedded and targeted commands.
    /// </summary>
    public abstract class TargetedEmbeddedCommand : TargetedCommand
    {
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
    }
}
