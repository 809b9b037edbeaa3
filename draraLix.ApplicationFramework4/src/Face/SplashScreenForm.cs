/*
 * A borderless form, kept out of the taskbar, sized to its background image and centered on
 * screen. SplashScreen uses it both as a start-up splash and as a modal dialog. A click closes it.
 * BeginClose moves onto the form's thread and fades it out step by step when transparency is
 * allowed; otherwise it closes at once. The form disposes its background image along with itself.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace draraLix.ApplicationFramework4.Face
{
    internal class SplashScreenForm : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer fadeTimer;
        bool _showAsDialog;

        internal SplashScreenForm(Image image, bool showAsDialog)
        {
            BackgroundImage = image;
            _showAsDialog = showAsDialog;
            InitializeComponentNoDesigner();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }

                BackgroundImage.Dispose();
            }

            base.Dispose(disposing);
        }

        protected override bool ShowWithoutActivation
        {
            get
            {
                // As a start-up splash the form does not take focus. As a dialog it activates
                // normally.
                return !_showAsDialog;
            }
        }

        private void InitializeComponentNoDesigner()
        {
            this.components = new System.ComponentModel.Container();
            this.fadeTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // fadeTimer
            this.fadeTimer.Interval = 50;
            this.fadeTimer.Tick += new System.EventHandler(this.fadeTimer_Tick);
            // SplashScreenForm
            this.ClientSize = this.BackgroundImage.Size;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Click += new System.EventHandler(this.SplashScreen_Click);
            this.ResumeLayout(false);

        }

        private void SplashScreen_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void fadeTimer_Tick(object sender, EventArgs e)
        {
            if (Opacity > 0.0)
            {
                // Each 50 ms tick lowers opacity by 0.1, so from full opacity the form closes
                // after roughly ten ticks, about half a second.
                Opacity -= 0.1;
            }
            else
            {
                Close();
            }
        }

        private void StartFadeOut()
        {
            if (AllowTransparency)
            {
                fadeTimer.Start();
            }
            else
            {
                Close();
            }
        }

        internal void BeginClose()
        {
            // BeginInvoke lets any thread call this without waiting for the form's thread.
            BeginInvoke((Action)delegate
            {
                StartFadeOut();
            });
        }
    }
}
