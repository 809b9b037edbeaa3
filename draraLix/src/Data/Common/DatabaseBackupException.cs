using System;
using System.Runtime.Serialization;

namespace draraLix.Data.Common
{
	/// <summary>
	/// Исключениене, возникающее при создании резервной копии базы данных.
	/// </summary>
	[Serializable()]
	public class DatabaseBackupException: Exception
	{
		#region Конструкторы

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="DatabaseBackupException"/>
		/// </summary>
		public DatabaseBackupException()
		{
		}
	
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="DatabaseBackupException"/>
		/// с указанным сообщением об ошибке.
		/// </summary>
		/// <param name="message">Сообщение об ошибке.</param>
		public DatabaseBackupException(string message) : base (message)
		{
		}
	
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="DatabaseBackupException"/>
		/// с указанным сообщением об ошибке и внутренним исключением.
		/// </summary>
		/// <param name="message">Сообщение об ошибке.</param>
		/// <param name="innerException">Внутреннее исключение.</param>
		public DatabaseBackupException(string message, Exception innerException) : base(message, innerException)
		{
		}
		
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="DatabaseBackupException"/>
		/// с сериализованными данными.
		/// </summary>
		/// <param name="info">Параметры сериализации для данного экземпляра исключения.</param>
		/// <param name="context">Контекст сериализации и десериализации для данного экземпляра исключения.</param>
		protected DatabaseBackupException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
		
		#endregion
	}
}
