/*
 * Targeted embedded command named "Help.Context". It draws its icon through HelpCommand's shared
 * help icon helper with this command's ImageResources, and Update returns the base result
 * unchanged.
 */
using System.Drawing;

using draraLix.ApplicationFramework4.Resources;

namespace draraLix.ApplicationFramework4.Commands.Standard
{
    public class ContextHelpCommand : TargetedEmbeddedCommand
    {
        public override string Name
        {
            get { return "Help.Context"; }
        }

        protected override Image GetIcon(Size size)
        {
            return HelpCommand.GetHelpIcon(ImageResources, size);
        }

        public override bool Update()
        {
            return base.Update();
        }
    }
}
