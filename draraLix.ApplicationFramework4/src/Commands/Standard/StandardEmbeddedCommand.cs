namespace draraLix.ApplicationFramework4.Commands.Standard
{
    /// <summary>
    /// Standard implementation of <see cref="IRibbonCommand" />, <see cref="ICommandSubstitution" /> embedded commands.
    /// </summary>
    public abstract class StandardEmbeddedCommand : StandardCommand
    {
        /// <summary>
        /// Gets the <see cref="System.Resources.ResourceManager" /> of images.
        /// </summary>
        protected override System.Resources.ResourceManager ImageResources
        {
            // Embedded commands take their icons and strings from this library's own resources,
            // not the host application's.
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
        /// <see cref="ExecuteDefault" /> method. The <see cref="Executed" /> event will be raised either way.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the command class contains an implementation for the
        /// <see cref="ExecuteDefault" /> method; otherwise, <c>false</c>.
        /// </value>
        public override bool HasDefaultHandler
        {
            // Embedded commands count as handled even with no subscriber, so DisableIfNoHandler
            // leaves them enabled.
            get { return true; }
        }
    }
}
