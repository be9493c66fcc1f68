/*
 * Reads from the Lohn und Gehalt payroll database over one shared connection: the
 * consultant/client pairs, the billing month of a client, its wage types, and the booking amounts
 * per employee for one month. The last query feeds the import into a local work table, where
 * amounts are later summed per employee; the other three return small lookup tables. Every method
 * loads the full result into a new DataTable inside using blocks. On failure it logs the error and
 * throws a new exception with a German message.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using static Common;
using De.Torderel.DALTEVO.Framework.Utils;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Data
{
    public class LugDataContext
    {
        /// <summary>
        /// Taken from LugDb when the instance is created and used by every command here. It is
        /// never opened or disposed in this class, so it has to be open before any method is
        /// called.
        /// </summary>
        private readonly SqlConnection _sqlCon = LugDb.Connection.Connection;

        /// <summary>Get pairs of consultant-client-numbers from Lohn und Gehalt.</summary>
        /// <returns>DataTable with pairs of consultant-client-numbers.</returns>
        public AppDataSet.BeraterMandantDataTable GetPairOfConsultantClientLug()
        {
            var beraterMandantenTable = new AppDataSet.BeraterMandantDataTable();

            try
            {
                // ID is a running number 1, 2, 3 … by ascending consultant number. The client
                // column comes from Mandant_ZMSD_Nr and the name from Interner_Name.
                using (var comGetPairs = new SqlCommand(@"SELECT 
                            ROW_NUMBER() OVER(ORDER BY Beraternr asc) AS ID
                           , Beraternr AS Berater
                           , Mandant_ZMSD_Nr AS Mandant
                           , Interner_Name AS Unternehmensname                           
                           FROM [DATEV].[k714]", _sqlCon))
                {
                    using (var readerBeraterMandant = comGetPairs.ExecuteReader())
                    {
                        beraterMandantenTable.Load(readerBeraterMandant);
                    }
                }
            }
            catch (Exception ex)
            {
                var msg = "Fehler LuG-Zugriff";
                LoggingService.Log(LogLevelEnum.Error, msg + Environment.NewLine + ex.Message);
                throw new Exception(msg);
            }

            return beraterMandantenTable;
        }

        /// <summary>Get dates from LUG specifying up to which day the data is in process.</summary>
        /// <param name="bnr">Consultant number.</param>
        /// <param name="mnr">Client number.</param>
        /// <returns>DataTable with one row containing the date. </returns>
        public DataTable GetAbrechnungsstand(int bnr, int mnr)
        {
            var abrechnungsstandTable = new DataTable();

            try
            {
                // Returns the month before the current billing date, or the month before the first
                // month still to be billed when no current billing date is set; for example, a
                // current billing date in March gives a value in February. The client is matched
                // on Mandant_ZMSD_Nr, as in the pair list. When no k714/k947 pair matches, the
                // table comes back empty.
                using (var comGetAbrStand = new SqlCommand(@"SELECT
                               DATEADD(MONTH, -1, ISNULL(k947.M_AktAbrDatum, k947.M_ErsterAbzuschlMonat)) aktAbrMonat
                                 FROM datev.k714 AS k714
                                , datev.k947 AS k947
                                WHERE k714.MDTVerarbeitungsstand = k947.ownerid
                                AND Beraternr = @Berater AND Mandant_ZMSD_Nr = @Mandant ", _sqlCon))
                {
                    comGetAbrStand.Parameters.Add(new SqlParameter("@Berater", SqlDbType.Int) { Value = bnr });
                    comGetAbrStand.Parameters.Add(new SqlParameter("@Mandant", SqlDbType.Int) { Value = mnr });

                    using (var readerAbrStand = comGetAbrStand.ExecuteReader())
                    {
                        abrechnungsstandTable.Load(readerAbrStand);
                    }
                }
            }
            catch (Exception ex)
            {
                var msg = "Fehler beim Ermitteln des Abrechnungsstands aus Lohn und Gehalt." + Environment.NewLine + ex.Message;
                LoggingService.Log(LogLevelEnum.Error, msg);
                throw new Exception(msg);
            }

            return abrechnungsstandTable;
        }

        /// <summary>Get the selectable data of the LUG-payroll wage types.</summary>
        /// <param name="bnr">Consultant number.</param>
        /// <param name="mnr">Client number.</param>
        /// <returns>List of payroll-wage types.</returns>
        public AppDataSet.LohnartenDataTable GetVerfuegbareLohnartenLug(int bnr, int mnr)
        {
            var lohnartenDataTable = new AppDataSet.LohnartenDataTable();

            try
            {
                // The LEFT OUTER JOIN keeps the client row even when no wage type set is linked.
                // In that case one row with NULL Lohnart and Bezeichnung comes back instead of an
                // empty table.
                using (var comGetLohnarten = new SqlCommand(@"SELECT k163420011760.Lohnartnummer AS Lohnart
	                            , k163420011760.Lohnartenname AS Bezeichnung
	                            , k71420011000.Beraternr AS bnr
	                            , k71420011000.Mandant_ZMSD_Nr AS mnr
	                            FROM DATEV.k714 AS k71420011000 
	                            LEFT OUTER JOIN DATEV.k1634 AS k163420011760 
	                            ON ( k163420011760.ownerId = k71420011000.SetLohnarten )  
	                            WHERE (( k71420011000.Mandant_ZMSD_Nr = @Mandant 
	                            AND k71420011000.Beraternr = @Berater))
	                            ORDER BY Lohnartnummer", _sqlCon))
                {
                    comGetLohnarten.Parameters.Add(new SqlParameter("@Berater", SqlDbType.Int) { Value = bnr });
                    comGetLohnarten.Parameters.Add(new SqlParameter("@Mandant", SqlDbType.Int) { Value = mnr });

                    using (var readerLohnarten = comGetLohnarten.ExecuteReader())
                    {
                        lohnartenDataTable.Load(readerLohnarten);
                    }
                }
            }
            catch (Exception ex)
            {
                var msg = "Fehler beim Einlesen der Lohnarten aus Lohn und Gehalt." + Environment.NewLine + ex.Message;
                LoggingService.Log(LogLevelEnum.Error, msg);
                throw new Exception(msg);
            }

            return lohnartenDataTable;
        }

        /// <summary>Get the data from LUG and copy it to temporary table.</summary>
        /// <param name="bnr">Consultant number.</param>
        /// <param name="mnr">Client number.</param>
        /// <param name="date">Date (YYYYMMDD) set to last day of processing month to get the billing status.</param>
        /// <param name="nachberechnungBeachten">True, if value should be declared, false otherwise.</param>
        /// <returns>Data from LUG as DataTable.</returns>
        public DataTable GetDataFromLugDb(int bnr, int mnr, string date, bool nachberechnungBeachten)
        {
            var importDataTable = new DataTable();

            try
            {
                // Starts from the client row in k714 and left-joins the main site address
                // (Hauptsitz = 'J'), the employees for which LUG_MABeschaeftigt returns 'J' on
                // @Datum, and the bookings of the run dated @Datum. Bookings are matched by P_Nr
                // and kept only when their amount is non-zero and Zeilenkennzeichen is at most 40.
                // Betrag is negated when LUG_Schalter(Soll) is 'J', so 50.00 becomes -50.00, and
                // NULL becomes 0. Because all joins are outer, an employee without bookings still
                // yields a row with Betrag 0 and Lohnart NULL.
                var query = @"
                                SELECT 
                                    k550.Mitarbeiternummer AS Mitarbeiternummer
                                    , k550.Vorname_Name_MA_Allgemeine_Daten AS Vorname
                                    , k550.Familienname_Name_MA_Allgemeine_Daten AS Familienname
                                    , DATEV.LUG_Enum_Short(8032, k550.Geschlecht_MA_Allgemeine_Daten) AS Geschlecht
                                    , k714.MDT_Kurzname AS Unternehmensname
                                    , ISNULL(k550.MA_Strasse_Adresse_MA_Allgemeine_Daten, '') + ISNULL(' ' + k550.MA_Hausnr_Adresse_MA_Allgemeine_Daten, '') AS StrassePrivat
                                    , k726.Strasse_Nr_Address AS StrasseUnternehmen
                                    , k550.MA_Ort_Adresse_MA_Allgemeine_Daten AS OrtPrivat
                                    , k726.Ort_Address AS OrtUnternehmen
                                    , k550.Duevo_PLZ_Adresse_MA_Allgemeine_Daten AS PlzPrivat
                                    , k726.Postleitzahl_Address AS PlzUnternehmen
                                    , 'DEU' AS Land
                                    , '' AS EMail
                                    , (isnull(CASE WHEN DATEV.LUG_Schalter(k789.Soll) = 'J' THEN k789.Betrag * (-1) ELSE k789.Betrag END, 0.)) AS Betrag
                                    , k789.LA_Nr AS Lohnart
                                FROM 
                                    DATEV.k714 AS k714 LEFT OUTER JOIN 
                                    DATEV.k726 AS k726 
                                    ON ( k726.ownerId = k714.Betriebsstaetten  AND k726.Hauptsitz = 'J') LEFT OUTER JOIN 
                                    DATEV.k550 AS k550 
                                    ON ( k550.ownerId = k714.Arbeitnehmer  AND DATEV.LUG_MABeschaeftigt(cast(@Datum as datetime), cast(@Datum as datetime), k550.MA_EinAustr_MA_KalVw_MA_Kal, k550.MA_Verarbeitungsstand) = 'J') LEFT OUTER JOIN DATEV.k730 AS k730 
                                    ON ( k730.ownerId = k714.MDT_FIBU_KOST ) LEFT OUTER JOIN 
                                    DATEV.k735 AS k735 
                                    ON ( k735.ownerId = k730.FIBU_Bu_Liste  AND k735.Abrechnungsdat >= cast(@Datum as datetime) AND k735.Abrechnungsdat <= cast(@Datum as datetime)) LEFT OUTER JOIN 
                                    DATEV.k789V AS k789 ON ( k789.ownerId = k735.Einzelbuchungen  AND k789.Zeilenkennzeichen <= 40 AND k789.P_Nr = k550.Mitarbeiternummer AND ISNULL(k789.Betrag,0.) <> 0)  
                                WHERE 
                                    (( k714.Mandant_ZMSD_Nr = @Mandant AND k714.Beraternr = @Berater ))";

                // When the flag is false, only rows whose ZuDatum_Buchung equals @Datum remain.
                // The condition is appended after the closing WHERE parenthesis and so is combined
                // with AND; with the flag set, this filter is left out.
                if (!nachberechnungBeachten)
                {
                    query += Environment.NewLine + "AND ZuDatum_Buchung = cast(@Datum as datetime)";
                }

                using (var comGetData = new SqlCommand(query, _sqlCon))
                {
                    comGetData.Parameters.Add(new SqlParameter("@Berater", SqlDbType.Int) { Value = bnr });
                    comGetData.Parameters.Add(new SqlParameter("@Mandant", SqlDbType.Int) { Value = mnr });
                    // The date is passed as text, for example '20240229', and cast to datetime at
                    // each use inside the query. SQL Server reads this unseparated yyyyMMdd form
                    // independently of its language settings.
                    comGetData.Parameters.Add(new SqlParameter("@Datum", SqlDbType.NVarChar, 256) { Value = date });

                    using (var readerData = comGetData.ExecuteReader())
                    {
                        importDataTable.Load(readerData);
                    }
                }
            }
            catch (Exception ex)
            {
                // The database text is appended to the message both in the log and in the thrown
                // exception.
                var msg = "Fehler beim Einlesen der Daten aus Lohn und Gehalt. " + ex.Message;
                LoggingService.Log(LogLevelEnum.Error, msg);
                throw new Exception(msg);
            }

            return importDataTable;
        }
    }
}
