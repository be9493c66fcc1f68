/*
 * Prepares request folders for the remote computing centre and turns their answers into table
 * rows. A generate method first calls CreateCurrentQueryXmlFile, which creates a per-user,
 * timestamped working directory and a copy of the template whose orders are cloned and renamed per
 * client or employee. The method then opens that copy through a new RzFolderMgr, fills every order
 * by those names and persists the definition. The SaveData variants decode separator-delimited
 * byte answers into rows of TableName, using the identifier table TableNameKZF, or copy whole
 * DataTables. CheckNumberOfReceivedOrders and DeleteOldData work on the folder and directories the
 * generation step leaves behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using De.Torderel.DALTEVO.Framework.Utils;
using System.Globalization;
using System.Threading;
using System.Data;
using System.Xml;
using System.Xml.Linq;

namespace De.Torderel.DALTEVO.Framework.RZ
{
    /// <summary>
    /// Works on state inherited from DatenRZAbstract: RzFldMgr, TableName, TableNames, Timestamp,
    /// _dsData, _sdAdapter and the static separator _chFirstSep. Each generate method replaces
    /// RzFldMgr with a new manager, so SaveData(DataSet) and CheckNumberOfReceivedOrders always see
    /// the folder of the latest generate call and need one to have run first. TableNames is read
    /// both by CreateCurrentQueryXmlFile and by the order loops of the same call, so its value must
    /// stay the same between those two steps.
    /// </summary>
    public class DatenRZ : DatenRZAbstract
    {
        /// <summary>
        /// Marked obsolete in favour of GenerateQueryXMLFile. It builds the same request as the
        /// ten-argument GenerateQueryXMLFile, except that InitRzFolder gets only the query path and
        /// the folder's own Consultant, Client and ComponentId are not assigned. The order names it
        /// fills are the ones CreateCurrentQueryXmlFile wrote: bare table names for one client, and
        /// table name plus client position for several.
        /// </summary>
        [Obsolete("Use Method GenerateQueryXMLFile")]
        public override Result GetData(string strBerater, string[] strMandant, out string strQueryFile,
            int iAbrechnungsMonatVon, bool bCurrentYearVon, int iAbrechnungsMonatBis, bool bCurrentYearBis,
            bool bSubsequentCalculation, bool bDeleteResponseFileAfterImport)
        {
            LoggingService.Log(LogLevelEnum.Info, "RZ Daten: get data.");

            // The working directory and the template copy are created first, with one order block
            // per client. A failure there is not returned at once but thrown inside the try, so
            // the caller receives it with the "RZ Daten: Error while trying to get data" prefix
            // and strQueryFile set to null.
            Result result = CreateCurrentQueryXmlFile(out strQueryFile, strMandant.Length);

            bool bSingleTable = false;          

            try
            {
                if (!result.OpSucceeded)
                {
                    throw new DatenRZException(result.ErrMsg);
                }

                // A new manager is created per call, so a folder loaded by an earlier call is no
                // longer reachable through RzFldMgr after this line.
                RzFldMgr = new RzFolderMgr();

                LoggingService.Log(LogLevelEnum.Info, "RZ Daten using query xml : " + strQueryFile);
                if (!RzFldMgr.InitRzFolder(strQueryFile))
                {
                    throw new DatenRZException(string.Format("RzFolder für Datei '{0}' konnte nicht initialisiert werden.", strQueryFile));
                }


                //Wenn mehrere Mandanten zusammengefasst werden müssen
                //Bei einem Mandanten bleibt alles beim alten.
                if (strMandant.Length == 1)
                {
                    // With one client the template orders carry bare table names. When no
                    // TableNames list is set, a one-element array holding TableName is built so
                    // that the same loop covers both cases, and bSingleTable records that it has
                    // to be removed again.
                    if (this.TableNames == null)
                    {
                        this.TableNames = new string[1];
                        TableNames[0] = TableName;
                        bSingleTable = true;
                    }

                    //Eine RZ-Mappe wird in Abhängigkeit des gewählten Mandanten, sowie des bereitgestellten Templates gebaut.
                    for (int i = 0; i < this.TableNames.Length; i++)
                    {
                        // All orders get the same month range, year flags and consultant. Client
                        // and ClientBis both hold the one client, so each order asks for a range
                        // of exactly one client.
                        RzFldMgr.CurrentRzFolder.Orders[TableNames[i]].SubsequentCalculation = bSubsequentCalculation;
                        RzFldMgr.CurrentRzFolder.Orders[TableNames[i]].MonthFrom = iAbrechnungsMonatVon;
                        RzFldMgr.CurrentRzFolder.Orders[TableNames[i]].MonthFromCurrentYear = bCurrentYearVon;
                        RzFldMgr.CurrentRzFolder.Orders[TableNames[i]].MonthTo = iAbrechnungsMonatBis;
                        RzFldMgr.CurrentRzFolder.Orders[TableNames[i]].MonthToCurrentYear = bCurrentYearBis;
                        RzFldMgr.CurrentRzFolder.Orders[TableNames[i]].Client = HelperRoutines.GetIntValue(strMandant[0]);
                        RzFldMgr.CurrentRzFolder.Orders[TableNames[i]].ClientBis = HelperRoutines.GetIntValue(strMandant[0]);
                        RzFldMgr.CurrentRzFolder.Orders[TableNames[i]].Consultant = HelperRoutines.GetIntValue(strBerater);                        
                        RzFldMgr.CurrentRzFolder.Orders[TableNames[i]].DeleteResponseAfterImport =
                            bDeleteResponseFileAfterImport;

                        // TimeStamp is written only when the Timestamp property is set; otherwise
                        // each order keeps the value it already held.
                        if (Timestamp != null)
                        {
                            RzFldMgr.CurrentRzFolder.Orders[TableNames[i]].TimeStamp = Timestamp;                                
                        }
                    }



                    // Resetting TableNames to null puts the next CreateCurrentQueryXmlFile call
                    // back on its TableName naming path.
                    if (bSingleTable)
                    {
                        TableNames = null;
                    }
                }
                else
                {
                    // With several clients, every client has its own copy of each template order.
                    // An empty strMandant also lands here; the client loop then runs zero times
                    // and no order is filled.
                    if (this.TableNames == null)
                    {
                        this.TableNames = new string[1];
                        TableNames[0] = TableName;
                        bSingleTable = true;
                    }

                    for (int i = 0; i < strMandant.Length; i++)
                    {
                        for (int j = 0; j < this.TableNames.Length; j++)
                        {
                            // Keys are the table name plus the client's index in strMandant. For
                            // example, TableNames {A, B} and clients {"100", "200"} give A0 and B0
                            // for client 100 and A1 and B1 for client 200, which is the sequence
                            // CreateCurrentQueryXmlFile wrote into the name attributes.
                            RzFldMgr.CurrentRzFolder.Orders[TableNames[j] + i.ToString()].SubsequentCalculation = bSubsequentCalculation;
                            RzFldMgr.CurrentRzFolder.Orders[TableNames[j] + i.ToString()].MonthFrom = iAbrechnungsMonatVon;
                            RzFldMgr.CurrentRzFolder.Orders[TableNames[j] + i.ToString()].MonthFromCurrentYear = bCurrentYearVon;
                            RzFldMgr.CurrentRzFolder.Orders[TableNames[j] + i.ToString()].MonthTo = iAbrechnungsMonatBis;
                            RzFldMgr.CurrentRzFolder.Orders[TableNames[j] + i.ToString()].MonthToCurrentYear = bCurrentYearBis;
                            RzFldMgr.CurrentRzFolder.Orders[TableNames[j] + i.ToString()].Client = HelperRoutines.GetIntValue(strMandant[i]);
                            RzFldMgr.CurrentRzFolder.Orders[TableNames[j] + i.ToString()].ClientBis = HelperRoutines.GetIntValue(strMandant[i]);
                            RzFldMgr.CurrentRzFolder.Orders[TableNames[j] + i.ToString()].Consultant = HelperRoutines.GetIntValue(strBerater);                        
                            RzFldMgr.CurrentRzFolder.Orders[TableNames[j] + i.ToString()].DeleteResponseAfterImport =
                                bDeleteResponseFileAfterImport;

                            if (Timestamp != null)
                            {
                                RzFldMgr.CurrentRzFolder.Orders[TableNames[j] + i.ToString()].TimeStamp = Timestamp;                                
                            }
                        }
                    }

                }

                // The definition is persisted only after every order has been filled, so the
                // stored task holds the final values. DtCreationStyle receives the Berater and
                // Mandant column names after that.
                RzFldMgr.PersistProcessTaskDefinition();
                RzFldMgr.DtCreationStyle.columnNameBerater = Berater;
                RzFldMgr.DtCreationStyle.columnNameMandant = Mandant;
                result.OpSucceeded = true;                
            }
            catch (Exception e)
            {
                // Catches both the rethrown template error and any failure while filling orders.
                // The text is logged and returned in the Result, and no exception leaves the
                // method.
                LoggingService.Log(LogLevelEnum.Error, "RZ Daten: Error while trying to get data: " + e.Message);

                result.OpSucceeded = false;
                result.ErrMsg = "RZ Daten: Error while trying to get data: " + e.Message;                
            }
            return result;
        }

        /// <summary>
        /// Es wird zusätlich der Parameter bDeleteResponseFileAfterImport entgegengenmommen
        /// </summary>
        /// <param name="strBerater"></param>
        /// <param name="strMandant"></param>
        /// <param name="strQueryFile"></param>
        /// <param name="iAbrechnungsMonatVon"></param>
        /// <param name="bCurrentYearVon"></param>
        /// <param name="iAbrechnungsMonatBis"></param>
        /// <param name="bCurrentYearBis"></param>
        /// <param name="bSubsequentCalculation"></param>
        /// <returns></returns>
        public override Result GenerateQueryXMLFile(string strBerater, string[] strMandant, out string strQueryFile, int iAbrechnungsMonatVon, bool bCurrentYearVon, int iAbrechnungsMonatBis, bool bCurrentYearBis, bool bSubsequentCalculation, bool bDeleteResponseFileAfterImport)
        {
            // Forwards with bUpdateDALMFields set to false, so InitRzFolder is called with the
            // DALM flag unset.
            return GenerateQueryXMLFile(strBerater, strMandant, out strQueryFile, iAbrechnungsMonatVon, bCurrentYearVon, iAbrechnungsMonatBis, bCurrentYearBis, bSubsequentCalculation, bDeleteResponseFileAfterImport, false);
        }

        /// <summary>
        /// Carries the call's arguments into BestueckeOrder. GenerateDalmQueryXmlFileAbsYear builds
        /// one instance and reuses it, swapping only strMandant from one client to the next.
        /// </summary>
        private class RzArgs
        {
            public bool bSubsequentCalculation;
            public int iAbrechnungsMonatVon;
            public int iAbrechnungsMonatBis;
            public string strMandant;
            public string strBerater;
            public bool bDeleteResponseFileAfterImport; 
        }

        /// <summary>
        /// Copies months, flags and numbers from args onto one order. Both CurrentYear flags are
        /// always cleared here, whereas the GenerateQueryXMLFile overloads pass bCurrentYearVon and
        /// bCurrentYearBis through. MonthFrom and MonthTo take iAbrechnungsMonatVon and
        /// iAbrechnungsMonatBis unchanged. Client and ClientBis both get args.strMandant, so the
        /// caller must set that field to the wanted client before each call.
        /// </summary>
        private void BestueckeOrder (RzOrder rzo, RzArgs args)
        {
            rzo.SubsequentCalculation = args.bSubsequentCalculation;
            rzo.MonthFrom = args.iAbrechnungsMonatVon;
            rzo.MonthTo = args.iAbrechnungsMonatBis;
            rzo.MonthFromCurrentYear = false;
            rzo.MonthToCurrentYear = false;
            rzo.Client = HelperRoutines.GetIntValue(args.strMandant);
            rzo.ClientBis = HelperRoutines.GetIntValue(args.strMandant);
            rzo.Consultant = HelperRoutines.GetIntValue(args.strBerater);
            rzo.DeleteResponseAfterImport = args.bDeleteResponseFileAfterImport;

            if (Timestamp != null)
            {
                rzo.TimeStamp = Timestamp;
            }
        }


        /// <summary>
        /// Die Methode ist unter anderem für DALM gedacht. Dort soll man ab jeden beliebigen Abrechnungsmonat
        /// bis zum Anfang des Jahres beginnend gehen. 
        /// Die bisherigen Parameter des Erstellen des XDocument (iAbrechnungsMonatVon, bCurrentYearVon, etc) sollen 
        /// durch zwei Parameter "im Jahre-Abrechnungsmonat" ersetzt werden.
        /// Parameter bUpdateDALMFields für das übergeben ans RZ selbst
        /// </summary>
        /// <param name="strBerater"></param>
        /// <param name="strMandant"></param>
        /// <param name="strQueryFile"></param>
        /// <param name="iAbrMmYyyyVon"></param>
        /// <param name="iAbrMmYyyyBis"></param>
        /// <param name="bSubsequentCalculation"></param>
        /// <param name="bDeleteResponseFileAfterImport"></param>
        /// <param name="bUpdateDALMFields"></param>
        /// <returns></returns>
        public Result GenerateDalmQueryXmlFileAbsYear(string strBerater, string[] strMandant, out string strQueryFile,
                                               int iAbrMmYyyyVon, int iAbrMmYyyyBis, bool bSubsequentCalculation, bool bDeleteResponseFileAfterImport, bool bUpdateDALMFields)
        {
            // strMandant[0] is read while args is built, before the try block. An empty or null
            // strMandant therefore throws to the caller here instead of coming back as a failed
            // Result.
            RzArgs args = new RzArgs
                           {
                               bDeleteResponseFileAfterImport = bDeleteResponseFileAfterImport,
                               bSubsequentCalculation = bSubsequentCalculation,
                               iAbrechnungsMonatBis = iAbrMmYyyyBis,
                               iAbrechnungsMonatVon = iAbrMmYyyyVon,
                               strBerater = strBerater,
                               strMandant = strMandant[0]
                           };
 



            // GetType() gives the runtime type, so a derived class logs under its own name.
            string procName = this.GetType().Name + ": GenerateDalmQueryXmlFileAbsYear";
            LoggingService.Log(LogLevelEnum.Debug, procName + " start.");

            Result result = CreateCurrentQueryXmlFile(out strQueryFile, strMandant.Length);

            bool bSingleTable = false;

            try
            {
                if (!result.OpSucceeded)
                {
                    throw new DatenRZException(result.ErrMsg);
                }
                RzFldMgr = new RzFolderMgr();

                LoggingService.Log(LogLevelEnum.Debug, procName + " Query-Template=" + strQueryFile);
                // The DALM flag is passed to InitRzFolder. Afterwards the folder itself gets the
                // consultant, the first client and MyConfig.ComponentId, which GetData does not
                // set.
                if (!RzFldMgr.InitRzFolder(strQueryFile, bUpdateDALMFields))
                {
                    throw new DatenRZException(string.Format("RzFolder für Datei '{0}' konnte nicht initialisiert werden.", strQueryFile));
                }

                RzFolder rzf = RzFldMgr.CurrentRzFolder;
                rzf.Consultant = HelperRoutines.GetIntValue(strBerater);
                rzf.Client = HelperRoutines.GetIntValue(strMandant[0]);
                rzf.Definition.ComponentId = MyConfig.ComponentId;

                //Wenn mehrere Mandanten zusammengefasst werden müssen
                //Bei einem Mandanten bleibt alles beim alten.
                if (strMandant.Length == 1)
                {
                    if (this.TableNames == null)
                    {
                        this.TableNames = new string[1];
                        TableNames[0] = TableName;
                        bSingleTable = true;
                    }

                    //Eine RZ-Mappe wird in Abhängigkeit des gewählten Mandanten, sowie des bereitgestellten Templates gebaut.
                    for (int i = 0; i < this.TableNames.Length; i++)
                    {
                        // With one client, orders are looked up by bare table name and filled
                        // through BestueckeOrder while args.strMandant still holds strMandant[0].
                        RzOrder rzo = RzFldMgr.CurrentRzFolder.Orders[TableNames[i]];
                        BestueckeOrder(rzo, args);
                    }

                    if (bSingleTable)
                    {
                        TableNames = null;
                    }
                }
                else
                {
                    if (this.TableNames == null)
                    {
                        this.TableNames = new string[1];
                        TableNames[0] = TableName;
                        bSingleTable = true;
                    }

                    for (int i = 0; i < strMandant.Length; i++)
                    {
                        for (int j = 0; j < this.TableNames.Length; j++)
                        {
                            // Keys follow the table-name-plus-client-index scheme of the other
                            // overloads. args.strMandant is switched to strMandant[i] before each
                            // order is filled and keeps the last client after the loop.
                            RzOrder rzo = RzFldMgr.CurrentRzFolder.Orders[TableNames[j] + i.ToString()];
                            args.strMandant = strMandant[i];
                            BestueckeOrder(rzo, args);
                        }
                    }

                }

                RzFldMgr.PersistProcessTaskDefinition();
                RzFldMgr.DtCreationStyle.columnNameBerater = Berater;
                RzFldMgr.DtCreationStyle.columnNameMandant = Mandant;
                result.OpSucceeded = true;
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.Error, procName + " Error: " + e.Message);

                result.OpSucceeded = false;
                result.ErrMsg = procName + " Error: " + e.Message;                
            }
            return result;
        }

  


        /// <summary>
        /// Es wird zusätlich der Parameter bDeleteResponseFileAfterImport entgegengenmommen
        /// </summary>
        /// <param name="strBerater"></param>
        /// <param name="strMandant"></param>
        /// <param name="strQueryFile"></param>
        /// <param name="iAbrechnungsMonatVon"></param>
        /// <param name="bCurrentYearVon"></param>
        /// <param name="iAbrechnungsMonatBis"></param>
        /// <param name="bCurrentYearBis"></param>
        /// <param name="bSubsequentCalculation"></param>
        /// <returns></returns>
        public Result GenerateQueryXMLFile(string strBerater, string[] strMandant, out string strQueryFile, int iAbrechnungsMonatVon, bool bCurrentYearVon, int iAbrechnungsMonatBis, bool bCurrentYearBis, bool bSubsequentCalculation, bool bDeleteResponseFileAfterImport, bool bUpdateDALMFields)
        {
            // Main builder for client lists. Months are made relative to the year through the two
            // bCurrentYear flags, and bUpdateDALMFields is handed to InitRzFolder.
            LoggingService.Log(LogLevelEnum.Info, "RZ Daten: get data.");

            Result result = CreateCurrentQueryXmlFile(out strQueryFile, strMandant.Length);

            bool bSingleTable = false;           

            try
            {
                if (!result.OpSucceeded)
                {
                    throw new DatenRZException(result.ErrMsg);
                }
                RzFldMgr = new RzFolderMgr();

                LoggingService.Log(LogLevelEnum.Info, "RZ Daten using query xml : " + strQueryFile);
                if (!RzFldMgr.InitRzFolder(strQueryFile, bUpdateDALMFields))
                {
                    throw new DatenRZException(string.Format("RzFolder für Datei '{0}' konnte nicht initialisiert werden.", strQueryFile));
                }


                // The folder-level Client is always the first entry of strMandant, also when
                // several clients are requested; each order carries its own client below.
                RzFolder rzf = RzFldMgr.CurrentRzFolder;
                rzf.Consultant = HelperRoutines.GetIntValue(strBerater);
                rzf.Client = HelperRoutines.GetIntValue(strMandant[0]);
                rzf.Definition.ComponentId = MyConfig.ComponentId;


                //Wenn mehrere Mandanten zusammengefasst werden müssen
                //Bei einem Mandanten bleibt alles beim alten.
                if (strMandant.Length == 1)
                {
                    if (this.TableNames == null)
                    {
                        this.TableNames = new string[1];
                        TableNames[0] = TableName;
                        bSingleTable = true;
                    }

                    //Eine RZ-Mappe wird in Abhängigkeit des gewählten Mandanten, sowie des bereitgestellten Templates gebaut.
                    for (int i = 0; i < this.TableNames.Length; i++)
                    {
                        // With one client the order keys are the bare table names, and every
                        // field, including both CurrentYear flags, comes straight from the
                        // arguments.
                        RzOrder rzo = RzFldMgr.CurrentRzFolder.Orders[TableNames[i]];
                        rzo.SubsequentCalculation = bSubsequentCalculation;
                        rzo.MonthFrom = iAbrechnungsMonatVon;
                        rzo.MonthFromCurrentYear = bCurrentYearVon;
                        rzo.MonthTo = iAbrechnungsMonatBis;
                        rzo.MonthToCurrentYear = bCurrentYearBis;
                        rzo.Client = HelperRoutines.GetIntValue(strMandant[0]);
                        rzo.ClientBis = HelperRoutines.GetIntValue(strMandant[0]);                        
                        rzo.Consultant = HelperRoutines.GetIntValue(strBerater);
                        rzo.DeleteResponseAfterImport = bDeleteResponseFileAfterImport;

                        if (Timestamp != null)
                        {
                            RzFldMgr.CurrentRzFolder.Orders[TableNames[i]].TimeStamp = Timestamp;
                        }
                    }

                    if (bSingleTable)
                    {
                        TableNames = null;
                    }
                }
                else
                {
                    if (this.TableNames == null)
                    {
                        this.TableNames = new string[1];
                        TableNames[0] = TableName;
                        bSingleTable = true;
                    }

                    for (int i = 0; i < strMandant.Length; i++)
                    {
                        for (int j = 0; j < this.TableNames.Length; j++)
                        {
                            // Key example with TableNames null and three clients: TableName0,
                            // TableName1 and TableName2, filled with strMandant[0], [1] and [2]
                            // respectively.
                            RzOrder rzo = RzFldMgr.CurrentRzFolder.Orders[TableNames[j] + i.ToString()];
                            rzo.SubsequentCalculation = bSubsequentCalculation;
                            rzo.MonthFrom = iAbrechnungsMonatVon;
                            rzo.MonthFromCurrentYear = bCurrentYearVon;
                            rzo.MonthTo = iAbrechnungsMonatBis;
                            rzo.MonthToCurrentYear = bCurrentYearBis;
                            rzo.Client = HelperRoutines.GetIntValue(strMandant[i]);
                            rzo.ClientBis = HelperRoutines.GetIntValue(strMandant[i]);                            
                            rzo.Consultant = HelperRoutines.GetIntValue(strBerater);                            
                            rzo.DeleteResponseAfterImport = bDeleteResponseFileAfterImport;

                            if (Timestamp != null)
                            {
                                RzFldMgr.CurrentRzFolder.Orders[TableNames[j] + i.ToString()].TimeStamp = Timestamp;
                                
                            }
                        }
                    }

                }

                RzFldMgr.PersistProcessTaskDefinition();
                RzFldMgr.DtCreationStyle.columnNameBerater = Berater;
                RzFldMgr.DtCreationStyle.columnNameMandant = Mandant;
                result.OpSucceeded = true;                
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.Error, "RZ Daten: Error while trying to get data: " + e.Message);

                result.OpSucceeded = false;
                result.ErrMsg = "RZ Daten: Error while trying to get data: " + e.Message;                
            }
            return result;
        }

        /// <summary>
        /// Methode zum erstellen der Abrufmappe des RZs
        /// </summary>
        /// <param name="strBerater"></param>
        /// <param name="dictMandantPersNr"></param>
        /// <param name="strQueryFile"></param>
        /// <param name="iAbrechnungsMonatVon"></param>
        /// <param name="bCurrentYearVon"></param>
        /// <param name="iAbrechnungsMonatBis"></param>
        /// <param name="bCurrentYearBis"></param>
        /// <param name="bSubsequentCalculation"></param>
        /// <param name="bDeleteResponseFileAfterImport"></param>
        /// <param name="iYear"> Jahr für Bestätigungen</param>
        /// <returns></returns>
        public Result GenerateQueryXMLFile(string strBerater, Dictionary<string, List<int>> dictMandantPersNr, out string strQueryFile,
            int iAbrechnungsMonatVon, bool bCurrentYearVon, int iAbrechnungsMonatBis, bool bCurrentYearBis, bool bSubsequentCalculation, bool bDeleteResponseFileAfterImport, int iYear)
        {
            // Forwards with bUpdateDALMFields false.
            return GenerateQueryXMLFile(strBerater, dictMandantPersNr, out strQueryFile,
            iAbrechnungsMonatVon, bCurrentYearVon, iAbrechnungsMonatBis, bCurrentYearBis, bSubsequentCalculation, bDeleteResponseFileAfterImport, iYear, false);
        }

            /// <summary>
            /// Es wird zusätlich der Parameter bDeleteResponseFileAfterImport entgegengenmommen
            /// </summary>
            /// <param name="strBerater"></param>
            /// <param name="strMandant"></param>
            /// <param name="strQueryFile"></param>
            /// <param name="iAbrechnungsMonatVon"></param>
            /// <param name="bCurrentYearVon"></param>
            /// <param name="iAbrechnungsMonatBis"></param>
            /// <param name="bCurrentYearBis"></param>
            /// <param name="bSubsequentCalculation"></param>
            /// <returns></returns>
        public Result GenerateQueryXMLFile(string strBerater, Dictionary<string, List<int>> dictMandantPersNr, out string strQueryFile,
            int iAbrechnungsMonatVon, bool bCurrentYearVon, int iAbrechnungsMonatBis, bool bCurrentYearBis, bool bSubsequentCalculation, bool bDeleteResponseFileAfterImport, int iYear, bool bUpdateDALMFields)
        {
            // Employee variant: there is one order block per personnel number instead of per
            // client, and each order also gets PersNr and the confirmation year iYear.
            LoggingService.Log(LogLevelEnum.Info, "RZ Daten: get data.");

            // iCount becomes the total number of personnel numbers: the client count plus (list
            // length − 1) for each client. Example: {"100": [7, 8], "200": [9]} gives 2 + 1 + 0 =
            // 3 blocks. A client with an empty list lowers the total by one.
            int iCount = dictMandantPersNr.Count;
            foreach (KeyValuePair<string, List<int>> pair in dictMandantPersNr)
            {
                iCount += pair.Value.Count - 1;
            }

            Result result = CreateCurrentQueryXmlFile(out strQueryFile, iCount);

            bool bSingleTable = false;           

            try
            {
                if (!result.OpSucceeded)
                {
                    throw new DatenRZException(result.ErrMsg);
                }
                RzFldMgr = new RzFolderMgr();

                LoggingService.Log(LogLevelEnum.Info, "RZ Daten using query xml : " + strQueryFile);
                if (!RzFldMgr.InitRzFolder(strQueryFile, bUpdateDALMFields))
                {
                    throw new DatenRZException(string.Format("RzFolder für Datei '{0}' konnte nicht initialisiert werden.", strQueryFile));
                }
                
                RzFolder rzf = RzFldMgr.CurrentRzFolder;
                rzf.Consultant = HelperRoutines.GetIntValue(strBerater);
                // The folder's Client comes from the first pair the dictionary yields. An empty
                // dictionary makes First throw, which the catch turns into a failed Result.
                rzf.Client = HelperRoutines.GetIntValue(dictMandantPersNr.First().Key);
                rzf.Definition.ComponentId = MyConfig.ComponentId;


                // With exactly one personnel number in total, the orders keep their bare table
                // names.
                if (iCount == 1)
                {
                    if (TableNames == null)
                    {
                        TableNames = new string[1];
                        TableNames[0] = TableName;
                        bSingleTable = true;
                    }

                    //Eine RZ-Mappe wird in Abhängigkeit des gewählten Mandanten, sowie des bereitgestellten Templates gebaut.
                    for (int i = 0; i < TableNames.Length; i++)
                    {
                        RzOrder rzo = RzFldMgr.CurrentRzFolder.Orders[TableNames[i]];
                        rzo.SubsequentCalculation = bSubsequentCalculation;
                        rzo.MonthFrom = iAbrechnungsMonatVon;
                        rzo.MonthFromCurrentYear = bCurrentYearVon;
                        rzo.MonthTo = iAbrechnungsMonatBis;
                        rzo.MonthToCurrentYear = bCurrentYearBis;
                        // Client and ClientBis reuse the folder client computed above, and PersNr
                        // is the first number of the first pair.
                        rzo.Client = rzf.Client;
                        rzo.ClientBis = rzf.Client;                        
                        rzo.Consultant = HelperRoutines.GetIntValue(strBerater);
                        rzo.DeleteResponseAfterImport = bDeleteResponseFileAfterImport;
                        rzo.PersNr = dictMandantPersNr.First().Value[0];
                        rzo.Year = iYear;
                        if (Timestamp != null)
                        {
                            rzo.TimeStamp = Timestamp;
                        }
                    }

                    if (bSingleTable)
                    {
                        TableNames = null;
                    }
                }
                else
                {
                    if (TableNames == null)
                    {
                        TableNames = new string[1];
                        TableNames[0] = TableName;
                        bSingleTable = true;
                    }
                    // i counts personnel numbers across all clients, not clients. With {"100": [7,
                    // 8], "200": [9]} and TableNames {A}, orders A0, A1 and A2 receive personnel
                    // numbers 7, 8 and 9 and clients 100, 100 and 200.
                    int i = 0;

                    foreach (var kv in dictMandantPersNr)
                    {
                        foreach (int pnr in kv.Value)
                        {
                            for (int j = 0; j < TableNames.Length; j++)
                            {
                                RzOrder rzo = RzFldMgr.CurrentRzFolder.Orders[TableNames[j] + i.ToString()];
                                rzo.SubsequentCalculation = bSubsequentCalculation;
                                rzo.MonthFrom = iAbrechnungsMonatVon;
                                rzo.MonthFromCurrentYear = bCurrentYearVon;
                                rzo.MonthTo = iAbrechnungsMonatBis;
                                rzo.MonthToCurrentYear = bCurrentYearBis;
                                rzo.Client = HelperRoutines.GetIntValue(kv.Key);
                                rzo.ClientBis = HelperRoutines.GetIntValue(kv.Key);                                
                                rzo.Consultant = HelperRoutines.GetIntValue(strBerater);
                                rzo.DeleteResponseAfterImport = bDeleteResponseFileAfterImport;
                                rzo.PersNr = pnr;
                                rzo.Year = iYear;
                                if (Timestamp != null)
                                {
                                    rzo.TimeStamp = Timestamp;
                                }
                            }
                            // Advanced once per personnel number, after all its table orders are
                            // filled, to match the block sequence CreateCurrentQueryXmlFile
                            // produced.
                            ++i;
                        }
                    }
                }

                RzFldMgr.PersistProcessTaskDefinition();
                RzFldMgr.DtCreationStyle.columnNameBerater = Berater;
                RzFldMgr.DtCreationStyle.columnNameMandant = Mandant;
                result.OpSucceeded = true;                
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.Error, "RZ Daten: Error while trying to get data: " + e.Message);

                result.OpSucceeded = false;
                result.ErrMsg = "RZ Daten: Error while trying to get data: " + e.Message;                
            }
            return result;
        }

        /// <summary>
        /// !!! Die Employee-Daten sind in den Dateien BPCN (Bestand Personen Beschäftigungszeiträume) und KZP (Kennzeichenänderungen Personen), 
        /// welche per FTP zur Verfügung stehen !!!
        /// </summary>
        /// <param name="rawData"></param>
        /// <param name="bDeleteTable"></param>
        /// <returns></returns>
        public virtual Result SaveDataBPCN(byte[] rawData, bool bDeleteTable, char chSeparatorKZFs, char chSeparatorKZFValue, char chBeforeExtraInfo)
        {
            // Reads one flat answer in which groups end with chSeparatorKZFs. Inside a group,
            // tokens are split on chSeparatorKZFValue and alternate between an identifier from the
            // TableNameKZF table and its value, and anything from chBeforeExtraInfo on is cut off
            // a value. All values per identifier are collected, expanded into rows of TableName
            // and written with one UpdateTable call.
            LoggingService.Log(LogLevelEnum.Info, "Employee Daten: save data");

            Result result = new Result(false, string.Empty);

            try
            {
                string strData;

                if (bDeleteTable)
                {
                    // TRUNCATE empties the target before loading. The following SELECT returns no
                    // rows and provides the DataSet schema and the adapter for the final update.
                    // Schema and table names are bracket-quoted through QuoteIdentifier.
                    string strStmt = "TRUNCATE TABLE [" + QuoteIdentifier(DBScheme) + "].[" + QuoteIdentifier(TableName) + "]";
                    result = MyDB.ExecuteStmt(strStmt);
                    if (!result.OpSucceeded)
                    {
                        throw new DatenRZException(result.ErrMsg);
                    }

                    strStmt = "SELECT * FROM [" + QuoteIdentifier(DBScheme) + "].[" + QuoteIdentifier(TableName) + "]";
                    _dsData = MyDB.GetDataSet(strStmt, TableName, ref _sdAdapter);
                }
                else
                {
                    // Without deleting, one existing row is loaded only to get the column schema
                    // and the adapter; the parsed rows are appended next to it.
                    string strStmt = "SELECT TOP(1)* FROM [" + QuoteIdentifier(DBScheme) + "].[" + QuoteIdentifier(TableName) + "]";
                    _dsData = MyDB.GetDataSet(strStmt, TableName, ref _sdAdapter);
                }

                // The raw bytes are decoded with _encWin1252 before any separator is looked for.
                using (StreamReader readStream = new StreamReader(new MemoryStream(rawData), _encWin1252))
                {
                    strData = readStream.ReadToEnd();
                    // An empty answer counts as success. With bDeleteTable the TRUNCATE above has
                    // already run, so the table stays empty.
                    if (strData.Length == 0)
                    {
                        result.OpSucceeded = true;
                        return result;
                    }

                    // The last group must be terminated. With '#' as group separator, "K1|5#K2|7#"
                    // passes and "K1|5#K2|7" is rejected.
                    if (!strData.EndsWith(chSeparatorKZFs.ToString()))
                    {
                        throw new DatenRZException("Daten haben fehlerhaftes Format!");
                    }
                }

                // The identifier table maps each KZF code to a target column (Spaltenname) and a
                // Notwendig flag; its column names carry TablePrefixKZF.
                string strStmKZF = "SELECT * FROM [" + QuoteIdentifier(DBScheme) + "].[" + QuoteIdentifier(TableNameKZF) + "]";
                DataTable dtKZFData = MyDB.GetDataTable(strStmKZF, "KZF");

                List<string> lstKZFs = new List<string>();

                Dictionary<string, List<string>> dictKZFWithValues = new Dictionary<string, List<string>>();

                // The answer is split into groups on chSeparatorKZFs until Remaining reaches zero.
                // A group without chSeparatorKZFValue aborts the whole import before any row is
                // written.
                Chunking myChunk = new Chunking(strData, 0);

                //erster Null für erstes To Skip
                myChunk.Get(0);

                //strData wird am Anfang der While-Schleife nicht geändert! Es wird ein spezielles Trennzeichen benutzt!
                while (myChunk.Remaining > 0)
                {
                    string strTemp = myChunk.Get(chSeparatorKZFs);

                    //Überprüft, ob der übernommene Chunk das KZF/Werte-Trennzeichen enthällt
                    if (strTemp.Contains(chSeparatorKZFValue))
                    {
                        lstKZFs.Add(strTemp);
                    }
                    else
                    {
                        throw new DatenRZException("Daten haben fehlerhaftes Format!");
                    }
                }

                //Adding all received keys with no values yet to the dictionary
                foreach (DataRow dr in dtKZFData.Rows)
                {
                    // Every configured identifier starts with an empty value list, so identifiers
                    // absent from the answer still take part below with no values. A KZF code
                    // listed twice in the table makes Add throw, and the import fails.
                    dictKZFWithValues.Add(dr[TablePrefixKZF + "KZF"].ToString(), new List<string>());
                }

                //Pairing the received values with the available keys
                //Fill the List of values with received values
                foreach (string str in lstKZFs)
                {
                    //Using a new Chunking object beacuse of the special separator
                    string strKZFTemp = string.Empty;
                    string strKZF = string.Empty;

                    myChunk = null;

                    // The value separator is appended so that the last value of a group is
                    // terminated too. For example, "K1|12.5|K2|abc" becomes "K1|12.5|K2|abc|" and
                    // yields the tokens K1, 12.5, K2 and abc.
                    myChunk = new Chunking(str + chSeparatorKZFValue, 0);

                    //erster Null für erstes To Skip
                    myChunk.Get(0);

                    //strData wird am Anfang der While-Schleife nicht geändert! Es wird ein spezielles Trennzeichen benutzt!
                    while (myChunk.Remaining > 0)
                    {
                        // Pairing works as a two-state switch. With no pending identifier, a token
                        // that is a known identifier becomes pending and any other token is
                        // skipped. With one pending, the next token is its value whatever it
                        // contains, even if it is itself an identifier. From K1, 12.5, K2, abc
                        // this gives K1 → 12.5 and K2 → abc.
                        strKZFTemp = myChunk.Get(chSeparatorKZFValue);
                        
                        //Wenn ein Key gefunden wurde und die Variable "strKZF" leer noch ist, wertet es den gefundenen Key als der richtige Key aus
                        if (dictKZFWithValues.ContainsKey(strKZFTemp) && strKZF == "")
                        {
                            strKZF = strKZFTemp;
                        }
                        //Falls der Wert gefunden wurde und gleichzeitig der Key bereits drin ist, wird der Wert zum Key, in das zugehörige Dictionary (dictKZFwithValues) eingefügt 
                        //und die beiden Variablen (strKZFTemp und strKZF) werden geleert.
                        else if (strKZF != "")
                        {
                            // A value that is empty or only whitespace is not stored, but the
                            // pending identifier is still cleared. With '#' as chBeforeExtraInfo,
                            // "12.5#note" is stored as "12.5".
                            if (strKZFTemp.Trim().Length > 0)
                            {
                                //extra Info beim Wert wird ignoriert, falls diese vorkommt
                                dictKZFWithValues[strKZF].Add((strKZFTemp.IndexOf(chBeforeExtraInfo) == -1) ? strKZFTemp : strKZFTemp.Remove(strKZFTemp.IndexOf(chBeforeExtraInfo)));
                            }
                            strKZFTemp = "";
                            strKZF = "";
                        }
                    }
                }

                //Hole die SpaltenNamen mit den zugehörigen KZFs
                //Holen die Notwendigkeitinformation
                Dictionary<string, Spalten> dictKZFColname = new Dictionary<string, Spalten>();

                foreach (DataRow dr in dtKZFData.Rows)
                {
                    Spalten spalte;

                    // Spalten pairs the trimmed target column name with the Notwendig flag, which
                    // is true for any nonzero number.
                    spalte.strColName = dr[TablePrefixKZF + "Spaltenname"].ToString().Trim();
                    spalte.bNeccessary = (HelperRoutines.GetIntValue(dr[TablePrefixKZF + "Notwendig"]) != 0);

                    dictKZFColname.Add(dr[TablePrefixKZF + "KZF"].ToString(), spalte);
                }

                //Höchste Anzahl an Datensätzen aus allen Dictionaries holen
                int iCountRows = 0;

                // The row count is the length of the longest value list. With K1 → [A] and K2 →
                // [x, y, z], three rows are created.
                foreach (KeyValuePair<string, List<string>> entry in dictKZFWithValues)
                {
                    if (entry.Value.Count > iCountRows)
                    {
                        iCountRows = entry.Value.Count;
                    }
                }

                //Daten einfügen
                for (int iRow = 0; iRow < iCountRows; iRow++)
                {
                    DataRow newRow = _dsData.Tables[TableName].NewRow();

                    foreach (KeyValuePair<string, List<string>> entry in dictKZFWithValues)
                    {
                        // A list shorter than the row index repeats its first value only when its
                        // identifier is Notwendig and the list has at least one value; otherwise
                        // the column keeps its default. In the example above, K1 fills all three
                        // rows with A if Notwendig, and only the first row if not. A list that has
                        // a value at the row index uses that value.
                        if (entry.Value.Count <= iRow && dictKZFColname[entry.Key].bNeccessary && entry.Value.Count != 0)      //Dieser Fall bedeutet, dass nur ein Datensatz im Master gibt, der Rest aber in den Details enthalten ist.
                        {                                                                                       //Also werden die Daten aus Master Datensatz enthalten und deswegen auch hierher gebracht, fals der Inhalt notwendig ist
                            if (entry.Value[0].ToString() == "")
                            {
                                newRow[dictKZFColname[entry.Key].strColName] = DBNull.Value;
                            }
                            else if (newRow.Table.Columns[dictKZFColname[entry.Key].strColName].DataType.FullName == "System.Decimal")
                            {
                                // Decimal columns get the dot swapped for a comma before the
                                // string is assigned, so "12.50" arrives as "12,50". Other columns
                                // receive the string as is, and empty strings become DBNull in
                                // both branches.
                                newRow[dictKZFColname[entry.Key].strColName] = entry.Value[0].Replace(".", ",");
                            }
                            else
                            {
                                newRow[dictKZFColname[entry.Key].strColName] = entry.Value[0];
                            }
                        }
                        else if (entry.Value.Count > iRow)                                               //ein Wert ist mehr als ein Mal vorhanden
                        {
                            if (entry.Value[iRow].ToString() == "")
                            {
                                newRow[dictKZFColname[entry.Key].strColName] = DBNull.Value;
                            }
                            else if (newRow.Table.Columns[dictKZFColname[entry.Key].strColName].DataType.FullName == "System.Decimal")
                            {
                                newRow[dictKZFColname[entry.Key].strColName] = entry.Value[iRow].Replace(".", ",");
                            }
                            else
                            {
                                newRow[dictKZFColname[entry.Key].strColName] = entry.Value[iRow];
                            }
                        }
                    }

                    _dsData.Tables[TableName].Rows.Add(newRow);
                }

                // All rows reach the database in this one UpdateTable call. Any exception before
                // it skips the call, so no row of this answer is written.
                MyDB.UpdateTable(_sdAdapter, _dsData, TableName);

                result.OpSucceeded = true;
            }
            catch (Exception e)
            {
                result.OpSucceeded = false;
                LoggingService.Log(LogLevelEnum.Error, "Employee Daten save data: Data could not be saved: " + e.Message);
                result.ErrMsg = "Employee Daten save data: Data could not be saved: " + e.Message;
            }

            return result;
        }

        /// <summary>
        /// Diese Methode ist für die KzPerson-Daten
        /// </summary>
        /// <param name="rawData"></param>
        /// <returns></returns>
        public override Result SaveData(byte[] rawData)
        {
            // Reads the KzPerson answer, which has three separator levels. _chFirstSep ends each
            // outer chunk, 'ý' separates identifier groups inside a chunk, 'ú' separates the
            // entries of a group, and inside an entry 'ÿ' separates an identifier from its value.
            // Each 'ý' group, counted across all outer chunks, becomes its own set of rows in
            // TableName. The table is always cleared first.
            LoggingService.Log(LogLevelEnum.Info, "Employee Daten: save data");

            Result result = new Result(false, string.Empty);

            try
            {
                string strStmt = string.Empty;

                // DELETE runs unconditionally here, unlike in the overloads with bDeleteTable. The
                // following SELECT yields an empty table that is used for the schema and the
                // adapter.
                strStmt = "DELETE FROM [" + QuoteIdentifier(DBScheme) + "].[" + QuoteIdentifier(TableName) + "]";
                result = MyDB.ExecuteStmt(strStmt);
                if (!result.OpSucceeded)
                {
                    throw new DatenRZException(result.ErrMsg);
                }

                strStmt = "SELECT * FROM [" + QuoteIdentifier(DBScheme) + "].[" + QuoteIdentifier(TableName) + "]";
                _dsData = MyDB.GetDataSet(strStmt, TableName, ref _sdAdapter);

                string strData;
                using (StreamReader readStream = new StreamReader(new MemoryStream(rawData), _encWin1252))
                {
                    strData = readStream.ReadToEnd();
                    if (!strData.Contains(_chFirstSep))
                    {
                        throw new DatenRZException("Daten haben fehlerhaftes Format!");
                    }
                }

                strStmt = "SELECT * FROM [" + QuoteIdentifier(DBScheme) + "].[" + QuoteIdentifier(TableNameKZF) + "]";
                DataTable dtKZFData = MyDB.GetDataTable(strStmt, "KZF");


                List<string> lstPersons = new List<string>();
                List<string> lstKZFs = new List<string>();


                // dictPersonIndexKZFWithValue maps a running group index to that group's entries.
                // dictPersonIndexKZFWithValues maps the same index to the identifier-to-values
                // table built from those entries.
                Dictionary<int,List<string>> dictPersonIndexKZFWithValue = new Dictionary<int, List<string>>();
                //Dictionary Struktur für Pers-KZF-Wert 
                //             IndexKZFWithValue
                //Index      KZF    [Liste mit Werten]
                //

                Dictionary<int, Dictionary<string, List<string>>> dictPersonIndexKZFWithValues = new Dictionary<int, Dictionary<string, List<string>>>();




                Chunking myChunk = new Chunking(strData, 0);

                //erster Null für erstes To Skip
                myChunk.Get(0);

                //strData wird am Anfang der While-Schleife nicht geändert! Es wird ein Trennzeichen benutzt, der händisch ersetzt wird
                while (myChunk.Remaining > 0)
                {
                    // Each outer chunk must contain 'ý'; a chunk without it aborts the import.
                    string strTemp = myChunk.Get(DatenRZAbstract._chFirstSep);

                    //Überprüft, ob der übernommene Chunk das KZF/Werte-Trennzeichen enthällt
                    if (strTemp.Contains(_chZusatzZeichen))
                    {
                        lstPersons.Add(strTemp);
                    }
                    else
                    {
                        throw new DatenRZException("Daten haben fehlerhaftes Format!");
                    }
                }

                //Für jede Person
                for (int i = 0; i < lstPersons.Count; i++)
                {
                    myChunk = null;

                    myChunk = new Chunking(lstPersons[i], 0);
                    //erster Null für erstes To Skip
                    myChunk.Get(0);

                    //strData wird am Anfang der While-Schleife nicht geändert! Es wird ein Trennzeichen benutzt, der händisch ersetzt wird
                    while (myChunk.Remaining > 0)
                    {
                        // lstKZFs collects the groups of every outer chunk into one list, so the
                        // index j below runs over all groups of the answer rather than per outer
                        // chunk. Each group must contain 'ú'.
                        string strTemp = myChunk.Get(_chZusatzZeichen);

                        //Überprüft, ob der übernommene Chunk das KZF/Werte-Trennzeichen enthällt
                        if (strTemp.Contains(_chSecondSep))
                        {
                            lstKZFs.Add(strTemp);
                        }
                        else
                        {
                            throw new DatenRZException("Daten haben fehlerhaftes Format!");
                        }
                    }
                }


                // Any 'ý' left in a group is removed before the group is split into entries on
                // 'ú'. Every entry must contain 'ÿ', or the import stops.
                for (int j = 0; j < lstKZFs.Count; j++)
                {
                    //Das Trennzeichen wird ersetzt
                    lstKZFs[j] = lstKZFs[j].Replace(_chZusatzZeichen.ToString(), "");


                    List<string> lstKzfValues = new List<string>();

                    myChunk = null;

                    //Fängt Chunking für die Werte nun an
                    myChunk = new Chunking(lstKZFs[j], 0);
                    //erster Null für erstes To Skip
                    myChunk.Get(0);

                    while (myChunk.Remaining > 0)
                    {
                        string strTemp = myChunk.Get(_chSecondSep);
                        //Überprüft, ob der übernommene Chunk das Ende der KZFs enthällt
                        if (strTemp.Contains(_chThirdSep))
                        {
                            lstKzfValues.Add(strTemp);
                        }
                        else
                        {
                            throw new DatenRZException("Daten haben fehlerhaftes Format!");
                        }
                    }
                    //Fügt die vorgefertigte Liste zui den Dictionaries hinzu
                    dictPersonIndexKZFWithValue.Add(j, lstKzfValues);
                }

                //Es soll zu jedem KZF-int die Liste der Strings eingefügt werden
                //Pairing the received values with the available keys
                //Fill the List of values with received values
                foreach (KeyValuePair<int, List<string>> entry in dictPersonIndexKZFWithValue)
                {
                    //Adding all received keys with no values yet to the dictionary
                    Dictionary<string, List<string>> dictKZFWithValues = new Dictionary<string, List<string>>();

                    // Each group gets a fresh identifier table with an empty list for every
                    // configured KZF, so values never carry over from one group to the next.
                    foreach (DataRow dr in dtKZFData.Rows)
                    {
                        //Add the KZF-Key into the dictionary
                        dictKZFWithValues.Add(dr[TablePrefixKZF + "KZF"].ToString(), new List<string>());
                    }

                    //Für jeden "KZFValue x" im entry
                    for (int j = 0; j < entry.Value.Count; j++)
                    {
                        //Tempaorary Variables 
                        string strKZFTemp;
                        string strKZF = "";

                        //Der richtige Wert wird mit dem Schlüssel markiert
                        entry.Value[j] += _chThirdSep;

                        // With 'ÿ' appended, the entry "K1ÿA" becomes "K1ÿAÿ" and yields K1 and A,
                        // and the pending-identifier rule from SaveDataBPCN stores A under K1.
                        // Unlike there, empty values are stored too and no extra-info cut is made.
                        myChunk = null;

                        myChunk = new Chunking(entry.Value[j] , 0);

                        myChunk.Get(0);

                        while (myChunk.Remaining > 0)
                        {
                            strKZFTemp = myChunk.Get(_chThirdSep);

                            //Wenn ein Key gefunden wurde und die Variable "strKZF" leer noch ist, wertet es den gefundenen Key als der richtige Key aus
                            if (dictKZFWithValues.ContainsKey(strKZFTemp) && strKZF == "")
                            {
                                strKZF = strKZFTemp;
                            }
                            //Falls der Wert gefunden wurde und gleichzeitig der Key bereits drin ist,
                            //wird der Wert zum Key, in das zugehörige Dictionary (dictKZFwithValues) eingefügt 
                            //und die beiden Variablen (strKZFTemp und strKZF) werden geleert.
                            else if (strKZF != "")
                            {
                                dictKZFWithValues[strKZF].Add(strKZFTemp);
                                strKZFTemp = "";
                                strKZF = "";
                            }
                        }
                    }

                    //Wert-Dictionary wird in das Index-Dictionary eingefügt
                    dictPersonIndexKZFWithValues.Add(entry.Key, dictKZFWithValues);
                }


                //Hole die SpaltenNamen mit den zugehörigen KZFs
                Dictionary<string, Spalten> dictKZFColname = new Dictionary<string, Spalten>();

                foreach (DataRow dr in dtKZFData.Rows)
                {
                    Spalten spalte;

                    spalte.strColName = dr[TablePrefixKZF + "Spaltenname"].ToString().Trim();
                    spalte.bNeccessary = (HelperRoutines.GetIntValue(dr[TablePrefixKZF + "Notwendig"]) != 0);

                    dictKZFColname.Add(dr[TablePrefixKZF + "KZF"].ToString(), spalte);
                }

                //Für jeden Datensatz
                foreach (KeyValuePair<int, Dictionary<string, List<string>>> person in dictPersonIndexKZFWithValues)
                {
                    //Höchste Anzahl an Datensätzen aus allen Dictionaries holen
                    int iCountRows = 0;

                    foreach (KeyValuePair<string, List<string>> entry in person.Value)
                    {
                        if (entry.Value.Count > iCountRows)
                        {
                            iCountRows = entry.Value.Count;
                        }
                    }

                    // Each group produces as many rows as its longest value list, filled by the
                    // same Notwendig rule as in SaveDataBPCN. This overload does no dot-to-comma
                    // conversion for decimal columns.
                    for (int iRow = 0; iRow < iCountRows; iRow++)
                    {
                        DataRow newRow = _dsData.Tables[TableName].NewRow();

                        foreach (KeyValuePair<string, List<string>> entry in person.Value)
                        {
                            if (entry.Value.Count <= iRow && dictKZFColname[entry.Key].bNeccessary && entry.Value.Count != 0)      //Dieser Fall bedeutet, dass nur ein Datensatz im Master gibt, der Rest aber in den Details enthalten ist.
                            {                                                                                                   //Also werden die Daten aus Master Datensatz enthalten und deswegen auch hierher gebracht,
                                                                                                                                //fals der Inhalt notwendig ist
                                if (entry.Value[0].ToString() == "")
                                {
                                    newRow[dictKZFColname[entry.Key].strColName] = DBNull.Value;
                                }
                                else
                                {
                                    newRow[dictKZFColname[entry.Key].strColName] = entry.Value[0];
                                }
                            }
                            else if (entry.Value.Count > iRow)                                                   //ein Wert ist mehr als ein Mal vorhanden              
                            {
                                if (entry.Value[iRow].ToString() == "")
                                {
                                    newRow[dictKZFColname[entry.Key].strColName] = DBNull.Value;
                                }
                                else
                                {
                                    newRow[dictKZFColname[entry.Key].strColName] = entry.Value[iRow];
                                }
                            }
                        }

                        _dsData.Tables[TableName].Rows.Add(newRow);
                    }
                }

                // One UpdateTable call writes the rows of all groups. A format error anywhere
                // stops before this call, after the DELETE above has already run.
                MyDB.UpdateTable(_sdAdapter, _dsData, TableName);
                result.OpSucceeded = true;
            }
            catch (Exception e)
            {
                result.OpSucceeded = false;
                LoggingService.Log(LogLevelEnum.Error, "Employee Daten save data: Data could not be saved: " + e.Message);
                result.ErrMsg = "Employee Daten save data: Data could not be saved: " + e.Message;
            }

            return result;
        }

        public override Result SaveData(byte[] rawData, bool bDeleteTable)
        {
            // Uses the same three-level parser as SaveData(byte[]), but clearing the table is
            // optional.
            LoggingService.Log(LogLevelEnum.Info, "Employee Daten: save data");

            Result result = new Result(false, string.Empty);

            try
            {
                string strStmt = string.Empty;

                if (bDeleteTable)
                {
                    // DELETE, then SELECT, to get an empty DataSet with schema and adapter.
                    strStmt = "DELETE FROM [" + QuoteIdentifier(DBScheme) + "].[" + QuoteIdentifier(TableName) + "]";
                    result = MyDB.ExecuteStmt(strStmt);
                    if (!result.OpSucceeded)
                    {
                        throw new DatenRZException(result.ErrMsg);
                    }

                    strStmt = "SELECT * FROM [" + QuoteIdentifier(DBScheme) + "].[" + QuoteIdentifier(TableName) + "]";
                    _dsData = MyDB.GetDataSet(strStmt, TableName, ref _sdAdapter);
                }

                else
                {
                    // Without clearing, the parsed rows are added on top of the existing content,
                    // so loading the same answer twice stores its rows twice.
                    strStmt = "SELECT TOP(1)* FROM [" + QuoteIdentifier(DBScheme) + "].[" + QuoteIdentifier(TableName) + "]";
                    _dsData = MyDB.GetDataSet(strStmt, TableName, ref _sdAdapter);
                }

                string strData;
                using (StreamReader readStream = new StreamReader(new MemoryStream(rawData), _encWin1252))
                {
                    strData = readStream.ReadToEnd();
                    if (!strData.Contains(_chFirstSep))
                    {
                        throw new DatenRZException("Daten haben fehlerhaftes Format!");
                    }
                }

                strStmt = "SELECT * FROM [" + QuoteIdentifier(DBScheme) + "].[" + QuoteIdentifier(TableNameKZF) + "]";
                DataTable dtKZFData = MyDB.GetDataTable(strStmt, "KZF");


                List<string> lstPersons = new List<string>();
                List<string> lstKZFs = new List<string>();


                Dictionary<int, List<string>> dictPersonIndexKZFWithValue = new Dictionary<int, List<string>>();
                //Dictionary Struktur für Pers-KZF-Wert 
                //             IndexKZFWithValue
                //Index      KZF    [Liste mit Werten]
                //

                Dictionary<int, Dictionary<string, List<string>>> dictPersonIndexKZFWithValues = new Dictionary<int, Dictionary<string, List<string>>>();



                Chunking myChunk = new Chunking(strData, 0);

                //erster Null für erstes To Skip
                myChunk.Get(0);

                //strData wird am Anfang der While-Schleife nicht geändert! Es wird ein Trennzeichen benutzt, der händisch ersetzt wird
                while (myChunk.Remaining > 0)
                {
                    string strTemp = myChunk.Get(DatenRZAbstract._chFirstSep);

                    //Überprüft, ob der übernommene Chunk das KZF/Werte-Trennzeichen enthällt
                    if (strTemp.Contains(_chZusatzZeichen))
                    {
                        lstPersons.Add(strTemp);
                    }
                    else
                    {
                        throw new DatenRZException("Daten haben fehlerhaftes Format!");
                    }
                }

                //Für jede Person
                for (int i = 0; i < lstPersons.Count; i++)
                {
                    myChunk = null;

                    myChunk = new Chunking(lstPersons[i], 0);
                    //erster Null für erstes To Skip
                    myChunk.Get(0);

                    //strData wird am Anfang der While-Schleife nicht geändert! Es wird ein Trennzeichen benutzt, der händisch ersetzt wird
                    while (myChunk.Remaining > 0)
                    {
                        string strTemp = myChunk.Get(_chZusatzZeichen);

                        //Überprüft, ob der übernommene Chunk das KZF/Werte-Trennzeichen enthällt
                        if (strTemp.Contains(_chSecondSep))
                        {
                            // As in SaveData(byte[]), groups from all outer chunks share one list
                            // and one running index.
                            lstKZFs.Add(strTemp);
                        }
                        else
                        {
                            throw new DatenRZException("Daten haben fehlerhaftes Format!");
                        }
                    }
                }


                for (int j = 0; j < lstKZFs.Count; j++)
                {
                    //Das Trennzeichen wird ersetzt
                    lstKZFs[j] = lstKZFs[j].Replace(_chZusatzZeichen.ToString(), "");


                    List<string> lstKzfValues = new List<string>();

                    myChunk = null;

                    //Fängt Chunking für die Werte nun an
                    myChunk = new Chunking(lstKZFs[j], 0);
                    //erster Null für erstes To Skip
                    myChunk.Get(0);

                    while (myChunk.Remaining > 0)
                    {
                        string strTemp = myChunk.Get(_chSecondSep);
                        //Überprüft, ob der übernommene Chunk das Ende der KZFs enthällt
                        if (strTemp.Contains(_chThirdSep))
                        {
                            lstKzfValues.Add(strTemp);
                        }
                        else
                        {
                            throw new DatenRZException("Daten haben fehlerhaftes Format!");
                        }
                    }
                    //Fügt die vorgefertigte Liste zui den Dictionaries hinzu
                    dictPersonIndexKZFWithValue.Add(j, lstKzfValues);
                }

                //Es soll zu jedem KZF-int die Liste der Strings eingefügt werden
                //Pairing the received values with the available keys
                //Fill the List of values with received values
                foreach (KeyValuePair<int, List<string>> entry in dictPersonIndexKZFWithValue)
                {
                    //Adding all received keys with no values yet to the dictionary
                    Dictionary<string, List<string>> dictKZFWithValues = new Dictionary<string, List<string>>();

                    // A fresh identifier table is built per group, with every configured KZF
                    // starting empty.
                    foreach (DataRow dr in dtKZFData.Rows)
                    {
                        //Add the KZF-Key into the dictionary
                        dictKZFWithValues.Add(dr[TablePrefixKZF + "KZF"].ToString(), new List<string>());
                    }

                    //Für jeden "KZFValue x" im entry
                    for (int j = 0; j < entry.Value.Count; j++)
                    {
                        //Tempaorary Variables 
                        string strKZFTemp;
                        string strKZF = "";

                        //Der richtige Wert wird mit dem Schlüssel markiert
                        entry.Value[j] += _chThirdSep;

                        myChunk = null;

                        myChunk = new Chunking(entry.Value[j], 0);

                        myChunk.Get(0);

                        while (myChunk.Remaining > 0)
                        {
                            strKZFTemp = myChunk.Get(_chThirdSep);

                            //Wenn ein Key gefunden wurde und die Variable "strKZF" leer noch ist, wertet es den gefundenen Key als der richtige Key aus
                            if (dictKZFWithValues.ContainsKey(strKZFTemp) && strKZF == "")
                            {
                                strKZF = strKZFTemp;
                            }
                            //Falls der Wert gefunden wurde und gleichzeitig der Key bereits drin ist,
                            //wird der Wert zum Key, in das zugehörige Dictionary (dictKZFwithValues) eingefügt 
                            //und die beiden Variablen (strKZFTemp und strKZF) werden geleert.
                            else if (strKZF != "")
                            {
                                dictKZFWithValues[strKZF].Add(strKZFTemp);
                                strKZFTemp = "";
                                strKZF = "";
                            }
                        }
                    }

                    //Wert-Dictionary wird in das Index-Dictionary eingefügt
                    dictPersonIndexKZFWithValues.Add(entry.Key, dictKZFWithValues);
                }


                //Hole die SpaltenNamen mit den zugehörigen KZFs
                Dictionary<string, Spalten> dictKZFColname = new Dictionary<string, Spalten>();

                foreach (DataRow dr in dtKZFData.Rows)
                {
                    Spalten spalte;

                    spalte.strColName = dr[TablePrefixKZF + "Spaltenname"].ToString().Trim();
                    spalte.bNeccessary = (HelperRoutines.GetIntValue(dr[TablePrefixKZF + "Notwendig"]) != 0);

                    dictKZFColname.Add(dr[TablePrefixKZF + "KZF"].ToString(), spalte);
                }

                //Für jeden Datensatz
                foreach (KeyValuePair<int, Dictionary<string, List<string>>> person in dictPersonIndexKZFWithValues)
                {
                    //Höchste Anzahl an Datensätzen aus allen Dictionaries holen
                    int iCountRows = 0;

                    foreach (KeyValuePair<string, List<string>> entry in person.Value)
                    {
                        if (entry.Value.Count > iCountRows)
                        {
                            iCountRows = entry.Value.Count;
                        }
                    }

                    for (int iRow = 0; iRow < iCountRows; iRow++)
                    {
                        DataRow newRow = _dsData.Tables[TableName].NewRow();

                        foreach (KeyValuePair<string, List<string>> entry in person.Value)
                        {
                            if (entry.Value.Count <= iRow && dictKZFColname[entry.Key].bNeccessary && entry.Value.Count != 0)      //Dieser Fall bedeutet, dass nur ein Datensatz im Master gibt, der Rest aber in den Details enthalten ist.
                            {                                                                                                       //Also werden die Daten aus dem Master Datensatz enthalten und deswegen auch hierher gebracht,
                                                                                                                                    //fals der Inhalt notwendig ist
                                if (entry.Value[0].ToString() == "")
                                {
                                    newRow[dictKZFColname[entry.Key].strColName] = DBNull.Value;
                                }
                                else
                                {
                                    newRow[dictKZFColname[entry.Key].strColName] = entry.Value[0];
                                }
                            }
                            else if (entry.Value.Count > iRow)                                                   //ein Wert ist mehr als ein Mal vorhanden              
                            {
                                if (entry.Value[iRow].ToString() == "")
                                {
                                    newRow[dictKZFColname[entry.Key].strColName] = DBNull.Value;
                                }
                                else
                                {
                                    newRow[dictKZFColname[entry.Key].strColName] = entry.Value[iRow];
                                }
                            }
                        }

                        _dsData.Tables[TableName].Rows.Add(newRow);
                    }
                }

                // All parsed rows are written in one UpdateTable call.
                MyDB.UpdateTable(_sdAdapter, _dsData, TableName);
                result.OpSucceeded = true;
            }
            catch (Exception e)
            {
                result.OpSucceeded = false;
                LoggingService.Log(LogLevelEnum.Error, "Employee Daten save data: Data could not be saved: " + e.Message);
                result.ErrMsg = "Employee Daten save data: Data could not be saved: " + e.Message;
            }

            return result;
        }

        /// <summary>
        /// Diese Methode wird gebraucht, falls BUH1-Daten geholt werden sollen. 
        /// Die geholten Daten haben ein anderes Feldetrenner 
        /// sowie andere Werten-Informationen (können in der Spaltenbeschreibungs Tabelle unter DALM gefunden, bzw. eingelesen werden)
        /// 
        /// Deswegen wird der Parameter "bUseBUH1Separator" angenommen, der tadächlich enscheidet, welche Trenn- und Wert-Informationen verwendet werden sollen
        /// </summary>
        /// <param name="rawData"></param>
        /// <param name="bDeleteTable"></param>
        /// <param name="bUseBUH1Separator"></param>
        /// <returns></returns>
        public override Result SaveData(byte[] rawData, bool bDeleteTable, bool bUseBUH1Separator)
        {
            // BUH1 variant of SaveData(byte[], bool). It chooses the outer separator first, then
            // parses like that overload, and finally copies two column values over all rows.
            LoggingService.Log(LogLevelEnum.Info, "Employee Daten: save data");

            Result result = new Result(false, string.Empty);

            // The choice is kept in a local before the try, so the static DatenRZAbstract._chFirstSep
            // that the other SaveData overloads read stays unchanged.
            char chFirstSep;
            if (bUseBUH1Separator)
            {
                chFirstSep = '\u0018';      // _cancel
            }
            else
            {
                chFirstSep = '?';
            }
            

            try
            {
                string strStmt = string.Empty;

                if (bDeleteTable)
                {
                    strStmt = "DELETE FROM [" + QuoteIdentifier(DBScheme) + "].[" + QuoteIdentifier(TableName) + "]";
                    result = MyDB.ExecuteStmt(strStmt);
                    if (!result.OpSucceeded)
                    {
                        throw new DatenRZException(result.ErrMsg);
                    }

                    strStmt = "SELECT * FROM [" + QuoteIdentifier(DBScheme) + "].[" + QuoteIdentifier(TableName) + "]";
                    _dsData = MyDB.GetDataSet(strStmt, TableName, ref _sdAdapter);
                }

                else
                {
                    strStmt = "SELECT TOP(1)* FROM [" + QuoteIdentifier(DBScheme) + "].[" + QuoteIdentifier(TableName) + "]";
                    _dsData = MyDB.GetDataSet(strStmt, TableName, ref _sdAdapter);
                }

                string strData;
                using (StreamReader readStream = new StreamReader(new MemoryStream(rawData), _encWin1252))
                {
                    strData = readStream.ReadToEnd();
                    if (!strData.Contains(chFirstSep))
                    {
                        throw new DatenRZException("Daten haben fehlerhaftes Format!");
                    }
                }

                strStmt = "SELECT * FROM [" + QuoteIdentifier(DBScheme) + "].[" + QuoteIdentifier(TableNameKZF) + "]";
                DataTable dtKZFData = MyDB.GetDataTable(strStmt, "KZF");


                List<string> lstPersons = new List<string>();
                List<string> lstKZFs = new List<string>();


                Dictionary<int, List<string>> dictPersonIndexKZFWithValue = new Dictionary<int, List<string>>();
                //Dictionary Struktur für Pers-KZF-Wert 
                //             IndexKZFWithValue
                //Index      KZF    [Liste mit Werten]
                //

                Dictionary<int, Dictionary<string, List<string>>> dictPersonIndexKZFWithValues = new Dictionary<int, Dictionary<string, List<string>>>();



                Chunking myChunk = new Chunking(strData, 0);

                //erster Null für erstes To Skip
                myChunk.Get(0);

                //strData wird am Anfang der While-Schleife nicht geändert! Es wird ein Trennzeichen benutzt, der händisch ersetzt wird
                while (myChunk.Remaining > 0)
                {
                    string strTemp = myChunk.Get(chFirstSep);

                    //Überprüft, ob der übernommene Chunk das KZF/Werte-Trennzeichen enthällt
                    if (strTemp.Contains(_chZusatzZeichen))
                    {
                        lstPersons.Add(strTemp);
                    }
                    else
                    {
                        throw new DatenRZException("Daten haben fehlerhaftes Format!");
                    }
                }

                //Für jede Person
                for (int i = 0; i < lstPersons.Count; i++)
                {
                    myChunk = null;

                    myChunk = new Chunking(lstPersons[i], 0);
                    //erster Null für erstes To Skip
                    myChunk.Get(0);

                    //strData wird am Anfang der While-Schleife nicht geändert! Es wird ein Trennzeichen benutzt, der händisch ersetzt wird
                    while (myChunk.Remaining > 0)
                    {
                        string strTemp = myChunk.Get(_chZusatzZeichen);

                        //Überprüft, ob der übernommene Chunk das KZF/Werte-Trennzeichen enthällt
                        if (strTemp.Contains(_chSecondSep))
                        {
                            lstKZFs.Add(strTemp);
                        }
                        else
                        {
                            throw new DatenRZException("Daten haben fehlerhaftes Format!");
                        }
                    }
                }


                for (int j = 0; j < lstKZFs.Count; j++)
                {
                    //Das Trennzeichen wird ersetzt
                    lstKZFs[j] = lstKZFs[j].Replace(_chZusatzZeichen.ToString(), "");


                    List<string> lstKzfValues = new List<string>();

                    myChunk = null;

                    //Fängt Chunking für die Werte nun an
                    myChunk = new Chunking(lstKZFs[j], 0);
                    //erster Null für erstes To Skip
                    myChunk.Get(0);

                    while (myChunk.Remaining > 0)
                    {
                        string strTemp = myChunk.Get(_chSecondSep);
                        //Überprüft, ob der übernommene Chunk das Ende der KZFs enthällt
                        if (strTemp.Contains(_chThirdSep))
                        {
                            lstKzfValues.Add(strTemp);
                        }
                        else
                        {
                            throw new DatenRZException("Daten haben fehlerhaftes Format!");
                        }
                    }
                    //Fügt die vorgefertigte Liste zui den Dictionaries hinzu
                    dictPersonIndexKZFWithValue.Add(j, lstKzfValues);
                }

                //Es soll zu jedem KZF-int die Liste der Strings eingefügt werden
                //Pairing the received values with the available keys
                //Fill the List of values with received values
                foreach (KeyValuePair<int, List<string>> entry in dictPersonIndexKZFWithValue)
                {
                    //Adding all received keys with no values yet to the dictionary
                    Dictionary<string, List<string>> dictKZFWithValues = new Dictionary<string, List<string>>();

                    foreach (DataRow dr in dtKZFData.Rows)
                    {
                        //Add the KZF-Key into the dictionary
                        dictKZFWithValues.Add(dr[TablePrefixKZF + "KZF"].ToString(), new List<string>());
                    }

                    //Für jeden "KZFValue x" im entry
                    for (int j = 0; j < entry.Value.Count; j++)
                    {
                        //Tempaorary Variables 
                        string strKZFTemp;
                        string strKZF = "";

                        //Der richtige Wert wird mit dem Schlüssel markiert
                        entry.Value[j] += _chThirdSep;

                        myChunk = null;

                        myChunk = new Chunking(entry.Value[j], 0);

                        myChunk.Get(0);

                        while (myChunk.Remaining > 0)
                        {
                            strKZFTemp = myChunk.Get(_chThirdSep);

                            //Wenn ein Key gefunden wurde und die Variable "strKZF" leer noch ist, wertet es den gefundenen Key als der richtige Key aus
                            if (dictKZFWithValues.ContainsKey(strKZFTemp) && strKZF == "")
                            {
                                strKZF = strKZFTemp;
                            }
                            //Falls der Wert gefunden wurde und gleichzeitig der Key bereits drin ist,
                            //wird der Wert zum Key, in das zugehörige Dictionary (dictKZFwithValues) eingefügt 
                            //und die beiden Variablen (strKZFTemp und strKZF) werden geleert.
                            else if (strKZF != "")
                            {
                                dictKZFWithValues[strKZF].Add(strKZFTemp);
                                strKZFTemp = "";
                                strKZF = "";
                            }
                        }
                    }

                    //Wert-Dictionary wird in das Index-Dictionary eingefügt
                    dictPersonIndexKZFWithValues.Add(entry.Key, dictKZFWithValues);
                }


                //Hole die SpaltenNamen mit den zugehörigen KZFs
                Dictionary<string, Spalten> dictKZFColname = new Dictionary<string, Spalten>();

                foreach (DataRow dr in dtKZFData.Rows)
                {
                    Spalten spalte;

                    spalte.strColName = dr[TablePrefixKZF + "Spaltenname"].ToString().Trim();
                    spalte.bNeccessary = (HelperRoutines.GetIntValue(dr[TablePrefixKZF + "Notwendig"]) != 0);

                    dictKZFColname.Add(dr[TablePrefixKZF + "KZF"].ToString(), spalte);
                }

                //Für jeden Datensatz
                foreach (KeyValuePair<int, Dictionary<string, List<string>>> person in dictPersonIndexKZFWithValues)
                {
                    //Höchste Anzahl an Datensätzen aus allen Dictionaries holen
                    int iCountRows = 0;

                    foreach (KeyValuePair<string, List<string>> entry in person.Value)
                    {
                        if (entry.Value.Count > iCountRows)
                        {
                            iCountRows = entry.Value.Count;
                        }
                    }

                    for (int iRow = 0; iRow < iCountRows; iRow++)
                    {
                        DataRow newRow = _dsData.Tables[TableName].NewRow();

                        foreach (KeyValuePair<string, List<string>> entry in person.Value)
                        {
                            if (entry.Value.Count <= iRow && dictKZFColname[entry.Key].bNeccessary && entry.Value.Count != 0)      //Dieser Fall bedeutet, dass nur ein Datensatz im Master gibt, der Rest aber in den Details enthalten ist.
                            {                                                                                                       //Also werden die Daten aus dem Master Datensatz enthalten und deswegen auch hierher gebracht,
                                                                                                                                    //fals der Inhalt notwendig ist
                                if (entry.Value[0].ToString() == "")
                                {
                                    newRow[dictKZFColname[entry.Key].strColName] = DBNull.Value;
                                }
                                else
                                {
                                    newRow[dictKZFColname[entry.Key].strColName] = entry.Value[0];
                                }
                            }
                            else if (entry.Value.Count > iRow)                                                   //ein Wert ist mehr als ein Mal vorhanden              
                            {
                                if (entry.Value[iRow].ToString() == "")
                                {
                                    newRow[dictKZFColname[entry.Key].strColName] = DBNull.Value;
                                }
                                else
                                {
                                    newRow[dictKZFColname[entry.Key].strColName] = entry.Value[iRow];
                                }
                            }
                        }

                        _dsData.Tables[TableName].Rows.Add(newRow);
                    }
                }

                // BUH1 only: the columns configured for the identifiers DDA1000190 and DDA1000210
                // take the first new row's value in every new row. If either code is missing from the
                // identifier table, the lookup throws and nothing is written.
                if (bUseBUH1Separator)
                {
                    //Die Werte des ersten Datensatzes werden in alle Datensätze übernommen
                    string strValue1 = dictKZFColname["DDA1000190"].strColName;
                    string strValue2 = dictKZFColname["DDA1000210"].strColName;

                    string strTemp1 = null;
                    string strTemp2 = null;

                    // The ?? keeps the first row's value; a DBNull there becomes an empty string
                    // through ToString and is copied as such. Without bDeleteTable, the stored row
                    // loaded by SELECT TOP(1) is passed over, so the first new row's values are copied.
                    foreach (DataRow dr in _dsData.Tables[TableName].Rows)
                    {
                        if (dr.RowState != DataRowState.Added)
                        {
                            continue;
                        }
                        strTemp1 = strTemp1 ?? dr[strValue1].ToString();
                        strTemp2 = strTemp2 ?? dr[strValue2].ToString();

                        dr[strValue1] = strTemp1;
                        dr[strValue2] = strTemp2;
                    }
                }

                MyDB.UpdateTable(_sdAdapter, _dsData, TableName);
                result.OpSucceeded = true;
            }
            catch (Exception e)
            {
                result.OpSucceeded = false;
                LoggingService.Log(LogLevelEnum.Error, "Employee Daten save data: Data could not be saved: " + e.Message);
                result.ErrMsg = "Employee Daten save data: Data could not be saved: " + e.Message;
            }

            return result;
        }

        /// <summary>
        /// Recreates TableName from the first DataTable of dsData and inserts the rows of every
        /// DataTable into it. Each DataTable's name must be an order key of the current folder,
        /// because field and month settings are read from that order.
        /// </summary>
        public override Result SaveData(DataSet dsData)
        {
            bool bFirstCall = true;

            // The table is dropped before the try. A failed drop is thrown inside the try and
            // returned with the DALM prefix.
            Result result = MyDB.DropTable(TableName, DBScheme);

            try
            {
                if (!result.OpSucceeded)
                {
                    throw new DatenRZException(result.ErrMsg);
                }

                foreach (DataTable myData in dsData.Tables)
                {
                    if (bFirstCall)
                    {
                        // Only the first DataTable defines the new table. The order's
                        // field-to-number map from GetFieldNameToDecimalPlace is passed to
                        // CreateTableAddIdColumn with every key given TablePrefix, so the keys
                        // match the prefixed columns.
                        Dictionary<string, int> dictAll = RzFldMgr.CurrentRzFolder.Orders[myData.TableName].GetFieldNameToDecimalPlace();
                        Dictionary<string, int> dictFields = new Dictionary<string, int>();

                        // _ABR_INTERVAL is renamed through EnsurePrefix with TablePrefix, in the
                        // same way as the field keys, so the column and the map agree.
                        if (myData.Columns.Contains("_ABR_INTERVAL"))
                        {
                            myData.Columns["_ABR_INTERVAL"].ColumnName = HelperRoutines.EnsurePrefix(TablePrefix, myData.Columns["_ABR_INTERVAL"].ColumnName);
                        }

                        foreach (KeyValuePair<string, int> kvp in dictAll)
                        {
                            dictFields.Add(HelperRoutines.EnsurePrefix(TablePrefix, kvp.Key), kvp.Value);
                        }

                        // Every row's Abrechnungsmonat column is overwritten with year * 100 +
                        // MonthFrom. The year is the current one when MonthFromCurrentYear is true
                        // and the previous one when it is false. Example: MonthFrom 7 with the
                        // flag false gives (current year − 1) * 100 + 7. A null flag or a null
                        // MonthFrom throws through .Value and the save fails.
                        if (myData.Columns.Contains(Abrechnungsmonat))
                        {
                            bool? Current;

                            Current = RzFldMgr.CurrentRzFolder.Orders[myData.TableName].MonthFromCurrentYear;

                            int tmpYear;
                            if (Current.Value == false)
                            {
                                tmpYear = DateTime.Now.AddYears(-1).Year;
                            }
                            else
                            {
                                tmpYear = DateTime.Now.Year;
                            }

                            int tmpAbrMonat = tmpYear * 100 + RzFldMgr.CurrentRzFolder.Orders[myData.TableName].MonthFrom.Value;

                            foreach (DataRow dr in myData.Rows)
                            {
                                dr[Abrechnungsmonat] = tmpAbrMonat;
                            }
                        }

                        // With a non-empty TablePrefix, the prefix is passed on to the table
                        // creation.
                        if (TablePrefix != "")
                        {
                            result = MyDB.CreateTableAddIdColumn(DBScheme, TableName, myData, dictFields, TablePrefix);
                        }
                        else
                        {
                            result = MyDB.CreateTableAddIdColumn(DBScheme, TableName, myData, dictFields);
                        }
                        if (!result.OpSucceeded)
                        {
                            throw new DatenRZException(result.ErrMsg);
                        }
                        bFirstCall = false;

                    }

                    else
                    {
                        // Later DataTables only get the same renaming and month stamping. No table
                        // creation happens for them, so they must fit the columns created from the
                        // first one.
                        if (myData.Columns.Contains("_ABR_INTERVAL"))
                        {
                            myData.Columns["_ABR_INTERVAL"].ColumnName = HelperRoutines.EnsurePrefix(TablePrefix, myData.Columns["_ABR_INTERVAL"].ColumnName);
                        }

                        if (myData.Columns.Contains(Abrechnungsmonat))
                        {
                            bool? Current;

                            Current = RzFldMgr.CurrentRzFolder.Orders[myData.TableName].MonthFromCurrentYear;

                            int tmpYear;
                            if (Current.Value == false)
                            {
                                tmpYear = DateTime.Now.AddYears(-1).Year;
                            }
                            else
                            {
                                tmpYear = DateTime.Now.Year;
                            }

                            int tmpAbrMonat = tmpYear * 100 + RzFldMgr.CurrentRzFolder.Orders[myData.TableName].MonthFrom.Value;

                            foreach (DataRow dr in myData.Rows)
                            {
                                dr[Abrechnungsmonat] = tmpAbrMonat;
                            }
                        }
                    }

                    // InsertRows gets the DataTable renamed to TableName, so every DataTable lands
                    // in the same database table. The original name is restored afterwards,
                    // because it is also the order key.
                    String strName = myData.TableName;
                    myData.TableName = TableName;
                    result = MyDB.InsertRows(TableName, DBScheme, myData);
                    myData.TableName = strName;
                    if (!result.OpSucceeded)
                    {
                        throw new DatenRZException(result.ErrMsg);
                    }

                }
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.Error, "DALM Daten.SaveData: Data could not be saved: " + e.Message);
                result.ErrMsg = "DALM Daten.SaveData: Data could not be saved: " + e.Message;
                result.OpSucceeded = false;
            }

            return result;
        }


        protected override void DeleteOldData()
        {
            // Removes the current user's working directories whose name stamp lies at least
            // DaysToKeep days back. Folders of other users are skipped, and a failure on one
            // folder is logged without stopping the others.
            LoggingService.Log(LogLevelEnum.Info, "RZ Daten: delete old rz responses.");

            CultureInfo provider = new CultureInfo(CultureInfo.CurrentCulture.Name);
            // Binds the 'Y' format to the pattern yyyyMMdd_HHmmss_fff on a culture copy.
            // ParseExact with "Y" then reads exactly the stamp that CreateCurrentQueryXmlFile puts
            // after the user name in folder names.
            provider.DateTimeFormat.SetAllDateTimePatterns(new string[1]
                                                                  {
                                                                      "yyyyMMdd_HHmmss_fff"
                                                                  }, 'Y');

            // With no data root configured, there is nothing to clean.
            if (DataRootDir.Length == 0)
            {
                return;
            }

            // Example: DaysToKeep 30 removes folders stamped 30 days or more before now, and
            // DaysToKeep 0 removes every parsable folder of this user stamped up to now.
            DateTime deleteThresholdDate = DateTime.Now.AddDays(-DaysToKeep);

            FileIO.EnsureDirectoryExists(DataRootDir);

            //Benutzername wird hier rausgeholt
            string strUser = Thread.CurrentPrincipal.Identity.Name;
            //Sonderzeichen werden hier unterdrückt
            strUser = Regex.Replace(strUser, @"[\\/:*?""<>|]", string.Empty);

            string[] arrWorkingDirectories = Directory.GetDirectories(DataRootDir);

            foreach (string dir in arrWorkingDirectories)
            {
                // The owner test is a substring match on the full path. The stamp is found by
                // removing user + "_" and keeping the last path segment. A folder whose name does
                // not parse throws a FormatException, which is logged, and the loop moves on.
                try
                {
                    //Es wird hier gecheckt, ob der Ordner beim aktuell angemeldeten Benutzer gehört
                    if (dir.Contains(strUser))
                    {
                        //Das Datum wird aus dem Ordnernamen gelesen
                        DateTime folderDate = DateTime.ParseExact(Path.GetFileName((dir).Replace(strUser + "_", "")), "Y",
                                                       provider);

                        //Datenordner mit Datum älter als deleteThresholdDate wird gelöscht.
                        if (folderDate <= deleteThresholdDate)
                        {
                            // RemoveDirectory is called with both flags true. A failed Result is
                            // turned into an exception so that it is logged like the other errors.
                            Result deleteSucceeded = FileIO.RemoveDirectory(dir, true, true);
                            if (!deleteSucceeded.OpSucceeded)
                            {
                                throw new DatenRZException(deleteSucceeded.ErrMsg);
                            }
                        }
                    }
                }
                    //Sonst wird eine Ausnahmemeldung gemacht
                catch (Exception e)
                {
                    LoggingService.Log(LogLevelEnum.Error,
                                       "RZ Daten: Error while trying to delete old rz responses: " + e.Message);
                }
            }
        }

        protected override Result CreateCurrentQueryXmlFile(out string currentQueryXml, int iCount)
        {
            // Builds the per-call working directory and a request file inside it from the template
            // at TemplateDir plus QueryXmlFileName. It multiplies the template's orders by iCount
            // and renames them, so the generate methods can address each order by name.
            Result result = new Result(false, string.Empty);
            try
            {
                LoggingService.Log(LogLevelEnum.Info, "RZ Daten: entering CreateCurrentQueryXmlFile");

                string strToday;

                //Methode zur Erstellung einer eindeutigen Kenzeichnungsmarkierung
                strToday = System.DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");

                //Das Verzeichnis des Templates wird gesucht
                string strTemplateDir = TemplateDir;
                string fqTemplateXmlRzFolderDefinition = Path.Combine(strTemplateDir, QueryXmlFileName);
                LoggingService.Log(LogLevelEnum.Info, "RZ Daten: CreateCurrentQueryXmlFile fqTemplateXmlRzFolderDefinition : " + fqTemplateXmlRzFolderDefinition);

                //Methode wird gefunden, um das Datenverzeichnis zu erzeugen
                string strDataRootDir = DataRootDir;

                //Benutzername wird rausgeholt
                string strUser = Thread.CurrentPrincipal.Identity.Name;

                //Sonderzeichen werden hier unterdrückt
                strUser = Regex.Replace(strUser, @"[\\/:*?""<>|]", string.Empty);

                //variable currentDir wird zum oberen Verzeichnis zugwiesen.
                //Datum von der Konsole wird mit hinzugefügt
                string currentRequestResponseDir = Path.Combine(strDataRootDir, strUser + "_" + strToday);

                //Das Arbeitsverzeichnis wird erstellt. Existiert es bereits, wird abgebrochen
                LoggingService.Log(LogLevelEnum.Info, "RZ Daten: CreateCurrentQueryXmlFile currentRequestResponseDir : " + currentRequestResponseDir);
                // The directory name is the cleaned user name plus a millisecond timestamp, as in
                // user_yyyyMMdd_HHmmss_fff. CreateWorkingDirectory refuses a name that already
                // exists, so a second call for the same user within the same millisecond fails.
                result = CreateWorkingDirectory(currentRequestResponseDir);
                if (!result.OpSucceeded)
                {
                    result.ErrMsg = "RZ Daten: CreateCurrentQueryXmlFile failed : cannot create working directory " + currentRequestResponseDir;
                    LoggingService.Log(LogLevelEnum.Error, "RZ Daten: CreateCurrentQueryXmlFile failed : cannot create working directory " + currentRequestResponseDir);
                    currentQueryXml = null;
                    result.OpSucceeded = false;
                    return result;
                }

                //Der String currentQueryXML zeigt auf den generierten Abruf des RZs
                currentQueryXml =
                    String.Format(@"{0}\{1}_{2}.xml", currentRequestResponseDir,
                                  Path.GetFileNameWithoutExtension(fqTemplateXmlRzFolderDefinition), strToday);

                //Eine XML-Datei im Datenverzeichnis wird erzeugt
                XmlDocument doc = new XmlDocument();
                // With XmlResolver set to null, Load does not fetch external DTDs or entities. The
                // copy is saved as directory\templatename_timestamp.xml, using the same stamp as
                // the directory.
                doc.XmlResolver = null;
                doc.Load(fqTemplateXmlRzFolderDefinition);

                //Wenn mehrere Mandanten vorhanden sind, werden die Aufträge entsprechend vervielfältigt
                foreach (XmlNode root in doc.ChildNodes)
                {
                    foreach (XmlNode folder in root)
                    {
                        // count is taken before cloning, so ChildNodes[j] with j < count always
                        // points to an original order, because clones go to the end. Example: a
                        // folder with orders P and Q and iCount 3 ends up as P, Q, P, Q, P, Q.
                        // With iCount 0 or 1 nothing is cloned. Nodes without children, such as a
                        // declaration, pass through unchanged.
                        int count = 0;

                        foreach (XmlNode order in folder)
                        {
                            count++;
                        }

                        for (int i = 1; i < iCount; i++)
                        {
                            for (int j = 0; j < count; j++)
                            {
                                folder.AppendChild(folder.ChildNodes[j].CloneNode(true));
                            }
                        }
                    }
                }

                // With one block, orders are named in document order: all TableName, or
                // TableNames[0], TableNames[1] and so on, restarting per folder. A folder with
                // more orders than TableNames entries throws an index error, which the catch
                // reports.
                if (iCount == 1)
                {
                    foreach (XmlNode root in doc.ChildNodes)
                    {
                        foreach (XmlNode folder in root)
                        {
                            int iTableIdx = 0;

                            foreach (XmlNode order in folder)
                            {
                                if (TableNames == null)
                                {
                                    order.Attributes["name"].Value = TableName;
                                }

                                else
                                {
                                    order.Attributes["name"].Value = TableNames[iTableIdx];
                                    iTableIdx++;
                                }
                            }
                        }
                    }
                }

                //Wenn mehrere Mandanten im Spiel sind
                else
                {
                    // With several blocks, names get a block suffix. iBlock counts per root
                    // element across all its folders, and iTableIdx walks through TableNames and
                    // wraps around. Example with TableNames {A, B} and the six orders above: A0,
                    // B0, A1, B1, A2, B2. With TableNames null, each order gets TableName plus its
                    // own running number.
                    foreach (XmlNode root in doc.ChildNodes)
                    {
                        int iBlock = 0;

                        foreach (XmlNode folder in root)
                        {
                            int iTableIdx = 0;
                            foreach (XmlNode order in folder)
                            {
                                if (TableNames == null)
                                {
                                    order.Attributes["name"].Value = TableName + iBlock.ToString();
                                    iBlock++;
                                }

                                else
                                {
                                    order.Attributes["name"].Value = TableNames[iTableIdx] + iBlock.ToString();
                                    if (iTableIdx == TableNames.Length - 1)
                                    {
                                        iTableIdx = 0;
                                        iBlock++;
                                    }
                                    else
                                    {
                                        iTableIdx++;
                                    }
                                }
                            }
                        }
                    }
                }


                //Die Änderung der XML-Datei wird gespeichert im zuvor definierten Verzeichnis
                doc.Save(currentQueryXml);
            }
            catch (Exception e)
            {
                // Any exception, whether from Load, attribute access or Save, is reported with the
                // same working-directory message and a null path. The directory created above is
                // not removed.
                result.ErrMsg = "RZ Daten: CreateCurrentQueryXmlFile failed : cannot create working directory " + e.Message;
                LoggingService.Log(LogLevelEnum.Error, "RZ Daten: CreateCurrentQueryXmlFile failed : cannot create working directory " + e.Message);
                currentQueryXml = null;
                result.OpSucceeded = false;
                return result;
            }
            LoggingService.Log(LogLevelEnum.Info, "RZ Daten: leaving CreateCurrentQueryXmlFile");
            result.ErrMsg = string.Empty;
            result.OpSucceeded = true;
            return result;
        }

        /// <summary>
        /// Methode wird verwendet, um das aktuelle Arbeitsverzeichnis zu erstellen
        /// </summary>
        /// <param name="currentRequestResponseDir">entspricht dem aktuellem Ordner für die RZ-Abruf/DAtenantwort, da pro.
        /// Anrufung des RZs ein Ordner erzeugt wird</param>
        /// <returns>Null/leere lässt auf true zurückkommen, d.h. der Import war erfolgreich ohne pot. Ausnahmemeldung.
        /// andernfalls gibt es eine pot. Ausnahmemeldung beim RZ statt, wo diese Methode aufgerufen wird, in CreateCurrentQueryXmlFile-Methode
        /// </returns>
        protected override Result CreateWorkingDirectory(string currentRequestResponseDir)
        {
            // Succeeds only for a directory that did not exist before. An existing one is refused
            // as a uniqueness breach, and the directory is checked again after creation.
            // Exceptions from CreateDirectory come back as a failed Result.
            Result result = new Result(false, string.Empty);

            try
            {
                LoggingService.Log(LogLevelEnum.Info, "RZ Daten: creating working directory");
                if (Directory.Exists(currentRequestResponseDir))
                {
                    result.ErrMsg = "Das Verzeichnis für Dateien des Abrufs / Empfangs existiert bereits."
                                       + Environment.NewLine + "Eindeutigkeit verletzt. Aktion wird abgebrochen.";
                    result.OpSucceeded = false;
                    LoggingService.Log(LogLevelEnum.Error, String.Format("RZ Daten creating working directory: requestResponseDir {0} already exists - request is cancelled", currentRequestResponseDir));
                    return result;
                }

                Directory.CreateDirectory(currentRequestResponseDir);
                if (!Directory.Exists(currentRequestResponseDir))
                {
                    result.ErrMsg = "Verzeichnis für Abruf/Empfang konnte nicht erstellt werden.";
                    result.OpSucceeded = false;
                    LoggingService.Log(LogLevelEnum.Error, String.Format("RZ Daten creating working directory: requestResponseDir {0} could not be created - request is cancelled", currentRequestResponseDir));
                    return result;
                }
                result.ErrMsg = string.Empty;
                result.OpSucceeded = true;
                return result;
            }
            catch (Exception e)
            {
                result.ErrMsg = "Fehler in CreateWorkingDirectory : " + e.Message;
                result.OpSucceeded = false;
                LoggingService.Log(LogLevelEnum.Error, String.Format("RZ Daten creating working directory: error while creating requestResponseDir {0} ", currentRequestResponseDir));
                return result;
            }
        }

        /// <summary>
        /// Checks whether all orders contained within the request were serviced within the response.
        /// If a response is missing, the Result-Object must have the OpSucceeded-field to a false-value. 
        /// </summary>
        public override Result CheckNumberOfReceivedOrders()
        {
            // Starts from success and can only switch to false, so a folder without orders passes.
            // The request file named in the folder definition is loaded into memory.
            Result result = new Result(true, String.Empty);
            try
            {
                LoggingService.Log(LogLevelEnum.Info, "RZ Daten: check the number of the received orders");

                XDocument probe = XDocument.Load(RzFldMgr.CurrentRzFolder.Definition.FqXmlRequestFile);
                System.Xml.Linq.XName tagName;
                System.Xml.Linq.XName attributeName;

                //Method makes sure that correct amount of received files per folder is right
                tagName = "folder";
                attributeName = "id";
                // First throws when no folder element carries an id attribute, which ends in the
                // catch with a failed Result.
                XAttribute nameAttr = probe.Descendants(tagName).Attributes(attributeName).First();
                nameAttr.Value = RzFldMgr.CurrentRzFolder.Id.ToString();

                //Makes sure that the correct amount of files per order is correct
                foreach (KeyValuePair<string, RzOrder> kvp in RzFldMgr.CurrentRzFolder.Orders)
                {
                    string strTableName = kvp.Key;
                    tagName = "order";
                    attributeName = "name";

                    // For every order key, any order element with that name and an empty
                    // responsefilename marks the check as failed. An order element without a
                    // responsefilename attribute throws on .Value and fails the check through the
                    // catch. Example: orders A0 and A1 where only A1 has a response file name give
                    // false.
                    foreach (XAttribute tableAttr in probe.Descendants(tagName).Attributes(attributeName))
                    {
                        if (tableAttr.Value == strTableName && tableAttr.Parent.Attribute("responsefilename").Value == "")
                        {
                            result.OpSucceeded = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.Error, "RZ Daten: Checking for all orders failed : " + e.Message);

                result.OpSucceeded = false;
                result.ErrMsg = "Checking for all orders failed : " + e.Message;                
            }
            return result;
        }

        /// <summary>
        /// Doubles every closing bracket so that a name can sit inside [...] quoting; for example,
        /// a]b becomes a]]b. Null is treated as an empty name.
        /// </summary>
        private static string QuoteIdentifier(string strName)
        {
            return (strName ?? string.Empty).Replace("]", "]]");
        }
    }
}
