/*
 * Declares the application's central registry: title, version and icon, the UI thread and its
 * synchronization context, and task queues for startup and shutdown. It also exposes the managers
 * for users, modules, databases, localization, documents, commands, undo and configuration, along
 * with the face, splash screen and telemetry. Lifetime is reported through State and through the
 * Started, Exiting and Exited events around Exit.
 */
using System;
using System.Collections.Generic;
using draraLix.ApplicationFramework4.Commands;
using draraLix.ApplicationFramework4.Configuration;
using draraLix.ApplicationFramework4.Documents;
using draraLix.ApplicationFramework4.Face;
using draraLix.ApplicationFramework4.Localization;
using draraLix.ApplicationFramework4.Modules;
using draraLix.ApplicationFramework4.Resources;
using draraLix.ApplicationFramework4.Security.Users;
using draraLix.ApplicationFramework4.Undo;
using draraLix.Data.Common;
using draraLix.Threading;
using System.Windows;

using System.Windows.Forms;
using System.ComponentModel;

using System.Drawing;
using System.Threading;

using draraLix.Telemetry;

using draraLix.ApplicationFramework4.Security.Principal;
using System.Security.Principal;
using draraLix.ApplicationFramework4.Security;

namespace draraLix.ApplicationFramework4
{
    /// <summary>
    /// The values reported by IAppFramework.State, numbered 0 (Uninitialized) to 4 (Finalizing) in
    /// declaration order.
    /// </summary>
    public enum FrameworkState
    {
        Uninitialized,
        Initialized,
        Starting,
        Running,
        Finalizing
    }

    public interface IAppFramework : draraLix.ComponentModel.IServiceRegistry
    {
        string ApplicationTitle { get; }

        string ApplicationName { get; }

        string ApplicationVersion { get; }

        string CompanyName { get; }

        Icon ApplicationIcon { get; }

        Thread UIThread { get; }

        SynchronizationContext UISynchronizationContext { get; }

        TaskQueue InitializationTasks { get; }

        TaskQueue FinalizationTasks { get; }

        #region Various Managers

        /// <summary>
        /// Holds the current principal and raises the logon and logoff events.
        /// </summary>
        UserManager UserManager { get; }

        ModuleManager ModuleManager { get; }

        IDictionary<string, DatabaseSetup> DatabaseList { get; }

        ILocalizationManager LocalizationManager { get; }

        DocumentManager DocumentManager { get; }

        CommandManager CommandManager { get; }

        UndoManager UndoManager { get; }

        /// <summary>
        /// UserManager uses this manager to clear saved auto-logon credentials on logoff.
        /// </summary>
        ConfigurationManager ConfigurationManager { get; }

        #endregion
        #region Life Time

        FrameworkState State { get; }

        BaseFace Face { get; }

        ISplashScreen SplashScreen { get; }

        event EventHandler Started;

        /// <overloads>
        /// Stops and finalizes the framework.
        /// </overloads>
        /// <summary>
        /// Stops and finalizes the framework.
        /// </summary>
        void Exit();

        /// <summary>
        /// Handlers receive CancelEventArgs and can set Cancel to ask that the exit not proceed.
        /// </summary>
        event CancelEventHandler Exiting;

        event EventHandler Exited;

        #endregion

        #region Telemetry

        TelemetryManager Telemetry { get; }

        #endregion

        string HelpUrl { get; }
    }
}
