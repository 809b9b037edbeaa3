namespace draraLix.Data.Common
{
    /// <summary>
    /// Refines how password are stored for use in membership purposes.
    /// </summary>
    public enum PasswordFormat
    {
        /// <summary>
        /// Passwords are stored in the clear (that is, not encrypted or hashed).
        /// </summary>
        Clear = 0,

        /// <summary>
        /// Passwords are encrypted before they are stored in the data store and
        /// are decrypted when they are retrieved.
        /// </summary>
        Protected = 1
    }
}
