namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// File interface.
    /// </summary>
    public class FileInterface
    {
        /// <summary>
        /// -1 marks an interface that has not been stored. The database constructor always
        /// overwrites it.
        /// </summary>
        private int _id = -1;
        private string _name;
        private bool _isActive;
        private string _configuration;

        internal int Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Interface name.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Returns true if interface is active.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
        }

        /// <summary>
        /// Internal only; its format is interpreted elsewhere in the data layer.
        /// </summary>
        internal string Configuration
        {
            get { return _configuration; }
        }


        // database constructor
        internal FileInterface(int id, string name, bool isActive, string configuration)
        {
            _id = id;
            _name = name;
            _isActive = isActive;
            _configuration = configuration;
        }


        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // May return null when no name was loaded.
            return _name;
        }
    }
}
