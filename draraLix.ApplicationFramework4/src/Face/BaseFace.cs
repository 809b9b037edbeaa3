/*
 * Base for an application's visible shell. Derived classes supply the message box, status bar,
 * menu bar, ribbon, toolbar manager, metrics, window list and the run and exit behaviour, and this
 * class adds convenience overloads and error display on top of them. Every ShowMessageBox overload
 * fills in defaults and ends in the abstract five-argument one, and every ShowException overload
 * ends in the four-argument one. Initialize must run before ShowException or OnStarted, because
 * both read the stored framework. The class also hands out ribbon tab category colours and
 * remembers each one by category name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using draraLix.Data;
using System.Drawing;

using draraLix.ApplicationFramework4.Resources;
using draraLix.ExceptionHandling;

namespace draraLix.ApplicationFramework4.Face
{
    public abstract class BaseFace
    {
        #region Variable
        /// <summary>
        /// Set by Initialize and null until then, so ShowException and OnStarted throw
        /// NullReferenceException if they are called earlier.
        /// </summary>
        private IAppFramework _appFramework;
        #endregion

        #region Message Box Support
        
        /// <summary>
        /// Derived faces decide how and where the box appears.
        /// </summary>
        public abstract DialogResult ShowMessageBox(
            string text,
            string caption,
            MessageBoxButtons buttons,
            MessageBoxIcon icon,
            MessageBoxDefaultButton defButton);

        public void ShowMessageBox(string text)
        {
            this.ShowMessageBox(text, null, MessageBoxButtons.OK, MessageBoxIcon.None, 
                MessageBoxDefaultButton.Button1);
        }

        public DialogResult ShowMessageBox(
            string text, string caption, MessageBoxButtons buttons)
        {
            return this.ShowMessageBox(text, caption, buttons, MessageBoxIcon.None,
                MessageBoxDefaultButton.Button1);
        }

        public DialogResult ShowMessageBox(
            string text, 
            string caption,
            MessageBoxButtons buttons,
            MessageBoxIcon icon)
        {
            return this.ShowMessageBox(text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
        }
        #endregion

        #region Exception Handling Support

        public void ShowException(Exception ex)
        {
            this.ShowException(null, ex, null, MessageBoxButtons.OK);
        }

        public void ShowException(string info, Exception ex)
        {
            this.ShowException(info, ex, null, MessageBoxButtons.OK);
        }
 
        public void ShowException(string info, Exception ex, bool? showDetails)
        {
            this.ShowException(info, ex, showDetails, MessageBoxButtons.OK);
        }

        /// <summary>
        /// Shows ex through ExceptionManager, titled with the application title and owned by the
        /// face's message box owner. A null ex throws ArgumentNullException.
        /// </summary>
        public virtual DialogResult ShowException(
            string info, Exception ex, bool? showDetails, MessageBoxButtons buttons)
        {
            if ( ex == null )
                throw new ArgumentNullException( "ex" );

            var owner = this.GetMessageBoxOwner();
            // When the owner is not an IWin32Window, the error dialog gets a null owner.
            var win32Owner = owner as IWin32Window;

            string caption;
            DialogResult drRet = ExceptionManager.ShowErrorDialog(
                win32Owner, info, _appFramework.ApplicationTitle, ex, buttons,
                MessageBoxIcon.Error, MessageBoxDefaultButton.Button1,
                showDetails, out caption );

            // When the error dialog returns None, the caption it filled in is shown through the
            // face's own message box, with the same buttons and an error icon, and that box's
            // result is returned instead.
            if ( drRet == DialogResult.None )
                drRet = this.ShowMessageBox( caption, null, buttons, MessageBoxIcon.Error );

            return drRet;
        }

        #endregion

        #region Construction

        protected BaseFace()
        {
        }

        #endregion

        /// <summary>
        /// Overrides must call the base, or the framework stays null for ShowException, OnStarted
        /// and AppFramework.
        /// </summary>
        public virtual void Initialize(IAppFramework appFramework)
        {
            _appFramework = appFramework;
        }
        
        public abstract StatusBar StatusBar { get;  }
        public abstract MenuBar MenuBar { get; }
        public abstract Ribbon Ribbon { get; }
        public abstract IToolBarManager ToolBarManager { get; }
        public abstract IFaceMetrics Metrics { get; }

        protected internal IAppFramework AppFramework { get { return _appFramework; } }

        public abstract WindowCollection Windows { get; }

        public abstract void Run();

        public abstract void Exit();

        public abstract object GetMessageBoxOwner();

        #region Startup Simulation

        /// <summary>
        /// The cast needs the concrete AppFramework class, so any other IAppFramework
        /// implementation makes this throw InvalidCastException.
        /// </summary>
        protected void OnStarted()
        {
            ((AppFramework)_appFramework).OnStarted();
        }
        #endregion

        #region Ribbon Tab Category Color Selection

        private static readonly Color[] RibbonTabCategoryPredefinedColors = new Color[]
        {
            Color.Yellow, 
            Color.Lime, 
            Color.Violet, 
            Color.Blue, 
            Color.Red, 
            Color.Orange, 
            Color.Cyan, 
        };

        private Dictionary<string, Color> _ribbonTabCategoryColors;
        /// <summary>
        /// Returns the colour already remembered for the category's name; otherwise it picks the
        /// palette entry indexed by the number of names stored so far, wrapping round, and
        /// remembers it. Example: with seven names stored, 7 % 7 is 0, so the eighth name gets
        /// Yellow again.
        /// </summary>
        internal Color AutoselectTabCategoryColor(RibbonTabCategory category)
        {
            if (_ribbonTabCategoryColors == null)
                _ribbonTabCategoryColors = new Dictionary<string, Color>();

            Color color;
            if (!_ribbonTabCategoryColors.TryGetValue(category.Name, out color))
            {
                color = RibbonTabCategoryPredefinedColors[_ribbonTabCategoryColors.Count % RibbonTabCategoryPredefinedColors.Length];
                _ribbonTabCategoryColors.Add(category.Name, color);
            }

            return color;
        }

        #endregion
    }
}
