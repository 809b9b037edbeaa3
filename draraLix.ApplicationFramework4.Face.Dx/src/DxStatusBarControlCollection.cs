using draraLix.ApplicationFramework4;

namespace draraLix.ApplicationFramework4.Face.Dx
{
    /// <summary>
    /// A collection of StatusBarControl objects.
    /// </summary>
    /// <remarks>
    /// The all group of methods of this class are for internal use only.  
    /// </remarks>
    internal class DxStatusBarControlCollection : StatusBarControlCollection
    {
        private DxStatusBar DxStatusBar { get { return (DxStatusBar)base.Owner; } }

        internal DxStatusBarControlCollection(DxStatusBar owner) : base(owner)
        {
        }

        protected override void ClearItems()
        {
            // Clearing does not call RemoveControl, so controls already on the status bar stay
            // there.
            base.ClearItems();
        }

        protected override void InsertItem(int index, StatusBarControl item)
        {
            // The control is inserted before the list entry, so an unsupported type throws and the
            // list is left unchanged.
            DxStatusBar.InsertControl( item.Control, item.Alignment);
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before the base removal drops it.
            DxStatusBar.RemoveControl(this[index].Control);
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, StatusBarControl item)
        {
            // Replacing an entry does not touch the status bar control.
            base.SetItem(index, item);
        }
    }
}
