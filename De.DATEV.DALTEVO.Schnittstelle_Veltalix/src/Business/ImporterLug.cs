/*
 * Imports one month of Lohn und Gehalt booking data for a client into the local work table. It
 * derives the last day of the month, queries the payroll database for that date and bulk-copies
 * the result.
 */
using System;
using De.Torderel.DALTEVO.Framework.Utils;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Data;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Business
{
    public class ImporterLug
    {
        /// <summary>Import the data from Lohn und Gehalt and copy it to local table.</summary>
        /// <param name="bnr">Consultant number.</param>
        /// <param name="mnr">Client number.</param>
        /// <param name="monat">Month.</param>
        /// <param name="jahr">Year.</param>
        /// <param name="nachberechnungBeachten">True, when value should be declared.</param>
        public void ImportDataFromLugToLocal(int bnr, int mnr, int monat, int jahr, bool nachberechnungBeachten)
        {
            // The date is the last day of the month, so February 2024 gives '20240229'. A month
            // outside 1–12 throws from DateTime before any query runs.
            var endDayOfmonth = new DateTime(jahr, monat, DateTime.DaysInMonth(jahr, monat));
            var dateTo = endDayOfmonth.ToString("yyyyMMdd");

            var lugDataContext = new LugDataContext();
            var appDataContext = new AppDataContext();

            // Errors from the query are thrown by LugDataContext itself; only the bulk copy is
            // wrapped here.
            var lugData = lugDataContext.GetDataFromLugDb(bnr, mnr, dateTo, nachberechnungBeachten);
            try
            {
                appDataContext.BulkCopyLugDataTable(lugData);
            }
            catch (Exception ex)
            {
                var msg = "Kopiervorgang der aus LuG importierten Daten in die lokale Datenbank fehlgeschlagen: " + Environment.NewLine + ex.Message;
                LoggingService.Log(LogLevelEnum.Error, msg);
                throw new Exception(msg);
            }
        }
    }

}
