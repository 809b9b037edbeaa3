/*
 * Observable list of command links, kept sorted by each link's order and shared by reference
 * count. Adding a command that already has a link only raises that link's ReferenceCount. Removing
 * through Remove or RemoveAt drops the link only when the count falls to zero, so repeated merges
 * of the same command can coexist. Add places links by order through InsertItem, while Insert
 * bypasses the ordering through the _respectInsertIndex flag. Links are built by
 * CreateCommandLink, which lets the face substitute its own link, and the collection follows
 * replacements in the framework's command list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using draraLix.ApplicationFramework4.Commands;
using draraLix.ApplicationFramework4.Commands.Standard;

using draraLix.ApplicationFramework4.Resources;
using System.Collections.Specialized;

namespace draraLix.ApplicationFramework4.Face
{
    public class CommandLinkCollection : ObservableCollection<CommandLink>
    {
        #region Variables

        protected IAppFramework AppFramework { get; private set; }
        /// <summary>
        /// True only while Insert calls base.Insert, telling InsertItem to keep the caller's index
        /// instead of sorting by order.
        /// </summary>
        private bool _respectInsertIndex;

        #endregion

        /// <summary>
        /// Subscribes to the framework's command list, so both the framework and its CommandManager
        /// must already exist.
        /// </summary>
        public CommandLinkCollection( IAppFramework framework )
        {
            AppFramework = framework;
            AppFramework.CommandManager.Commands.CollectionChanged += Commands_CollectionChanged;
        }

        public void Add( ICommand command )
        {
            this.Add( command, CommandHelper.AutoSelectControlForCommand( command ) );
        }

        public void Add( ICommand command, int order )
        {
            this.Add( command, CommandHelper.AutoSelectControlForCommand( command ), order );
        }

        /// <summary>
        /// A link for the same command instance is reused: its ReferenceCount goes up, and the
        /// given control and order are ignored. Otherwise a new link is created and placed by
        /// order.
        /// </summary>
        public void Add( ICommand command, CommandControl control, int order )
        {
            var link = FindLinkByCommand( command );
            if ( link != null )
            {
                ++link.ReferenceCount;
                return;
            }

            link = CreateCommandLink( command, control, order );

            base.Add( link );
        }

        public void Add( ICommand command, CommandControl control )
        {
            this.Add( command, control, 0 );
        }

        /// <summary>
        /// BeginGroup is a flag OR-ed into the control value.
        /// </summary>
        public void Add( ICommand command, CommandControl control, bool beginGroup )
        {
            if ( beginGroup )
                control |= CommandControl.BeginGroup;

            this.Add( command, control, 0 );
        }

        /// <summary>
        /// Only commands implementing IRibbonCommand are accepted. The ribbon style bits are OR-ed
        /// into the control value, and the result is added with order 0.
        /// </summary>
        public void Add( ICommand command, CommandControl control, RibbonCommandControlStyle style )
        {
            var ribbonCommand = command as IRibbonCommand;
            if ( ribbonCommand == null )
                throw new ArgumentException( Messages.Ribbon_CommandIsNotRibbon, "command" );

            uint res = (uint)control | (uint)style;
            this.Add( command, (CommandControl)res );
        }

        public void Add( ICommand command, CommandControl control, 
            RibbonCommandControlStyle style, bool beginGroup )
        {
            var ribbonCommand = command as IRibbonCommand;
            if ( ribbonCommand == null )
                throw new ArgumentException( Messages.Ribbon_CommandIsNotRibbon, "command" );

            uint val = (uint)control | (uint)style;
            if ( beginGroup )
                val |= (uint)CommandControl.BeginGroup;
            this.Add( command, (CommandControl)val );
        }

        public void Insert( int index, ICommand command )
        {
            this.Insert( index, command, CommandHelper.AutoSelectControlForCommand( command ) );
        }

        /// <summary>
        /// Uses the same reuse rule as Add, so an already linked command only gets its count raised
        /// and is not moved. A new link gets order 0 but is placed exactly at index.
        /// </summary>
        public void Insert( int index, ICommand command, CommandControl control )
        {
            var link = FindLinkByCommand( command );
            if ( link != null )
            {
                ++link.ReferenceCount;
                return;
            }

            link = CreateCommandLink( command, control, 0 );
            // The flag is reset in finally, so a failing insert cannot leave later Adds ignoring
            // the order.
            try
            {
                _respectInsertIndex = true;
                base.Insert( index, link );
            }
            finally
            {
                _respectInsertIndex = false;
            }
        }

        #region Shortcut Variants of Add and Insert methods

        public ICommand Add( string commandName )
        {
            return Add( commandName, 0 );
        }

        /// <summary>
        /// When the name lookup yields null, nothing is added and null is returned.
        /// </summary>
        public ICommand Add( string commandName, int order )
        {
            ICommand command = AppFramework.CommandManager.Commands[ commandName ];
            if ( command != null )
                this.Add( command, order );

            return command;
        }

        public ICommand Add( string commandName, CommandControl control, RibbonCommandControlStyle style )
        {
            ICommand cmd = AppFramework.CommandManager.Commands[ commandName ];
            if ( cmd != null )
                this.Add( cmd, control, style );

            return cmd;
        }

        public void Insert( int index, string commandName )
        {
            ICommand command = AppFramework.CommandManager.Commands[ commandName ];
            if ( command != null )
                this.Insert( index, command );
        }

        /// <summary>
        /// Removes the first link whose command has this name. Because removal goes through
        /// RemoveItem, this may only lower the link's reference count. An unknown name does
        /// nothing.
        /// </summary>
        public void Remove( string commandName )
        {
            CommandLink linkToRemove = null;
            foreach ( CommandLink link in this )
                if ( link.Command.Name == commandName )
                {
                    linkToRemove = link;
                    break;
                }
            if ( linkToRemove != null )
                base.Remove( linkToRemove );
        }

        public void Add( string commandName, CommandControl control )
        {
            // locate command
            ICommand cmd = AppFramework.CommandManager.Commands[ commandName ];
            if (cmd != null)
                this.Add(cmd, control);
        }
        #endregion

        /// <summary>
        /// Reacts only to Replace changes in the framework's command list. It notes where the old
        /// command's link sits, removes that link by name, and inserts the new command at the noted
        /// index. Other change kinds are ignored.
        /// </summary>
        public void Commands_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                int iOldIndex = -1;
                // With several old items, the index found last is the one used for every new
                // command.
                foreach (ICommand oldCommand in e.OldItems)
                {
                    // replace handling
                    foreach (var link in this)
                        if (link.Command == oldCommand)
                            iOldIndex = this.IndexOf(link);

                    this.Remove(oldCommand.Name);

                }

                foreach (ICommand newCommand in e.NewItems)
                {
                    // If no link matched any old command, the new command is not added.
                    if (iOldIndex != -1)
                        this.Insert(iOldIndex, newCommand.Name);
                }
            }
        }

        #region Index Helpers

        public int IndexOf( string commandName )
        {
            for ( int i = 0; i < Count; i++ )
                if ( base[ i ].Command.Name == commandName )
                    return i;

            return -1;
        }

        #endregion

        /// <summary>
        /// Matches the same command instance by reference, not by name, and returns null when
        /// nothing matches.
        /// </summary>
        protected internal CommandLink FindLinkByCommand( ICommand command )
        {
            foreach ( var link in this.Items )
                if ( link.Command == command )
                    return link;

            return null;
        }

        /// <summary>
        /// Order 0 gives a plain CommandLink and any other order an OrderedCommandLink. When the
        /// face implements ICommandLinkFactory, the link it returns is used instead.
        /// </summary>
        protected CommandLink CreateCommandLink( ICommand command, CommandControl control, int order )
        {
            CommandLink link = 
                ( order == 0 ) ?
                new CommandLink( command, control ) :
                new OrderedCommandLink( command, control, order );

            var linkFactory = AppFramework.Face as ICommandLinkFactory;
            if ( linkFactory != null )
                link = linkFactory.CreateCommandLink( link );

            return link;
        }

        /// <summary>
        /// Re-adds each of the other collection's links with its command, control and order.
        /// Commands already present just gain a reference, which Unmerge takes back later.
        /// </summary>
        internal void Merge(CommandLinkCollection otherCollection)
        {
            foreach (var link in otherCollection)
                this.Add(link.Command, link.Control, CommandLink.GetCommandOrder(link));
        }

        /// <summary>
        /// Removes once per link of the other collection, so a link that is also held by another
        /// merge stays while its count is above zero.
        /// </summary>
        internal void Unmerge(CommandLinkCollection otherCollection)
        {
            foreach (var link in otherCollection)
            {
                var linkToRemove = FindLinkByCommand(link.Command);
                this.Remove(linkToRemove);
            }
        }

        #region Order Handling

        /// <summary>
        /// Unless Insert asked for an exact index, the requested index is ignored and the item goes
        /// after every link whose order is less than or equal to its own. Example: with orders 0,
        /// 0, 5, 10, a new item of order 5 stops at the 10 and lands at index 3, after the existing
        /// 5. Collection.Add also reaches here, which is how Add keeps the list sorted.
        /// </summary>
        protected override void InsertItem( int index, CommandLink item )
        {
            if (_respectInsertIndex)
            {
                base.InsertItem(index, item);
                return;
            }

            int itemOrder = CommandLink.GetCommandOrder(item);

            int realIndex = 0;
            for ( int length = this.Count; realIndex < length; realIndex++ )
            {
                int indexOrder = CommandLink.GetCommandOrder( this[ realIndex ] );
                if ( indexOrder > itemOrder )
                    break;
            }

            base.InsertItem( realIndex, item );
        }

        #endregion

        /// <summary>
        /// The link's ReferenceCount is lowered, and the link leaves the list only when that count
        /// reaches zero, so a removal can leave the item in place.
        /// </summary>
        protected override void RemoveItem( int index )
        {
            var link = this.Items[ index ];
            if ( --link.ReferenceCount == 0 )
                base.RemoveItem( index );
        }
    }

}
