/*
 * Holds one query order's descriptive values as plain strings, plus a map from field names to Kzf
 * codes.
 */
using System;
using System.Collections.Generic;

namespace De.Torderel.DALTEVO.Framework.RZ.QueryXml {
  public class QueryOrder {
    private string _name;
    private string _version;
    private string _consultant;
    private string _client;
    private string _month;
    private string _year;

    public string Name { get { return (_name); } set { _name=value; } }
    public string Version { get { return (_version); } set { _version=value; } }
    public string Consultant { get { return (_consultant); } set { _consultant=value; } }
    public string Client { get { return (_client); } set { _client=value; } }
    public string Month { get { return (_month); } set { _month=value; } }
    public string Year { get { return (_year); } set { _year=value; } }

    /// <summary>
    /// The map starts empty and uses the default case-sensitive string comparer. Adding an existing
    /// field name with Add throws, while the indexer overwrites it.
    /// </summary>
    public Dictionary<string, string> FieldNameToKzf { get { return (_fieldNameToKzf); } set { _fieldNameToKzf=value; } }
    private Dictionary<string, string> _fieldNameToKzf=new Dictionary<string, string>();
  }
}
