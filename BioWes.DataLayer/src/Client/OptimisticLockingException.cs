namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Optimistic locking exception.
    /// </summary>
    public class OptimisticLockingException : DataLayerException
    {
        /// <summary>
        /// Item that was changed remotly by another user.
        /// </summary>
        public object Item { get; private set; }

        /// <summary>
        /// Instantiates a new <see cref="OptimisticLockingException" />.
        /// </summary>
        /// <param name="item">Item that was changed remotly by another user.</param>
        public OptimisticLockingException(object item) : base(string.Empty)
        {
            // Holds the object whose stored version changed during the edit, so callers can reload
            // or report it.
            Item = item;
        }

        /// <summary>
        /// Gets a message that describes the current exception.
        /// </summary>
        /// <returns>An error object message.</returns>
        public override string Message
        {
            get
            {
                // A fixed text that does not include the item; read Item for details.
                return Resources.Messages.DataLayer_OptimisticLockingException;
            }
        }
    }
}
