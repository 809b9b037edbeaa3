/*
 * Help menu commands. The Index, TOC and Find commands share HelpWinHelpBaseCommand, which is
 * enabled only while AppFramework.HelpUrl is non-null. When run, it asks the command itself,
 * through IContextHelpProvider, for a HelpNavigator and topic, then opens the help URL with
 * Help.ShowHelp. The three subclasses differ only in the navigator they return. HelpPopupCommand
 * is a container: it is always enabled, has no default handler, and owns a CommandCollection that
 * is created from the command manager whenever its AppFramework is assigned.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using draraLix.ApplicationFramework4.Commands;

namespace draraLix.ApplicationFramework4.Commands.Standard
{
    public abstract class HelpWinHelpBaseCommand : HelpCommand
    {
        public override bool Enabled
        {
            get
            {
                return AppFramework.HelpUrl != null;
            }
        }

        public override void ExecuteDefault()
        {
            // Any exception from the provider or from Help.ShowHelp is swallowed, so a failed help
            // call leaves no trace and raises no error.
            try
            {
                // The subclasses implement the interface explicitly, so this cast is how the base
                // reaches their method. A subclass without the interface makes execution do
                // nothing.
                IContextHelpProvider ch = this as IContextHelpProvider;

                if (ch != null)
                {
                    HelpNavigator navigator;
                    string topic;

                    // A false result skips showing help entirely.
                    if (ch.GetContextHelpParams(out navigator, out topic))
                    {
                        Help.ShowHelp(null, AppFramework.HelpUrl, navigator, topic);
                    }
                }
            }
            catch
            {
            }
        }
    }

    public class HelpIndexCommand : HelpWinHelpBaseCommand, IContextHelpProvider
    {
        public override string Name
        {
            get { return @"Help.Index"; }
        }

        #region IContextHelpProvider Members

        bool IContextHelpProvider.GetContextHelpParams(out HelpNavigator navigator, out string topic)
        {
            navigator = HelpNavigator.Index;
            // The topic is always empty here; only the navigator distinguishes Index, TOC and
            // Find.
            topic = String.Empty;
            return true;
        }

        #endregion
    }

    public class HelpTocCommand : HelpWinHelpBaseCommand, IContextHelpProvider
    {
        public override string Name
        {
            get { return @"Help.TOC"; }
        }

        #region IContextHelpProvider Members

        bool IContextHelpProvider.GetContextHelpParams(out HelpNavigator navigator, out string topic)
        {
            navigator = HelpNavigator.TableOfContents;
            topic = String.Empty;
            return true;
        }

        #endregion
    }

    public class HelpFindCommand : HelpWinHelpBaseCommand, IContextHelpProvider
    {
        public override string Name
        {
            get { return @"Help.Find"; }
        }

        #region IContextHelpProvider Members

        bool IContextHelpProvider.GetContextHelpParams(out HelpNavigator navigator, out string topic)
        {
            navigator = HelpNavigator.Find;
            topic = String.Empty;
            return true;
        }

        #endregion
    }
    
    public class HelpPopupCommand : HelpCommand, ICommandCollectionCommand
    {
        /// <summary>
        /// Null until AppFramework is first assigned; Commands returns it as it is.
        /// </summary>
        CommandCollection _commands;

        public override string Name
        {
            get { return "Help.Popup"; }
        }

        public override IAppFramework AppFramework
        {
            get
            {
                return base.AppFramework;
            }
            // The value must not be null, since its CommandManager is read at once. Each
            // assignment replaces the collection and drops any commands added to the previous one.
            set
            {
                base.AppFramework = value;
                CommandManager mgr = value.CommandManager;
                _commands = new CommandCollection(mgr);
            }
        }

        public override bool HasDefaultHandler
        {
            get { return false; }
        }

        public override bool Enabled
        {
            get
            {
                return true;
            }
        }

        protected override Image GetIcon(Size size)
        {
            return GetHelpIcon(size);
        }

        public CommandCollection Commands
        {
            get { return _commands; }
        }
    }
}
