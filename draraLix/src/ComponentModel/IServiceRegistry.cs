using System;
using System.ComponentModel.Design;

namespace draraLix.ComponentModel
{
	/// <summary>
	/// Provides an extended version of the <see cref="IServiceProvider"/> interface that offers
	/// registration of services.
	/// </summary>
	/// <remarks>
	/// This interface is useful for abstracting storing and persisting a dependency injection-like class.  The
	/// <see cref="IServiceProvider.GetService"/> method is useful for just getting a reference to a service,
	/// which is the first half of this interface.  The second half of this interface (<see cref="RegisterService"/>)
	/// is for declaring that a service exists and is available.
	/// </remarks>
	public interface IServiceRegistry : IServiceProvider
	{
		/// <summary>
		/// Registers the specified type as a service.  If another object already has the
		/// specified service, its entry is replaced with the new service information.
		/// </summary>
		/// <param name="type">The <see cref="Type">Type</see> of the <paramref name="service">service</paramref>.</param>
		/// <param name="service">A the object instance which implements the service.</param>
		void RegisterService(Type type, object service);

		/// <summary>
		/// Unregisters the specified service type from the service container.
		/// </summary>
		/// <param name="type">The type of the service to remove.</param>
		void UnregisterService(Type type);
	}
}
