/*
 * Holds a status bar's controls, taken from IControlOwner wrappers.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace draraLix.ApplicationFramework4.Face
{
    public abstract class StatusBarControlCollection : Collection<StatusBarControl>
    {
        protected StatusBar Owner { get; private set; }

        protected StatusBarControlCollection(StatusBar owner)
        {
            Owner = owner;
        }

        public void Add(IControlOwner control, StatusBarControlAlignment alignment)
        {
            base.Add(new StatusBarControl(control.Control, alignment));
        }
        
        public void Remove(IControlOwner control)
        {
            // Collection.Remove uses StatusBarControl.Equals, where -1 matches any alignment, so
            // the first entry for this control is removed whatever its alignment.
            base.Remove(new StatusBarControl(control.Control, (StatusBarControlAlignment)(-1)));
        }
    }
}
