using System.Data.Common;

namespace draraLix.Data.Common.Generators
{
	/// <summary>
	/// Определяет класс, позволяющий сгенерировать новое уникальное значение первичного
	/// ключа.
	/// </summary>
	public abstract class Generator
	{
		/// <summary>
		/// Stays null for generators made with the internal parameterless constructor.
		/// </summary>
		private DatabaseSetup _database;

		/// <summary>
		/// Генерирует новое значение первичного ключа.
		/// </summary>
		/// <param name="entity">
		/// Сущность, соответствующая таблице базы данных, указанной в атрибуте
		/// <see cref="GenerateAttribute.TableName"/>.
		/// </param>
		/// <param name="transaction">
		/// Транзакция, внутри которой необходимо выполнить данную операцию. Может быть <b>null</b>.
		/// </param>
		/// <returns>
		/// Сгенерированный объект. Конкретный тип которого, зависит от типа столбца, указанного
		/// в атрибуте <see cref="GenerateAttribute.Property"/>.
		/// </returns>
		public abstract object Generate(object entity, DbTransaction transaction);

		/// <summary>
		/// Only code in this assembly can create a generator that has no database.
		/// </summary>
		internal Generator()
		{
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="Generator"/>.
		/// </summary>
		protected Generator(DatabaseSetup database)
		{
			_database = database;
		}

		/// <summary>
		/// Генерирует новое значение первичного ключа.
		/// </summary>
		/// <param name="entity">
		/// Сущность, соответствующая таблице базы данных, указанной в атрибуте
		/// <see cref="GenerateAttribute.TableName"/>.
		/// </param>
		/// <returns>
		/// Сгенерированный объект. Конкретный тип которого, зависит от типа столбца, указанного
		/// в атрибуте <see cref="GenerateAttribute.Property"/>.
		/// </returns>
		public object Generate(object entity)
		{
			// Without a transaction, the subclass uses its own connection.
			return Generate(entity, null);
		}

		/// <summary>
		/// Получает объект <see cref="DatabaseSetup"/>, через который происходит подключение к базе
		/// данных.
		/// </summary>
		protected DatabaseSetup Database
		{
			get
			{
				return _database;
			}
		}
	}
}
