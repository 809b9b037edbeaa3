  /*
   * Holds one entry of a value template, which may be tied to a protocol, and keeps its data items
   * in a DataCollection. The internal constructor builds it from stored ids, rows and a
   * communicator, and the Protocol and ValueTemplate getters then load the referenced objects on
   * first access. The public constructors instead take the template object and the initial data
   * directly. Changes inside the data are passed upward through this object's own changing and
   * modified notifications. The typed getters read only the first data item.
   */
  using System;
using System.Collections.Generic;
using BioWes.DataLayer.Resources;

namespace BioWes.DataLayer.Client
{
	public class Value : ModificationCancelableObject, ICommunicatorOwner
	{
		internal const int MaxStringValueLength = 2000;

		private Protocol _protocol;

		private ValueTemplate _valueTemplate;

		private ValueDataType _dataType;

		private DataCollection _data;

		private DatabaseCommunicator _communicator;

		/// <summary>
		/// The getter loads lazily: with no cached protocol, a stored id other than -1 and a
		/// communicator, the first get fetches the protocol and caches it. A Value made by a public
		/// constructor keeps the id at -1, so its Protocol stays null until it is set.
		/// </summary>
		public Protocol Protocol
		{
			get
			{
				if (_protocol == null && _idProtocol != -1 && _communicator != null)
				{
					_protocol = _communicator.GetProtocol(_idProtocol);
				}
				return _protocol;
			}
			internal set
			{
				// Casting both sides to object forces a reference comparison, so assigning the
				// same instance again neither validates nor raises a modification.
				if (((object)_protocol) != ((object)value))
				{
					// A null protocol throws here before the field changes, so the previous
					// protocol stays in place.
					CheckProtocol(value);
					_protocol = value;
					RaiseModified();
				}
			}
		}

		/// <summary>
		/// -1 means there is no stored protocol id, which turns off the lazy load in the getter.
		/// </summary>
		private int _idProtocol = -1;

		public ValueTemplate ValueTemplate
		{
			get
			{
				if (_valueTemplate == null && _idValueTemplate != -1 && _communicator != null)
				{
					_valueTemplate = _communicator.GetValueTemplate(_idValueTemplate);
				}
				return _valueTemplate;
			}
		}

		private int _idValueTemplate = -1;

		public ValueDataType DataType
		{
			get
			{
				// The type is resolved from the template's type name and then cached. While the
				// result is Unknown, the lookup runs again on every get, so it can still succeed
				// once the template loads. For example, a template type named SmallString gives
				// SmallText, and later gets return that without reading the template.
				if (_dataType == ValueDataType.Unknown &&
					ValueTemplate != null &&
					ValueTemplate.ValueType != null &&
					ValueTemplate.ValueType.Name != null)
				{
					switch (ValueTemplate.ValueType.Name)
					{
						case "Numeric":
							_dataType = ValueDataType.Numeric;
							break;
						case "SmallString":
							_dataType = ValueDataType.SmallText;
							break;
						case "LargeString":
							_dataType = ValueDataType.LargeText;
							break;
                        case "File":
                            _dataType = ValueDataType.File;
                            break;
                        case "ProtocolLink":
                            _dataType = ValueDataType.ProtocolLink;
                            break;
                        // Any other name falls here, including a known name in different letter
                        // case, since the string switch compares exactly.
                        default:
							_dataType = ValueDataType.Unknown;
							break;
					}
				}
				return _dataType;
			}
		}

		public DataCollection Data
		{
			get
			{
				return _data;
			}
		}

		DatabaseCommunicator ICommunicatorOwner.Communicator
		{
			get
			{
				return _communicator;
			}
		}

		/// <summary>
		/// Used for values read from storage: the ids resolve lazily through the communicator, and
		/// the rows become the data items.
		/// </summary>
		internal Value(int idProtocol, int idValueTemplate, List<ValueInfo> valuesItself, DatabaseCommunicator communicator)
		{
			_idProtocol = idProtocol;

			_idValueTemplate = idValueTemplate;

			_communicator = communicator;

			_data = new DataCollection(this, valuesItself);
			_data.ItemChanging += Data_ItemChanging;
			_data.ItemModified += Data_ItemModified;

			// ResetModified runs here instead of the RaiseModified that the public constructors
			// use, and only after the data and its handlers are set up.
			ResetModified();
		}

		public Value(ValueTemplate valueTemplate)
		{
			_valueTemplate = valueTemplate;
			_idValueTemplate = valueTemplate.Id;

			_data = new DataCollection(this);
			_data.ItemChanging += Data_ItemChanging;
			_data.ItemModified += Data_ItemModified;

			RaiseModified();
		}

		public Value(ValueTemplate valueTemplate, string value)
		{
			_valueTemplate = valueTemplate;
			_idValueTemplate = valueTemplate.Id;

			_data = new DataCollection(this);
			// The initial Add runs before the handlers are attached, so anything the collection
			// raises for it does not reach this Value; RaiseModified is then called once for the
			// new object.
			_data.Add(value);
			_data.ItemChanging += Data_ItemChanging;
			_data.ItemModified += Data_ItemModified;

			RaiseModified();
		}

		public Value(ValueTemplate valueTemplate, IEnumerable<string> values)
		{
			_valueTemplate = valueTemplate;
			_idValueTemplate = valueTemplate.Id;

			_data = new DataCollection(this);
			foreach (string val in values)
			{
				_data.Add(val);
			}
			_data.ItemChanging += Data_ItemChanging;
			_data.ItemModified += Data_ItemModified;

			RaiseModified();
		}

		public Value(ValueTemplate valueTemplate, double value)
		{
			_valueTemplate = valueTemplate;
			_idValueTemplate = valueTemplate.Id;

			_data = new DataCollection(this);
			_data.Add(value);
            _data.ItemChanging += Data_ItemChanging;
			_data.ItemModified += Data_ItemModified;

			RaiseModified();
		}

		public Value(ValueTemplate valueTemplate, IEnumerable<double> values)
		{
			_valueTemplate = valueTemplate;
			_idValueTemplate = valueTemplate.Id;

			_data = new DataCollection(this);
			foreach (double val in values)
			{
				_data.Add(val);
			}
			_data.ItemChanging += Data_ItemChanging;
			_data.ItemModified += Data_ItemModified;

			RaiseModified();
		}

		public Value(ValueTemplate valueTemplate, File value)
		{
			_valueTemplate = valueTemplate;
			_idValueTemplate = valueTemplate.Id;

			_data = new DataCollection(this);
			_data.Add(value);
			_data.ItemChanging += Data_ItemChanging;
			_data.ItemModified += Data_ItemModified;

			RaiseModified();
		}

        public Value(ValueTemplate valueTemplate, IEnumerable< File> values)
        {
            _valueTemplate = valueTemplate;
            _idValueTemplate = valueTemplate.Id;

            _data = new DataCollection(this);
            foreach ( File val in values)
            {
                _data.Add(val);
            }
            _data.ItemChanging += Data_ItemChanging;
            _data.ItemModified += Data_ItemModified;

            RaiseModified();
        }

        public Value(ValueTemplate valueTemplate, Protocol value)
        {
            _valueTemplate = valueTemplate;
            _idValueTemplate = valueTemplate.Id;

            _data = new DataCollection(this);
            // Only the protocol's Id is stored. GetProtocolLink reads it back from the first item
            // as a double and looks the protocol up again.
            _data.Add(value.Id);
            _data.ItemChanging += Data_ItemChanging;
            _data.ItemModified += Data_ItemModified;

            RaiseModified();
        }

		/// <summary>
		/// The communicator is passed on to the data collection as well, so both use the same one.
		/// ValueCollection calls this whenever a value joins it.
		/// </summary>
		internal void SetCommunicator(DatabaseCommunicator communicator)
		{
			_communicator = communicator;
			if (_data != null)
			{
				_data.SetCommunicator(communicator);
			}
		}

		public double GetDouble()
		{
			return ((double)_data[0]);
		}

		public int GetInt32()
		{
			// Numbers are held as double, and the cast truncates toward zero, so 3.7 gives 3 and
			// -3.7 gives -3.
			return ((Int32)(double)_data[0]);
		}

		#region GetString

		public string GetString()
		{
			return ((string)_data[0]);
		}

		#endregion

		#region GetFile

		public File GetFile()
		{
			return ((File)_data[0]);
		}

		#endregion

        #region GetProtocol

        /// <summary>
        /// Needs a communicator for the lookup; a Value built by a public constructor only gets one
        /// through SetCommunicator.
        /// </summary>
        public Protocol GetProtocolLink()
        {
            var id = (int)(double)_data[0];
            return _communicator.GetProtocol(id);
        }
        #endregion

		void Data_ItemModified(object sender, EventArgs e)
		{
			RaiseModified();
		}

		void Data_ItemChanging(object sender, PropertyChangeCancelEventArgs e)
		{
			// The prefix shows where a change came from: a change named Text in the data reaches
			// this Value's handlers as Value.Text.
			e.PropertyName = "Value." + e.PropertyName;
			InvokeChanging(e);
		}

		/// <summary>
		/// Throws MandatoryPropertyNullException naming the Protocol property when given null, and
		/// does nothing otherwise.
		/// </summary>
		static internal void CheckProtocol(Protocol protocol)
		{
			if (protocol == null)
			{
				throw new MandatoryPropertyNullException(typeof(Value), "Protocol");
			}
		}

		public override string ToString()
		{
			// Gives the template name followed by the protocol in brackets, such as Weight [P1].
			// Reading both properties may trigger the lazy loads above.
			string res = string.Empty;
			if (ValueTemplate != null)
			{
				res += ValueTemplate.Name;
			}
			if (Protocol != null)
			{
				res += " [" + Protocol + "]";
			}
			return res;
		}
    }
}
