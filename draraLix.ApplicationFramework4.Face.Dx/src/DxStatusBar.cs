/*
 * Adapts a DevExpress RibbonStatusBar to the framework's StatusBar. Items added to its control
 * collection arrive through InsertControl. InsertControl accepts WinForms controls, bar items, or
 * editor repository items wrapped in a new BarEditItem, and RemoveControl undoes each kind. A hint
 * label placed on the left in the constructor shows SimpleText while SimpleMode is on, which it is
 * from the start.
 */
using System;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Face.Dx.Resources;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace draraLix.ApplicationFramework4.Face.Dx
{
    /// <summary>
    /// Implementation object for a status bar using the DevExpress framework
    /// </summary>
    internal class DxStatusBar : StatusBar
    {
        #region members
        private RibbonStatusBar     _statusBarControl;
        /// <summary>
        /// Created once in the constructor and inserted like any other control, but it is not part
        /// of the framework control collection.
        /// </summary>
        private LabelControl        _hintLabel;
        private bool                _simpleMode;
        private string              _simpleText;

        /// <summary>
        /// Horizontal auto-size lets the label grow with its text; the padding offsets it 10 pixels
        /// from the left and 6 from the top.
        /// </summary>
        private void CreateHintLabel()
        {
            _hintLabel                      = new LabelControl();
            _hintLabel.AutoSizeMode         = LabelAutoSizeMode.Horizontal;
            _hintLabel.Padding              = new System.Windows.Forms.Padding(10, 6, 0, 0);
            InsertControl(_hintLabel, StatusBarControlAlignment.Left);
        }
        #endregion

        #region constructor
        internal DxStatusBar(IAppFramework appFramework, RibbonStatusBar control):base(appFramework)
        {
            _statusBarControl           = control;
            _simpleMode                 = true;
            _simpleText                 = string.Empty;
            CreateHintLabel();
        }
        #endregion

        #region StatusBar methods

        /// <summary>
        /// The collection routes inserts and removals to InsertControl and RemoveControl, so adding
        /// a StatusBarControl to it is what puts the control on the bar.
        /// </summary>
        protected override StatusBarControlCollection CreateControlCollection()
        {
            return new DxStatusBarControlCollection(this);
        }

        /// <summary>
        /// Switching modes only updates the flag; the label keeps whatever text it already had.
        /// </summary>
        public override bool SimpleMode
        {
            get { return _simpleMode; }
            set 
            {
                if (value != _simpleMode)
                {
                    _simpleMode = value;
                }
            }
        }

        /// <summary>
        /// Null is stored as an empty string; the label is updated only for changed text while in
        /// simple mode, so text set outside simple mode is stored but not shown.
        /// </summary>
        public override string SimpleText
        {
            get { return _simpleText; }
            set {
                if (value == null) value = string.Empty;
                if (value != _simpleText)
                {
                    _simpleText = value;
                    if (_simpleMode)
                        _hintLabel.Text = _simpleText;
                }
                
            }
        }


        #endregion

        #region internal methods

        /// <summary>
        /// A control that is already on the bar is neither a BarItem nor a RepositoryItem, so
        /// inserting it a second time ends in the ArgumentException below; any other unsupported
        /// type, including null, throws too.
        /// </summary>
        internal void InsertControl( object control, StatusBarControlAlignment alignment)
        {
            bool handled = false;
            System.Windows.Forms.Control hcontrol = control as System.Windows.Forms.Control;
            BarItem bitem;
            if( hcontrol != null && !_statusBarControl.Controls.Contains(hcontrol))
            {
                // Left alignment docks the control on the left, and any other alignment docks it
                // on the right.
                hcontrol.Dock       = (alignment == StatusBarControlAlignment.Left) ? System.Windows.Forms.DockStyle.Left : System.Windows.Forms.DockStyle.Right;
                hcontrol.Margin     = new System.Windows.Forms.Padding(0,0,0,5);
                _statusBarControl.Controls.Add(hcontrol);
                handled = true;
            }
            else
            {
                bitem = control as BarItem;
                if( bitem == null)
                {
                    RepositoryItem repitem = control as RepositoryItem;
                    if( repitem != null )
                    {
                        // Each repository item gets its own new BarEditItem, which RemoveControl
                        // later finds by comparing its Edit.
                        bitem = new BarEditItem() { Edit = repitem };
                    }
                }

                if( bitem != null)
                {
                    bitem.Alignment = (alignment == StatusBarControlAlignment.Left) ? BarItemLinkAlignment.Left : BarItemLinkAlignment.Right;
                    _statusBarControl.ItemLinks.Add(bitem);
                    handled = true;
                }
            }

            if (!handled)
                throw new ArgumentException(Messages.DxStatusBar_UnsupportedControlType);
        }

        /// <summary>
        /// Unrecognised types, and controls that are not on the bar, are ignored without error.
        /// </summary>
        internal void RemoveControl( object control)
        {
            System.Windows.Forms.Control hcontrol = control as System.Windows.Forms.Control;
            if( hcontrol != null && _statusBarControl.Controls.Contains(hcontrol))
            {
                _statusBarControl.Controls.Remove(hcontrol);
            }
            else
            {
                BarItem bitem = control as BarItem;
                RepositoryItem repitem = control as RepositoryItem;

                if( bitem != null || repitem != null)
                {
                    // Removes only the first matching link and then stops; the break also keeps
                    // the loop from enumerating a collection it has just changed.
                    foreach( BarItemLink link in _statusBarControl.ItemLinks)
                    {
                        if( bitem != null)
                        {
                            if( !link.Item.Equals(bitem)) continue;
                            _statusBarControl.ItemLinks.Remove(link);
                            break;
                        }
                        else
                        {
                            BarEditItem editItem = link.Item as BarEditItem;
                            if( editItem != null && editItem.Edit.Equals(repitem))
                            {
                                _statusBarControl.ItemLinks.Remove(link);
                                break;
                            }

                        }
                    }
                }
            }
        }
        #endregion
    }

}
