namespace draraLix.Data.Resources {
    /// <summary>
    ///   Třída pro prostředek fortocího řetězce se silnými typy a podporou vícejazyčnosti atd.
    /// </summary>
    // Tato třída byla generována programem StronglyTypedResourceBuilder
    // přesně podle definice, kterou program ResGen.exe (pro formát .NET Framework 4.5) generuje.
    // Pro úpravu souborů .cs obsažených ve třídě byl program ResGen.exe
    // spuštěn s kterýmkoliv z následujících dvou parametrů:
    // “/str:CSharp /namespace:draraLix.Data draraLix.Data\Resources\Messages.resx”
    // nebo spuštěn znovu a v konzistentním stavu je znovu vygenerována třída.
    // Přejmenujete-li obor názvů vygenerované třídy, je řada dalších prvků, odkazujících na třídu, které
    // třeba také aktualizovat.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Messages {
        
        /// <summary>
        /// Created lazily on first use and cached for the process. Concurrent first calls may
        /// create two managers, which is harmless because either one is equivalent.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null means lookups use the current thread's CurrentUICulture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        /// <summary>
        ///   Vrací zaplněnou třídu ResourceManager s hodnotami, které jsou přidruženy této třídě.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // ReferenceEquals avoids any overloaded equality operator when testing for the
                // first use.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the embedded resource
                    // "draraLix.Data.Resources.Messages" in this assembly. Renaming the namespace
                    // or the resx file breaks every lookup below.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("draraLix.Data.Resources.Messages", typeof(Messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Pro všechny prostředky tohoto svazku silných typů přepíše CurrentUICulture aktuálního
        ///   vlákna.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                // Setting this affects all lookups in this class on every thread, because the
                // field is static.
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Nepodporovaný typ.
        /// </summary>
        internal static string Argument_WrongType {
            get {
                // Every property below follows the same pattern. It looks up its key with
                // resourceCulture and returns null if the key is missing from the resources.
                return ResourceManager.GetString("Argument_WrongType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Chyba při vytvoření zálohy.
        /// </summary>
        internal static string DatabaseBackupCreator_BackupError {
            get {
                return ResourceManager.GetString("DatabaseBackupCreator_BackupError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Záložní soubor nebyl nalezen.
        /// </summary>
        internal static string DatabaseBackupCreator_NoBackupFile {
            get {
                return ResourceManager.GetString("DatabaseBackupCreator_NoBackupFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Chyba při obnovení zálohy.
        /// </summary>
        internal static string DatabaseBackupCreator_RestoreError {
            get {
                return ResourceManager.GetString("DatabaseBackupCreator_RestoreError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Databáze fronty &apos;{0}&apos; nebyla nalezena v kontejneru databáze..
        /// </summary>
        internal static string DatabaseQueue_DatabaseNotFound {
            get {
                return ResourceManager.GetString("DatabaseQueue_DatabaseNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Fronta není korektně nastavena pro připojení do databáze..
        /// </summary>
        internal static string DatabaseQueue_NotConfigured {
            get {
                return ResourceManager.GetString("DatabaseQueue_NotConfigured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Jméno procedury {0} nelze použít..
        /// </summary>
        internal static string DatabaseQueueSimpleDataLayer_ProcedureNameInvalid {
            get {
                // The text contains a {0} placeholder, so callers must pass it through
                // string.Format with the setting name.
                return ResourceManager.GetString("DatabaseQueueSimpleDataLayer_ProcedureNameInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Jméno tabulky nelze použít..
        /// </summary>
        internal static string DatabaseQueueSimpleDataLayer_TableNameInvalid {
            get {
                // This text has no placeholder, so string.Format with no arguments returns it
                // unchanged.
                return ResourceManager.GetString("DatabaseQueueSimpleDataLayer_TableNameInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Typ databáze není definován.
        /// </summary>
        internal static string DatabaseSetup_DatabaseTypeNotSpecified {
            get {
                return ResourceManager.GetString("DatabaseSetup_DatabaseTypeNotSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Nastavení vlastnosti {0} není podporováno.
        /// </summary>
        internal static string DatabaseSetup_PropertyNotSupported {
            get {
                return ResourceManager.GetString("DatabaseSetup_PropertyNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Neznámý typ databáze {0}.
        /// </summary>
        internal static string DatabaseSetup_UnknownDatabaseType {
            get {
                return ResourceManager.GetString("DatabaseSetup_UnknownDatabaseType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Chyba při odscramblovaní hesla.
        /// </summary>
        internal static string DatabaseSetup_UnscramblePasswordFailure {
            get {
                return ResourceManager.GetString("DatabaseSetup_UnscramblePasswordFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Chyba v konfiguračním souboru. Nastavení v (existujícím) elementu &lt;add&gt; musí mít stejně klíč i hodnotu (tedy samotný element).
        /// </summary>
        internal static string DatabaseSetupList_KeyValueMismatch {
            // The text contains XML entity escapes because it is generated from the resx file. The
            // value returned at runtime holds the plain characters.
            get {
                return ResourceManager.GetString("DatabaseSetupList_KeyValueMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Konfigurace &apos;DatabaseSetupListSection&apos; nebyla nalezena..
        /// </summary>
        internal static string DatabaseSetupListSection_NotFound {
            get {
                return ResourceManager.GetString("DatabaseSetupListSection_NotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Nelze převést načtený čas na datum..
        /// </summary>
        internal static string DatabaseTimeProvider_CannotConvertTime {
            get {
                return ResourceManager.GetString("DatabaseTimeProvider_CannotConvertTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Chyba při načítání času z databáze pomocí části kódu..
        /// </summary>
        internal static string DatabaseTimeProvider_QueryFailed {
            get {
                return ResourceManager.GetString("DatabaseTimeProvider_QueryFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Nelze vytvořit instanci pro poskytování databázové časy, protože třída nepodporuje danou databázi..
        /// </summary>
        internal static string DatabaseTimeProviderFactory_DatabaseTypeNotSupported {
            get {
                return ResourceManager.GetString("DatabaseTimeProviderFactory_DatabaseTypeNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Zjištěn vzor, ale soubor nebyl nalezen..
        /// </summary>
        internal static string FileNotFound_ErrorMessage {
            get {
                return ResourceManager.GetString("FileNotFound_ErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Soubor existuje, ale nepatří do čekající fronty..
        /// </summary>
        internal static string FilePersisted_ErrorMessage {
            get {
                return ResourceManager.GetString("FilePersisted_ErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Entita nesmí být null..
        /// </summary>
        internal static string Generator_EntityMustNotBeNull {
            get {
                return ResourceManager.GetString("Generator_EntityMustNotBeNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Objekt nelze měnit, protože byl nastaven do režimu pouze pro čtení..
        /// </summary>
        internal static string Object_ReadOnly {
            get {
                return ResourceManager.GetString("Object_ReadOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Hodnota DbTypes není podporována: {0}.
        /// </summary>
        internal static string QueryVariableExpander_BadDbType {
            get {
                return ResourceManager.GetString("QueryVariableExpander_BadDbType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Hodnota ParameterDirection není podporována: {0}.
        /// </summary>
        internal static string QueryVariableExpander_BadParameterDirection {
            get {
                return ResourceManager.GetString("QueryVariableExpander_BadParameterDirection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Nelze vytvořit příkaz SQL, pojmenovaná databáze s {0} neexistuje..
        /// </summary>
        internal static string SqlQuery_DatabaseNameNotResolved {
            get {
                return ResourceManager.GetString("SqlQuery_DatabaseNameNotResolved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Třída SqlQuery neobsahuje odkaz na objekt DatabaseSetup..
        /// </summary>
        internal static string SqlQuery_DatabaseNotSetup {
            get {
                return ResourceManager.GetString("SqlQuery_DatabaseNotSetup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Nelze získat SqlQuery, neplatní typ příkazu. Bude pro common.CommandType použita ucrčitá hodnota..
        /// </summary>
        internal static string SqlQuery_InvalidCommandType {
            get {
                return ResourceManager.GetString("SqlQuery_InvalidCommandType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Pro daný databázový server není možné vrátit SQL příkaz ve tvaru, jaký je požadován..
        /// </summary>
        internal static string SqlQuery_InvalidFormat {
            get {
                return ResourceManager.GetString("SqlQuery_InvalidFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhledá lokalizovaný řetězec podobný Není nastaven požadovaný parametr..
        /// </summary>
        internal static string SqlQuery_ParametersNotSet {
            get {
                return ResourceManager.GetString("SqlQuery_ParametersNotSet", resourceCulture);
            }
        }
    }
}
