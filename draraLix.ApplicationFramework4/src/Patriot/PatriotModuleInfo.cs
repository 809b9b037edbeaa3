using System.Collections.Generic;
using draraLix.ApplicationFramework4.Modules;
using draraLix.Data.Common;
using draraLix.Security.Cryptography;

namespace draraLix.ApplicationFramework4.Patriot
{
    /// <summary>
    /// This class holds the module attributes that are read from the database.
    /// </summary>
    internal sealed class PatriotModuleInfo : IModuleInfo
    {
        #region Fields

        private short _id;
        private short _stateId;
        private string _title;
        private string _version;
        private DatabaseInfo _databaseInfo;
        private DatabaseSetup _databaseSetup;
        private ICollection<UserType> _userTypes;
        private ICollection<AccessUserTypeToForm> _formAccessForUserTypes;
        /// <summary>
        /// Access lists are null until they are assigned.
        /// </summary>
        private ICollection<AccessUserToForm> _formAccessForUsers;

        #endregion

        #region IModuleInfo Properties

        /// <summary>
        /// The form id (key) that is unique to that form.
        /// </summary>
        public short Id
        {
            get { return _id; }
        }

        /// <summary>
        /// The reference id of the form state.
        /// </summary>
        public short StateId
        {
            get { return _stateId; }
            internal set { _stateId = value; }
        }

        /// <summary>
        /// The title of the form.
        /// </summary>
        public string Title
        {
            get { return _title; }
            internal set { _title = value; }
        }

        /// <summary>
        /// The version description of the form.
        /// </summary>
        public string Version
        {
            get { return _version; }
            internal set { _version = value; }
        }

        /// <summary>
        /// A copy of the database connectivity information on how the database was located.
        /// </summary>
        public DatabaseInfo DatabaseInfo 
        { 
            get { return _databaseInfo; }
            set { _databaseInfo = value; }
        }

        /// <summary>
        /// Connection information to the database where the form is stored.
        /// </summary>
        public DatabaseSetup DatabaseSetup
        {
            get
            {
                return _databaseSetup;
            }

            set
            {
                _databaseSetup = value;
            }
        }

        /// <summary>
        /// A collection of user types associated with the form.
        /// </summary>
        public ICollection<UserType> UserTypes
        {
            get
            {
                return _userTypes;
            }

            internal set
            {
                _userTypes = value;
            }
        }

        /// <summary>
        /// A collection user types and allowed access rights attached to the form.
        /// </summary>
        public ICollection<AccessUserTypeToForm> FormAccessForUserTypes
        {
            get { return _formAccessForUserTypes; }
            internal set { _formAccessForUserTypes = value; }
        }

        /// <summary>
        /// A collection of users with access rights associated with the form.
        /// </summary>
        public ICollection<AccessUserToForm> FormAccessForUsers
        {
            get { return _formAccessForUsers; }
            internal set { _formAccessForUsers = value; }
        }

        /// <summary>
        /// Set while the modules are read; only modules with this flag set are loaded by the
        /// locator.
        /// </summary>
        internal bool IsAllowed { get; set; }

        #endregion

        internal PatriotModuleInfo(int id) 
        {
            // The id is narrowed to short, so values outside -32768..32767 wrap; 40000 becomes
            // -25536.
            _id = (short)id;
            // The start mode defaults to start on request until a loaded value replaces it.
            _startMode = draraLix.ApplicationFramework4.Modules.StartMode.StartOnRequest;
        }

        private string _activatorClass;
        private string _name;
        private StartMode _startMode;

        #region IModuleInfo Members
        public string ActivatorClass
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2116:AptcaMethodsShouldOnlyCallAptcaMethods", Justification = "No sensitive information")] 
            get { return _activatorClass; }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2116:AptcaMethodsShouldOnlyCallAptcaMethods", Justification = "No sensitive information")] 
            internal set { _activatorClass = value; }
        }

        public string Name
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2116:AptcaMethodsShouldOnlyCallAptcaMethods", Justification = "No sensitive information")]
            get { return _name; }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2116:AptcaMethodsShouldOnlyCallAptcaMethods", Justification = "No sensitive information")]
            internal set { _name = value; }
        }

        public StartMode StartMode
        {
            get { return _startMode; }

            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2116:AptcaMethodsShouldOnlyCallAptcaMethods", Justification = "No sensitive information")]
            internal set { _startMode = value; }
        }

        /// <summary>
        /// Every module of this type reports Abort, and it cannot be set.
        /// </summary>
        public ErrorControl ErrorControl
        {
            get { return ErrorControl.Abort; }
        }
        #endregion
    }
}
