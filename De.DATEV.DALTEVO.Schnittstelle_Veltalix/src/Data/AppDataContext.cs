/*
 * Wraps all reads and writes against the DATEV tables of the local work database through one
 * shared SqlConnection taken from Common.AppWorkDb, which no method here opens or closes, so it
 * must already be open. For each advisor and client pair (bnr, mnr), the chosen wage types for the
 * Lodas and LuG sources are replaced as a whole: the old set is deleted, then the new entries are
 * inserted one by one. The per-employee readers match the raw data tables against those chosen
 * wage types and keep only positive amounts, while matching readers return the zero or negative
 * rows. Export rows are appended one at a time, and the Truncate methods empty the data and export
 * tables for all clients. Most failures are logged and rethrown as a plain Exception carrying the
 * table name and the original message.
 */
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper.Db;
using De.Torderel.DALTEVO.Framework.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Data
{
    public class AppDataContext
    {
        /// <summary>
        /// The connection is taken once, when the context is created, and every command shares it.
        /// Unless the connection allows multiple active result sets, only one data reader can be
        /// open on it at a time. That is why every reader below is closed by its using block before
        /// the method returns.
        /// </summary>
        private readonly SqlConnection _sqlCon = Common.AppWorkDb.Connection.Connection;

        /// <summary>
        /// Probes every table the application reads by running the readers with the placeholder
        /// numbers 1 and 1 and discarding their results; any exception, such as a missing table or
        /// column, turns into false. Only SELECT statements run here, so no data changes. Because
        /// the readers log before they rethrow, a failed probe still leaves an error entry in the
        /// log.
        /// </summary>
        public bool ValidateDatabase()
        {
            try
            {
                // Advisor 1 and client 1 need not exist, because an empty result still shows that
                // the table and the columns named in the query can be read.
                GetGewaehlteLohnartenLodas(1, 1);
                GetGewaehlteLohnartenLuG(1, 1);
                GetExportData();
                GetLocalBuBeData();
                GetLocalLugData();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Ruft die gewählten Lohnarten aus der DB ab
        /// </summary>
        public AppDataSet.LohnartenDataTable GetGewaehlteLohnartenLodas(int bnr, int mnr)
        {
            // The typed table is created before the try. On success it is always returned, and it
            // is empty rather than null when the pair has no selected wage types.
            var tableLodas = new AppDataSet.LohnartenDataTable();
            try
            {
                // ORDER BY Lohnart returns the rows in ascending wage type order, e.g. 100 before
                // 1200.
                var query = "SELECT Lohnart, Bezeichnung FROM [DATEV].[u_daltevo_GewaehlteLohnartenLodas] WHERE [bnr] = @Berater AND [mnr] = @Mandant ORDER BY Lohnart";

                using (var fillCommand = new SqlCommand(query, _sqlCon))
                {
                    // Both numbers are sent as typed Int parameters rather than being written into
                    // the SQL text.
                    var paramBnr = new SqlParameter("@Berater", SqlDbType.Int);
                    paramBnr.Value = bnr;
                    fillCommand.Parameters.Add(paramBnr);

                    var paramMnr = new SqlParameter("@Mandant", SqlDbType.Int);
                    paramMnr.Value = mnr;
                    fillCommand.Parameters.Add(paramMnr);

                    // Load reads the reader to its end, and the using then closes it so the shared
                    // connection is free for the next command.
                    using (var dr = fillCommand.ExecuteReader())
                        tableLodas.Load(dr);
                }
            }
            catch (Exception e)
            {
                var error = "Fehler beim Einlesen der Lohnarten aus der lokalen Tabelle 'u_daltevo_GewaehlteLohnartenLodas'." + Environment.NewLine + e.Message;

                LoggingService.Log(LogLevelEnum.Error, error);
                // Only the message text is carried over into the new exception; the type and stack
                // trace of the original exception are lost, so callers can tell failures apart
                // only by their message.
                throw new Exception(error);
            }
            return tableLodas;
        }

        /// <summary>
        /// Ruft die gewählten Lohnarten aus der DB ab
        /// </summary>
        public AppDataSet.LohnartenDataTable GetGewaehlteLohnartenLuG(int bnr, int mnr)
        {
            var tableLug = new AppDataSet.LohnartenDataTable();
            try
            {
                // Unlike the Lodas reader, this query has no ORDER BY, so the row order is
                // whatever the server returns.
                var query = "SELECT Lohnart, Bezeichnung FROM [DATEV].[u_daltevo_GewaehlteLohnartenLuG] WHERE [bnr] = @Berater AND [mnr] = @Mandant";

                using (var fillCommand = new SqlCommand(query, _sqlCon))
                {
                    var paramBnr = new SqlParameter("@Berater", SqlDbType.Int);
                    paramBnr.Value = bnr;
                    fillCommand.Parameters.Add(paramBnr);

                    var paramMnr = new SqlParameter("@Mandant", SqlDbType.Int);
                    paramMnr.Value = mnr;
                    fillCommand.Parameters.Add(paramMnr);

                    using (var dr = fillCommand.ExecuteReader())
                        tableLug.Load(dr);
                }
            }
            catch (Exception e)
            {
                var error = "Fehler beim Einlesen der Lohnarten aus der lokalen Tabelle 'u_daltevo_GewaehlteLohnartenLuG'." + Environment.NewLine + e.Message;

                LoggingService.Log(LogLevelEnum.Error, error);
                throw new Exception(error);
            }
            return tableLug;
        }

        /// <summary>
        /// Löscht die gewählten Lohnarten aus der Datenbank-Tabelle 'u_daltevo_GewaehlteLohnartenLodas'
        /// </summary>
        public void DeleteGewaehlteLohnartenLodas(int bnr, int mnr)
        {
            try
            {
                // Only the rows of this advisor and client pair are removed, and other pairs in
                // the same table keep their selection. If nothing matches, the delete affects no
                // rows and does not fail.
                var query = "DELETE FROM [DATEV].[u_daltevo_GewaehlteLohnartenLodas] WHERE [bnr] = @Berater AND [mnr] = @Mandant" + Environment.NewLine;

                // The transaction wraps a single statement and is committed right after it. If
                // ExecuteNonQuery throws, the using block disposes the uncommitted transaction,
                // which rolls it back.
                using (var tr = _sqlCon.BeginTransaction())
                {
                    // The command must be given tr: while the connection has a pending local
                    // transaction, SqlClient refuses to run commands that are not assigned to it.
                    using (var command = new SqlCommand(query, _sqlCon, tr))
                    {
                        var paramBnr = new SqlParameter("@Berater", SqlDbType.Int);
                        paramBnr.Value = bnr;
                        command.Parameters.Add(paramBnr);

                        var paramMnr = new SqlParameter("@Mandant", SqlDbType.Int);
                        paramMnr.Value = mnr;
                        command.Parameters.Add(paramMnr);

                        command.ExecuteNonQuery();
                    }

                    tr.Commit();
                }
            }
            catch (Exception e)
            {
                var error = "Fehler beim Löschen der Lohnarten in die lokalen Tabelle 'u_daltevo_GewaehlteLohnartenLodas'." + Environment.NewLine + e.Message;

                LoggingService.Log(LogLevelEnum.Error, error);
                throw new Exception(error);
            }
        }

        /// <summary>
        /// Schreibt die gewählten Lohnarten in die Datenbank-Tabelle 'u_daltevo_GewaehlteLohnartenLodas'
        /// </summary>
        public void WriteLohnartToGewaehlteLohnartenLodas(List<KeyValuePair<int, string>> lohnarten, int bnr, int mnr)
        {
            // Replaces the pair's selection. The delete runs and commits first, and then each
            // key/value pair is inserted and committed in its own transaction. If one insert
            // fails, the delete and the earlier inserts stay committed and the error is rethrown,
            // so the table can be left with only part of the list. An empty list just clears the
            // selection. Duplicate keys are passed to the database unchanged, and whether they are
            // rejected depends on the table's constraints.
            try
            {
                // Deleting before inserting makes the call replace the selection rather than merge
                // into it. For example, saving {100, 200} over a stored {100, 300} leaves exactly
                // 100 and 200.
                DeleteGewaehlteLohnartenLodas(bnr, mnr);

                foreach (var kvp in lohnarten)
                {
                    // The statement text is the same on every pass; only the parameter values
                    // change per item.
                    var query = "INSERT INTO [DATEV].[u_daltevo_GewaehlteLohnartenLodas] ([Lohnart], [Bezeichnung], [bnr], [mnr]) VALUES(@LohnartNr, @LohnartBez, @Berater, @Mandant)" + Environment.NewLine;

                    using (var tr = _sqlCon.BeginTransaction())
                    {
                        using (var command = new SqlCommand(query, _sqlCon, tr))
                        {
                            var paramBnr = new SqlParameter("@Berater", SqlDbType.Int);
                            paramBnr.Value = bnr;
                            command.Parameters.Add(paramBnr);

                            var paramMnr = new SqlParameter("@Mandant", SqlDbType.Int);
                            paramMnr.Value = mnr;
                            command.Parameters.Add(paramMnr);

                            // The key of each pair becomes the wage type number, and the value
                            // becomes the description, sent as NVarChar with size 256.
                            var paramLohnartNr = new SqlParameter("@LohnartNr", SqlDbType.Int);
                            paramLohnartNr.Value = kvp.Key;
                            command.Parameters.Add(paramLohnartNr);

                            var paramLohnartBez = new SqlParameter("@LohnartBez", SqlDbType.NVarChar, 256);
                            paramLohnartBez.Value = kvp.Value;
                            command.Parameters.Add(paramLohnartBez);

                            command.ExecuteNonQuery();
                        }

                        tr.Commit();
                    }
                }
            }
            catch (Exception e)
            {
                // This catch also receives the exception rethrown by
                // DeleteGewaehlteLohnartenLodas. A failed delete is therefore logged twice: once
                // with the delete message and once wrapped in this write message.
                var error = "Fehler beim Schreiben der Lohnarten in die lokalen Tabelle 'u_daltevo_GewaehlteLohnartenLodas'." + Environment.NewLine + e.Message;

                LoggingService.Log(LogLevelEnum.Error, error);
                throw new Exception(error);
            }
        }

        /// <summary>
        /// Löscht alle 'LuG' Daten aus der Datenbank Tabelle 'u_daltevo_GewaehlteLohnartenLuG'
        /// </summary>
        public void DeleteGewaehlteLohnartenLuG(int bnr, int mnr)
        {
            try
            {
                // Only rows of the given advisor and client pair are removed, and the selections
                // of other pairs stay in place.
                var query = "DELETE FROM [DATEV].[u_daltevo_GewaehlteLohnartenLuG] WHERE [bnr] = @Berater AND [mnr] = @Mandant" + Environment.NewLine;

                using (var tr = _sqlCon.BeginTransaction())
                {
                    using (var command = new SqlCommand(query, _sqlCon, tr))
                    {
                        var paramBnr = new SqlParameter("@Berater", SqlDbType.Int);
                        paramBnr.Value = bnr;
                        command.Parameters.Add(paramBnr);

                        var paramMnr = new SqlParameter("@Mandant", SqlDbType.Int);
                        paramMnr.Value = mnr;
                        command.Parameters.Add(paramMnr);

                        command.ExecuteNonQuery();
                    }

                    tr.Commit();
                }
            }
            catch (Exception e)
            {
                var error = "Fehler beim Löschen der Lohnarten in die lokalen Tabelle 'u_daltevo_GewaehlteLohnartenLuG'." + Environment.NewLine + e.Message;

                LoggingService.Log(LogLevelEnum.Error, error);
                throw new Exception(error);
            }
        }

        /// <summary>
        /// Schreibt die gewählten Lohnarten in die Datenbank-Tabelle 'u_daltevo_GewaehlteLohnartenLuG'
        /// </summary>
        public void WriteLohnartToGewaehlteLohnartenLuG(List<KeyValuePair<int, string>> lohnarten, int bnr, int mnr)
        {
            // Works like the Lodas writer against the LuG selection table: the pair's rows are
            // deleted, then each item is inserted in its own committed transaction. A failed
            // insert therefore leaves the delete and the earlier inserts in place.
            try
            {
                DeleteGewaehlteLohnartenLuG(bnr, mnr);

                foreach (var kvp in lohnarten)
                {
                    var query = "INSERT INTO [DATEV].[u_daltevo_GewaehlteLohnartenLuG] ([Lohnart], [Bezeichnung], [bnr], [mnr]) VALUES(@LohnartNr, @LohnartBez, @Berater, @Mandant)" + Environment.NewLine;

                    using (var tr = _sqlCon.BeginTransaction())
                    {
                        using (var command = new SqlCommand(query, _sqlCon, tr))
                        {
                            var paramBnr = new SqlParameter("@Berater", SqlDbType.Int);
                            paramBnr.Value = bnr;
                            command.Parameters.Add(paramBnr);

                            var paramMnr = new SqlParameter("@Mandant", SqlDbType.Int);
                            paramMnr.Value = mnr;
                            command.Parameters.Add(paramMnr);

                            var paramLohnartNr = new SqlParameter("@LohnartNr", SqlDbType.Int);
                            paramLohnartNr.Value = kvp.Key;
                            command.Parameters.Add(paramLohnartNr);

                            var paramLohnartBez = new SqlParameter("@LohnartBez", SqlDbType.NVarChar, 256);
                            paramLohnartBez.Value = kvp.Value;
                            command.Parameters.Add(paramLohnartBez);

                            command.ExecuteNonQuery();
                        }

                        tr.Commit();
                    }
                }
            }
            catch (Exception e)
            {
                // A failure in DeleteGewaehlteLohnartenLuG is logged there and then logged again
                // here inside this write message.
                var error = "Fehler beim Schreiben der Lohnarten in die lokalen Tabelle 'u_daltevo_GewaehlteLohnartenLuG'." + Environment.NewLine + e.Message;

                LoggingService.Log(LogLevelEnum.Error, error);
                throw new Exception(error);
            }
        }

        /// <summary>
        /// Ruft die bereits bestehenden und zur erneuten Bearbeitung angelegten Export-Daten aus der DB ab
        /// </summary>
        public DataTable GetExportData()
        {
            // The table is untyped, so its columns are whatever SELECT * returns from the export
            // table, in the table's column order.
            var tableExport = new DataTable();
            try
            {
                // The rows come back in ascending ID order. Since WriteExportRow takes the ID from
                // the caller, the caller decides this order.
                var query = "SELECT * FROM [DATEV].[u_daltevo_ExportData] ORDER BY [ID] ";

                using (var fillCommand = new SqlCommand(query, _sqlCon))
                {
                    using (var dr = fillCommand.ExecuteReader())
                        tableExport.Load(dr);
                }
            }
            catch (Exception e)
            {
                var error = "Fehler beim Einlesen der Export-Daten aus der lokalen Tabelle 'u_daltevo_ExportData'." + Environment.NewLine + e.Message;

                LoggingService.Log(LogLevelEnum.Error, error);
                throw new Exception(error);
            }
            return tableExport;
        }

        /// <summary>
        /// Schreibt das strukturierte Daten (Export) in die DB Tabelle.
        /// </summary>
        /// <param name="rowExport"></param>
        public void WriteExportRow(AppDataSet.ExportDataRow rowExport)
        {
            // Appends one row and deletes nothing first; removing earlier rows is done by
            // TruncateExportDataTable. The command is not given a transaction, so it commits on
            // its own as soon as it runs.
            try
            {
                // The column list names every target column explicitly, so the table's physical
                // column order does not matter. Each column is paired with the parameter of the
                // same name.
                var commandStr = "INSERT INTO [DATEV].[u_daltevo_ExportData]\r\n                                (\t  [AufdruckZeile2], [ID], [Anrede], [Vorname]\r\n\t                                , [Name], [AufdruckZeile1], [Adresszeile1], [Adresszeile2]\r\n\t                                , [Adresszusatz], [Ort], [PLZ], [Land]\r\n\t                                , [EMail], [Einloesegebiet], [ZusatzInfo], [Aufladebetrag]\r\n                                )\r\n                                VALUES\r\n                                (@AufdruckZeile2, @ID, @Anrede, @Vorname, @Name, @AufdruckZeile1, @Adresszeile1, @Adresszeile2, @Adresszusatz, @Ort\r\n                                , @PLZ, @Land, @EMail, @Einloesegebiet, @ZusatzInfo, @Aufladebetrag)";

                var writeCommand = new SqlCommand(commandStr, _sqlCon);

                // Each parameter here uses the (name, object) constructor with a Type object as
                // its placeholder value. The assignment on the next line replaces that value, so
                // the SQL type is inferred from the actual row value, e.g. a string becomes
                // NVarChar.
                var paramAufdruck2 = new SqlParameter("@AufdruckZeile2", rowExport.AufdruckZeile2.GetType());
                paramAufdruck2.Value = rowExport.AufdruckZeile2;
                writeCommand.Parameters.Add(paramAufdruck2);

                // ID is taken from the row like every other column; nothing in this method
                // generates it.
                var paramID = new SqlParameter("@ID", rowExport.ID.GetType());
                paramID.Value = rowExport.ID;
                writeCommand.Parameters.Add(paramID);

                var paramAnrede = new SqlParameter("@Anrede", rowExport.Anrede.GetType());
                paramAnrede.Value = rowExport.Anrede;
                writeCommand.Parameters.Add(paramAnrede);

                var paramVorname = new SqlParameter("@Vorname", rowExport.Vorname.GetType());
                paramVorname.Value = rowExport.Vorname;
                writeCommand.Parameters.Add(paramVorname);

                var paramName = new SqlParameter("@Name", rowExport.Name.GetType());
                paramName.Value = rowExport.Name;
                writeCommand.Parameters.Add(paramName);

                var paramAufdruck1 = new SqlParameter("@AufdruckZeile1", rowExport.AufdruckZeile1.GetType());
                paramAufdruck1.Value = rowExport.AufdruckZeile1;
                writeCommand.Parameters.Add(paramAufdruck1);

                var paramAdresslZ1 = new SqlParameter("@Adresszeile1", rowExport.Adresszeile1.GetType());
                paramAdresslZ1.Value = rowExport.Adresszeile1;
                writeCommand.Parameters.Add(paramAdresslZ1);

                var paramAdresslZ2 = new SqlParameter("@Adresszeile2", rowExport.Adresszeile2.GetType());
                paramAdresslZ2.Value = rowExport.Adresszeile2;
                writeCommand.Parameters.Add(paramAdresslZ2);

                var paramAdresszusatz = new SqlParameter("@Adresszusatz", rowExport.Adresszusatz.GetType());
                paramAdresszusatz.Value = rowExport.Adresszusatz;
                writeCommand.Parameters.Add(paramAdresszusatz);

                var paramOrt = new SqlParameter("@Ort", rowExport.Ort.GetType());
                paramOrt.Value = rowExport.Ort;
                writeCommand.Parameters.Add(paramOrt);

                var paramPLZ = new SqlParameter("@PLZ", rowExport.PLZ.GetType());
                paramPLZ.Value = rowExport.PLZ;
                writeCommand.Parameters.Add(paramPLZ);

                var paramLand = new SqlParameter("@Land", rowExport.Land.GetType());
                paramLand.Value = rowExport.Land;
                writeCommand.Parameters.Add(paramLand);

                var paramEmail = new SqlParameter("@EMail", rowExport.EMail.GetType());
                paramEmail.Value = rowExport.EMail;
                writeCommand.Parameters.Add(paramEmail);

                var paramLoesegebiet = new SqlParameter("@Einloesegebiet", rowExport.Einloesegebiet.GetType());
                paramLoesegebiet.Value = rowExport.Einloesegebiet;
                writeCommand.Parameters.Add(paramLoesegebiet);

                var paramZusatzInfo = new SqlParameter("@ZusatzInfo", rowExport.ZusatzInfo.GetType());
                paramZusatzInfo.Value = rowExport.ZusatzInfo;
                writeCommand.Parameters.Add(paramZusatzInfo);

                // The amount is stored as text rather than as a number, so its exact format is
                // fixed here.
                var paramAmount = new SqlParameter("@Aufladebetrag", SqlDbType.NVarChar, 256);
                // The "N" format with en-US adds comma thousands separators and two decimals, and
                // removing the commas leaves a plain dot decimal. For example, 1234.5 gives
                // "1,234.50" and then "1234.50", and -1000 gives "-1,000.00" and then "-1000.00".
                // The fixed culture keeps the dot regardless of the machine's regional settings;
                // German settings, for example, would give "1.234,50".
                paramAmount.Value = rowExport.Aufladebetrag.ToString("N", new CultureInfo("en-US")).Replace(",", "");
                writeCommand.Parameters.Add(paramAmount);

                writeCommand.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                var error = "Fehler beim Schreiben der Daten in die Tabelle 'u_daltevo_ExportData'." + Environment.NewLine + e.Message;

                LoggingService.Log(LogLevelEnum.Error, error);
                throw new Exception(error);
            }
        }

        /// <summary>
        /// Leert die Tabelle 'u_daltevo_ExportData'
        /// </summary>
        public void TruncateExportDataTable()
        {
            // Empties the whole export table for every advisor and client, because TRUNCATE takes
            // no WHERE filter.
            try
            {
                var query = "TRUNCATE TABLE [DATEV].[u_daltevo_ExportData]" + Environment.NewLine;

                using (var tr = _sqlCon.BeginTransaction())
                {
                    using (var command = new SqlCommand(query, _sqlCon, tr))
                    {
                        command.ExecuteNonQuery();
                    }
                    tr.Commit();
                }
            }
            catch (Exception e)
            {
                var error = "Fehler beim Leeren der lokalen Tabelle 'u_daltevo_ExportData'." + Environment.NewLine + e.Message;

                LoggingService.Log(LogLevelEnum.Error, error);
                throw new Exception(error);
            }
        }

        /// <summary>
        /// Ruft die Buchungsbeleg-Daten aus der DB ab aus der Datenbank Tabelle 'u_daltevo_DatenLodas
        /// </summary>
        public AppDataSet.LodasDataDataTable GetLocalBuBeData()
        {
            // Returns every Lodas data row for all employees, unfiltered by amount or selected
            // wage type.
            var tableLodas = new AppDataSet.LodasDataDataTable();
            try
            {
                // Rows are sorted first by personnel number and then by ABR_INTERVAL, so each
                // employee's rows come together in interval order.
                var query = "SELECT * FROM [DATEV].[u_daltevo_DatenLodas] ORDEr BY [PersNr], [ABR_INTERVAL]";

                using (var fillCommand = new SqlCommand(query, _sqlCon))
                {
                    using (var dr = fillCommand.ExecuteReader())
                        tableLodas.Load(dr);
                }
            }
            catch (Exception e)
            {
                var error = "Fehler beim Einlesen der Buchungsbeleg-Daten aus der lokalen Tabelle 'u_daltevo_DatenLodas'." + Environment.NewLine + e.Message;

                LoggingService.Log(LogLevelEnum.Error, error);
                throw new Exception(error);
            }
            return tableLodas;
        }

        /// <summary>
        /// Ruft die unterschiedlichen Personalnummern aus der Datenbank Tabelle 'u_daltevo_DatenLodas' ab.
        /// </summary>
        public DataTable GetDistinctPnrBuBe()
        {
            // Returns an untyped one-column table with each PersNr once, in ascending order. The
            // values are the stored numbers, not the five-digit zero-padded text that
            // GetLocalBuBeDataPerPersNr compares against.
            var tableLodas = new DataTable();
            try
            {
                var query = "SELECT DISTINCT PersNr FROM [DATEV].[u_daltevo_DatenLodas] ORDER BY [PersNr]";

                using (var fillCommand = new SqlCommand(query, _sqlCon))
                {
                    using (var dr = fillCommand.ExecuteReader())
                        tableLodas.Load(dr);
                }
            }
            catch (Exception e)
            {
                var error = "Fehler beim Einlesen der Buchungsbeleg-Daten aus der lokalen Tabelle 'u_daltevo_DatenLodas'." + Environment.NewLine + e.Message;

                LoggingService.Log(LogLevelEnum.Error, error);
                throw new Exception(error);
            }
            return tableLodas;
        }

        /// <summary>
        /// Ruft die Buchungsbeleg-Daten einer Personalnummer aus der Datenbank Tabelle 'u_daltevo_DatenLodas' ab - die Spalte 'PersNr' wird dabei auf fünf Stellen mit '0' aufgefüllt.
        /// </summary>
        public AppDataSet.LodasDataDataTable GetLocalBuBeDataPerPersNr(string pnr, int bnr, int mnr)
        {
            // A failure is logged and rethrown like in the other readers, so the caller does not
            // take it for an employee with no matching rows.
            var tableLodas = new AppDataSet.LodasDataDataTable();
            try
            {
                // STR(PersNr, 5) right-aligns the number in five characters, and REPLACE turns the
                // leading spaces into zeros. So PersNr 42 becomes "   42" and then "00042", and
                // pnr must be passed in that padded form: "42" matches nothing. Only rows with a
                // positive Betrag and a wage type selected for this pair pass, so with no
                // selection the result is empty. A number with more than five digits does not fit
                // the width of STR, which then returns asterisks, so it matches no padded input.
                var query = "SELECT * FROM [DATEV].[u_daltevo_DatenLodas] WHERE REPLACE(STR([PersNr], 5), SPACE(1), '0') = @PersNr AND [Betrag] > 0 AND [Lohnart] IN (SELECT [Lohnart] FROM [DATEV].[u_daltevo_GewaehlteLohnartenLodas] WHERE bnr = @Berater AND mnr = @Mandant) ORDER BY [PersNr], [ABR_INTERVAL] ";

                using (var fillCommand = new SqlCommand(query, _sqlCon))
                {
                    var paramBnr = new SqlParameter("@Berater", SqlDbType.Int);
                    paramBnr.Value = bnr;
                    fillCommand.Parameters.Add(paramBnr);

                    var paramMnr = new SqlParameter("@Mandant", SqlDbType.Int);
                    paramMnr.Value = mnr;
                    fillCommand.Parameters.Add(paramMnr);

                    // PersNr is sent as NVarChar so that it is compared as text with the padded
                    // expression.
                    var paramPersNr = new SqlParameter("@PersNr", SqlDbType.NVarChar, 256);
                    paramPersNr.Value = pnr;
                    fillCommand.Parameters.Add(paramPersNr);

                    using (var dr = fillCommand.ExecuteReader())
                        tableLodas.Load(dr);
                }
            }
            catch (Exception e)
            {
                var error = "Fehler beim Einlesen der Buchungsbeleg-Daten aus der lokalen Tabelle 'u_daltevo_DatenLodas'." + Environment.NewLine + e.Message;

                LoggingService.Log(LogLevelEnum.Error, error);
                throw new Exception(error);
            }
            return tableLodas;
        }

        /// <summary>
        /// Ruft alle Datensätze aus der Tabelle 'u_daltevo_DatenLodas' ab, die pro Personalnummer einen negativen oder keinen Betrag aufweisen
        /// </summary>
        public AppDataSet.LodasDataDataTable GetNegOrNullBuBeData(int bnr, int mnr)
        {
            // Looks at all employees at once and returns rows of selected wage types whose Betrag
            // is zero or negative. A row with a NULL Betrag satisfies neither <= 0 here nor > 0 in
            // the per-employee reader, so it appears in neither result.
            var tableLodas = new AppDataSet.LodasDataDataTable();
            try
            {
                var query = "SELECT * FROM [DATEV].[u_daltevo_DatenLodas] WHERE [Betrag] <= 0 " +
                    "AND [Lohnart] IN (SELECT [Lohnart] FROM [DATEV].[u_daltevo_GewaehlteLohnartenLodas] WHERE bnr = @Berater AND mnr = @Mandant) " +
                    "ORDER By [PersNr], [ABR_INTERVAL]";

                using (var fillCommand = new SqlCommand(query, _sqlCon))
                {
                    var paramBnr = new SqlParameter("@Berater", SqlDbType.Int);
                    paramBnr.Value = bnr;
                    fillCommand.Parameters.Add(paramBnr);

                    var paramMnr = new SqlParameter("@Mandant", SqlDbType.Int);
                    paramMnr.Value = mnr;
                    fillCommand.Parameters.Add(paramMnr);

                    using (var dr = fillCommand.ExecuteReader())
                        tableLodas.Load(dr);
                }

                // Any hits are also written to the log as warnings; the table is returned whether
                // or not it has rows.
                if (tableLodas.Rows.Count > 0)
                {
                    var msg = "Folgende(r) Personalnummer(n) haben einen negativen oder keinen Betrag enthalten: " + Environment.NewLine;
                    foreach (AppDataSet.LodasDataRow row in tableLodas)
                    {
                        msg += row.PersNr + ", ";
                        LoggingService.Log(LogLevelEnum.Warn, msg);
                    }
                }
            }
            catch (Exception e)
            {
                var error = "Fehler beim Einlesen der Buchungsbeleg-Daten aus der lokalen Tabelle 'u_daltevo_DatenLodas'." + Environment.NewLine + e.Message;

                LoggingService.Log(LogLevelEnum.Error, error);
                throw new Exception(error);
            }
            return tableLodas;
        }

        /// <summary>
        /// Leert die Tabelle 'u_daltevo_DatenLodas'
        /// </summary>
        public void TruncateBuBeDataTable()
        {
            // Empties the Lodas data table for all employees and clients. Until the table is
            // filled again, every Lodas reader in this class returns an empty table.
            try
            {
                var query = "TRUNCATE TABLE [DATEV].[u_daltevo_DatenLodas]" + Environment.NewLine;

                using (var tr = _sqlCon.BeginTransaction())
                {
                    using (var command = new SqlCommand(query, _sqlCon, tr))
                    {
                        command.ExecuteNonQuery();
                    }
                    tr.Commit();
                }
            }
            catch (Exception e)
            {
                var error = "Fehler beim Leeren der lokalen Tabelle 'u_daltevo_DatenLodas'." + Environment.NewLine + e.Message;

                LoggingService.Log(LogLevelEnum.Error, error);
                throw new Exception(error);
            }
        }

        /// <summary>
        /// Speichert die Lug-Daten in die DB Tabelle 'u_daltevo_DatenLuG'
        /// </summary>
        /// <param name="lugDataTable"></param>
        public void BulkCopyLugDataTable(DataTable lugDataTable)
        {
            // Only a non-empty table replaces the stored LuG data; an empty one leaves the current
            // rows untouched. A null argument throws before the try, so that case is neither
            // logged nor wrapped.
            if (lugDataTable.Rows != null && lugDataTable.Rows.Count > 0)
            {
                try
                {
                    // The table is emptied before the copy, so afterwards it holds only the copied
                    // rows for all employees and not a mix of old and new data.
                    SqlUtilities.TruncateTable(_sqlCon, "[DATEV].[u_daltevo_DatenLuG]");
                    SqlUtilities.BulkCopy(lugDataTable, _sqlCon, "[DATEV].[u_daltevo_DatenLuG]");
                }
                catch (Exception e)
                {
                    var error = "Fehler beim Schreiben der Daten aus Lohn und Gehalt." + e.Message;
                    LoggingService.Log(LogLevelEnum.Error, error);
                    throw new Exception(error);
                }
            }
        }

        /// <summary>
        /// Ruft die Lohn und Gehalt (LuG) Daten aus der DB ab
        /// </summary>
        public AppDataSet.LugDataDataTable GetLocalLugData()
        {
            // Returns every LuG row for all employees, unfiltered by amount or selected wage type.
            var tableLug = new AppDataSet.LugDataDataTable();
            try
            {
                // Sorting by Mitarbeiternummer keeps each employee's rows together.
                var query = "SELECT * FROM [DATEV].[u_daltevo_DatenLuG] ORDEr BY [Mitarbeiternummer] ";

                using (var fillCommand = new SqlCommand(query, _sqlCon))
                {
                    using (var dr = fillCommand.ExecuteReader())
                        tableLug.Load(dr);
                }
            }
            catch (Exception e)
            {
                var error = "Fehler beim Einlesen der LuG-Daten aus der lokalen Tabelle 'u_daltevo_DatenLuG'." + Environment.NewLine + e.Message;

                LoggingService.Log(LogLevelEnum.Error, error);
                throw new Exception(error);
            }
            return tableLug;
        }

        /// <summary>
        /// Leert die Tabelle 'u_daltevo_DatenLuG'
        /// </summary>
        public void TruncateLugDataTable()
        {
            try
            {
                // Clears the LuG data for all employees and clients; the LuG readers return empty
                // tables until it is filled again.
                var query = "TRUNCATE TABLE [DATEV].[u_daltevo_DatenLuG]" + Environment.NewLine;

                using (var tr = _sqlCon.BeginTransaction())
                {
                    using (var command = new SqlCommand(query, _sqlCon, tr))
                    {
                        command.ExecuteNonQuery();
                    }
                    tr.Commit();
                }
            }
            catch (Exception e)
            {
                var error = "Fehler beim Leeren der lokalen Tabelle 'u_daltevo_DatenLuG'." + Environment.NewLine + e.Message;

                LoggingService.Log(LogLevelEnum.Error, error);
                throw new Exception(error);
            }
        }

        /// <summary>
        /// Lists each Mitarbeiternummer of the LuG data once, in ascending order, as an untyped
        /// one-column table. Unlike the Lodas list, these values can be passed as they are, because
        /// GetLocalLugDataPerPersNr compares the column directly without padding.
        /// </summary>
        public DataTable GetDistinctPnrLug()
        {
            var tableLug = new DataTable();
            try
            {
                var query = "SELECT DISTINCT Mitarbeiternummer FROM [DATEV].[u_daltevo_DatenLuG] ORDER BY [Mitarbeiternummer] ";

                using (var fillCommand = new SqlCommand(query, _sqlCon))
                {
                    using (var dr = fillCommand.ExecuteReader())
                        tableLug.Load(dr);
                }
            }
            catch (Exception e)
            {
                var error = "Fehler beim Einlesen der LuG-Daten aus der lokalen Tabelle 'u_daltevo_DatenLuG'." + Environment.NewLine + e.Message;

                LoggingService.Log(LogLevelEnum.Error, error);
                throw new Exception(error);
            }
            return tableLug;
        }

        /// <summary>
        /// Ruft die Lug-Daten aus der DB ab aus der Datenbank Tabelle 'u_daltevo_DatenLuG'
        /// </summary>
        public AppDataSet.LugDataDataTable GetLocalLugDataPerPersNr(string pnr, int bnr, int mnr)
        {
            // A failure is logged and rethrown, so the caller does not take it for an employee
            // with no matching rows.
            var tableLug = new AppDataSet.LugDataDataTable();
            try
            {
                // Mitarbeiternummer is compared with pnr exactly as given, without the
                // zero-padding step of the Lodas query. Only rows with a positive Betrag and a
                // wage type selected for this pair in the LuG selection table pass.
                var query = "SELECT * FROM [DATEV].[u_daltevo_DatenLuG] WHERE [Mitarbeiternummer] = @PersNr AND [Betrag] > 0 AND [Lohnart] IN (SELECT [Lohnart] FROM [DATEV].[u_daltevo_GewaehlteLohnartenLuG] WHERE bnr = @Berater AND mnr = @Mandant) ORDER BY [Mitarbeiternummer]";

                using (var fillCommand = new SqlCommand(query, _sqlCon))
                {
                    var paramBnr = new SqlParameter("@Berater", SqlDbType.Int);
                    paramBnr.Value = bnr;
                    fillCommand.Parameters.Add(paramBnr);

                    var paramMnr = new SqlParameter("@Mandant", SqlDbType.Int);
                    paramMnr.Value = mnr;
                    fillCommand.Parameters.Add(paramMnr);

                    var paramPersNr = new SqlParameter("@PersNr", SqlDbType.NVarChar, 256);
                    paramPersNr.Value = pnr;
                    fillCommand.Parameters.Add(paramPersNr);

                    using (var dr = fillCommand.ExecuteReader())
                        tableLug.Load(dr);
                }
            }
            catch (Exception e)
            {
                var error = "Fehler beim Einlesen der LuG-Daten aus der lokalen Tabelle 'u_daltevo_GewaehlteLohnartenLuG'." + Environment.NewLine + e.Message;

                LoggingService.Log(LogLevelEnum.Error, error);
                throw new Exception(error);
            }
            return tableLug;
        }

        /// <summary>
        /// Ruft alle Datensätze aus der Tabelle 'u_daltevo_DatenLuG' ab, die pro Personalnummer einen negativen oder keinen Betrag aufweisen
        /// </summary>
        public AppDataSet.LugDataDataTable GetNegOrNullLocalLugData(int bnr, int mnr)
        {
            // The LuG counterpart of GetNegOrNullBuBeData returns rows of selected wage types with
            // zero or negative Betrag, but it writes no warning. Rows with a NULL Betrag are
            // excluded, and a failure is logged and rethrown.
            var tableLug = new AppDataSet.LugDataDataTable();
            try
            {
                var query = "SELECT * FROM [DATEV].[u_daltevo_DatenLuG] WHERE [Betrag] <= 0 " +
                    "AND [Lohnart] IN (SELECT [Lohnart] FROM [DATEV].[u_daltevo_GewaehlteLohnartenLuG] WHERE bnr = @Berater AND mnr = @Mandant) " +
                    "ORDER BY [Mitarbeiternummer]";

                using (var fillCommand = new SqlCommand(query, _sqlCon))
                {
                    var paramBnr = new SqlParameter("@Berater", SqlDbType.Int);
                    paramBnr.Value = bnr;
                    fillCommand.Parameters.Add(paramBnr);

                    var paramMnr = new SqlParameter("@Mandant", SqlDbType.Int);
                    paramMnr.Value = mnr;
                    fillCommand.Parameters.Add(paramMnr);

                    using (var dr = fillCommand.ExecuteReader())
                        tableLug.Load(dr);
                }
            }
            catch (Exception e)
            {
                var error = "Fehler beim Einlesen der LuG-Daten aus der lokalen Tabelle 'u_daltevo_GewaehlteLohnartenLuG'." + Environment.NewLine + e.Message;

                LoggingService.Log(LogLevelEnum.Error, error);
                throw new Exception(error);
            }
            return tableLug;
        }
    }
}
