using System;

namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Class that desribes a value_type from the value_type_table from the database
    /// </summary>
    public class ValueType
    {
        #region Constants

        /// <summary>
        /// name value for little text (read text only)
        /// </summary>
        internal const string NameSimpleSmallText = "SmallString";
        /// <summary>
        /// name value for files
        /// </summary>
        internal const string NameFile = "File";
        /// <summary>
        /// name value for long text (read write text)
        /// </summary>
        internal const string NameSimpleLargeText = "LargeString";
        /// <summary>
        /// name value for numeric value with an unit
        /// </summary>
        internal const string NameSimpleNumber = "Numeric";
        /// <summary>
        /// name value for the special protocol link
        /// </summary>
        internal const string NameProtocolLink = "ProtocolLink";

        #endregion

        #region Fields

        private string _name;
        private string _typeFrom;
        private string _unit;
        private string _description;

        private short _id = -1;

        #endregion

        #region Properties

        internal short Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Returns the name of this ValueType, like 'SmallString', 'LargeString', '...'
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Converts from name to this meaning
        /// </summary>
        public Meaning Meaning
        {
            get
            {
                // Mapping is by exact, case-sensitive name.
                if (_name == NameFile)
                {
                    return Meaning.File;
                }
                if (_name == NameProtocolLink)
                {
                    return Meaning.ProtocolLink;
                }
                if (_name == NameSimpleSmallText)
                {
                    return Meaning.SmallText;
                }
                if (_name == NameSimpleLargeText)
                {
                    return Meaning.LargeText;
                }
                else
                {
                    // Any name not matched above, including null, maps to Numeric.
                    return Meaning.Numeric;
                }
            }
        }

        /// <summary>
        /// The .NET type this value is represented in ADO
        /// </summary>
        public string TypeFrom
        {
            get { return _typeFrom; }
        }

        /// <summary>
        /// Returns the unit of this ValueType like 'string', 'pfmol/l', etc.
        /// </summary>
        public string Unit
        {
            get { return _unit; }
        }

        /// <summary>
        /// A more detailed description of this ValueType
        /// </summary>
        public string Description
        {
            get { return _description; }
        }

        #endregion

        #region Contructors

        /// <summary>
        /// Instances are built only inside the data layer, from rows of the value type table.
        /// </summary>
        internal ValueType(short id, string name, string typeFrom, string unit, string description)
        {
            _id = id;
            _name = name;
            _typeFrom = typeFrom;
            _unit = unit;
            _description = description;
        }

        #endregion
    }
}
