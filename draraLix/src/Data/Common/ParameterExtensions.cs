using System;
using System.Data.Common;

namespace draraLix.Data.Common
{
    /// <summary>
    /// Provides simple shortcut methods to add parameters to DbCommand objects.
    /// </summary>
    public static class ParameterExtensions
    {
        /// <summary>
        /// Adds a new parameter to the command's list of parameters.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This method can be used to setup parameters for INSERT, UPDATE and DELETE,
        /// where we want to use the value of any object for the database operations.
        /// A null value is stored as DBNull.
        /// </para>
        /// </remarks>
        /// <param name="command">
        /// The command that receives the parameter.
        /// </param>
        /// <param name="name">
        /// <para>
        /// The parameter name.
        /// Be aware that each database has its own way to identify a parameter by name.
        /// </para>
        /// </param>
        /// <param name="value">
        /// <para>
        /// The value for this parameter.
        /// </para>
        /// </param>
        public static void AddParameter(this DbCommand command, string name, object value) {
            // The parameter is created through the command, so it has the provider's own parameter
            // type.
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;

            // set value
            if (object.ReferenceEquals(value, null))
                parameter.Value = DBNull.Value;
            else
                parameter.Value = value;            
            
            // add parameter
            command.Parameters.Add(parameter);
        }
    }
}
