/*
 * Represents a document that tracks its location, title and modified flag, raises a change event
 * for each of them, and may own a lazily created collection of child documents. The title is
 * derived from the location, or from the document type's unsaved-title sequence when there is no
 * location. Close, Save and Activate hand prompts and bookkeeping to the DocumentManager, so the
 * manager must be assigned first or CheckManager throws InvalidOperationException. Assigning a
 * manager passes it down to every child. Two documents with a location are equal when their
 * location strings match; a document without a location equals only itself.
 */
using System;
using System.IO;

using draraLix.ApplicationFramework4;

using AppResources = draraLix.ApplicationFramework4.Resources.Messages;
using System.Windows.Forms;
using System.ComponentModel;

namespace draraLix.ApplicationFramework4.Documents
{
	/// <summary>
	/// Representiert ein Dokument.
	/// </summary>
	public class Document : IEquatable<Document>
	{
		/// <summary>
		/// Assigned and cleared by DocumentCollection when this document is added to or removed
		/// from a parent's ChildDocuments.
		/// </summary>
		private Document _parentDocument;
		private DocumentCollection _childDocuments;

		private string _location;
		private string _title;

		private bool _isModified;

		[Browsable(false)]
		public virtual IDocumentType DocumentType
		{
			get;
			protected set;
		}

		[Browsable(false)]
		public virtual Document ParentDocument
		{
			get { return this._parentDocument; }
			internal set { this._parentDocument = value; }
		}

		internal bool HasChildren
		{
			get { return this._childDocuments != null && this._childDocuments.Count > 0; }
		}

		#region ChildDocuments

		[Browsable(false)]
		public virtual DocumentCollection ChildDocuments
		{
			get
			{
				if (this._childDocuments == null)
				{
					// Created on first access, which is why HasChildren checks the field for null
					// instead of reading this property.
					this._childDocuments = new DocumentCollection(this);
				}

				return this._childDocuments;
			}
		}

		#endregion

		#region Document Location

		public virtual string Location
		{
			get { return this._location; }
			protected set
			{
				if (this._location != value)
				{
					// Events fire only on a real change, and LocationChanged is raised before the
					// title is re-inferred, so TitleChanged follows it.
					this._location = value;
					this.OnLocationChanged();

					this.InferTitle();
				}
			}
		}

		public virtual string Title
		{
			get
			{
				// The constructors store the title field directly, so a document without a title
				// gets one only on its first read here.
				if (this._title == null)
				{
					this.InferTitle();
				}
				return this._title;
			}
			protected set
			{
				if (this._title != value)
				{
					this._title = value;
					this.OnTitleChanged();
				}
			}
		}

		public event EventHandler ModifiedChanged;


		[Browsable(false)]
		public virtual bool IsModified
		{
			get { return this._isModified; }
			set
			{
				if (value != this._isModified)
				{
					this._isModified = value;
					this.OnModifiedChanged();
				}
			}
		}

		protected virtual void OnModifiedChanged()
		{
			if (this.ModifiedChanged != null)
				this.ModifiedChanged(this, EventArgs.Empty);
		}

		public event EventHandler LocationChanged;


		protected virtual void OnLocationChanged()
		{
			if (this.LocationChanged != null)
				this.LocationChanged(this, EventArgs.Empty);
		}

		public event EventHandler TitleChanged;

		protected virtual void OnTitleChanged()
		{
			if (this.TitleChanged != null)
				this.TitleChanged(this, EventArgs.Empty);
		}

		protected virtual void InferTitle()
		{
			if (this.Location == null)
			{
				// For a BaseDocumentType, each call advances a counter kept per concrete type, so
				// each new unsaved document gets the next number.
				this.Title = this.DocumentType.GetUnsavedTitle();
			}
			else
			{
				// FileNameWithoutExtension is used when no manager is set; for "C:\a\report.txt"
				// it gives "report", while FileName gives "report.txt".
				DocumentTitleFormat documentTitleFormat = DocumentTitleFormat.FileNameWithoutExtension;
				if (_documentManager != null)
				{
					documentTitleFormat = this._documentManager.DocumentTitleFormat;
				}

				if (documentTitleFormat == DocumentTitleFormat.FileName)
				{
					this.Title = Path.GetFileName(this.Location);
				}
				else
				{
					this.Title = Path.GetFileNameWithoutExtension(this.Location);
				}
			}
		}

		#endregion

		protected internal virtual void OnActivated()
		{
		}

		protected internal virtual void OnDeactivated()
		{
		}

		#region DocumentManager

		private DocumentManager _documentManager;

		[Browsable(false)]
		public DocumentManager DocumentManager
		{
			get
			{
				return this._documentManager;
			}
			internal set
			{
				this._documentManager = value;

				// Checking HasChildren avoids creating an empty child collection; each child's
				// setter recurses into its own children.
				if (this.HasChildren)
				{
					foreach (Document childDoc in this.ChildDocuments)
					{
						childDoc.DocumentManager = value;
					}
				}
			}
		}

		#endregion

		[Browsable(false)]
		public bool IsActive
		{
			get
			{
				if (this.DocumentManager == null)
				{
					return false;
				}
				else
				{
					return (this.DocumentManager.ActiveDocument == this);
				}
			}
		}

		/// <summary>
		/// Schliesst dieses Dokument.
		/// </summary>
		public void Close()
		{
			this.Close(true);
		}

		public virtual void Close(bool saveIfModified)
		{
			this.CheckManager();

			if (saveIfModified && this.IsModified)
			{
				// Yes saves first, No discards by clearing the modified flag, and Cancel aborts
				// with an exception; any other result closes without saving.
				DialogResult result = this.DocumentManager.AskForSaveDocument(this);
				if (result == DialogResult.Yes)
				{
					this.Save();
				}
				else if (result == DialogResult.No)
				{
					this.IsModified = false;
				}
				else if (result == DialogResult.Cancel)
				{
					throw new OperationCanceledException();
				}
			}

			this.DocumentManager.Document_Close(this);
		}

		public void Save()
		{
			// A null Location makes Save(string) ask the manager for a file name.
			this.Save(this.Location);
		}

		/// <summary>
		/// Speichert dieses Dokument auf angegebenen Ort. Wenn dieser nicht angegeben ist, den Pfad des Dokumentes z.Z. des Oeffnens verwenden.
		/// Wenn dieser nicht angegeben ist, versucht der DocumentManager einen Speicherort zu erraten.
		/// </summary>
		/// <param name="location"></param>
		public virtual void Save(string location)
		{
			this.CheckManager();

			IDocumentType documentType = this.DocumentType;
			if (location == null)
			{
				// The manager may also choose a different document type, which then performs the
				// save in place of this document's own type.
				location = this.DocumentManager.SelectSaveFileName(this, out documentType);
				if (location == null)
				{
					throw new OperationCanceledException();
				}
			}

			// The steps run in this order so that a failing SaveDocument leaves Location and
			// IsModified unchanged and the manager is notified only after a successful write.
			documentType.SaveDocument(this, location);
			this.Location = location;
			this.IsModified = false;
			this.DocumentManager.Document_Saved(this);
		}

		public virtual void Activate()
		{
			this.CheckManager();
			this.DocumentManager.Document_Activate(this);
		}

		protected void CheckManager()
		{
			if (this.DocumentManager == null)
				throw new InvalidOperationException();
		}

		#region Constructors, Equals

		protected Document()
			: base()
		{
		}

		public Document(IDocumentType type, string location = null, string title = null)
			: base()
		{
			this.DocumentType = type;
			// Fields are set directly, bypassing the setters, so construction raises no events and
			// infers no title.
			this._location = location;
			this._title = title;
		}

		public Document(string location)
			: base()
		{
			// This constructor leaves DocumentType null.
			this._location = location;
		}

		public virtual bool Equals(Document other)
		{
			// Unsaved documents compare by reference; saved ones compare their location strings
			// with ordinal, case-sensitive ==.
			if (this.Location == null)
			{
				return Object.ReferenceEquals(this, other);
			}
			return (other != null && other.Location == this.Location);
		}

		public override bool Equals(object obj)
		{
			Document other = obj as Document;
			if (other == null)
			{
				return false;
			}

			return this.Equals(other);
		}

		/// <summary>
		/// Matches Equals: the location's hash when one exists, otherwise the identity hash.
		/// </summary>
		public override int GetHashCode()
		{
			if (this.Location == null)
			{
				return base.GetHashCode();
			}
			return this.Location.GetHashCode();
		}
		#endregion
	}
}
