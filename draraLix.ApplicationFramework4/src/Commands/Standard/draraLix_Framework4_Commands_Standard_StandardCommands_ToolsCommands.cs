/*
 * Base for Tools menu commands, which set DisableIfNoHandler when constructed and report no
 * default handler. Tools.Options is the single concrete command here and adds only its name.
 */
using draraLix.ApplicationFramework4.Commands;

namespace draraLix.ApplicationFramework4.Commands.Standard
{
    public abstract class ToolsCommand : StandardEmbeddedCommand
    {
        public ToolsCommand()
            : base()
        {
            DisableIfNoHandler = true;
        }

        public override bool HasDefaultHandler
        {
            get { return false; }
        }
    }

    public class ToolsOptionsCommand : ToolsCommand
    {
        public override string Name
        {
            get { return "Tools.Options"; }
        }       
    }
}
