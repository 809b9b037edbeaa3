/*
 * Holds child documents for a parent document, or top-level documents for a DocumentManager.
 * Adding checks that the document is not already contained, has no parent and has no manager, then
 * sets its parent and registers it with the manager, undoing the insert if the manager throws.
 * Removing unregisters the document and clears its parent. Replacing items and clearing throw
 * NotSupportedException. After each add or remove it raises PropertyChanged for Count and Item[],
 * followed by CollectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

using draraLix.ApplicationFramework4;

using AppResources = draraLix.ApplicationFramework4.Resources.Messages;

namespace draraLix.ApplicationFramework4.Documents
{
	public sealed class DocumentCollection : Collection<Document>, INotifyPropertyChanged, INotifyCollectionChanged
	{
		private const string CountString = "Count";
		/// <summary>
		/// "Item[]" is the property name data-binding listeners use for indexer changes.
		/// </summary>
		private const string IndexerName = "Item[]";

		private DocumentManager _managerExplicit;

		private Document _ownerDocument;

		private DocumentManager DocumentManager
		{
			get
			{
				// A manager given explicitly takes precedence; otherwise the owner document's
				// current manager is used, and that one may be null.
				DocumentManager manager = this._managerExplicit;
				if (manager == null)
				{
					manager = this._ownerDocument.DocumentManager;
				}
				return manager;
			}
		}

		protected override void InsertItem(int index, Document item)
		{
			// Contains uses Document.Equals, so a different instance with the same location is
			// also rejected.
			if (this.Contains(item))
			{
				throw new ArgumentException(AppResources.DocumentList_AlreadyContainsDocument);
			}
			else if (item.ParentDocument != null)
			{
				throw new ArgumentException(AppResources.DocumentList_AlreadyParented);
			}
			else if (item.DocumentManager != null)
			{
				throw new ArgumentException(AppResources.DocumentList_DocumentManaged);
			}
			else
			{
				if (this._ownerDocument != null)
				{
					item.ParentDocument = this._ownerDocument;
				}

				base.InsertItem(index, item);
				DocumentManager manager = this.DocumentManager;
				if (manager != null)
				{
					// On failure the item is removed and unparented again, leaving the collection
					// as it was before the call, and the exception is rethrown.
					try
					{
						manager.DocumentList_Add(item);
					}
					catch
					{
						base.RemoveItem(index);
						item.ParentDocument = null;
						throw;
					}
				}

				// Notifications are raised only after the manager has accepted the document.
				OnPropertyChanged(CountString);
				OnPropertyChanged(IndexerName);
				OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
			}
		}

		protected override void SetItem(int index, Document item)
		{
			throw new NotSupportedException();
		}

		protected override void RemoveItem(int index)
		{
			// The document is read before removal so the manager and the events still receive it.
			Document doc = base.Items[index];

			base.RemoveItem(index);
			DocumentManager manager = this.DocumentManager;
			if (manager != null)
			{
				manager.DocumentList_Remove(doc);
			}


			doc.ParentDocument = null;

			OnPropertyChanged(CountString);
			OnPropertyChanged(IndexerName);
			OnCollectionChanged(NotifyCollectionChangedAction.Remove, doc, index);
		}

		protected override void ClearItems()
		{
			throw new NotSupportedException();
		}

		#region Constructors

		internal DocumentCollection(Document ownerDocument)
		{
			this._ownerDocument = ownerDocument;
		}

		internal DocumentCollection(DocumentManager manager)
		{
			this._managerExplicit = manager;
		}
		#endregion

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler eh = this.PropertyChanged;
			if (eh != null)
				eh(this, new PropertyChangedEventArgs(propertyName));
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		private void OnCollectionChanged(NotifyCollectionChangedAction action, object item, int index)
		{
			NotifyCollectionChangedEventHandler eh = this.CollectionChanged;
			if (eh != null)
				eh(this, new NotifyCollectionChangedEventArgs(action, item, index));
		}
	}
}
