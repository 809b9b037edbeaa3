using System;

namespace draraLix.ComponentModel
{
    /// <summary>
    /// Provides a set of helper methods to simplify  <see cref="IServiceProvider"/> usage.
    /// </summary>
    public static class ServiceProviderExtensions
    {
        /// <summary>
        /// Gets the service object of type and cast it to T.
        /// </summary>
        /// <typeparam name="T">The type of the service object to get.</typeparam>
        /// <param name="serviceProvider">An <see cref="IServiceProvider"/> instance.</param>
        public static T GetService<T>(this IServiceProvider serviceProvider)
        {
            // If the service is missing and T is a value type, unboxing the null result throws;
            // for a reference type the result is null.
            return (T)serviceProvider.GetService(typeof(T));
        }

    }
}
