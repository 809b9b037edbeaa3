using System.Windows.Forms;
using draraLix.ApplicationFramework4.Commands;
using draraLix.ApplicationFramework4.Commands.Standard;

namespace draraLix.ApplicationFramework4.Face.Dx
{
    /// <summary>
    /// Target of Help.Context: opens the application's help at the topic of the nearest context
    /// help provider, from the focused control up to the main window, or at its contents.
    /// </summary>
    internal class HelpCommandTarget : ICommandTarget
    {
        private DxBaseFace _face;

        internal HelpCommandTarget(DxBaseFace face)
        {
            _face = face;
        }

        public bool HandlesCommand(ICommand command)
        {
            return command.Name == "Help.Context";
        }

        public bool UpdateCommand(ICommand command)
        {
            return true;
        }

        public void ExecuteCommand(ICommand command)
        {
            Control control = Control.FromHandle(DxBaseFace.GetFocus());
            while (control != null && !(control is IContextHelpProvider))
                control = control.Parent;
            IContextHelpProvider provider = (IContextHelpProvider)control ?? _face.Form as IContextHelpProvider;

            HelpNavigator navigator;
            string topic;
            // As with the other help commands, a missing or broken help file never stops the
            // application.
            try
            {
                if (provider != null && provider.GetContextHelpParams(out navigator, out topic))
                    Help.ShowHelp(_face.Form, _face.AppFrameworkInternal.HelpUrl, navigator, topic);
                else
                    Help.ShowHelp(_face.Form, _face.AppFrameworkInternal.HelpUrl);
            }
            catch
            {
            }
        }
    }
}
