using System;
using draraLix.Resources;
using log4net;

namespace draraLix.Telemetry {

	/// <summary>
	/// An abstract base telemetry server class.
	/// </summary>
	public abstract class TelemetryServer : IDisposable {

		/// <summary>
		/// Logger instance.
		/// </summary>
		private readonly ILog _log;

		/// <summary>
		/// Is telemetry server running.
		/// </summary>
		private bool _running;

		/// <summary>
		/// Telemetry manager that uses this server.
		/// </summary>
		private TelemetryManager _manager;

		/// <summary>
		/// Gets logger instance.
		/// </summary>
		protected ILog Log {
			get { return _log; }
		}

		/// <summary>
		/// Gets whether server is currently running.
		/// </summary>
		public bool IsRunning {
			get { return _running; }
		}

		/// <summary>
		/// Gets telemetry manager that uses this server.
		/// </summary>
		public TelemetryManager Manager {
			get { return _manager; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TelemetryServer"/> class,
		/// for the specified telemetry manager.
		/// </summary>
		public TelemetryServer(TelemetryManager manager) {
			_manager = manager;
			_log = LogManager.GetLogger(GetType());
		}

		/// <summary>
		/// Handles telemetry server start.
		/// </summary>
		protected virtual void OnStart() {
		}

		/// <summary>
		/// Starts the telemetry server.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">
		/// attempt to start already started server.
		/// </exception>
		public void Start() {
			if (_running) {
				throw new InvalidOperationException(Messages.TelemetryServer_AlreadyRunning);
			}

			OnStart();
			_running = true;
		}

		/// <summary>
		/// Handles telemetry server stop.
		/// </summary>
		protected virtual void OnStop() {
		}

		/// <summary>
		/// Handles a snapshot request of <see cref="TelemetryManager.TriggerSnapshot"/>, made only
		/// while the server runs. A server that stores the telemetry stores the current tree now.
		/// </summary>
		protected internal virtual void OnSnapshot() {
		}

		/// <summary>
		/// Stops the telemetry server.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">
		/// attempt to stop not running server.
		/// </exception>
		public void Stop() {
			if (!_running) {
				throw new InvalidOperationException(Messages.TelemetryServer_NotRunning);
			}

			OnStop();
			_running = false;
		}

		/// <summary>
		/// Disposes the object.
		/// </summary>
		/// <param name="disposing">true when disposing manually.</param>
		protected virtual void Dispose(bool disposing) {
			if (_running) {
				OnStop();
				_running = false;
			}
		}
		
		/// <summary>
		/// Disposes the object.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
