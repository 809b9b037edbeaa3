using System.Drawing;
using System.Resources;

namespace draraLix.ApplicationFramework4.Commands.Standard
{
    /// <summary>
    /// Standard implementation of <see cref="IRibbonCommand" />, <see cref="ICommandSubstitution" /> help commands.
    /// </summary>
    public abstract class HelpCommand : StandardEmbeddedCommand
    {
        internal static Image GetHelpIcon(ResourceManager resources, Size size)
        {
            try
            {
                // Format index 1 is used, so the type name argument is ignored and the key is
                // always "HelpCommand" plus the width, for example "HelpCommand16".
                return (Image)resources.GetObject(
                    string.Format("HelpCommand{1}", typeof(HelpAboutCommand).Name, size.Width));
            }
            catch (MissingManifestResourceException)
            {
            }

            return null;
        }

        /// <summary>
        /// Gets the help icon for an size.
        /// </summary>
        /// <param name="size">The size of the icon.</param>
        /// <returns>A requestet icon.</returns>
        protected Image GetHelpIcon(Size size)
        {
            // All help commands share one icon set, keyed independently of their own ResourceKey.
            return GetHelpIcon(this.ImageResources, size);
        }
    }

    /// <summary>
    /// Standard implementation of <see cref="IRibbonCommand" />, <see cref="ICommandSubstitution" /> help commands.
    /// </summary>
    public abstract class HelpAboutBaseCommand : HelpCommand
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
            get { return "Help.About"; }
        }

        /// <summary>
        /// Gets a value indicating whether the command is currently enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the command is enabled; otherwise, <c>false</c>.
        /// </value>
        public override bool Enabled
        {
            // About is offered only when the framework has a splash screen, which ExecuteDefault
            // shows as a dialog.
            get { return this.AppFramework.SplashScreen != null; }
        }

        /// <summary>
        /// The default method that is executed if no <see cref="StandardCommand.Executed" /> event is subscribed.
        /// </summary>
        public override void ExecuteDefault()
        {
            this.AppFramework.SplashScreen.ShowDialog();
        }
    }
}
