/*
 * Reads the memory stream from its current position to the end and passes the text to the shared
 * parsing, returning null when nothing is read. The stream is not rewound first, so a caller that
 * has just written to it must reset Position. The reader is not disposed, so the stream stays
 * open.
 */
using System.Globalization;
using System.IO;
using System.Data;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    public class DataSourceMemStream : DataSource
    {
        public DataSourceMemStream(string strKonfigPath) : base(strKonfigPath)
        { }

        public DataSourceMemStream(string strKonfigPath, string strTableBN, string strTableLA, string strTableNBA) : base(strKonfigPath, strTableBN, strTableLA, strTableNBA)
        { }

        public DataSourceMemStream(string strKonfigPath, string strTableBN, string strTableLA, string strTableNBA, CultureInfo ciLanguage) : base(strKonfigPath, strTableBN, strTableLA, strTableNBA, ciLanguage)
        { }

        public DataSet ExtractBN(MemoryStream oStream)
        {
            StreamReader sr = new StreamReader(oStream);
            string strSourceValue = sr.ReadToEnd();
            if (!string.IsNullOrEmpty(strSourceValue)) { return ExtractBN(strSourceValue); }
            return null;
        }
    }
}
