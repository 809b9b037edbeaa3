using System;
using System.Linq;
using System.Threading;

namespace draraLix.ExceptionHandling
{
    /// <summary>
    /// Base class for data storing strategy that puts data collected by data collectors
    /// into specific destination.
    /// </summary>
    public abstract class CrashDataStorage
    {
        /// <summary>
        /// Reports progress of the storing process.
        /// </summary>
        public event EventHandler<CrashDataCollectionProgressEventArgs> Progress;

        /// <summary>
        /// The method raises the progress event. It is a separate protected
        /// virtual method to support event inheritance.
        /// </summary>
        /// <param name="e">Event args containing progress information to be given to subscribers</param>
        protected virtual void OnProgress(CrashDataCollectionProgressEventArgs e)
        {
            if (Progress != null) Progress(this, e);
        } // OnProgress


        /// <summary>
        /// Computes the relative cost of the StoreData() method as a value relative to Collection process. If the method
        /// computes relative cost of 100 %, it means, that data storing is equal in time to data collecting.
        /// </summary>
        /// <remarks>The default implementation returns same value as the <paramref name="collectionCost"/> as storing is
        /// in implementation assumed to take the same amount of time as collection. For storing into a web server
        /// the usual cost should far overweight local collection. Another thing for overriding could be offline storage
        /// which would match local collection time (i.e. write to file).</remarks>
        /// <param name="collectionCost">Cost of collecting of all data in the process.</param>
        public virtual int EstimateCost(int collectionCost)
        {
            // With the default cost, storing weighs the same as collecting, so each phase takes
            // half the progress bar.
            return collectionCost;
        }

        /// <summary>
        /// Collects data from the source path and puts them to the target destination
        /// </summary>
        /// <param name="sourceFilePath">Path to source temp file to be submitted</param>
        /// <param name="cancellationToken">The cancellation token</param>
        public abstract void StoreData(string sourceFilePath, CancellationToken cancellationToken);
    } // CrashDataStorage
}
