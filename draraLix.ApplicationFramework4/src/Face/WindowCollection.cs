/*
 * A string-keyed window dictionary whose add, remove, set and clear operations call abstract
 * hooks, so a subclass can check windows and attach or detach them. Adding checks the window
 * first, stores it, then calls AddWindow. Removing calls RemoveWindow only after the entry has
 * actually been removed.
 */
using System.Collections.Generic;
using draraLix.Collections.ObjectModel;

namespace draraLix.ApplicationFramework4.Face
{
    public abstract class WindowCollection : DictionaryBase<string, IWindow>
    {
        protected WindowCollection()
        {
        }

        protected abstract void CheckWindow(IWindow value);

        protected abstract void AddWindow(string key, IWindow value);

        protected abstract void RemoveWindow(string key, IWindow value);

        protected override void AddItem(string key, IWindow value)
        {
            CheckWindow(value);

            base.AddItem(key, value);

            AddWindow(key, value);
        }

        protected override bool RemoveItem(string key)
        {
            IWindow window;
            if (Dictionary.TryGetValue(key, out window) && base.RemoveItem(key))
            {
                RemoveWindow(key, window);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Every window gets CheckWindow and RemoveWindow before the dictionary is emptied in one
        /// step.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (var kvp in Dictionary)
            {
                CheckWindow(kvp.Value);
                RemoveWindow(kvp.Key, kvp.Value);
            }

            Dictionary.Clear();
        }

        protected override void SetItem(string key, IWindow value)
        {
            // Setting a key to null removes its window. Setting it to the window already stored
            // only runs the check. Replacing a window runs RemoveWindow for the old one and then
            // the full add path for the new one.
            var old = GetItem(key);

            if (value != null)
            {
                CheckWindow(value);
            }

            if (value == old)
            {
                return;
            }

            if (old != null)
            {
                RemoveItem(key);
            }

            if (value != null)
            {
                AddItem(key, value);
            }
        }

        protected override IWindow GetItem(string key)
        {
            IWindow value = null;
            if (Dictionary.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
