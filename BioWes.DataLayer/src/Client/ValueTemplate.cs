using System;

namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Class that describes a specific Value(features of experiments) in a ProtocolTemplate
    /// </summary>
    public class ValueTemplate : ModificationCancelableObject, ICommunicatorOwner
    {
        #region Constants

        /// <summary>
        /// Longest name accepted by CheckName; longer names throw StringLengthExceededException.
        /// </summary>
        private const int _maxNameLength = 64;
        private const int _maxDescriptionLength = 2000;
        /// <summary>
        /// Lower bound used by both CheckMultiplicityMin and CheckMultiplicityMax.
        /// </summary>
        private const short _multiplicityMinThreshold = 1;

        #endregion

        #region Fields

        private ValueType _valueType;
        private Meaning _meaning;
        private ProtocolTemplate _protocolTemplate;
        private DateTime? _replicationTime;
        private string _description;
        private string _name;
        private bool _isMandatory;
        private DatabaseCommunicator _communicator;

        // database ids
        private int _id = -1;
        /// <summary>
        /// -1 means no temporary id was assigned; ValidateCommit copies any other value into Id.
        /// </summary>
        private int _newTemporaryId = -1; // if new all child items get a new id, which have to be transformed later to the new valuetemplateid
        private short _idValueType = -1;
        private int _idProtocolTemplate = -1; // when loading this id points to the ProtocolTemplate
        private short _multiplicityMin = -1;
        private short _multiplicityMax = -1;
        /// <summary>
        /// -1 means a top-level template with no superior.
        /// </summary>
        private int _idSuperior = -1; // if not -1, this valuetemplate is a child valuetemplate and has a superior valuetemplate

        #endregion

        #region Properties - public

        /// <summary>
        /// Returns the description for this ValueType. The handling of the Value is dependend on this.
        /// </summary>
        public ValueType ValueType
        {
            // The value type is loaded on first read and cached. It stays null while no id or no
            // communicator is known.
            get
            {
                // A template built from a Meaning has no value type id, so it waits for
                // SetCommunicator to resolve one.
                if (_valueType == null && _idValueType != -1 && _communicator != null)
                {
                    _valueType = _communicator.GetValueType(_idValueType);
                }
                return _valueType;
            }
        }

        /// <summary>
        /// Returns the ProtocolTemplate, this ValueTemplate belongs to.
        /// </summary>
        public ProtocolTemplate ProtocolTemplate
        {
            get
            {
                if (_protocolTemplate == null && _idProtocolTemplate != -1 && _communicator != null)
                {
                    _protocolTemplate = _communicator.GetProtocolTemplate(_idProtocolTemplate);
                }
                return _protocolTemplate;
            }
            // The parent must be non-null, and its Id is copied so the foreign key follows the
            // object link.
            internal set
            {
                // Assigning the same parent again raises no Modified event.
                if (_protocolTemplate != value)
                { 
                    // when this is a ValueTemplate deeper down the hierarchy, this setter is used to create a backlink to parent.
                    CheckProtocolTemplate(value);
                    _protocolTemplate = value; 
                    _idProtocolTemplate = _protocolTemplate.Id;
                    RaiseModified();
                }
            }
        }

        /// <summary>
        /// Date and time of the replication of the ProtocolTemplate the ValueTemplate belongs to
        /// </summary>
        public DateTime? ReplicationTime
        {
            get { return _replicationTime; }
        }

        /// <summary>
        /// Description of this ValueTemplate
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                // Listeners can veto the change before validation runs. A cancelled change is
                // dropped without an exception.
                PropertyChangeCancelEventArgs eventArgs = new PropertyChangeCancelEventArgs("ValueTemplate.Description");
                InvokeChanging(eventArgs);
                if (eventArgs.Cancel) return;

                // An unchanged value skips validation and the Modified event.
                if (_description != value)
                {
                    CheckDescription(value);
                    _description = value; 
                    RaiseModified();
                }
            }
        }

        /// <summary>
        /// Name of this ValueTemplate
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // The collection listens for this property name to enforce unique names, and reads
                // the new name from the original object.
                PropertyChangeCancelEventArgs eventArgs = new PropertyChangeCancelEventArgs("ValueTemplate.Name", value);
                InvokeChanging(eventArgs);
                if (eventArgs.Cancel) return;

                // Only a real change is validated and announced, so setting the same name twice
                // raises nothing.
                if (_name != value)
                {
                    CheckName(value);
                    _name = value;
                    RaiseModified();
                }
            }
        }

        /// <summary>
        /// Can this ValueTemplate can missing in an Experiment or not.
        /// </summary>
        public bool IsMandatory
        {
            get
            {
                return _isMandatory;
            }
            set
            {
                PropertyChangeCancelEventArgs eventArgs = new PropertyChangeCancelEventArgs("ValueTemplate.IsMandatory");
                InvokeChanging(eventArgs);
                if (eventArgs.Cancel) return;

                if (_isMandatory != value)
                {
                    _isMandatory = value;
                    RaiseModified();
                }
            }
        }

        /// <summary>
        /// Minimum times a value can appear in an Experiment
        /// </summary>
        public short MultiplicityMin
        {
            get
            {
                return _multiplicityMin;
            }
            set
            {
                PropertyChangeCancelEventArgs eventArgs = new PropertyChangeCancelEventArgs("ValueTemplate.MultiplicityMin");
                InvokeChanging(eventArgs);
                if (eventArgs.Cancel) return;

                // The check runs before the ProtocolLink rule, so any value below the threshold
                // throws the minimum-value exception first.
                if (_multiplicityMin != value)
                {
                    CheckMultiplicityMin(value);

                    // Protocollink must always have Multiplicity 1
                    if (value != 1 && _meaning == Meaning.ProtocolLink)
                    {
                        throw new DataLayerException(Resources.Messages.ValueTemplate_ProtocolLinkMustHaveMultiplicity1);
                    }

                    _multiplicityMin = value;
                    RaiseModified();
                }
            }
        }

        /// <summary>
        /// Maximum times a value can appear in an Experiment
        /// </summary>
        public short MultiplicityMax
        {
            get
            {
                return _multiplicityMax;
            }
            set
            {
                PropertyChangeCancelEventArgs eventArgs = new PropertyChangeCancelEventArgs("ValueTemplate.MultiplicityMax");
                InvokeChanging(eventArgs);
                if (eventArgs.Cancel) return;

                // Same order as MultiplicityMin: the threshold check comes first, then the
                // ProtocolLink rule.
                if (_multiplicityMax != value)
                {
                    CheckMultiplicityMax(value);

                    // Protocollink must always have Multiplicity 1
                    if (value != 1 && _meaning == Meaning.ProtocolLink)
                    {
                        throw new DataLayerException(Resources.Messages.ValueTemplate_ProtocolLinkMustHaveMultiplicity1);
                    }

                    _multiplicityMax = value;
                    RaiseModified();
                }
            }
        }

        #endregion

        #region Properties - internal

        internal int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// A temporary id for newly created valuetemplates, before actually comitting to receive the new database ids. Without this, we can not determine the references between valuetemplates without fetching/inserting sofar unknown ids.
        /// </summary>
        internal int NewTemporaryId
        {
            get { return _newTemporaryId; }
            set { _newTemporaryId = value; }
        }

        /// <summary>
        /// Whether this ValueTemplate already has a database id.
        /// </summary>
        internal bool IsSaved
        {
            // -1 is the unsaved marker for the database id.
            get { return _id != -1; }
        }

        internal int IdSuperior
        {
            get { return _idSuperior; }
            // Unlike the public setters, this one has no Changing veto and no equality check, so
            // every assignment raises Modified.
            set
            {
                _idSuperior = value;
                RaiseModified();
            }
        }

        DatabaseCommunicator ICommunicatorOwner.Communicator
        {
            get { return _communicator; }
        }

        #endregion

        #region Contructors

        /// <summary>
        /// Used when loading from the database. The id fields are set first so the lazy lookups can
        /// resolve them.
        /// </summary>
        internal ValueTemplate(int id, short idValueType, int idProtocolTemplate, DateTime? replicationTime, string description, string name, bool isMandatory, short multiplicityMin, short multiplicityMax, int idSuperior, DatabaseCommunicator communicator)
        {
            _id = id;
            _idValueType = idValueType;
            _idProtocolTemplate = idProtocolTemplate;
            _replicationTime = replicationTime;
            _description = description;
            _name = name;
            _isMandatory = isMandatory;
            _multiplicityMin = multiplicityMin;
            _multiplicityMax = multiplicityMax;
            _idSuperior = idSuperior;

            // The communicator must be set before the ValueType read below, or the lazy load
            // cannot run and Meaning would be read from null.
            _communicator = communicator;

            // transform to meaning
            _meaning = this.ValueType.Meaning;
        }

        /// <summary>
        /// Creates a new ValueTemplate with the specified name and ValueType.
        /// </summary>
        /// <param name="valueType">The ValueType which describes this value.</param>
        /// <param name="name">The name of this ValueTemplate.</param>
        public ValueTemplate(ValueType valueType, string name)
        {
            // Both checks run before any field is set, so a rejected argument leaves no half-built
            // object.
            CheckValueType(valueType);
            CheckName(name);

            _valueType = valueType;
            _meaning = _valueType.Meaning;
            _name = name;
            // New templates start at exactly one occurrence and not mandatory. These defaults
            // bypass the setter checks.
            _multiplicityMin = 1;
            _multiplicityMax = 1;
            _isMandatory = false;
        }

        /// <summary>
        /// Creates a new ValueTemplate with the specified name and your own meaning
        /// </summary>
        /// <param name="meaning">You're own meaning, that maps to a valuetype during commit.</param>
        /// <param name="name">The name of this ValueTemplate.</param>
        public ValueTemplate(Meaning meaning, string name)
        {
            // The value type stays null here until SetCommunicator finds one with this meaning.
            CheckName(name);

            _meaning = meaning;
            _name = name;
            _multiplicityMin = 1;
            _multiplicityMax = 1;
            _isMandatory = false;
        }

        #endregion

        #region Methods - internal

        internal static void CheckName(string name)
        {
            if (name == null)
            {
                throw new MandatoryPropertyNullException(typeof(ValueTemplate), "Name");
            }
            if (name.Length > _maxNameLength)
            {
                throw new StringLengthExceededException(typeof(ValueTemplate), "Name", name.Length, _maxNameLength);
            }
        }

        internal static void CheckValueType(ValueType valueType)
        {
            if (valueType == null)
            {
                throw new MandatoryPropertyNullException(typeof(ValueTemplate), "ValueType");
            }
        }

        internal static void CheckProtocolTemplate(ProtocolTemplate protocolTemplate)
        {
            if (protocolTemplate == null)
            {
                throw new MandatoryPropertyNullException(typeof(ValueTemplate), "ProtocolTemplate");
            }
        }

        internal static void CheckDescription(string description)
        {
            // A null description is allowed; only a length over 2000 is rejected.
            if (description != null && description.Length > _maxDescriptionLength)
            {
                throw new StringLengthExceededException(typeof(ValueTemplate), "Description", description.Length, _maxDescriptionLength);
            }
        }

        internal static void CheckMultiplicityMin(short multiplicityMin)
        {
            // Example: 0 is below the threshold of 1 and throws; 1 passes.
            if (multiplicityMin < _multiplicityMinThreshold)
            {
                throw new DecimalMinValueReachedException(typeof(ValueTemplate), "MultiplicityMin", multiplicityMin, _multiplicityMinThreshold);
            }
        }

        internal static void CheckMultiplicityMax(short multiplicityMax)
        {
            if (multiplicityMax < _multiplicityMinThreshold)
            {
                throw new DecimalMinValueReachedException(typeof(ValueTemplate), "MultiplicityMax", multiplicityMax, _multiplicityMinThreshold);
            }
        }

        // go trough the hierarchy recursive and set the communicator also for this type
        internal void SetCommunicator(DatabaseCommunicator communicator)
        {
            // Called by the collection when the template is added, so a template built from a
            // Meaning gets its value type here.
            _communicator = communicator;

            // if we do not have a cached valueType, get the valuetype from the database
            if (_valueType == null)
            {
                // The first value type whose name maps to this meaning wins. If none matches, the
                // value type stays null.
                foreach (ValueType valueType in _communicator.LoadValueTypesLazy().Values)
                {
                    if (valueType.Meaning == _meaning)
                    {
                        CheckValueType(valueType);
                        _valueType = valueType;
                        break;
                    }
                }
            }
        }

        internal void ValidateCommit()
        {
            // Before commit, an unsaved template with a temporary id takes that id as its Id, so
            // references between new templates resolve.
            if (!IsSaved && NewTemporaryId != -1)
            {
                Id = NewTemporaryId;
            }
        }

        internal void CheckMultiplicityCorrection()
        {
            // Checked at save time, not in the setters, so Min and Max can be changed one at a
            // time in any order.
            if (MultiplicityMax < MultiplicityMin)
            {
                throw new DataLayerException(String.Format(Resources.Messages.ValueTemplate_CannotSaveBecauseMultiplicityMaxIsLesserThanMin, Name, MultiplicityMax, MultiplicityMin));
            }
        }

        #endregion

        #region Object - Properties

        /// <summary>
        /// Readible string representation of this ValueTemplate object.
        /// </summary>
        public override string ToString()
        {
            // Returns null while the name is unset.
            return Name;
        }

        #endregion
    }
}
