  /*
   * Wraps one data item together with a database id and a creation time. An id of -1 marks the
   * item as not yet saved. A new item may be given a NewTemporaryId, which ValidateCommit copies
   * into Id before asking a File item to validate its own commit. When the data is a File, its
   * Changing and Modified events are forwarded through this item, with ValueItem prefixed to the
   * property name.
   */
  using System;


namespace BioWes.DataLayer.Client
{
	internal class ValueItem
		: ModificationCancelableObject
	{
		private long _id = -1;

		internal long Id
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}

		/// <summary>
		/// -1 means no id has been assigned, in which case ValidateCommit leaves an unsaved item's
		/// Id at -1.
		/// </summary>
		private int _newTemporaryId = -1;

		internal int NewTemporaryId
		{
			get
			{
				return _newTemporaryId;
			}
			set
			{
				_newTemporaryId = value;
			}
		}

		internal bool IsSaved
		{
			get
			{
				return !(_id == -1);
			}
		}

		private object _data;

		internal object Data
		{
			get
			{
				return _data;
			}
		}

		private DateTime _creationTime;

		internal DateTime CreationTime
		{
			get
			{
				return _creationTime;
			}
		}

		/// <summary>
		/// The creation time is left at its default here; only the stored-item constructor sets it.
		/// </summary>
		internal ValueItem(object data)
		{
			_id = -1;
			_data = data;
			// subscribe to the events
			if (data is File)
			{
				File file = (File)data;
				file.Changing += File_Changing;
				file.Modified += File_Modified;
			}
		}

		internal ValueItem(long id, DateTime creationTime, object data)
		{
			_id = id;
			_creationTime = creationTime;
			_data = data;
			// subscribe to the events
			if (data is File)
			{
				File file = (File)data;
				file.Changing += File_Changing;
				file.Modified += File_Modified;
			}
		}

		internal void ValidateCommit()
		{
			// For an item with Id -1 and NewTemporaryId 42, Id becomes 42 and IsSaved turns true.
			// An item that is already saved keeps its id.
			if (!IsSaved && NewTemporaryId != -1)
			{
				Id = NewTemporaryId;
			}

			if (Data is File)
			{
				((File)(Data)).ValidateCommit();
			}
		}

		#region Handling Data events

		void File_Modified(object sender, EventArgs e)
		{
			RaiseModified();
		}

		void File_Changing(object sender, PropertyChangeCancelEventArgs e)
		{
			e.PropertyName = "ValueItem." + e.PropertyName;
			InvokeChanging(e);
		}

		#endregion
	}
}
