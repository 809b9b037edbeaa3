using System;
using BioWes.DataLayer.Resources;
using BioWes.DataLayer.Logs;
using BioWes.DataLayer.Transactions;

namespace BioWes.DataLayer.Client
{
	/// <summary>
	/// Represent a group of protocol templates.
	/// </summary>
	public class ProtocolTemplateGroup : ModifiableObject, ICommunicatorOwner
	{
		#region Internal
		/// <summary>
		/// Id of the default group.
		/// </summary>
		internal const int DefaultGroupId = 1;
		#endregion

		/// <summary>
		/// Maximum length of group name.
		/// </summary>
		private const int _maxNameLength = 2000;

		private int _id = -1;
		private int _newTemporaryId = -1; // Negative temporary Id belonging to new saved folder.
		private int _parentId = -1; // Id of parent folder
		private ProtocolTemplateGroup _parentGroup; // Parent group of this group. Can be lazy loaded through ParentGroup property
		private string _name;
		private string _description;
		private bool _isSystem;
		private DatabaseCommunicator _communicator;

		/// <summary>
		/// Gets a value indicating whether this instance is saved.
		/// Group is saved when its Id is not -1.
		/// </summary>
		/// <value><c>true</c> if this instance is saved; otherwise, <c>false</c>.</value>
		internal bool IsSaved
		{
			get
			{
				return this._id != -1;
			}
		}

		/// <summary>
		/// Gets the parent group.
		/// </summary>
		/// <value>The parent group.</value>
		public ProtocolTemplateGroup ParentGroup
		{
			get
			{
				// Loads the parent once, on first access, and only for a group built with a parent
				// id and a communicator; a value set through the setter is never overwritten.
				if (_parentGroup == null && _parentId != -1 && _communicator != null)
				{
					_parentGroup = _communicator.GetProtocolTemplateGroup(_parentId);
				}
				return _parentGroup;
			}
			set
			{
				if (_parentGroup != value || (value == null && _parentId != -1))
				{
					// Changing the reference also updates the parent id, so a cleared parent is
					// not reloaded.
					_parentGroup = value;
					_parentId = value == null ? -1 : value.Id;
					RaiseModified();
				}
			}
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		/// <exception cref="BioWes.DataLayer.StringLengthExceededException">The name exceeds the maximum allowed length.</exception>
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				if (_name != value)
				{
					// Runs before the field is assigned, so an over-long name leaves the old name
					// and the modified state untouched.
					CheckName(value);
					_name = value;
					RaiseModified();
				}
			}
		}

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				if (_description != value)
				{
					_description = value;
					RaiseModified();
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is system group.
		/// System group is group with technical purpose.
		/// </summary>
		/// <value><c>true</c> if this instance is system; otherwise, <c>false</c>.</value>
		internal bool IsSystem
		{
			get
			{
				return _isSystem;
			}
		}

		/// <summary>
		/// Gets the communicator.
		/// </summary>
		/// <value>The communicator.</value>
		DatabaseCommunicator ICommunicatorOwner.Communicator
		{
			get { return _communicator; }
		}

		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		/// <value>The id.</value>
		internal int Id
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
		/// Gets or sets the new temporary id.
		/// This id is necessary for handling reference relations between objects during ORMapping when saving a new object.
		/// </summary>
		/// <value>The new temporary id.</value>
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

		/// <summary>
		/// Initializes a new instance of the <see cref="ProtocolTemplateGroup"/> class.
		/// </summary>
		/// <param name="id">Id of the protocol template group.</param>
		/// <param name="parentId">Id of the parent protocol template group.</param>
		/// <param name="name">Name of the protocol template group.</param>
		/// <param name="description">Description of  the protocol template group.</param>
		/// <param name="isSystem">Specifies whether the protocol template group is system.</param>
		/// <param name="communicator">The communicator.</param>
		internal ProtocolTemplateGroup(int id, int parentId, string name, string description, bool isSystem, DatabaseCommunicator communicator)
		{
			_id = id;
			_parentId = parentId;
			_name = name;
			_description = description;
			_isSystem = isSystem;
			_communicator = communicator;
			// A group loaded with existing values starts out unmodified.
			ResetModified();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ProtocolTemplateGroup"/> class.
		/// </summary>
		/// <param name="groupName">Name of the protocol template group.</param>
		/// <param name="communicator">The communicator.</param>
		internal ProtocolTemplateGroup(string groupName, DatabaseCommunicator communicator)
		{
			_name = groupName;
			_isSystem = false;
			_communicator = communicator;
			// A new group starts out modified and unsaved, with id -1, so it needs a save.
			RaiseModified();
		}

		/// <summary>
		/// Checks the name.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <exception cref="BioWes.DataLayer.StringLengthExceededException">The name exceeds the maximum allowed length.</exception>
		internal static void CheckName(string name)
		{
			// A null name passes; a name of exactly 2000 characters is accepted, while 2001
			// throws.
			if (name != null && name.Length > _maxNameLength)
			{
				throw new StringLengthExceededException(typeof(ProtocolTemplateGroup),
					"Name", name.Length, _maxNameLength);
			}
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			// Concatenating with an empty string turns a null name into "" instead of throwing.
			string retString = string.Empty + Name;
			if (Description != null)
				retString += " (" + Description + ")";
			// Reading the parent here may trigger the lazy load from the database.
			if (ParentGroup != null)
				retString += " [parent: " + ParentGroup.Name + "]";
			return retString;
		}

		/// <summary>
		/// Saves the protocol template group to data layer.
		/// </summary>
		/// <exception cref="BioWes.DataLayer.DataLayerException">
		/// Communicator with database is not set.
		/// or
		/// Saving of protocol template group failed.
		/// </exception>
		public void Save()
		{
			if (_communicator == null)
			{ // non-existent communicator
				// Checked before the try block so this error reaches the caller unwrapped.
				throw new DataLayerException(BioWes.DataLayer.Resources.Messages.DataLayer_CannotSaveObjectBecauseCommunicatorIsNull);
			}

			try
			{ // inserting
				using (TransactionManager transaction = new StandardTransactionManager())
				{
					// Writing happens inside the transaction, so nothing is committed if this call
					// throws; the outer catch then reports it as a saving error.
					_communicator.SaveProtocolTemplateGroup(this, transaction);
					try
					{ // end
						transaction.Commit();
					}
					catch (Exception exc)
					{
						Log4NetLogger.Instance.LogError(exc.ToString(), typeof(DatabaseCommunicator));
						throw new DataLayerException(BioWes.DataLayer.Resources.Messages.DataLayer_CommitTransactionError, exc);
					}
					// validate committed state
					ValidateCommit();
				}
			}
			catch (Exception exc)
			{
				// Any failure, including the commit error already logged and wrapped above, is
				// logged again and wrapped once more as a saving error.
				Log4NetLogger.Instance.LogError(exc.ToString(), typeof(DatabaseCommunicator));
				throw new DataLayerException(BioWes.DataLayer.Resources.Messages.DataLayer_SavingObjectError, exc);
			}
		}

		/// <summary>
		/// Validates the commit.
		/// </summary>
		internal void ValidateCommit()
		{
			// A group that already has a real id keeps it; only a new group takes the id assigned
			// during the save, and only when that id is not -1.
			if (!IsSaved && NewTemporaryId != -1)
			{
				Id = NewTemporaryId;
			}
		}
	}
}
