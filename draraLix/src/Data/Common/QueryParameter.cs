#region Usings

using System;
using System.Data;
using System.Data.Common;

#endregion

namespace draraLix.Data.Common
{
    /// <summary>
    /// This class represents a simple implementation fo the Parameter class which is created by default in commands
    /// provided by the ado.net abstract objects.
    /// </summary>
    public sealed class QueryParameter : DbParameter
    {
        #region Constructors

        /// <summary>
        /// The default constructor can be used when setting up SQL command and the Parameters collection property.
        /// </summary>
        public QueryParameter()
        {
        }

        /// <summary>
        /// This constructor is useful if you are only using the <see cref="QueryParameter.Value"/> property
        /// to determine the data type and size.
        /// </summary>
        /// <param name="parameterName">
        /// A <see cref="String"/> value representing the name of the parameter.
        /// Be aware that each database has its own way to identify a parameter by name.
        /// </param>
        /// <param name="value">
        /// The value to give the newly created QueryParameter object.
        /// </param>
        public QueryParameter(string parameterName, object value)
        {
            // The name is assigned to the field directly, so a leading "@" is kept, whereas the
            // ParameterName setter strips it. Setting Value here infers the DbType.
            _parameterName = parameterName;
            Value = value;
        }

        /// <summary>
        /// This constructor is useful if you are going to specify <see cref="QueryParameter.DbType"/> and
        /// <see cref="QueryParameter.Size"/> manually. The <see cref="QueryParameter.Value"/> property
        /// is still used to determine the actual value.
        /// </summary>
        /// <param name="parameterName">
        /// The name of the parameter.
        /// Be aware that each database has its own way to identify a parameter by name.
        /// </param>
        /// <param name="dbType">
        /// The DbType of the parameter set to the specified value.
        /// </param>
        /// <param name="value">
        /// The value to give the newly created QueryParameter object.
        /// </param>
        public QueryParameter(string parameterName, DbType dbType, object value)
        {
            _parameterName = parameterName;
            _dbType = dbType;
            // The value is written directly, so no type inference takes place and the given dbType
            // is kept.
            _value = value;
            IsValueSet = true;
        }

        /// <summary>
        /// This constructor can only be used to create an integer parameter.
        /// </summary>
        /// <param name="parameterName">
        /// The name of the parameter.
        /// Be aware that each database has its own way to identify a parameter by name.
        /// </param>
        /// <param name="value">
        /// The value to give the newly created QueryParameter object.  Integer only.
        /// </param>
        public QueryParameter(string parameterName, int value)
            : this(parameterName, DbType.Int32, value)
        {
        }

        /// <summary>
        /// This constructor can only be used to create a boolean parameter.
        /// </summary>
        /// <param name="parameterName">
        /// The name of the parameter.
        /// Be aware that each database has its own way to identify a parameter by name.
        /// </param>
        /// <param name="value">
        /// The value to give the newly created QueryParameter object.  Boolean only.
        /// </param>
        public QueryParameter(string parameterName, bool value)
            : this(parameterName, DbType.Boolean, value)
        {
        }

        /// <summary>
        /// This constructor can only be used to create a string parameter.
        /// </summary>
        /// <param name="parameterName">
        /// The name of the parameter.
        /// Be aware that each database has its own way to identify a parameter by name.
        /// </param>
        /// <param name="value">
        /// The value to give the newly created QueryParameter object. String only.
        /// </param>
        public QueryParameter(string parameterName, string value)
            : this(parameterName, DbType.String, value)
        {
        }

        /// <summary>
        /// This contructor can only be used to create a string parameter of max length <paramref name="size"/>.
        /// </summary>
        /// <param name="parameterName">
        /// The name of the parameter.
        /// Be aware that each database has its own way to identify a parameter by name.
        /// </param>
        /// <param name="value">
        /// The value that will be contained by this parameter.
        /// </param>
        /// <param name="size">
        /// The size of <paramref name="value"/>.
        /// </param>
        public QueryParameter(string parameterName, string value, int size)
            : this(parameterName, DbType.String, value)
        {
            // Size is set after the chained constructor runs, so it overrides the default of 0.
            _size = size;
        }

        /// <summary>
        /// This constructor is useful if you need to specify a type for <see cref="System.DBNull.Value"/>.
        /// </summary>
        /// <param name="parameterName">
        /// The name of the parameter.
        /// Be aware that each database has its own way to identify a parameter by name.
        /// </param>
        /// <param name="dbType">
        /// The DbType of the parameter (not part of value since we don't know the type
        /// of what we are going to put in db).
        /// </param>
        /// <param name="dbNull">
        /// The value to give to the newly created QueryParameter object which is System.DBNull.
        /// </param>
        public QueryParameter(string parameterName, DbType dbType, DBNull dbNull)
            : this(parameterName, dbType, (object)dbNull)
        {
        }

        #endregion

        #region Public Properties

        #region DbType

        ///<summary>
        ///Gets or sets the System.Data.DbType of the parameter.
        ///</summary>
        public override DbType DbType
        {
            get
            {
                // The sentinel (DbType)(-1) means no type is set, and String is reported in that
                // case.
                if(_dbType != (DbType) (-1))
                    return _dbType;
                else
                    return DbType.String;
            }
            set
            {
                _dbType = value;
                // An explicitly set type is copied to the target in CopyTo, while an inferred one
                // is not.
                this.IsDbTypeInferred = false;
            }
        }

        internal bool HasDbType
        {
            get { return _dbType != (DbType) (-1); }
        }

        internal bool IsString
        {
            get {
	            switch (this._dbType) {
		            case DbType.AnsiString:
		            // A parameter with no type yet counts as a string.
		            case (DbType)(-1):
		            case DbType.String:
		            case DbType.AnsiStringFixedLength:
		            case DbType.StringFixedLength:
			            return true;
		            default:
			            return false;
	            }
            }
        }

        #endregion

        #region Direction

        /// <summary>
        /// Gets or sets a value indicates whether the parameter is input only, output only, bidirectional, or a stored
        /// procedure return value parameter.
        /// </summary>
        /// <value>
        /// One of the <see cref="ParameterDirection"/> values.
        /// </value>
        public override ParameterDirection Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        internal bool IsDirectionSet
        {
            // Zero is not a member of ParameterDirection, so the default field value means no
            // direction was set.
            get { return _direction != default(ParameterDirection); }
        }

        internal bool IsInput
        {
            get
            {
	            switch (this._direction) {
		            // An unset direction counts as input.
		            case (ParameterDirection)0:
		            case ParameterDirection.Input:
		            case ParameterDirection.InputOutput:
			            return true;
		            default:
			            return false;
	            }
            }
        }

        #endregion

        #region IsNullable

        /// <summary>
        /// Gets or sets a value that indicates whether the parameter accepts null values.
        /// </summary>
        /// <value><c>True</c> indicates a null value can be used, <c>False</c> otherwise.</value>
        public override bool IsNullable
        {
            get { return _isNullable; }
            set { _isNullable = value; }
        }

        #endregion

        #region ParameterName

        ///<summary>
        ///Gets or sets a the name of the System.Data.Common.DbParameter.
        ///</summary>
        public override string ParameterName
        {
            get { return _parameterName; }
            set
            {
                // A leading "@" is removed, so "@id" is stored as "id". Each provider adds its own
                // prefix.
                if(value != null && value.StartsWith("@", StringComparison.Ordinal)) value = value.Substring(1);

                _parameterName = value;
            }
        }

        #endregion

        #region ResetDBType

        /// <summary>
        /// Resets the type associated with this <see cref="QueryParameter"/>.
        /// </summary>
        public override void ResetDbType()
        {
            // This restores the untyped sentinel, so the next Value assignment infers the type
            // again.
            _dbType = (DbType) (-1);
            this.IsDbTypeInferred = false;
        }

        #endregion

        #region Size

        ///<summary>
        ///Gets or sets the size of the parameter.
        ///</summary>
        public override int Size
        {
            get { return _size; }
            set { _size = value; }
        }

        #endregion

        #region SourceColumn

        /// <summary>
        /// Gets or sets the name of the source column mapped to the <see cref="DataSet"/>
        /// and used for loading or returning the <see cref="QueryParameter.Value"/>.
        /// </summary>
        /// <value>
        /// Always <see langword="null"/>.
        /// </value>
        /// <exception cref="NotSupportedException">
        /// SourceColumn property of QueryParameter is not settable.
        /// </exception>
        public override string SourceColumn
        {
            get { return null; }
            set { throw new NotSupportedException(); }
        }

        #endregion

        #region SourceColumnNullMapping

        /// <remarks>
        /// <para>
        /// Gets or sets whether the source column is nullable.
        /// This allows <see cref="DbCommandBuilder"/> to correctly generate Update statements
        /// for nullable columns.
        /// </para>
        /// </remarks>
        /// <exception cref="NotSupportedException">
        /// SourceColumnNullMapping property of QueryParameter is not settable.
        /// </exception>
        public override bool SourceColumnNullMapping
        {
            get { return false; }
            set { throw new NotSupportedException(); }
        }

        #endregion

        #region SourceVersion

        /// <remarks>
        /// <para>
        /// The DataRowVersion to use when loading <see cref="QueryParameter.Value"/>. 
        /// </para>
        /// </remarks>
        /// <exception cref="NotSupportedException">
        /// SourceVersion property of QueryParameter is not settable.
        /// </exception>
        public override DataRowVersion SourceVersion
        {
            get { return default(DataRowVersion); }
            set { throw new NotSupportedException(); }
        }

        #endregion

        #region Value

        ///<summary>
        ///Gets or sets the value for the parameter.
        ///</summary>
        public override object Value
        {
            get { return _value; }
            set
            {
                _value = value;
                // The type is inferred only while it is unset. An explicit or earlier inferred
                // type is not changed by later values.
                if (this._dbType == (DbType)(-1)) this.InferDbType();
                IsValueSet = true;
            }
        }

        internal bool IsNull
        {
            get {
                return (this._value == null) || (DBNull.Value.Equals(_value));
            }
        }

        internal bool IsValueSet { get; private set; }

        #endregion

        #region IsDbTypeInferred

        internal bool IsDbTypeInferred { get; private set; }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Using reflection, this method discovers a matching <see cref="DbType"/> for the
        /// type of value given.
        /// </summary>
        private void InferDbType()
        {
            // A null value is inferred as String.
            if(_value == null)
            {
                this.SetInferredType(DbType.String);
                return;
            }

            Type objType = _value.GetType();
            TypeCode objTypeCode = Type.GetTypeCode(objType);

            switch(objTypeCode)
            {
                case TypeCode.Boolean:
                    this.SetInferredType(DbType.Boolean);
                    break;

                case TypeCode.Byte:
                    this.SetInferredType(DbType.Byte);
                    break;

                case TypeCode.Char:
                    this.SetInferredType(DbType.String);
                    // A char is sent as a one-character string.
                    _size = 1;
                    break;

                case TypeCode.DateTime:
                    this.SetInferredType(DbType.DateTime);
                    break;

                case TypeCode.Decimal:
                    this.SetInferredType(DbType.Decimal);
                    break;

                case TypeCode.Double:
                    this.SetInferredType(DbType.Double);
                    break;

                case TypeCode.DBNull:
                    this.SetInferredType(DbType.String);
                    break;

                case TypeCode.Int16:
                    this.SetInferredType(DbType.Int16);
                    break;

                case TypeCode.Int32:
                    this.SetInferredType(DbType.Int32);
                    break;

                case TypeCode.Int64:
                    this.SetInferredType(DbType.Int64);
                    break;

                case TypeCode.Object:
                    // A char[] is converted to a string. Any other object type leaves the DbType
                    // unset.
                    if(objType == typeof (char[]))
                    {
                        this.SetInferredType(DbType.String);

                        char[] charValue = (char[]) _value;
                        _value = new string(charValue);
                    }
                    break;

                case TypeCode.SByte:
                    this.SetInferredType(DbType.SByte);
                    break;

                case TypeCode.Single:
                    this.SetInferredType(DbType.Single);
                    break;

                case TypeCode.String:
                    this.SetInferredType(DbType.String);
                    break;

                case TypeCode.UInt16:
                    this.SetInferredType(DbType.UInt16);
                    break;

                case TypeCode.UInt32:
                    this.SetInferredType(DbType.UInt32);
                    break;

                case TypeCode.UInt64:
                    this.SetInferredType(DbType.UInt64);
                    break;
            }
        }

        /// <summary>
        /// Sets the <see cref="QueryParameter.DbType"/> based on the assumptions made in <see cref="InferDbType"/>.
        /// </summary>
        /// <param name="dbType">The discovered DbType.</param>
        private void SetInferredType(DbType dbType)
        {
            _dbType = dbType;
            this.IsDbTypeInferred = true;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Copies this <see cref="QueryParameter"/> object to the given target.
        /// </summary>
        /// <param name="targetParameter">The target where this object will copy it's properties to.</param>
        public void CopyTo(System.Data.Common.DbParameter targetParameter)
        {
            targetParameter.ParameterName = _parameterName;
            // Only an explicit type is copied. An inferred type is left for the target provider to
            // infer from the value.
            if(_dbType != (DbType) (-1) && this.IsDbTypeInferred == false)
                targetParameter.DbType = _dbType;

            targetParameter.Value = _value;

            if(this.IsDirectionSet)
                targetParameter.Direction = _direction;
            // Size is always copied, including 0.
            targetParameter.Size = _size;
        }

        internal void ResetValue()
        {
            // An inferred type is cleared along with the value, but an explicit type survives.
            if (this.IsDbTypeInferred) this.ResetDbType();

            _value = null;
            this.IsValueSet = false;
        }

        internal void SetValueCoerce(object value)
        {
            // With no type set, a null becomes DBNull and goes through type inference. With a type
            // set, the value is stored as given, with a null stored as DBNull.
            if (_dbType == (DbType)(-1))
                Value = value ?? DBNull.Value;
            else
                _value = value ?? DBNull.Value;

            IsValueSet = true;
        }


        #endregion

        #region Fields

        /// <summary>
        /// The value -1 is the marker for "no DbType set", which is checked throughout the class.
        /// </summary>
        private DbType _dbType = (DbType) (-1);
        private ParameterDirection _direction;
        private bool _isNullable;
        private string _parameterName;
        private int _size;
        private object _value;

        #endregion
    }
}
