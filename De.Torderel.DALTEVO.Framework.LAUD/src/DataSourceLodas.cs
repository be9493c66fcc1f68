/*
 * Loads the stored test-run printouts for one adviser and client number at a given accounting
 * status from the database and runs them through the shared DataSource parsing. The language is
 * set first from a per-client setting, because DataSource passes it to the schema when it
 * initializes. Which printout table is read depends on whether u_lod_aus_probeauswertungen exists.
 * Both queries return only the newest printout of one evaluation type for each personnel number.
 * The overridden check drops payslips whose name field holds the no-gross-net text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Text;
using De.Torderel.DALTEVO.Framework.Utils;

namespace De.Torderel.DALTEVO.Framework.LAUD
{
   public class DataSourceLodas : DataSource
    {
        public DataSourceLodas(string strKonfigPath) : base(strKonfigPath)
        { }

        public DataSourceLodas(string strKonfigPath, string strTableBN, string strTableLA, string strTableNBA) : base(strKonfigPath, strTableBN, strTableLA, strTableNBA)
        { }

        public DataSourceLodas(string strKonfigPath, string strTableBN, string strTableLA, string strTableNBA, CultureInfo ciLanguage) : base(strKonfigPath, strTableBN, strTableLA, strTableNBA, ciLanguage)
        { }

        public DataSet ExtractBN(string strBerater, string strMandant, DateTime dtAbrechnungsstand, DBFunctions dbLodas)
        {
            long lBerater;
            long lMandant;
            // Both numbers must parse as long, otherwise null is returned before any query runs.
            if (!long.TryParse(strBerater, out lBerater) || !long.TryParse(strMandant, out lMandant))
            { return null; }

            // Re-formatting the parsed values drops padding and leading zeros, so " 0042" becomes
            // "42" in the query text.
            strBerater = lBerater.ToString(CultureInfo.InvariantCulture);
            strMandant = lMandant.ToString(CultureInfo.InvariantCulture);

            string strQuery = string.Concat("SELECT ",
                                            "[ausg_brut_netto_abr_engl#mpd]",
                                            "   FROM [TORDEREL].[u_lod_las_zusatz_einstellungen]",
                                            "  WHERE [bnr] = " + strBerater,
                                            "   AND [mnr] = " + strMandant);
            
            DataTable dtMain = dbLodas.GetDataTable(strQuery);

            // A first-column value of "1" selects English and any other value German. With no
            // settings row, the language stays as set by the constructor or the caller. It takes
            // effect only if this instance has not yet initialized the schema.
            if (dtMain != null && dtMain.Rows.Count > 0)
            {
                if (dtMain.Rows[0][0].ToString() == "1")
                {
                    Language = new CultureInfo("en");
                }
                else
                {
                    Language = new CultureInfo("de-DE");
                }
            }

            // The sys.tables lookup returns a row only when that table exists in the current
            // database, and its presence decides which of the two printout queries follows.
            strQuery = "SELECT * FROM sys.tables WHERE object_id = OBJECT_ID(N'[TORDEREL].[u_lod_aus_probeauswertungen]')";
            dtMain = dbLodas.GetDataTable(strQuery);

            if (dtMain != null && dtMain.Rows.Count > 0)
            {
                // Tab1 finds, per adviser, client and personnel number, the latest processing time
                // among rows with evaluation number 10 at the given status. Joining back on all
                // key columns and that time keeps only the newest printout per person. The outer
                // WHERE on probe columns removes the unmatched rows the right join would add. The
                // left join adds the operational personnel number, or null. Ordering by personnel
                // number fixes the payslip order in the joined text. The status is passed as the
                // parameter @Abrechnungsstand.
                strQuery = string.Concat("SELECT probe.[bnr] AS Berater",
                                        "      , probe.[mnr] AS Mandant",
                                        "      , probe.[pnr#psd] AS PersNr",
                                        "      , mitarbeiter.[pnr_betriebliche#psd] AS BetrPersNr",
                                        "     , probe.[probeabrechnung_inhalt#aus] AS Probeabrechnung",
                                        "  FROM TORDEREL.u_lod_aus_probeauswertungen probe LEFT OUTER JOIN",
                                        "       TORDEREL.u_lod_psd_mitarbeiter_pruef mitarbeiter",
                                        "     ON probe.[bnr] = mitarbeiter.[bnr]",
                                        "    AND probe.[mnr] = mitarbeiter.[mnr]",
                                        "    AND probe.[pnr#psd] = mitarbeiter.[pnr#psd]",
                                        " RIGHT OUTER JOIN",
                                        "       (SELECT bnr",
                                        "              , mnr",
                                        "              , [pnr#psd]",
                                        "              , MAX([verarbeitungszeit#aus]) AS verarbeitungszeit",
                                        "              , [auswertungs_nr#aus] AS Protokolltyp",
                                        "           FROM TORDEREL.u_lod_aus_probeauswertungen",
                                        "          WHERE [bnr] = " + strBerater,
                                        "           AND [mnr] = " + strMandant,
                                        "           AND [abrechnung_stand#aus] = @Abrechnungsstand ",
                                        "           AND [auswertungs_nr#aus] = 10",
                                        "          GROUP BY [bnr]",
                                        "                 , [mnr]",
                                        "                 , [pnr#psd]",
                                        "                 , [auswertungs_nr#aus])Tab1",
                                        "     ON probe.[bnr] = Tab1.[bnr]",
                                        "    AND probe.[mnr] = Tab1.[mnr]",
                                        "    AND probe.[pnr#psd] = Tab1.[pnr#psd]",
                                        "    AND probe.[verarbeitungszeit#aus] = Tab1.[verarbeitungszeit]",
                                        "    AND probe.[auswertungs_nr#aus] = Tab1.[Protokolltyp]",
                                        "  WHERE probe.[bnr] = " + strBerater,
                                        "   AND probe.[mnr] = " + strMandant,
                                        "   AND probe.[abrechnung_stand#aus] = @Abrechnungsstand",
                                        "  ORDER BY probe.[bnr]",
                                        "         , probe.[mnr]",
                                        "         , probe.[pnr#psd] ");
            }
            else
            {
                // Same shape as the query above, but on u_lod_aus_probeabrechnung, with
                // protokolltyp 0 as the printout type.
                strQuery = string.Concat("SELECT probe.[bnr] AS Berater",
                                        "      , probe.[mnr] AS Mandant",
                                        "      , probe.[pnr#psd] AS PersNr",
                                        "      , mitarbeiter.[pnr_betriebliche#psd] AS BetrPersNr",
                                        "     , probe.[probeabrechnung_inhalt#aus] AS Probeabrechnung",
                                        "  FROM TORDEREL.u_lod_aus_probeabrechnung probe LEFT OUTER JOIN",
                                        "       TORDEREL.u_lod_psd_mitarbeiter_pruef mitarbeiter",
                                        "     ON probe.[bnr] = mitarbeiter.[bnr]",
                                        "    AND probe.[mnr] = mitarbeiter.[mnr]",
                                        "    AND probe.[pnr#psd] = mitarbeiter.[pnr#psd]",
                                        " RIGHT OUTER JOIN",
                                        "       (SELECT bnr",
                                        "              , mnr",
                                        "              , [pnr#psd]",
                                        "              , MAX([verarbeitungszeit#aus]) AS verarbeitungszeit",
                                        "              , [protokolltyp#aus] AS Protokolltyp",
                                        "           FROM TORDEREL.u_lod_aus_probeabrechnung",
                                        "          WHERE [bnr] = " + strBerater,
                                        "           AND [mnr] = " + strMandant,
                                        "           AND [abrechnung_stand#aus] = @Abrechnungsstand ",
                                        "           AND [protokolltyp#aus] = 0",
                                        "          GROUP BY [bnr]",
                                        "                 , [mnr]",
                                        "                 , [pnr#psd]",
                                        "                 , [protokolltyp#aus])Tab1",
                                        "     ON probe.[bnr] = Tab1.[bnr]",
                                        "    AND probe.[mnr] = Tab1.[mnr]",
                                        "    AND probe.[pnr#psd] = Tab1.[pnr#psd]",
                                        "    AND probe.[verarbeitungszeit#aus] = Tab1.[verarbeitungszeit]",
                                        "    AND probe.[protokolltyp#aus] = Tab1.[Protokolltyp]",
                                        "  WHERE probe.[bnr] = " + strBerater,
                                        "   AND probe.[mnr] = " + strMandant,
                                        "   AND probe.[abrechnung_stand#aus] = @Abrechnungsstand",
                                        "  ORDER BY probe.[bnr]",
                                        "         , probe.[mnr]",
                                        "         , probe.[pnr#psd] ");
            }
            DataTable dtCurrent = dbLodas.GetDataTable(strQuery, null, new SqlParameter("@Abrechnungsstand", dtAbrechnungsstand));
            StringBuilder sbProbeabrechnung = new StringBuilder();

            // Printouts are appended back to back without a separator; only the Probeabrechnung
            // column is read here.
            foreach (DataRow oItem in dtCurrent.Rows)
            {
                sbProbeabrechnung.Append(oItem["Probeabrechnung"].ToString());
            }

            // An empty result gives an empty string, for which ExtractBN returns null.
            return ExtractBN(sbProbeabrechnung.ToString());
        }

        /// <summary>
        /// Analyze passes the vorname-name field here; an exact, case-sensitive match makes it skip
        /// that payslip, so no rows of it are written.
        /// </summary>
        protected override bool CheckForInvalidAccountingProbation(string value)
        {
            return value.Equals("Keine Brutto-Netto-Abrechnung");
        }
    }
}
