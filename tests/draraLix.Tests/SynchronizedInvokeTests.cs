using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Windows.Forms;
using draraLix.Threading;
using Xunit;

namespace draraLix.Tests
{
    /// <summary>Runs under a display (Xvfb): a form with its message loop on its own STA thread.</summary>
    public class SynchronizedInvokeTests : IDisposable
    {
        class ListenerForm : Form
        {
            public readonly BlockingCollection<string> Calls = new BlockingCollection<string>();
            public int UiThread;
            public void OnChanged(object sender, EventArgs e) =>
                Calls.Add((Thread.CurrentThread.ManagedThreadId == UiThread ? "ui " : "other ") + sender);
        }

        ListenerForm _form;
        readonly Thread _ui;

        public SynchronizedInvokeTests()
        {
            var ready = new ManualResetEventSlim();
            Exception failure = null;
            _ui = new Thread(() =>
            {
                try
                {
                    _form = new ListenerForm { UiThread = Thread.CurrentThread.ManagedThreadId };
                    _form.Shown += (s, e) => ready.Set();
                    Application.Run(_form);
                }
                catch (Exception x) { failure = x; ready.Set(); }
            });
            _ui.SetApartmentState(ApartmentState.STA);
            _ui.Start();
            Assert.True(ready.Wait(10000));
            if (failure != null) throw new InvalidOperationException("No form on " + Environment.GetEnvironmentVariable("DISPLAY"), failure);
        }

        public void Dispose()
        {
            if (_form != null && _form.IsHandleCreated) _form.Invoke(new Action(_form.Close));
            _ui.Join(10000);
        }

        [Fact]
        public void EventHandlersOfControlsRunOnTheControlThread()
        {
            var calls = new BlockingCollection<string>();
            EventHandler changed = _form.OnChanged;
            changed += (s, e) => calls.Add(Thread.CurrentThread.ManagedThreadId == _form.UiThread ? "ui" : "caller");

            changed.SynchronizedInvoke("sync", EventArgs.Empty);
            Assert.Equal("ui sync", _form.Calls.Take());
            Assert.Equal("caller", calls.Take());

            var gate = new ManualResetEventSlim();
            _form.BeginInvoke(new Action(() => gate.Wait(5000)));
            changed.SynchronizedBeginInvoke("async", EventArgs.Empty);
            Assert.Equal("caller", calls.Take());
            Assert.Equal(0, _form.Calls.Count);
            gate.Set();
            Assert.True(_form.Calls.TryTake(out string call, 5000));
            Assert.Equal("ui async", call);
        }
    }
}
