/*
 * Models a link between two files and the type of that link. The database constructor stores only
 * ids and the communicator. FileA, FileB and RelationType each turn their id into an object on
 * first read and then cache it. The static checks throw MandatoryPropertyNullException, named
 * after the missing property, when a file or relation type is null.
 */
using System;

namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Relation between two files.
    /// </summary>
    /// <remarks>
    /// For instance, file A extends another B.
    /// </remarks>
    public class FileRelation : ICommunicatorOwner
    {
        private File _fileA;
        private File _fileB;
        private FileRelationType _relationType;
        /// <summary>
        /// -1 marks an id as absent, which stops the getters from loading; the database constructor
        /// overwrites all three.
        /// </summary>
        int _idFileA = -1;
        int _idFileB = -1;
        short _idRelationType = -1;

		/// <summary>
		/// Fixed relation type ids that callers can compare with a FileRelationType Id.
		/// </summary>
		internal const int RelationExtendsId = 1;
		internal const int RelationReplacesId = 2;

        DatabaseCommunicator _communicator;

        /// <summary>
        /// First file <see cref="File"/> in the relation.
        /// </summary>
        public File FileA
        {
            get
            {
                // The load happens once per instance. A null result from GetFile leaves the field
                // null, so a later read calls GetFile again.
                if (_fileA == null && _idFileA != -1 && _communicator != null)
                {
                    _fileA = _communicator.GetFile(_idFileA);
                }
                return _fileA;
            }
        }

        /// <summary>
        /// Second file (of type <see cref="File"/>) in the relation.
        /// </summary>
        public File FileB
        {
            get
            {
                if (_fileB == null && _idFileB != -1 && _communicator != null)
                {
                    _fileB = _communicator.GetFile(_idFileB);
                }
                return _fileB;
            }
        }

        /// <summary>
        /// Type of relation between the two files (<see cref="FileA"/> and
        /// <see cref="FileB"/>).
        /// </summary>
        public FileRelationType RelationType
        {
            get
            {
                // Uses the same lazy pattern as the file getters, keyed by the short relation type
                // id.
                if (_relationType == null && _idRelationType != -1 && _communicator != null)
                {
                    _relationType = _communicator.GetFileRelationType(_idRelationType);
                }
                return _relationType;
            }
        }

        DatabaseCommunicator ICommunicatorOwner.Communicator
        {
            get { return _communicator; }
        }


        // database constructor
        internal FileRelation(int idFileA, int idFileB, short idRelationType, DatabaseCommunicator communicator)
        {
            _idFileA = idFileA;
            _idFileB = idFileB;
            _idRelationType = idRelationType;
            _communicator = communicator;
        }

        /// <summary>
        /// For example, a null fileA gives an exception whose ObjectType is FileRelation and whose
        /// PropertyName is "FileA".
        /// </summary>
        internal static void CheckFileA(File fileA)
        {
            if (fileA == null)
                throw new MandatoryPropertyNullException(typeof(FileRelation), "FileA");
        }

        internal static void CheckFileB(File fileB)
        {
            if (fileB == null)
                throw new MandatoryPropertyNullException(typeof(FileRelation), "FileB");
        }

        internal static void CheckFileRelationType(FileRelationType relationType)
        {
            if (relationType == null)
                throw new MandatoryPropertyNullException(typeof(FileRelation), "RelationType");
        }
    }
}
