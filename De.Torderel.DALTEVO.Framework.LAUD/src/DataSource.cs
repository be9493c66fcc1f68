/*
 * Turns a whole printout text into a DataSet of three tables: one header row per payslip, plus one
 * row per non-empty wage-type or deduction line group. ExtractBN picks a schema file by the length
 * of the first page and initializes BNSchema on this instance's first call. It then builds the
 * columns from the schema's field ids and lets AbrechnungsSplitter hand each payslip to Analyze.
 * Analyze reads header fields from the first page, closing fields from the last page, and merged
 * fields and line groups from every page, then appends the sums.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;

using De.Torderel.DALTEVO.Framework.Utils;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    public class DataSource
    {
        /// <summary>
        /// Used as the DataTable names of the three result tables when no names are given.
        /// </summary>
        private const string _strDefaultTableBN = "[TORDEREL].[u_daltevo_laud_bn]";
        private const string _strDefaultTableLA = "[TORDEREL].[u_daltevo_laud_la]";
        private const string _strDefaultTableNBA = "[TORDEREL].[u_daltevo_laud_nba]";

        /// <summary>
        /// Combined with KonfigPath: the 87-line layout is used for short first pages and the
        /// 108-line layout otherwise.
        /// </summary>
        private const string _strBNSchemaFile87 = "DB_SchemaProbe_87Zeilen.xml";
        private const string _strBNSchemaFile108 = "DB_SchemaProbe_108Zeilen.xml";

        private static CultureInfo _ciDefaultLanguage = new CultureInfo("de-DE");

        /// <summary>
        /// Set once BNSchema.Init has run for this instance; later calls skip Init, so the schema
        /// file and language of the first call stay in force. BNSchema is used through its type
        /// name, so its state is shared by all instances.
        /// </summary>
        private bool _bInitalized;

        private string _strKonfigPath;

        private string _strBnSchemaFile;
        private string _strTableBN;
        private string _strTableLA;
        private string _strTableNBA;
        private CultureInfo _ciLanguage;

        private string _strSourceValue;

        public string BNSchemaFile87 { get { return _strBNSchemaFile87; } }

        public string BNSchemaFile108 { get { return _strBNSchemaFile108; } }

        public string KonfigPath { get { return _strKonfigPath; } }

        /// <summary>
        /// A value set before ExtractBN is passed to BNSchema.Init as given and skips the choice by
        /// page length.
        /// </summary>
        public string BnSchemaFile
        {
            get { return _strBnSchemaFile; }
            set { _strBnSchemaFile = value; }
        }

        public string TableBN
        {
            get { return _strTableBN; }
            set { _strTableBN = value; }
        }

        public string TableLA
        {
            get { return _strTableLA; }
            set { _strTableLA = value; }
        }

        public string TableNBA
        {
            get { return _strTableNBA; }
            set { _strTableNBA = value; }
        }

        /// <summary>
        /// Read only when the schema is initialized, so it must be set before the first ExtractBN
        /// call to have an effect.
        /// </summary>
        public CultureInfo Language
        {
            get { return _ciLanguage; }
            set { _ciLanguage = value; }
        }

        public DataSource(string strKonfigPath)
            : this(strKonfigPath, DataSource._strDefaultTableBN, DataSource._strDefaultTableLA, DataSource._strDefaultTableNBA, DataSource._ciDefaultLanguage)
        { }

        public DataSource(string strKonfigPath, string strTableBN, string strTableLA, string strTableNBA)
            : this(strKonfigPath, strTableBN, strTableLA, strTableNBA, DataSource._ciDefaultLanguage)
        { }

        public DataSource(string strKonfigPath, string strTableBN, string strTableLA, string strTableNBA, CultureInfo ciLanguage) 
        {
            _strKonfigPath = strKonfigPath;
            _strTableBN = strTableBN;
            _strTableLA = strTableLA;
            _strTableNBA = strTableNBA;
            _ciLanguage = ciLanguage;
        }

        /// <summary>
        /// Returns null for null or empty text and when no schema file is set. Otherwise it returns
        /// the three tables, which may have no rows.
        /// </summary>
        public DataSet ExtractBN(string strSourceValue)
        {
            if (string.IsNullOrEmpty(strSourceValue))
            { return null; }

            // Lines are split on '\r' and '\n' alike, so a CRLF break would count as two lines.
            strSourceValue = strSourceValue.Replace("\r", string.Empty);
            _strSourceValue = strSourceValue;

            if ((this._strBnSchemaFile == null) || (this._strBnSchemaFile == string.Empty))
            {
                // The layout is measured on the first page. The text after the first "@A@" is cut
                // at the first later "@P@" or "@A@", keeping one "@" of that marker. Without any
                // "@A@", IndexOf gives -1 and measuring starts at the text's third character.
                string tmp = strSourceValue.Substring(strSourceValue.IndexOf("@A@")+3);

                // additional is 1 for a lone page and 3 when another marker follows, so the limit
                // is 88 or 90 entries. Example: 90 entries before a further marker gives the
                // 87-line schema, and 91 gives the 108-line one. Each loop runs at most once,
                // because the kept "@" cannot form a marker again.
                int additional = 1;
                while (tmp.IndexOf("@P@") != -1)
                {
                    tmp = tmp.Substring(0, tmp.IndexOf("@P@") + 1);
                    additional = 3;
                }
                while (tmp.IndexOf("@A@") != -1)
                {
                    tmp = tmp.Substring(0, tmp.IndexOf("@A@") + 1);
                    additional = 3;
                }
                // Carriage returns were stripped above, so every line is one entry.
                string[] lines = tmp.Split('\r', '\n');

                if (lines != null && lines.Length <= (87 + additional))
                {
                    _strBnSchemaFile = Path.Combine(_strKonfigPath, _strBNSchemaFile87);
                }
                else if (lines != null)
                {
                    _strBnSchemaFile = Path.Combine(_strKonfigPath, _strBNSchemaFile108);
                }
            }

            if (!_bInitalized && this._strBnSchemaFile != null && this._strBnSchemaFile != string.Empty)
            {
                BNSchema.Init(_strBnSchemaFile, _ciLanguage);
                _bInitalized = true;
            }

            // Reached only when no schema file is set; the first two lines are logged to identify
            // the rejected input.
            if (!_bInitalized || (this._strBnSchemaFile == null) || (this._strBnSchemaFile == string.Empty))
            {
                string[] sourceValue = strSourceValue.Split('\r', '\n');
                string firstTwoLines = string.Empty;

                if (sourceValue != null)
                {
                    if (sourceValue.Length > 1)
                    {
                        firstTwoLines = sourceValue[0] + "; " + sourceValue[1];
                    }
                    else if (sourceValue.Length > 0)
                    {
                        firstTwoLines = sourceValue[0];
                    }
                }

                LoggingService.Log(LogLevelEnum.Info, "DataSource: no schema found. " + firstTwoLines);
                return null;
            }

            DataSet ds = new DataSet();

            DataTable dtBN = new DataTable(_strTableBN);
            DataTable dtLA = new DataTable(_strTableLA);
            DataTable dtNBA = new DataTable(_strTableNBA);

            // Field ids have the form name#type, with a .NET type name. A name that already exists
            // keeps its first column and type. DataRowCollection.Add fills columns by position, so
            // Analyze must append values in this same order: BN1, BN2, BN3, then sums.
            foreach (string res in BNSchema.BN1FieldIds)
            {
                string[] help = res.Split('#');
                if (0 > dtBN.Columns.IndexOf(help[0]))
                { dtBN.Columns.Add(help[0], Type.GetType(help[1])); }
            }
            
            foreach (string res in BNSchema.BN2FieldIds)
            {
                string[] help = res.Split('#');
                if (0 > dtBN.Columns.IndexOf(help[0]))
                { dtBN.Columns.Add(help[0], Type.GetType(help[1])); }
            }

            foreach (string res in BNSchema.BN3FieldIds)
            {
                string[] help = res.Split('#');
                if (0 > dtBN.Columns.IndexOf(help[0]))
                { dtBN.Columns.Add(help[0], Type.GetType(help[1])); }
            }

            foreach (string res in BNSchema.SumIds)
            {
                string[] help = res.Split('#');
                if (0 > dtBN.Columns.IndexOf(help[0]))
                { dtBN.Columns.Add(help[0], Type.GetType(help[1])); }
            }

            // The six payslip keys lead every wage-type and deduction row, in the order Analyze
            // writes them.
            dtLA.Columns.Add("bnr", Type.GetType("System.String"));
            dtLA.Columns.Add("mnr", Type.GetType("System.String"));
            dtLA.Columns.Add("pnr", Type.GetType("System.String"));
            dtLA.Columns.Add("abr-monat", Type.GetType("System.String"));
            dtLA.Columns.Add("bn-kennz", Type.GetType("System.String"));
            dtLA.Columns.Add("nb-kennz", Type.GetType("System.String"));

            foreach (string res in BNSchema.LAFieldIds)
            {
                string[] help = res.Split('#');
                if (0 > dtLA.Columns.IndexOf(help[0]))
                { dtLA.Columns.Add(help[0], Type.GetType(help[1])); }
            }

            dtNBA.Columns.Add("bnr", Type.GetType("System.String"));
            dtNBA.Columns.Add("mnr", Type.GetType("System.String"));
            dtNBA.Columns.Add("pnr", Type.GetType("System.String"));
            dtNBA.Columns.Add("abr-monat", Type.GetType("System.String"));
            dtNBA.Columns.Add("bn-kennz", Type.GetType("System.String"));
            dtNBA.Columns.Add("nb-kennz", Type.GetType("System.String"));

            foreach (string res in BNSchema.NBAFieldIds)
            {
                string[] help = res.Split('#');
                if (0 > dtNBA.Columns.IndexOf(help[0]))
                { dtNBA.Columns.Add(help[0], Type.GetType(help[1])); }
            }

            // Each call returns one payslip's pages, and Analyze adds at most one header row for
            // it.
            AbrechnungsSplitter absplitter = new AbrechnungsSplitter(strSourceValue);

            while (absplitter.HasMore)
            {
                Analyze(absplitter.GetNextAbrechnung(), dtBN, dtLA, dtNBA);
            }

            ds.Tables.Add(dtBN);
            ds.Tables.Add(dtLA);
            ds.Tables.Add(dtNBA);

            return ds;
        }

        /// <summary>
        /// Keys default to "0", "A" and an empty string when the schema has no such field. Any
        /// exception is logged at Trace level and ends this payslip without a header row; line rows
        /// already added for it remain.
        /// </summary>
        private void Analyze(Page[] oPageList, DataTable dtBN, DataTable dtLA, DataTable dtNBA)
        {
            try
            {
                if (oPageList != null)
                {
                    string bnr = "0";
                    string mnr = "0";
                    string pnr = "0";
                    string month = "0";
                    string BNKz = "A";
                    string NBKz = "";

                    List<string> lBN = new List<string>(); 
                    Dictionary<string, String> hlpValueMap = new Dictionary<string, string>();

                    int cnt;
                    for (cnt = 0; cnt < BNSchema.BN1ValueMaps.Length; cnt++)
                    {
                        ValueMap vmObj = BNSchema.BN1ValueMaps[cnt];
                        // The key fields taken here also tag every line row below, so BN1 must be
                        // read before the pages are scanned.
                        string actVal = vmObj.Value(oPageList[0].Lines, BNSchema.BN1Conditions);

                        switch (vmObj.Name)
                        {
                            case "bnr": bnr = actVal; break;
                            case "mnr": mnr = actVal; break;
                            case "pnr": pnr = actVal; break;
                            case "abr-monat": month = actVal; break;
                            case "bn-kennz": BNKz = actVal; break;
                            case "nb-kennz": NBKz = actVal; break;
                            // A matching name returns before any row of this payslip is written.
                            case "vorname-name":
                                if (CheckForInvalidAccountingProbation(actVal))
                                { return; }
                                break;
                        }

                        // The value is kept even when null, so each BN1 map fills exactly one
                        // column slot.
                        lBN.Add(actVal);
                    }

                    for (cnt = 0; cnt < BNSchema.BN2ValueMaps.Length; cnt++)
                    {
                        ValueMap vmObj = BNSchema.BN2ValueMaps[cnt];
                        // For a one-page payslip the last page is the first page.
                        string actVal = vmObj.Value(oPageList[oPageList.Length - 1].Lines, BNSchema.BN2Conditions);

                        lBN.Add(actVal);
                    }


                    for (cnt = 0; cnt < oPageList.Length; cnt++)
                    {
                        for (int z = 0; z < BNSchema.BN3ValueMaps.Length; z++)
                        {
                            ValueMap vmObj = BNSchema.BN3ValueMaps[z];
                            string actVal = vmObj.Value(oPageList[cnt].Lines, BNSchema.BN3Conditions);

                            // BN3 values with the same name are merged across pages, and the first
                            // page's value is stored as read. Later decimal values are added as
                            // doubles parsed in the current culture, and an unparsable value
                            // counts as 0. Under de-DE, "10,00" and "5,50" give "15,5", while
                            // "10,00" and "-10,00" give null. Other types keep the first non-empty
                            // value.
                            if (hlpValueMap.ContainsKey(vmObj.Name))
                            {
                                switch (vmObj.Type)
                                { 
                                    case "System.Decimal":
                                        double previous;
                                        double current;
                                        double.TryParse(hlpValueMap[vmObj.Name], out previous);
                                        double.TryParse(actVal, out current);
                                        if (current + previous == 0)
                                        {
                                            hlpValueMap[vmObj.Name] = null;
                                            continue;
                                        }
                                        hlpValueMap[vmObj.Name] = (previous + current).ToString();
                                        continue;
                                    default:
                                        if (hlpValueMap[vmObj.Name] == null || hlpValueMap[vmObj.Name] == string.Empty)
                                        { hlpValueMap[vmObj.Name] = actVal; }
                                        break;
                                }
                                
                            }
                            else
                            {
                                hlpValueMap.Add(vmObj.Name, actVal);
                            }
                        }
                        int laValLen = BNSchema.LAFieldIds.Length;
                        int nbaValLen = BNSchema.NBAFieldIds.Length;

                        // LA maps come in consecutive groups of laValLen, one group per line slot
                        // on the page; with 4 field ids and 40 maps, i runs 0, 4, … 36 over ten
                        // slots. A group becomes a row only if some value is non-empty and not the
                        // text "null".
                        for (int i = 0; i < BNSchema.LAValueMaps.Length; i += laValLen)
                        {
                            List<string> line = new List<string>();
                            string[] values = new string[laValLen];

                            bool bIsNotEmpty = false; 

                            for (int j = 0; j < laValLen; j++)
                            {
                                values[j] = BNSchema.LAValueMaps[i + j].Value(oPageList[cnt].Lines, BNSchema.LAConditions);
                                bIsNotEmpty |= values[j] != null && values[j].Length > 0 && !values[j].Equals("null");
                            }

                            if (bIsNotEmpty)
                            {
                                line.Add(bnr);
                                line.Add(mnr);
                                line.Add(pnr);
                                line.Add(month);
                                line.Add(BNKz);
                                line.Add(NBKz);

                                for (int j = 0; j < laValLen; j++)
                                { line.Add(values[j]); }
                                dtLA.Rows.Add(line.ToArray());
                            }
                        }

                        // Deduction lines use the same grouping with the NBA maps and field ids.
                        for (int i = 0; i < BNSchema.NBAValueMaps.Length; i += nbaValLen)
                        {
                            List<string> line = new List<string>();
                            string[] values = new string[nbaValLen];

                            bool bIsNotEmpty = false;

                            for (int j = 0; j < nbaValLen; j++)
                            {
                                values[j] = BNSchema.NBAValueMaps[i + j].Value(oPageList[cnt].Lines, BNSchema.NBAConditions);
                                bIsNotEmpty |= values[j] != null && values[j].Length > 0 && !values[j].Equals("null");
                            }

                            if (bIsNotEmpty)
                            {
                                line.Add(bnr);
                                line.Add(mnr);
                                line.Add(pnr);
                                line.Add(month);
                                line.Add(BNKz);
                                line.Add(NBKz);

                                for (int j = 0; j < nbaValLen; j++)
                                { line.Add(values[j]); }
                                dtNBA.Rows.Add(line.ToArray());
                            }
                        }
                    }

                    // Adds one merged value per distinct BN3 name after the BN1 and BN2 values.
                    foreach (KeyValuePair<string, String> item in hlpValueMap)
                    {
                        lBN.Add(item.Value);
                    }

                    // Sums run after all of this payslip's line rows are in place and receive both
                    // line tables and the payslip keys.
                    foreach (Sum sMap in BNSchema.SumMaps)
                    {
                        lBN.Add(sMap.Value(dtLA, dtNBA,
                                           bnr, mnr, pnr, month,
                                           BNKz, NBKz));
                    }

                    dtBN.Rows.Add(lBN.ToArray());
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Trace, "DataSource Analyze: " + ex.Message);
            }
        }

        /// <summary>
        /// Hook for subclasses: returning true for the name field's value makes Analyze skip that
        /// payslip, and the base never skips.
        /// </summary>
        protected virtual bool CheckForInvalidAccountingProbation(string value)
        {
            return false;
        }
    }
}
