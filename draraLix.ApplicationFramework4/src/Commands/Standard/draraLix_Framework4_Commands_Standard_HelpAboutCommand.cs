/*
 * Two About commands built on HelpAboutBaseCommand. HelpAboutCommand treats the base Title and
 * ToolTip as format strings, inserts AppFramework.ApplicationTitle as argument {0}, passes null
 * through unchanged and uses the base help icon. HelpAboutRawCommand overrides nothing, so it
 * keeps the base text as it is.
 */
using System;
using System.Drawing;

using draraLix.ApplicationFramework4.Resources;

namespace draraLix.ApplicationFramework4.Commands.Standard
{
    public class HelpAboutCommand : HelpAboutBaseCommand
    {
        public override string Title
        {
            get
            {
                string x = base.Title;

                if (x != null)
                {
                    // For example, a base title "About {0}" with application title "Editor" yields
                    // "About Editor".
                    return String.Format(x, AppFramework.ApplicationTitle);
                }

                return null;
            }
        }

        public override string ToolTip
        {
            get
            {
                string x = base.ToolTip;

                if (x != null)
                {
                    return String.Format(x, AppFramework.ApplicationTitle);
                }

                return null;
            }
        }

        protected override Image GetIcon(Size size)
        {
            return GetHelpIcon(size);
        }
    }

    public class HelpAboutRawCommand : HelpAboutBaseCommand
    {
    }
}
