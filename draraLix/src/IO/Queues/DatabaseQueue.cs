/*
 * Keeps queue items in a database by serializing each item to bytes and handing them to a
 * DatabaseQueueDataLayer, which stores them and returns an opaque id. Configure reads the database
 * name from the configuration section. It then builds either the default simple data layer from
 * procedure-name parameters, or a custom data layer type created by reflection. Every queue
 * operation first calls CheckConfiguration, which throws if no data layer is set and otherwise
 * locks the data layer read-only. Dequeued bytes are deserialized and wrapped in a
 * DatabaseQueueNode that carries the id, which Remove later uses to delete the row.
 */
using System;
using System.IO;
using draraLix.Configuration;
using draraLix.Data.Common;
using draraLix.Data.Resources;

namespace draraLix.IO.Queues
{
	/// <summary>
	/// Queue persisted in a database.
	/// </summary>
	public class DatabaseQueue<T> : IOSerializingQueue<T>, IDictionaryConfigurable
	{
		#region Private Variables

		private DatabaseQueueDataLayer _dataLayer;
		/// <summary>
		/// Largest serialized size seen so far, starting at 0. It is used as the initial
		/// MemoryStream capacity so that later items of similar size do not force the buffer to
		/// grow.
		/// </summary>
		private int _serializationLength;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DatabaseQueue{T}"/> class.
		/// </summary>
		public DatabaseQueue()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DatabaseQueue{T}"/> class.
		/// </summary>
		public DatabaseQueue(DatabaseQueueDataLayer dataLayer, IOSerializer serializer)
			: base(serializer)
		{
		    // The data layer is not locked here; the first queue operation locks it through
		    // CheckConfiguration.
		    _dataLayer = dataLayer;
		}

		#endregion

		#region Count

		public override int Count
		{
			get
			{
				CheckConfiguration();
				return _dataLayer.GetCount();
			}
		}

		#endregion

		#region Remove

		public override bool Remove(IOQueueNode<T> node)
		{
			CheckNodeParentQueue(node);
			CheckConfiguration();

			// The cast holds because EnqueueItem and DequeueItem only create DatabaseQueueNode
			// instances.
			var dbNode = (DatabaseQueueNode<T>) node;
			return _dataLayer.Remove(dbNode.Id);
		}

		#endregion

		#region Purge

		public override int Purge()
		{
			CheckConfiguration();
			return _dataLayer.Purge();
		}

		#endregion

		#region EnqueueItem

		protected override IOQueueNode<T> EnqueueItem(T item)
		{
			CheckConfiguration();

			using (var memoryStream = new MemoryStream(_serializationLength))
			{
				Serializer.Serialize(memoryStream, item);

				// The stream starts empty at position 0, so the position after serializing equals
				// the bytes written. For example, 120 bytes written while the field holds 100
				// raises the field to 120.
				int serializationLength = (int) memoryStream.Position;

				if (serializationLength > _serializationLength)
					_serializationLength = serializationLength;

				// GetBuffer returns the whole underlying array, which can be longer than the data,
				// so only the first serializationLength bytes are passed.
				object id = _dataLayer.Enqueue(memoryStream.GetBuffer(), 0, serializationLength);

				return new DatabaseQueueNode<T>(this, id, item);
			}
		}

		#endregion

		#region DequeueItem

		protected override bool DequeueItem(out IOQueueNode<T> node, bool remove)
		{
			CheckConfiguration();

			byte[] data;
			// A null id means the queue is empty. When remove is false, the row stays in the
			// database and this acts as a peek.
			object id = _dataLayer.Dequeue(remove, out data);

			if (id == null)
			{
				node = null;
				return false;
			}

			using (var memoryStream = new MemoryStream(data))
			{
				var item = (T) Serializer.Deserialize(memoryStream);
				node = new DatabaseQueueNode<T>(this, id, item);
			}

			return true;
		}

		#endregion

		#region CheckConfiguration

		private void CheckConfiguration()
		{
			if (_dataLayer == null)
				throw new InvalidOperationException(Messages.DatabaseQueue_NotConfigured);

			// This runs on every call, but LockChanges only invokes SetReadOnly the first time.
			// After that, the data layer's settings can no longer change.
			_dataLayer.LockChanges();
		}

		#endregion
			
		#region Configure + Helpers

		/// <summary>
		/// Configures the object using the given name/value pairs.
		/// </summary>
		/// <param name="parameters">The name/value pairs used to configure the object already parsed.</param>
		public void Configure(System.Collections.Generic.IDictionary<string, object> parameters)
		{
			string databaseName = ConfigurationHelper.GetStringParameter(parameters, "Database");
			DatabaseSetupListSection listSection = DatabaseSetupListSection.GetSection(true);

			DatabaseSetup database;
			// The Database parameter must name an entry in the configuration section; otherwise a
			// ConfigurationErrorsException reports the missing name.
			if (!listSection.Databases.TryGetValue(databaseName, out database))
				throw new System.Configuration.ConfigurationErrorsException(string.Format(System.Globalization.CultureInfo.CurrentCulture, Messages.DatabaseQueue_DatabaseNotFound, databaseName));

			// load data-layer type, or default to the simple one
			Type dataLayerType = typeof(DatabaseQueueSimpleDataLayer);
			string dataLayerTypeValue = ConfigurationHelper.GetStringParameter(parameters, "DataLayer", (string)null);
			// Passing true makes Type.GetType throw when the named type cannot be loaded, rather
			// than returning null.
			if (!String.IsNullOrEmpty(dataLayerTypeValue))
				dataLayerType = Type.GetType(dataLayerTypeValue, true);

			DatabaseQueueDataLayer dataLayer;
			if (dataLayerType == typeof(DatabaseQueueSimpleDataLayer))
			{
				var options = new DatabaseQueueSimpleDataLayerOptions
				        {
							CountProcedureName = ConfigurationHelper.GetStringParameter(parameters, "CountProcedureName"),
							RemoveProcedureName = ConfigurationHelper.GetStringParameter(parameters, "RemoveProcedureName"),
							PurgeProcedureName = ConfigurationHelper.GetStringParameter(parameters, "PurgeProcedureName"),
							EnqueueProcedureName = ConfigurationHelper.GetStringParameter(parameters, "EnqueueProcedureName"),
							DequeueProcedureName = ConfigurationHelper.GetStringParameter(parameters, "DequeueProcedureName"),
							TableName = ConfigurationHelper.GetStringParameter(parameters, "TableName"),
				        };

				dataLayer = new DatabaseQueueSimpleDataLayer(database, options);
			}
			else
			{
				// A custom data layer type must have a constructor that accepts a DatabaseSetup.
				dataLayer = (DatabaseQueueDataLayer) Activator.CreateInstance(dataLayerType, database);

				var dictionaryConfigurable = dataLayer as IDictionaryConfigurable;
				if (dictionaryConfigurable != null)
				{
					var dataLayerParameters = new System.Collections.Generic.Dictionary<string, object>();
					foreach (var pair in parameters)
					{
						// The prefix is matched case-sensitively, and Substring(10) removes its
						// ten characters, so "DataLayer.Timeout" becomes "Timeout". The bare
						// "DataLayer" key has no dot and is not forwarded.
						if (pair.Key.StartsWith("DataLayer.", StringComparison.Ordinal))
							dataLayerParameters.Add(pair.Key.Substring(10), pair.Value);
					}

					dictionaryConfigurable.Configure(dataLayerParameters);
				}
			}

			_dataLayer = dataLayer;
			// Locking right away freezes the new data layer before any queue operation runs.
			CheckConfiguration();
		}

		#endregion

		#region DatabaseQueueNode Class

		/// <summary>
		/// Database queue node.
		/// </summary>
		private class DatabaseQueueNode<TNode> : IOQueueNode<TNode>
		{
			#region Private Variables

			/// <summary>
			/// Opaque identifier returned by the data layer's Enqueue or Dequeue.
			/// </summary>
			private object _id;

			#endregion

			#region Properties

			public object Id
			{
				get { return _id; }
			}

			#endregion

			#region Constructors

			/// <summary>
			/// Initializes a new instance of the <see cref="DatabaseQueueNode"/> class.
			/// </summary>
			/// <param name="parentQueue">The parent queue.</param>
			/// <param name="item">The item.</param>
			public DatabaseQueueNode(DatabaseQueue<TNode> parentQueue, object id, TNode item)
				: base(parentQueue, item)
			{
				_id = id;
			}

			#endregion
		}

		#endregion
	}
}
