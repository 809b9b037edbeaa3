using System;

using log4net;
using log4net.Config;

namespace BioWes.DataLayer.Logs
{
    /// <summary>
    /// Class Log4NetLogger
    /// </summary>
    internal class Log4NetLogger
    {
        /// <summary>
        /// Holds the logger for this class. It is set only when log4net configuration succeeded.
        /// </summary>
        private ILog _log;
        /// <summary>
        /// When false, every Log method returns silently, so logging failures never reach callers.
        /// </summary>
        private bool _initialized;

        static private Log4NetLogger _instance;

        /// <summary>
        /// Gets the singleton instance of the Log4NetLogger.
        /// </summary>
        /// <value>The Log4NetLogger instance.</value>
        public static Log4NetLogger Instance
        {
            get
            {
                // Lazy creation without locking. Concurrent first calls may construct and
                // configure log4net more than once.
                if (_instance == null)
                {
                    _instance = new Log4NetLogger();
                }
                return _instance;
            }
        }

        private Log4NetLogger()
        {
            try
            {
                // Reads log4net settings from the application configuration file. Any exception
                // here turns logging off for the process.
                XmlConfigurator.Configure();
                _log = LogManager.GetLogger(typeof(Log4NetLogger));
                _initialized = true;
            }
            catch
            {
                _initialized = false;
            }
        }

        #region Common

        /// <summary>
        /// Logs the debug message of the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void LogDebug(string message)
        {
            if (!_initialized)
            {
                return;
            }
            _log.Debug(message);
        }

        /// <summary>
        /// Logs the info message of the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void LogInfo(string message)
        {
            if (!_initialized)
            {
                return;
            }
            _log.Info(message);
        }

        /// <summary>
        /// Logs the warn message of the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void LogWarn(string message)
        {
            if (!_initialized)
            {
                return;
            }
            _log.Warn(message);
        }

        /// <summary>
        /// Logs the error message of the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void LogError(string message)
        {
            if (!_initialized)
            {
                return;
            }
            _log.Error(message);
        }

        #endregion

        #region Per Class

        /// <summary>
        /// Logs the debu message of the specified message for the specified calling class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="typeOfInvokedClass">The type.</param>
        public void LogDebug(string message, Type typeOfInvokedClass)
        {
            if (!_initialized)
            {
                return;
            }
            // Per-class overloads log under the caller's type, so log4net filtering can be set per
            // class. The private _log is used only by the overloads without a type.
            ILog log4net = LogManager.GetLogger(typeOfInvokedClass);

            log4net.Debug(message);
        }

        /// <summary>
        /// Logs the info message of the specified message for the specified calling class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="typeOfInvokedClass">The type.</param>
        public void LogInfo(string message, Type typeOfInvokedClass)
        {
            if (!_initialized)
            {
                return;
            }
            ILog log4net = LogManager.GetLogger(typeOfInvokedClass);

            log4net.Info(message);
        }

        /// <summary>
        /// Logs the warn message of the specified message for the specified calling class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="typeOfInvokedClass">The type.</param>
        public void LogWarn(string message, Type typeOfInvokedClass)
        {
            if (!_initialized)
            {
                return;
            }
            ILog log4net = LogManager.GetLogger(typeOfInvokedClass);

            log4net.Warn(message);
        }

        /// <summary>
        /// Logs the error message of the specified message for the specified calling class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="typeOfInvokedClass">The type.</param>
        public void LogError(string message, Type typeOfInvokedClass)
        {
            if (!_initialized)
            {
                return;
            }
            ILog log4net = LogManager.GetLogger(typeOfInvokedClass);

            log4net.Error(message);
        }

        #endregion
    }
}
