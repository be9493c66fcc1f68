/*
 * Turns a query folder into an XML document. For every order, each requested field name is mapped
 * through its Kzf to exactly one metadata field in the full-metadata XML, and that field's length,
 * position, decimals and format become attributes of a field element. SelectMetaField narrows the
 * candidates to fields whose parent nodes all have ShowInExplorer set, and it drops duplicate
 * values. Format ids are resolved against a mapping table that the constructor reads once, so
 * CreateFormatXml must have written that file before a creator is built. Most failures come back
 * as a Result or a logged fallback value rather than as an exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using De.Torderel.DALTEVO.Framework.Utils;

namespace De.Torderel.DALTEVO.Framework.RZ.QueryXml
{
    public class QueryXmlCreator
    {

        /// <summary>
        /// Path of the full-metadata XML that _dfm is loaded from.
        /// </summary>
        private string _fqDalyFullMetaRzXmlFile;

        private string _fqDalyFormatMappingXmlFile;

        private DalyFullMeta _dfm;

        /// <summary>
        /// Rows of FormatId, FormatName, FormatString, Datatype and DbDatatype, as written by
        /// CreateFormatXml; both Map methods filter it by FormatId.
        /// </summary>
        private DataTable _dtDalyFormatMapping;
        
        public QueryXmlCreator(string fqDalyFullMetaRzXmlFile, 
                                string fqDalyFormatMappingXmlFile)
        {
            _fqDalyFullMetaRzXmlFile = fqDalyFullMetaRzXmlFile;
            _fqDalyFormatMappingXmlFile = fqDalyFormatMappingXmlFile;

            _dfm = new DalyFullMeta(_fqDalyFullMetaRzXmlFile);

             _dtDalyFormatMapping = new DataTable();

            
             // An unreadable or missing mapping file is only written to the console and
             // construction still succeeds; every later format lookup then fails inside its own
             // catch, logs, and falls back to string and "?".
             try
             {
                 _dtDalyFormatMapping.ReadXml(_fqDalyFormatMappingXmlFile);
             }
             catch (Exception ex)
             {
                 Console.WriteLine(ex.Message);
             }
        }

        /// <summary>
        /// Appends every order to one folder element and saves only when all orders succeed; the
        /// first failing order ends the loop and returns its Result, so no file is written.
        /// </summary>
        public Result CreateXml(String fqXmlFilename, QueryFolder qryFolder, string datasource)
        {
            Result rslt = new Result(true, string.Empty);

            XElement folderElement = new XElement("folder",
                new XAttribute("id", string.Empty),
                new XAttribute("name", qryFolder.Name),
                new XAttribute("description", qryFolder.Description),
                new XAttribute("client", qryFolder.Client),
                new XAttribute("consultant", qryFolder.Consultant),
                new XAttribute("year", qryFolder.Year),
                new XAttribute("component-id", qryFolder.Componentid),
                new XAttribute("application-name", qryFolder.Applicationname),
                new XAttribute("application-version", qryFolder.Applicationversion),
                new XAttribute("basis-info", qryFolder.Basisinfo)
                );
            
            // folderElement has no parent yet, so the document holds this same instance and the
            // orders that AddOrder appends later are part of what gets saved.
            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"),
                                        new XElement("daltevo.rz",
                                            folderElement
                                       )
             );

            foreach (QueryOrder ordr in qryFolder.QryOrders)
            {
                rslt = AddOrder(folderElement, ordr, datasource);
                if (rslt.OpSucceeded == false)
                {
                    return rslt;
                }
            }

            doc.Save(fqXmlFilename);
            return rslt;
        }

        /// <summary>
        /// Resolves the order's field names to metadata and builds one order element with a field
        /// child per name; any exception turns into a failed Result, and the order element is then
        /// never added to the folder.
        /// </summary>
        public Result AddOrder(XElement folderElement, QueryOrder qryOrder, string dalydatasource)
        {
            Result rslt = new Result(true, string.Empty);
            try
            {
                Dictionary<string, DalyMetaField> fieldNameToDalyMetaField = new Dictionary<string, DalyMetaField>();
                // The datasource passed on is the fixed value "0", not the dalydatasource
                // argument.
                rslt = GetDalyFieldsFromDalyXml(qryOrder.FieldNameToKzf, "0", out fieldNameToDalyMetaField);
                if (rslt.OpSucceeded == false)
                {
                    return rslt;
                }

                // Every requested field name must have its own metadata entry; otherwise this
                // throws into the catch below.
                HelperRoutines.ThrowExOnUnmatchedCondition(fieldNameToDalyMetaField.Count == qryOrder.FieldNameToKzf.Count,  
                    "Fehler in AddOrder - Bedingung verletzt : fieldNameToDalyMetaField.Count != qryOrder.FieldNameToKzf.Count");

                // The month, filter and command attributes are written empty. The field children
                // come from the LINQ query, which the XElement constructor enumerates at once, so
                // all format lookups and GenerateCode calls run here. A field whose Nk is null
                // gets decimalplace "".
                XElement orderElement = new XElement("order",
                        new XAttribute("id", string.Empty),
                        new XAttribute("name", qryOrder.Name),
                        new XAttribute("client", qryOrder.Client),
                        new XAttribute("consultant", qryOrder.Consultant),
                        new XAttribute("monthfrom", string.Empty),
                        new XAttribute("monthto", string.Empty),
                        new XAttribute("monthfrom_currentyear", string.Empty),
                        new XAttribute("monthto_currentyear", string.Empty),
                        new XAttribute("year", qryOrder.Year),
                        new XAttribute("version", qryOrder.Version),
                        new XAttribute("subsequentcalc", string.Empty),
                        new XAttribute("filter", string.Empty),
                        new XAttribute("responsefilename", string.Empty),
                        new XAttribute("querycmd", string.Empty),
                        
                        from kvp in fieldNameToDalyMetaField
                        select
                        new XElement("field",
                            new XAttribute("name", kvp.Key),
                            new XAttribute("clrtype", MapFormatIdToClrType(kvp.Value.Kzf, kvp.Value.RefFormatId).ToString()),
                            new XAttribute("kzf", kvp.Value.Kzf),
                            new XAttribute("length", kvp.Value.Length),
                            new XAttribute("type", MapFormatIdToRzFmt(kvp.Value.Kzf, kvp.Value.RefFormatId)),
                            new XAttribute("code", this.GenerateCode(kvp.Value)),
                            new XAttribute("decimalplace", kvp.Value.Nk == null ? string.Empty : kvp.Value.Nk.Value.ToString())
                        )
                    );
                // Added only after the whole element has been built, so a failing field leaves the
                // folder unchanged.
                folderElement.Add(orderElement);
            }
            catch (Exception e)
            {
                rslt.OpSucceeded = false;
                rslt.ErrMsg = e.Message;
            }
            return rslt;
        }

        /// <summary>
        /// Takes the first mapping row whose FormatId matches and maps its DbDatatype, compared in
        /// upper case, to a CLR type: "decimal" gives decimal, "VarChar" gives string and
        /// "DATETIME" gives DateTime. A null id, a missing row or any other DbDatatype is logged
        /// and yields string, so callers never see an exception.
        /// </summary>
        private Type MapFormatIdToClrType(string kzf, int? refFormatId)
        {
            Type result = typeof(string);
            try
            {
                if (refFormatId.HasValue == false)
                {
                    LoggingService.Log(LogLevelEnum.Error,
                        "MapFormatIdToClrType for Kzf '" + kzf + "' -> refFormatId is NULL");
                    return result;
                }

                // The id is matched as quoted text in a DataTable filter expression, for example
                // refFormatId 7 gives FormatId='7'.
                DataRow[] rows = _dtDalyFormatMapping.Select("FormatId='" + refFormatId.Value.ToString() + "'");
                
                // If several rows share the id, only the first one is used below.
                HelperRoutines.ThrowExOnUnmatchedCondition(rows != null && rows.Count() > 0,  
                    "MapFormatIdToRzFmt for Kzf '" + kzf + "' -> refFormatId " + refFormatId.Value.ToString() + " not found in _dtDalyFormatMapping");
                
                if (rows[0]["DbDatatype"].ToString().ToUpper() == "DECIMAL")
                {
                    result = typeof(decimal);
                }
                else
                if (rows[0]["DbDatatype"].ToString().ToUpper() == "VARCHAR")
                {
                    result = typeof(string);    
                }
                else
                if (rows[0]["DbDatatype"].ToString().ToUpper() == "DATETIME")
                {
                    result = typeof(DateTime);   
                }
                else
                {
                    // This throw is caught just below, so it ends in a log entry and the string
                    // fallback.
                    throw new Exception("MapFormatIdToClrType cannot Map DbDatatpye " + rows[0]["DbDatatype"]);   
                }
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.Error, "MapFormatIdToClrType : " + e.Message);
            }
            return result;
        }
        
        /// <summary>
        /// Uses the same lookup as MapFormatIdToClrType but yields the format letter N, C or T,
        /// which fills both the type attribute and the FOR= part of the code attribute. Any failure
        /// is logged and yields "?".
        /// </summary>
        private string MapFormatIdToRzFmt(string kzf, int? refFormatId)
        {
            string rzFmt = "?";
            try
            {
                if (refFormatId.HasValue == false)
                {
                    LoggingService.Log(LogLevelEnum.Error,
                        "MapFormatIdToRzFmt for Kzf '" + kzf + "' -> refFormatId is NULL");
                    return rzFmt;
                }

                DataRow[] rows = _dtDalyFormatMapping.Select("FormatId='" + refFormatId.Value.ToString() + "'");
                
                HelperRoutines.ThrowExOnUnmatchedCondition(rows != null && rows.Count() > 0,  
                    "MapFormatIdToRzFmt for Kzf '" + kzf + "' -> refFormatId " + refFormatId.Value.ToString() + " not found in _dtDalyFormatMapping");
                
                if (rows[0]["DbDatatype"].ToString().ToUpper() == "DECIMAL")
                {
                    rzFmt = "N";
                }
                else
                if (rows[0]["DbDatatype"].ToString().ToUpper() == "VARCHAR")
                {
                    rzFmt = "C";    
                }
                else
                if (rows[0]["DbDatatype"].ToString().ToUpper() == "DATETIME")
                {
                    rzFmt = "T";    
                }
                else
                {
                    throw new Exception("MapFormatIdToRzFmt cannot Map DbDatatpye " + rows[0]["DbDatatype"]);   
                }
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.Error, "MapFormatIdToRzFmt : " + e.Message);
            }
            return rzFmt;
        }

        /// <summary>
        /// Joins the key=value pairs without separators. For example, Kzf "A1", PosInKzf 3, Length
        /// 5, a DECIMAL format and NbWerteAddieren "1" give "KZF=A1POS=3LNG=5FOR=NNB=1". A null
        /// PosInKzf makes .Value throw, and AddOrder's catch then fails the whole order.
        /// </summary>
        private string GenerateCode(DalyMetaField dmf)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("KZF=").Append(dmf.Kzf);
            sb.Append("POS=").Append(dmf.PosInKzf.Value);
            sb.Append("LNG=").Append(dmf.Length);
            sb.Append("FOR=").Append(MapFormatIdToRzFmt(dmf.Kzf, dmf.RefFormatId));
            sb.Append("NB=").Append(dmf.NbWerteAddieren);
            return sb.ToString();    
        }


        /// <summary>
        /// Resolves every Kzf through GetKzfMetaFieldsFromXml and then re-keys the results by field
        /// name. On an early failed Result the out dictionary is left empty; on an exception it is
        /// null.
        /// </summary>
        public Result GetDalyFieldsFromDalyXml(Dictionary<string,string> fieldNameToKzf, string dalydatasource, out Dictionary<string, DalyMetaField> fieldNameToDalyMetaField)
        {
            Result rslt = new Result(true, string.Empty);
            try
            {
                fieldNameToDalyMetaField = new Dictionary<string, DalyMetaField>();
                Dictionary<string, DalyMetaField> kzfDalyMetaField;
                rslt = GetKzfMetaFieldsFromXml(_fqDalyFullMetaRzXmlFile, fieldNameToKzf, dalydatasource, out kzfDalyMetaField);
               
                if (rslt.OpSucceeded == false)
                {
                    return rslt;
                }

                foreach (KeyValuePair<string, string> kvp in fieldNameToKzf)
                {
                    // The inner dictionary is keyed by the Kzf text read from the metadata
                    // element, so this lookup fails if that text differs from the requested Kzf.
                    HelperRoutines.ThrowExOnUnmatchedCondition(kzfDalyMetaField.ContainsKey(kvp.Value), 
                        "DalyMetaField für Kzf '" + kvp.Value + "' konnte nicht ermittelt werden ");
                    fieldNameToDalyMetaField.Add(kvp.Key, kzfDalyMetaField[kvp.Value]);
                }
            }
            catch (Exception e)
            {
                fieldNameToDalyMetaField = null;
                rslt.OpSucceeded = false;
                rslt.ErrMsg = e.Message;
                LoggingService.Log(LogLevelEnum.Error, "GetDalyFieldsFromXml failed : " +  e.Message);
            }
            return rslt;
        }

        /// <summary>
        /// Each Kzf must select exactly one metadata field; zero or several fail the whole call,
        /// and the out dictionary is then null.
        /// </summary>
        private Result GetKzfMetaFieldsFromXml(string fqXmlFilename, Dictionary<string, string> fieldNameToKzf, string dalydatasource, 
                                               out Dictionary<string, DalyMetaField> kzf2DalyMetaField)
        {
            Result rslt = new Result(true, string.Empty);
            
            kzf2DalyMetaField = new Dictionary<string, DalyMetaField>();
            try
            {
                foreach(KeyValuePair<string,string> kvp in fieldNameToKzf)
	            {
                    List<DalyMetaField> selectedFields = this.SelectMetaField(kvp.Value);
                    HelperRoutines.ThrowExOnUnmatchedCondition(selectedFields.Count == 1,
                        "MetaField zu Kzf '" + kvp.Value + " konnte nicht eindeutig ermittelt werden");
                    
                    // Add throws on a repeated Kzf, so two field names that point to the same Kzf
                    // make the whole lookup fail.
                    kzf2DalyMetaField.Add(selectedFields.ElementAt(0).Kzf, selectedFields.ElementAt(0));
                }
            }
            catch (Exception e)
            {
                kzf2DalyMetaField = null;
                rslt.OpSucceeded = false;
                rslt.ErrMsg = e.Message;
                LoggingService.Log(LogLevelEnum.Error, "GetKzfMetaFieldsFromXml : " + e.Message);
            }
            return rslt; 
        }

        /// <summary>
        /// Works in four steps: collect the FieldIds of the MetaField nodes for the Kzf, find their
        /// MetaField2Node entries, keep the ids whose node path up to level zero never has
        /// ShowInExplorer false, then build a DalyMetaField from each matching MetaField element
        /// and skip entries with equal values. The list may be empty or hold several fields, which
        /// the caller rejects.
        /// </summary>
        public List<DalyMetaField> SelectMetaField(string kzf)
        {            
            List<DalyMetaField> result = new List<DalyMetaField>();

            // Ermittele alle Felder im 'MetaField'-Node, die einem bestimmen Kzf zugeordnet sind
            List<XElement> xmlList = _dfm.GetMetaFieldsForKzf(kzf);
            
            List<string> fieldIds = new List<string>();
            // Used only to build the debug log line, which keeps a trailing ", ".
            string allMappedFieldIds = string.Empty;

            foreach (XElement xElem in xmlList)
            {
                fieldIds.Add(xElem.Element(_dfm.XmlNamespace + "FieldId").Value);
                allMappedFieldIds = allMappedFieldIds + xElem.Element(_dfm.XmlNamespace + "FieldId").Value + ", ";    
            }
            LoggingService.Log(LogLevelEnum.Debug, string.Format("kzf {0} maps to field ids {1}", kzf, allMappedFieldIds ));

            // Nun ermittele alle Felder im 'MetaField2Node'-Node, welche im 'MetaField'-Node vorhanden sind
            List<XElement> metaField2Node_nodes = _dfm.GetListMetaField2Node(fieldIds);
            // Also used only for debug logging.
            string allFieldIdsInMetaField2Node = string.Empty;
            foreach (XElement xElem in metaField2Node_nodes)
            {
                allFieldIdsInMetaField2Node = allFieldIdsInMetaField2Node + xElem.Element(_dfm.XmlNamespace + "FieldId").Value + ", ";    
            }
            LoggingService.Log(LogLevelEnum.Debug, string.Format("kzf {0} mapped field ids existing in MetaField2Node {1}", kzf, allFieldIdsInMetaField2Node));

            // Ermittle für jedes Field, ob alle übergeordneten Nodes 'ShowInExplorer' gesetzt haben
            List<string> meta_field_ids_in_kzf_show_in_explorer = new List<string>();
            foreach (XElement xElem in metaField2Node_nodes)
            {
                // NodeId must parse as an int; a FormatException is not caught here and reaches
                // the caller's catch.
                int nodeId = Convert.ToInt32(xElem.Element(this._dfm.XmlNamespace + "NodeId").Value);
                
                LoggingService.Log(LogLevelEnum.Debug, "determine parent values of 'ShowInExplorer' for nodeId : "
                    + nodeId.ToString());

                // Rebuilt for each node so that levels from one node never count against another.
                Dictionary<int/*node level*/, bool /*show in explorer*/> levelToShowInExplorer = new Dictionary<int, bool>();
                
                _dfm.WayUpToLevelZero(nodeId, ref levelToShowInExplorer);

                // Counts the levels where ShowInExplorer is false; the field qualifies only when
                // there are none, which is also the case when no levels were filled in at all.
                int hiddenLevelCount = 0;
                foreach (KeyValuePair<int, bool> kvp in levelToShowInExplorer)
                {
                    if (kvp.Value == false)
                    {
                        hiddenLevelCount ++;
                    }
                    LoggingService.Log(LogLevelEnum.Debug, "NodelLevel : " + kvp.Key.ToString() + kvp.Value.ToString());    
                }
                if (hiddenLevelCount == 0)
                {
                    // A field id found under several qualifying nodes is added once per node.
                    meta_field_ids_in_kzf_show_in_explorer.Add(xElem.Element(this._dfm.XmlNamespace + "FieldId").Value);
                }
            }


            // "Final" hole alle MetaField-Nodes, wo das Feld im Node gefunden wurde
            // und in dieser Suche auch kein explorer-node angetroffen wurde
            foreach (XElement aXmlElem in _dfm.GetListMetaField(meta_field_ids_in_kzf_show_in_explorer))
            {
                // Returns null when any element is missing or malformed; such entries are skipped
                // by the check below.
                DalyMetaField dmField = CreateDalyMetaField(aXmlElem);

                // prüfe ob bereits ein DalyMetaField aggregiert wurde, um Duplikate zu mitigieren 
                if (dmField != null && result.Find((aDmf) =>
                            {
                                // All values are compared, with null matching null for the
                                // nullable ints, so two metadata elements with different FieldIds
                                // but identical contents count as one field. This lets a Kzf still
                                // resolve to exactly one entry.
                                if (aDmf.Kzf == dmField.Kzf && aDmf.Datasource == dmField.Datasource
                                    && aDmf.Length == dmField.Length && aDmf.Nk == dmField.Nk
                                    && aDmf.PosInKzf == dmField.PosInKzf && aDmf.RefFormatId == dmField.RefFormatId
                                    && aDmf.NbWerteAddieren == dmField.NbWerteAddieren)
                                {
                                    return true;
                                }
                                return false;
                            }
                            
                            ) == null)
                {
                    result.Add(dmField);
                }
            }
            return result;
        }


        /// <summary>
        /// Reads the field's values from the MetaField element and NBWerteAddieren from the Lopi
        /// meta field with the same FieldId. Empty DecimalPlace, PosInKzf or DatasourceFormatId
        /// become null, so "" gives null and "2" gives 2. Length must be numeric, and any missing
        /// element or parse error logs and returns null.
        /// </summary>
        private DalyMetaField CreateDalyMetaField(XElement xElemMetaField)
        {
            DalyMetaField dmField = new DalyMetaField();
            try
            {
                string fieldId = xElemMetaField.Element(_dfm.XmlNamespace + "FieldId").Value;

                XElement xelemLopiMetaField = _dfm.GetUniqueLopiMetaField(fieldId);
                string nbWerteAddieren = xelemLopiMetaField.Element(_dfm.XmlNamespace + "NBWerteAddieren").Value;


                dmField.Datasource = xElemMetaField.Element(_dfm.XmlNamespace + "DataSource").Value;
                dmField.Kzf = xElemMetaField.Element(_dfm.XmlNamespace + "Kzf").Value;
                dmField.Length = Convert.ToInt32(xElemMetaField.Element(_dfm.XmlNamespace + "Length").Value);
                dmField.Nk = string.IsNullOrEmpty(xElemMetaField.Element(_dfm.XmlNamespace + "DecimalPlace").Value) ? null :
                    (int?)Convert.ToInt32(xElemMetaField.Element(_dfm.XmlNamespace + "DecimalPlace").Value);
                dmField.PosInKzf = string.IsNullOrEmpty(xElemMetaField.Element(_dfm.XmlNamespace + "PosInKzf").Value) ? null :
                    (int?)Convert.ToInt32(xElemMetaField.Element(_dfm.XmlNamespace + "PosInKzf").Value);
                dmField.RefFormatId = string.IsNullOrEmpty(xElemMetaField.Element(_dfm.XmlNamespace + "DatasourceFormatId").Value) ? null :
                    (int?)Convert.ToInt32(xElemMetaField.Element(_dfm.XmlNamespace + "DatasourceFormatId").Value);
                dmField.NbWerteAddieren = nbWerteAddieren;
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.Error, "CreateDalyMetaField failed : " + e.Message);
                dmField = null;
            }
            return dmField;
        }

         /// <summary>
         /// Loads the joined format and datatype rows into a table named DalyFormatMapping and
         /// writes it to XML. Exceptions become a failed Result, and the output file may then be
         /// missing.
         /// </summary>
         public Result CreateFormatXml(string dataSource, string initialCatalog, string fqOutputXmlFilename)
         {
             Result rslt = new Result(true, string.Empty);
             try
             {
                 string sourceSql = @"SELECT     TORDEREL.u_ua_MetaFormat.FormatId, TORDEREL.u_ua_MetaFormat.FormatName, TORDEREL.u_ua_MetaFormat.FormatString, TORDEREL.u_ua_Datatype.Datatype, 
                                                      TORDEREL.u_ua_Datatype.DbDatatype
                                FROM         TORDEREL.u_ua_MetaFormat INNER JOIN
                                                      TORDEREL.u_ua_Datatype ON TORDEREL.u_ua_MetaFormat.DatatypeId = TORDEREL.u_ua_Datatype.DatatypeId";

                 string connectionString = string.Format("Data Source={0}; Initial Catalog={1}; Integrated Security=True",
                              dataSource, initialCatalog);

                 using SqlConnection sql_connection = new SqlConnection(connectionString);
                 sql_connection.Open();

                 SqlCommand cmd = new SqlCommand(sourceSql, sql_connection);

                 // CloseConnection ties the connection to the reader, so closing the reader also
                 // closes the connection.
                 using SqlDataReader rdr = cmd.ExecuteReader(CommandBehavior.CloseConnection);

                 DataTable dataTable = new DataTable("DalyFormatMapping");
                 dataTable.Load(rdr);
                 // The inline schema is what lets the constructor's DataTable.ReadXml load this
                 // file, because a DataTable cannot infer a schema from the XML alone.
                 dataTable.WriteXml(fqOutputXmlFilename, XmlWriteMode.WriteSchema);
            }
             catch (Exception ex)
             {
                 rslt.OpSucceeded = false;
                 rslt.ErrMsg = ex.Message;
             }
             return rslt;
         }
    
    }
}
