using System;

namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Type of a <see cref="File"/>.
    /// </summary>
    public class FileType : ICommunicatorOwner
    {
        /// <summary>
        /// Extension reported by the Unknown type; also returned by ToString.
        /// </summary>
        internal const string UnknownExtension = "unknown";

        private int _id = -1;
        private short _idFileKind = -1;
        private FileKind _fileKind;
        private string _extension;
        private string _mimeType;
        private static FileType _unknown;

        private DatabaseCommunicator _communicator;

        internal int Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Kind of the file.
        /// </summary>
        public FileKind FileKind
        {
            get
            {
                // Loaded lazily and cached; it needs both a valid kind id and a communicator.
                if (_fileKind == null && _idFileKind != -1 && _communicator != null)
                {
                    _fileKind = _communicator.GetFileKind(_idFileKind);
                }
                return _fileKind;
            }
        }

        /// <summary>
        /// Standard extension for the file type.
        /// </summary>
        public string Extension
        {
            get { return _extension; }
        }

        /// <summary>
        /// Mime-type associated with this file type.
        /// </summary>
        public string MimeType
        {
            get { return _mimeType; }
        }

        /// <summary>
        /// Returns <see cref="FileType" /> unknown. Not stored in a database.
        /// </summary>
        public static FileType Unknown
        {
            get 
            {
                if (_unknown == null)
                    _unknown = new FileType(-1, 1, UnknownExtension, string.Empty, null);
                return _unknown;
            }
        }

        DatabaseCommunicator ICommunicatorOwner.Communicator
        {
            get { return _communicator; }
        }


        // database constructor
        internal FileType(int id, short idFileKind, string extension, string mimeType, DatabaseCommunicator communicator)
        {
            _id = id;
            _idFileKind = idFileKind;
            _extension = extension;
            _mimeType = mimeType;
            _communicator = communicator;
        }


        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return _extension;
        }
    }
}
