using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using log4net;
using draraLix.Resources;
using System.Runtime.CompilerServices;
using System.Threading;
using draraLix.IO;

namespace draraLix.ExceptionHandling
{
    /// <summary>
    /// Event args for handling the collection progress
    /// </summary>
    public class CrashDataCollectionProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs an instance of the progress with PercentDone set to unknown progress
        /// </summary>
        /// <param name="operation">Specifies the current operation in progress</param>
        public CrashDataCollectionProgressEventArgs(string operation)
        {
            // Minus one marks the progress as unknown.
            _operation = operation;
            _percentDone = -1;
        } // CrashDataCollectionProgressEventArgs

        /// <summary>
        /// Constructs an instance of the progress with explicitly specified operation and percentages done
        /// </summary>
        /// <param name="operation">Specifies the current operation in progress</param>
        /// <param name="percentDone">Specifies percents of the whole process that has been done</param>
        public CrashDataCollectionProgressEventArgs(string operation, int percentDone)
        {
            _operation = operation;
            _percentDone = percentDone;
        } // CrashDataCollectionProgressEventArgs

        /// <summary>
        /// Constructs an instance of the event args with only the progress explicitly specified
        /// </summary>
        /// <param name="percentDone">Percent of the whole operation done</param>
        public CrashDataCollectionProgressEventArgs(int percentDone)
        {
            // Operation stays null here. DataStorage_Progress passes e.Operation through
            // unchanged.
            _percentDone = percentDone;
        } // CrashDataCollectionProgressEventArgs

        /// <summary>
        /// Describes the operation in progress
        /// </summary>
        public string Operation { get { return _operation; } }

        /// <summary>
        /// Describes progress from 0-100
        /// </summary>
        public int PercentDone { get { return _percentDone; } }

        private string _operation;
        private int _percentDone;
    } // CrashDataCollectionProgressEventArgs

    /// <summary>
    /// Processes an unhandled crash in process by gathering all data in a zip file and sending
    /// it to a server (if configured).
    /// </summary>
    /// <remarks>Permits to create another zip archive in which all data collected by data collectors 
    /// will be gathered and can possibly pushed to a central server with crash-data archives.</remarks>
    public class CrashDataProcessor
    {
        /// <summary>
        /// Path to directory, where the last collected data are saved.
        /// </summary>
        public string LastCollectionDirectory { get { return _lastCollectionDirectory; } }
        private CrashDataStorage _dataStorage;
        private string _lastCollectionDirectory;

        /// <summary>
        /// Reports progress of the crash data collection including storing the data into the zip file
        /// and submitting it to a server (if configured).
        /// </summary>
        public event EventHandler<CrashDataCollectionProgressEventArgs> Progress;

        /// <summary>
        /// The method raises the progress event.
        /// </summary>
        /// <param name="e">Event args containing progress information to be given to subscribers</param>
        protected void OnProgress(CrashDataCollectionProgressEventArgs e)
        {
            if (Progress != null) Progress(this, e);
        } // OnProgress

        /// <summary>
        /// The costs are relative weights. The progress percentage is a share of their sum.
        /// </summary>
        private int _collectionCost;
        private int _storingCost;

        private int _totalCost { get { return _collectionCost + _storingCost; } }
        /// <summary>
        /// Divides by the total cost, so this throws DivideByZeroException when both costs are
        /// zero. The integers truncate: for example, 3*100/7 gives 42.
        /// </summary>
        private int _collectionPercentageCost { get { return _collectionCost * 100 / _totalCost; } }

        private IList<CrashDataCollector> _dataCollectors = new List<CrashDataCollector>();

        /// <summary>
        /// Constructs an instance of the processor with the given submit URL.
        /// </summary>
        /// <param name="submitUrl">URL where should be the collected data submitted or null if archiving only locally.</param>
        public CrashDataProcessor(string submitUrl)
        {
            _dataCollectors.Add(new SystemInfoCollector());
            _dataCollectors.Add(new AppConfigCollector());
            _dataCollectors.Add(new MinidumpCollector());

            // if log4net was initialized, create a log collector
            var repository = LogManager.GetRepository();
            // The log collector is added only when log4net has been configured, so unconfigured
            // applications skip it.
            if (repository != null && repository.Configured)
            {
                _dataCollectors.Add(new Log4NetCollector());
            }

            CrashDataStorage webStorage = null;                                                                        
            if (!string.IsNullOrEmpty(submitUrl))
            {
                webStorage = new WebStorage(new Uri(submitUrl));
            }
            // A null submit URL means local archiving only. The second argument is true only when
            // web storage exists.
            _dataStorage = new ZipArchiveStorage(webStorage, webStorage != null);
        } // CrashDataProcessor

        private int ComputeCollectionCost()
        {
            int totalCost = 0;
            for (int i = 0; i < _dataCollectors.Count; ++i)
                totalCost += _dataCollectors[i].Cost;
            return totalCost;
        }

        private int ComputeStoringCost(int collectionCost) { return _dataStorage.EstimateCost(collectionCost); }

        private int ComputeStoringCost() { return _dataStorage.EstimateCost(ComputeCollectionCost()); }

        private void CollectDataCore(CancellationToken cancellationToken)
        {
            // use progress event and a sum of percentage cost of all data collectors to report progress
            OnProgress(new CrashDataCollectionProgressEventArgs(Messages.ExceptionManager_ProgressCollecting, 0));
            int donePercentage = 0;

            // prepare the collection directory
            _lastCollectionDirectory = CreateCollectDirectory();

            // Cancellation stops any further collectors from starting, but the already collected
            // directory is kept for storing.
            for (int i = 0; i < _dataCollectors.Count && !cancellationToken.IsCancellationRequested; ++i)
            {
                // correctly handle data collector errors, so all collectors have the chance to do their job
                try
                {
                    // Each collector is isolated by try/catch, so one failing collector does not
                    // stop the others.
                    _dataCollectors[i].CollectData(_lastCollectionDirectory, cancellationToken);
                }
                catch (Exception ex)
                {
                    ILog log = LogManager.GetLogger(typeof(CrashDataProcessor));
                    log.Error(string.Format(Messages.ExceptionManager_CrashDataCollectorFailure,
                        _dataCollectors[i].GetType().Name, ex.Message), ex);
                }

                // notify listeners about the progress
                donePercentage += _dataCollectors[i].Cost;
                // Percentages are scaled to the total cost, so collection alone ends below 100
                // whenever storing has a cost. For example, collection 4 and storing 4 end at 50.
                OnProgress(new CrashDataCollectionProgressEventArgs(donePercentage * 100 / _totalCost));
            }

            // make sure the collection phase is designated as done
            OnProgress(new CrashDataCollectionProgressEventArgs(_collectionCost * 100 / _totalCost));
        }

        /// <summary>
        /// Collects all data into a temporary directory
        /// </summary>
        public void CollectData(CancellationToken cancellationToken)
        {
            _collectionCost = ComputeCollectionCost();
            // With storing cost zero, collection-only progress runs all the way to 100.
            _storingCost = 0;

            // collect the data into the temp directory
            CollectDataCore(cancellationToken);
        } // CollectData

        private void StoreDataCore(CancellationToken cancellationToken)
        {
            // check if there are any data to be stored
            if (string.IsNullOrEmpty(_lastCollectionDirectory))
                throw new InvalidOperationException();

            // handle the progress events, so we can notify the clients
            _dataStorage.Progress += DataStorage_Progress;

            // send the data
            try
            {
                // if the data has not been send by some application yet
                if (Directory.Exists(_lastCollectionDirectory))
                {
                    _dataStorage.StoreData(_lastCollectionDirectory, cancellationToken);
                }
            }
            finally
            {
                _dataStorage.Progress -= DataStorage_Progress;
                // The collected data is always deleted after storing, even when storing fails or
                // is cancelled.
                CancelData();
            }
        }

        /// <summary>
        /// Stores the collected data and submits them to the server (if configured)
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown when no data have been collected.</exception>
        /// <remarks>All data have to be collected first by calling the CollectData() method.</remarks>
        public void StoreData(CancellationToken cancellationToken)
        {
            _collectionCost = 0;
            // With collection cost zero, storage progress passes through unscaled, as 0 to 100 of
            // this call alone.
            _storingCost = ComputeStoringCost();

            // store the data and send them to the server
            StoreDataCore(cancellationToken);
        } // StoreData

        private void DataStorage_Progress(object sender, CrashDataCollectionProgressEventArgs e)
        {
            // A zero collection cost means StoreData was called on its own, so the storage
            // percentages are already overall percentages.
            if (_collectionCost == 0)
            {
                OnProgress(e);
                return;
            }

            // Maps storage progress into the range left after collection. For example, collection
            // 50 and storage 40 give 50 + 50*40/100 = 70.
            int totalProgress = _collectionPercentageCost + ((100 - _collectionPercentageCost) * e.PercentDone) / 100;
            OnProgress(new CrashDataCollectionProgressEventArgs(e.Operation, totalProgress));
        }

        /// <summary>
        /// Collects the data and performs the submit.
        /// </summary>
        public void ProcessData(CancellationToken cancellationToken)
        {
            _collectionCost = ComputeCollectionCost();
            _storingCost = ComputeStoringCost(_collectionCost);

            CollectDataCore(cancellationToken);
            StoreDataCore(cancellationToken);
        } // ProcessData

        /// <summary>
        /// Destroys all data created by the last collection process
        /// </summary>
        public void CancelData()
        {
            string collectionDirectory = _lastCollectionDirectory;
            _lastCollectionDirectory = null;

            // destroy the directory if it exists
            if (!string.IsNullOrEmpty(collectionDirectory) && Directory.Exists(collectionDirectory))
            {
                // The delete is recursive and removes everything the collectors wrote. An IO error
                // here propagates to the caller.
                Directory.Delete(collectionDirectory, true);
            }
        } // CancelData

        private static string CreateCollectDirectory()
        {
            string tempPath = GetTempDirectoryPath();
            // path is now guaranteed to be unique, so we can safely create the directory
            Directory.CreateDirectory(tempPath);

            return tempPath;
        }

        private static string GetTempDirectoryPath()
        {
            string tempRoot = System.IO.Path.GetTempPath(); // e.g. "C:\Users\user\AppData\Local\Temp\";
            string tempPath; // e.g. "C:\Users\user\AppData\Local\Temp\2qzmj4hj.jn4"
            do
            {
                string directoryName = System.IO.Path.GetRandomFileName(); // e.g. "2qzmj4hj.jn4"
                tempPath = System.IO.Path.Combine(tempRoot, directoryName);
            }
            while (Directory.Exists(tempPath)); // extremely unlikely the directory exists, but we check just in case

            return tempPath;
        }
    } // CrashDataProcessor
}
