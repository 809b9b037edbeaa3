using System;
using System.Collections.Generic;
using BioWes.DataLayer.Client.Connection;
using System.ComponentModel;

using BioWes.DataLayer.Transactions;
using BioWes.DataLayer.Client.Access;
using BioWes.DataLayer.Client.Authentication;
using draraLix.Data.Common;

namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Třída poskytující přístup k ukládání protokolů spolu s jejich šablonami a skupinami šablon.
    /// </summary>
    public class ProtocolStorage : IDisposable
    {
        /// <summary>
        /// Maximální velikost souborů přiložených k procesu replikace, kterou je možné přenést bez zavolání WaitCursor
        /// a s blokováním uživatelského rozhraní.
        /// </summary>
        public const int TotalFileSizeThreshold = 5 * 1024 * 1024;  // 5 MB
        private ProtocolStorageConnection _connection;

        private DatabaseCommunicator _communicator;

        /// <summary>
        /// Seznam skupin šablon protokolů indexovaný podle ID.
        /// </summary>
        private Dictionary<int, ProtocolTemplateGroup> _protocolTemplateGroups;

        /// <summary>
        /// Seznam šablon protokolů indexovaný podle ID.
        /// </summary>
        private Dictionary<int, ProtocolTemplate> _protocolTemplates;

        /// <summary>
        /// Seznam protokolů indexovaný podle ID.
        /// </summary>
        private Dictionary<int, Protocol> _protocols;

        /// <summary>
        /// Seznam fází experimentů s protokoly indexovaný podle ID.
        /// </summary>
        private Dictionary<short, ExperimentPhase> _experimentPhases;

        /// <summary>
        /// Seznam kategorií dalších informací indexovaný podle ID.
        /// </summary>
        private Dictionary<int, AdditionalInfoCategory> _additionalInfoCategories;

        /// <summary>
        /// Seznam implementací rozhraní pro soubory indexovaný podle ID.
        /// </summary>
        private Dictionary<int, FileInterface> _fileInterfaces;

        /// <summary>
        /// Seznam typů souborů indexovaný podle ID.
        /// </summary>
        private Dictionary<int, FileType> _fileTypes;

        /// <summary>
        /// Seznam kategorií
        /// </summary>
        private Dictionary<int, FileCategory> _fileCategories;

        /// <summary>
        /// Seznam typů relací mezi soubory indexovaný podle ID.
        /// </summary>
        private Dictionary<short, FileRelationType> _fileRelationTypes;

        /// <summary>
        /// Seznam typů hodnot
        /// </summary>
        private Dictionary<int, ValueType> _valueTypes;

        /// <summary>
        /// Mapa oprávnění pro šablony protokolů pro aktivního uživatele.
        /// </summary>
        private Dictionary<int, AccessLevel> _protocolTemplatesPermissionMap = new Dictionary<int, AccessLevel>();

        /// <summary>
        /// Mapa oprávnění pro protokoly pro aktivního uživatele.
        /// </summary>
        private Dictionary<int, AccessLevel> _protocolsPermissionMap = new Dictionary<int, AccessLevel>();

        /// <summary>
        /// Uchovává informaci o aktuálním uživateli.
        /// </summary>
        private BioWesPrincipal _currentUser;

        /// <summary>
        /// Skupiny šablon protokolů.
        /// </summary>
        public IEnumerable<ProtocolTemplateGroup> ProtocolTemplateGroups
        {
            // Cached after the first successful load, until ClearCache resets it.
            get
            {
                // Loaded lazily on first access. If the load yields null, an empty list is
                // returned and the next access tries again.
                if (_protocolTemplateGroups == null)
                {
                    LoadProtocolTemplateGroups();
                }
                if (_protocolTemplateGroups == null)
                {
                    return new List<ProtocolTemplateGroup>();
                }
                return _protocolTemplateGroups.Values;
            }
        }

        /// <summary>
        /// Šablony protokolů.
        /// </summary>
        public IEnumerable<ProtocolTemplate> ProtocolTemplates
        {
            get
            {
                // Lazy load, filtered by the current user's rights. A null result gives an empty
                // list and a retry later.
                if (_protocolTemplates == null)
                {
                    LoadProtocolTemplates();
                }
                if (_protocolTemplates == null)
                {
                    return new List<ProtocolTemplate>();
                }
                return _protocolTemplates.Values;
            }
        }

        /// <summary>
        /// Protokoly.
        /// </summary>
        public IEnumerable<Protocol> Protocols
        {
            get
            {
                // Lazy load of only the protocols the user may read. A null result gives an empty
                // list.
                if (_protocols == null)
                {
                    LoadProtocols();
                }
                if (_protocols == null)
                {
                    return new List<Protocol>();
                }
                return _protocols.Values;
            }
        }

        /// <summary>
        /// Fáze experimentu s protokoly.
        /// </summary>
        public IEnumerable<ExperimentPhase> ExperimentPhases
        {
            get
            {
                if (_experimentPhases == null)
                {
                    LoadExperimentPhases();
                }
                if (_experimentPhases == null)
                {
                    return new List<ExperimentPhase>();
                }
                return _experimentPhases.Values;
            }
        }

        /// <summary>
        /// Kategorie dalších informací.
        /// </summary>
        public IEnumerable<AdditionalInfoCategory> AdditionalInfoCategories
        {
            get
            {
                if (_additionalInfoCategories == null)
                {
                    LoadAdditionalInfoCategories();
                }
                if (_additionalInfoCategories == null)
                {
                    return new List<AdditionalInfoCategory>();
                }
                return _additionalInfoCategories.Values;
            }
        }

        /// <summary>
        /// Implementace rozhraní pro soubory.
        /// </summary>
        public IEnumerable<FileInterface> FileInterfaces
        {
            get
            {
                if (_fileInterfaces == null)
                {
                    LoadFileInterfaces();
                }
                if (_fileInterfaces == null)
                {
                    return new List<FileInterface>();
                }
                return _fileInterfaces.Values;
            }
        }

        /// <summary>
        /// Typy souboru.
        /// </summary>
        public IEnumerable<FileType> FileTypes
        {
            get
            {
                if (_fileTypes == null)
                {
                    LoadFileTypes();
                }
                if (_fileTypes == null)
                {
                    return new List<FileType>();
                }
                return _fileTypes.Values;
            }
        }

        /// <summary>
        /// Kategorie souborů.
        /// </summary>
        public IEnumerable<FileCategory> FileCategories
        {
            get
            {
                if (_fileCategories == null)
                {
                    LoadFileCategories();
                }
                if (_fileCategories == null)
                {
                    return new List<FileCategory>();
                }
                return _fileCategories.Values;
            }
        }

        /// <summary>
        /// Typy relací mezi soubory.
        /// </summary>
        public IEnumerable<FileRelationType> FileRelationTypes
        {
            get
            {
                if (_fileRelationTypes == null)
                {
                    LoadFileRelationTypes();
                }
                if (_fileRelationTypes == null)
                {
                    return new List<FileRelationType>();
                }
                return _fileRelationTypes.Values;
            }
        }

        /// <summary>
        /// Typy hodnot
        /// </summary>
        public IEnumerable<ValueType> ValueTypes
        {
            get
            {
                if (_valueTypes == null)
                {
                    LoadValueTypes();
                }
                if (_valueTypes == null)
                {
                    return new List<ValueType>();
                }
                return _valueTypes.Values;
            }
        }

        /// <summary>
        /// Určuje, zda je replikace zapnuta.
        /// </summary>
        private bool _replicationEnabled;

        /// <summary>
        /// Připojení nadřízené databáze používané při replikaci.
        /// </summary>
        private CentralStorageConnection _replicationConnection;

        private DatabaseCommunicator _replicationCommunicator;

        /// <summary>
        /// Šablona, která nese informace o replikovaném ProtocolTemplate.
        /// Přes tuto proměnnou se předávají informace z barviček.
        /// </summary>
        private ProtocolTemplate _replicatedProtocolTemplate;

        /// <summary>
        /// Protokol, který nese informace o replikovaném Protocol.
        /// Přes tuto proměnnou se předávají informace z barviček.
        /// </summary>
        private Protocol _replicatedProtocol;

        /// <summary>
        /// Určuje, zda se maji soubory přiložené k protokolu replikovat.
        /// </summary>
        private bool _replicateProtocolFiles;

        private List<ProtocolTemplate> _upperProtocolTemplates;

        /// <summary>
        /// Vytvoří novou instanci třídy.
        /// </summary>
        public ProtocolStorage()
        {
        }

        /// <summary>
        /// Připojí se k vybrané databázi protokolů.
        /// </summary>
        /// <param name="connection">Informace o připojení k protokolové databázi.</param>
        public void Open(ProtocolStorageConnection connection)
        {
            // The working directory is ensured before the connection is stored or opened.
            EnsureWorkingDirectoryExists();

            _connection = connection;

            // The communicator is reused when Open is called again with the same connection. It is
            // replaced for a different connection, and reopened if it was closed.
            if (_communicator == null)
            {
                _communicator = new DatabaseCommunicator(connection);
                _communicator.Open();
            }
            else
            {
                // Reference comparison: an equal but distinct connection object still gets a new
                // communicator. The old one is replaced without being closed here.
                if (connection != _communicator.Connection)
                {
                    _communicator = new DatabaseCommunicator(connection);
                    _communicator.Open();
                }
                else
                {
                    if (!_communicator.Opened)
                    {
                        _communicator.Open();
                    }
                }
            }

            // Replication availability is re-evaluated on every Open, from the parent database
            // recorded locally.
            GetParentDatabaseInfo();
        }

        private void EnsureWorkingDirectoryExists()
        {
        }

        /// <summary>
        /// Načte informace o připojení nadřízené databáze.
        /// </summary>
        private void GetParentDatabaseInfo()
        {
            // Before Open, _communicator is null. In that case the replication flag and connection
            // keep their previous values.
            if (_communicator != null)
            {
                DatabaseSetup ds = _communicator.GetParentDatabase();
                if (ds != null)
                {
                    try
                    {
                        // The cast requires the storage connection to be a LocalStorageConnection.
                        // Any exception, the cast included, just disables replication rather than
                        // failing Open.
                        _replicationConnection = new CentralStorageConnection( ((LocalStorageConnection)_connection).AppFramework , ds);
                        _replicationEnabled = true;
                    }
                    catch
                    {
                        _replicationEnabled = false;
                    }
                }
                else
                {
                    _replicationEnabled = false;
                }
            }

        }

        /// <summary>
        /// Vymaže obsah datových cache.
        /// </summary>
        public void ClearCache()
        {
            // Cache for the three owned types is cleared first, then the communicator's full
            // cache.
            ClearCache(typeof (Protocol));
            ClearCache(typeof(ProtocolTemplate));
            ClearCache(typeof(ProtocolTemplateGroup));

            _communicator.ClearCache();
        }

        /// <summary>
        /// Vymaže obsah datové cache pro vybraný typ.
        /// </summary>
        /// <param name="t">Typ, pro který se má zrušit cache.</param>
        public void ClearCache(Type t)
        {
            if (t == typeof(Protocol))
            {
                _protocols = null;
            }
            else if (t == typeof(ProtocolTemplate))
            {
                _protocolTemplates = null;
            }
            else if (t == typeof(ProtocolTemplateGroup))
            {
                _protocolTemplateGroups = null;
            }
            else
            {
                // Unsupported types return early, so the communicator cache for them is left
                // untouched.
                return;
            }

            // The communicator's cache for this type is also cleared, so the next load reads fresh
            // data.
            _communicator.ClearCache(t);
        }

        #region Načítání dat z databáze.

        /// <summary>
        /// Načte seznam skupin šablon protokolů.
        /// </summary>
        private void LoadProtocolTemplateGroups()
        {
            _protocolTemplateGroups = _communicator.LoadProtocolTemplateGroupsLazy();
        }

        /// <summary>
        /// Načte seznam šablon protokolů.
        /// </summary>
        private void LoadProtocolTemplates()
        {
            var protocolTemplates = _communicator.LoadProtocolTemplatesLazy();
            // Permission maps are refetched for the current user on every load, so access changes
            // show after ClearCache.
            EnsurePermissionMaps(_connection.CurrentUser);

            var filteredProtocolTemplates = new Dictionary<int, ProtocolTemplate>();

            if (protocolTemplates != null)
            {
                foreach (KeyValuePair<int, ProtocolTemplate> kvp in protocolTemplates)
                {
                    // The access level is stamped onto each template before filtering, including
                    // public ones.
                    if (_protocolTemplatesPermissionMap.ContainsKey(kvp.Value.Id))
                    {
                        kvp.Value.AccessLevel = _protocolTemplatesPermissionMap[kvp.Value.Id];
                    }

                    // Templates are visible if public, if created by the current user, or if the
                    // user has at least Read permission. All others are dropped.
                    if (kvp.Value.IsPublic)
                    {
                        filteredProtocolTemplates.Add(kvp.Key, kvp.Value);
                    }
                    else
                    {
                        // With no current user, only public templates and templates with Read
                        // permission pass.
                        if (_connection.CurrentUser != null &&
                            _connection.CurrentUser.Identity.Equals(kvp.Value.CreateAuthor))
                        {
                            filteredProtocolTemplates.Add(kvp.Key, kvp.Value);
                        }
                        else
                        {
                            if (_protocolTemplatesPermissionMap.ContainsKey(kvp.Value.Id))
                            {
                                var permission = _protocolTemplatesPermissionMap[kvp.Value.Id].Permission;
                                if (permission >= Permission.Read)
                                {
                                    filteredProtocolTemplates.Add(kvp.Key, kvp.Value);
                                }
                            }
                        }
                    }
                }
            }

            // The cache holds only the filtered set. Hidden templates stay unreachable until
            // reloaded.
            _protocolTemplates = filteredProtocolTemplates;
        }

        /// <summary>
        /// Načte seznam protokolů podle skupiny šablon a resetuje seznam dostupných šablon protokolů.
        /// </summary>
        private void LoadProtocols()
        {
            // Protocols have no public shortcut. Only the author or a user with at least Read
            // permission sees one.
            var protocols = _communicator.LoadProtocolsLazy();
            EnsurePermissionMaps(_connection.CurrentUser);

            var filteredProtocols = new Dictionary<int, Protocol>();

            if (protocols != null)
            {
                foreach (KeyValuePair<int, Protocol> kvp in protocols)
                {
                    if (_protocolsPermissionMap.ContainsKey(kvp.Value.Id))
                    {
                        kvp.Value.AccessLevel = _protocolsPermissionMap[kvp.Value.Id];
                    }

                    if (_connection.CurrentUser != null && _connection.CurrentUser.Identity.Equals(kvp.Value.CreateAuthor))
                    {
                        filteredProtocols.Add(kvp.Key, kvp.Value);
                    }
                    else
                    {
                        if (_protocolsPermissionMap.ContainsKey(kvp.Value.Id))
                        {
                            var permission = _protocolsPermissionMap[kvp.Value.Id].Permission;
                            if (permission >= Permission.Read)
                            {
                                filteredProtocols.Add(kvp.Key, kvp.Value);
                            }
                        }
                    }
                }
            }

            // The cache holds only protocols the current user may read.
            _protocols = filteredProtocols;
        }

        /// <summary>
        /// Načte seznam fází experimentů.
        /// </summary>
        private void LoadExperimentPhases()
        {
            _experimentPhases = _communicator.LoadExperimentPhasesLazy();
        }

        /// <summary>
        /// Načte seznam kategorií dalších informací.
        /// </summary>
        private void LoadAdditionalInfoCategories()
        {
            _additionalInfoCategories = _communicator.LoadAdditionalInfoCategoriesLazy();
        }

        /// <summary>
        /// Načte seznam implementací rozhraní pro soubory.
        /// </summary>
        private void LoadFileInterfaces()
        {
            _fileInterfaces = _communicator.LoadFileInterfacesLazy();
        }

        /// <summary>
        /// Načte seznam typů souborů.
        /// </summary>
        private void LoadFileTypes()
        {
            _fileTypes = _communicator.LoadFileTypesLazy();
        }

        /// <summary>
        /// Načte seznam kategorií souborů.
        /// </summary>
        private void LoadFileCategories()
        {
            _fileCategories = _communicator.LoadFileCategoriesLazy();
        }

        /// <summary>
        /// Načte seznam typů relací mezi soubory.
        /// </summary>
        private void LoadFileRelationTypes()
        {
            _fileRelationTypes = _communicator.LoadFileRelationTypesLazy();
        }

        /// <summary>
        /// Načte seznam typů hodnot
        /// </summary>
        private void LoadValueTypes()
        {
            _valueTypes = _communicator.LoadValueTypesLazy();
        }



        #endregion

        #region Přístupová práva

        /// <summary>
        /// Both maps are replaced wholesale with the communicator's results, and the user they were
        /// built for is recorded.
        /// </summary>
        private void EnsurePermissionMaps(BioWesPrincipal user)
        {
            _protocolTemplatesPermissionMap = _communicator.GetAccessMapToProtocolTemplatesForUser(user);
            _protocolsPermissionMap = _communicator.GetAccessMapToProtocolsForUser(user);
            _currentUser = user;
        }
        #endregion

        #region Replikace

        /// <summary>
        /// Určuje, zda je možné replikovat šablonu protokolu.
        /// </summary>
        /// <param name="protocolTemplate">Šablona protokolu ke kontrole.</param>
        /// <returns>true, pokud je možné šablonu replikovat</returns>
        public bool CanReplicateProtocolTemplate(ProtocolTemplate protocolTemplate)
        {
            // When replication is disabled, permissions are never consulted.
            if (!_replicationEnabled)
            {
                return false;
            }

            // Maps are refreshed on each check, so the answer reflects current rights.
            EnsurePermissionMaps(_connection.CurrentUser);

            // The author may always replicate. Others need at least ReadReplication.
            if (_connection.CurrentUser != null && _connection.CurrentUser.Identity.Equals(protocolTemplate.CreateAuthor))
            {
                return true;
            }

            if (_protocolTemplatesPermissionMap.ContainsKey(protocolTemplate.Id))
            {
                Permission permission = _protocolTemplatesPermissionMap[protocolTemplate.Id].Permission;
                if (permission >= Permission.ReadReplication)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Určuje, zda je možné replikovat protokol.
        /// </summary>
        /// <param name="protocol">Protokol ke kontrole.</param>
        /// <returns>true, pokud je možné protokol replikovat</returns>
        public bool CanReplicateProtocol(Protocol protocol)
        {
            if (!_replicationEnabled)
            {
                return false;
            }

            EnsurePermissionMaps(_connection.CurrentUser);

            if (_connection.CurrentUser != null && _connection.CurrentUser.Identity.Equals(protocol.CreateAuthor))
            {
                return true;
            }

            if (_protocolsPermissionMap.ContainsKey(protocol.Id))
            {
                Permission permission = _protocolsPermissionMap[protocol.Id].Permission;
                if (permission >= Permission.ReadReplication)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Zjišťuje, zda je možné stahovat šablony protokolů.
        /// </summary>
        /// <returns>Pravda, pokud je to možné.</returns>
        public bool CanDownloadProtocolTemplates()
        {
            // Depends only on replication being enabled. Per-template rights are checked when
            // listing.
            return _replicationEnabled;
        }

        /// <summary>
        /// Zjišťuje, zda je možné stahovat protokoly.
        /// </summary>
        /// <returns>Pravda, pokud je to možné.</returns>
        public bool CanDownloadProtocols()
        {
            return _replicationEnabled;
        }
        #endregion

        #region Vytváření nových objektů.

        /// <summary>
        /// Vytvoří novou šablonu protokolu.
        /// </summary>
        /// <param name="protocolTemplateName">Název nové šablony.</param>
        /// <returns>Nově vytvořená šablona protokolu.</returns>
        public ProtocolTemplate CreateNewProtocolTemplate(string protocolTemplateName)
        {
            var result = new ProtocolTemplate(protocolTemplateName, _communicator);
            return result;
        }

        /// <summary>
        /// Vytvoří novou skupinu šablon protokolů.
        /// </summary>
        /// <param name="groupName">Název nové skupiny.</param>
        /// <returns>Nově vytvořená skupina šablon protokolů.</returns>
        public ProtocolTemplateGroup CreateNewProtocolTemplateGroup(string groupName)
        {
            var result = new ProtocolTemplateGroup(groupName, _communicator);
            return result;
        }

        /// <summary>
        /// Vytvoří novou relaci mezi soubory fileA a fileB a uloží tuto relaci do databáze.
        /// </summary>
        /// <param name="fileA">První soubor relace.</param>
        /// <param name="fileB">Druhý soubor relace.</param>
        /// <param name="relationType">Typ relace.</param>
        /// <returns>Nově vytvořená relace.</returns>
        public FileRelation CreateNewFileRelation(File fileA, File fileB, FileRelationType relationType)
        {
            // All three arguments are checked before any ids are read, so invalid input fails
            // before anything is saved.
            FileRelation.CheckFileA(fileA);
            FileRelation.CheckFileB(fileB);
            FileRelation.CheckFileRelationType(relationType);

            var result = new FileRelation(fileA.Id, fileB.Id, relationType.Id, _communicator);
            // The relation is saved immediately, not deferred to a later Save.
            _communicator.SaveFileRelation(result);
            return result;
        }

        /// <summary>
        /// Smaže relaci mezi soubory.
        /// </summary>
        /// <param name="relation">Relace ke smazání.</param>
        public void DeleteFileRelation(FileRelation relation)
        {
            // After deleting, both files drop their cached relations so stale entries are not
            // shown.
            _communicator.DeleteFileRelation(relation);
            relation.FileA.ClearFileRelations();
            relation.FileB.ClearFileRelations();
        }

        #endregion

        /// <summary>
        /// Replikuje vybranou šablonu protokolu na nadřízenou databázi.
        /// </summary>
        /// <param name="protocolTemplate">Šablona protokolu k replikaci.</param>
        /// <param name="replicationInfo">Informace potřebné k provedení replikace.</param>
        public void ReplicateProtocolTemplate(ProtocolTemplate protocolTemplate, ReplicationInfo replicationInfo)
        {
            // autentizace uživatele v nadřízené databázi
            var auth = new BioWesAuthenticationProvider(_replicationConnection.DatabaseSetup);
            // Credentials are checked against the central database. A failed login, meaning a null
            // principal or any other principal type, stops before any state is changed.
            var upperUser = auth.AuthenticateUser(replicationInfo.Credentials.UserName, replicationInfo.Credentials.Password) as BioWesPrincipal;

            if (upperUser == null)
            {
                throw new BadCredentialsException();
            }

            // The template is kept in a field so other parts of the class can read the object
            // being replicated.
            _replicatedProtocolTemplate = protocolTemplate;

            // Any previous central connection is closed first, so that
            // InitializeReplicationCommunicator always opens a new one for this user.
            EnsureReplicationCommunicatorDisposed();
            InitializeReplicationCommunicator(upperUser);

            using (TransactionManager tm = CreateTransactionManager())
            {
                // Creates the central copy of the template. The save below writes it within the
                // shared transaction.
                ProtocolTemplate upperPackage = _replicatedProtocolTemplate.Replicate(_replicationCommunicator, ReplicationDirection.FromLocalToSuperior);
                upperPackage.IsPublic = replicationInfo.IsPublic;
                // Odemknu uložení původního package. Nemá význam ukládat, jelikož jsou nová data vzdálené databázi.
                upperPackage.Save(tm, new List<object>(), new List<File>());

                // Aktualizuji původní šablonu. Uživateli nezbude nic jiného než se na tuto aktualizaci dotázat a při další práci s šablonou vyzvednout aktualizaci zpět. Pokud se tak nestane, je v lokální databázi uložený stav 2[upravený].   
                _replicatedProtocolTemplate.Save(tm, new List<object>(), new List<File>());
                // The central save and the local save commit together.
                tm.Commit();

                // Runs only after a successful commit, never on rollback.
                upperPackage.ValidateCommit();
                // The local template was saved inside the transaction only: reloading takes its new
                // record version and leaves it unmodified, so it can be saved again.
                _replicatedProtocolTemplate.Reload();
            }

            // ukončení komunikace s nadřízenou databází
            EnsureReplicationCommunicatorDisposed();
        }

        /// <summary>
        /// Replikuje vybranou šablonu protokolu na nadřízenou databázi.
        /// </summary>
        /// <param name="protocolTemplate">Šablona protokolu k replikaci.</param>
        /// <param name="replicationInfo">Informace potřebné k provedení replikace.</param>
        /// <param name="worker">BackgroundWorker pro zjištění, zda se má akce zrušit nebo ne.</param>
        /// <param name="args">DoWorkEventArgs pro zrušení akce.</param>
        public void ReplicateProtocolTemplateAsync(ProtocolTemplate protocolTemplate, ReplicationInfo replicationInfo, BackgroundWorker worker,
                                         DoWorkEventArgs args)
        {
            // autentizace uživatele v nadřízené databázi
            var auth = new BioWesAuthenticationProvider(_replicationConnection.DatabaseSetup);
            //user v nadrazene DB
            if (!BackgroundWorkerCancellationCheck(worker, args))
                return;

            var upperUser = auth.AuthenticateUser(replicationInfo.Credentials.UserName, replicationInfo.Credentials.Password) as BioWesPrincipal;
            if (upperUser == null)
            {
                throw new BadCredentialsException();
            }

            if (!BackgroundWorkerCancellationCheck(worker, args))
                return;

            _replicatedProtocolTemplate = protocolTemplate;

            EnsureReplicationCommunicatorDisposed();
            InitializeReplicationCommunicator(upperUser);

            if (!BackgroundWorkerCancellationCheck(worker, args))
                return;

            using (TransactionManager tm = CreateTransactionManager())
            {
                //package v nadrazene DB
                ProtocolTemplate upperPackage = _replicatedProtocolTemplate.Replicate(_replicationCommunicator,ReplicationDirection.FromLocalToSuperior);
                // Returning inside the using block disposes the transaction manager without
                // committing, so neither save is kept.
                if (!BackgroundWorkerCancellationCheck(worker,args))
                    return;

                upperPackage.IsPublic = replicationInfo.IsPublic;
                // Odemknu uložení původního package. Nemá význam ukládat, jelikož jsou nová data vzdálené databázi.                
                upperPackage.Save(tm, new List<object>(), new List<File>());

                if (!BackgroundWorkerCancellationCheck(worker, args))
                    return;

                // Aktualizuji původní šablonu. Uživateli nezbude nic jiného než se na tuto aktualizaci dotázat a při další práci s šablonou vyzvednout aktualizaci zpět. Pokud se tak nestane, je v lokální databázi uložený stav 2 [upravený].   
                _replicatedProtocolTemplate.Save(tm, new List<object>(), new List<File>());

                if (!BackgroundWorkerCancellationCheck(worker, args))
                    return;
                
                // The final cancellation point is just before commit. After commit, the
                // replication stands.
                tm.Commit();

                upperPackage.ValidateCommit();
                _replicatedProtocolTemplate.Reload();
            }

            // ukončení komunikace s nadřízenou databází
            EnsureReplicationCommunicatorDisposed();
        }

        /// <summary>
        /// Replikuje vybrání protokol na nadřízenou databázi.
        /// </summary>
        /// <param name="protocol">Protokol k replikaci.</param>
        /// <param name="replicationInfo">Informace potřebné k provedení replikace.</param>
        /// <param name="transferFiles">Určuje, zda se mají k protokolu přiloženém soubory přenášet.</param>
        public void ReplicateProtocol(Protocol protocol, ReplicationInfo replicationInfo, bool transferFiles)
        {
            // autentizace uživatele v nadřízené databázi
            var auth = new BioWesAuthenticationProvider(_replicationConnection.DatabaseSetup);
            var upperUser = auth.AuthenticateUser(replicationInfo.Credentials.UserName, replicationInfo.Credentials.Password) as BioWesPrincipal;

            if (upperUser == null)
            {
                throw new BadCredentialsException();
            }

            _replicatedProtocol = protocol;
            _replicateProtocolFiles = transferFiles;

            EnsureReplicationCommunicatorDisposed();
            InitializeReplicationCommunicator(upperUser);

            using (TransactionManager tm = CreateTransactionManager())
            {
                ProtocolTemplate upperProtocolTemplate = null;

                // Nejprve replikujeme šablonu protokolu, pokud nebyla dříve replikována.
                if (!_replicatedProtocol.ProtocolTemplate.IsReplicated)
                {
                    upperProtocolTemplate = _replicatedProtocol.ProtocolTemplate.Replicate(_replicationCommunicator,ReplicationDirection.FromLocalToSuperior);
                    // Odemknu uložení původního package. Nemá význam ukládat, jelikož jsou nová data vzdálené databázi.
                    upperProtocolTemplate.Save(tm, new List<object>(), new List<File>());

                    // Aktualizuji původní šablonu. Uživateli nezbude nic jiného než se na tuto aktualizaci dotázat a při další práci s šablonou vyzvednout aktualizaci zpět. Pokud se tak nestane, je v lokální databázi uložený stav 2 [upravený].   
                    _replicatedProtocol.ProtocolTemplate.Save(tm, new List<object>(), new List<File>());
                }

                // Attached files travel with the protocol only when transferFiles is true.
                var upperProtocol = _replicatedProtocol.Replicate(_replicationCommunicator, _replicateProtocolFiles, upperProtocolTemplate);
                upperProtocol.IsPublic = replicationInfo.IsPublic;
                // Odemknu uložení původního package. Nemá význam ukládat, jelikož jsou nová data vzdálené databázi.
                upperProtocol.Save(tm, new List<object>(), new List<File>());

                // Aktualizuji původní šablonu. Uživateli nezbude nic jiného než se na tuto aktualizaci dotázat a při další práci s šablonou vyzvednout aktualizaci zpět. Pokud se tak nestane, je v lokální databázi uložený stav 2 [upravený].   
                _replicatedProtocol.Save(tm, new List<object>(), new List<File>());

                // Everything, the optional template and the protocol, both central and local, is
                // committed together. A failure before this point leaves all of it uncommitted.
                tm.Commit();

                // ValidateCommit runs only for objects created in this call. If the template was
                // already replicated, it is skipped.
                if (upperProtocolTemplate != null)
                {
                    upperProtocolTemplate.ValidateCommit();
                    _replicatedProtocol.ProtocolTemplate.Reload();
                }
                upperProtocol.ValidateCommit();
                _replicatedProtocol.Reload();
            }

            // ukončení komunikace s nadřízenou databází
            EnsureReplicationCommunicatorDisposed();
        }

        /// <summary>
        /// Replikuje vybrání protokol na nadřízenou databázi.
        /// </summary>
        /// <param name="protocol">Protokol k replikaci.</param>
        /// <param name="replicationInfo">Informace potřebné k provedení replikace.</param>
        /// <param name="transferFiles">Určuje, zda se mají k protokolu přiloženém soubory přenášet.</param>
        /// <param name="worker">BackgroundWorker pro zjištění, zda se má akce zrušit nebo ne.</param>
        /// <param name="args">DoWorkEventArgs pro zrušení akce.</param>
        public void ReplicateProtocolAsync(Protocol protocol, ReplicationInfo replicationInfo, bool transferFiles, BackgroundWorker worker,
                                           DoWorkEventArgs args)        
        {
            // autentizace uživatele v nadřízené databázi
            var auth = new BioWesAuthenticationProvider(_replicationConnection.DatabaseSetup);

            if (!BackgroundWorkerCancellationCheck(worker, args))
                return;
            
            var upperUser = auth.AuthenticateUser(replicationInfo.Credentials.UserName, replicationInfo.Credentials.Password) as BioWesPrincipal;
            
            if (upperUser == null)
            {
                throw new BadCredentialsException();
            }

            if (!BackgroundWorkerCancellationCheck(worker,args))
                return;
            
            _replicatedProtocol = protocol;
            _replicateProtocolFiles = transferFiles;

            EnsureReplicationCommunicatorDisposed();
            InitializeReplicationCommunicator(upperUser);

            if (!BackgroundWorkerCancellationCheck(worker, args))
                return;
            
            using (TransactionManager tm = CreateTransactionManager())
            {
                ProtocolTemplate upperProtocolTemplate = null;

                // Nejprve replikujeme šablonu protokolu, pokud nebyla dříve replikována.
                if (!_replicatedProtocol.ProtocolTemplate.IsReplicated)
                {
                    upperProtocolTemplate = _replicatedProtocol.ProtocolTemplate.Replicate(_replicationCommunicator,ReplicationDirection.FromLocalToSuperior);
                    // A cancellation return inside the using block disposes the transaction
                    // manager without Commit. The replication communicator is closed by the
                    // cancellation check itself.
                    if (!BackgroundWorkerCancellationCheck(worker, args))
                        return;
                    // Odemknu uložení původního package. Nemá význam ukládat, jelikož jsou nová data vzdálené databázi.
                    upperProtocolTemplate.Save(tm, new List<object>(), new List<File>());

                    if (!BackgroundWorkerCancellationCheck(worker, args))
                        return;
                    // Aktualizuji původní šablonu. Uživateli nezbude nic jiného než se na tuto aktualizaci dotázat a při další práci s šablonou vyzvednout aktualizaci zpět. Pokud se tak nestane, je v lokální databázi uložený stav 2 [upravený].   
                    _replicatedProtocol.ProtocolTemplate.Save(tm, new List<object>(), new List<File>());
                }
                
                if (!BackgroundWorkerCancellationCheck(worker, args))
                    return;
                
                var upperProtocol = _replicatedProtocol.Replicate(_replicationCommunicator, _replicateProtocolFiles, upperProtocolTemplate);

                if (!BackgroundWorkerCancellationCheck(worker, args))
                    return;

                upperProtocol.IsPublic = replicationInfo.IsPublic;
                // Odemknu uložení původního package. Nemá význam ukládat, jelikož jsou nová data vzdálené databázi.
                upperProtocol.Save(tm, new List<object>(), new List<File>());

                if (!BackgroundWorkerCancellationCheck(worker, args))
                    return;
                // Aktualizuji původní šablonu. Uživateli nezbude nic jiného než se na tuto aktualizaci dotázat a při další práci s šablonou vyzvednout aktualizaci zpět. Pokud se tak nestane, je v lokální databázi uložený stav 2 [upravený].   
                _replicatedProtocol.Save(tm, new List<object>(), new List<File>());
                if (!BackgroundWorkerCancellationCheck(worker, args))
                    return;
                
                // Commit is reached only if no cancellation was seen. After this point the work
                // can no longer be cancelled.
                tm.Commit();

                if (upperProtocolTemplate != null)
                {
                    upperProtocolTemplate.ValidateCommit();
                    _replicatedProtocol.ProtocolTemplate.Reload();
                }
                upperProtocol.ValidateCommit();
                _replicatedProtocol.Reload();
            }

            // ukončení komunikace s nadřízenou databází
            EnsureReplicationCommunicatorDisposed();
        }

        /// <summary>
        /// Načte seznam šablon protokolů z nadřízené databáze.
        /// </summary>
        /// <param name="replicationInfo">Informace o připojení k nadřízené databázi.</param>
        public List<ProtocolTemplate> GetUpperProtocolTemplates(ReplicationInfo replicationInfo)
        {
            // autentizace uživatele v nadřízené databázi
            var auth = new BioWesAuthenticationProvider(_replicationConnection.DatabaseSetup);
            var upperUser = auth.AuthenticateUser(replicationInfo.Credentials.UserName, replicationInfo.Credentials.Password) as BioWesPrincipal;

            if (upperUser == null)
            {
                throw new BadCredentialsException();
            }
            // The previous result is dropped before authenticating. If a later step throws, the
            // field stays null and not stale.
            _upperProtocolTemplates = null;

            EnsureReplicationCommunicatorDisposed();
            InitializeReplicationCommunicator(upperUser);

            var finalList = new List<ProtocolTemplate>();

            // Both the template list and the permission map come from the central database,
            // queried as the user authenticated there.
            var protocolTemplates = _replicationCommunicator.LoadProtocolTemplatesLazy();
            var protocolTemplatesPermissionMap = _replicationCommunicator.GetAccessMapToProtocolTemplatesForUser(upperUser);


            if (protocolTemplates != null)
            {
                foreach (KeyValuePair<int, ProtocolTemplate> kvp in protocolTemplates)
                {
                    if (kvp.Value.IsPublic)
                    {
                        // A template is offered only if it is completed and not already in the
                        // local database. This keeps the list free of templates that are
                        // unfinished or already downloaded.
                        if (kvp.Value.IsCompleted && !_communicator.IsProtocolTemplatePresentInLocalDatabase(kvp.Value.Id))
                        {
                            finalList.Add(kvp.Value);
                        }
                    }
                    else
                    {
                        // Private templates are visible to their author in the central database.
                        // The author is compared with the central user, not the local one.
                        if (upperUser.Identity.Equals(kvp.Value.CreateAuthor))
                        {
                            if (kvp.Value.IsCompleted && !_communicator.IsProtocolTemplatePresentInLocalDatabase(kvp.Value.Id))
                            {
                                finalList.Add(kvp.Value);
                            }
                        }
                        else
                        {
                            if (protocolTemplatesPermissionMap.ContainsKey(kvp.Value.Id))
                            {
                                var permission = protocolTemplatesPermissionMap[kvp.Value.Id].Permission;
                                // Downloading a non-public template the user did not author needs
                                // at least ReadDownload permission on the central map.
                                if (permission >= Permission.ReadDownload)
                                {
                                    if (kvp.Value.IsCompleted && !_communicator.IsProtocolTemplatePresentInLocalDatabase(kvp.Value.Id))
                                    {
                                        finalList.Add(kvp.Value);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            _upperProtocolTemplates = finalList;

            return  _upperProtocolTemplates;
        }

        /// <summary>
        /// Načte seznam šablon protokolů z nadřízené databáze.
        /// </summary>
        /// <param name="replicationInfo">Informace o připojení k nadřízené databázi.</param>
        /// <param name="worker">BackgroundWorker pro zjištění, zda se má akce zrušit nebo ne.</param>
        /// <param name="args">DoWorkEventArgs pro zrušení akce.</param>
        public void GetUpperProtocolTemplatesAsync(ReplicationInfo replicationInfo, BackgroundWorker worker,
                                                   DoWorkEventArgs args)
        {
            // autentizace uživatele v nadřízené databázi
            var auth = new BioWesAuthenticationProvider(_replicationConnection.DatabaseSetup);
            
            if (!BackgroundWorkerCancellationCheck(worker, args))
                return;

            var upperUser = auth.AuthenticateUser(replicationInfo.Credentials.UserName, replicationInfo.Credentials.Password) as BioWesPrincipal;

            if (upperUser == null)
            {
                throw new BadCredentialsException();
            }

            if (!BackgroundWorkerCancellationCheck(worker,args))
                return;
            // The previous result is dropped so a cancelled run never leaves an old list behind.
            _upperProtocolTemplates = null;

            EnsureReplicationCommunicatorDisposed();
            InitializeReplicationCommunicator(upperUser);

            if (!BackgroundWorkerCancellationCheck(worker, args))
                return;
            var finalList = new List<ProtocolTemplate>();

            var protocolTemplates = _replicationCommunicator.LoadProtocolTemplatesLazy();

            if (!BackgroundWorkerCancellationCheck(worker, args))
                return;

            var protocolTemplatesPermissionMap = _replicationCommunicator.GetAccessMapToProtocolTemplatesForUser(upperUser);

            if (!BackgroundWorkerCancellationCheck(worker, args))
                return;


            if (protocolTemplates != null)
            {
                foreach (KeyValuePair<int, ProtocolTemplate> kvp in protocolTemplates)
                {
                    // Cancellation is checked per template. A long list can therefore be stopped
                    // midway, and args.Result is left unset.
                    if (!BackgroundWorkerCancellationCheck(worker, args))
                        return;

                    if (kvp.Value.IsPublic)
                    {
                        if (kvp.Value.IsCompleted && !_communicator.IsProtocolTemplatePresentInLocalDatabase(kvp.Value.Id))
                        {
                            finalList.Add(kvp.Value);
                        }
                    }
                    else
                    {
                        if (upperUser.Identity.Equals(kvp.Value.CreateAuthor))
                        {
                            if (kvp.Value.IsCompleted && !_communicator.IsProtocolTemplatePresentInLocalDatabase(kvp.Value.Id))
                            {
                                finalList.Add(kvp.Value);
                            }
                        }
                        else
                        {
                            if (protocolTemplatesPermissionMap.ContainsKey(kvp.Value.Id))
                            {
                                var permission = protocolTemplatesPermissionMap[kvp.Value.Id].Permission;
                                if (permission >= Permission.ReadDownload)
                                {
                                    if (kvp.Value.IsCompleted && !_communicator.IsProtocolTemplatePresentInLocalDatabase(kvp.Value.Id))
                                    {
                                        finalList.Add(kvp.Value);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            _upperProtocolTemplates = finalList;

            // The list is handed to the worker's completion handler through args.Result, not as a
            // return value.
            args.Result = _upperProtocolTemplates;
        }

        /// <summary>
        /// Stáhne z nadřízené databáze vybranou šablonu.
        /// </summary>
        /// <param name="protocolTemplate">Šablona protokolu ke stažení.</param>
        public void DownloadProtocolTemplate(ProtocolTemplate protocolTemplate)
        {
            // The template is copied into the local database through the local communicator. The
            // replication communicator is only closed afterwards, and it is often already closed
            // by the listing call.
            ProtocolTemplate newPT = protocolTemplate.Replicate(_communicator, ReplicationDirection.FromSuperiorToLocal);
            newPT.Save();

            EnsureReplicationCommunicatorDisposed();
        }

        /// <summary>
        /// Stáhne z nadřízené databáze vybranou šablonu.
        /// </summary>
        /// <param name="protocolTemplate">Šablona protokolu ke stažení.</param>
        /// <param name="worker">BackgroundWorker pro zjištění, zda se má akce zrušit nebo ne.</param>
        /// <param name="args">DoWorkEventArgs pro zrušení akce.</param>
        public void DownloadProtocolTemplateAsync(ProtocolTemplate protocolTemplate, BackgroundWorker worker, DoWorkEventArgs args)
        {
            // The local communicator is used for the copy. If cancellation arrives after this
            // copy, nothing has been saved locally yet.
            ProtocolTemplate newPT = protocolTemplate.Replicate(_communicator, ReplicationDirection.FromSuperiorToLocal);
            // Cancelling here skips the local save, so nothing from this download is written.
            if (!BackgroundWorkerCancellationCheck(worker, args))
                return;
            newPT.Save();

            EnsureReplicationCommunicatorDisposed();
            
        }

        /// <summary>
        /// Načte seznam protokolů z nadřízené databáze, které si uživatel může stáhnout.
        /// </summary>
        /// <param name="replicationInfo">Informace o připojení k nadřízené databázi.</param>
        /// <param name="worker">BackgroundWorker pro zjištění, zda se má akce zrušit nebo ne.</param>
        /// <param name="args">DoWorkEventArgs pro zrušení akce; Result dostane seznam.</param>
        public void GetUpperProtocolsAsync(ReplicationInfo replicationInfo, BackgroundWorker worker, DoWorkEventArgs args)
        {
            // As the template list: the user is authenticated in the central database, and the
            // list is read there as that user.
            var auth = new BioWesAuthenticationProvider(_replicationConnection.DatabaseSetup);
            var upperUser = auth.AuthenticateUser(replicationInfo.Credentials.UserName, replicationInfo.Credentials.Password) as BioWesPrincipal;
            if (upperUser == null)
            {
                throw new BadCredentialsException();
            }

            EnsureReplicationCommunicatorDisposed();
            InitializeReplicationCommunicator(upperUser);
            if (!BackgroundWorkerCancellationCheck(worker, args))
                return;

            var protocols = _replicationCommunicator.LoadProtocolsLazy();
            var protocolsPermissionMap = _replicationCommunicator.GetAccessMapToProtocolsForUser(upperUser);
            var protocolTemplatesPermissionMap = _replicationCommunicator.GetAccessMapToProtocolTemplatesForUser(upperUser);
            var finalList = new List<Protocol>();

            if (protocols != null)
            {
                foreach (Protocol protocol in protocols.Values)
                {
                    if (!BackgroundWorkerCancellationCheck(worker, args))
                        return;

                    // A protocol is copied by Replicate, which a user other than its author may do
                    // only with the replication permission. One that is already here, as a
                    // download or as the source of a replication, is not offered.
                    bool mayCopy = upperUser.Identity.Equals(protocol.CreateAuthor) ||
                        (protocolsPermissionMap.ContainsKey(protocol.Id) && protocolsPermissionMap[protocol.Id].Permission >= Permission.ReadReplication);
                    if (!mayCopy || _communicator.IsProtocolPresentInLocalDatabase(protocol.Id))
                        continue;

                    // Its template must be here already, or be one the template download offers.
                    ProtocolTemplate template = protocol.ProtocolTemplate;
                    bool templateAvailable = _communicator.IsProtocolTemplatePresentInLocalDatabase(template.Id) ||
                        (template.IsCompleted && (template.IsPublic || upperUser.Identity.Equals(template.CreateAuthor) ||
                            (protocolTemplatesPermissionMap.ContainsKey(template.Id) && protocolTemplatesPermissionMap[template.Id].Permission >= Permission.ReadDownload)));
                    if (templateAvailable)
                    {
                        finalList.Add(protocol);
                    }
                }
            }

            args.Result = finalList;
        }

        /// <summary>
        /// Stáhne z nadřízené databáze vybraný protokol (seznam dává GetUpperProtocolsAsync), i se
        /// soubory a se šablonou, pokud zde ještě není.
        /// </summary>
        /// <param name="protocol">Protokol ke stažení.</param>
        /// <param name="worker">BackgroundWorker pro zjištění, zda se má akce zrušit nebo ne.</param>
        /// <param name="args">DoWorkEventArgs pro zrušení akce.</param>
        public void DownloadProtocolAsync(Protocol protocol, BackgroundWorker worker, DoWorkEventArgs args)
        {
            // The reverse of ReplicateProtocol: the template comes first, as the template download
            // does it, then the protocol is copied onto the local template.
            ProtocolTemplate localTemplate = _communicator.GetProtocolTemplateBySuperior(protocol.ProtocolTemplate.Id);
            if (localTemplate == null)
            {
                localTemplate = protocol.ProtocolTemplate.Replicate(_communicator, ReplicationDirection.FromSuperiorToLocal);
                if (!BackgroundWorkerCancellationCheck(worker, args))
                    return;
                localTemplate.Save();
            }

            Protocol newProtocol = protocol.Replicate(_communicator, true, localTemplate);
            // The local copy records the central protocol as its superior, as a downloaded
            // template does.
            newProtocol.IdSuperior = protocol.Id;
            if (!BackgroundWorkerCancellationCheck(worker, args))
                return;
            newProtocol.Save();

            EnsureReplicationCommunicatorDisposed();
        }

        private TransactionManager CreateTransactionManager()
        {
            return new StandardTransactionManager();
        }

        /// <summary>
        /// Vytvoří novou instancii nadřízeného komunikátoru, pokud neexistuje.
        /// V případě, že je nadřízená databáze vzdálená, slouží metoda k otevření spojení k databázi.
        /// </summary>
        /// <param name="upperUser">Uživatel ověřený v nadřízené databázi.</param>
        private void InitializeReplicationCommunicator(BioWesPrincipal upperUser)
        {
            // A new communicator is created only when none is open. Because callers close it
            // first, every replication runs under the user just authenticated.
            if ((_replicationCommunicator == null) || !_replicationCommunicator.Opened)
            {
                _replicationCommunicator = new DatabaseCommunicator(_replicationConnection);

                // The central user must be set on the connection before Open, which is presumably
                // what opens it as that user.
                _replicationConnection.SetCurrentUser(upperUser);
                _replicationCommunicator.Open();
            }
        }

        /// <summary>
        /// Zajistí, že je objekt pro komunikaci s nadřízenou databází uzavřen.
        /// </summary>
        private void EnsureReplicationCommunicatorDisposed()
        {
            // last use - close connection
            if ((_replicationCommunicator != null) && _replicationCommunicator.Opened)
            {
                _replicationCommunicator.Close();
            }

            _replicationCommunicator = null;
        }

        /// <summary>
        /// Zajistí, že je objekt pro komunikaci s aktuální databází uzavřen.
        /// </summary>
        private void EnsureLocalCommunicatorDisposed()
        {
            if ((_communicator != null) && _communicator.Opened)
            {
                _communicator.Close();
            }

            _communicator = null;
        }
        /// <summary>
        /// Zistí, zda se nemá akce zrušit, resp. nastaví zrušení akce.
        /// </summary>
        /// <param name="worker">BackgroundWorker pro zjištění, zda se má akce zrušit nebo ne.</param>
        /// <param name="args">DoWorkEventArgs pro zrušení akce.</param>
        /// <returns>false, pokud byla akce zrušena.</returns>
        private bool BackgroundWorkerCancellationCheck(BackgroundWorker worker, DoWorkEventArgs args)
        {
            // On cancel this also closes the central connection, so callers can simply return
            // without any more cleanup.
            if (worker.CancellationPending)
            {
                args.Cancel = true;
                EnsureReplicationCommunicatorDisposed();
                // false means the caller must stop immediately.
                return false;
            }
            return true;
        }
        #region IDisposable pattern

        private bool disposed = false;

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Communicators are closed only on explicit Dispose. The finalizer path touches no
                // managed objects.
                if (disposing)
                {
                    EnsureLocalCommunicatorDisposed();
                    EnsureReplicationCommunicatorDisposed();
                }

                // Set on both paths, so a second Dispose or the finalizer does nothing.
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because cleanup is already done.
            GC.SuppressFinalize(this);
        }

        ~ProtocolStorage()
        {
            // Finalizer path: disposing is false, so the managed communicators are left alone.
            Dispose(false);
        }

        #endregion IDisposable pattern
    }
}
