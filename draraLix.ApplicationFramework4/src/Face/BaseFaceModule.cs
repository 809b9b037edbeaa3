/*
 * Module that keeps its own active flag and raises BaseModule's activation events around it. It
 * also supplies default module icons from the resource images at the face's large and small icon
 * sizes.
 */
using draraLix.ApplicationFramework4.Modules;
using System.ComponentModel;
using System.Windows.Forms;
using draraLix.ApplicationFramework4.Commands;
using System.Drawing;
using System.Globalization;

using draraLix.ApplicationFramework4.Resources;

namespace draraLix.ApplicationFramework4.Face
{
    public class BaseFaceModule : BaseModule, IFaceModule
    {
        #region Variables

        private bool _isActive;

        #endregion

        #region Activation

        /// <summary>
        /// Does nothing when the module is already active. Otherwise an Activating handler can set
        /// Cancel, which leaves the module inactive and skips Activated.
        /// </summary>
        public override void Activate()
        {
            if(_isActive) return;

            var activatingArgs = new CancelEventArgs();
            OnActivating(activatingArgs);
            if(!activatingArgs.Cancel)
            {
                _isActive = true;
                OnActivated();
            }
        }

        #endregion

        #region Deactivation
        public override void Deactivate()
        {
            if(!_isActive) return;

            // The flag is cleared before OnDeactivated, so Deactivated handlers already see
            // IsActive as false.
            _isActive = false;
            OnDeactivated();
        }

        #endregion

        public override bool IsActive { get { return _isActive; } }

        #region Icons

        public virtual Image LargeIcon { get { return GetModuleImage(AppFramework.Face.Metrics.LargeIconSize); } }

        public virtual Image SmallIcon { get { return GetModuleImage(AppFramework.Face.Metrics.SmallIconSize); } }

        /// <summary>
        /// The resource name depends only on the width, so a 32 by 32 size looks up
        /// Module_DefaultIcon32. A missing resource yields null.
        /// </summary>
        protected virtual Image GetModuleImage(Size size)
        {
            string iconName = string.Format(
                CultureInfo.InvariantCulture, 
                "Module_DefaultIcon{0}", 
                size.Width);

            Bitmap res = (Bitmap)(Images.ResourceManager.GetObject(iconName));
            return res;
        }
        #endregion
    }
}
