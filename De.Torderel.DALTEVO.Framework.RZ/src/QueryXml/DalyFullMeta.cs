/*
 * Loads a metadata XML document once and answers lookups against its MetaFieldInterface root:
 * MetaField entries by Kzf or FieldId, MetaField2Node and LopiMetaField entries by FieldId, and
 * explorer nodes by NodeId. Every query builds element names from the namespace read at load time,
 * so the constructor must succeed before any lookup. Lookups catch their own exceptions, log them
 * and return an empty list or null, so callers cannot tell a missing entry from a malformed file.
 * WayUpToLevelZero follows parent links and fills a level-to-visibility map that the caller
 * supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using De.Torderel.DALTEVO.Framework.Utils;

namespace De.Torderel.DALTEVO.Framework.RZ.QueryXml {
  public class DalyFullMeta {
    private XDocument _xmlDoc;
    private XNamespace _xmlNamespace;
    public XNamespace XmlNamespace { get { return (_xmlNamespace); } }

    public DalyFullMeta(string fqFilename) {
      // LoadXml reports failure through its Result instead of throwing, and this helper call
      // rejects a false OpSucceeded with the file name in the message.
      HelperRoutines.ThrowExOnUnmatchedCondition(LoadXml(fqFilename).OpSucceeded, "Fehler beim Lesen / Interpretieren der Datei : " + fqFilename);
    }

    private Result LoadXml(string fqFilename) {
      Result result=new Result(true, string.Empty);

      try {
        _xmlDoc=XDocument.Load(fqFilename);
        // Only an xmlns attribute written on the root counts. Its value is put in front of every
        // element name in the queries below; without it, no Elements call would match a document
        // that declares a default namespace.
        IEnumerable<XAttribute> listXmlns=from e in _xmlDoc.Root.Attributes("xmlns") select e;
        HelperRoutines.ThrowExOnUnmatchedCondition(listXmlns.Count()==1, "genau ein xmlns - Namespace Attribute erwartet in " + fqFilename);
        _xmlNamespace=XNamespace.Get(listXmlns.ElementAt(0).Value);
      }
      catch(Exception ex) {
        // Any exception is turned into a failed Result carrying its message, whether from a
        // missing file, invalid XML or the xmlns count check.
        result.OpSucceeded=false;
        result.ErrMsg=ex.Message;
      }

      return result;
    }

    public List<XElement> GetMetaFieldsForKzf(string kzf) {
      try {
        // Returns the parent MetaField of each matching Kzf, keeping only those whose
        // ShowInExplorer text is exactly lowercase "true". A MetaField without ShowInExplorer
        // makes .Value throw on null, and the catch then returns an empty list.
        return (from metaFieldKzf in _xmlDoc.Element(_xmlNamespace + "MetaFieldInterface").Elements(_xmlNamespace + "MetaField").Elements(_xmlNamespace + "Kzf")
                where metaFieldKzf.Value==kzf && metaFieldKzf.Parent.Element(_xmlNamespace + "ShowInExplorer").Value=="true"
                select metaFieldKzf.Parent).ToList();
      }
      catch(Exception ex) {
        LoggingService.Log(LogLevelEnum.Error, "GetValidMetaFieldsForKzf failed : " + ex.Message);
        return new List<XElement>();
      }
    }

    public List<XElement> GetListMetaField2Node(List<string> fieldIds) {
      try {
        List<XElement> result=new List<XElement>();

        // Results follow the order of fieldIds with one element per id, so an id listed twice
        // yields the same element twice.
        foreach(string fieldId in fieldIds) {
          IEnumerable<XElement> listMetaField2NodeFieldId=from metaField2NodeFieldId in _xmlDoc.Element(_xmlNamespace + "MetaFieldInterface").Elements(_xmlNamespace + "MetaField2Node").Elements(_xmlNamespace + "FieldId")
                                                          where metaField2NodeFieldId.Value==fieldId
                                                          select metaField2NodeFieldId.Parent;

          // The check rejects only more than one match. With zero matches ElementAt(0) throws, so
          // one unknown id makes the whole call log and return an empty list rather than a partial
          // one.
          HelperRoutines.ThrowExOnUnmatchedCondition(listMetaField2NodeFieldId.Count()<=1, "MetaField2Node -> FieldId mehr als einmal gefunden : " + fieldId);
          result.Add(listMetaField2NodeFieldId.ElementAt(0));
        }

        return result;
      }
      catch(Exception ex) {
        LoggingService.Log(LogLevelEnum.Error, "GetListMetaField2Node failed : " + ex.Message);
        return new List<XElement>();
      }
    }

    public List<XElement> GetListMetaField(List<string> fieldIds) {
      try {
        List<XElement> result=new List<XElement>();

        foreach(string fieldId in fieldIds) {
          IEnumerable<XElement> listMetaFieldId=from metaField in _xmlDoc.Element(_xmlNamespace + "MetaFieldInterface").Elements(_xmlNamespace + "MetaField").Elements(_xmlNamespace + "FieldId")
                                                where metaField.Value==fieldId
                                                select metaField.Parent;

          // Same one-match rule as in GetListMetaField2Node, here applied to MetaField entries.
          HelperRoutines.ThrowExOnUnmatchedCondition(listMetaFieldId.Count()<=1, "MetaField -> FieldId mehr als einmal gefunden : " + fieldId);
          result.Add(listMetaFieldId.ElementAt(0));
        }

        return result;
      }
      catch(Exception ex) {
        LoggingService.Log(LogLevelEnum.Error, "GetListMetaField failed : " + ex.Message);
        return new List<XElement>();
      }
    }

    public XElement GetUniqueLopiMetaField(string fieldId) {
      try {
        IEnumerable<XElement> listFieldId=from lopiMetaFieldId in _xmlDoc.Element(_xmlNamespace + "MetaFieldInterface").Elements(_xmlNamespace + "LopiMetaField").Elements(_xmlNamespace + "FieldId")
                                          where lopiMetaFieldId.Value==fieldId
                                          select lopiMetaFieldId.Parent;

        // Both a duplicate and a missing id end in the catch, which logs and returns null.
        HelperRoutines.ThrowExOnUnmatchedCondition(listFieldId.Count()<=1, "LopiMetaField -> FieldId mehr als einmal gefunden : " + fieldId);
        return listFieldId.ElementAt(0);
      }
      catch(Exception ex) {
        LoggingService.Log(LogLevelEnum.Error, "GetUniqueLopiMetaField failed : " + ex.Message);
        return null;
      }
    }

    public void WayUpToLevelZero(int nodeId, ref Dictionary<int, bool> dictLevelShowInExplorer) {
      try {
        // Unlike the Elements chains above, Descendants finds NodeId at any depth below
        // MetaExplorer, and the node is taken as NodeId's parent.
        IEnumerable<XElement> listMetaExplorerNode=from metaExplorerNode in _xmlDoc.Element(_xmlNamespace + "MetaFieldInterface").Descendants(_xmlNamespace + "MetaExplorer").Descendants(_xmlNamespace + "NodeId")
                                                   where metaExplorerNode.Value==nodeId.ToString()
                                                   select metaExplorerNode.Parent;

        HelperRoutines.ThrowExOnUnmatchedCondition(listMetaExplorerNode.Count()<=1, "WayUpToLevelZero -> NodeId mehr als einmal gefunden : " + nodeId.ToString());

        XElement element=listMetaExplorerNode.ElementAt(0);
        // NodeLevel must parse as an integer. ShowInExplorer is compared case-insensitively here,
        // unlike in GetMetaFieldsForKzf.
        int listLevel=Convert.ToInt32(element.Element(_xmlNamespace + "NodeLevel").Value);

        // The indexer overwrites an existing entry for the same level. The dictionary is only
        // changed, not replaced, so the caller sees every level visited.
        dictLevelShowInExplorer[listLevel]=(element.Element(_xmlNamespace + "ShowInExplorer").Value.ToUpper()=="TRUE");

        // The walk stops at level 1. For example, a start at a level-3 node writes keys 3, 2 and 1
        // by following NodeParent twice. A failure on the way is logged and ends the walk, and
        // entries already written stay.
        if(listLevel==1)
          return; // nothing more to do

        int nodeParent=Convert.ToInt32(element.Element(_xmlNamespace + "NodeParent").Value);
        WayUpToLevelZero(nodeParent, ref dictLevelShowInExplorer);
      }
      catch(Exception ex) {
        LoggingService.Log(LogLevelEnum.Error, "WayUpToLevelZero failed : " + ex.Message);
      }
    }
  }
}
