namespace draraLix.ApplicationFramework4.Commands
{
    using System;
    using System.Collections.Specialized;
    using draraLix.Collections.ObjectModel;

    using draraLix.ApplicationFramework4.Commands.Standard;
    using draraLix.ApplicationFramework4.Resources;

    /// <summary>
    /// Represents a collection of commands.
    /// </summary>
    /// <remarks>
    /// The framework creates one collection of commands for the application-wide command list.
    /// Each document may also have its own command collection, with commands that are specific to the document.
    /// </remarks>
    public class CommandCollection : ObservableKeyedCollection<string, ICommand>
    {
        CommandManager _manager;

        protected override string GetKeyForItem(ICommand item)
        {
            return item.Name;
        }

        public bool TryGetValue(string key, out ICommand value)
        {
            return Dictionary.TryGetValue(key, out value);
        }

        /// <summary>
        /// Adds a command to the list
        /// </summary>
        /// <param name="type"></param>
        public ICommand Add(Type type)
        {
            // The type needs a parameterless constructor; AppFramework is set through InsertItem
            // when the command is added.
            var result = (ICommand) Activator.CreateInstance(type);
            Add(result);
            return result;
        }

        public CommandCollection(CommandManager manager)
        {
            _manager = manager;
        }

        /// <summary>
        /// Adds or replaces a command in the list.
        /// </summary>
        public ICommand Add(Type type, bool replaceExisting)
        {
            var newItem = (ICommand)Activator.CreateInstance(type);
            StandardCommand sc = newItem as StandardCommand;
            if (sc != null)
            {
                sc.AppFramework = _manager.AppFramework;
            }
            ICommand oldItem = this[newItem.Name];

            // Add and the index setter go through InsertItem and SetItem, which keep the key
            // dictionary and the ordered item list together and raise the change notification.
            if (oldItem == null)
            {
                Add(newItem);
            } else if (replaceExisting)
            {
                this[IndexOf(oldItem)] = newItem;
            }

            // Without replaceExisting an existing command wins and is returned, and the new
            // instance is dropped without any change event.
            return oldItem != null && !replaceExisting ? oldItem : newItem;
        }

        /// <summary>
        /// Adds or replaces a command in the list.
        /// </summary>
        public ICommand AddOrReplace(Type type)
        {
            return Add(type, true);
        }

        /// <summary>
        /// Replaces the item at the specified index within the underlying list.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        protected override void SetItem(int index, ICommand item)
        {
            base.SetItem(index, item);
            StandardCommand sc = item as StandardCommand;
            if(sc != null)
            {
                sc.AppFramework = _manager.AppFramework;
            }
        }

        /// <summary>
        /// Inserts an item into the underlying list at the specified index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        protected override void InsertItem(int index, ICommand item)
        {
            base.InsertItem(index, item);
            StandardCommand sc = item as StandardCommand;
            if (sc != null)
            {
                sc.AppFramework = _manager.AppFramework;
            }
        }
    }
}
