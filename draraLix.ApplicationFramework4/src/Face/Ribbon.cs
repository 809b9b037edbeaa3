/*
 * Holds an application ribbon's layout: tabs, tab categories, an application menu, a quick access
 * toolbar and a help button command. AddCommand places a command by finding or creating the tab
 * named by its RibbonTabName and the group named by its RibbonGroupName, then adding it to that
 * group. Merge folds another ribbon's content into this one, and Unmerge takes it back out; each
 * is wrapped in BeginUpdate/EndUpdate. Subclasses supply the menu, the toolbar, the active tab and
 * the factories for tabs and categories.
 */
using System;
using System.Collections.Generic;
using draraLix.ApplicationFramework4.Commands;
using draraLix.ApplicationFramework4.Face;
using System.Drawing;

namespace draraLix.ApplicationFramework4.Face
{
    public abstract class Ribbon
    {
        public event EventHandler ActiveTabChanged;

        protected virtual void OnActiveTabChanged()
        {
            // The delegate is copied first so that a handler removed on another thread after the
            // null check cannot lead to a null invocation.
            var handlers = ActiveTabChanged;
            if (handlers != null)
            {
                handlers(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Ribbons merged into this one, in merge order. Removing a ribbon that was never merged
        /// leaves the list unchanged.
        /// </summary>
        List<Ribbon> _mergedRibbons;

        protected Ribbon(IAppFramework appFramework)
        {
            AppFramework = appFramework;
            _mergedRibbons = new List<Ribbon>();
            Tabs = new RibbonTabCollection(this);
            TabCategories = new RibbonTabCategoryCollection(this);
        }

        public abstract Ribbon CreateRibbon();

        public void Merge(Ribbon ribbon)
        {
            BeginUpdate();

            // Categories go in before tabs because RibbonTab.Merge looks up a source tab's
            // category by name in this ribbon's TabCategories.
            TabCategories.Merge(ribbon.TabCategories);
            Tabs.Merge(ribbon.Tabs);
            ApplicationMenu.Merge(ribbon.ApplicationMenu);
            QuickAccessToolbar.Merge(ribbon.QuickAccessToolbar);
            // The first merged ribbon that brings a help command supplies it. Later ones never
            // replace it.
            if (HelpButtonCommand == null && ribbon.HelpButtonCommand != null)
            {
                HelpButtonCommand = ribbon.HelpButtonCommand;
            }

            EndUpdate();

            _mergedRibbons.Add(ribbon);
        }

        public void Unmerge(Ribbon ribbon)
        {
            BeginUpdate();

            Tabs.Unmerge(ribbon.Tabs);
            TabCategories.Unmerge(ribbon.TabCategories);
            ApplicationMenu.Unmerge(ribbon.ApplicationMenu);
            QuickAccessToolbar.Unmerge(ribbon.QuickAccessToolbar);
            // This is a reference comparison, so the help command is cleared only when it is the
            // same instance this ribbon brought in.
            if (HelpButtonCommand == ribbon.HelpButtonCommand)
            {
                HelpButtonCommand = null;
            }

            EndUpdate();

            _mergedRibbons.Remove(ribbon);
        }

        public void AddCommand(ICommand command)
        {
            var control = CommandHelper.AutoSelectControlForCommand(command);
            AddCommand(command, control);
        }

        public void AddCommand(ICommand command, RibbonCommandControlStyle style)
        {
            var control = CommandHelper.AutoSelectControlForCommand(command);
            AddCommand(command, control, style);
        }

        public void AddCommand(ICommand command, CommandControl control)
        {
            var ribbonCommand = command as IRibbonCommand;
            if (ribbonCommand == null)
            {
                // Only IRibbonCommand carries the tab and group names that placement needs.
                throw new ArgumentException(Resources.Messages.Ribbon_CommandIsNotRibbon);
            }

            var tab = GetRibbonTabForCommand(ribbonCommand);
            // An existing group with the same name is reused, so commands that share a group name
            // land together. A new group gets order 0.
            var group = tab.Groups.CreateGroup(ribbonCommand.RibbonGroupName);
            group.Commands.Add(command, control);
        }

        public void AddCommand(ICommand command, CommandControl control, RibbonCommandControlStyle style)
        {
            var ribbonCommand = command as IRibbonCommand;
            if (ribbonCommand == null)
            {
                throw new ArgumentException(Resources.Messages.Ribbon_CommandIsNotRibbon);
            }

            var tab = GetRibbonTabForCommand(ribbonCommand);
            var group = tab.Groups.CreateGroup(ribbonCommand.RibbonGroupName);
            // The style bits are ORed into the control value, and the result is passed on as one
            // CommandControl.
            group.Commands.Add(command, (CommandControl)((int)control | (int)style));
        }

        public void AddCommand(string commandName)
        {
            // When the name lookup yields null, the call adds nothing.
            var cmd = AppFramework.CommandManager.Commands[commandName];
            if (cmd != null)
            {
                AddCommand(cmd);
            }
        }

        public void AddCommand(string commandName, RibbonCommandControlStyle style)
        {
            var cmd = AppFramework.CommandManager.Commands[commandName];
            if (cmd != null)
            {
                AddCommand(cmd, style);
            }
        }

        public void AddCommand(string commandName, CommandControl control)
        {
            var cmd = AppFramework.CommandManager.Commands[commandName];
            if (cmd != null)
            {
                AddCommand(cmd, control);
            }
        }

        protected RibbonTab GetRibbonTabForCommand(IRibbonCommand command)
        {
            // Every AddCommand overload reaches its tab through here, by the command's
            // RibbonTabName.
            return Tabs.CreateTab(command.RibbonTabName);
        }

        public IAppFramework AppFramework { get; private set; }

        public RibbonTabCollection Tabs { get; protected set; }

        public RibbonTabCategoryCollection TabCategories { get; protected set; }

        public abstract RibbonTab ActiveTab { get; set; }

        public abstract RibbonApplicationMenu ApplicationMenu { get; }

        public abstract RibbonQuickAccessToolbar QuickAccessToolbar { get; }

        public virtual ICommand HelpButtonCommand { get; set; }

        protected internal abstract RibbonTab CreateTab(RibbonTabCollection owner, UIName name, int order);

        protected internal abstract RibbonTabCategory CreateTabCategory(RibbonTabCategoryCollection owner, string name);

        internal Color AutoselectTabCategoryColor(RibbonTabCategory category)
        {
            return AppFramework.Face.AutoselectTabCategoryColor(category);
        }

        /// <summary>
        /// Empty by default. Merge and Unmerge call this before their first change and EndUpdate
        /// after their last, so an override sees all the changes as one batch.
        /// </summary>
        protected virtual void BeginUpdate()
        {
        }

        protected virtual void EndUpdate()
        {
        }

    }
}
