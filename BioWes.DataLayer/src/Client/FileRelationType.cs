namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Kind of relation between two files, such as extension or replacement.
    /// </summary>
    public class FileRelationType
    {
        /// <summary>
        /// Stored as short so it matches the short relation-type id held by FileRelation.
        /// </summary>
        short _id;
        string _name;

        internal short Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Name of the relation type.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }


        // database constructor
        internal FileRelationType(short id, string name)
        {
            _id = id;
            _name = name;
        }
    }
}
