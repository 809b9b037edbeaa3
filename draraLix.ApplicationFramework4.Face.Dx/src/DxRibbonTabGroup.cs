/*
 * Adapts a DevExpress RibbonPageGroup to the framework's RibbonTabGroup and stores a
 * back-reference to itself in the group's Tag. Commands added to the framework collection become
 * bar item links at the same index. For removed commands, the bar item is taken out of the bar
 * manager. Setting DialogLauncherCommand shows or hides the group's caption button, and a click on
 * that button runs the group's current command.
 */
using System;
using System.Collections.Specialized;
using draraLix.ApplicationFramework4.Commands;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.Utils;
using DevExpress.Utils.Text;

namespace draraLix.ApplicationFramework4.Face.Dx
{
    /// <summary>
    /// Implementation of the Ribbon Tab Group using the DevExpress XtraBars library
    /// </summary>
    internal class DxRibbonTabGroup : RibbonTabGroup, IControlOwner
    {
        internal RibbonPageGroup GroupControl { get; set; }

        #region Title
        public override string Title
        {
            get       { return GroupControl.Text; }
            set       { GroupControl.Text = value; }
        }
        #endregion

        #region DialogLauncherCommand
        /// <summary>
        /// The DialogLauncherCommand property associated with a taskbar button for this ribbon tab group
        /// </summary>
        public override ICommand DialogLauncherCommand
        {
            get
            {
                return base.DialogLauncherCommand;
            }
            set
            {
                base.DialogLauncherCommand = value;

                // The button's visible state doubles as the record of whether the click handler is
                // attached, so the handler is added or removed only when that state flips, never
                // twice.
                bool hasButton = GroupControl.ShowCaptionButton;
                bool wantsButton = (value != null);

                if (wantsButton != hasButton)
                {
                    GroupControl.ShowCaptionButton = wantsButton;

                    if (wantsButton)
                    {
                        GroupControl.CaptionButtonClick += GroupControl_CaptionButtonClick;

                        // A super tooltip is built only when the button first appears, and only
                        // for visual commands; its title uses ToolTipTitle, falling back to Title
                        // when that is null.
                        IVisualCommand command = (value as IVisualCommand);
                        if (command != null)
                        {
                            var superTip = new SuperToolTip();
                            var superToolTipSetupArgs = new SuperToolTipSetupArgs();
                            superToolTipSetupArgs.Title.Text = command.ToolTipTitle ?? command.Title;
                            superToolTipSetupArgs.Contents.Text = command.ToolTip;
                            superTip.Setup(superToolTipSetupArgs);
                            GroupControl.SuperTip = superTip;
                        }
                    }
                    else
                        GroupControl.CaptionButtonClick -= GroupControl_CaptionButtonClick;
                }
            }
        }

        /// <summary>
        /// Finds the owning group through the Tag set in the constructor, so it runs whatever
        /// command the group holds at click time.
        /// </summary>
        void GroupControl_CaptionButtonClick(object sender, RibbonPageGroupEventArgs e)
        {
            ((DxRibbonTabGroup)e.PageGroup.Tag).DialogLauncherCommand.Execute();
        }
        #endregion

        #region constructor
        internal DxRibbonTabGroup(RibbonTabGroupCollection owner, int order, String name):base(owner, name, order)
        {
            this.GroupControl = new RibbonPageGroup();
            // Starts hidden, which keeps ShowCaptionButton in step with the handler check in the
            // DialogLauncherCommand setter.
            this.GroupControl.ShowCaptionButton = false;
            this.GroupControl.Tag = this;
            Commands.CollectionChanged += Commands_CollectionChanged;
        }
        #endregion

        void Commands_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add )
            {
                CommandLink     link            = (CommandLink)e.NewItems[0];
                BarItem         item            = BarItemHelper.CreateBarItem(link, this.GroupControl.Ribbon);
                // A hidden command gets no bar item and is left out.
                if (item == null)
                    return;
                // Inserted at the collection's own index so the links follow command order; a link
                // whose CommandControl flags include BeginGroup starts a new group.
                BarItemLink     ivlink          = this.GroupControl.ItemLinks.Insert(e.NewStartingIndex, item);
                if ((link.Control & CommandControl.BeginGroup) == CommandControl.BeginGroup)
                    ivlink.BeginGroup = true;
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove )
            {
                // The link at the removed index is looked up, and its bar item is removed from the
                // bar manager's Items rather than only the link.
                BarItemLink link = this.GroupControl.ItemLinks[e.OldStartingIndex];
                link.Manager.Items.Remove(link.Item);
            }
        
        }

        #region IControlOwner Members
        public object Control
        {
            get { return this.GroupControl; }
        }

        #endregion
    }
}
