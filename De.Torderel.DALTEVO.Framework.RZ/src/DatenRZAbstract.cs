/*
 * Declares the exception type for this data exchange and an abstract base that holds the shared
 * state of one exchange run: advisor, client, billing month, month and year, table names and
 * prefixes, folders, timestamp, and the configuration and database helpers. Subclasses implement
 * the workflow: building a query XML file, importing returned bytes or a DataSet through the
 * SaveData overloads, removing old data and checking the returned orders. The base class does no
 * I/O itself. Callers set its properties, and the abstract steps then read that state.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data;
using System.Runtime.Serialization;
using System.Text;

using De.Torderel.DALTEVO.Framework.Utils;

namespace De.Torderel.DALTEVO.Framework.RZ
{
	/// <summary>
	/// The attribute and the protected serialization constructor together follow the .NET Framework
	/// pattern that lets this exception be serialized.
	/// </summary>
	[Serializable]
	public class DatenRZException : Exception
	{
		public DatenRZException() : base() { }

		public DatenRZException(string msg) : base(msg) { }

		public DatenRZException(string msg, Exception ex) : base(msg, ex) { }

		protected DatenRZException(SerializationInfo si, StreamingContext sc) : base(si, sc) { }
	}
	/// <summary>
	/// Klasse für Klassen, die die Schnittstellen DWOnline und DWOffline benutzen.
	/// </summary>
	public abstract class DatenRZAbstract
	{
		/// <summary>
		/// Unlike the other separators this one is static but not const, so it can be reassigned at
		/// runtime, and the change then applies to every instance and subclass.
		/// </summary>
		protected static char _chFirstSep = '?';
		protected const char _chSecondSep = 'ú';
		protected const char _chThirdSep = 'ÿ';

		protected const char _chZusatzZeichen = 'ý';

		private ConfigDBNet _myConfig;
		private DBFunctions _myDB;
		protected SqlDataAdapter _sdAdapter;
		protected DataSet _dsData;

		private RzFolderMgr _rzFldMgr;

		/// <summary>
		/// Defaults to 30 when no caller sets DaysToKeep.
		/// </summary>
		private int _iDaysToKeep = 30;

		private string _strBerater;
		private string _strMandant;
		private string _strAbrechnungsmonat;
		private string _strDBScheme;
		private int _iIndex;
		private string _strTableName;
		private string[] _strTableNames;
		private string _strTablePrefix;
		private string _strTableNameKZF;
		private string _strTablePrefixKZF;
		private string _strTimestamp;

		private int _iMonth;
		private int _iYear;

		private string _templateDir;
		private string _dataRootDir;

		private string _queryXmlFileName;

		/// <summary>
		/// Pairs a column name with a flag marking the column as required. As a struct it is copied
		/// by value, so changing a copy leaves the original untouched.
		/// </summary>
		protected struct Spalten
		{
			public string strColName;
			public bool bNeccessary;
		}
		/// <summary>
		/// Created once per instance. The .NET Framework supplies code page 1252 without any extra
		/// provider registration.
		/// </summary>
		protected Encoding _encWin1252 = Encoding.GetEncoding("windows-1252");


		/// <summary>
		/// Returns the same character as _chThirdSep, but is static, so callers can use it without
		/// an instance.
		/// </summary>
		public static char MALISep
		{
			get { return _chThirdSep; }
		}

		public ConfigDBNet MyConfig
		{
			get { return _myConfig; }
			set { _myConfig = value; }
		}
		public DBFunctions MyDB
		{
			get { return _myDB; }
			set { _myDB = value; }
		}
		public RzFolderMgr RzFldMgr
		{
			get { return _rzFldMgr; }
			set { _rzFldMgr = value; }
		}

		public int DaysToKeep
		{
			get { return _iDaysToKeep; }
			set { _iDaysToKeep = value; }
		}

		public string Berater
		{
			get { return _strBerater; }
			set { _strBerater = value; }
		}
		public string Mandant
		{
			get { return _strMandant; }
			set { _strMandant = value; }
		}
		public string Abrechnungsmonat
		{
			get { return _strAbrechnungsmonat; }
			set { _strAbrechnungsmonat = value; }
		}
		protected string DBScheme
		{
			get { return _strDBScheme; }
			set { _strDBScheme = value; }
		}
		public int Index
		{
			get { return _iIndex; }
			set { _iIndex = value; }
		}
		public string TableName
		{
			get { return _strTableName; }
			set { _strTableName = value; }
		}
		public string[] TableNames
		{
			get { return _strTableNames; }
			set { _strTableNames = value; }
		}
		protected string TablePrefix
		{
			get { return _strTablePrefix; }
			set { _strTablePrefix = value; }
		}
		public string TableNameKZF
		{
			get { return _strTableNameKZF; }
			set { _strTableNameKZF = value; }
		}
		protected string TablePrefixKZF
		{
			get { return _strTablePrefixKZF; }
			set { _strTablePrefixKZF = value; }
		}
		public string Timestamp
		{
			get { return _strTimestamp; }
			set { _strTimestamp = value; }
		}
		/// <summary>
		/// Month and Year are stored separately from the Abrechnungsmonat string, and nothing here
		/// keeps them consistent.
		/// </summary>
		public int Month { get => _iMonth; set => _iMonth = value; }
		public int Year { get => _iYear; set => _iYear = value; }
		protected string TemplateDir { get => _templateDir; set => _templateDir = value; }
		protected string DataRootDir { get => _dataRootDir; set => _dataRootDir = value; }
		protected string QueryXmlFileName { get => _queryXmlFileName; set => _queryXmlFileName = value; }

		/// <summary>
		/// Ausführung der Abfrage.
		/// Alle Daten einlesen aus den angegebenen Tabellen.
		/// </summary>
		/// <param name="strBerater">Beraternummer</param>
		/// <param name="strMandant">Mandantennummer</param>
		/// <param name="strQueryFile">Name der QueryXML-Datei</param>
		[Obsolete("Use Method GenerateQueryXMLFile")]
		public abstract Result GetData(String strBerater,
			String[] strMandant,
			out String strQueryFile,
			int iAbrechnungsMonatVon,
			Boolean bCurrentYearVon,
			int iAbrechnungsMonatBis,
			Boolean bCurrentYearBis,
			Boolean bSubsequentCalculation,
			Boolean bDeleteResponseFileAfterImport);

		/// <summary>
		/// strQueryFile is an out parameter, so every implementation must assign it on every return
		/// path, including failures.
		/// </summary>
		public abstract Result GenerateQueryXMLFile(String strBerater,
			String[] strMandant,
			out String strQueryFile,
			int iAbrechnungsMonatVon,
			Boolean bCurrentYearVon,
			int iAbrechnungsMonatBis,
			Boolean bCurrentYearBis,
			Boolean bSubsequentCalculation,
			Boolean bDeleteResponseFileAfterImport);

		/// <summary>
		/// Daten aus externem (von Rechenzentrum gesendeter) Datei einlesen
		/// </summary>
		/// <param name="rawData">gesendete Daten in byte[]</param>
		public abstract Result SaveData(byte[] rawData);

		/// <summary>
		/// Import the data into the table (LODAS)
		/// </summary>
		public abstract Result SaveData(byte[] rawData, Boolean bDeleteTable);

		/// <summary>
		/// Some applications has a seperator with a length of one charcter
		/// </summary>
		public abstract Result SaveData(byte[] rawData, Boolean bDeleteTable, Boolean bUseBUH1Separator);

		/// <summary>
		/// Takes data that already sits in a DataSet instead of raw bytes, so no separator handling
		/// applies at this entry point.
		/// </summary>
		public abstract Result SaveData(DataSet dsData);

		protected abstract void DeleteOldData();

		/// <summary>
		/// currentQueryXml is an out parameter and must be assigned before returning, even when the
		/// Result reports an error.
		/// </summary>
		protected abstract Result CreateCurrentQueryXmlFile(out String currentQueryXml, int iCount);
		protected abstract Result CreateWorkingDirectory(String currentRequestResponseDir);

		/// <summary>
		/// Takes no arguments, so it works only from the state that earlier calls and property
		/// setters left on the instance.
		/// </summary>
		public abstract Result CheckNumberOfReceivedOrders();
	}
}
