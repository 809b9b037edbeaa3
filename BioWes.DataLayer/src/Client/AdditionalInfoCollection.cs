using System;
using System.Collections.Generic;
using System.Collections;
using BioWes.DataLayer.Resources;

namespace BioWes.DataLayer.Client
{
	/// <summary>
	/// Additional information collection
	/// </summary>
	public class AdditionalInfoCollection : IList<AdditionalInfo>, IList, ICommunicatorOwner
	{
		private List<AdditionalInfo> _innerList;

		/// <summary>
		/// Fired when additional info is being added to collection
		/// </summary>
		internal event EventHandler<AdditionalInfoCancelEventArgs> AdditionalInfoAdding;
		/// <summary>
		/// Fired after additional info have been added to collection
		/// </summary>
		public event EventHandler<AdditionalInfoEventArgs> AdditionalInfoAdded;
		/// <summary>
		/// Fired when additional info is being removed from collection
		/// </summary>
		internal event EventHandler<AdditionalInfoCancelEventArgs> AdditionalInfoRemoving;
		/// <summary>
		/// Fired after additional info have been removed from collection
		/// </summary>
		public event EventHandler<AdditionalInfoEventArgs> AdditionalInfoRemoved;

		/// <summary>
		/// Forwarded from every contained item so an owner can learn of changes without subscribing
		/// to each one.
		/// </summary>
		internal event EventHandler ItemModified;
		internal event EventHandler<PropertyChangeCancelEventArgs> ItemChanging;

		private DatabaseCommunicator _communicator;

		/// <summary>
		/// Fires AdditionalInfoAdding event with cancelable event arguments
		/// </summary>
		/// <param name="additionalInfo">Additional info being added</param>
		/// <param name="args">Cancel event arguments</param>
		protected void OnAdditionalInfoAdding(AdditionalInfo additionalInfo, AdditionalInfoCancelEventArgs args)
		{
			if (AdditionalInfoAdding != null)
				AdditionalInfoAdding(this, args);
		}

		/// <summary>
		/// Fires AdditionalInfoAdded event
		/// </summary>
		/// <param name="additionalInfo">Added additional info</param>
		protected void OnAdditionalInfoAdded(AdditionalInfo additionalInfo)
		{
			if (AdditionalInfoAdded != null)
				AdditionalInfoAdded(this, new AdditionalInfoEventArgs(additionalInfo));
		}

		/// <summary>
		/// Fires AdditionalInfoRemoving event with cancelable event arguments
		/// </summary>
		/// <param name="additionalInfo">Additional info being removed</param>
		/// <param name="args">Cancel event arguments</param> 
		protected void OnAdditionalInfoRemoving(AdditionalInfo additionalInfo, AdditionalInfoCancelEventArgs args)
		{
			if (AdditionalInfoRemoving != null)
				AdditionalInfoRemoving(this, args);
		}
		/// <summary>
		/// Fires AdditionalInfoRemoved event
		/// </summary>
		/// <param name="additionalInfo">Removed additional info</param>
		protected void OnAdditionalInfoRemoved(AdditionalInfo additionalInfo)
		{
			if (AdditionalInfoRemoved != null)
				AdditionalInfoRemoved(this, new AdditionalInfoEventArgs(additionalInfo));
		}

		/// <summary>
		/// Fires ItemModified event
		/// </summary>
		protected void OnModified()
		{
			if (ItemModified != null)
				ItemModified(this, EventArgs.Empty);
		}

		/// <summary>
		/// Fires ItemChanging event
		/// </summary>
		/// <param name="args">Argument for cancelable event</param>
		protected void OnItemChanging(PropertyChangeCancelEventArgs args)
		{
			if (ItemChanging != null)
				ItemChanging(this, args);
		}

		/// <summary>
		/// The communicator is handed to each item added so its lazy lookups can reach the
		/// database.
		/// </summary>
		internal AdditionalInfoCollection(DatabaseCommunicator communicator)
		{
			_communicator = communicator;
			_innerList = new List<AdditionalInfo>();
		}

		#region IList<AdditionalInfo> Members

		/// <summary>
		/// Returns index of the specified additional info
		/// </summary>
		/// <param name="item">Additional info which index will be returned</param>
		/// <returns></returns>
		public int IndexOf(AdditionalInfo item)
		{
			return _innerList.IndexOf(item);
		}

		/// <summary>
		/// Inserts additional info into collection at given position
		/// </summary>
		/// <param name="index">Index where new additional info will be inserted</param>
		/// <param name="item">New additional info</param>
		public void Insert(int index, AdditionalInfo item)
		{
			MyInsert(index, item);
		}

		/// <summary>
		/// Removes additional info from collection at the given position
		/// </summary>
		/// <param name="index">Position of additional info which will belremoved</param>
		public void RemoveAt(int index)
		{
			MyRemoveAt(index);
		}

		/// <summary>
		/// Gets additional info at the specified index; setting replaces additional info at that position
		/// </summary>
		public AdditionalInfo this[int index]
		{
			get
			{
				return _innerList[index];
			}
			set
			{
				MySet(index, value);
			}
		}

		#endregion

		#region ICollection<AdditionalInfo> Members

		/// <summary>
		/// Adds additional info to collection
		/// </summary>
		/// <param name="item">Additional info which will be added</param>
		public void Add(AdditionalInfo item)
		{
			MyAdd(item);
		}

		/// <summary>
		/// Removes all additional info from collection
		/// </summary>
		public void Clear()
		{
			MyClear();
		}

		/// <summary>
		/// Determines wheter this collection contains given additional info
		/// </summary>
		/// <param name="item">Additional info that will be searched</param>
		/// <returns>True if collection contains specified additional info, false otherwise</returns>
		public bool Contains(AdditionalInfo item)
		{
			return _innerList.Contains(item);
		}

		/// <summary>
		/// Copies all additional info to new array
		/// </summary>
		/// <param name="array">New array</param>
		/// <param name="arrayIndex">Index where new elements will be copied</param>
		public void CopyTo(AdditionalInfo[] array, int arrayIndex)
		{
			_innerList.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Additional info count
		/// </summary>
		public int Count
		{
			get
			{
				return _innerList.Count;
			}
		}

		/// <summary>
		/// This collection can be modified
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Removes additional info from collection
		/// </summary>
		/// <param name="item">Additional info which will be removed</param>
		/// <returns>True if additional info was removed, false if not</returns>
		public bool Remove(AdditionalInfo item)
		{
			return MyRemove(item);
		}

		#endregion

		#region IEnumerable<AdditionalInfo> Members

		/// <summary>
		/// Returns additional info enumerator
		/// </summary>
		/// <returns>Additional info enumerator</returns>
		public IEnumerator<AdditionalInfo> GetEnumerator()
		{
			return _innerList.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _innerList.GetEnumerator();
		}

		#endregion

		#region ICollection<AdditionalInfo> Members

		void ICollection<AdditionalInfo>.Add(AdditionalInfo item)
		{
			MyAdd(item);
		}

		void ICollection<AdditionalInfo>.Clear()
		{
			MyClear();
		}

		bool ICollection<AdditionalInfo>.Contains(AdditionalInfo item)
		{
			return _innerList.Contains(item);
		}

		void ICollection<AdditionalInfo>.CopyTo(AdditionalInfo[] array, int arrayIndex)
		{
			_innerList.CopyTo(array, arrayIndex);
		}

		int ICollection<AdditionalInfo>.Count
		{
			get { return _innerList.Count; }
		}

		bool ICollection<AdditionalInfo>.IsReadOnly
		{
			get { return false; }
		}

		bool ICollection<AdditionalInfo>.Remove(AdditionalInfo item)
		{
			return MyRemove(item);
		}

		#endregion

		#region IEnumerable<AdditionalInfo> Members

		IEnumerator<AdditionalInfo> IEnumerable<AdditionalInfo>.GetEnumerator()
		{
			return _innerList.GetEnumerator();
		}

		#endregion

		#region IList Members

		/// <summary>
		/// Adds object to the underlying list
		/// </summary>
		/// <param name="value">Object which will be added</param>
		/// <returns>Position of the added object</returns>
		public int Add(object value)
		{
			// Goes through the same path as the typed Add; -1 is returned when the add is vetoed.
			AdditionalInfo item = value as AdditionalInfo;
			if (item == null)
				throw new ArgumentException(Messages.AdditionalInfoCollection_CannotInsertWrongTypedObject);

			int count = _innerList.Count;
			MyAdd(item);
			return _innerList.Count > count ? count : -1;
		}

		/// <summary>
		/// Determines whether this collection contains given object
		/// </summary>
		/// <param name="value">Object that will be searched</param>
		/// <returns>True if collection contains specified object, false otherwise</returns>
		public bool Contains(object value)
		{
			// Matching is by object identity unless the item type overrides Equals.
			return ((IList)_innerList).Contains(value);
		}

		/// <summary>
		/// Returns index of the specified object
		/// </summary>
		/// <param name="value">Object which index will be returned</param>
		/// <returns>Index of the object</returns>
		public int IndexOf(object value)
		{
			return ((IList)_innerList).IndexOf(value);
		}

		/// <summary>
		/// Inserts additional info into collection at given position
		/// </summary>
		/// <param name="index">Index where new additional info will be inserted</param>
		/// <param name="value">New additional info</param>
		public void Insert(int index, object value)
		{
			// Non-AdditionalInfo values, null included, throw instead of being stored.
			AdditionalInfo item = value as AdditionalInfo;
			if (item == null)
				throw new ArgumentException(Messages.AdditionalInfoCollection_CannotInsertWrongTypedObject);

			MyInsert(index, item);
		}

		/// <summary>
		/// This collection has no fixed size
		/// </summary>
		public bool IsFixedSize
		{
			get { return false; }
		}

		/// <summary>
		/// Removes additional info from collection
		/// </summary>
		/// <param name="value">Additional info which will be removed</param>
		public void Remove(object value)
		{
			AdditionalInfo info = value as AdditionalInfo;
			// Values of another type or null are ignored quietly rather than throwing.
			if (info != null)
				MyRemove(info);
		}

		object IList.this[int index]
		{
			get
			{
				return _innerList[index];
			}
			set
			{
				AdditionalInfo item = value as AdditionalInfo;
				if (item == null)
					throw new ArgumentException(Messages.AdditionalInfoCollection_CannotInsertWrongTypedObject);

				MySet(index, item);
			}
		}

		#endregion

		#region ICollection Members

		/// <summary>
		/// Copies all additional info to the array
		/// </summary>
		/// <param name="array">Target array</param>
		/// <param name="index">Index where new elements will be copied</param>
		public void CopyTo(Array array, int index)
		{
			((ICollection)_innerList).CopyTo(array, index);
		}

		/// <summary>
		/// Indicates whether access to the collection is synchronized
		/// </summary>
		public bool IsSynchronized
		{
			get { return ((ICollection)_innerList).IsSynchronized; }
		}

		/// <summary>
		/// Object used to synchronize access to the collection
		/// </summary>
		public object SyncRoot
		{
			get { return ((ICollection)_innerList).SyncRoot; }
		}

		void ICollection.CopyTo(Array array, int index)
		{
			((ICollection)_innerList).CopyTo(array, index);
		}

		int ICollection.Count
		{
			get { return _innerList.Count; }
		}

		bool ICollection.IsSynchronized
		{
			get { return ((ICollection)_innerList).IsSynchronized; }
		}

		object ICollection.SyncRoot
		{
			get { return ((ICollection)_innerList).SyncRoot; }
		}

		#endregion

		#region ICommunicatorOwner Members

		DatabaseCommunicator ICommunicatorOwner.Communicator
		{
			get { return _communicator; }
		}

		#endregion

		#region Private methods

		private void MyInsert(int index, AdditionalInfo item)
		{
			// Order matters: a veto returns before the list changes, and subscription happens
			// after insertion so a vetoed item is never hooked up.
			AdditionalInfoCancelEventArgs args = new AdditionalInfoCancelEventArgs(item);
			OnAdditionalInfoAdding(item, args);
			if (args.Cancel)
				return;

			_innerList.Insert(index, item);

			// The item keeps this communicator even if it is later removed.
			item.SetCommunicator(_communicator);
			item.Changing += Child_Changing;
			item.Modified += Child_Modified;
			OnAdditionalInfoAdded(item);

			// Raised once per add, apart from any change to the item's own state.
			OnModified();
		}

		private void MyAdd(AdditionalInfo item)
		{
			// Same steps as MyInsert but appending; duplicates are not checked, so one item added
			// twice gets two subscriptions.
			AdditionalInfoCancelEventArgs args = new AdditionalInfoCancelEventArgs(item);
			OnAdditionalInfoAdding(item, args);
			if (args.Cancel)
				return;

			_innerList.Add(item);

			item.SetCommunicator(_communicator);
			item.Changing += Child_Changing;
			item.Modified += Child_Modified;
			OnAdditionalInfoAdded(item);

			OnModified();
		}

		private void MySet(int index, AdditionalInfo item)
		{
			AdditionalInfo old = _innerList[index];
			AdditionalInfoCancelEventArgs removeArgs = new AdditionalInfoCancelEventArgs(old);
			OnAdditionalInfoRemoving(old, removeArgs);
			if (removeArgs.Cancel)
				return;
			AdditionalInfoCancelEventArgs addArgs = new AdditionalInfoCancelEventArgs(item);
			OnAdditionalInfoAdding(item, addArgs);
			if (addArgs.Cancel)
				return;

			_innerList[index] = item;

			old.Changing -= Child_Changing;
			old.Modified -= Child_Modified;
			item.SetCommunicator(_communicator);
			item.Changing += Child_Changing;
			item.Modified += Child_Modified;
			OnAdditionalInfoRemoved(old);
			OnAdditionalInfoAdded(item);

			OnModified();
		}

		private void MyRemoveAt(int index)
		{
			AdditionalInfo item;

			// An out-of-range index returns quietly instead of throwing as List.RemoveAt would.
			if (index >= 0 && index < _innerList.Count)
				item = _innerList[index];
			else
				return;

			AdditionalInfoCancelEventArgs args = new AdditionalInfoCancelEventArgs(item);
			OnAdditionalInfoRemoving(item, args);
			if (args.Cancel)
				return;

			_innerList.RemoveAt(index);

			// Unsubscribing keeps a removed item from still raising collection events.
			item.Changing -= Child_Changing;
			item.Modified -= Child_Modified;
			OnAdditionalInfoRemoved(item);

			OnModified();
		}

		private bool MyRemove(AdditionalInfo item)
		{
			AdditionalInfoCancelEventArgs args = new AdditionalInfoCancelEventArgs(item);
			OnAdditionalInfoRemoving(item, args);
			if (args.Cancel)
				return false;

			// The Removing event fires even for an item that is not in the list; in that case
			// nothing else fires and false is returned.
			bool removed = _innerList.Remove(item);

			if (removed)
			{
				item.Changing -= Child_Changing;
				item.Modified -= Child_Modified;
				OnAdditionalInfoRemoved(item);

				OnModified();
			}

			return removed;
		}

		private void MyClear()
		{
			// Removal goes one at a time so each item can be vetoed; a vetoed item stays and is
			// skipped.
			int index = 0;
			while (index < _innerList.Count)
			{
				int count = _innerList.Count;
				MyRemoveAt(index);
				if (_innerList.Count == count)
					index++;
			}
		}

		private void Child_Modified(object sender, EventArgs e)
		{
			OnModified();
		}

		private void Child_Changing(object sender, PropertyChangeCancelEventArgs e)
		{
			// The name gets a prefix that shows the change came through the collection, e.g.
			// AdditionalInfoCollection.AdditionalInfo.Category.
			e.PropertyName = "AdditionalInfoCollection." + e.PropertyName;
			OnItemChanging(e);
		}

		#endregion
	}
}
