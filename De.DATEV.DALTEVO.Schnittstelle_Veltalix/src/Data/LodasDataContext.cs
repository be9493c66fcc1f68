/*
 * Runs three read-only queries against the LODAS payroll database over one shared connection and
 * returns the results as tables: all consultant/client pairs with a company name, the billing
 * status date of one client, and the wage types of one client. Each method wraps its command and
 * reader in using blocks and loads the whole result into a fresh DataTable. On any failure it logs
 * the error and throws a new exception with a German message, so callers get either a full table
 * or an exception.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using static Common;
using De.Torderel.DALTEVO.Framework.Utils;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Data
{
    public class LodasDataContext
    {
        /// <summary>
        /// Taken from LodasDb when the instance is created and shared by every query here. This
        /// class neither opens nor disposes it, so it must already be open when a method runs,
        /// because ExecuteReader needs an open connection.
        /// </summary>
        private readonly SqlConnection _sqlCon = LodasDb.Connection.Connection;

        /// <summary>Get pairs of consultant-client-numbers from LODAS.</summary>
        /// <returns>DataTable with pairs of consultant-client-numbers.</returns>
        public AppDataSet.BeraterMandantDataTable GetPairOfConsultantClientLod()
        {
            var beraterMandantenTable = new AppDataSet.BeraterMandantDataTable();

            try
            {
                // ROW_NUMBER numbers the rows 1, 2, 3 … in ascending consultant order to fill ID.
                // The company name uses the short name and falls back to the long name only when
                // the short one is NULL.
                using (var comGetPairs = new SqlCommand(@"SELECT 
                            ROW_NUMBER() OVER(ORDER BY bnr asc) AS ID
                           , bnr AS Berater
                           , mnr AS Mandant
                           , CASE
                             WHEN name_unternehmen_kurz#mad IS NULL 
                                THEN name_unternehmen_lang#mad
                              ELSE name_unternehmen_kurz#mad
                             END AS Unternehmensname                           
                           FROM [DATEV].[u_lod_mpd_adr_daten]", _sqlCon))
                {
                    using (var readerBeraterMandant = comGetPairs.ExecuteReader())
                    {
                        beraterMandantenTable.Load(readerBeraterMandant);
                    }
                }
            }
            catch (Exception ex)
            {
                var msg = "Fehler Lodas-Zugriff";
                LoggingService.Log(LogLevelEnum.Error, msg + Environment.NewLine + ex.Message);
                // Only the fixed message reaches the caller; the database error text appears in
                // the log entry alone.
                throw new Exception(msg);
            }

            return beraterMandantenTable;
        }

        /// <summary>Get dates from LODAS specifying up to which day the data is in process.</summary>
        /// <param name="bnr">Consultant number.</param>
        /// <param name="mnr">Client number.</param>
        /// <returns>DataTable with one row containing the date. </returns>
        public DataTable GetAbrechnungsstand(int bnr, int mnr)
        {
            var abrechnungsstandTable = new DataTable();

            try
            {
                // MIN over a subquery without an outer GROUP BY always yields exactly one row: the
                // earliest non-null abrechnung_stand of the client, or NULL when the client has
                // none. The column has no name, so readers must access it by position.
                using (var comGetAbrStand = new SqlCommand(@"SELECT MIN(AbrStand)
                                       FROM
                                       (
                                            SELECT [abrechnung_stand] AS AbrStand
                                            FROM [DATEV].[u_lod_mv_mandant_verwaltung] 
                                            WHERE bnr = @Berater AND mnr = @Mandant  AND abrechnung_stand IS NOT NULL GROUP BY [abrechnung_stand]) AS GroupAbrechnungstand", _sqlCon))
                {
                    // Both numbers are passed as typed int parameters, so the SQL text never
                    // contains the values themselves.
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
                var msg = "Fehler beim Ermitteln des Abrechnungsstands aus Lodas";
                LoggingService.Log(LogLevelEnum.Error, msg + Environment.NewLine + ex.Message);
                throw new Exception(msg);
            }

            return abrechnungsstandTable;
        }

        /// <summary>Get the selectable data of the LODAS-payroll wage types.</summary>
        /// <param name="bnr">Consultant number.</param>
        /// <param name="mnr">Client number.</param>
        /// <returns>List of payroll-wage types.</returns>
        public AppDataSet.LohnartenDataTable GetVerfuegbareLohnartenLodas(int bnr, int mnr)
        {
            var lohnartenDataTable = new AppDataSet.LohnartenDataTable();

            try
            {
                // Rows are sorted by the client's own wage type number. bnr and mnr are selected
                // as well, matching the column set returned by GetVerfuegbareLohnartenLug.
                using (var comGetLohnarten = new SqlCommand(@"SELECT [la_eigene#mpd] AS Lohnart, [la_bezeichnung#mpd] AS Bezeichnung, [bnr], [mnr] FROM [DATEV].[u_lod_mpd_lohnart] WHERE [bnr] = @Berater AND [mnr] = @Mandant ORDER BY [la_eigene#mpd]", _sqlCon))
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
                // Unlike the other two methods, the thrown message also carries the database error
                // text.
                var msg = "Fehler beim Einlesen der Lohnarten aus LODAS." + Environment.NewLine + ex.Message;
                LoggingService.Log(LogLevelEnum.Error, msg);
                throw new Exception(msg);
            }

            return lohnartenDataTable;
        }
    }

}
