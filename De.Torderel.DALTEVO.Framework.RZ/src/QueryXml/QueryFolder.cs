/*
 * Holds one query folder's descriptive values as plain strings, together with the query orders it
 * contains. Nothing here validates or converts values, so Year stays text.
 */
using System.Collections.Generic;

namespace De.Torderel.DALTEVO.Framework.RZ.QueryXml {
  public class QueryFolder {
    private string _name;
    private string _description;
    private string _componentid;
    private string _applicationname;
    private string _applicationversion;
    private string _basisinfo;
    private string _consultant;
    private string _client;
    private string _year;

    public string Name { get { return (_name); } set { _name=value; } }
    public string Description { get { return (_description); } set { _description=value; } }
    public string Componentid { get { return (_componentid); } set { _componentid=value; } }
    public string Applicationname { get { return (_applicationname); } set { _applicationname=value; } }
    public string Applicationversion { get { return (_applicationversion); } set { _applicationversion=value; } }
    public string Basisinfo { get { return (_basisinfo); } set { _basisinfo=value; } }
    public string Consultant { get { return (_consultant); } set { _consultant=value; } }
    public string Client { get { return (_client); } set { _client=value; } }
    public string Year { get { return (_year); } set { _year=value; } }

    /// <summary>
    /// The list starts empty, so reading it needs no null check unless a caller assigns null. The
    /// setter stores the given reference, so later changes to that list show up here.
    /// </summary>
    public List<QueryOrder> QryOrders { get { return (_qryOrders); } set { _qryOrders=value; } }
    private List<QueryOrder> _qryOrders=new List<QueryOrder>();

  }
}
