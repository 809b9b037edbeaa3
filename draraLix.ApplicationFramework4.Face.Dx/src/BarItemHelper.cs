/*
 * Turns framework commands and command links into DevExpress bar items: buttons, toggle buttons,
 * split and drop-down buttons, check-box and spin editors, in-ribbon galleries and whole popup
 * menus. CreateBarItem splits the requested control value into a control kind and a ribbon style,
 * skips hidden commands, and picks a BarItemBuilder subclass whose Build makes the item, stores a
 * CommandTag in its Tag and wires the item's events back to the command. CreateBarItems walks a
 * collection and gives each new item to a BarItemCollectionController, which decides where the
 * link goes and whether the bar manager also gets the item. Each CommandTag keeps a mask of
 * pending updates that the command's Changed event resets; UpdateBarItem, run at creation and
 * again before a menu or sub item opens, copies command state into the item and clears that mask.
 */
#region Using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.Gallery;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using draraLix.ApplicationFramework4.Commands;
using draraLix.ApplicationFramework4.Face.Dx.Resources;
using draraLix.ComponentModel;

#endregion

namespace draraLix.ApplicationFramework4.Face.Dx
{
    /// <summary>
    ///  provides functionalty to create bar items from commands and
    /// from collection of commands.
    /// </summary>
    public static class BarItemHelper
    {
        #region Public Methods

        #region Create Menu

        /// <summary>
        ///  creates popup menu that fits to specified ribbon control from the collection of command links.
        /// </summary>
        /// <param name="commands"> is command links to create the bar items from.</param>
        /// <param name="parentRibbon">is ribbon that will contain the popup menu.</param>
        /// <seealso cref="BarManager"/>
        /// <returns>created popup menu.</returns>
        /// <exception cref="ArgumentException"><paramref name="commands"/> contains command with incompatible control style.</exception>
        public static PopupMenu CreatePopupMenu(CommandLinkCollection commands, RibbonControl parentRibbon)
        {
            // The ribbon controller registers each item in the ribbon's Items instead of the bar
            // manager, and its constructor reads parentRibbon.Manager, so parentRibbon must not be
            // null here.
            PopupMenu result = new PopupMenu();
            CreateBarItems(commands, new RibbonPopupMenuCollectionController(result, parentRibbon));

            result.Ribbon = parentRibbon;
            // Each time the menu is about to open, every linked item is refreshed from its
            // command, so state changes made since creation show up.
            result.BeforePopup += PopupMenu_BeforePopup;

            return result;
        }

        /// <summary>
        /// creates popup menu that fits to specified bar manager from the collection of command links.
        /// </summary>
        /// <param name="commands"> is command links to create the bar items from.</param>
        /// <param name="barManager">is bar manager used to contain popup menu.</param>
        /// <returns>created popup menu.</returns>
        /// <exception cref="ArgumentException"><paramref name="commands"/> contains command with incompatible control style
        /// or contains a gallery command while <paramref name="barManager"/> is not a <see cref="RibbonBarManager"/>.</exception>
        public static PopupMenu CreatePopupMenu(CommandLinkCollection commands, BarManager barManager)
        {
            PopupMenu result = new PopupMenu();
            // With a null barManager the controller has no manager, CreateBarItems adds nothing,
            // and an empty menu is returned.
            CreateBarItems(commands, new PopupMenuCollectionController(result, barManager));

            result.Manager = barManager;
            result.BeforePopup += PopupMenu_BeforePopup;
            return result;
        }

        #endregion END OF Create Menu

        #region Create Bar Items from Commands

        #region BarItems version

        /// <summary>
        /// Nothing is done for a null or empty collection or a controller without a bar manager;
        /// otherwise BeforeAddition, one AddBarItem per visible link and AfterAddition run in that
        /// order, even when every link turns out hidden.
        /// </summary>
        internal static void CreateBarItems(CommandLinkCollection commandLinks,
            BarItemCollectionController controller)
        {
            if ((commandLinks != null) && (commandLinks.Count > 0) && (controller.BarManager != null))
            {
                controller.BeforeAddition();

                foreach(CommandLink link in commandLinks)
                {
                    // A hidden command yields null here, and it is skipped.
                    BarItem item = CreateBarItem(link, controller.BarManager);
                    if (item == null) { continue; }
                    // The controller chooses the container and returns the link, which is needed
                    // below to set the group flag.
                    BarItemLink itemLink = controller.AddBarItem(item);

                    // The BeginGroup bit of the link's control value starts a new visual group at
                    // this link.
                    if ((link.Control & CommandControl.BeginGroup) != 0)
                    {
                        itemLink.BeginGroup = true;
                    }

                    // Ribbon-based controllers return true here because they register the item in
                    // the ribbon's item list instead.
                    if (!controller.SuppressAdditionToBarManager)
                    {
                        controller.BarManager.Items.Add(item);
                    }
                }

                controller.AfterAddition();
            }
        }

        /// <summary>
        /// Same loop as the link version, but plain commands carry no control value, so no group
        /// flag is set and CreateBarItem chooses the control automatically.
        /// </summary>
        internal static void CreateBarItems(CommandCollection commands,
            BarItemCollectionController controller)
        {
            if ((commands != null) && (commands.Count > 0) && (controller.BarManager != null))
            {
                controller.BeforeAddition();

                foreach(ICommand command in commands)
                {
                    BarItem item = CreateBarItem(command, controller.BarManager);
                    if (item == null) { continue; }
                    controller.AddBarItem(item);

                    if (!controller.SuppressAdditionToBarManager)
                    {
                        controller.BarManager.Items.Add(item);
                    }
                }

                controller.AfterAddition();
            }
        }

        /// <summary>
        /// A command exposing a command collection is checked first, so one implementing both
        /// interfaces uses Commands; a command implementing neither adds nothing and the
        /// controller's BeforeAddition and AfterAddition are not called.
        /// </summary>
        internal static void CreateBarItems(ICommand collectionCommand,
            BarItemCollectionController controller)
        {
            ICommandCollectionCommand commandCollectionCommand =
                collectionCommand as ICommandCollectionCommand;
            if (commandCollectionCommand != null)
            {
                CreateBarItems(commandCollectionCommand.Commands, controller);
                return;
            }

            ICommandLinkCollectionCommand linkCollectionCommand =
                collectionCommand as ICommandLinkCollectionCommand;
            if (linkCollectionCommand != null)
            {
                CreateBarItems(linkCollectionCommand.CommandLinks, controller);
            }
        }

        #endregion END OF BarItems version

        #region BarItem version

        /// <summary>
        /// The ribbon overloads only translate the ribbon to its Manager; a null ribbon becomes a
        /// null manager.
        /// </summary>
        public static BarItem CreateBarItem(CommandLink link, RibbonControl parentRibbon)
        {
            return CreateBarItem(link.Command, link.Control,
                (parentRibbon == null) ? null : parentRibbon.Manager);
        }

        /// <summary>
        /// The control kind is chosen by CommandHelper from the command itself.
        /// </summary>
        public static BarItem CreateBarItem(ICommand command, RibbonControl parentRibbon)
        {
            return CreateBarItem(command, CommandHelper.AutoSelectControlForCommand(command),
                (parentRibbon == null) ? null : parentRibbon.Manager);
        }

        public static BarItem CreateBarItem(CommandLink link, BarManager barManager)
        {
            return CreateBarItem(link.Command, link.Control, barManager);
        }

        public static BarItem CreateBarItem(ICommand command, BarManager barManager)
        {
            return CreateBarItem(command, CommandHelper.AutoSelectControlForCommand(command),
                barManager);
        }

        /// <summary>
        /// Returns null for a visual command whose Visible is false, which the CreateBarItems loops
        /// skip; every other command gets a built item or an ArgumentException.
        /// </summary>
        private static BarItem CreateBarItem(ICommand command,
            CommandControl control, BarManager barManager)
        {
            IVisualCommand visualCommand = command as IVisualCommand;
            if ((visualCommand != null) && !visualCommand.Visible) { return null; }

            BarItemBuilder builder = null;

            #region Check command control style

            // The control value packs two parts: the bits under RibbonCommandControlStyle.Mask
            // hold a ribbon item style, and the bits under CommandControl.Mask hold the control
            // kind.
            RibbonCommandControlStyle ribbonControlStyle =
                (RibbonCommandControlStyle)((int)control & (int)RibbonCommandControlStyle.Mask);
            // Only the kind bits are kept, so the equality tests below compare the kind alone.
            control &= CommandControl.Mask;

            if (control == CommandControl.ToggleButton)
            {
                builder = new ToggleButtonBarItemBuilder(command, barManager);
            }

            else if (control == CommandControl.CheckBox)
            {
                builder = new CheckBoxBarItemBuilder(command, barManager);
            }

            else if (control == CommandControl.SplitButton)
            {
                builder = new SplitButtonBarItemBuilder(command, barManager);
            }

            else if (control == CommandControl.DropDownButton)
            {
                builder = new DropDownButtonBarItemBuilder(command, barManager);
            }

            else if (control == CommandControl.UpDownSpinner)
            {
                // Only int and double value commands are supported, with int tried first; any
                // other command throws.
                IValueCommand<int> intCommand = command as IValueCommand<int>;
                if (intCommand != null)
                {
                    builder = new SpinnerBarItemBuilderInt32(command, barManager);
                }
                else
                {
                    IValueCommand<double> doubleCommand = command as IValueCommand<double>;
                    if (doubleCommand != null)
                    {
                        builder = new SpinnerBarItemBuilderDouble(command, barManager);
                    }
                }
                if (builder == null) { throw new ArgumentException(Messages.BarItemHelper_IncompatibleCommand); }
            }

            else if (control == CommandControl.InRibbonGallery)
            {
                // A gallery needs a ribbon manager; a null manager is let through and the item is
                // built without one.
                if ((barManager != null) && !(barManager is RibbonBarManager))
                {
                    throw new ArgumentException(Messages.BarItemHelper_NotRibbon);
                }
                builder = new InRibbonGalleryBarItemBuilder(command, barManager);
            }

            else
            {
                // Any other kind, including an unrecognised value, falls back to a plain button.
                builder = new ButtonBarItemBuilder(command, barManager);
            }

            #endregion END OF Check command control style

            #region Actual Creation

            // Build may throw ArgumentException for a command whose interfaces do not fit the
            // chosen builder, such as a toggle button over a non-toggle command.
            BarItem result = builder.Build();

            if (ribbonControlStyle != RibbonCommandControlStyle.Default)
            {
                // The ribbon style is kept from bit 28 upward, so shifting right by 28 gives back
                // the RibbonItemStyles value; a style stored as value << 28 comes back as value.
                result.RibbonStyle = (RibbonItemStyles)((int)ribbonControlStyle >> 28);
            }

            // A new tag starts with every update pending, so this first update also sets glyphs
            // and the spinner value.
            UpdateBarItem(result);

            #endregion END ACTUAL Creation

            return result;
        }

        #endregion END OF BarItem version

        #endregion END OF Create bar items from commands

        /// <summary>
        /// Items whose Tag is not a CommandTag, for example items created outside this helper, are
        /// left untouched.
        /// </summary>
        public static void UpdateBarItem(BarItem item)
        {
            CommandTag tag = item.Tag as CommandTag;
            if (tag != null)
            {
                tag.UpdateBarItem();
            }
        }

        /// <summary>
        /// An item reached through several links is updated once per link; after the first pass its
        /// pending mask is empty, so later passes redo only the attributes refreshed on every call.
        /// </summary>
        public static void UpdateBarItemLinkCollection(BarItemLinkCollection collection)
        {
            foreach (BarItemLink link in collection)
            {
                UpdateBarItem(link.Item);
            }
        }

        #endregion END OF Public Methods

        #region Event Handlers

        /// <summary>
        /// Attached only to menus built here, so the sender is always a PopupMenu.
        /// </summary>
        private static void PopupMenu_BeforePopup(object sender, CancelEventArgs e)
        {
            PopupMenu menu = (PopupMenu)sender;
            UpdateBarItemLinkCollection(menu.ItemLinks);
        }

        /// <summary>
        /// Attached only to the BarSubItem made by DropDownButtonBarItemBuilder, refreshing its
        /// children each time it opens.
        /// </summary>
        private static void DropDownButton_Popup(object sender, EventArgs e)
        {
            BarSubItem subItem = (BarSubItem)sender;
            UpdateBarItemLinkCollection(subItem.ItemLinks);
        }

        #endregion END OF Event Handlers

        #region Nested types

        #region class CommandTag

        #region Flags enum UpdateMask

        /// <summary>
        /// Selects which parts of a bar item an update copies from its command; All is ~0 and so
        /// sets every bit, including unnamed ones.
        /// </summary>
        [Flags]
        public enum UpdateMask
        {
            None = 0,
            CheapAttributes = 1 << 0,
            Glyphs = 1 << 1,
            Value = 1 << 2,
            All = ~0
        }

        #endregion END OF Flags enum UpdateMask

        /// <summary>
        /// Stored in BarItem.Tag, it ties one command to one bar item, executes the command on
        /// clicks and copies command state into the item on demand.
        /// </summary>
        internal class CommandTag
        {
            #region Private fields

            /// <summary>
            /// Updates not yet applied: All at creation, All again after each Changed event, and
            /// emptied by each UpdateBarItem call.
            /// </summary>
            private UpdateMask _pendingUpdates;

            #endregion END OF Private fields

            #region Internal Static Methods

            internal CommandTag(ICommand command, BarItem item)
            {
                Command = command;
                BarItem = item;

                _pendingUpdates = UpdateMask.All;

                // The tag listens for changes only to mark work as pending; the item is refreshed
                // later, when UpdateBarItem is called.
                Command.Changed += Command_Changed;
            }

            #endregion END OF Static Methods

            #region Properties

            internal ICommand Command { get; private set; }

            internal BarItem BarItem { get; private set; }

            #endregion END OF Properties

            #region Internal Methods

            internal void CommandItem_ItemClick(object sender, ItemClickEventArgs e)
            {
                Command.Execute();
            }

            /// <summary>
            /// Nothing is copied here; the item stays stale until the next refresh, such as the one
            /// before a menu opens.
            /// </summary>
            private void Command_Changed(object sender, EventArgs e)
            {
                _pendingUpdates = UpdateMask.All;
            }

            /// <summary>
            /// Hook for subclasses to copy kind-specific state such as the checked flag or spinner
            /// value; it runs inside the command's BeginUpdate/EndUpdate bracket.
            /// </summary>
            protected virtual void UpdateInternal(UpdateMask mask) { }

            /// <summary>
            /// Steps run in a fixed order: open the command's update bracket if it has one, let
            /// Command.Update recompute its state, copy common attributes, run the subclass hook,
            /// close the bracket, then clear the applied bits.
            /// </summary>
            private void UpdateBarItem(UpdateMask mask)
            {
                if (mask == UpdateMask.None) { return; }

                IBeginUpdate beginUpdate = Command as IBeginUpdate;
                if (beginUpdate != null)
                {
                    beginUpdate.BeginUpdate();
                }

                Command.Update();

                // Enabled is copied for every command, visual or not, on every non-empty update.
                BarItem.Enabled = Command.Enabled;

                IVisualCommand visualCommand = Command as IVisualCommand;
                if (visualCommand != null)
                {
                    BarItem.Visibility = visualCommand.Visible ? BarItemVisibility.Always : BarItemVisibility.Never;
                    BarItem.Caption = visualCommand.Title;

                    // Icons are reassigned only when the Glyphs bit is pending, which is after
                    // creation or after a Changed event.
                    if ((mask & UpdateMask.Glyphs) != 0)
                    {
                        BarItem.Glyph = visualCommand.SmallIcon;
                        BarItem.LargeGlyph = visualCommand.LargeIcon;
                    }

                    // A null tooltip clears both hint and super tip; a tooltip without a title
                    // becomes a plain hint; a tooltip with a title becomes a two-part super tip.
                    string tooltip = visualCommand.ToolTip;
                    if (tooltip != null)
                    {
                        string tooltipTitle = visualCommand.ToolTipTitle;
                        if (tooltipTitle == null)
                        {
                            BarItem.Hint = tooltip;
                        }
                        else
                        {
                            SuperToolTipSetupArgs args = new SuperToolTipSetupArgs();
                            args.Title.Text = tooltipTitle;
                            args.Contents.Text = tooltip;
                            SuperToolTip superTip = new SuperToolTip();
                            superTip.Setup(args);
                            BarItem.SuperTip = superTip;
                        }
                    }
                    else
                    {
                        BarItem.Hint = null;
                        BarItem.SuperTip = null;
                    }
                }

                UpdateInternal(mask);

                if (beginUpdate != null)
                {
                    beginUpdate.EndUpdate();
                }

                // Only the applied bits are cleared; since the only caller passes the pending set
                // plus CheapAttributes, for example All | CheapAttributes, the pending mask ends
                // as None.
                _pendingUpdates &= ~mask;
            }

            /// <summary>
            /// Adding CheapAttributes keeps the mask non-empty, so the early return never fires
            /// here and enabled, visibility, caption and tooltip are refreshed on every call, while
            /// glyphs and value follow only when pending.
            /// </summary>
            internal void UpdateBarItem()
            {
                UpdateBarItem(_pendingUpdates | UpdateMask.CheapAttributes);
            }

            #endregion END OF Internal Methods
        }

        #endregion END OF CommandTag

        #region class ToggleCommandTag

        /// <summary>
        /// Tag for toggle buttons; its casts require the command to be an IToggleCommand and the
        /// item to be a BarCheckItem.
        /// </summary>
        internal class ToggleCommandTag : CommandTag
        {
            #region Static Methids

            internal ToggleCommandTag(ICommand command, BarItem item)
                : base(command, item) { }

            #endregion END OF Static Methids

            #region Internal Methods

            /// <summary>
            /// The checked state is copied on every update, whatever the mask holds, inside the
            /// item's update bracket when it supports one.
            /// </summary>
            protected override void UpdateInternal(UpdateMask mask)
            {
                IToggleCommand command = (IToggleCommand)Command;

                IBeginUpdate beginUpdate = BarItem as IBeginUpdate;

                if (beginUpdate != null) { beginUpdate.BeginUpdate(); }
                ((BarCheckItem)BarItem).Checked = command.Checked;
                if (beginUpdate != null) { beginUpdate.EndUpdate(); }
            }

            /// <summary>
            /// The item's new Down state is written into the command before Execute, so the command
            /// runs with the state the user just chose.
            /// </summary>
            internal void ToggleCommandItem_ToggleChanged(object sender, ItemClickEventArgs e)
            {
                BarBaseButtonItem item = (BarBaseButtonItem)BarItem;
                IToggleCommand command = (IToggleCommand)Command;

                command.Checked = item.Down;
                Command.Execute();
            }
            #endregion END OF Internal Methods
        }

        #endregion END OF class ToggleCommandTag


        #region class BarItemCollectionController

        /// <summary>
        /// Decides where each newly built item's link goes; a null bar manager makes CreateBarItems
        /// skip the whole collection.
        /// </summary>
        internal abstract class BarItemCollectionController
        {
            #region Private fields

            private BarManager _barManager;

            #endregion END OF Private fields

            protected BarItemCollectionController(BarManager barManager)
            {
                _barManager = barManager;
            }

            #region Properties

            protected internal BarManager BarManager
            {
                get { return _barManager; }
            }

            #endregion END OF Properties

            #region Public methods

            /// <summary>
            /// Adds the item to the controller's container and returns the link, on which
            /// CreateBarItems may set BeginGroup.
            /// </summary>
            public abstract BarItemLink AddBarItem(BarItem barItem);

            #endregion END OF Public methods

            #region Protected internal methods

            /// <summary>
            /// False means CreateBarItems also adds each new item to the bar manager's Items.
            /// </summary>
            protected internal virtual bool SuppressAdditionToBarManager
            {
                get { return false; }
            }

            #endregion END OF Protected internal methods

            #region Public virtual methods

            /// <summary>
            /// These hooks bracket the CreateBarItems loop, letting a controller create its
            /// container first and attach it at the end.
            /// </summary>
            public virtual void BeforeAddition() { }

            public virtual void AfterAddition() { }

            #endregion END OF Public virtual methods
        }

        #endregion END OF class BarItemCollectionController


        #region class BarItemBuilder

        /// <summary>
        /// Build runs a fixed sequence that subclasses customise: create the item, create its tag,
        /// store the tag in item.Tag, then bind events.
        /// </summary>
        internal abstract class BarItemBuilder
        {
            #region Properties

            protected BarManager BarManager { get; private set; }

            protected ICommand Command { get; private set; }

            #endregion END OF Properties

            protected BarItemBuilder(ICommand command, BarManager barManager)
            {
                Command = command;
                BarManager = barManager;
            }

            #region Public methods

            public BarItem Build()
            {
                BarItem item = CreateBarItem();
                CommandTag commandTag = CreateCommandTag(item);
                // Event handlers in the editor builders look the command up through item.Tag, so
                // the tag must be stored before any of them can fire.
                item.Tag = commandTag;
                Bind(item, commandTag);

                return item;
            }

            #endregion END OF Public methods

            #region Protected abstract methods

            protected abstract BarItem CreateBarItem();

            #endregion END OF Protected abstract methods

            #region Protected virtual methods

            protected virtual CommandTag CreateCommandTag(BarItem barItem)
            {
                CommandTag tag = new CommandTag(Command, barItem);
                return tag;
            }

            /// <summary>
            /// By default a click executes the command; toggle, drop-down and editor builders
            /// replace this binding.
            /// </summary>
            protected virtual void Bind(BarItem barItem, CommandTag commandTag)
            {
                barItem.ItemClick += commandTag.CommandItem_ItemClick;
            }

            #endregion END OF Protected virtual methods
        }

        #endregion BarItemBuilder

        #region class ButtonBarItemBuilder

        /// <summary>
        /// Plain button with the default tag and click binding.
        /// </summary>
        internal sealed class ButtonBarItemBuilder : BarItemBuilder
        {
            #region Static Methods

            internal ButtonBarItemBuilder(ICommand command, BarManager barManager)
                : base(command, barManager) { }

            #endregion END OF Static Methods

            #region Overrided methods

            protected override BarItem CreateBarItem()
            {
                BarButtonItem item = new BarButtonItem();
                return item;
            }

            #endregion END OF Overrided methods
        }

        #endregion END OF class ButtonBarItemBuilder

        #region class ToggleButtonBarItemBuilder

        internal sealed class ToggleButtonBarItemBuilder : BarItemBuilder
        {
            #region Static Methods

            internal ToggleButtonBarItemBuilder(ICommand command, BarManager barManager)
                : base(command, barManager) { }

            #endregion END OF Static Methods

            #region Protected overrided methods

            protected override BarItem CreateBarItem()
            {
                IToggleCommand command = Command as IToggleCommand;
                // Toggle buttons need an IToggleCommand; any other command is rejected with
                // ArgumentException.
                if (command == null) { throw new ArgumentException(Messages.BarItemHelper_IncompatibleCommand); }

                BarToggleButtonItem item =new BarToggleButtonItem();

                item.ButtonStyle = BarButtonStyle.Check;
                item.GroupIndex = command.GroupIndex;
                item.Checked = command.Checked;

                // With no bar manager the item is neither registered here nor given the command's
                // AllowAllUnchecked setting.
                if (BarManager != null)
                {
                    BarManager.Items.Add(item);
                    item.AllowAllUp = command.AllowAllUnchecked;
                }

                return item;
            }

            protected override CommandTag CreateCommandTag(BarItem barItem)
            {
                ToggleCommandTag tag = new ToggleCommandTag(Command, barItem);
                return tag;
            }

            /// <summary>
            /// The toggle binding replaces the click binding, so the command is executed once per
            /// toggle, by the tag's handler, after receiving the new checked state.
            /// </summary>
            protected override void Bind(BarItem barItem, CommandTag commandTag)
            {
                ((BarToggleButtonItem)barItem).ToggleChanged +=
                    ((ToggleCommandTag)commandTag).ToggleCommandItem_ToggleChanged;
            }

            #endregion END OF Protected overrided methods
        }

        #endregion END OF class ToggleButtonBarItemBuilder


        #region class SplitButtonBarItemBuilder

        /// <summary>
        /// Builds a drop-down-style button whose main part executes the command through the default
        /// click binding and whose arrow shows a popup menu of the command's child commands.
        /// </summary>
        internal sealed class SplitButtonBarItemBuilder : BarItemBuilder
        {
            #region Static Methods

            internal SplitButtonBarItemBuilder(ICommand command, BarManager barManager)
                : base(command, barManager) { }

            #endregion END OF Static Methods

            #region Overrided methods

            protected override BarItem CreateBarItem()
            {
                BarButtonItem item = new BarButtonItem();
                item.ButtonStyle = BarButtonStyle.DropDown;

                // Children come from the command's collection; with no bar manager, or a command
                // without a collection, no popup is created or attached.
                CreateBarItems(Command, new SplitButtonBarItemCollectionController(item, BarManager));

                return item;
            }

            #endregion END OF Overrided methods

            /// <summary>
            /// Collects child items into a popup menu that is attached to the split button only
            /// after every child has been added.
            /// </summary>
            private sealed class SplitButtonBarItemCollectionController : BarItemCollectionController
            {
                #region Private fields

                private PopupMenu _popup;
                private BarButtonItem _splitButton;

                #endregion END OF Private fields

                public SplitButtonBarItemCollectionController(BarButtonItem splitButton,
                    BarManager barManager)
                    : base(barManager)
                {
                    _splitButton = splitButton;
                }

                #region Public overrided methods

                public override void BeforeAddition()
                {
                    // The popup is created here, so AddBarItem depends on BeforeAddition having
                    // run first.
                    _popup = new PopupMenu();
                }

                public override BarItemLink AddBarItem(BarItem barItem)
                {
                    BarItemLink link = _popup.ItemLinks.Add(barItem);
                    return link;
                }

                public override void AfterAddition()
                {
                    _popup.Manager = BarManager;
                    _splitButton.DropDownControl = _popup;

                    // Children are refreshed from their commands each time the drop-down opens.
                    _popup.BeforePopup += PopupMenu_BeforePopup;
                }

                #endregion END OF Public overrided methods
            }
        }

        #endregion END OF class SplitButtonBarItemBuilder

        #region class DropDownButtonBarItemBuilder

        /// <summary>
        /// Builds a sub item whose children are the command's child commands; the sub item itself
        /// runs no command when clicked.
        /// </summary>
        internal sealed class DropDownButtonBarItemBuilder : BarItemBuilder
        {
            #region Static Methods

            internal DropDownButtonBarItemBuilder(ICommand command, BarManager barManager)
                : base(command, barManager) { }

            #endregion END OF Static Methods

            #region Overrided methods

            protected override BarItem CreateBarItem()
            {
                BarSubItem item = new BarSubItem();
                // The children are refreshed from their commands each time the sub item opens.
                item.Popup += DropDownButton_Popup;
                CreateBarItems(Command, new DropDownButtonBarItemCollectionController(item, BarManager));

                return item;
            }

            /// <summary>
            /// Left empty on purpose so that clicking the sub item only opens it.
            /// </summary>
            protected override void Bind(BarItem barItem, CommandTag commandTag)
            {
            }

            #endregion END OF Overrided methods

            /// <summary>
            /// Adds each child directly to the sub item.
            /// </summary>
            private sealed class DropDownButtonBarItemCollectionController : BarItemCollectionController
            {
                #region Private fields

                private BarSubItem _subItem;

                #endregion END OF Private fields

                public DropDownButtonBarItemCollectionController(BarSubItem subItem,
                    BarManager barManager)
                    : base(barManager)
                {
                    _subItem = subItem;
                }

                #region Public overrided methods

                public override BarItemLink AddBarItem(BarItem barItem)
                {
                    BarItemLink link = _subItem.AddItem(barItem);
                    return link;
                }

                #endregion END OF Public overrided methods
            }
        }

        #endregion END OF class DropDownButtonBarItemBuilder

        #region class EditorBarItemBuilder

        /// <summary>
        /// Editors react to value changes rather than clicks, so the click binding is removed.
        /// </summary>
        internal abstract class EditorBarItemBuilder : BarItemBuilder
        {
            protected EditorBarItemBuilder(ICommand command, BarManager barManager)
                : base(command, barManager) { }

            #region Protected overrided methods

            protected override void Bind(BarItem barItem, CommandTag commandTag)
            {
            }

            #endregion END OF Protected overrided methods
        }

        #endregion END OF class EditorBarItemBuilder

        #region class CheckBoxBarItemBuilder

        /// <summary>
        /// Check-box editor; the direct cast means a command that is not an IToggleCommand throws
        /// InvalidCastException.
        /// </summary>
        internal sealed class CheckBoxBarItemBuilder : EditorBarItemBuilder
        {
            #region Static Methods

            public CheckBoxBarItemBuilder(ICommand command, BarManager barManager)
                : base(command, barManager) { }

            #endregion END OF Static Methods

            #region Protected overrided methods

            protected override BarItem CreateBarItem()
            {
                IToggleCommand toggleCommand = (IToggleCommand)Command;

                RepositoryItemCheckEdit repository = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
                repository.UseParentBackground = true;
                repository.AutoWidth = true;
                BarEditItem editItem = new BarEditItem(BarManager, repository);
                editItem.CaptionAlignment = HorzAlignment.Far;
                editItem.EditValue = toggleCommand.Checked;
                // The handler captures editItem and reads its Tag when the event fires, by which
                // time Build has stored the tag; it writes the new checked state into the command
                // and then executes it.
                repository.CheckedChanged += (sender, e) =>
                    {
                        CheckEdit box = ((CheckEdit)sender);
                        CommandTag tag = (CommandTag)editItem.Tag;
                        IToggleCommand command = (IToggleCommand)tag.Command;
                        command.Checked = box.Checked;
                        tag.Command.Execute();
                    };

                return editItem;
            }

            #endregion END OF Protected overrided methods
        }

        #endregion END OF class CheckBoxBarItemBuilder


        #region class SpinnerBarItemBuilder

        /// <summary>
        /// Common base for the int and double spinners; it adds nothing to the editor base.
        /// </summary>
        internal abstract class SpinnerBarItemBuilder : EditorBarItemBuilder
        {
            protected SpinnerBarItemBuilder(ICommand command, BarManager barManager)
                : base(command, barManager) { }
        }

        #region class SpinnerCommandTag<T>

        /// <summary>
        /// Tag for spinner items; T must match the value type of the command, or the cast to
        /// IValueCommand&lt;T&gt; fails.
        /// </summary>
        internal class SpinnerCommandTag<T> : CommandTag
            where T : struct
        {
            #region Static Methids

            internal SpinnerCommandTag(ICommand command, BarItem item)
                : base(command, item) { }

            #endregion END OF Static Methids

            #region Internal Methods

            protected override void UpdateInternal(UpdateMask mask)
            {
                // The value is copied only when the Value bit is pending, that is after creation
                // or a Changed event.
                if ((mask & UpdateMask.Value) != 0)
                {
                    IValueCommand<T> command = (IValueCommand<T>)Command;
                    BarItem.BeginUpdate();
                    try
                    {
                        ((BarEditItem)BarItem).EditValue = command.Value;
                    }
                    finally
                    {
                        // The finally block closes the item's update bracket even if reading the
                        // command value throws.
                        BarItem.EndUpdate();
                    }
                }
            }

            #endregion END OF Internal Methods
        }

        #endregion END OF class SpinnerCommandTag<T>


        #region class SpinnerBarItemBuilderInt32

        /// <summary>
        /// Whole-number spinner bound to an IValueCommand&lt;int&gt;.
        /// </summary>
        internal sealed class SpinnerBarItemBuilderInt32 : SpinnerBarItemBuilder
        {
            #region Private fields

            private IValueCommand<int> _intCommand;

            #endregion END OF Private fields

            #region Static Methods

            public SpinnerBarItemBuilderInt32(ICommand command, BarManager barManager)
                : base(command, barManager)
            {
                // CreateBarItem only picks this builder after checking that the command is an
                // IValueCommand<int>, so this cast holds.
                _intCommand = (IValueCommand<int>)command;
            }

            #endregion END OF Static Methods

            #region Protected overrided methods

            protected override BarItem CreateBarItem()
            {

                RepositoryItemSpinEdit repositoryItem = new RepositoryItemSpinEdit();

                // The int limits and step widen to decimal without loss.
                repositoryItem.MinValue = _intCommand.MinValue;
                repositoryItem.MaxValue = _intCommand.MaxValue;
                repositoryItem.Increment = _intCommand.Delta;
                // The editor is kept to whole numbers to match the command's int value.
                repositoryItem.IsFloatValue = false;
                repositoryItem.EditFormat.FormatType = FormatType.Numeric;
                repositoryItem.EditFormat.FormatString = _intCommand.FormatString;
                // The display format copies the edit format, so the shown text matches what is
                // typed.
                repositoryItem.DisplayFormat.Assign(repositoryItem.EditFormat);

                BarEditItem item = new BarEditItem(BarManager, repositoryItem);

                item.EditValue = _intCommand.Value;

                // The handler is static and finds the command through the item's Tag.
                item.EditValueChanged += BarItem_EditValueChanged;
                item.CaptionAlignment = HorzAlignment.Far;
                item.Width = 70;

                return item;
            }

            protected override CommandTag CreateCommandTag(BarItem barItem)
            {
                return new SpinnerCommandTag<int>(Command, barItem);
            }

            #endregion END OF Protected overrided methods

            #region Static Methods

            private static void BarItem_EditValueChanged(object sender, EventArgs e)
            {
                BarEditItem item = (BarEditItem)sender;
                CommandTag tag = (CommandTag)item.Tag;
                IValueCommand<int> command = (IValueCommand<int>)tag.Command;

                // The editor value is converted to decimal first and then
                // narrowed; a fraction is cut off, e.g. 3.7 becomes 3.
                int newValue = (int)Convert.ToDecimal(item.EditValue);

                // The command receives the new value before it runs.
                command.Value = newValue;
                tag.Command.Execute();
            }

            #endregion END OF Static Methods
        }

        #endregion END OF class SpinnerBarItemBuilderInt32


        #region class SpinnerBarItemBuilderDouble

        /// <summary>
        /// Fractional spinner bound to an IValueCommand&lt;double&gt;.
        /// </summary>
        internal sealed class SpinnerBarItemBuilderDouble : SpinnerBarItemBuilder
        {
            #region Private fields

            private IValueCommand<double> _doubleCommand;

            #endregion END OF Private fields

            #region Static Methods

            public SpinnerBarItemBuilderDouble(ICommand command, BarManager barManager)
                : base(command, barManager)
            {
                // CreateBarItem only picks this builder after checking that the command is an
                // IValueCommand<double>, so this cast holds.
                _doubleCommand = (IValueCommand<double>)command;
            }

            #endregion END OF Static Methods

            #region Protected overrided methods

            protected override BarItem CreateBarItem()
            {

                RepositoryItemSpinEdit repositoryItem = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();

                // Converting double to decimal throws OverflowException for NaN, infinity or
                // values outside decimal's range, so the command's limits and step must stay
                // within it; double.MaxValue as a limit would throw.
                repositoryItem.MinValue = (decimal)_doubleCommand.MinValue;
                repositoryItem.MaxValue = (decimal)_doubleCommand.MaxValue;
                repositoryItem.Increment = (decimal)_doubleCommand.Delta;
                // Allows fractional input, matching the command's double value.
                repositoryItem.IsFloatValue = true;
                repositoryItem.EditFormat.FormatType = FormatType.Numeric;
                repositoryItem.EditFormat.FormatString = _doubleCommand.FormatString;
                repositoryItem.DisplayFormat.Assign(repositoryItem.EditFormat);

                BarEditItem item = new BarEditItem(BarManager, repositoryItem);
                item.EditValue = _doubleCommand.Value;

                item.EditValueChanged += BarItem_EditValueChanged;
                item.CaptionAlignment = HorzAlignment.Far;
                item.Width = 70;

                return item;
            }

            protected override CommandTag CreateCommandTag(BarItem barItem)
            {
                return new SpinnerCommandTag<double>(Command, barItem);
            }

            #endregion END OF Protected overrided methods

            #region Static Methods

            private static void BarItem_EditValueChanged(object sender, EventArgs e)
            {
                BarEditItem item = (BarEditItem)sender;
                CommandTag tag = (CommandTag)item.Tag;
                IValueCommand<double> command = (IValueCommand<double>)tag.Command;

                // The editor value may be boxed as decimal or double, so it is converted
                // rather than unboxed.
                double newValue = Convert.ToDouble(item.EditValue);

                // The command receives the new value before it runs.
                command.Value = newValue;
                tag.Command.Execute();
            }

            #endregion END OF Static Methods
        }

        #endregion END OF class SpinnerBarItemBuilderDouble

        #endregion END OF class SpinnerBarItemBuilder

        #region class InRibbonGalleryBarItemBuilder

        /// <summary>
        /// Builds a ribbon gallery listing the child commands of a collection command; clicking a
        /// gallery entry runs that entry's command.
        /// </summary>
        internal sealed class InRibbonGalleryBarItemBuilder : BarItemBuilder
        {
            #region Static Methods

            public InRibbonGalleryBarItemBuilder(ICommand command, BarManager barManager)
                : base(command, barManager) { }

            #endregion END OF Static Methods

            private void BuildGalleryItems(InRibbonGallery gallery, CommandLinkCollection commandLinks)
            {
                // Only the commands are used; the links' control flags play no part in a gallery.
                BuildGalleryItems(gallery, commandLinks.Select(link => link.Command));
            }

            /// <summary>
            /// All entries go into one group; commands that are not visual are skipped, and hidden
            /// ones are added but not visible.
            /// </summary>
            private void BuildGalleryItems(InRibbonGallery gallery, IEnumerable<ICommand> commands)
            {
                GalleryItemGroup group = new GalleryItemGroup();
                gallery.Groups.Add(group);
                gallery.ShowItemText = true;
                // Entries show the large icon at 32 by 32 pixels with their caption.
                gallery.ImageSize = new System.Drawing.Size(32, 32);
                foreach (ICommand command in commands)
                {
                    IVisualCommand visualCommand = command as IVisualCommand;
                    if (visualCommand != null)
                    {
                        GalleryItem item = new GalleryItem();
                        item.Caption = visualCommand.Title;
                        item.Description = visualCommand.Description;
                        item.Image = visualCommand.LargeIcon;
                        item.Visible = visualCommand.Visible;
                        // The command is kept in the entry's Tag, which GalleryItemClicked reads
                        // back.
                        item.Tag = command;

                        item.ItemClick += galleryItem_ItemClick;

                        group.Items.Add(item);
                    }
                }
            }

            /// <summary>
            /// Here a link collection is tried before a plain command collection, the reverse of
            /// CreateBarItems; a command offering neither throws ArgumentException.
            /// </summary>
            private void BuildGalleryItems(InRibbonGallery gallery)
            {
                ICommandLinkCollectionCommand linkCollectionCommand = Command as ICommandLinkCollectionCommand;
                if (linkCollectionCommand != null)
                {
                    BuildGalleryItems(gallery, linkCollectionCommand.CommandLinks);
                    return;
                }

                ICommandCollectionCommand commandCollectionCommand = Command as ICommandCollectionCommand;
                if (commandCollectionCommand != null)
                {
                    BuildGalleryItems(gallery, (IEnumerable<ICommand>)commandCollectionCommand.Commands);
                    return;
                }

                throw new ArgumentException(Messages.BarItemHelper_IncompatibleCommand);
            }

            /// <summary>
            /// The cast holds for entries made by BuildGalleryItems, which store the command in the
            /// Tag.
            /// </summary>
            private static void GalleryItemClicked(GalleryItem galleryItem)
            {
                ICommand command = (ICommand)galleryItem.Tag;
                command.Execute();
            }

            #region Event Handlers

            private static void galleryItem_ItemClick(object sender, GalleryItemClickEventArgs e)
            {
                GalleryItem galleryItem = (GalleryItem)sender;
                GalleryItemClicked(galleryItem);
            }

            #endregion END OF Event Handlers

            #region Protected overrided methods

            /// <summary>
            /// The gallery item keeps the default click binding from Bind, so its ItemClick runs
            /// the collection command itself, apart from the entry clicks.
            /// </summary>
            protected override BarItem CreateBarItem()
            {
                RibbonGalleryBarItem item = new RibbonGalleryBarItem(BarManager);

                // The handler is attached before entries are added, so it is ready for the
                // drop-down gallery whenever it is first created.
                item.Gallery.InitDropDownGallery += Gallery_InitDropDownGallery;

                BuildGalleryItems(item.Gallery);

                item.Gallery.ColumnCount = 4;

                return item;
            }

            #endregion END OF Protected overrided methods


            #region Event Handlers

            /// <summary>
            /// The drop-down form of the gallery is created separately; it is kept in sync with the
            /// in-ribbon gallery, and its clicks are routed to GalleryItemClicked.
            /// </summary>
            private static void Gallery_InitDropDownGallery(object sender,
                InplaceGalleryEventArgs e)
            {
                e.PopupGallery.SynchWithInRibbonGallery = true;
                e.PopupGallery.ItemClick += PopupGallery_ItemClick;
            }

            private static void PopupGallery_ItemClick(object sender,
                DevExpress.XtraBars.Ribbon.GalleryItemClickEventArgs e)
            {
                GalleryItemClicked(e.Item);
            }

            #endregion END OF Event Handlers
        }

        #endregion END OF class InRibbonGalleryBarItemBuilder

        #region class PopupMenuCollectionController

        /// <summary>
        /// Adds each item as a link of a popup menu and leaves the bar manager to own the item.
        /// </summary>
        internal class PopupMenuCollectionController : BarItemCollectionController
        {
            #region Private fields

            private PopupMenu _popupMenu;

            #endregion END OF Private fields

            #region Static methods

            public PopupMenuCollectionController(PopupMenu popupMenu, BarManager barManager)
                : base(barManager)
            {
                _popupMenu = popupMenu;
            }

            #endregion END OF Static methods

            #region Public overrided methods

            public override BarItemLink AddBarItem(BarItem barItem)
            {
                return _popupMenu.ItemLinks.Add(barItem);
            }

            #endregion END OF Public overrided methods
        }

        #endregion END OF class PopupMenuCollectionController

        #region class RibbonPopupMenuCollectionController

        /// <summary>
        /// For popup menus on a ribbon: items are linked into the menu and registered in the
        /// ribbon's Items instead of the bar manager's.
        /// </summary>
        internal sealed class RibbonPopupMenuCollectionController : PopupMenuCollectionController
        {
            #region Private fields

            private RibbonControl _ribbon;

            #endregion END OF Private fields

            #region Properties

            protected internal override bool SuppressAdditionToBarManager
            {
                get { return true; }
            }

            #endregion END OF Properties

            #region Static methods

            /// <summary>
            /// ribbon.Manager is read before the body runs, so a null ribbon throws here.
            /// </summary>
            public RibbonPopupMenuCollectionController(PopupMenu popupMenu, RibbonControl ribbon)
                : base(popupMenu, ribbon.Manager)
            {
                _ribbon = ribbon;
            }

            #endregion END OF Static methods

            #region Public overrided methods

            public override BarItemLink AddBarItem(BarItem barItem)
            {
                BarItemLink result = base.AddBarItem(barItem);
                // The item is linked into the menu first and then registered with the ribbon.
                _ribbon.Items.Add(barItem);

                return result;
            }

            #endregion END OF Public overrided methods
        }

        #endregion END OF class RibbonPopupMenuCollectionController

        #endregion END OF Nested types
    }
}
