/*
 * Shows a splash image on its own STA background thread while the caller keeps working, and can
 * later show it again as a modal dialog. Show starts the thread, which builds a SplashScreenForm
 * and runs it with ShowDialog until Close asks it to fade out. SetText, SetTextPos and
 * SetTextColor create one shared label on demand and update it through InvokeInSplashThread. The
 * form, label and thread fields are shared between the two threads.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Resources;
using draraLix.ApplicationFramework4.Face;

namespace draraLix.ApplicationFramework4.Face
{
    /// <summary>
    /// Shows SplashScreen in a separate thread.
    /// </summary>
    public class SplashScreen : ISplashScreen
    {
        ResourceManager _resourceManager;
        string _resourceKey;
        SplashScreenForm _form;
        Thread _thread;
        Label _textLabel;
        ManualResetEventSlim _formCreatedEvent;
        object _lockerObj;
        /// <summary>
        /// The lock object is created lazily. CompareExchange keeps only the first assignment, so
        /// racing callers all get the same object.
        /// </summary>
        object Lock
        {
            get
            {
                if (_lockerObj == null)
                {
                    var newLocker = new object();
                    Interlocked.CompareExchange(ref _lockerObj, newLocker, null);
                }

                return _lockerObj;
            }
        }

        public SplashScreen(ResourceManager resourceManager, string imageResourceKey, bool show = true)
        {
            _resourceManager = resourceManager;
            _resourceKey = imageResourceKey;
            _formCreatedEvent = new ManualResetEventSlim();

            if (show)
            {
                Show();
            }
        }

        public void Show()
        {
            // Calling Show again while a form or thread exists does nothing.
            if (_form != null || _thread != null)
            {
                return;
            }

            _thread = new Thread(SplashScreenThreadProc);
            // The thread is a background thread, so it does not keep the process alive. WinForms
            // needs an STA thread, and the cultures are copied so that resources and formatting
            // match the caller's thread.
            _thread.IsBackground = true;
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
            _thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            _thread.Start();
        }

        void SplashScreenThreadProc()
        {
            var splashScreenImage = (Image)_resourceManager.GetObject(_resourceKey);
            // _form is assigned before the form is shown so other threads can reach it. ShowDialog
            // runs this thread's message loop until the form closes.
            using (var form = _form = new SplashScreenForm(splashScreenImage, false))
            {
                // Transparency is left off in remote sessions. In that case StartFadeOut closes
                // the form at once instead of fading.
                if (!SystemInformation.TerminalServerSession)
                {
                    _form.AllowTransparency = true;
                }

                // A label made by SetText before Show goes onto this form.
                if (_textLabel != null)
                {
                    _form.Controls.Add(_textLabel);
                }

                // Handle creation sets the event that CheckIfFormCreated waits on.
                _form.HandleCreated += Form_HandleCreated;
                _form.ShowDialog();

                // Once the form has closed, the event is disposed and set to null, and the null
                // checks then skip any later waits and Sets.
                _formCreatedEvent.Dispose();
                _formCreatedEvent = null;
            }
        }

        void Form_HandleCreated(object sender, EventArgs e)
        {
            if (_formCreatedEvent != null)
            {
                _formCreatedEvent.Set();
            }
        }

        void CheckIfFormCreated()
        {
            // Waits only after Show has started the thread and before that thread has assigned
            // _form.
            if (_thread != null && _form == null && _formCreatedEvent != null)
            {
                _formCreatedEvent.Wait();
            }
        }

        void CreateTextLabelIfNeeded()
        {
            CheckIfFormCreated();

            if (_textLabel == null)
            {
                _textLabel = new Label();
                _textLabel.BackColor = Color.Transparent;
                _textLabel.AutoSize = true;
                if (_form != null)
                {
                    // Controls must be added on the thread that owns the form, so the Invoke call
                    // blocks until the label is added there.
                    if (_form.InvokeRequired)
                    {
                        _form.Invoke((Action)delegate
                        {
                        _form.Controls.Add(_textLabel);
                        });
                    }
                    else
                    {
                        _form.Controls.Add(_textLabel);
                    }
                }
            }
        }

        void InvokeInSplashThread(Delegate action)
        {
            lock (Lock)
            {
                // With a live form on another thread, the update is queued and the caller does not
                // wait. Otherwise the update runs right here, which also covers a label that has
                // no form yet.
                if (_form != null && !_form.IsDisposed)
                {
                    if (_form.InvokeRequired)
                    {
                        _form.BeginInvoke(action);
                    }
                    else
                    {
                        action.DynamicInvoke();
                    }
                }
                else
                {
                    action.DynamicInvoke();
                }
            }
        }
        
        public void ShowDialog()
        {
            // Runs only when no live start-up form exists, and shows a new form modally on the
            // calling thread.
            if (_form == null || _form.IsDisposed)
            {
                _form = null;

                var splashScreenImage = (Image)_resourceManager.GetObject(_resourceKey);
                var form = new SplashScreenForm(splashScreenImage, true);
                if (_textLabel != null)
                {
                    form.Load += delegate(object sender, EventArgs e)
                    {
                        // A label that went with the closed start-up splash is not moved onto this one.
                        if (!_textLabel.IsDisposed)
                        {
                            ((Form)sender).Controls.Add(_textLabel);
                        }
                    };
                }
                
                try
                {
                    form.ShowDialog();
                }
                finally
                {
                    form.Dispose();
                    // The shared label is disposed along with the dialog, so the next SetText
                    // builds a new one.
                    if (_textLabel != null)
                    {
                        _textLabel.Dispose();
                        _textLabel = null;
                    }
                }
            }
        }

        public void Close()
        {
            if (_form != null)
            {
                if (!_form.IsDisposed)
                {
                _form.BeginClose();
                }
                // A label on the closing form goes away with that form, so the field is cleared
                // for the next SetText to rebuild.
                if (_textLabel != null && _textLabel.Parent == _form)
                {
                    _textLabel = null;
                }
                _form = null;
                _thread = null;
            }
        }

        /// <summary>
        /// _form is read once, so a concurrent Close cannot set it to null between the two checks.
        /// </summary>
        public bool IsClosed { get { var form = _form; return form == null || form.IsDisposed; } }

        public void SetText(string text)
        {
            CreateTextLabelIfNeeded();
            InvokeInSplashThread((Action)delegate
            {
                _textLabel.Text = text;
            });
        }

        public void SetTextPos(int x, int y)
        {
            CreateTextLabelIfNeeded();
            InvokeInSplashThread((Action)delegate
            {
                _textLabel.Location = new Point(x, y);
            });
        }

        public void SetTextColor(int rgb)
        {
            CreateTextLabelIfNeeded();
            InvokeInSplashThread((Action)delegate
            {
                // Color.FromArgb(int) takes alpha from the top byte. For example, 0x00FF0000 has
                // an alpha of 0.
                _textLabel.ForeColor = Color.FromArgb(rgb);
            });
        }
    }
}
