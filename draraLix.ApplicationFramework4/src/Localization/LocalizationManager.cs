/*
 * Reports the UI culture of the thread that creates the manager, captured once at construction and
 * returned unchanged by CurrentCulture.
 */
using System;
using System.Threading;
using System.Globalization;

namespace draraLix.ApplicationFramework4.Localization
{
    public class LocalizationManager : ILocalizationManager
    {
        private CultureInfo _currentCulture = Thread.CurrentThread.CurrentUICulture;
        public System.Globalization.CultureInfo CurrentCulture
        {
            get { return _currentCulture; }
        }

        public event EventHandler CultureChanged;
    }
}
