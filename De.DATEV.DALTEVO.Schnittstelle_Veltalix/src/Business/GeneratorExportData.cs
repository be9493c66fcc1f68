/*
 * Turns the imported payroll rows held in local work tables into one card order row per employee,
 * and writes a semicolon-separated protocol of employees with negative or zero amounts. Both
 * generators follow the same path. They fetch the distinct personnel numbers, load each employee's
 * wage-type rows, sum the amounts into the load amount, and derive salutation, printed name line
 * and delivery address before storing the row through AppDataContext. Missing salutations and
 * overlong names are reported through out flags instead of stopping the run.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using De.Torderel.DALTEVO.Framework.Utils;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Data;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Business
{
    public class GeneratorExportData
    {
        /// <summary>Get summary per pers. number</summary>
        /// <param name="sammelLieferung">True for summery delivery, false otherwise.</param>
        /// <param name="bnr">Consultant number.</param>
        /// <param name="mnr">Client number.</param>
        /// <param name="anredeMissing">Anrede is missing. </param>
        /// <param name="aufdruckZeile1TooLong">Aufdruckzeile 1 too long. </param>
        public void GenerateExportDataFromBuBe(bool sammelLieferung, int bnr, int mnr, out bool anredeMissing, out bool aufdruckZeile1TooLong)
        {
            // Both flags start false and are only ever raised, so a single affected employee sets
            // them for the whole run.
            anredeMissing = false;
            aufdruckZeile1TooLong = false;
            var appDataContext = new AppDataContext();

            var tableDistinctPnr = appDataContext.GetDistinctPnrBuBe();

            // Finding no personnel numbers at all is treated as an error and aborts the run before
            // anything is written.
            if (tableDistinctPnr == null || tableDistinctPnr.Rows.Count == 0)
            {
                var msg = @"Für den abgerufenen Zeitraum bzw. Berater/Mandanten wurden keine Daten im Rechnungszentrum gefunden.";
                LoggingService.Log(LogLevelEnum.Error, msg);
                throw new Exception(msg);
            }

            foreach (DataRow row in tableDistinctPnr.Rows)
            {
                // The table only serves to create a row with the export schema; the row is never
                // added to it and goes straight to WriteExportRow.
                var exportTable = new AppDataSet.ExportDataDataTable();
                // Personnel numbers are padded to five digits, so 42 becomes '00042', and this
                // padded form is used for the lookup and in the messages.
                var pnr = row[0].ToString().PadLeft(5, '0');
                var tempLodasData = appDataContext.GetLocalBuBeDataPerPersNr(pnr, bnr, mnr);

                var exportRow = exportTable.NewExportDataRow();
                // An employee without detail rows is logged as a warning and skipped, so no export
                // row is written for them.
                if (tempLodasData == null || tempLodasData.Rows.Count == 0)
                {
                    var message = @"Keine zu exportierenden Daten gefunden zur Personalnummer '" + pnr + @".";
                    LoggingService.Log(LogLevelEnum.Warn, message);
                    continue;
                }

                exportRow.Land = @"DEU";

                var strLohnarten = "";
                // All rows of one employee are folded into a single export row. Amounts add up,
                // while name, salutation and address fields are overwritten on each pass, so the
                // values of the last row remain.
                foreach (AppDataSet.LodasDataRow r in tempLodasData.Rows)
                {
                    // Builds a comma-separated list of the summed wage types for the debug log;
                    // rows with 100, 200 and 300 give '100, 200, 300'.
                    if (tempLodasData.Rows.IndexOf(r) == (tempLodasData.Rows.Count - 1))
                    {
                        strLohnarten += r.Lohnart;
                    }
                    else
                    {
                        strLohnarten = strLohnarten + r.Lohnart + @", ";
                    }

                    exportRow.Aufladebetrag += (double)r.Betrag;
                    exportRow.ID = r.PersNr;

                    // Codes '0' and '1' map to Herr and Frau. Any other value leaves the
                    // salutation empty and raises anredeMissing without stopping the export.
                    switch (r.Geschlecht)
                    {
                        case @"0":
                            exportRow.Anrede = @"Herr";
                            break;
                        case @"1":
                            exportRow.Anrede = @"Frau";
                            break;
                        default:
                            exportRow.Anrede = string.Empty;
                            anredeMissing = true;
                            break;
                    }

                    exportRow.Vorname = r.Vorname;
                    exportRow.Name = r.Familienname;

                    var vorNameLength = r.Vorname.Length;
                    var famNameLength = r.Familienname.Length;

                    // Chooses the printed name line by length. 'Anna' (4) and 'Schmidt' (7) sum to
                    // 11 and give 'Anna Schmidt'. A 12-letter first name with a 15-letter surname
                    // sums to 27, so the initial form is used: 'M. ' plus the surname, 18
                    // characters in all. A 20-letter surname is printed alone. From 21 letters on,
                    // the flag is raised and AufdruckZeile1 is not set in this pass.
                    if ((vorNameLength + famNameLength) <= 19) // Vorname + ' ' + Familienname <= 20
                    {
                        exportRow.AufdruckZeile1 = r.Vorname + " " + r.Familienname;
                    }
                    else if (famNameLength <= 17) // Vorname[0] + ". " + Familienname <= 20
                    {
                        exportRow.AufdruckZeile1 = r.Vorname.Substring(0, 1) + ". " + r.Familienname;
                    }
                    else if (famNameLength <= 20) // Familienname <= 20
                    {
                        exportRow.AufdruckZeile1 = r.Familienname;
                    }
                    else
                    {
                        aufdruckZeile1TooLong = true;
                    }

                    exportRow.AufdruckZeile2 = "";

                    // A collective delivery sends the card to the company address, otherwise it
                    // goes to the employee's private address. Postcodes are left-padded with
                    // zeros, so '1067' becomes '01067'.
                    if (sammelLieferung)
                    {
                        exportRow.Adresszeile1 = r.Unternehmensname;
                        exportRow.Adresszeile2 = r.StrasseUnternehmen;
                        exportRow.Ort = r.OrtUnternehmen;
                        exportRow.PLZ = r.PlzUnternehmen.PadLeft(5, '0');
                    }
                    else
                    {
                        exportRow.Adresszeile1 = r.StrassePrivat;
                        exportRow.Adresszeile2 = @"";
                        exportRow.Ort = r.OrtPrivat;
                        exportRow.PLZ = r.PlzPrivat.PadLeft(5, '0');
                    }

                    exportRow.Adresszusatz = @"";
                    exportRow.EMail = r.EMail;
                    exportRow.Einloesegebiet = @"";
                    exportRow.ZusatzInfo = @"";
                }

                var strLohnartenMessage = $"Aufsummierte Lohnarten bei Personalnummer '{pnr}': {strLohnarten}";
                LoggingService.Log(LogLevelEnum.Debug, strLohnartenMessage);

                // A failing write stops the whole run; rows already written for earlier personnel
                // numbers are not rolled back here.
                try
                {
                    appDataContext.WriteExportRow(exportRow);
                }
                catch (Exception ex)
                {
                    var msg = "Fehler beim Schreiben eines Export-Datensatzes zu Personalnummer '" + pnr +
                              @"': " + Environment.NewLine +
                              ex.Message;
                    LoggingService.Log(LogLevelEnum.Error, msg);
                    throw new Exception(msg);
                }
            }
        }

        /// <summary>Get summary per pers. number</summary>
        /// <param name="sammelLieferung">True for summary delivery, false otherwise.</param>
        /// <param name="bnr">Consultant number.</param>
        /// <param name="mnr">Client number.</param>
        /// <param name="anredeMissing">Anrede is missing. </param>
        /// <param name="aufdruckZeile1TooLong">Aufdruckzeile 1 too long. </param>
        public void GenerateExportDataFromLuG(bool sammelLieferung, int bnr, int mnr, out bool anredeMissing, out bool aufdruckZeile1TooLong)
        {
            anredeMissing = false;
            aufdruckZeile1TooLong = false;
            var appDataContext = new AppDataContext();

            // Reads the personnel numbers from the Lohn und Gehalt work table that ImporterLug
            // fills; an empty result aborts the run as in the computing-centre variant.
            var tableDistinctPnr = appDataContext.GetDistinctPnrLug();

            if (tableDistinctPnr == null || tableDistinctPnr.Rows.Count == 0)
            {
                var msg = @"Keine Daten in der LuG-Zwischentabelle gefunden.";
                LoggingService.Log(LogLevelEnum.Error, msg);
                throw new Exception(msg);
            }

            foreach (DataRow row in tableDistinctPnr.Rows)
            {
                var exportTable = new AppDataSet.ExportDataDataTable();
                // Uses the same padding and per-employee lookup as GenerateExportDataFromBuBe,
                // here against the Lohn und Gehalt rows.
                var pnr = row[0].ToString().PadLeft(5, '0');
                var tempLugData = appDataContext.GetLocalLugDataPerPersNr(pnr, bnr, mnr);

                var exportRow = exportTable.NewExportDataRow();
                if (tempLugData == null || tempLugData.Rows.Count == 0)
                {
                    var message = @"Keine zu exportierenden Daten gefunden zur Personalnummer '" + pnr + @".";
                    LoggingService.Log(LogLevelEnum.Warn, message);
                    continue;
                }

                exportRow.Land = @"DEU";

                var strLohnarten = "";

                // Fields are folded as in GenerateExportDataFromBuBe. The only differences are the
                // LugDataRow columns, Mitarbeiternummer as ID, and the gender codes.
                foreach (AppDataSet.LugDataRow r in tempLugData.Rows)
                {
                    if (tempLugData.Rows.IndexOf(r) == (tempLugData.Rows.Count - 1))
                    {
                        strLohnarten += r.Lohnart;
                    }
                    else
                    {
                        strLohnarten = strLohnarten + r.Lohnart + @", ";
                    }

                    exportRow.Aufladebetrag += (double)r.Betrag;
                    exportRow.ID = r.Mitarbeiternummer;

                    // Gender arrives as 'm' or 'w' from LUG_Enum_Short in the import query.
                    // Anything else, including an empty value, leaves the salutation empty and
                    // raises anredeMissing.
                    switch (r.Geschlecht)
                    {
                        case @"m":
                            exportRow.Anrede = @"Herr";
                            break;
                        case @"w":
                            exportRow.Anrede = @"Frau";
                            break;
                        default:
                            exportRow.Anrede = string.Empty;
                            anredeMissing = true;
                            break;
                    }

                    exportRow.Vorname = r.Vorname;
                    exportRow.Name = r.Familienname;

                    var vorNameLength = r.Vorname.Length;
                    var famNameLength = r.Familienname.Length;

                    // Applies the same name-line rules as above; a 22-letter surname, for example,
                    // raises aufdruckZeile1TooLong and leaves the line unset.
                    if ((vorNameLength + famNameLength) <= 19) // Vorname + ' ' + Familienname <= 20
                    {
                        exportRow.AufdruckZeile1 = r.Vorname + " " + r.Familienname;
                    }
                    else if (famNameLength <= 17) // Vorname[0] + ". " + Familienname <= 20
                    {
                        exportRow.AufdruckZeile1 = r.Vorname.Substring(0, 1) + ". " + r.Familienname;
                    }
                    else if (famNameLength <= 20) // Familienname <= 20
                    {
                        exportRow.AufdruckZeile1 = r.Familienname;
                    }
                    else
                    {
                        aufdruckZeile1TooLong = true;
                    }

                    exportRow.AufdruckZeile2 = "";

                    if (sammelLieferung)
                    {
                        exportRow.Adresszeile1 = r.Unternehmensname;
                        exportRow.Adresszeile2 = r.StrasseUnternehmen;
                        exportRow.Ort = r.OrtUnternehmen;
                        exportRow.PLZ = r.PlzUnternehmen.PadLeft(5, '0');
                    }
                    else
                    {
                        exportRow.Adresszeile1 = r.StrassePrivat;
                        exportRow.Adresszeile2 = @"";
                        exportRow.Ort = r.OrtPrivat;
                        exportRow.PLZ = r.PlzPrivat.PadLeft(5, '0');
                    }

                    exportRow.Adresszusatz = @"";
                    exportRow.EMail = r.EMail;
                    exportRow.Einloesegebiet = @"";
                    exportRow.ZusatzInfo = @"";
                }

                var strLohnartenMessage = $"Aufsummierte Lohnarten bei Personalnummer '{pnr}': {strLohnarten}";
                LoggingService.Log(LogLevelEnum.Debug, strLohnartenMessage);

                try
                {
                    appDataContext.WriteExportRow(exportRow);
                }
                catch (Exception ex)
                {
                    var msg = "Fehler beim Schreiben eines Export-Datensatzes zu Personalnummer '" + pnr +
                              @"': " + Environment.NewLine +
                              ex.Message;
                    LoggingService.Log(LogLevelEnum.Error, msg);
                    throw new Exception(msg);
                }
            }
        }

        /// <summary>Generates a protocol showing all pers. numbers with negative or null amounts</summary>
        /// <param name="isLodas">True for lodas, false for lug.</param>
        /// <param name="outputFilePath">File to export.</param>
        /// <param name="bnr">Consultant number.</param>
        /// <param name="mnr">Client number.</param>
        public void GenerateNegOrNullProtocol(bool isLodas, string outputFilePath, int bnr, int mnr)
        {
            var context = new AppDataContext();

            try
            {
                DataTable protocolDataTable;
                // The flag picks the work table: computing-centre data for LODAS, the Lohn und
                // Gehalt table otherwise.
                if (isLodas)
                {
                    protocolDataTable = context.GetNegOrNullBuBeData(bnr, mnr);
                }
                else
                {
                    protocolDataTable = context.GetNegOrNullLocalLugData(bnr, mnr);
                }

                WriteProtocoll(protocolDataTable, outputFilePath);
            }
            catch (Exception e)
            {
                // Any error from reading or writing is rethrown with a German prefix followed by
                // the original message; it is not logged here.
                throw new Exception("Fehler beim Erzeugen des Protokolls für negative bzw. Null-Werte: " + e.Message);
            }
        }

        /// <summary>Writes protocol, showing all pers. numbers with negative or null amounts</summary>
        /// <param name="protocolDataTable">Protocol data from LUG or LODAS</param>
        /// <param name="outputFilePath">Target path directory</param>
        private static void WriteProtocoll(DataTable protocolDataTable, string outputFilePath)
        {
            // The protocol is written next to the export file under a derived name; for example,
            // 'D:\Out\Karten.xlsx' gives 'D:\Out\Protokoll_Karten.csv'.
            var outputDir = Path.GetDirectoryName(outputFilePath);
            var fileName = Path.GetFileNameWithoutExtension(outputFilePath);

            var completeFilePath = Path.Combine(outputDir, "Protokoll_" + fileName + ".csv");

            var sb = new StringBuilder();

            if (protocolDataTable.Rows.Count > 0)
            {
                // The heading ends with an extra line break, so a blank line separates it from the
                // column names.
                sb.AppendLine("Folgende Datensätze enthalten negative bzw. keine Beträge: " + System.Environment.NewLine);

                // Header column creation
                var columnNames = protocolDataTable.Columns.Cast<DataColumn>().
                    Select(column => column.ColumnName);
                sb.AppendLine(string.Join(";", columnNames));

                // Row data
                foreach (DataRow row in protocolDataTable.Rows)
                {
                    // Each value is turned into text with ToString and joined with ';', so DBNull
                    // becomes an empty field.
                    var fields = row.ItemArray.Select(field => field.ToString());
                    sb.AppendLine(string.Join(";", fields));
                }
            }
            else
            {
                // An empty table still produces a file, which holds only this sentence.
                sb.AppendLine("Es wurden keine Datensätze gefunden, welche negative bzw. keine Beträge enthalten.");
            }

            // ISO-8859-1 stores German umlauts as single bytes; an existing file of the same name
            // is overwritten.
            File.WriteAllText(completeFilePath, sb.ToString(), Encoding.GetEncoding("iso-8859-1"));
        }
    }
}
