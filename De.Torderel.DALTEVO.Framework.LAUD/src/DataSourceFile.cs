/*
 * Reads a whole printout file with the given encoding, removes every carriage return and passes
 * the text to the shared DataSource parsing. A missing or empty file gives null.
 */
using System.Globalization;
using System.Text;
using System.Data;
using System.IO;
using System;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    public class DataSourceFile : DataSource
    {
        public DataSourceFile(string strKonfigPath) : base(strKonfigPath)
        { }

        public DataSourceFile(string strKonfigPath, string strTableBN, string strTableLA, string strTableNBA) : base(strKonfigPath, strTableBN, strTableLA, strTableNBA)
        { }

        public DataSourceFile(string strKonfigPath, string strTableBN, string strTableLA, string strTableNBA, CultureInfo ciLanguage) : base(strKonfigPath, strTableBN, strTableLA, strTableNBA, ciLanguage)
        { }

        public DataSet ExtractBN(string strFileName, Encoding enc)
        {
            string strSourceValue = string.Empty;

            if (File.Exists(strFileName))
            {
                using (StreamReader stream = new StreamReader(strFileName, enc))
                { strSourceValue = stream.ReadToEnd(); }   
            }

            if (!string.IsNullOrEmpty(strSourceValue))
            { return base.ExtractBN(strSourceValue.Replace("\r", string.Empty)); }
            
            return null;
        }
    }
}
