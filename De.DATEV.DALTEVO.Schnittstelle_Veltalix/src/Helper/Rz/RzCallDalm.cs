/*
 * Configures a remote data request from a query XML file in the configuration directory and, once
 * the answer arrives, bulk-loads every returned table into one database table. The constructor
 * reads the order names from the file to choose between a single table name and a list. It also
 * sets the data directory and the column names that RzCallManager later uses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper.Rz
{
    public class RzCallDalm : DatenRzCommon
    {
        public RzCallDalm(string strQueryXmlFileName)
        {
            // A file without orders throws here, before any other property is set.
            string[] tables = CountOrders(strQueryXmlFileName);
            if (tables.Length == 0)
            {
                throw new Exception("Konnte keine Orders finden");
            }

            if (tables.Length == 1)
            {
                TableName = tables[0];
            }
            else
            {
                TableNames = tables;
            }

            MyConfig = Common.AppDtvConfig;
            MyDB = Common.AppWorkDb;
            QueryXmlFileName = strQueryXmlFileName;
            TemplateDir = MyConfig.KonfigDir;
            // Each query file gets its own data subdirectory, e.g. "abruf.xml" maps to "abruf"
            // under CurrentActiveDataDir.
            DataRootDir = Path.Combine(MyConfig.CurrentActiveDataDir, Path.GetFileNameWithoutExtension(strQueryXmlFileName));
            Berater = "bnr";
            Mandant = "mnr";
            UseNachberWerte = true;
        }


        private string[] CountOrders(string strQueryXmlFileName)
        {
            string step = "";
            try
            {
                // The name is resolved against the configuration directory, so callers pass a name
                // relative to it.
                strQueryXmlFileName = Path.Combine(Common.AppDtvConfig.KonfigDir, strQueryXmlFileName);
                step = "Loading Document '" + strQueryXmlFileName + "'";
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(strQueryXmlFileName);
                List<string> tableNames = new List<string>();
                // Every node three levels below the document contributes its name attribute; each
                // of these nodes must be an element, otherwise the cast fails and the parse throws
                // with the last recorded step.
                foreach (XmlNode rf in xmlDoc.ChildNodes)
                {
                    foreach (XmlNode order in rf)
                    {
                        foreach (XmlNode subNode in order)
                        {
                            step = "casting XmlNode to XmlElement";
                            XmlElement xmlOrder = (XmlElement)subNode;
                            step = "retrieving Attribute name";
                            tableNames.Add(xmlOrder.GetAttribute("name"));
                        }
                    }
                }

                return tableNames.ToArray();
            }
            catch (Exception e)
            {
                throw new Exception("Fehlschlag beim Parsen, " + step, e);
            }
        }

        public override void SaveAbstract()
        {
            ResultDataSet = RzFldMgr.GetFolderResponseData();
            foreach (DataTable table in ResultDataSet.Tables)
            {
                // An empty table aborts the save; tables already written stay in the database.
                if (table.Rows.Count == 0)
                {
                    throw new Exception("Für den abgerufenen Zeitraum bzw. Berater/Mandanten wurden keine Daten im Rechnungszentrum gefunden.");
                }

                using (SqlBulkCopy b = new SqlBulkCopy(Common.AppWorkDb.Connection.Connection))
                {
                    b.DestinationTableName = "[DATEV].[u_daltevo_DatenLodas]";
                    // All tables go to the same destination, with columns matched by position,
                    // which is the SqlBulkCopy default.
                    b.WriteToServer(table);
                }
            }
        }
    }
}
