/*
 * Groups pages into payslips. The constructor reads the first page. Each GetNextAbrechnung returns
 * the buffered page plus every following continuation page, and keeps the first non-continuation
 * page buffered for the next call. HasMore turns false once the buffered page has no lines.
 */
using System.Collections.Generic;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    public class AbrechnungsSplitter
    {
        private int _iIndex;
        private string[] _strAbrechnungen;

        private Page _pgAbrechnung;

        public AbrechnungsSplitter(string strSourceValue)
        {
            _iIndex = 0;
            // Splitting on both characters turns a CRLF break into two entries; DataSource.ExtractBN
            // strips '\r' before this.
            _strAbrechnungen = strSourceValue.Split('\r', '\n');
            _pgAbrechnung = new Page(_strAbrechnungen, ref _iIndex);
        }

        public Page[] GetNextAbrechnung()
        {
            if (!_pgAbrechnung.HasLines) { return null; }

            List<Page> lstHelp = new List<Page>();
            lstHelp.Add(_pgAbrechnung);

            do
            {
                _pgAbrechnung = new Page(_strAbrechnungen, ref _iIndex);
                if (_pgAbrechnung.IsSubsequent)
                {
                    lstHelp.Add(_pgAbrechnung);
                }
            }
            while (_pgAbrechnung.IsSubsequent);

            return lstHelp.ToArray();
        }

        public bool HasMore
        {
            get { return _pgAbrechnung != null && _pgAbrechnung.HasLines; }
        }
    }
}
