/*
 * Holds the values that identify a folder, as plain properties with no logic. RzFolder wraps one
 * instance and reads and writes Id, Client, Year and Consultant on it directly, so a change made
 * through either object is seen by both.
 */
using De.Torderel.DALTEVO.Framework.Utils;

namespace De.Torderel.DALTEVO.Framework.RZ
{
    /// <summary>
    /// <para>Holds all variables needed to identify an RzFolder.</para>
    /// <para>Will be serialized to CC-Folder property CustomData.</para>
    /// <para>For detailed description look at subsystem Model</para>
    /// </summary>
    public class RzFolderDefinition
    {
        private string _componentId;
        private string _applicationName;
        private string _applicationVersion;
        private string _basisInfo;
        private string _name;
        private string _description;
        private int _consultant;
        private int _client;
        private int _year;
        private string _fqXmlRequestFile;
        /// <summary>
        /// Id is nullable, so an unassigned id stays null, while Consultant, Client and Year
        /// default to 0 when never set.
        /// </summary>
        private int? _id;


        public int? Id
        {
            get { return _id; }
            set { _id = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        public int Consultant
        {
            get { return _consultant; }
            set { _consultant = value; }
        }
        public int Client
        {
            get { return _client; }
            set { _client = value; }
        }
        public int Year
        {
            get { return _year; }
            set { _year = value; }
        }
        public string ComponentId
        {
            get { return _componentId; }
            set { _componentId = value; }
        }
        public string ApplicationName
        {
            get { return _applicationName; }
            set { _applicationName = value; }
        }
        public string ApplicationVersion
        {
            get { return _applicationVersion; }
            set { _applicationVersion = value; }
        }
        public string BasisInfo
        {
            get { return _basisInfo; }
            set { _basisInfo = value; }
        }
        public string FqXmlRequestFile
        {
            get { return _fqXmlRequestFile; }
            set { _fqXmlRequestFile = value; }
        }
    }
}
