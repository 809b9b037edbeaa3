/*
 * Event data carrying one document, with a derived variant that also carries the previous document
 * for change notifications.
 */
namespace draraLix.ApplicationFramework4.Documents
{
	public class DocumentEventArgs : System.EventArgs
	{
		public Document Document { get; protected set; }

		public DocumentEventArgs(Document document)
			: base()
		{
			this.Document = document;
		}
	}

	public class DocumentChangeEventArgs : DocumentEventArgs
	{
		public Document PrevDocument { get; protected set; }

		public DocumentChangeEventArgs(Document document, Document prevDocument)
			: base(document)
		{
			this.PrevDocument = prevDocument;
		}
	}
}
