/*
 * Models a file category with an id, a replication flag, a name and a file interface that is
 * loaded only when first read. Categories built by the database constructor keep a communicator
 * and use it to fetch the FileInterface by id. Default and Layout are built-in categories made on
 * first access through the private constructor, which leaves the communicator null.
 */
namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Category of a <see cref="File"/>.
    /// </summary>
    public class FileCategory : ICommunicatorOwner
    {
        /// <summary>
        /// Ids shared by the built-in categories and the CategoryIds enum, so the enum values and
        /// the constants cannot drift apart.
        /// </summary>
        internal const int IdData = 1;
        internal const int IdXsd = 2;

        internal enum CategoryIds { Data = IdData, Xsd = IdXsd }

        /// <summary>
        /// Cached built-in instances; each stays null until its property is first read.
        /// </summary>
        private static FileCategory _default;
        private static FileCategory _layout;
        private int _id;
        /// <summary>
        /// -1 means no interface id is known, and the FileInterface getter then never queries the
        /// communicator.
        /// </summary>
        int _idFileInterface = -1;
        FileInterface _fileInterface;
        short _replicated;
        string _name;
        DatabaseCommunicator _communicator;

        /// <summary>
        /// Returns default <see cref="FileCategory"/>. Not stored in a database.
        /// </summary>
        public static FileCategory Default
        {
            get
            {
                if (_default == null)
                {
                    // The interface id is 0 rather than -1, but with no communicator the
                    // FileInterface getter still returns null for this category.
                    _default = new FileCategory(IdData, 0, 0, "Default File");
                }
                return _default;
            }
        }

        /// <summary>
        /// Returns layout <see cref="FileCategory"/>. Not stored in a database.
        /// </summary>
        public static FileCategory Layout
        {
            get
            {
                if (_layout == null)
                {
                    _layout = new FileCategory(IdXsd, 0, 0, "Xml Layout");
                }
                return _layout;
            }
        }

        internal int Id
        {
            get { return _id; }
        }

        /// <summary>
        /// File interface.
        /// </summary>
        public FileInterface FileInterface
        {
            get
            {
                // All three conditions must hold before the load. If GetFileInterface returns
                // null, the field stays null and the next read queries again.
                if (_fileInterface == null && _idFileInterface != -1 && _communicator != null)
                {
                    _fileInterface = _communicator.GetFileInterface(_idFileInterface);
                }
                return _fileInterface;
            }
        }

        /// <summary>
        /// Replication flag.
        /// </summary>
        public short Replicated
        {
            get { return _replicated; }
        }

        /// <summary>
        /// File category.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        DatabaseCommunicator ICommunicatorOwner.Communicator
        {
            get { return _communicator; }
        }


        // database constructor
        internal FileCategory(int id, int idFileInterface, short replicated,
            string name, DatabaseCommunicator communicator)
        {
            _id = id;
            _idFileInterface = idFileInterface;
            _replicated = replicated;
            _name = name;
            _communicator = communicator;
        }

        // constructor for built-in categories
        private FileCategory(int id, int idFileInterface, short replicated, string name)
        {
            _id = id;
            _idFileInterface = idFileInterface;
            _replicated = replicated;
            _name = name;
        }
    }
}
