/*
 * Holds one process-wide set of table-creation settings: the column style and the names of the
 * advisor and client columns.
 */
namespace De.Torderel.DALTEVO.Framework.RZ
{
	public class DataTableCreationStyle
	{
		/// <summary>
		/// The private constructor makes the instance property the only way to get an object.
		/// </summary>
		private DataTableCreationStyle()
		{

		}
		private static DataTableCreationStyle _instance;

		public static DataTableCreationStyle instance
		{
			get
			{
				if (_instance == null)
				{

					_instance = new DataTableCreationStyle();
				}
				return _instance;
			}
		}

		/// <summary>
		/// These fields are public and mutable, so a change is seen by every user of the shared
		/// instance.
		/// </summary>
		public DataTableColumnStyle dtColumnStyle = DataTableColumnStyle.USE_FIELDNAME;
		public string columnNameBerater = "Berater";
		public string columnNameMandant = "Mandant";
	}
}
