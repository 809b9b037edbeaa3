using System;
using System.Collections.Generic;
using System.IO;
using draraLix.Configuration;
using draraLix.Resources;
using draraLix.Telemetry.Configuration;
using draraLix.Telemetry.Nodes;
using draraLix.Telemetry.Serialization;
using log4net;

namespace draraLix.Telemetry
{
  /// <summary>
  /// <para>Handles telemetry retrieval, change notification and export, and loads plugins which operates telemetry.</para>
  /// </summary>
  public class TelemetryManager
  {
    private static readonly ILog _log = LogManager.GetLogger(typeof(TelemetryManager));

    /// <summary>
    /// The 'root' node of the telemetry tree. Use it to access anything available in telemetry.
    /// The 'root' node instance is persistent throughout application lifetype. For subscribing
    /// to changes of individual nodes use these nodes directly (either listen on node's Changed
    /// event or let node propagate change notification up the tree).
    /// </summary>
    private ITelemetryNode _rootNode;

    /// <summary>
    /// Counts the servers seen running after Start; while it is nonzero, ApplicationName and
    /// ApplicationTitle cannot be changed.
    /// </summary>
    private int _runningServersCount;

    /// <summary>
    /// 'Root' telemetry node. Use it to access anything available in telemetry. 
    /// The 'root' node instance is persistent throughout application lifetype. For subscribing 
    /// to changes of individual nodes use these nodes directly (either listen on node's Changed 
    /// event or let node propagate change notification up the tree).
    /// </summary>
    public ITelemetryNode RootNode
    {
      get
      {
        return _rootNode;
      }
    }

    private string _applicationName;

    /// <summary>
    /// Gets or sets the application name.
    /// </summary>
    /// <value>The application name.</value>
    public string ApplicationName
    {
      get
      {
        return _applicationName;
      }
      set
      {
        // Throws while any server is counted as running.
        if (_runningServersCount > 0)
          throw new InvalidOperationException(Messages.TelemetryManager_InvalidOpRunning);
        _applicationName = value;
      }
    }

    private string _applicationTitle;

    /// <summary>
    /// Gets or sets the human-friendly application title.
    /// </summary>
    /// <value>The application title.</value>
    public string ApplicationTitle
    {
      get
      {
        return _applicationTitle;
      }
      set
      {
        if (_runningServersCount > 0)
          throw new InvalidOperationException(Messages.TelemetryManager_InvalidOpRunning);
        _applicationTitle = value;
      }
    }

    /// <summary>
    /// Gets the value indicating whether the telemetry has been initialized and thus should be available.
    /// </summary>
    /// <value><see langword="true"/> if the telemetry is enabled; otherwise <see langword="false"/>.</value>
    public bool IsEnabled
    {
      // True once at least one server has been created and configured, whether or not it is
      // running.
      get { return _servers.Count > 0; }
    }

    /// <summary>
    /// List of running servers.
    /// </summary>
    private List<TelemetryServer> _servers = new List<TelemetryServer>();

    /// <summary>
    /// Initializes the telemetry with current configuration.
    /// </summary>
    public void Configure()
    {
      Configure(TelemetryManagerSection.GetSection());
    }

    /// <summary>
    /// Configure telemetry with specified configuration section.
    /// If <paramref name="section"/> is <see langword="null"/>, nothing happens.
    /// </summary>
    /// <param name="section"><see cref="TelemetryManagerSection"/> configuration element.</param>
    public void Configure(TelemetryManagerSection section)
    {
      // Only one successful configuration is allowed. A section that produced no servers leaves
      // the manager free to configure again.
      if (_servers.Count > 0)
        throw new InvalidOperationException(Messages.TelemetryManager_AlreadyInitialized);
      // A null section leaves the manager unconfigured and IsEnabled false.
      if (section == null)
        return;
      foreach (TelemetryServerElement element in section.Servers)
      {
        TelemetryServer server = null;
        try
        {
          // With throwOnError set, a bad type name raises an exception; it is logged and that
          // server is skipped.
          Type type = Type.GetType(element.ServerType, true);
          // The server type must have a constructor taking this manager.
          server = (TelemetryServer)Activator.CreateInstance(type, this);
        }
        catch (Exception ex)
        {
          _log.Error(string.Format(Messages.TelemetryManager_ServerCreationFail, element.ServerType), ex);
          continue;
        }
        try
        {
          // If applying the parameters throws, the server is disposed and dropped, and the
          // remaining elements are still processed.
          ConfigurationHelper.Configure(server, element.Parameters, _log);
        }
        catch
        {
          server.Dispose();
          continue;
        }
        _servers.Add(server);
      }
    }

    /// <summary>
    /// Appends specified telemetry node to the telemetry root node.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <remarks>
    /// You cannot remove node or modify its key after it has been appended.
    /// </remarks>
    public void AppendNode(ITelemetryNode node)
    {
      if (node == null)
        throw new ArgumentNullException("node");
      // The root is created lazily on the first append under the manager lock, and the same
      // instance is kept afterwards.
      if (_rootNode == null)
      {
        lock (this)
        {
          if (_rootNode == null)
            _rootNode = new RootNode(this);
        }
      }
      // Throws ArgumentException if the node already has a parent or its non-empty key is already
      // used at the root.
      _rootNode.Children.Add(node);
    }

    public void RemoveNode(ITelemetryNode node)
    {
      // Before the first append there is nothing to remove. A node that is not present is ignored.
      if (_rootNode != null)
        _rootNode.Children.Remove(node);
    }

    /// <summary>
    /// Appends telemetry node obtained from specified telemetry provider to the telemetry root node
    /// (using <see cref="AppendNode"/> method).
    /// </summary>
    /// <param name="provider">The provider.</param>
    /// <seealso cref="AppendNode"/>
    public void AppendProvider(object provider)
    {
      ITelemetryProvider itp = provider as ITelemetryProvider;
      if (itp != null)
      {
        ITelemetryNode node = itp.TelemetryNode;
        // Objects that are not providers, and providers with no node, are ignored.
        if (node != null)
          AppendNode(node);
      }
    }

    /// <summary>
    /// Starts all servers if they are enabled and suitable.
    /// </summary>
    public void StartServers()
    {
      if (_servers.Count == 0)
      {
        _log.Info(Messages.TelemetryManager_NoServerToStart);
        return;
      }
      foreach (TelemetryServer server in _servers)
      {
        // Servers already running are skipped, so calling this twice does not count them twice.
        if (!server.IsRunning)
        {
          try
          {
            server.Start();
          }
          catch (Exception ex)
          {
            _log.Error(string.Format(Messages.TelemetryManager_ServerStartFail, server.GetType().FullName), ex);
            continue;
          }
          // Start may return without the server running; only servers reporting IsRunning are
          // counted.
          if (server.IsRunning) 
          {
            _runningServersCount++;
            _log.InfoFormat(Messages.TelemetryManager_ServerStarted, server.GetType().FullName);
          }
          else
            _log.WarnFormat(Messages.TelemetryManager_ServerRefusedToStart, server.GetType().FullName);
        }
      }
    }

    /// <summary>
    /// Stops all servers.
    /// </summary>
    public void StopServers()
    {
      // Returns early when no server was counted as started.
      if (_runningServersCount == 0)
      {
        _log.Info(Messages.TelemetryManager_NoServerToStop);
        return;
      }
      foreach (TelemetryServer server in _servers)
      {
        if (server.IsRunning)
        {
          try
          {
            server.Stop();
          }
          catch (Exception ex)
          {
            _log.Error(string.Format(Messages.TelemetryManager_ServerStopFail, server.GetType().FullName), ex);
            continue;
          }
          // The count drops only for servers that report they stopped; while one stays running,
          // the name and title remain locked.
          if (!server.IsRunning) 
          {
            _runningServersCount--;
            _log.InfoFormat(Messages.TelemetryManager_ServerStopped, server.GetType().FullName);
          }
          else
            _log.WarnFormat(Messages.TelemetryManager_ServerRefusedToStop, server.GetType().FullName);
        }
      }
    }

    /// <summary>
    /// Asks every running server to take a snapshot of the telemetry now (<see cref="TelemetryTriggerAppender"/>
    /// calls it when an error is logged): a server that stores the telemetry stores the current tree.
    /// </summary>
    public void TriggerSnapshot()
    {
      foreach (TelemetryServer server in _servers)
      {
        if (server.IsRunning)
          server.OnSnapshot();
      }
    }
    
    /// <summary>
    /// Generates telemetry contents in XML format according to a specific telemetry DTD and stores it into <paramref name="stream"/>.
    /// </summary>
    /// <param name="stream">The stream.</param>
    public void SaveToXml(Stream stream)
    {
      TelemetryXmlSerializer xs = new TelemetryXmlSerializer();
      // Without a root the document holds only an empty telemetry element.
      if (_rootNode == null)
        xs.Serialize(stream, null);
      else
        lock (this)
        {
          xs.Serialize(stream, _rootNode);
        }
    }


  }
}
