namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Kind of a <see cref="File"/>.
    /// </summary>
    public class FileKind
    {
        /// <summary>
        /// Database key. It has no default, so an instance always carries the id it was built with.
        /// </summary>
        private int _id;
        private string _name;

        internal int Id
        {
            get { return _id; }
        }

        /// <summary>
        /// File kind.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        // database constructor
        internal FileKind(int id, string name)
        {
            _id = id;
            _name = name;
        }
    }
}
