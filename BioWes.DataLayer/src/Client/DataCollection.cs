/*
 * Holds the data entries of one Value, wrapping each entry in a ValueItem while IList<object>
 * exposes only the raw data. Each Add, Insert or assignment first raises ItemChanging so a
 * listener can cancel it. It then checks the parent template's maximum multiplicity and converts
 * the input to the parent's data type. The ObservableCollection change handler hooks and unhooks
 * item events, hands the communicator to File data, appends items to the added and removed lists,
 * and raises ItemModified. Items loaded from the database are hooked up directly and are not
 * recorded as added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BioWes.DataLayer.Resources;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace BioWes.DataLayer.Client {
	public class DataCollection : IList<object>, ICommunicatorOwner {
		private Value _parent;
		private ObservableCollection<ValueItem> _valueItems;
		/// <summary>
		/// Filled by the change handler and by Clear. This class only appends to these two lists;
		/// the internal properties expose them.
		/// </summary>
		private List<ValueItem> _addedItems;
		private List<ValueItem> _removedItems;
		private DatabaseCommunicator _communicator;

		#region Damit man überschriebene Items speichern kann

		internal ObservableCollection<ValueItem> ValueItems {
			get { return _valueItems; }
		}

		internal List<ValueItem> AddedItems {
			get { return _addedItems; }
		}

		internal List<ValueItem> RemovedItems {
			get { return _removedItems; }
		}

		DatabaseCommunicator ICommunicatorOwner.Communicator {
			get { return _communicator; }
		}

		#endregion

		/// <summary>
		/// Gets called if the list of items changes.
		/// </summary>
		internal event EventHandler ItemModified;

		/// <summary>
		/// Raises <see cref="ItemModified"/> event.
		/// </summary>
		protected void OnModified() {
			if( ItemModified != null ) {
				ItemModified( this, EventArgs.Empty );
			}
		}

		#region Changing

		/// <summary>
		/// Gets called if an item of the value is changed and before the change has been realized.
		/// </summary>
		internal event EventHandler<PropertyChangeCancelEventArgs> ItemChanging;

		/// <summary>
		/// Raises <see cref="ItemChanging"/> event.
		/// </summary>
		/// <param name="args">Event arguments.</param>
		protected void OnItemChanging(PropertyChangeCancelEventArgs args) {
			if( ItemChanging != null ) {
				ItemChanging( this, args );
			}
		}
		#endregion

		#region IList<object> Members

		/// <summary>
		/// Matches on each item's Data with Object.Equals, so null finds the first null entry. The
		/// position is then looked up from the matching ValueItem.
		/// </summary>
		public int IndexOf(object item) {
			foreach( ValueItem iterItem in _valueItems ) {
				if( Object.Equals( iterItem.Data, item ) ) {
					return _valueItems.IndexOf( iterItem );
				}
			}
			return -1;
		}

		public void Insert(int index, object item) {
			PropertyChangeCancelEventArgs args = new PropertyChangeCancelEventArgs( "DataCollection.Add()" );
			OnItemChanging( args );
			if( args.Cancel ) {
				return;
			}

			// The limit check uses the current count, not index. With MultiplicityMax 3, an insert
			// at any position passes with two items and throws with three.
			CheckMaxMultiplicity( _valueItems.Count );

			// Conversion runs after the limit check, so an over-limit call throws the multiplicity
			// error even for data of the wrong type.
			object convertedData = ConvertObjectToCurrentDataType( item );
			_valueItems.Insert( index, new ValueItem( convertedData ) );
		}

		public void RemoveAt(int index) {
			PropertyChangeCancelEventArgs args = new PropertyChangeCancelEventArgs( "DataCollection.Remove()" );
			OnItemChanging( args );
			if( args.Cancel ) {
				return;
			}

			// Removal goes through the ObservableCollection, so the change handler records the
			// item as removed and unhooks its events.
			_valueItems.RemoveAt( index );
		}

		public object this[int index] {
			get {
				return _valueItems[index].Data;
			}
			set {
				PropertyChangeCancelEventArgs args = new PropertyChangeCancelEventArgs( "DataCollection.Add()" );
				OnItemChanging( args );
				if( args.Cancel ) {
					return;
				}

				// Here the check uses index rather than Count, so any index below MultiplicityMax
				// passes.
				CheckMaxMultiplicity( index );

				object convertedData = ConvertObjectToCurrentDataType( value );
				// Assignment raises a Replace change; its OldItems and NewItems make the handler
				// record the old item as removed and the new one as added.
				_valueItems[index] = new ValueItem( convertedData );
			}
		}

		#endregion

		#region ICollection<object> Members

		public void Add(object item) {
			PropertyChangeCancelEventArgs args = new PropertyChangeCancelEventArgs( "DataCollection.Add()" );
			OnItemChanging( args );
			if( args.Cancel ) {
				return;
			}

			CheckMaxMultiplicity( _valueItems.Count );
			
			object convertedData = ConvertObjectToCurrentDataType( item );
			_valueItems.Add( new ValueItem( convertedData ) );
		}

		public void Clear() {
			PropertyChangeCancelEventArgs args = new PropertyChangeCancelEventArgs( "DataCollection.Remove()" );
			OnItemChanging( args );
			if( args.Cancel ) {
				return;
			}

			// Items are copied to the removed list here because the Reset change raised by Clear
			// carries no OldItems.
			foreach( ValueItem iterItem in _valueItems ) {
				_removedItems.Add( iterItem );
			}
			_valueItems.Clear();
		}

		public bool Contains(object item) {
			foreach( ValueItem iterItem in _valueItems ) {
				if( Object.Equals( iterItem.Data, item ) ) {
					return true;
				}
			}
			return false;
		}

		public void CopyTo(object[] array, int arrayIndex) {
			// Writes Count entries starting at arrayIndex. With 2 items and arrayIndex 3, array[3]
			// and array[4] get the Data of items 0 and 1.
			for( int i = arrayIndex; i < arrayIndex + _valueItems.Count; i++ ) {
				array[i] = _valueItems[i - arrayIndex].Data;
			}
		}

		public int Count {
			get { return _valueItems.Count; }
		}

		public bool IsReadOnly {
			get { return false; }
		}

		public bool Remove(object item) {
			PropertyChangeCancelEventArgs args = new PropertyChangeCancelEventArgs( "DataCollection.Remove()" );
			// The cancelable event is raised before the search, so a listener sees the attempt
			// even when item is absent. Only the first matching entry is removed.
			OnItemChanging( args );
			if( args.Cancel ) {
				return false;
			}			

			int index = IndexOf( item );
			if( index == -1 ) {
				return false;
			}
			else {
				return _valueItems.Remove( _valueItems[index] );
			}
		}

		#endregion

		#region IEnumerable<object> Members

		public IEnumerator<object> GetEnumerator() {
			// Enumerates a copied list of Data values, so changing the collection during the loop
			// does not affect it.
			List<object> newList = new List<object>();
			foreach( var iterItem in this._valueItems ) {
				newList.Add( iterItem.Data );
			}
			return newList.GetEnumerator();
		}
		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}		
		#endregion

		#region Initializing

		/// <summary>
		/// This is used for initializing a new data collection.
		/// </summary>
		internal DataCollection(Value parent) {
			_parent = parent;
			_valueItems = new ObservableCollection<ValueItem>();
			_addedItems = new List<ValueItem>();
			_removedItems = new List<ValueItem>();

			// The handler appends to the added and removed lists, so it is attached only after
			// they exist.
			_valueItems.CollectionChanged += ValueItems_CollectionChanged;
		}

		/// <summary>
		/// This is used for initializing a data collection from DB info.
		/// </summary>
		internal DataCollection(Value parent, List<ValueInfo> valueInfos) {
			_parent = parent;
			_valueItems = new ObservableCollection<ValueItem>();

			_addedItems = new List<ValueItem>();
			_removedItems = new List<ValueItem>();

			// The change handler is attached only after this loop, so loaded items are not
			// recorded as added and have their events hooked here directly.
			foreach( ValueInfo iterValueInfo in valueInfos ) {
				if( _parent.DataType == ValueDataType.Numeric ) {
					ValueItem item = new ValueItem( iterValueInfo.Id, iterValueInfo.CreateTime, iterValueInfo.DoubleValue );
					_valueItems.Add( item );
					item.Changing += Item_Changing;
					item.Modified += Item_Modified;
				}
				else if( _parent.DataType == ValueDataType.SmallText ) {
					ValueItem item = new ValueItem( iterValueInfo.Id, iterValueInfo.CreateTime, iterValueInfo.StringValue );
					_valueItems.Add( item );
					item.Changing += Item_Changing;
					item.Modified += Item_Modified;
				}
				else if( _parent.DataType == ValueDataType.LargeText ) {
					ValueItem item = new ValueItem( iterValueInfo.Id, iterValueInfo.CreateTime, iterValueInfo.TextValue );
					_valueItems.Add( item );
					item.Changing += Item_Changing;
					item.Modified += Item_Modified;
				}
				else if( _parent.DataType == ValueDataType.File ) {
					// The File is fetched through the parent's communicator. If none is returned,
					// that row is skipped.
					File file = ((ICommunicatorOwner)_parent).Communicator.GetFileForValue( iterValueInfo.Id );
					if( file != null ) {
						ValueItem item = new ValueItem( iterValueInfo.Id, iterValueInfo.CreateTime, file );
						_valueItems.Add( item );
						item.Changing += Item_Changing;
						item.Modified += Item_Modified;
					}
				}
				else if( _parent.DataType == ValueDataType.ProtocolLink ) {
					// A protocol link is kept as the protocol id in the numeric column, matching
					// what the conversion returns for a Protocol.
					ValueItem item = new ValueItem( iterValueInfo.Id, iterValueInfo.CreateTime, iterValueInfo.DoubleValue );
					_valueItems.Add( item );
					item.Changing += Item_Changing;
					item.Modified += Item_Modified;
				}
			}
			
			_valueItems.CollectionChanged += ValueItems_CollectionChanged;
		}
		#endregion

		private void ValueItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			// Clear raises Reset after the collection is already empty, so this branch finds
			// nothing to add in that case.
			if( e.Action == NotifyCollectionChangedAction.Reset ) {
				foreach( var item in this ) {
					ValueItem valueItem = (ValueItem)item;
					valueItem.Changing += this.Item_Changing;
					valueItem.Modified += this.Item_Modified;
					if( this._communicator != null ) {
						File file = valueItem.Data as File;
						if( file != null ) {
							file.SetCommunicator( _communicator );
						}
					}
					_addedItems.Add( valueItem );
				}
			}

			// New items are hooked so their changing and modified events reach this collection's
			// listeners. File data gets the communicator once one has been set.
			if( e.NewItems != null ) {
				foreach( var item in e.NewItems ) {
					var valueItem = (ValueItem)item;
					valueItem.Changing += this.Item_Changing;
					valueItem.Modified += this.Item_Modified;
					if( this._communicator != null ) {
						File file = valueItem.Data as File;
						if( file != null ) {
							file.SetCommunicator( _communicator );
						}
					}

					_addedItems.Add( valueItem );
				}
			}

			// Old items are unhooked so a removed entry no longer raises events through this
			// collection.
			if( e.OldItems != null ) {
				foreach( var item in e.OldItems ) {
					var valueItem = (ValueItem)item;
					valueItem.Changing -= this.Item_Changing;
					valueItem.Modified -= this.Item_Modified;

					_removedItems.Add( valueItem );
				}
			}
			// Raised for every change kind, including a replace.
			this.OnModified();
		}

		#region private helper methods

		private void CheckMaxMultiplicity(int newIndex) {
			// The index is zero-based, so an index equal to MultiplicityMax is the first slot past
			// the limit. With a max of 2, indexes 0 and 1 are allowed.
			if( newIndex >= _parent.ValueTemplate.MultiplicityMax ) {
				throw new DataLayerException( String.Format( Messages.Value_MultiplicityMaxBreached, _parent.ValueTemplate.MultiplicityMax ) );
			}
		}

		/// <summary>
		/// Maps input onto the parent's data type. Failures are wrapped in DataLayerException, with
		/// the original as the inner exception.
		/// </summary>
		private object ConvertObjectToCurrentDataType(object o) {
			if( _parent.DataType == ValueDataType.Numeric ) {
				double newDouble;
				try {
					// Accepts numeric types and parsable strings. For example, 7 gives 7.0, while
					// "abc" fails with a FormatException that is wrapped below.
					newDouble = Convert.ToDouble( o );
				}
				catch( Exception e ) {
					throw new DataLayerException( String.Format( Messages.Value_IncompatibleDataTypes, o.GetType(), typeof( double ) ), e );
				}
				return newDouble;
			}
			else if( _parent.DataType == ValueDataType.SmallText ) {
				string newString;
				try {
					newString = o.ToString();
					if( newString.Length > Value.MaxStringValueLength ) {
						// Thrown inside the try, so the catch below rewraps it as an
						// incompatible-type DataLayerException with this as the inner exception.
						throw new StringLengthExceededException( typeof( Value ), "Data", newString.Length, Value.MaxStringValueLength );
					}
				}
				catch( Exception e ) {
					throw new DataLayerException( String.Format( Messages.Value_IncompatibleDataTypes, o.GetType(), typeof( string ) ), e );
				}
				return newString;
			}
			else if( _parent.DataType == ValueDataType.LargeText ) {
				string newText;
				try {
					newText = o.ToString();
				}
				catch( Exception e ) {
					throw new DataLayerException( String.Format( Messages.Value_IncompatibleDataTypes, o.GetType(), typeof( string ) ), e );
				}
				return newText;
			}
			else if( _parent.DataType == ValueDataType.File ) {
				try {
					// A failed cast means o is not a File. The File object itself is returned.
					File file = (File)o;
					return file;
				}
				catch( Exception e ) {
					throw new DataLayerException( String.Format( Messages.Value_IncompatibleDataTypes, o.GetType(), typeof( File ) ), e );
				}
			}
			else if( _parent.DataType == ValueDataType.ProtocolLink ) {
				// A Protocol is reduced to its Id, and an Id of -1 is rejected. Any other input is
				// treated as a numeric id.
				if( o is Protocol ) {
					double currentId = ((Protocol)o).Id;
					if( currentId == -1 ) {
						throw new DataLayerException( Resources.Messages.DataCollection_LinkToUnsavedProtocol );
					}
					return currentId;
				}
				
				
				double newDouble;
				try {
					newDouble = Convert.ToDouble( o );
				}
				catch( Exception e ) {
					throw new DataLayerException( String.Format( Messages.Value_IncompatibleDataTypes, o.GetType(), typeof( double ) ), e );
				}
				return newDouble;
			}
			else {
				throw new DataLayerException( Messages.Value_DataTypeIsUnknown );
			}
		}

		private void Item_Modified(object sender, EventArgs e) {
			this.OnModified();
		}

		private void Item_Changing(Object sender, PropertyChangeCancelEventArgs e) {
			// A name X becomes DataCollection.X. The same args object is passed on, so a Cancel
			// set by a listener lands on the object the item raised.
			e.PropertyName = "DataCollection." + e.PropertyName;
			this.OnItemChanging( e );
		}

		#endregion

		#region ICommunicatorOwner methods

		/// <summary>
		/// The stored communicator is also used by the change handler for File data added later.
		/// Existing File entries receive it now.
		/// </summary>
		internal void SetCommunicator(DatabaseCommunicator communicator) {
			_communicator = communicator;

			if( ValueItems != null ) {
				foreach( ValueItem item in ValueItems ) {
					File file = item.Data as File;
					if( file != null ) {
						file.SetCommunicator( communicator );
					}
				}
			}
		}
		#endregion
	}
}
