using System;

namespace draraLix.ApplicationFramework4.Documents
{
    /// <summary>
    /// Thrown when the document manager cannot complete a document operation.
    /// </summary>
    [Serializable]
    public class DocumentManagerException : Exception
    {
        public DocumentManagerException(string message)
            : base(message)
        {
        }

        public DocumentManagerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected DocumentManagerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
