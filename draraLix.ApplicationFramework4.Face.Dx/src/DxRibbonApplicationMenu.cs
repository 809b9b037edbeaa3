/*
 * Wraps a DevExpress ApplicationMenu and the ribbon control's application-button settings behind
 * the framework's RibbonApplicationMenu type. The constructor builds the menu only when the owning
 * DxRibbon already has a RibbonControl. It also hooks BeforePopup, so the menu's item links are
 * rebuilt from the Commands collection each time the menu opens. Title, KeyTip and ButtonColor
 * read and write the ribbon control reached through the base Ribbon property, and fall back to
 * null or Orange when there is no control.
 */
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Commands;
using draraLix.ApplicationFramework4.Face;

namespace draraLix.ApplicationFramework4.Face.Dx
{
    /// <summary>
    /// Implementation class for a Ribbon's application menu using the DevExpress framework
    /// </summary>
    internal class DxRibbonApplicationMenu : RibbonApplicationMenu
    {
        #region members
        /// <summary>
        /// Stays null when the ribbon had no RibbonControl at construction, and in that case no
        /// popup handler is attached.
        /// </summary>
        private ApplicationMenu     _applicationMenuControl;

        internal ApplicationMenu ApplicationMenuControl { get { return _applicationMenuControl; } }

        /// <summary>
        /// Casts the base Ribbon to DxRibbon; a null ribbon yields null, which each property below
        /// treats as "no control" instead of throwing.
        /// </summary>
        private RibbonControl RibbonControl
        {
            get
            {
                DxRibbon ribbon = (DxRibbon)Ribbon;
                return ribbon == null ? null : ribbon.RibbonControl;
            }
        }
        #endregion

        #region constructor
        internal DxRibbonApplicationMenu( DxRibbon ribbon, IAppFramework framework ) : base (ribbon, framework)
        {
            if ( ribbon.RibbonControl != null )
            {
                _applicationMenuControl                         = new ApplicationMenu();
                _applicationMenuControl.Ribbon                  = ribbon.RibbonControl;
                _applicationMenuControl.MenuDrawMode            = MenuDrawMode.LargeImagesText;
                _applicationMenuControl.BeforePopup             += new CancelEventHandler(ApplicationMenuControl_BeforePopup);
            }
        }

        #endregion
 
        #region event handlers
        /// <summary>
        /// Runs before every popup, so changes made to Commands since the last opening show up
        /// without any explicit refresh.
        /// </summary>
        void ApplicationMenuControl_BeforePopup(object sender, CancelEventArgs e)
        {
            PopulateMenu();
        }
        #endregion

        #region private methods
        /// <summary>
        /// Clears first so repeated popups don't pile up duplicate links; commands for which the
        /// helper returns null are left out, so an empty or fully skipped collection gives an empty
        /// menu.
        /// </summary>
        private void PopulateMenu()
        {
            _applicationMenuControl.ItemLinks.Clear();
            foreach ( CommandLink hcommand in this.Commands )
            {
                BarItem hitem = BarItemHelper.CreateBarItem(hcommand.Command, _applicationMenuControl.Ribbon);
                if ( hitem != null )
                {        
                    _applicationMenuControl.ItemLinks.Add( hitem );
                }
            }
        }
        #endregion

        #region Title
        public override string Title 
        { 
            get 
            {
                RibbonControl ctrl = RibbonControl;
                return ctrl == null ? null : ctrl.ApplicationButtonText;
            }
            set 
            { 
                RibbonControl ctrl = RibbonControl;
                if (ctrl != null)
                    ctrl.ApplicationButtonText = value;
            }
        }
        #endregion 

        #region KeyTip
        public override string KeyTip
        { 
            get 
            {
                RibbonControl ctrl = RibbonControl;
                return ctrl == null ? null : ctrl.ApplicationButtonKeyTip;
            }
            set 
            { 
                RibbonControl ctrl = RibbonControl;
                if (ctrl != null)
                    ctrl.ApplicationButtonKeyTip = value;
            }
        }
        #endregion

        #region ButtonColor
        /// <summary>
        /// The array index doubles as the RibbonControlColorScheme value: position i is cast
        /// straight to the enum and back, so the order here must match the enum's numeric order.
        /// </summary>
        private static readonly Color[] _colorToSchemeMapping = new Color[] { Color.Yellow, Color.Blue, Color.Green, Color.Orange, Color.Purple };
        /// <summary>
        /// Color's == operator also compares the named-color state, so only these named colors
        /// match; for example Color.Green gives (RibbonControlColorScheme)2, while a Color built
        /// from the same ARGB values, or any other color, falls through to Orange.
        /// </summary>
        private static RibbonControlColorScheme ColorSchemeFromColor(Color color)
        {
            for (int i = 0; i < _colorToSchemeMapping.Length; i++)
                if (color == _colorToSchemeMapping[i])
                    return (RibbonControlColorScheme)i;

            return RibbonControlColorScheme.Orange;
        }
        private static Color ColorSchemeToColor(RibbonControlColorScheme scheme)
        {
            return _colorToSchemeMapping[(int)scheme];
        }
        /// <summary>
        /// With no ribbon control the getter reports Orange and the setter does nothing.
        /// </summary>
        public override Color ButtonColor 
        { 
            get 
            {
                RibbonControl ctrl = RibbonControl;
                return ctrl == null ? Color.Orange : ColorSchemeToColor(ctrl.ColorScheme);
            }
            set 
            {
                RibbonControl ctrl = RibbonControl;
                if (ctrl != null)
                    ctrl.ColorScheme = ColorSchemeFromColor(value);
            }
        }
        #endregion 
    }
}
