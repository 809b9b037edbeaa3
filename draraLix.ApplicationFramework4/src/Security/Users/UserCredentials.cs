using System;
using System.Text;

namespace draraLix.ApplicationFramework4.Security.Users {

    /// <summary>
    /// Calls the constructor of the struct to create a set of user account credentials.
    /// </summary>
    public struct UserCredentials {

        /// <summary>
        /// The user name portion.
        /// </summary>
        public readonly string UserName;

        /// <summary>
        /// The password portion.
        /// </summary>
        public readonly string Password;

        public UserCredentials(string userName,string password ) {
            UserName = userName;
            Password = password;
        }

        /// <summary>
        /// Creates a byte array containing the credentials in a safe serialized format.
        /// </summary>
        /// <returns>A byte array representing the serialized user name and password
        /// that can be safely transported over any kind of data channel.</returns>
        public byte[] Serialize() {
            // The extra byte is a zero separator. A new array is zero-filled, so that byte is
            // never written. Example: "ab" and "cd" give 5 bytes, laid out as a, b, 0, c, d.
            int length = Encoding.UTF8.GetByteCount(UserName) + Encoding.UTF8.GetByteCount(Password) + 1;
            byte[] buffer = new byte[length];
            // GetBytes returns the number of bytes written, which is also the offset of the
            // separator. Null UserName or Password makes the encoding calls throw.
            int index = Encoding.UTF8.GetBytes(UserName, 0, UserName.Length, buffer, 0);
            Encoding.UTF8.GetBytes(Password, 0, Password.Length, buffer, index + 1);
            return buffer;
        }

        /// <summary>
        /// Converts a serialized byte array into readable user credentials.
        /// </summary>
        /// <param name="bytes">
        /// The serialized form of the user credentials data.
        /// </param>
        /// <returns>
        /// User credentials containing the user name and password
        /// found in the serialized data.
        /// </returns>
        public static UserCredentials Deserialize(byte[] bytes) {
            // At least a separator and one more byte are required. For example, "a" followed by a
            // zero byte gives user "a" and an empty password.
            if (bytes == null || bytes.Length < 2)
                throw new FormatException();
            // The split uses the first zero byte. A user name containing U+0000 would be cut at
            // that point, while a password may contain it.
            int nullIndex = -1;
            for (int i = 0; i < bytes.Length; i++) {
                if (bytes[i] == 0) {
                    nullIndex = i;
                    break;
                }
            }
            if (nullIndex < 0)
                throw new FormatException();
            string username = Encoding.UTF8.GetString(bytes, 0, nullIndex);
            // The password is everything after the separator. If the separator is the last byte,
            // the length is 0 and the password is empty.
            string password = Encoding.UTF8.GetString(bytes, nullIndex + 1, bytes.Length-nullIndex-1);
            return new UserCredentials(username, password);
        }
    }
}
