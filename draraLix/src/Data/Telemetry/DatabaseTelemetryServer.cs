/*
 * Periodically writes the telemetry manager's node tree to a database and deletes rows older than
 * a set number of days. Configure reads the named database setup from the "databaseList" section,
 * an optional save period in seconds and an optional age limit in days, then creates the database
 * if needed. OnStart and OnStop run a timer whose ticks, like OnSnapshot, first delete old rows
 * and then save the current tree through TelemetryServerDatabase. An interlocked flag lets only
 * one save run at a time, and errors are logged rather than thrown.
 */
using System;
using System.Data.SqlClient;
using System.Timers;
using System.Threading;
using System.Configuration;
using System.Collections.Generic;
using draraLix.Configuration;
using draraLix.Telemetry;
using draraLix.Data.Common;

namespace draraLix.Data.Telemetry
{
    /// <summary>
    /// Konfigurovatelný telemetrický server.
    /// </summary>
    public class DatabaseTelemetryServer : TelemetryServer, IDictionaryConfigurable
    {
        /// <summary>
        /// Section name passed to ConfigurationManager.GetSection; the result is cast to
        /// DatabaseSetupListSection, so the section must have that type.
        /// </summary>
        private const string DatabaseListConfigSection = "databaseList";

        /// <summary>
        /// Until Configure sets this, timer ticks and snapshots return without touching the
        /// database.
        /// </summary>
        private bool _configured = false;
        private TelemetryServerDatabase _telemetryDatabase;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on pool threads, so ticks can overlap; _inSavingTimer
        /// keeps them from saving at once.
        /// </summary>
        private readonly System.Timers.Timer _savingTimer;
        /// <summary>
        /// 0 while idle, 1 while a save runs; it is changed only through Interlocked.
        /// </summary>
        private int _inSavingTimer;
        /// <summary>
        /// Age limit in days for DeleteOldTelemetryData; stays 30 unless Configure parses
        /// "MaxAgeOfData".
        /// </summary>
        private int _maxAgeOfData = 30;

        /// <summary>
        /// Vytvoří novou instanci třídy <see cref="DatabaseTelemetryServer"/>.
        /// </summary>
        /// <param name="manager">Telemetrický manažer.</param>
        public DatabaseTelemetryServer(TelemetryManager manager)
            : base(manager)
        {
            // 1000 ms by default; the timer stays stopped until OnStart.
            _savingTimer = new System.Timers.Timer(1000);
            _savingTimer.Elapsed += SavingTimer_Elapsed;         
        }

        /// <summary>
        /// Konfiguruje telemetrický server pomocí konfiguračních atributů.
        /// </summary>
        /// <param name="parameters">Kolekce konfiguračních atributů.</param>
        public void Configure(IDictionary<String, Object> parameters)
        {
            try
            {
                // A section of another type throws InvalidCastException, and a missing section
                // fails on the next line; both are caught below and logged.
                var sec = (DatabaseSetupListSection)ConfigurationManager.GetSection(DatabaseListConfigSection);

                _telemetryDatabase = new TelemetryServerDatabase(
                    sec.Databases[ConfigurationHelper.GetStringParameter(parameters, "Database")]);

                // SavePeriod is in seconds, so "5" gives a 5000 ms interval; a missing or
                // unparsable value keeps the current interval, and Timer.Interval throws
                // ArgumentException for zero or less.
                double savePeriod;
                if (double.TryParse(ConfigurationHelper.GetStringParameter(parameters, "SavePeriod"), out savePeriod))
                {
                    _savingTimer.Interval = savePeriod * 1000;
                }

                int maxAgeOfData;
                if (int.TryParse(ConfigurationHelper.GetStringParameter(parameters, "MaxAgeOfData"), out maxAgeOfData))
                {
                    _maxAgeOfData = maxAgeOfData;
                }

                // Runs last, so an exception in any earlier step skips it.
                EnsureDatabaseExist();
            }
            catch (Exception ex)
            {
                Log.Error("Chyba při konfiguraci databázového telemetrického serveru.", ex);
            }

            // Set whether or not the block above succeeded.
            _configured = true;
        }

        /// <summary>
        /// CompareExchange moves the flag from 0 to 1 and returns the old value; a nonzero result
        /// means a save is already running, and this call returns at once without waiting.
        /// </summary>
        private void SavingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // provedě filtraci, pokud je vícekrát ten stejný elapesed než se uloží todata, tak pozastaví...
            if (!_configured
                || Interlocked.CompareExchange(ref _inSavingTimer, 1, 0) != 0)
            {
                return; // probíhající uložení nebo není nakonfigurován
            }

            try
            {
                // Old rows go before the new tree is inserted; each helper catches and logs its
                // own errors, so a failed delete still lets the save run.
                DeleteOldTelemetryData();
                SaveTelemetryData();
                // reset - časovač pracuje automaticky, stále běží 
            }
            catch (SqlException ex)
            {
                Log.Error("Chyba při ukládání telemetrických dat do databáze.", ex);
            }
            catch (Exception ex)
            {
                Log.Error("Chyba při ukládání telemetrických dat do databáze.", ex);
            }
            finally
            {
                // Cleared in finally so an exception cannot leave the flag at 1, which would make
                // every later tick return early.
                Interlocked.Exchange(ref _inSavingTimer, 0);
            }
        }

        /// <summary>
        /// Saves the telemetry now, as a timer tick does. An error that the save logs triggers no
        /// second save while it runs.
        /// </summary>
        protected internal override void OnSnapshot()
        {
            // Runs on the caller's thread; e is null, which the handler never reads, and nothing
            // is saved if a tick's save is in progress.
            SavingTimer_Elapsed(_savingTimer, null);
        }

        /// <summary>
        /// Uvolní všechny zdroje.
        /// </summary>
        /// <param name="disposing">Pokud je true, uvolní i spravované zdroje.</param>
        protected override void Dispose(bool disposing)
        {
            // Stopped and detached first so no new tick starts against the database disposed
            // below.
            _savingTimer.Stop();
            _savingTimer.Elapsed -= SavingTimer_Elapsed;
            _savingTimer.Dispose();

            if (_telemetryDatabase != null)
            {
                // Null when Configure never ran or failed before creating it.
                _telemetryDatabase.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Spustí časovač.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            _savingTimer.Start();
        }

        /// <summary>
        /// Zastaví časovač.
        /// </summary>
        protected override void OnStop()
        {
            _savingTimer.Stop();
            base.OnStop();
        }

        private void SaveTelemetryData()
        {
            try
            {
                // The whole tree under Manager.RootNode is saved as one tree with its own ID_TREE.
                _telemetryDatabase.SaveTelemetryData(Manager.RootNode);
            }
            catch (TelemetryException ex)
            {
                Log.Error("Chyba při ukládání telemetrických dat.", ex);
            }
            catch (Exception ex)
            {
                Log.Error("Chyba při ukládání telemetrických dat.", ex);
            }     
        }

        private void DeleteOldTelemetryData()
        {
            try
            {
                // _maxAgeOfData is in days and widens here to double.
                _telemetryDatabase.DeleteOldTelemetryData(_maxAgeOfData);
            }
            catch (TelemetryException ex)
            {
                Log.Error("Chyba při odmazávání starých telemetrických dat.", ex);
            }
            catch (Exception ex)
            {
                Log.Error("Chyba při odmazávání starých telemetrických dat.", ex);
            }
        }
        
        private void EnsureDatabaseExist()
        {
            try
            {
                // FileDatabaseExist throws NotSupportedException when the setup has no database
                // creator; that case is logged at info level and creation is skipped.
                if (!_telemetryDatabase.FileDatabaseExist())
                {
                    _telemetryDatabase.CreateFileTelemetryDatabase();
                    Log.Info("Vytvořena nová databáze.");
                }
            }
            catch (NotSupportedException ex)
            {
                Log.Info(ex);
            }
            catch (TelemetryException ex)
            {
                Log.Error("Chyba při vytváření databáze.", ex);
            }
        }
    }
}
