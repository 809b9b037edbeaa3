using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace draraLix.ApplicationFramework4.Face.Dx
{
    /// <summary>
    /// The face's windows by name. Each window added or removed is handed to the face, which puts
    /// it into or takes it out of the main window, unless notifications are suppressed because the
    /// window has already closed by itself.
    /// </summary>
    internal class DxWindowCollection : WindowCollection
    {
        private DxBaseFace _face;

        internal DxWindowCollection(DxBaseFace face)
        {
            _face = face;
        }

        internal bool SuppressNotifications { get; set; }

        public bool Remove(KeyValuePair<string, IWindow> pair)
        {
            return ((ICollection<KeyValuePair<string, IWindow>>)this).Remove(pair);
        }

        /// <summary>
        /// Both main windows place the window's control as a WinForms control.
        /// </summary>
        protected override void CheckWindow(IWindow value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            if (!(value.Control is Control))
                throw new ArgumentException(null, "value");
        }

        protected override void AddWindow(string key, IWindow value)
        {
            if (!SuppressNotifications)
                _face.Window_Added(key, value);
        }

        protected override void RemoveWindow(string key, IWindow value)
        {
            if (!SuppressNotifications)
                _face.Window_Removed(key, value);
        }
    }
}
