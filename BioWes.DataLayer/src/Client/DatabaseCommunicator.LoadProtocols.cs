/*
 * Loads experiment phases, protocol heads, their source (parent) protocols, attached files and
 * additional infos from the database into domain objects. It keeps them in per-instance
 * dictionaries so that repeated lookups by id skip the database. Most operations come in pairs: an
 * internal overload opens a StandardTransactionManager, delegates to a private overload that takes
 * the manager, and turns any failure into a logged DataLayerSelectionException tagged with the
 * entity type. The private overloads let one manager serve a chain of queries, as when
 * source-protocol and additional-info lists are built by first reading ids and then loading each
 * item. Every query is logged at debug level before it runs, and each built object receives this
 * communicator.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using BioWes.DataLayer.Client.Authentication;
using BioWes.DataLayer.Client.Connection;
using BioWes.DataLayer.Logs;
using BioWes.DataLayer.Resources;
using BioWes.DataLayer.Transactions;
using draraLix.Data.Common;

namespace BioWes.DataLayer.Client
{
	internal partial class DatabaseCommunicator
	{
		#region ExperimentPhase

		/// <summary>
		/// Returns the cached phase dictionary when it holds at least one entry. A null or empty
		/// cache triggers a full reload, so an empty phase table is queried again on every call.
		/// </summary>
		internal Dictionary<Int16, ExperimentPhase> LoadExperimentPhasesLazy()
		{
			if (_experimentPhases != null && _experimentPhases.Count > 0)
				return _experimentPhases;

			try
			{
				// The using block disposes the manager on every path, including when the private
				// loader throws; that exception is then caught below.
				using (TransactionManager manager = new StandardTransactionManager())
				{
					return LoadExperimentPhasesLazy(manager);
				}
			}
			catch (Exception exception)
			{
				// The full exception text is logged before wrapping, so the stack trace stays in
				// the log even if the caller discards the wrapper.
				Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerSelectionException(typeof(ExperimentPhase), exception);
			}
		}

		/// <summary>
		/// Reads the whole phase table into a new dictionary and only then replaces
		/// _experimentPhases, so a failure midway leaves the previous cache untouched. The repeated
		/// cache check lets callers that already hold a manager skip the query too.
		/// </summary>
		private Dictionary<Int16, ExperimentPhase> LoadExperimentPhasesLazy(TransactionManager manager)
		{
			if (_experimentPhases != null && _experimentPhases.Count > 0)
				return _experimentPhases;

			Dictionary<Int16, ExperimentPhase> ret = new Dictionary<short, ExperimentPhase>();

			const string cmdType = @"select ID_EXPERIMENT_PHASE, EP_NAME from RTM_EXPERIMENT_PHASES";

			Log4NetLogger.Instance.LogDebug(cmdType, typeof(DatabaseCommunicator));
			using (DbCommand command = _databaseSetup.Factory.CreateCommand())
			{
				command.CommandText = cmdType;
				command.CommandType = CommandType.Text;
				using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
				{
					while (reader.Read())
					{
						// The unboxing casts expect the provider to return ID_EXPERIMENT_PHASE as
						// Int16 and EP_NAME as a non-null string; any other type or a DBNull
						// throws InvalidCastException.
						Int16 idExperimentPhase = (Int16)reader[0];
						string name = (string)reader[1];
						ExperimentPhase experimentPhase = new ExperimentPhase(idExperimentPhase, name);
						// Add throws ArgumentException on a repeated id, which aborts the whole
						// load and leaves the cache as it was.
						ret.Add(idExperimentPhase, experimentPhase);
					}
				}
			}

			_experimentPhases = ret;
			return ret;
		}

		/// <summary>
		/// The cache lookup runs before the try block, so it expects _experimentPhases to be
		/// non-null, and an exception raised there is not wrapped. A miss falls through to a
		/// single-row query.
		/// </summary>
		internal ExperimentPhase GetExperimentPhase(Int16 idExperimentPhase)
		{
			if (_experimentPhases.ContainsKey(idExperimentPhase))
				return _experimentPhases[idExperimentPhase];

			try
			{
				using (TransactionManager manager = new StandardTransactionManager())
				{
					return GetExperimentPhase(idExperimentPhase, manager);
				}
			}
			catch (Exception exception)
			{
				Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerSelectionException(typeof(ExperimentPhase), exception);
			}
		}

		/// <summary>
		/// Queries one phase by id and adds it to the shared phase cache. When no row matches, null
		/// is returned and nothing is cached, so the next request for that id queries again.
		/// </summary>
		private ExperimentPhase GetExperimentPhase(Int16 idExperimentPhase, TransactionManager manager)
		{
			if (_experimentPhases.ContainsKey(idExperimentPhase))
				return _experimentPhases[idExperimentPhase];

			const string cmdText = @"select ID_EXPERIMENT_PHASE, EP_NAME from RTM_EXPERIMENT_PHASES
where ID_EXPERIMENT_PHASE = @idExperimentPhase";
			Log4NetLogger.Instance.LogDebug(cmdText, typeof(DatabaseCommunicator));
			using (DbCommand command = _databaseSetup.Factory.CreateCommand())
			{
				command.CommandText = cmdText;
				command.CommandType = CommandType.Text;
				command.AddParameter(@"@idExperimentPhase", idExperimentPhase);
				using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
				{
					// Only the first row is read; any further rows with the same id are ignored.
					if (reader.HasRows)
					{
						reader.Read();
						Int16 _idExperimentPhase = (Int16)reader[0];
						string name = (string)reader[1];
						ExperimentPhase experimentPhase = new ExperimentPhase(_idExperimentPhase, name);
						// Once any entry is cached here, LoadExperimentPhasesLazy sees a non-empty
						// dictionary and returns it as it stands, without loading the remaining
						// phases.
						_experimentPhases.Add(_idExperimentPhase, experimentPhase);
						return experimentPhase;
					}

					return null;
				}
			}
		}

		#endregion

		#region Protocol

		/// <summary>
		/// Returns the protocols listed as parents of idProtocol in RTM_SOURCE_PROTOCOL_HEADS,
		/// using one manager for the link query and every protocol lookup.
		/// </summary>
		internal ProtocolCollection GetSourceProtocolsForProtocol(int idProtocol)
		{
			try
			{
				using (TransactionManager manager = new StandardTransactionManager())
				{
					return GetSourceProtocolsForProtocol(idProtocol, manager);
				}
			}
			catch (Exception exception)
			{
				Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerSelectionException(typeof(Protocol), exception);
			}
		}

		/// <summary>
		/// Works in two phases: it first collects every parent id and disposes the reader, then
		/// loads each protocol with GetProtocol on the same manager, so no two readers are open on
		/// that manager at once. Parents that GetProtocol cannot find, such as ones with
		/// PH_DELETE_TIME set, are skipped. Example: links 3 and 7 for protocol 10, with protocol 7
		/// deleted, give a collection holding only protocol 3; no links give an empty collection.
		/// </summary>
		private ProtocolCollection GetSourceProtocolsForProtocol(int idProtocol, TransactionManager manager)
		{
			List<int> sourceProtocolsId = new List<int>();

			const string cmdText = @"select ID_RTM_PROTOCOL_HEAD_PARENT from RTM_SOURCE_PROTOCOL_HEADS
where ID_RTM_PROTOCOL_HEAD = @idProtocol";

			Log4NetLogger.Instance.LogDebug(cmdText, typeof(DatabaseCommunicator));

			int ProtocolId;
			using (DbCommand command = _databaseSetup.Factory.CreateCommand())
			{
				command.CommandText = cmdText;
				command.CommandType = CommandType.Text;
				command.AddParameter(@"@idProtocol", idProtocol);
				using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
				{
					while (reader.Read())
					{
						ProtocolId = (int)reader[0];
						sourceProtocolsId.Add(ProtocolId);
					}
				}

				ProtocolCollection ret = new ProtocolCollection(this);

				foreach (int prId in sourceProtocolsId)
				{
					// Cached protocols come back from _protocols without a query; the others are
					// read and cached by GetProtocol.
					Protocol pr = GetProtocol(prId, manager);
					if (pr != null)
						ret.Add(pr);
				}

				return ret;
			}
		}

		/// <summary>
		/// Returns the cached instance when present, so every caller shares one Protocol object per
		/// id. Otherwise it loads through a new manager and wraps failures as
		/// DataLayerSelectionException for Protocol.
		/// </summary>
		internal Protocol GetProtocol(int idProtocol)
		{
			if (_protocols.ContainsKey(idProtocol))
				return _protocols[idProtocol];

			try
			{
				using (TransactionManager manager = new StandardTransactionManager())
				{
					return GetProtocol(idProtocol, manager);
				}
			}
			catch (Exception exception)
			{
				Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerSelectionException(typeof(Protocol), exception);
			}
		}

		/// <summary>
		/// Reads one protocol head, skipping rows with a delete time, builds a Protocol and caches
		/// it in _protocols. Returns null, without caching, when no live row matches.
		/// </summary>
		private Protocol GetProtocol(int idProtocol, TransactionManager manager)
		{
			if (_protocols.ContainsKey(idProtocol))
				return _protocols[idProtocol];

			// The reads below use positional indexes 0 to 30 that follow this select list; adding,
			// removing or reordering a column means shifting every index after it. ReloadProtocol
			// repeats the same list and index reads, so both must change together.
			const string cmdText = @"select ID_RTM_PROTOCOL_HEAD, ID_DEF_PROTOCOL_HEAD, ID_EXPERIMENT_PHASE, PH_ARCHIVE_TIME, PH_ARCHIVE_AUTHOR, PH_ARCHIVE_AUTHOR_ID, PH_CONFIRM_TIME, PH_CONFIRM_AUTHOR, PH_CONFIRM_AUTHOR_ID, PH_REPLICATE_REPLICATED, PH_PUBLICATE_ANNOTATION, PH_PUBLICATE_KEYWORDS, PH_PUBLICATE_PUBLIC_FROM, PH_PUBLICATE_PUBLIC_UNTIL, PH_REPLICATE_TIME, PH_CREATE_TIME, PH_CREATE_AUTHOR, PH_CREATE_AUTHOR_ID, PH_UPDATE_TIME, PH_UPDATE_AUTHOR, PH_UPDATE_AUTHOR_ID, PH_NAME, PH_DESCRIPTION, PH_EXPERIMENT_STATE, PH_AMBIENT_CONDITIONS, PH_BEGIN_TIME, PH_FINISH_TIME, PH_RECORD_VERSION, ID_RTM_PROTOCOL_HEAD_SUPERIOR, PH_PUBLIC, PH_RELEASED from RTM_PROTOCOL_HEADS
where ID_RTM_PROTOCOL_HEAD = @idProtocol and PH_DELETE_TIME is null";

			Log4NetLogger.Instance.LogDebug(cmdText, typeof(DatabaseCommunicator));
			using (DbCommand command = _databaseSetup.Factory.CreateCommand())
			{
				command.CommandText = cmdText;
				command.CommandType = CommandType.Text;
				command.AddParameter(@"@idProtocol", idProtocol);
				using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
				{
					if (reader.HasRows)
					{
						reader.Read();
						int _idProtocol = (int)reader[0];
						// Nullable integer columns map to -1 when DBNull, and nullable text and
						// date columns map to null. For example, a head without
						// ID_DEF_PROTOCOL_HEAD gets idDefProtocol -1.
						int idDefProtocol = -1;
						if (!(reader[1] is DBNull))
							idDefProtocol = (int)reader[1];
						// ID_EXPERIMENT_PHASE is unboxed as short, matching the Int16 keys of the
						// phase cache, and defaults to -1 when empty.
						short idExperimentPhase = -1;
						if (!(reader[2] is DBNull))
							idExperimentPhase = (short)reader[2];
						DateTime? archiveTime = null;
						if (!(reader[3] is DBNull))
							archiveTime = (DateTime)reader[3];
						string archiveAuthor = null;
						if (!(reader[4] is DBNull))
							archiveAuthor = (string)reader[4];
						int archiveAuthorId = -1;
						if (!(reader[5] is DBNull))
							archiveAuthorId = (int)reader[5];
						DateTime? confirmTime = null;
						if (!(reader[6] is DBNull))
							confirmTime = (DateTime)reader[6];
						string confirmAuthor = null;
						if (!(reader[7] is DBNull))
							confirmAuthor = (string)reader[7];
						int confirmAuthorId = -1;
						if (!(reader[8] is DBNull))
							confirmAuthorId = (int)reader[8];
						// Replicated state, create and update time and author, name, record
						// version and the public and released flags are unboxed without a DBNull
						// check, so a NULL in any of them throws InvalidCastException.
						Int16 replicatedState = (Int16)reader[9];
						string annotation = null;
						if (!(reader[10] is DBNull))
							annotation = (string)reader[10];
						string keywords = null;
						if (!(reader[11] is DBNull))
							keywords = (string)reader[11];
						DateTime? publicFrom = null;
						if (!(reader[12] is DBNull))
							publicFrom = (DateTime)reader[12];
						DateTime? publicUntil = null;
						if (!(reader[13] is DBNull))
							publicUntil = (DateTime)reader[13];
						DateTime? replicationTime = null;
						if (!(reader[14] is DBNull))
							replicationTime = (DateTime)reader[14];
						DateTime createTime = (DateTime)reader[15];
						string createAuthor = (string)reader[16];
						int createAuthorId = -1;
						if (!(reader[17] is DBNull))
							createAuthorId = (int)reader[17];
						DateTime updateTime = (DateTime)reader[18];
						string updateAuthor = (string)reader[19];
						int updateAuthorId = -1;
						if (!(reader[20] is DBNull))
							updateAuthorId = (int)reader[20];
						string name = (string)reader[21];
						string description = null;
						if (!(reader[22] is DBNull))
							description = (string)reader[22];
						string experimentState = null;
						if (!(reader[23] is DBNull))
							experimentState = (string)reader[23];
						string ambientConditions = null;
						if (!(reader[24] is DBNull))
							ambientConditions = (string)reader[24];
						DateTime? beginOn = null;
						if (!(reader[25] is DBNull))
							beginOn = (DateTime)reader[25];
						DateTime? finishTime = null;
						if (!(reader[26] is DBNull))
							finishTime = (DateTime)reader[26];
						int recordVersion = (int)reader[27];
						int idProtocolSuperior = -1;
						if (!(reader[28] is DBNull))
							idProtocolSuperior = (int)reader[28];
						bool isPublic = (bool)reader[29];
						bool isReleased = (bool)reader[30];

						// Each author is rebuilt from the stored name and id by the connection's
						// IdentitySerializer; the as cast yields null whenever the result is not a
						// BaseBioWesIdentity. Archive and confirm authors are passed as a null
						// name and -1 id when those columns are empty.
						BaseBioWesIdentity createAuthorIdentity =
							Connection.IdentitySerializer.Deserialize(new IdentitySerializationInfo(createAuthor, createAuthorId)) as BaseBioWesIdentity;
						BaseBioWesIdentity updateAuthorIdentity =
							Connection.IdentitySerializer.Deserialize(new IdentitySerializationInfo(updateAuthor, updateAuthorId)) as BaseBioWesIdentity;
						BaseBioWesIdentity archiveAuthorIdentity =
							Connection.IdentitySerializer.Deserialize(new IdentitySerializationInfo(archiveAuthor, archiveAuthorId)) as BaseBioWesIdentity;
						BaseBioWesIdentity confirmAuthorIdentity =
							Connection.IdentitySerializer.Deserialize(new IdentitySerializationInfo(confirmAuthor, confirmAuthorId)) as BaseBioWesIdentity;

						// Arguments follow the constructor's order, not the column order:
						// idProtocolSuperior comes before isPublic, then recordVersion, then
						// isReleased, although the columns read them as 28, 29, 27 and 30.
						Protocol ret = new Protocol(
							_idProtocol,
							idDefProtocol,
							idExperimentPhase,
							archiveTime,
							archiveAuthorIdentity,
							confirmTime,
							confirmAuthorIdentity,
							replicatedState,
							annotation,
							keywords,
							publicFrom,
							publicUntil,
							replicationTime,
							createTime,
							createAuthorIdentity,
							updateTime,
							updateAuthorIdentity,
							name,
							description,
							experimentState,
							ambientConditions,
							beginOn,
							finishTime,
							idProtocolSuperior,
							isPublic,
							recordVersion,
							isReleased,
							this);



						// The new instance becomes the shared object returned by both GetProtocol
						// overloads for this id from now on.
						_protocols.Add(_idProtocol, ret);
						return ret;
					}

					return null;
				}
			}
		}

		/// <summary>
		/// Refreshes an existing Protocol in place from its current database row through
		/// Protocol.Reload, so references already held to that object see the new values;
		/// _protocols is neither read nor changed. An Id of -1 returns at once with no query.
		/// </summary>
		internal void ReloadProtocol(Protocol protocol)
		{
			if (protocol.Id == -1)
				return;

			try
			{
				using (TransactionManager manager = new StandardTransactionManager())
				{
					// Uses the same select list as GetProtocol, including the PH_DELETE_TIME
					// filter, so a protocol deleted since it was loaded is treated as not found.
					const string cmdText = @"select ID_RTM_PROTOCOL_HEAD, ID_DEF_PROTOCOL_HEAD, ID_EXPERIMENT_PHASE, PH_ARCHIVE_TIME, PH_ARCHIVE_AUTHOR, PH_ARCHIVE_AUTHOR_ID, PH_CONFIRM_TIME, PH_CONFIRM_AUTHOR, PH_CONFIRM_AUTHOR_ID, PH_REPLICATE_REPLICATED, PH_PUBLICATE_ANNOTATION, PH_PUBLICATE_KEYWORDS, PH_PUBLICATE_PUBLIC_FROM, PH_PUBLICATE_PUBLIC_UNTIL, PH_REPLICATE_TIME, PH_CREATE_TIME, PH_CREATE_AUTHOR, PH_CREATE_AUTHOR_ID, PH_UPDATE_TIME, PH_UPDATE_AUTHOR, PH_UPDATE_AUTHOR_ID, PH_NAME, PH_DESCRIPTION, PH_EXPERIMENT_STATE, PH_AMBIENT_CONDITIONS, PH_BEGIN_TIME, PH_FINISH_TIME, PH_RECORD_VERSION, ID_RTM_PROTOCOL_HEAD_SUPERIOR, PH_PUBLIC, PH_RELEASED from RTM_PROTOCOL_HEADS
where ID_RTM_PROTOCOL_HEAD = @idProtocol and PH_DELETE_TIME is null";

					Log4NetLogger.Instance.LogDebug(cmdText, typeof(DatabaseCommunicator));
					using (DbCommand command = _databaseSetup.Factory.CreateCommand())
					{
						command.CommandText = cmdText;
						command.CommandType = CommandType.Text;
						command.AddParameter(@"@idProtocol", protocol.Id);
						using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
						{
							if (reader.HasRows)
							{
								reader.Read();
								int _idProtocol = (int)reader[0];
								int idDefProtocol = -1;
								if (!(reader[1] is DBNull))
									idDefProtocol = (int)reader[1];
								short idExperimentPhase = -1;
								if (!(reader[2] is DBNull))
									idExperimentPhase = (short)reader[2];
								DateTime? archiveTime = null;
								if (!(reader[3] is DBNull))
									archiveTime = (DateTime)reader[3];
								string archiveAuthor = null;
								if (!(reader[4] is DBNull))
									archiveAuthor = (string)reader[4];
								int archiveAuthorId = -1;
								if (!(reader[5] is DBNull))
									archiveAuthorId = (int)reader[5];
								DateTime? confirmTime = null;
								if (!(reader[6] is DBNull))
									confirmTime = (DateTime)reader[6];
								string confirmAuthor = null;
								if (!(reader[7] is DBNull))
									confirmAuthor = (string)reader[7];
								int confirmAuthorId = -1;
								if (!(reader[8] is DBNull))
									confirmAuthorId = (int)reader[8];
								Int16 replicatedState = (Int16)reader[9];
								string annotation = null;
								if (!(reader[10] is DBNull))
									annotation = (string)reader[10];
								string keywords = null;
								if (!(reader[11] is DBNull))
									keywords = (string)reader[11];
								DateTime? publicFrom = null;
								if (!(reader[12] is DBNull))
									publicFrom = (DateTime)reader[12];
								DateTime? publicUntil = null;
								if (!(reader[13] is DBNull))
									publicUntil = (DateTime)reader[13];
								DateTime? replicationTime = null;
								if (!(reader[14] is DBNull))
									replicationTime = (DateTime)reader[14];
								DateTime createTime = (DateTime)reader[15];
								string createAuthor = (string)reader[16];
								int createAuthorId = -1;
								if (!(reader[17] is DBNull))
									createAuthorId = (int)reader[17];
								DateTime updateTime = (DateTime)reader[18];
								string updateAuthor = (string)reader[19];
								int updateAuthorId = -1;
								if (!(reader[20] is DBNull))
									updateAuthorId = (int)reader[20];
								string name = (string)reader[21];
								string description = null;
								if (!(reader[22] is DBNull))
									description = (string)reader[22];
								string experimentState = null;
								if (!(reader[23] is DBNull))
									experimentState = (string)reader[23];
								string ambientConditions = null;
								if (!(reader[24] is DBNull))
									ambientConditions = (string)reader[24];
								DateTime? beginOn = null;
								if (!(reader[25] is DBNull))
									beginOn = (DateTime)reader[25];
								DateTime? finishTime = null;
								if (!(reader[26] is DBNull))
									finishTime = (DateTime)reader[26];
								int recordVersion = (int)reader[27];
								int idProtocolSuperior = -1;
								if (!(reader[28] is DBNull))
									idProtocolSuperior = (int)reader[28];
								bool isPublic = (bool)reader[29];
								bool isReleased = (bool)reader[30];

								BaseBioWesIdentity createAuthorIdentity =
									Connection.IdentitySerializer.Deserialize(new IdentitySerializationInfo(createAuthor, createAuthorId)) as BaseBioWesIdentity;
								BaseBioWesIdentity updateAuthorIdentity =
									Connection.IdentitySerializer.Deserialize(new IdentitySerializationInfo(updateAuthor, updateAuthorId)) as BaseBioWesIdentity;
								BaseBioWesIdentity archiveAuthorIdentity =
									Connection.IdentitySerializer.Deserialize(new IdentitySerializationInfo(archiveAuthor, archiveAuthorId)) as BaseBioWesIdentity;
								BaseBioWesIdentity confirmAuthorIdentity =
									Connection.IdentitySerializer.Deserialize(new IdentitySerializationInfo(confirmAuthor, confirmAuthorId)) as BaseBioWesIdentity;
								// The passed values overwrite the object's state; this call
								// creates no new object and adds nothing to any cache.
								protocol.Reload(
									_idProtocol,
									idDefProtocol,
									idExperimentPhase,
									archiveTime,
									archiveAuthorIdentity,
									confirmTime,
									confirmAuthorIdentity,
									replicatedState,
									annotation,
									keywords,
									publicFrom,
									publicUntil,
									replicationTime,
									createTime,
									createAuthorIdentity,
									updateTime,
									updateAuthorIdentity,
									name,
									description,
									experimentState,
									ambientConditions,
									beginOn,
									finishTime,
									idProtocolSuperior,
									isPublic,
									recordVersion,
									isReleased,
									this);
							}
							else
							{
								// A missing row is logged and thrown here, then caught by the
								// outer handler below, which logs again and wraps it. The caller
								// therefore receives a DataLayerSelectionException whose inner
								// exception is this one.
								Log4NetLogger.Instance.LogError(Messages.Datalayer_NoSelectQueryData, typeof(DatabaseCommunicator));
								throw new DataLayerSelectionException(typeof(Protocol), null);
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerSelectionException(typeof(Protocol), exception);
			}
		}

		#endregion

		#region Files

		/// <summary>
		/// Loads the files linked to a protocol through a new manager; failures become
		/// DataLayerSelectionException for File.
		/// </summary>
		internal FileCollection LoadProtocolFiles(int idProtocol)
		{
			try
			{
				using (TransactionManager manager = new StandardTransactionManager())
				{
					return LoadProtocolFiles(idProtocol, manager);
				}
			}
			catch (Exception exception)
			{
				Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerSelectionException(typeof(File), exception);
			}
		}

		/// <summary>
		/// Always queries, with no cache check, and builds a new FileCollection from every linked
		/// file row whose DAT_FILES entry has no delete time. The file category comes from the link
		/// table hf, and all other fields come from DAT_FILES df. No matching rows give an empty
		/// collection.
		/// </summary>
		private FileCollection LoadProtocolFiles(int idProtocol, TransactionManager manager)
		{
			FileCollection ret = new FileCollection(this);
			const string cmdText = @"select hf.ID_FILE, hf.ID_FILE_CATEGORY, df.ID_FILE_INTERFACE, df.ID_FILE_TYPE, df.F_PUBLICATE_ANNOTATION, df.F_PUBLICATE_KEYWORDS, df.F_PUBLICATE_PUBLIC_FROM, df.F_PUBLICATE_PUBLIC_UNTIL, df.F_REPLICATE_TIME, df.F_CREATE_TIME, df.F_CREATE_AUTHOR, df.F_CREATE_AUTHOR_ID, df.F_UPDATE_TIME, df.F_UPDATE_AUTHOR, df.F_UPDATE_AUTHOR_ID, df.F_NAME, df.F_SIZE, df.F_DESCRIPTION, df.F_PATH
from RTM_PROTOCOL_HEAD_FILES hf
left join DAT_FILES df on hf.ID_FILE = df.ID_FILE
where hf.ID_RTM_PROTOCOL_HEAD = @idProtocol and df.F_DELETE_TIME is null";
			Log4NetLogger.Instance.LogDebug(cmdText, typeof(DatabaseCommunicator));
			using (DbCommand command = _databaseSetup.Factory.CreateCommand())
			{
				command.CommandText = cmdText;
				command.CommandType = CommandType.Text;
				command.AddParameter(@"@idProtocol", idProtocol);
				using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
				{
					while (reader.Read())
					{
						int _idFile = (int)reader[0];
						int _idFileCategory = (int)reader[1];
						// Interface and type ids default to -1 when DBNull. Category, create and
						// update time and author, name and size are required, and a DBNull in any
						// of them throws InvalidCastException.
						int _idFileInterface = -1;
						if (!(reader[2] is DBNull))
							_idFileInterface = (int)reader[2];
						int _idFileType = -1;
						if (!(reader[3] is DBNull))
							_idFileType = (int)reader[3];
						string annotation = null;
						if (!(reader[4] is DBNull))
							annotation = (string)reader[4];
						string keywords = null;
						if (!(reader[5] is DBNull))
							keywords = (string)reader[5];
						DateTime? publicFrom = null;
						if (!(reader[6] is DBNull))
							publicFrom = (DateTime)reader[6];
						DateTime? publicUntil = null;
						if (!(reader[7] is DBNull))
							publicUntil = (DateTime)reader[7];
						DateTime? replicationTime = null;
						if (!(reader[8] is DBNull))
							replicationTime = (DateTime)reader[8];
						DateTime createTime = (DateTime)reader[9];
						string createAuthor = (string)reader[10];
						int createAuthorId = -1;
						if (!(reader[11] is DBNull))
							createAuthorId = (int)reader[11];
						DateTime updateTime = (DateTime)reader[12];
						string updateAuthor = (string)reader[13];
						int updateAuthorId = -1;
						if (!(reader[14] is DBNull))
							updateAuthorId = (int)reader[14];
						string name = (string)reader[15];
						int size = (int)reader[16];
						string description = null;
						if (!(reader[17] is DBNull))
							description = (string)reader[17];
						string path = null;
						if (!(reader[18] is DBNull))
							path = (string)reader[18];

						// Only create and update authors are rebuilt here, since files carry no
						// archive or confirm author columns in this query.
						BaseBioWesIdentity createAuthorIdentity =
							Connection.IdentitySerializer.Deserialize(new IdentitySerializationInfo(createAuthor, createAuthorId)) as BaseBioWesIdentity;
						BaseBioWesIdentity updateAuthorIdentity =
							Connection.IdentitySerializer.Deserialize(new IdentitySerializationInfo(updateAuthor, updateAuthorId)) as BaseBioWesIdentity;

						File file = new File(_idFile, _idFileInterface, _idFileType,
											annotation, keywords, publicFrom, publicUntil,
											replicationTime, createTime, createAuthorIdentity, updateTime, updateAuthorIdentity,
											name, size, description, path, _idFileCategory, this);

						// The indexer replaces any cached File with the same id instead of
						// throwing as Add would. Each call therefore leaves _files pointing at the
						// newest instance, while older File objects remain in collections returned
						// earlier.
						_files[_idFile] = file;
						ret.Add(file);
					}
				}
			}
			return ret;
		}

		#endregion

		#region AdditionalInfo

		/// <summary>
		/// Returns all additional infos of a protocol through one manager; failures become
		/// DataLayerSelectionException for AdditionalInfo.
		/// </summary>
		internal AdditionalInfoCollection GetAdditionalInfosForProtocol(int idProtocol)
		{
			try
			{
				using (TransactionManager manager = new StandardTransactionManager())
				{
					return GetAdditionalInfosForProtocol(idProtocol, manager);
				}
			}
			catch (Exception exception)
			{
				Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerSelectionException(typeof(AdditionalInfo), exception);
			}
		}

		/// <summary>
		/// Uses the same two-phase pattern as GetSourceProtocolsForProtocol: ids are read and the
		/// reader disposed before LoadAdditionalInfo runs one query per id that is not already
		/// cached. Ids whose row is gone by then yield null and are skipped.
		/// </summary>
		private AdditionalInfoCollection GetAdditionalInfosForProtocol(int idProtocol, TransactionManager manager)
		{
			List<int> infoIds = new List<int>();

			const string cmdText = @"select ID_PROTOCOL_ADDITIONAL_INFO from RTM_PROTOCOL_ADDITIONAL_INFOS
where ID_RTM_PROTOCOL_HEAD = @idProtocol";

			Log4NetLogger.Instance.LogDebug(cmdText, typeof(DatabaseCommunicator));

			int idInfo;
			using (DbCommand command = _databaseSetup.Factory.CreateCommand())
			{
				command.CommandText = cmdText;
				command.CommandType = CommandType.Text;
				command.AddParameter(@"@idProtocol", idProtocol);
				using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
				{
					while (reader.Read())
					{
						idInfo = (int)reader[0];
						infoIds.Add(idInfo);
					}
				}

				AdditionalInfoCollection ret = new AdditionalInfoCollection(this);

				foreach (int infoId in infoIds)
				{
					AdditionalInfo info = LoadAdditionalInfo(infoId, manager);
					if (info != null)
						ret.Add(info);
				}

				return ret;
			}
		}

		/// <summary>
		/// Returns the cached AdditionalInfo when present, even if its row has changed since.
		/// Otherwise it reads the row, caches the new object in _additionalInfos and returns it. No
		/// row gives null, and nothing is cached.
		/// </summary>
		private AdditionalInfo LoadAdditionalInfo(int idInfo, TransactionManager manager)
		{
			if (_additionalInfos.ContainsKey(idInfo))
				return _additionalInfos[idInfo];

			const string cmdText = @"select ID_PROTOCOL_ADDITIONAL_INFO, ID_RTM_PROTOCOL_HEAD, ID_ADDITIONAL_INFO_CATEGORY, PAI_TEXT, PAI_URL from RTM_PROTOCOL_ADDITIONAL_INFOS
where ID_PROTOCOL_ADDITIONAL_INFO = @idInfo";

			Log4NetLogger.Instance.LogDebug(cmdText, typeof(DatabaseCommunicator));
			using (DbCommand command = _databaseSetup.Factory.CreateCommand())
			{
				command.CommandText = cmdText;
				command.CommandType = CommandType.Text;
				command.AddParameter(@"@idInfo", idInfo);
				using (DbDataReader reader = manager.ExecuteReader(command, _databaseSetup))
				{
					if (reader.HasRows)
					{
						reader.Read();
						int _idInfo = (int)reader[0];
						// Protocol and category ids default to -1 on DBNull. PAI_TEXT is cast
						// without a check, so a NULL text throws InvalidCastException, while a
						// NULL URL becomes null.
						int idProtocol = -1;
						if (!(reader[1] is DBNull))
							idProtocol = (int)reader[1];
						int idCategory = -1;
						if (!(reader[2] is DBNull))
							idCategory = (int)reader[2];
						string text = (string)reader[3];
						string url = null;
						if (!(reader[4] is DBNull))
							url = (string)reader[4];

						AdditionalInfo ret = new AdditionalInfo(_idInfo, idProtocol, idCategory, text, url, this);
						_additionalInfos.Add(_idInfo, ret);
						return ret;
					}

					return null;
				}
			}
		}

		#endregion

		#region AdditionalInfoCategory

		/// <summary>
		/// Follows the same cache rule as LoadExperimentPhasesLazy: a non-empty
		/// _additionalInfoCategories is returned directly. A null or empty one is loaded through a
		/// new manager by the overload that takes it, with failures wrapped as
		/// DataLayerSelectionException for AdditionalInfoCategory.
		/// </summary>
		internal Dictionary<int, AdditionalInfoCategory> LoadAdditionalInfoCategoriesLazy()
		{
			if (_additionalInfoCategories != null && _additionalInfoCategories.Count > 0)
				return _additionalInfoCategories;

			try
			{
				using (TransactionManager manager = new StandardTransactionManager())
				{
					return LoadAdditionalInfoCategoriesLazy(manager);
				}
			}
			catch (Exception exception)
			{
				Log4NetLogger.Instance.LogError(exception.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerSelectionException(typeof(AdditionalInfoCategory), exception);
			}
		}

		#endregion
	}
}
