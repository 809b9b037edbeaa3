/*
 * Pairs a hosted control object with its alignment.
 */
using System;
namespace draraLix.ApplicationFramework4.Face
{
    public struct StatusBarControl : IEquatable<StatusBarControl>
    {
        private object _control;
        private StatusBarControlAlignment _alignment;

        public object Control { get { return _control; } }

        public StatusBarControlAlignment Alignment { get { return _alignment; } }

        public StatusBarControl(object control, StatusBarControlAlignment alignment)
        {
            _control = control;
            _alignment = alignment;
        }

        public bool Equals(StatusBarControl other)
        {
            // An alignment of -1 on either side acts as a wildcard, so a value built with -1
            // matches the same control at any alignment. StatusBarControlCollection.Remove relies
            // on this.
            return _control.Equals(other._control) && (_alignment == other._alignment || _alignment == (StatusBarControlAlignment)(-1) || other._alignment == (StatusBarControlAlignment)(-1));
        }
    }
}
