/*
 * Reads the reader from its current position to the end and passes the text to the shared parsing,
 * returning null when nothing is left. Carriage returns are stripped by the shared parsing, and the
 * reader is not closed.
 */
using System.Globalization;
using System.IO;
using System.Data;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    public class DataSourceStreamReader : DataSource
    {
        public DataSourceStreamReader(string strKonfigPath) : base(strKonfigPath)
        { }

        public DataSourceStreamReader(string strKonfigPath, string strTableBN, string strTableLA, string strTableNBA) : base(strKonfigPath, strTableBN, strTableLA, strTableNBA)
        { }

        public DataSourceStreamReader(string strKonfigPath, string strTableBN, string strTableLA, string strTableNBA, CultureInfo ciLanguage) : base(strKonfigPath, strTableBN, strTableLA, strTableNBA, ciLanguage)
        { }

        public DataSet ExtractBN(StreamReader oStream)
        {
            string strSourceValue = oStream.ReadToEnd();
            if (!string.IsNullOrEmpty(strSourceValue)) { return ExtractBN(strSourceValue); }
            return null;
        }
    }
}
