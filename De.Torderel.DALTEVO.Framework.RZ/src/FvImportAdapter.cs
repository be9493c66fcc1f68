/*
 * Loads the newest stored raw response for an order key from the database and parses it into rows
 * of a caller-supplied DataTable whose columns must already exist. The bytes are decoded as
 * Windows-1252, and then read one character at a time. Unless the basis info is BPCN or BPC2, a
 * fixed number of delimiter-separated header fields is skipped first. The first record fixes which
 * record entry feeds which table column, and every record after it is read by those same
 * positions. Consultant and client columns are added afterwards if the table lacks them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using De.Torderel.DALTEVO.Framework.Utils;

namespace De.Torderel.DALTEVO.Framework.RZ
{
    #region class FvImportAdapter
    /// <summary>
    /// All per-import state lives in locals passed between the methods, so the instance itself
    /// holds only the decoding encoding and a flag.
    /// </summary>
    public class FvImportAdapter
    {
        private bool _deleteResponseFile = true;
        /// <summary>
        /// Windows-1252 maps every byte to exactly one character, so the character positions counted
        /// while parsing equal byte offsets in the raw data.
        /// </summary>
        private Encoding _encWin1252 = Encoding.GetEncoding("windows-1252");

        public FvImportAdapter()
        {
            ;
        }

        public bool DeleteFileAfterImport
        {
            set
            {
                _deleteResponseFile = value;
            }
            get
            {
                return _deleteResponseFile;
            }
        }

        #region BinarySqlReadBytes

        /// <summary>
        /// Returns the raw bytes of the newest stored response for the key, after a decode and
        /// re-encode round trip through Windows-1252 that replaces the literal token below with the
        /// euro sign.
        /// </summary>
        public Byte[] GetRawData(SqlConnection sqlConn, string fqResponseDBKey)
        {
            byte[] blob_bytes = LasseLesen(fqResponseDBKey, sqlConn);

            string tempString = _encWin1252.GetString(blob_bytes);
            // The search is a plain case-sensitive text replacement over the whole response, so
            // every occurrence of the token is affected, including occurrences inside field
            // values.
            tempString = tempString.Replace("&x20AC", "€");
            blob_bytes = _encWin1252.GetBytes(tempString);

            return blob_bytes;
        }

        /// <summary>
        /// Streams the raw_bytes column of the row with the highest id for the key into memory and
        /// returns it, so older stored responses for the same key are ignored. If no row matches,
        /// the while loop never runs and an empty array is returned.
        /// </summary>
        private Byte[] LasseLesen(string key, SqlConnection sqlConn)
        {
            System.Data.SqlClient.SqlCommand re_cmd = new System.Data.SqlClient.SqlCommand("SELECT raw_bytes " +
                                                                                            "  FROM TORDEREL.rz_raw_data " +
                                                                                            " WHERE orderKey=@key " +
                                                                                            "   AND id = (SELECT MAX(id) " +
                                                                                            "                       FROM TORDEREL.rz_raw_data " +
                                                                                            "                      WHERE orderKey=@key)"
                                                                                            , sqlConn);
            // A null key is sent as an empty string, so it matches only rows whose orderKey is
            // empty rather than failing on a null parameter.
            re_cmd.Parameters.AddWithValue("@key", key ?? string.Empty);
            int bufferSize = 1024;
            Byte[] outbyte = new byte[bufferSize];
            long retval;
            long startIndex = 0;

            using (MemoryStream writestream = new System.IO.MemoryStream())
            {
                using (BinaryWriter br = new System.IO.BinaryWriter(writestream))
                {
                    // With SequentialAccess the blob is not buffered whole by the reader and must
                    // be read forward by offset, which the growing startIndex does.
                    SqlDataReader dr = re_cmd.ExecuteReader(System.Data.CommandBehavior.SequentialAccess);
                    // Example for a 2500-byte blob: GetBytes returns 1024 and then 1024 again, so
                    // two full buffers are written. The third call returns 452, which ends the
                    // inner loop, and only those 452 bytes are written. For a blob of exactly 2048
                    // bytes, the third call returns 0 and nothing further is written.
                    while (dr.Read())
                    {
                        //Reset the starting byte for the new blob.
                        startIndex = 0;
                        //Read bytes into outbyte[] and retain the number of bytes returned.
                        retval = dr.GetBytes(0, startIndex, outbyte, 0, bufferSize);

                        //Continue reading and writing while there are bytes beyond the size of the buffer.
                        while (retval == bufferSize)
                        {
                            br.Write(outbyte);
                            br.Flush();

                            // Reposition the start index to the end of the last buffer and fill the buffer.
                            startIndex += bufferSize;
                            retval = dr.GetBytes(0, startIndex, outbyte, 0, bufferSize);
                        }
                        // Write the remaining buffer.
                        br.Write(outbyte, 0, (int)retval);
                        br.Flush();
                    }
                    dr.Close();
                    br.Close();
                    writestream.Close();

                    // MemoryStream.ToArray still returns the contents after the stream has been
                    // closed.
                    return writestream.ToArray();
                }
            }
        }
        #endregion
        
        #region Import
        /// <summary>
        /// Fills dt from the stored response and returns true, or logs and returns false if
        /// anything in the parse throws. Rows already added before the failure stay in the table.
        /// The columns of dt must be set up before the call, because their order and names drive
        /// the field mapping. rzDelim[0] separates entries, and for BPCN/BPC2 rzDelim[1] separates
        /// a key from its value.
        /// </summary>
        public bool Import(SqlConnection sqlConn, RzOrderDefinition rzOrderDef, string fqResponseDBKey, DataTableCreationStyle dtCreationStyle, DataTable dt, char[] rzDelim, string strBasisInfo)
        {
            try
            {
                // For any other column style no data is read at all, yet the method still returns
                // true, and the finally block only adds the two columns.
                if (dtCreationStyle.dtColumnStyle == DataTableColumnStyle.USE_FIELDNAME)
                {
                    //Create a rz response reader based on the raw data
                    Byte[] inBytes = GetRawData(sqlConn, fqResponseDBKey);
                    MemoryStream ms = new MemoryStream(inBytes);
                    using (StreamReader sr = new StreamReader(ms, _encWin1252))
                    {
                        int currentIdx = 0;
                        string header;
                        List<string> chunks;
                        // For BPCN/BPC2 there is no header to skip, and currentIdx stays 0.
                        if ((strBasisInfo!="BPCN") && (strBasisInfo!="BPC2"))
                            {
                                int headerDelimFieldCount = 7;
                                // Version VNR=0400 has a header of nine delimiter-terminated
                                // fields, while every other version has seven.
                                if ("VNR=0400".Equals(rzOrderDef.Version))
                                    {
                                        headerDelimFieldCount = 9;
                                    }

                                // This call consumes the header characters from sr, so the reads
                                // below start right after the header's last delimiter.
                                DetermineHeader(rzDelim[0], headerDelimFieldCount, sr, out header, out currentIdx);
                            }

                        List<string> record = new List<string>();
                        List<int> orderByDataTableColumns;
                        Dictionary<int, RzField> dictChunkIdxToRzField = new Dictionary<int, RzField>();

                        // Each case reads the first record, derives the column mapping from it,
                        // and adds that record as a row. It then keeps reading records of the same
                        // delimiter count until ReadChunk returns an empty list at the end of the
                        // stream.
                        switch (strBasisInfo)
                            {
                                case "DALM": 
                                    // A DALM record has 2 * field count - 1 entries. For example,
                                    // with 3 fields it has 5 entries: one leading entry followed
                                    // by two key/value pairs.
                                    record = ReadChunk(sr, currentIdx, (rzOrderDef.FieldsByName.Count * 2) - 1, rzDelim[0], out currentIdx);
                                    DetermineResponseRzFieldOrder(rzOrderDef, dt, record, out orderByDataTableColumns, out dictChunkIdxToRzField);
                                    AddDataRow(dt, orderByDataTableColumns, record, dictChunkIdxToRzField);

                                
                                    // The mapping built from the first record is reused for every
                                    // later record, so later records must keep the same entry
                                    // positions.
                                    while ((chunks = ReadChunk(sr, currentIdx, (rzOrderDef.FieldsByName.Count * 2) - 1, rzDelim[0], out currentIdx)).Count > 0)
                                        {
                                            AddDataRow(dt, orderByDataTableColumns, chunks, dictChunkIdxToRzField);
                                        }
                                    break; 
                                case "BPCN":
                                case "BPC2":
                                    // A BPCN/BPC2 record holds one entry per field, and each entry
                                    // has the form key, second delimiter, value.
                                    record = ReadChunk(sr, currentIdx, (rzOrderDef.FieldsByName.Count), rzDelim[0], out currentIdx);
                                    DetermineResponseRzFieldOrder(rzOrderDef, dt, record, out orderByDataTableColumns, out dictChunkIdxToRzField, rzDelim[1]);
                                    AddDataRow(dt, orderByDataTableColumns, record, dictChunkIdxToRzField, rzDelim[1]);
                                    
                                    while ((chunks = ReadChunk(sr, currentIdx, (rzOrderDef.FieldsByName.Count), rzDelim[0], out currentIdx)).Count > 0)
                                        {
                                            AddDataRow(dt, orderByDataTableColumns, chunks, dictChunkIdxToRzField, rzDelim[1]);
                                        }
                                    break; 
                                default:
                                    // Here a record is read as twice the field count, so one more
                                    // entry is consumed per record than in the DALM case.
                                    record = ReadChunk(sr, currentIdx, rzOrderDef.FieldsByName.Count * 2, rzDelim[0], out currentIdx);
                                    DetermineResponseRzFieldOrder(rzOrderDef, dt, record, out orderByDataTableColumns, out dictChunkIdxToRzField);
                                    AddDataRow(dt, orderByDataTableColumns, record, dictChunkIdxToRzField);
                                    
                                    while ((chunks = ReadChunk(sr, currentIdx, rzOrderDef.FieldsByName.Count * 2, rzDelim[0], out currentIdx)).Count > 0)
                                        {
                                            AddDataRow(dt, orderByDataTableColumns, chunks, dictChunkIdxToRzField);
                                        }
                                    break;
                            }
                    }

                    //add bkz if not set
                    if (!dt.Columns.Contains(DataTableCreationStyle.instance.columnNameBerater))
                    {
                        // Added only after all rows exist, so this column was not part of the
                        // field mapping, and every row gets the same consultant number.
                        dt.Columns.Add(DataTableCreationStyle.instance.columnNameBerater, Type.GetType("System.Int32"));
                        foreach (DataRow dr in dt.Rows)
                        {
                            dr[DataTableCreationStyle.instance.columnNameBerater] = rzOrderDef.Consultant;
                        }
                    }

                    //add mandant number if not set
                    if (!dt.Columns.Contains(DataTableCreationStyle.instance.columnNameMandant))
                    {
                        // Like the consultant column, this is filled with the single client number
                        // of the order definition for every row.
                        dt.Columns.Add(DataTableCreationStyle.instance.columnNameMandant, Type.GetType("System.Int32"));
                        foreach (DataRow dr in dt.Rows)
                        {
                            dr[DataTableCreationStyle.instance.columnNameMandant] = rzOrderDef.Client;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from reading, mapping, a missing field name or a row's
                // conversion ends the import here.
                LoggingService.Log(LogLevelEnum.NoLog, "Import failed : " + ex.Message);
                return false;
            }
            finally
            {
                //add bkz if not set
                if (!dt.Columns.Contains(DataTableCreationStyle.instance.columnNameBerater))
                {
                    // This also runs after a failure or a skipped parse, so the table always ends
                    // up with both columns, but in those cases the columns stay empty. After a
                    // successful parse they already exist and nothing is added.
                    dt.Columns.Add(DataTableCreationStyle.instance.columnNameBerater, Type.GetType("System.Int32"));
                }

                //add mandant number if not set
                if (!dt.Columns.Contains(DataTableCreationStyle.instance.columnNameMandant))
                {
                    dt.Columns.Add(DataTableCreationStyle.instance.columnNameMandant, Type.GetType("System.Int32"));
                }
            }
            return true;
        }

        /// <summary>
        /// Reads characters one by one until headerDelimFieldCount delimiters have been seen,
        /// keeping the delimiters in header. Example: with a count of 7 and input
        /// "a;b;c;d;e;f;g;rest", it stops after "g;" and sets currentIdx to 14. If the stream ends
        /// early, header holds whatever was read.
        /// </summary>
        private static void DetermineHeader(char rzDelim, int headerDelimFieldCount, StreamReader sr, out string header, out int currentIdx)
        {
            char[] cRead = new char[1];
            int headerDelimCount = 0;
            header = string.Empty;
            currentIdx = 0;

            while (sr.Peek() >= 0)
            {
                sr.Read(cRead, 0, 1);
                header += cRead[0].ToString();
                currentIdx += 1;
                if (cRead[0] == rzDelim)
                {
                    headerDelimCount += 1;
                }

                if (headerDelimCount >= headerDelimFieldCount)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Maps each table column, in column order, to the record entry that holds its value.
        /// Records alternate key and value after a leading entry, so a field's value sits right
        /// after its key. Every column name must be a key of FieldsByName.
        /// </summary>
        private void DetermineResponseRzFieldOrder(RzOrderDefinition rzOrderDef, DataTable dt, List<string> firstRecord, out List<int> orderByDataTableColumns, out Dictionary<int, RzField> dictChunkIdxToRzField)
        {
            orderByDataTableColumns = new List<int>();
            dictChunkIdxToRzField = new Dictionary<int, RzField>();

            foreach (DataColumn dc in dt.Columns)
            {
                int chunkIdx;

                RzField rzF = null;
                string colName = dc.ColumnName;

                // This field has no key in the record and is always taken from entry 0.
                if (colName == "_ABR_INTERVAL")
                {
                    rzF = rzOrderDef.FieldsByName["_ABR_INTERVAL"];
                    chunkIdx = 0;
                }
                else
                {
                    rzF = rzOrderDef.FieldsByName[colName];
                    // Example: for the record ["x","K1","v1","K2","v2"] and key K2, the key is
                    // found at odd position 3, so 4 is returned.
                    chunkIdx = FindChunkIdx(firstRecord, rzF.Kzf);
                    HelperRoutines.ThrowExOnUnmatchedCondition(chunkIdx != -1, "cannot determine chunk field idx for RzField " + rzF.Name);
                }

                orderByDataTableColumns.Add(chunkIdx);
                // Two columns resolving to the same entry make Dictionary.Add throw, and that
                // exception ends the import.
                dictChunkIdxToRzField.Add(chunkIdx, rzF);
            }
        }

        /// <summary>
        /// Variant for records whose entries carry their own key, as "key, delimiter, value", which
        /// lets fields appear in any order. A field missing from the first record gets a position
        /// past the record's end, so its cells read as empty.
        /// </summary>
        private void DetermineResponseRzFieldOrder(RzOrderDefinition rzOrderDef, DataTable dt, List<string> firstRecord, out List<int> orderByDataTableColumns, out Dictionary<int, RzField> dictChunkIdxToRzField, char rzDelimiter)
        {
            orderByDataTableColumns = new List<int>();
            dictChunkIdxToRzField = new Dictionary<int, RzField>();
            // Example: if the first record has 4 entries and two fields are absent from it, those
            // fields get positions 4 and 5.
            int firstFreeChunkIdx = firstRecord.Count;
            bool found = false;

            foreach (DataColumn dc in dt.Columns)
            {
                RzField rzF = null;
                found = false;
                string colName = dc.ColumnName;

                rzF = rzOrderDef.FieldsByName[colName];
                for (int i=0; i< firstRecord.Count; i++)
                {
                    // Appending the delimiter keeps a key from matching a longer key with the same
                    // prefix. For example, "K1:" does not match the entry "K10:5".
                    if (firstRecord[i].StartsWith(rzF.Kzf + rzDelimiter.ToString()))
                    {
                        orderByDataTableColumns.Add(i);
                        dictChunkIdxToRzField.Add(i, rzF);
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    orderByDataTableColumns.Add(firstFreeChunkIdx);
                    dictChunkIdxToRzField.Add(firstFreeChunkIdx, rzF);
                    firstFreeChunkIdx += 1;
                }
            }
        }

        /// <summary>
        /// Builds one row by taking, for column i, the entry at position orderByDataTableColumns[i]
        /// and converting it by the field's ClrType. Any exception, such as an unparsable number or
        /// a record too short for a position, is logged and passed on to Import.
        /// </summary>
        private void AddDataRow(DataTable dt, List<int> orderByDataTableColumns, List<string> record, Dictionary<int, RzField> dictChunkIdxToRzField)
        {
            try
            {
                DataRow dataRow = dt.NewRow();

                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    // Values are assigned by column index, which lines up with the mapping because
                    // both were built by iterating dt.Columns in the same order.
                    string strVal = record[orderByDataTableColumns[i]];
                    RzField rzF = dictChunkIdxToRzField[orderByDataTableColumns[i]];

                    // Blank or whitespace-only text becomes DBNull for all three types. A field of
                    // any other ClrType leaves the cell as NewRow created it.
                    if (rzF.ClrType == typeof(System.String))
                    {
                        if (strVal.Trim().Length == 0)
                        {
                            dataRow[i] = DBNull.Value;
                        }
                        else
                        {
                            dataRow[i] = strVal.Trim();
                        }
                    }
                    else if (rzF.ClrType == typeof(System.Decimal))
                    {
                        strVal = strVal.Trim();
                        if (strVal.Length == 0)
                        {
                            dataRow[i] = DBNull.Value;
                        }
                        else
                        {
                            // The text is parsed with the current culture, and the result is
                            // divided by 10 to the power of DecimalPlace to place the implied
                            // decimal point. For example, "12345" with DecimalPlace 2 becomes
                            // 123.45.
                            decimal tmpVal = Convert.ToDecimal(strVal);
                            if (rzF.DecimalPlace.HasValue == true)
                            {
                                if (rzF.DecimalPlace.Value != 0)
                                {
                                    tmpVal /= (decimal)Math.Pow(10, rzF.DecimalPlace.Value);
                                }
                            }
                            dataRow[i] = tmpVal;
                        }
                    }
                    else if (rzF.ClrType == typeof(System.DateTime))
                    {
                        strVal = strVal.Trim();
                        if (strVal.Length == 0)
                        {
                            dataRow[i] = DBNull.Value;
                        }
                        else
                        {
                            // Parsed with the current culture's date formats, so an unparsable
                            // date throws and ends the import.
                            dataRow[i] = Convert.ToDateTime(strVal);
                        }
                    }
                }

                dt.Rows.Add(dataRow);
            }
            catch (Exception ex)
            {
                // The failure is logged and passed on, so Import stops and returns false.
                LoggingService.Log(LogLevelEnum.Error, "AddDataRow failed : " + ex.Message);
                throw;
            }
        }
    
        /// <summary>
        /// Same conversions as the overload above, but each entry is split into key and value
        /// first. A position past the end of a shorter record gives an empty value instead of an
        /// exception.
        /// </summary>
        private void AddDataRow(DataTable dt, List<int> orderByDataTableColumns, List<string> record, Dictionary<int, RzField> dictChunkIdxToRzField, char rzDelim)
        {
            try
            {
                DataRow dataRow = dt.NewRow();

                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    string[] recordValues = record.Count > orderByDataTableColumns[i] ? record[orderByDataTableColumns[i]].Split(rzDelim) : new string[] { "" };
                    // Only an entry that splits into exactly two parts yields a value. For
                    // example, "K1:abc" yields "abc", while "K1:a:b" or a bare "K1" yields empty,
                    // which is stored as DBNull.
                    string strVal = recordValues.Length == 2 ? recordValues[1] : string.Empty;
                    RzField rzF = dictChunkIdxToRzField[orderByDataTableColumns[i]];

                    if (rzF.ClrType == typeof(System.String))
                    {
                        if (strVal.Trim().Length == 0)
                        {
                            dataRow[i] = DBNull.Value;
                        }
                        else
                        {
                            dataRow[i] = strVal.Trim();
                        }
                    }
                    else if (rzF.ClrType == typeof(System.Decimal))
                    {
                        strVal = strVal.Trim();
                        if (strVal.Length == 0)
                        {
                            dataRow[i] = DBNull.Value;
                        }
                        else
                        {
                            decimal tmpVal = Convert.ToDecimal(strVal);
                            if (rzF.DecimalPlace.HasValue == true)
                            {
                                if (rzF.DecimalPlace.Value != 0)
                                {
                                    tmpVal /= (decimal)Math.Pow(10, rzF.DecimalPlace.Value);
                                }
                            }
                            dataRow[i] = tmpVal;
                        }
                    }
                    else if (rzF.ClrType == typeof(System.DateTime))
                    {
                        strVal = strVal.Trim();
                        if (strVal.Length == 0)
                        {
                            dataRow[i] = DBNull.Value;
                        }
                        else
                        {
                            dataRow[i] = Convert.ToDateTime(strVal);
                        }
                    }
                }

                dt.Rows.Add(dataRow);
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, "AddDataRow failed : " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns the position after the first odd-indexed entry equal to kzf, or -1 if none
        /// exists. Matches at even positions are skipped because those positions hold values, not
        /// keys.
        /// </summary>
        private int FindChunkIdx(List<string> record, string kzf)
        {
            int chunkIdx = -1;
            for (int i = 0; i < record.Count; i++)
            {
                if (record[i] == kzf && i % 2 != 0)
                {
                    chunkIdx = i + 1;
                    break;
                }
            }

            return chunkIdx;
        }

        /// <summary>
        /// Reads one record of untilDelimCount delimiter-terminated entries from the current stream
        /// position and returns them without their delimiters. Example: "A;K1;v1;" with a count of
        /// 3 gives ["A","K1","v1"] and moves currentPos forward by 8. Empty entries between
        /// adjacent delimiters are kept, so positions stay aligned. Characters after the last
        /// delimiter at the end of the stream are not added.
        /// </summary>
        private List<string> ReadChunk(StreamReader sr, int offSet, int untilDelimCount, char rzDelim, out int currentPos)
        {
            List<string> record = new List<string>();
            try
            {
                currentPos = offSet;

                char[] cRead = new char[1];
                int delimCount = 0;

                string chunk = string.Empty;
                while (sr.Peek() >= 0)
                {
                    sr.Read(cRead, 0, 1);
                    chunk += cRead[0].ToString();
                    currentPos += 1;
                    if (cRead[0] == rzDelim)
                    {
                        delimCount += 1;

                        //remove the delim from chunk
                        chunk = chunk.Replace(rzDelim.ToString(), string.Empty);
                        // An entry is stored only when its closing delimiter arrives, so at the
                        // end of the stream the returned list is empty, which ends the read loops
                        // in Import.
                        record.Add(chunk);
                        chunk = string.Empty;
                    }

                    if (delimCount >= untilDelimCount)
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.NoLog, "ReadChunk failed : " + e);
                // currentPos is set to -1 to signal the failure, but the entries read before the
                // error are still returned.
                currentPos = -1;
            }

            return record;
        }

        #endregion
    }
    #endregion
}
