namespace BioWes.DataLayer.Client
{
    /// <summary>
    /// Reverse replication (child to parent) cannot be the primary ReplicationDirection,
    /// because some child objects can be replicated, other can be new and prepared for
    /// replication. Child objects specified how they should be replicated in terms of
    /// ReplicationDirection.
    /// </summary>
    public enum ReplicationDirection
    {
        /// <summary>
        /// Replication from client (source) to central (target)
        /// </summary>
        FromLocalToSuperior,
        /// <summary>
        /// Replication from central (source) to client (target)
        /// </summary>
        FromSuperiorToLocal
    }    
}
