/*
 * Turns one order's definition into request command strings and loads the returned data into a
 * typed DataTable. The order shares the RzOrderDefinition it is built with, and most of its
 * properties read and write straight through to that object. QueryCommandDALM and the I01 to I11
 * form in QueryCommand join their parts with RzDelimiter, while QueryCommandBPCN uses '#' and ','.
 * BuildResponseDataTable needs fields defined first; PopulateResponseDataTable builds the table
 * when it is missing and then imports through FvImportAdapter over a connection to RZFV.MDF in the
 * component's active data directory. PopulateRawData fetches the raw bytes the same way.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Linq;
using De.Torderel.DALTEVO.Framework.Utils;
#endregion
namespace De.Torderel.DALTEVO.Framework.RZ
{
    /// <summary>
    /// Die Klasse hällt alle nötigen Variablen um einen RzOrder zu identifizieren/Erzeugen bzw. Arbeiten zu können.
    /// Holds all variables to identify/create an RzOrder.
    /// Für genauere beschreibungen der Varaiblen auf die RZTabellen schauen im Paket "DALTEVOData".
    /// </summary>
    public class RzOrder
    {
        /// <summary>
        /// Key in FieldsByName that QueryCommandDALM skips, so this entry never adds a field code
        /// to the command.
        /// </summary>
        public const string _ABR_INTERVAL="_ABR_INTERVAL";
        /// <summary>
        /// A non-breaking space by default. It separates the parts of the DALM and I01 to I11
        /// commands and is the import delimiter for every basis info except BPCN and BPC2, so
        /// changing RzDelimiter changes both.
        /// </summary>
        private char _rzDelimiter = '\u00A0';
        /// <summary>
        /// BPCN and BPC2 responses are split on both '#' and '$'.
        /// </summary>
        private char _rzDelimiterBPCNFirst = '#';
        private char _rzDelimiterBPCNSecond = '$';
        /// <summary>
        /// These two are used only to build QueryCommandBPCN.
        /// </summary>
        private char _rzDelimiterRaute = '#';
        private char _rzDelimiterKomma = ',';
        private RzOrderDefinition _rzOrderDef = new RzOrderDefinition();
        /// <summary>
        /// Has no initial value, so it is null until assigned.
        /// </summary>
        private Dictionary<string, string> _customProperties;
        private DataTable _dtResponse;
        /// <summary>
        /// Null until PopulateRawData has run.
        /// </summary>
        private byte[] _rawData;

        public byte[] RawData
        {
            // Clone gives each caller its own copy, so changes to it never reach the stored bytes;
            // before PopulateRawData runs the getter throws NullReferenceException.
            get { return (byte[])_rawData.Clone(); }
        }

        /// <summary>
        /// Returns the response. Will return null if the table has not been built yet.
        /// </summary>
        public DataTable ResponseData
        {
            get { return _dtResponse; }
            set
            {
                _dtResponse = value;
            }
        }

        /// <summary>
        /// Collection of CustomProperties to be stored as CPCMART-Property CustomData
        /// inside CC-Folder element.
        /// </summary>
        /// <remarks>Returned Dictionary holds its own internal buffer. Ensure to
        /// call ICCFolder.SetCustomData after altering CustomProperties.</remarks>
        public Dictionary<string, string> CustomProperties
        {
            get { return _customProperties; }
            set { _customProperties = value; }
        }

        /// <summary>
        /// Delimiter between RZ-Cmd field/data combinations.
        /// </summary>
        public char RzDelimiter
        {
            get { return _rzDelimiter; }
            set { _rzDelimiter = value; }
        }

        public RzOrderDefinition Definition
        {
            get { return _rzOrderDef; }
        }
        public string Name
        {
            get { return _rzOrderDef.Name; }
        }
        public int? Client
        {
            set { _rzOrderDef.Client = value; }
            get { return _rzOrderDef.Client; }
        }
        public int? PersNr
        {
            get { return _rzOrderDef.PersNr; }
            set { _rzOrderDef.PersNr = value; }
        }
        public int? ClientBis
        {
            get { return _rzOrderDef.ClientBis; }
            set { _rzOrderDef.ClientBis = value; }
        }
        public int? Year
        {
            get { return _rzOrderDef.Year; }
            set { _rzOrderDef.Year = value; }
        }
        public int? Consultant
        {
            get { return _rzOrderDef.Consultant; }
            set { _rzOrderDef.Consultant = value; }
        }
        public string TimeStamp
        {
            get { return _rzOrderDef.TimeStamp; }
            set { _rzOrderDef.TimeStamp = value; }
        }
        /// <summary>
        /// Copied to FvImportAdapter.DeleteFileAfterImport by both PopulateResponseDataTable and
        /// PopulateRawData; false unless set.
        /// </summary>
        public bool DeleteResponseAfterImport
        {
            get;
            set;
        }
		
		public int? Id
        {
            get { return _rzOrderDef.Id; }
            set { _rzOrderDef.Id = value; }
        }

        public Dictionary<string, RzField> FieldsByName
        {
            get { return _rzOrderDef.FieldsByName; }
            set { _rzOrderDef.FieldsByName = value; }
        }

        public string FqResponseFilename
        {
            get { return _rzOrderDef.FqResponseFilename; }
            set { _rzOrderDef.FqResponseFilename = value; }
        }

        public string FqResponseDBKey
        {
            get { return _rzOrderDef.FqResponseDBKey; }
            set { _rzOrderDef.FqResponseDBKey = value; }
        }

        public bool SubsequentCalculation
        {
            get { return _rzOrderDef.SubsequentCalculation; }
            set { _rzOrderDef.SubsequentCalculation = value; }
        }

        public bool? MonthFromCurrentYear
        {
            get { return _rzOrderDef.MonthFromCurrentYear; }
            set { _rzOrderDef.MonthFromCurrentYear = value; }
        }
        public int? MonthFrom
        {
            get { return _rzOrderDef.MonthFrom; }
            set { _rzOrderDef.MonthFrom = value; }
        }
        public bool? MonthToCurrentYear
        {
            get { return _rzOrderDef.MonthToCurrentYear; }
            set { _rzOrderDef.MonthToCurrentYear = value; }
        }
        public int? MonthTo
        {
            get { return _rzOrderDef.MonthTo; }
            set { _rzOrderDef.MonthTo = value; }
        }
        public string Filter
        {
            get { return _rzOrderDef.Filter; }
            set { _rzOrderDef.Filter = value; }
        }

        public RzOrder(RzOrderDefinition rzOrderDef)
        {
            // Replaces the field's initial definition with the given one, which is shared rather
            // than copied.
            _rzOrderDef = rzOrderDef;
        }

        /// <summary>
        /// Builds a query command to be used with rz-api
        /// </summary>
        public string QueryCommandDALM
        {
            get
            {
                StringBuilder buf = new StringBuilder();
                // Layout: version, NBW=J or N, MON=..., each field code, then the filter, with
                // RzDelimiter after every part except the filter.
                buf.Append(_rzOrderDef.Version).Append(_rzDelimiter);

                buf.Append("NBW=").Append(_rzOrderDef.SubsequentCalculation ? "J" : "N").Append(_rzDelimiter);

		        // Version "VNR=0300" writes each month as two digits, or AM when it is null or 0,
		        // followed by AJ or VJ from its bool. For example, MonthFrom 3 with
		        // MonthFromCurrentYear true and MonthTo null with MonthToCurrentYear false gives
		        // MON=03AJ-AMVJ. Both bools are read with .Value, so a null one throws
		        // InvalidOperationException.
		        if ("VNR=0300".Equals(_rzOrderDef.Version))
		        {
		            buf
		                .Append(string.Format("MON={0}{1}-{2}{3}",
		                    _rzOrderDef.MonthFrom == null || _rzOrderDef.MonthFrom == 0 ? "AM" : string.Format("{0:00}", _rzOrderDef.MonthFrom),
		                    _rzOrderDef.MonthFromCurrentYear.Value ? "AJ" : "VJ",
		                    _rzOrderDef.MonthTo == null || _rzOrderDef.MonthTo == 0 ? "AM" : string.Format("{0:00}", _rzOrderDef.MonthTo),
		                    _rzOrderDef.MonthToCurrentYear.Value ? "AJ" : "VJ"));
		        }
		        else
		        {
		            // Other versions pad both months to six digits, so MonthFrom 42 and MonthTo 57
		            // give MON=000042-000057; a null month formats as empty.
		            buf.Append(string.Format("MON={0:000000}-{1:000000}", _rzOrderDef.MonthFrom, _rzOrderDef.MonthTo));
		        }
                buf.Append(_rzDelimiter);

                // Add field commandstring
                foreach (KeyValuePair<string, RzField> kvpField in _rzOrderDef.FieldsByName)
                {
                    if (kvpField.Key != _ABR_INTERVAL) // darmit abrechnungszeitrum eben nicht andere spalten ersetzt!
                        buf.Append(kvpField.Value.Code).Append(_rzDelimiter);
                }

                // Add filter-prperty
                buf.Append(this.Filter);
                // The filter ends the command with no delimiter after it; a null Filter adds
                // nothing.
                return buf.ToString();
            }
        }



        public string QueryCommandBPCN
        {
            get
            {
                // Both date parts use this value: "01", then the month in two digits and the year
                // in four, so MonthFrom 7 and Year 1234 give 01071234.
                string abd = string.Format("01{0:D2}{1:D4}",_rzOrderDef.MonthFrom, _rzOrderDef.Year); //02.2016
                StringBuilder buf = new StringBuilder();
                // The result is a leading space and '#', then consultant, client, PersNr, version
                // and the date value twice, joined by ',' and closed by '#'. For example,
                // Consultant 5, Client 7, PersNr 9 and Version V with the date above give "
                // #5,7,9,V,01071234,01071234#". A null value leaves an empty slot between commas.
                buf.Append(' ').Append(_rzDelimiterRaute);
                buf.Append(_rzOrderDef.Consultant).Append(_rzDelimiterKomma);
                buf.Append(_rzOrderDef.Client).Append(_rzDelimiterKomma);
                buf.Append(_rzOrderDef.PersNr).Append(_rzDelimiterKomma);

                buf.Append(_rzOrderDef.Version).Append(_rzDelimiterKomma);
                buf.Append(abd).Append(_rzDelimiterKomma);
                buf.Append(abd).Append(_rzDelimiterRaute);
                return buf.ToString();
            }
        }

        public string QueryCommand
        {
            get
            {
                StringBuilder buf = new StringBuilder();
                // Starts with the '³' character, then pairs each label I01 to I11 with its value,
                // with RzDelimiter after every part; I06 to I09 carry no value and are followed by
                // three delimiters each.
                char escape = '³';
                buf.Append(escape);

                buf.Append("I01").Append(_rzDelimiter);
                buf.Append(_rzOrderDef.Version).Append(_rzDelimiter);
                buf.Append("I02").Append(_rzDelimiter);
                buf.Append(_rzOrderDef.Client).Append(_rzDelimiter);
                buf.Append("I03").Append(_rzDelimiter);
                buf.Append(_rzOrderDef.ClientBis).Append(_rzDelimiter);
                buf.Append("I04").Append(_rzDelimiter);
                buf.Append(_rzOrderDef.MonthFrom).Append(_rzDelimiter);
                buf.Append("I05").Append(_rzDelimiter);
                buf.Append(_rzOrderDef.Year).Append(_rzDelimiter);
                buf.Append("I06").Append(_rzDelimiter);
                buf.Append(_rzDelimiter).Append(_rzDelimiter);
                buf.Append("I07").Append(_rzDelimiter);
                buf.Append(_rzDelimiter).Append(_rzDelimiter);
                buf.Append("I08").Append(_rzDelimiter);
                buf.Append(_rzDelimiter).Append(_rzDelimiter);
                buf.Append("I09").Append(_rzDelimiter);
                buf.Append(_rzDelimiter).Append(_rzDelimiter);
                buf.Append("I10").Append(_rzDelimiter);
                // I10 counts the months including both ends, so MonthFrom 3 and MonthTo 5 give 3;
                // if either month is null this throws InvalidOperationException.
                buf.Append(_rzOrderDef.MonthTo.Value - _rzOrderDef.MonthFrom.Value + 1).Append(_rzDelimiter);
                buf.Append("I11").Append(_rzDelimiter);
                buf.Append(_rzOrderDef.TimeStamp).Append(_rzDelimiter);

                return buf.ToString();
            }
        }

        /// <summary>
        /// Creates the empty response datatable with one column per order field.
        /// </summary>
        /// <param name="dtCreationStyle">Defines how the columns are named</param>
        /// <returns></returns>
        public bool BuildResponseDataTable(DataTableCreationStyle dtCreationStyle)
        {
            try
            {
                // Checks the precondition of at least one defined field through
                // HelperRoutines.ThrowExOnUnmatchedCondition; any exception raised here or below
                // is logged and turned into a false result.
                HelperRoutines.ThrowExOnUnmatchedCondition(_rzOrderDef.FieldsByName.Count > 0, "calling BuildReponseDataTable requires previously defined order fields");

                // The new table is assigned before columns are added. A failure midway, such as
                // two fields sharing a Kzf or Name so that Columns.Add throws
                // DuplicateNameException, leaves a partly built table in ResponseData while false
                // is returned.
                _dtResponse = new DataTable(Name);
                foreach (KeyValuePair<string, RzField> kvpField in _rzOrderDef.FieldsByName)
                {
                    // The creation style decides whether the column is named after Kzf or Name,
                    // while ClrType always sets the column's data type.
                    switch (dtCreationStyle.dtColumnStyle)
                    {
                        case DataTableColumnStyle.USE_KZF:
                            _dtResponse.Columns.Add(kvpField.Value.Kzf, kvpField.Value.ClrType);
                            break;
                        case DataTableColumnStyle.USE_FIELDNAME:
                            _dtResponse.Columns.Add(kvpField.Value.Name, kvpField.Value.ClrType);
                            break;
                        default:
                            HelperRoutines.ThrowExOnUnmatchedCondition(false, "BuildReponseDataTable : no process rule defined for DataTableColumnStyle : " + dtCreationStyle.dtColumnStyle.ToString());
                            break;
                    } // switch
                } // foreach
            }
            catch (Exception ex)
            {
                LoggingService.Log(
                         LogLevelEnum.Error,
                         "BuildReponseDataTable failed : " + ex.Message);
                return false;
            } // try-catch
            return true;
        }

        public bool PopulateResponseDataTable(string componentId, DataTableCreationStyle dtCreationStyle, string fqResponseDBKey,  string strBasisInfo)
        {
            bool bRet = true;
            try
            {
               if (_dtResponse == null)
                   BuildResponseDataTable(dtCreationStyle);
               // Rows already present mean the table was filled before, so the import is skipped;
               // to import again, ResponseData must be replaced or emptied first.
               if (_dtResponse.Rows.Count > 0)
               {
                   return true;
               }

               FvImportAdapter fvImp = new FvImportAdapter();
               fvImp.DeleteFileAfterImport = DeleteResponseAfterImport;

               char[] delimiters;
               // DALM and any unknown basis info split on RzDelimiter; BPCN and BPC2 split on '#'
               // and '$'.
               switch (strBasisInfo)
               {
                   case "DALM":
                       delimiters = new char[] { _rzDelimiter };
                       break;

                   case "BPCN":
                   case "BPC2":
                       delimiters = new char[] { _rzDelimiterBPCNFirst, _rzDelimiterBPCNSecond };
                       break;

                   default:
                       delimiters = new char[] { _rzDelimiter };
                       break;
               } // switch

               string dbMessage;
               // Opens the RZFV.MDF database in the current active data directory of the given
               // component.
               DBFunctions dbFuncs = new DBFunctions(global::System.IO.Path.Combine(new ConfigDBNet(new ConfigDBCompSpec(componentId, "Data", "1.0")).CurrentActiveDataDir,
                                                                                                                          "RZFV.MDF"), out dbMessage);

               // Import receives the table together with the order definition, the response key,
               // the column style and the chosen delimiters; a false result is raised as an error
               // and logged by the catch.
               if (!fvImp.Import(dbFuncs.Connection.Connection, _rzOrderDef, fqResponseDBKey, dtCreationStyle, _dtResponse, delimiters, strBasisInfo))
               {
                   HelperRoutines.ThrowExOnUnmatchedCondition(false, "fvImp.Import failed");
               } // if
            }
            catch (Exception ex)
            {
                LoggingService.Log(
                    LogLevelEnum.Error,
                    "PopulateResponseDataTable failed : " + ex.Message);
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Keys are the FieldsByName keys, not Kzf, and fields without a DecimalPlace are left out,
        /// so an order where no field has one gives an empty dictionary.
        /// </summary>
        public Dictionary<string, int> GetFieldNameToDecimalPlace()
        {
            Dictionary<string, int> dic = new Dictionary<string, int>();
            foreach(KeyValuePair<string, RzField> kvp in _rzOrderDef.FieldsByName)
            {

                int? dp = kvp.Value.DecimalPlace;
                if (dp != null)
                {
                    dic[kvp.Key] = (int) dp;
                }
            }
            return dic;
        }

        /// <summary>
        /// Unlike PopulateResponseDataTable this has no try-catch, so database or import errors
        /// reach the caller; the bytes it stores are what RawData hands out as copies.
        /// </summary>
        internal void PopulateRawData(string fqResponseFilename,  string componentId)
        {
            string dbMessage;
            DBFunctions dbFuncs = new DBFunctions(global::System.IO.Path.Combine(new ConfigDBNet(new ConfigDBCompSpec(componentId, "Data", "1.0")).CurrentActiveDataDir,
                                                                                                                          "RZFV.MDF"), out dbMessage);

            FvImportAdapter fvImp = new FvImportAdapter();
            fvImp.DeleteFileAfterImport = DeleteResponseAfterImport;


            _rawData = fvImp.GetRawData(dbFuncs.Connection.Connection, fqResponseFilename);
        }
    }
}
