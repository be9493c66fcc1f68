/*
 * Adds up one column over the rows of an extracted table that match the key values of a page, for
 * each sum listed in the schema.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
    public class Sum
    {
        protected String name;
        protected String homeTable;
        protected String baseTable;
        protected String fieldId;

        public Sum(XElement elem)
        {
            name = elem.Attribute("name").Value;
            homeTable = elem.Attribute("table").Value;
            baseTable = elem.Attribute("base").Value;
            fieldId = elem.Attribute("field-id").Value;
        }

	    public String Value(DataTable dtLA, DataTable dtNBA, String bnr, String mnr, String pnr, String mnt, String bnk, String nbk)
	    {
            // A base of la reads dtLA, and any other base reads dtNBA.
            DataTable dt = baseTable.Equals("la") ? dtLA : dtNBA;
            Decimal sum = new Decimal();

            // Escape doubles single quotes, as quoted literals in a DataTable filter require. A
            // null key becomes an empty literal, and a null nb-kennz in the table matches an empty
            // nbk.
            String sel = "[bnr]='" + Escape(bnr) + "' AND [mnr]='" + Escape(mnr) + "' AND [pnr]='" + Escape(pnr) + "' AND [abr-monat]='" + Escape(mnt) + "' AND [bn-kennz]='" + Escape(bnk) + "' AND ISNULL([nb-kennz], '')='" + Escape(nbk) + "'";
            foreach (DataRow dr in dt.Select(sel)) 
            {
                sum = sum + (dr.IsNull(fieldId) ? Decimal.Zero : Convert.ToDecimal(dr[fieldId]));
            }
            // No matching rows and rows adding up to zero both return null; any other total is
            // formatted German-style, so 1234.5 becomes 1.234,50.
            if (sum == Decimal.Zero)
                return null;
            else
                return sum.ToString("N02", new CultureInfo("de-de"));
        }

        private static String Escape(String value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

		public String FullName
		{
			get
			{
				return name + "#System.Decimal";
			}
		}
    }
}
