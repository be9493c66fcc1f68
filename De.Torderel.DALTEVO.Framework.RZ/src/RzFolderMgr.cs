/*
 * Keeps the current RZ folder of one request XML file and moves it through the communication
 * centre. InitRzFolder reads the request XML into an RzFolder with its orders and fields, and
 * PersistProcessTaskDefinition writes the values that change back into that file. The sending side
 * builds a CC folder from the current folder (SendRzTask), follows its state and progress
 * (UpdateRzStateAndCurrentProgress) and watches the request's directory for the receiver's
 * notification; the receiving side (ReceiveRzResponse) opens the delivered CC folder, finds the
 * request XML through the folder's custom data and hands each answer to LasseSichern. The stored
 * answers are read back per order by GetFolderResponseData.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;
using Datev.CC.Interfaces;
using De.Torderel.DALTEVO.Framework.Utils;
#endregion

namespace De.Torderel.DALTEVO.Framework.RZ
{
    /// <summary>
    /// Stores one delivered answer under its key; true when it was stored.
    /// </summary>
    public delegate bool LasseSichernHandler(string key, byte[] rawData, int consultant, int client, int folderId, int orderId, string orderName);

    public class RzFolderMgr
    {
        /// <summary>
        /// Custom property that carries the request XML's full name through the CC folder.
        /// </summary>
        public const string FQXMLREQFILENAME = "FQXMLREQFILENAME";

        /// <summary>
        /// Replaced as a whole by each successful InitRzFolder, so threads reading it see either
        /// the old or the new folder.
        /// </summary>
        private volatile RzFolder _currentRzFolder;
        private FileSystemWatcher _fsWatcher;

        public RzFolderMgr()
        {
        }

        public RzFolder CurrentRzFolder
        {
            get { return _currentRzFolder; }
        }

        public DataTableCreationStyle DtCreationStyle
        {
            get { return DataTableCreationStyle.instance; }
        }

        public string StrColNameBerater
        {
            get { return DtCreationStyle.columnNameBerater; }
            set { DtCreationStyle.columnNameBerater = value; }
        }

        public string StrColNameMandant
        {
            get { return DtCreationStyle.columnNameMandant; }
            set { DtCreationStyle.columnNameMandant = value; }
        }

        /// <summary>
        /// Called by ReceiveRzResponse for each delivered answer.
        /// </summary>
        public LasseSichernHandler LasseSichern { get; set; }

        public bool InitRzFolder(string fqXmlRequestFile)
        {
            return InitRzFolder(fqXmlRequestFile, false);
        }

        /// <summary>
        /// Reads the first folder element of the request XML and its orders; false, with the
        /// current folder kept, when the file cannot be read. bUpdateDALMFields changes nothing
        /// in the reading.
        /// </summary>
        public bool InitRzFolder(string fqXmlRequestFile, bool bUpdateDALMFields)
        {
            try
            {
                XmlElement xFolder = (XmlElement)LoadRequestXml(fqXmlRequestFile).GetElementsByTagName("folder")[0];
                RzFolder rzf = new RzFolder(new RzFolderDefinition
                {
                    Id = GetInt(xFolder, "id"),
                    Name = xFolder.GetAttribute("name"),
                    Description = xFolder.GetAttribute("description"),
                    Consultant = GetInt(xFolder, "consultant") ?? 0,
                    Client = GetInt(xFolder, "client") ?? 0,
                    Year = GetInt(xFolder, "year") ?? 0,
                    ComponentId = xFolder.GetAttribute("component-id"),
                    ApplicationName = xFolder.GetAttribute("application-name"),
                    ApplicationVersion = xFolder.GetAttribute("application-version"),
                    BasisInfo = xFolder.GetAttribute("basis-info"),
                    FqXmlRequestFile = fqXmlRequestFile
                });
                rzf.CustomProperties[FQXMLREQFILENAME] = fqXmlRequestFile;

                foreach (XmlElement xOrder in xFolder.ChildNodes)
                {
                    RzOrderDefinition def = new RzOrderDefinition
                    {
                        Id = GetInt(xOrder, "id"),
                        Name = xOrder.GetAttribute("name"),
                        Description = xOrder.GetAttribute("description"),
                        Consultant = GetInt(xOrder, "consultant"),
                        Client = GetInt(xOrder, "client"),
                        ClientBis = GetInt(xOrder, "clientbis"),
                        PersNr = GetInt(xOrder, "persnr"),
                        Year = GetInt(xOrder, "year"),
                        MonthFrom = GetInt(xOrder, "monthfrom"),
                        MonthTo = GetInt(xOrder, "monthto"),
                        MonthFromCurrentYear = GetBool(xOrder, "monthfrom_currentyear"),
                        MonthToCurrentYear = GetBool(xOrder, "monthto_currentyear"),
                        SubsequentCalculation = GetBool(xOrder, "subsequentcalc") ?? false,
                        Version = xOrder.GetAttribute("version"),
                        Filter = xOrder.GetAttribute("filter"),
                        TimeStamp = NullIfEmpty(xOrder.GetAttribute("timestamp")),
                        FqResponseFilename = NullIfEmpty(xOrder.GetAttribute("responsefilename")),
                        FqResponseDBKey = NullIfEmpty(xOrder.GetAttribute("responsefilename"))
                    };
                    foreach (XmlElement xField in xOrder.ChildNodes)
                    {
                        def.AddField(new RzField
                        {
                            Name = xField.GetAttribute("name"),
                            ClrType = Type.GetType(xField.GetAttribute("clrtype")),
                            Kzf = xField.GetAttribute("kzf"),
                            Length = GetInt(xField, "length") ?? 0,
                            RzFieldType = xField.GetAttribute("type") == "" ? RzFieldTypeEnum.None : (RzFieldTypeEnum)Enum.Parse(typeof(RzFieldTypeEnum), xField.GetAttribute("type")),
                            Code = xField.GetAttribute("code"),
                            DecimalPlace = GetInt(xField, "decimalplace")
                        });
                    }
                    rzf.Orders.Add(def.Name, new RzOrder(def));
                }

                _currentRzFolder = rzf;
                return true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, "RzFolderMgr.InitRzFolder failed for '" + fqXmlRequestFile + "' : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Writes the folder's and its orders' values back into the request XML;
        /// responsefilename stays present and is empty until an answer has been stored.
        /// </summary>
        public void PersistProcessTaskDefinition()
        {
            RzFolder rzf = _currentRzFolder;
            XmlDocument doc = LoadRequestXml(rzf.Definition.FqXmlRequestFile);
            XmlElement xFolder = (XmlElement)doc.GetElementsByTagName("folder")[0];
            xFolder.SetAttribute("id", Convert.ToString(rzf.Id));
            xFolder.SetAttribute("consultant", Convert.ToString(rzf.Consultant));
            xFolder.SetAttribute("client", Convert.ToString(rzf.Client));
            xFolder.SetAttribute("year", Convert.ToString(rzf.Year));
            xFolder.SetAttribute("component-id", rzf.Definition.ComponentId);

            foreach (XmlElement xOrder in xFolder.ChildNodes)
            {
                RzOrder rzo = rzf.Orders[xOrder.GetAttribute("name")];
                xOrder.SetAttribute("id", Convert.ToString(rzo.Id));
                xOrder.SetAttribute("consultant", Convert.ToString(rzo.Consultant));
                xOrder.SetAttribute("client", Convert.ToString(rzo.Client));
                xOrder.SetAttribute("clientbis", Convert.ToString(rzo.ClientBis));
                xOrder.SetAttribute("persnr", Convert.ToString(rzo.PersNr));
                xOrder.SetAttribute("year", Convert.ToString(rzo.Year));
                xOrder.SetAttribute("monthfrom", Convert.ToString(rzo.MonthFrom));
                xOrder.SetAttribute("monthto", Convert.ToString(rzo.MonthTo));
                xOrder.SetAttribute("monthfrom_currentyear", rzo.MonthFromCurrentYear.HasValue ? XmlConvert.ToString(rzo.MonthFromCurrentYear.Value) : "");
                xOrder.SetAttribute("monthto_currentyear", rzo.MonthToCurrentYear.HasValue ? XmlConvert.ToString(rzo.MonthToCurrentYear.Value) : "");
                xOrder.SetAttribute("subsequentcalc", XmlConvert.ToString(rzo.SubsequentCalculation));
                xOrder.SetAttribute("filter", rzo.Filter ?? "");
                xOrder.SetAttribute("timestamp", rzo.TimeStamp ?? "");
                xOrder.SetAttribute("responsefilename", rzo.FqResponseDBKey ?? rzo.FqResponseFilename ?? "");
            }
            doc.Save(rzf.Definition.FqXmlRequestFile);
        }

        /// <summary>
        /// Context of the sending application, from the process-wide communication centre.
        /// </summary>
        public ICContext CreateContext(string applicationName)
        {
            return Globals.CCManager.CreateContext(Globals.CCManager.CreateTaskParameter(new string[0]), applicationName, "1.0");
        }

        /// <summary>
        /// Sends the current folder with one CC order per order, each carrying the command its
        /// folder's basis info asks for; the CC ids and the sent state are kept in the request XML
        /// before the folder leaves. False when anything fails.
        /// </summary>
        public bool SendRzTask(ICCManager ccm, ICContext ccc)
        {
            try
            {
                RzFolder rzf = _currentRzFolder;
                ICCFolder ccf = ccm.CreateFolder(ccc);
                ccf.Name = rzf.Definition.Name;
                ccf.ComponentId = rzf.Definition.ComponentId;
                ccf.BasisInfo = rzf.Definition.BasisInfo;
                ccf.Consultant = rzf.Consultant;
                ccf.Client = rzf.Client;
                ccf.Year = rzf.Year;
                foreach (RzOrder rzo in rzf.Orders.Values)
                {
                    ICCOrder cco = ccf.AddOrder(rzo.Name);
                    cco.QueryCommand = GetQueryCommand(rzo, rzf.Definition.BasisInfo);
                    cco.Consultant = rzo.Consultant ?? rzf.Consultant;
                    cco.Client = rzo.Client ?? rzf.Client;
                    cco.ClientBis = rzo.ClientBis ?? cco.Client;
                    rzo.Id = cco.Id;
                }
                rzf.CustomProperties[FQXMLREQFILENAME] = rzf.Definition.FqXmlRequestFile;
                rzf.SetCustomProperties(ccf, rzf.CustomProperties);
                rzf.Id = ccf.Id;
                rzf.State = RzFolderState.Sent;
                PersistProcessTaskDefinition();

                ccm.SendFolder(ccc, ccf);
                return true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, "RzFolderMgr.SendRzTask failed : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// The command of an order by its folder's basis info, as the answer is parsed by it.
        /// </summary>
        private static string GetQueryCommand(RzOrder rzo, string strBasisInfo)
        {
            switch (strBasisInfo)
            {
                case "DALM":
                    return rzo.QueryCommandDALM;
                case "BPCN":
                case "BPC2":
                    return rzo.QueryCommandBPCN;
                default:
                    return rzo.QueryCommand;
            }
        }

        /// <summary>
        /// Takes state and progress of the sent folder from the communication centre; a failure
        /// is logged and leaves both as they were.
        /// </summary>
        public void UpdateRzStateAndCurrentProgress(ICCManager ccm, ICContext ccc)
        {
            try
            {
                RzFolder rzf = _currentRzFolder;
                ICCFolder ccf = ccm.OpenFolder(ccc, rzf.Id.Value);
                rzf.State = (RzFolderState)(int)ccf.State;
                rzf.CurrentProgress = ccf.Progress;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, "RzFolderMgr.UpdateRzStateAndCurrentProgress failed : " + ex.Message);
            }
        }

        /// <summary>
        /// Watches the request XML's directory for the receiver's receive_*.daltevo notification;
        /// the handler runs once per notification, when it is created.
        /// </summary>
        public void StartFileSystemWatcher(FileSystemEventHandler handler)
        {
            _fsWatcher = new FileSystemWatcher(Path.GetDirectoryName(_currentRzFolder.Definition.FqXmlRequestFile), "receive_*.daltevo");
            _fsWatcher.Created += handler;
            _fsWatcher.EnableRaisingEvents = true;
        }

        public void StopFileSystemWatcher()
        {
            if (_fsWatcher != null)
            {
                _fsWatcher.EnableRaisingEvents = false;
                _fsWatcher.Dispose();
                _fsWatcher = null;
            }
        }

        /// <summary>
        /// One table per order, named like the order, filled from the stored answers.
        /// </summary>
        public DataSet GetFolderResponseData()
        {
            RzFolder rzf = _currentRzFolder;
            DataSet ds = new DataSet();
            foreach (RzOrder rzo in rzf.Orders.Values)
            {
                rzo.ResponseData = null;
                rzo.PopulateResponseDataTable(rzf.Definition.ComponentId, DtCreationStyle, rzo.FqResponseDBKey ?? rzo.FqResponseFilename, rzf.Definition.BasisInfo);
                ds.Tables.Add(rzo.ResponseData);
            }
            return ds;
        }

        /// <summary>
        /// Opens the delivered CC folder named by the task parameter, loads the request XML its
        /// custom data names, stores each delivered answer through LasseSichern under the
        /// answer's name and records that name as the order's responsefilename. Fails, logged,
        /// when the folder cannot be opened or no answer was stored.
        /// </summary>
        public Result ReceiveRzResponse(ICCManager ccm, ICContext ctx, ICCTaskParameter taskParameter)
        {
            try
            {
                if (taskParameter.FolderId == null)
                    throw new Exception("keine CC-Mappe angegeben");
                ICCFolder ccf = ccm.OpenFolder(ctx, taskParameter.FolderId.Value);
                Dictionary<string, string> props = new RzFolder(new RzFolderDefinition()).GetCustomProperties(ccf);
                if (props == null || !props.ContainsKey(FQXMLREQFILENAME))
                    throw new Exception("CC-Mappe " + ccf.Id + " nennt keine Abruf-Datei");
                if (!InitRzFolder(props[FQXMLREQFILENAME]))
                    throw new Exception("RzFolder für Datei '" + props[FQXMLREQFILENAME] + "' konnte nicht initialisiert werden.");

                RzFolder rzf = _currentRzFolder;
                rzf.CustomProperties = props;
                rzf.Id = ccf.Id;
                int stored = 0;
                foreach (ICCOrder cco in ccf.Orders)
                {
                    byte[] rawData = cco.GetResponseData();
                    RzOrder rzo;
                    if (rawData == null || !rzf.Orders.TryGetValue(cco.Name, out rzo))
                        continue;
                    if (LasseSichern(cco.ResponseName, rawData, cco.Consultant, cco.Client, ccf.Id, cco.Id, cco.Name))
                    {
                        rzo.FqResponseFilename = cco.ResponseName;
                        rzo.FqResponseDBKey = cco.ResponseName;
                        rzo.Id = cco.Id;
                        stored++;
                    }
                }
                PersistProcessTaskDefinition();
                if (stored == 0)
                    throw new Exception("CC-Mappe " + ccf.Id + " enthält keine Antwort");
                return new Result(true, string.Empty);
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.Error, "RzFolderMgr.ReceiveRzResponse failed : " + ex.Message);
                return new Result(false, ex.Message);
            }
        }

        /// <summary>
        /// The file is opened so that another process may be writing it at the same time.
        /// </summary>
        private static XmlDocument LoadRequestXml(string fqXmlRequestFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            using (FileStream fs = new FileStream(fqXmlRequestFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                doc.Load(fs);
            }
            return doc;
        }

        private static int? GetInt(XmlElement elem, string attributeName)
        {
            string value = elem.GetAttribute(attributeName);
            return value == "" ? (int?)null : int.Parse(value);
        }

        private static bool? GetBool(XmlElement elem, string attributeName)
        {
            string value = elem.GetAttribute(attributeName);
            return value == "" ? (bool?)null : bool.Parse(value);
        }

        private static string NullIfEmpty(string value)
        {
            return value == "" ? null : value;
        }
    }
}
