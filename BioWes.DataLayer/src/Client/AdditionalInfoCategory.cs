namespace BioWes.DataLayer.Client
{
	/// <summary>
	/// Additional info category
	/// </summary>
	public class AdditionalInfoCategory
	{
		/// <summary>
		/// -1 means no database row; the category is only built internally with a loaded id and
		/// name.
		/// </summary>
		private int _id = -1;
		private string _name;

		internal int Id
		{
			get { return _id; }
		}
		/// <summary>
		/// Name of the category
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		internal AdditionalInfoCategory(int id, string name)
		{
			_id = id;
			_name = name;
		}
	}
}
