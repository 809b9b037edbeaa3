  /*
   * Keeps an ordered list of Value objects and routes every add, insert, replace, remove and clear
   * through private helpers that raise events around the change. The internal cancelable
   * ValueAdding and ValueRemoving events run first and can stop the operation. Only after that
   * does the list change, the item receive this collection's communicator and its events get
   * hooked or unhooked. The public ValueAdded or ValueRemoved event then fires, followed by the
   * internal ItemModified. Changes inside a member Value are forwarded upward with a
   * ValueCollection prefix on the property name.
   */
  using System;
using System.Collections;
using System.Collections.Generic;
using BioWes.DataLayer.Resources;

namespace BioWes.DataLayer.Client
{
	public class ValueCollection
		: IList<Value>,
		IList,
		ICommunicatorOwner
	{
		private List<Value> _innerList;

		/// <summary>
		/// Raised before an item enters the list; setting Cancel leaves the collection unchanged.
		/// </summary>
		internal event EventHandler<ValueCancelEventArgs> ValueAdding;
		protected void OnValueAdding(Value value, ValueCancelEventArgs args)
		{
			if (ValueAdding != null)
			{
				ValueAdding(this, args);
			}
		}
		public event EventHandler<ValueEventArgs> ValueAdded;
		protected void OnValueAdded(Value value)
		{
			if (ValueAdded != null)
			{
				ValueAdded(this, new ValueEventArgs(value));
			}
		}
		/// <summary>
		/// Raised before an item leaves the list; setting Cancel keeps the item where it is.
		/// </summary>
		internal event EventHandler<ValueCancelEventArgs> ValueRemoving;
		protected void OnValueRemoving(Value value, ValueCancelEventArgs args)
		{
			if (ValueRemoving != null)
			{
				ValueRemoving(this, args);
			}
		}
		public event EventHandler<ValueEventArgs> ValueRemoved;
		protected void OnValueRemoved(Value value)
		{
			if (ValueRemoved != null)
			{
				ValueRemoved(this, new ValueEventArgs(value));
			}
		}
		/// <summary>
		/// Raised after any change in membership, and also whenever a member Value reports a
		/// modification.
		/// </summary>
		internal event EventHandler ItemModified;
		protected void OnModified()
		{
			if (ItemModified != null)
			{
				ItemModified(this, EventArgs.Empty);
			}
		}
		internal event EventHandler<PropertyChangeCancelEventArgs> ItemChanging;
		protected void OnItemChanging(PropertyChangeCancelEventArgs args)
		{
			if (ItemChanging != null)
			{
				ItemChanging(this, args);
			}
		}

		/// <summary>
		/// Handed to each Value as it joins, so that its lazy protocol and template lookups have a
		/// source.
		/// </summary>
		private DatabaseCommunicator _communicator;

		internal ValueCollection(DatabaseCommunicator communicator)
		{
			_communicator = communicator;
			_innerList = new List<Value>();
		}

		#region IList<Value> Members

		public int IndexOf(Value item)
		{
			return _innerList.IndexOf(item);
		}

		public void Insert(int index, Value item)
		{
			MyInsert(index, item);
		}

		public void RemoveAt(int index)
		{
			MyRemoveAt(index);
		}

		/// <summary>
		/// The setter replaces the item at the index, so Count stays the same.
		/// </summary>
		public Value this[int index]
		{
			get
			{
				return _innerList[index];
			}
			set
			{
				MySetAt(index, value);
			}
		}

		#endregion

		#region ICollection<Value> Members

		public void Add(Value item)
		{
			MyAdd(item);
		}

		public void Clear()
		{
			MyClear();
		}

		public bool Contains(Value item)
		{
			return _innerList.Contains(item);
		}

		public void CopyTo(Value[] array, int arrayIndex)
		{
			_innerList.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get
			{
				return _innerList.Count;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public bool Remove(Value item)
		{
			return MyRemove(item);
		}

		#endregion

		#region IEnumerable<Value> Members

		public IEnumerator<Value> GetEnumerator()
		{
			return _innerList.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _innerList.GetEnumerator();
		}

		#endregion

		#region ICollection<Value> Members

		void ICollection<Value>.Add(Value item)
		{
			MyAdd(item);
		}

		void ICollection<Value>.Clear()
		{
			MyClear();
		}

		bool ICollection<Value>.Contains(Value item)
		{
			return _innerList.Contains(item);
		}

		void ICollection<Value>.CopyTo(Value[] array, int arrayIndex)
		{
			_innerList.CopyTo(array, arrayIndex);
		}

		int ICollection<Value>.Count
		{
			get
			{
				return _innerList.Count;
			}
		}

		bool ICollection<Value>.IsReadOnly
		{
			get
			{
				return false;
			}
		}

		bool ICollection<Value>.Remove(Value item)
		{
			return MyRemove(item);
		}

		#endregion

		#region IEnumerable<Value> Members

		IEnumerator<Value> IEnumerable<Value>.GetEnumerator()
		{
			return _innerList.GetEnumerator();
		}

		#endregion

		#region IList Members

		/// <summary>
		/// The non-generic Add accepts only values and raises the same events as the typed Add.
		/// </summary>
		public int Add(object value)
		{
			Value item = value as Value;
			if (item == null)
			{
				throw new ArgumentException(Messages.ValueCollection_CannotInsertWrongTypedObject);
			}
			// The count is compared before and after. If ValueAdding canceled the add, the count
			// is unchanged and -1 is returned; otherwise the new last index comes back, so 3 items
			// becoming 4 returns 3.
			int count = _innerList.Count;
			MyAdd(item);
			return _innerList.Count > count ? _innerList.Count - 1 : -1;
		}

		public bool Contains(object value)
		{
			return ((IList)_innerList).Contains(value);
		}

		public int IndexOf(object value)
		{
			return ((IList)_innerList).IndexOf(value);
		}

		public void Insert(int index, object value)
		{
			Value item = value as Value;
			if (item == null)
			{
				throw new ArgumentException(Messages.ValueCollection_CannotInsertWrongTypedObject);
			}
			MyInsert(index, item);
		}

		public bool IsFixedSize
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Anything that is not a Value, including null, is ignored without an exception, and the
		/// removal result is discarded.
		/// </summary>
		public void Remove(object value)
		{
			Value item = value as Value;
			if (item != null)
			{
				MyRemove(item);
			}
		}

		object IList.this[int index]
		{
			get
			{
				return _innerList[index];
			}
			set
			{
				Value item = value as Value;
				if (item == null)
				{
					throw new ArgumentException(Messages.ValueCollection_CannotInsertWrongTypedObject);
				}
				MySetAt(index, item);
			}
		}

		#endregion

		#region ICollection Members

		public void CopyTo(Array array, int index)
		{
			((ICollection)_innerList).CopyTo(array, index);
		}

		public bool IsSynchronized
		{
			get
			{
				return ((ICollection)_innerList).IsSynchronized;
			}
		}

		public object SyncRoot
		{
			get
			{
				return ((ICollection)_innerList).SyncRoot;
			}
		}

		void ICollection.CopyTo(Array array, int index)
		{
			((ICollection)_innerList).CopyTo(array, index);
		}

		int ICollection.Count
		{
			get
			{
				return _innerList.Count;
			}
		}

		bool ICollection.IsSynchronized
		{
			get
			{
				return ((ICollection)_innerList).IsSynchronized;
			}
		}

		object ICollection.SyncRoot
		{
			get
			{
				return ((ICollection)_innerList).SyncRoot;
			}
		}

		#endregion

		#region ICommunicatorOwner

		DatabaseCommunicator ICommunicatorOwner.Communicator
		{
			get
			{
				return _communicator;
			}
		}

		#endregion

		private void MyInsert(int index, Value item)
		{
			// ValueAdding is raised before the list changes. The index goes to List.Insert as is,
			// so an index outside 0 to Count throws there.
			ValueCancelEventArgs args = new ValueCancelEventArgs(item);
			OnValueAdding(item, args);
			if (!args.Cancel)
			{
				_innerList.Insert(index, item);
				item.SetCommunicator(_communicator);
				item.Changing += Child_Changing;
				item.Modified += Child_Modified;
				OnValueAdded(item);
				OnModified();
			}
		}

		/// <summary>
		/// Both the old item's removal and the new item's addition can be canceled, and the list
		/// changes only if neither is. If the add is canceled, ValueRemoving for the old item has
		/// already fired, so its handlers cannot assume the item is gone. On success, ValueRemoved
		/// fires before ValueAdded, followed by a single ItemModified.
		/// </summary>
		private void MySetAt(int index, Value item)
		{
			// The list indexer throws for an index outside the list before any event is raised.
			Value oldItem = _innerList[index];
			ValueCancelEventArgs removeArgs = new ValueCancelEventArgs(oldItem);
			OnValueRemoving(oldItem, removeArgs);
			if (removeArgs.Cancel)
			{
				return;
			}
			ValueCancelEventArgs addArgs = new ValueCancelEventArgs(item);
			OnValueAdding(item, addArgs);
			if (!addArgs.Cancel)
			{
				_innerList[index] = item;
				// Unhooking the old item stops its later changes from being reported as changes of
				// this collection.
				oldItem.Changing -= Child_Changing;
				oldItem.Modified -= Child_Modified;
				item.SetCommunicator(_communicator);
				item.Changing += Child_Changing;
				item.Modified += Child_Modified;
				OnValueRemoved(oldItem);
				OnValueAdded(item);
				OnModified();
			}
		}

		private void MyAdd(Value item)
		{
			ValueCancelEventArgs args = new ValueCancelEventArgs(item);
			OnValueAdding(item, args);
			if (!args.Cancel)
			{
				_innerList.Add(item);
				item.SetCommunicator(_communicator);
				item.Changing += Child_Changing;
				item.Modified += Child_Modified;
				OnValueAdded(item);
				OnModified();
			}
		}

		private void MyRemoveAt(int index)
		{
			Value item = null;
			// An index outside the list returns quietly with no events, where List.RemoveAt would
			// throw.
			if (index >= 0 && index < _innerList.Count)
			{
				item = _innerList[index];
			}
			else
			{
				return;
			}
			ValueCancelEventArgs args = new ValueCancelEventArgs(item);
			OnValueRemoving(item, args);
			if (!args.Cancel)
			{
				_innerList.RemoveAt(index);
				item.Changing -= Child_Changing;
				item.Modified -= Child_Modified;
				OnValueRemoved(item);
				OnModified();
			}

		}

		private bool MyRemove(Value item)
		{
			// ValueRemoving is raised even for an item that is not in the list. In that case
			// List.Remove returns false and no further events follow.
			ValueCancelEventArgs args = new ValueCancelEventArgs(item);
			OnValueRemoving(item, args);
			if (args.Cancel)
			{
				return false;
			}
			bool res = _innerList.Remove(item);
			if (res)
			{
				item.Changing -= Child_Changing;
				item.Modified -= Child_Modified;
				OnValueRemoved(item);
				OnModified();
			}
			return res;
		}

		/// <summary>
		/// Removes from the front one item at a time. A canceled removal leaves that item in place
		/// and the loop moves on to the next one.
		/// </summary>
		private void MyClear()
		{
			// For a, b and c with the removal of b canceled: a goes and the index stays 0, b is
			// kept so the index becomes 1, then c goes. The loop stops at Count 1 with only b
			// left.
			int index = 0;
			while (index < _innerList.Count)
			{
				int count = _innerList.Count;
				MyRemoveAt(index);
				// An unchanged count means the removal was canceled, so the index steps past the
				// kept item. Otherwise the next item has already shifted into this index.
				if (_innerList.Count == count)
				{
					index++;
				}
			}
		}

		private void Child_Modified(object sender, System.EventArgs e)
		{
			OnModified();
		}

		private void Child_Changing(object sender, PropertyChangeCancelEventArgs e)
		{
			// Combined with the prefix a Value adds, a change named Text reaches handlers here as
			// ValueCollection.Value.Text.
			e.PropertyName = "ValueCollection." + e.PropertyName;
			OnItemChanging(e);
		}
		
		public override string  ToString()
		{
			return string.Format("Count: {0}", Count);
		}
    }
}
