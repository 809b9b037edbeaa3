/*
 * Builds the ribbon-style face. Initialize creates the DxRibbonFaceForm and a DxRibbon over its
 * ribbon control, Run copies the application title onto the ribbon, and window add and remove
 * notifications are handed to the form. Initialize must run before Run and the other members,
 * since they all dereference the form it creates.
 */
using System;
using System.Windows.Forms;
using draraLix.ApplicationFramework4;
using draraLix.ApplicationFramework4.Commands;
using draraLix.ApplicationFramework4.Face;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;

//
// This file contains the basic core of the DX ribbon implementation
//
namespace draraLix.ApplicationFramework4.Face.Dx
{
    /// <summary>
    /// Implementation class for a Ribbon-based face based on the DX components
    /// </summary>
    public class DxRibbonFace : DxBaseFace
    {
        #region private members
        private DxRibbonFaceForm _ribbonForm;
        private DxRibbon _ribbon;
        #endregion

        #region public properties
        /// <summary>
        /// This face has no framework status bar object, so callers get null.
        /// </summary>
        public override StatusBar StatusBar
        {
            get { return null; }
        }
        public override Ribbon Ribbon
        {
            get { return _ribbon; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets the caption before base.Run so the title is in place when the form is shown.
        /// </summary>
        public override void Run()
        {
            // set the application caption from the app title
            _ribbonForm.Ribbon.ApplicationCaption   = AppFramework.ApplicationTitle;

            base.Run();
        }

        public override void Initialize(IAppFramework appFramework)
        {
            // must call base implementation first
            base.Initialize(appFramework);

            // create the face instance
            Form = _ribbonForm  = new DxRibbonFaceForm(this);
            // The DxRibbon wraps the form's ribbon control, so the form has to be created first.
            _ribbon = new DxRibbon(AppFramework, _ribbonForm.Ribbon);
        }
        #endregion

        #region protected methods
        /// <summary>
        /// With no active document the caption is set to null, which clears any previous document
        /// title.
        /// </summary>
        protected override void RefreshDocumentTitle()
        {
            String documentTitle = null;
            if (this.AppFramework.DocumentManager.ActiveDocument != null)
            {
                documentTitle = this.AppFramework.DocumentManager.ActiveDocument.Title;
            }
            _ribbonForm.Ribbon.ApplicationDocumentCaption = documentTitle;
        }
        #endregion

        #region basic faces methods
        /// <summary>
        /// The name is not used; the form places the window by its Docking value alone.
        /// </summary>
        internal override void Window_Added(string name, IWindow window)
        {
            _ribbonForm.AddWindow(window);
        }

        internal override void Window_Removed(string name, IWindow window)
        {
            _ribbonForm.RemoveWindow(window);
        }
        #endregion
    }
}
