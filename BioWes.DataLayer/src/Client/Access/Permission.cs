namespace BioWes.DataLayer.Client.Access
{
    /// <summary>
    /// Original comments are in T1_RES_ROLE_AREA by Code 'Value' property comments.
    /// </summary>
    public enum Permission
    {
        /// <summary>
        /// Declaration order gives None 0 and L1 to L8 the values 1 to 8.
        /// </summary>
        None,
        L1,
        L2,
        L3,
        L4,
        L5,
        L6,
        L7,
        L8,
        // The names the storage and its connection check with; their numbers are the levels of
        // SYS_ACCESS_PERMISSION_LEVELS: list and read a public object's head, download, replicate.
        N0 = None,
        Read = L1,
        ReadDownload = L6,
        ReadReplication = L8
    }
}
