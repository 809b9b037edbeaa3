using System.Threading;
using draraLix.Resources;

namespace draraLix.ExceptionHandling
{
    /// <summary>
    /// Base class for all classes that collect some data about crash to aid developers with debugging.
    /// </summary>
    public abstract class CrashDataCollector
    {
        /// <summary>
        /// Computes cost of performing the whole <see cref="CollectData"/> operation.
        /// </summary>
        /// <remarks>The default implementation returns 1</remarks>
        public virtual int Cost
        {
            // The cost is a relative weight that CrashDataProcessor uses to split progress between
            // collectors. For example, costs 1, 1 and 2 give 25%, 25% and 50%.
            get { return 1; }
        }

        /// <summary>
        /// Collects crash data that are relevant to the inheriting data collectors class.
        /// </summary>
        /// <param name="targetDirectory">Directory where the collector should put its data. The data destination directory is same for all data collectors in the process.</param>
        /// <param name="cancellationToken">Propagates notification that the data collection should be canceled.</param>
        public abstract void CollectData(string targetDirectory, CancellationToken cancellationToken);
    }
}
