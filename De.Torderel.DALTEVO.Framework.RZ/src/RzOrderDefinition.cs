/*
 * Holds the values that identify and shape one order: client range, PersNr, year, month range,
 * version, filter and the fields to request. RzOrder wraps an instance, forwards most of its
 * properties here and reads these values when it builds command strings and imports responses.
 */
#region Usings
using System;
using System.Collections.Generic;
#endregion

namespace De.Torderel.DALTEVO.Framework.RZ
{
    /// <summary>
    /// <para>Holds all variables needed to identify an RzOrder.</para>
    /// <para>Will be serialized to CC-Folder property CustomData.</para>
    /// <para>For detailed description look at subsystem Model</para>
    /// </summary>
    public class RzOrderDefinition
    {
        private string _name;
        private int? _consultant;
        private int? _client;
        private int? _clientBis;
        private int? _persNr;
        private int? _year;
        /// <summary>
        /// MonthFrom and MonthTo are nullable, but QueryCommand reads both with .Value and throws
        /// when either is null; the VNR=0300 form of QueryCommandDALM writes AM for a null or 0
        /// month.
        /// </summary>
        private int? _monthFrom;
        /// <summary>
        /// Must be set when Version is "VNR=0300", since QueryCommandDALM then reads both year
        /// flags with .Value.
        /// </summary>
        private bool? _monthFromCurrentYear;
        private int? _monthTo;
        private bool? _monthToCurrentYear;
        private int? _id;
        private string _timeStamp;
        /// <summary>
        /// Compared with "VNR=0300" to choose the MON format, and written as it stands into all
        /// three command forms.
        /// </summary>
        private string _version;
        private string _filter;
        private string _description;
        /// <summary>
        /// Starts empty; AddField keys entries by field name, while the setter can replace the
        /// whole dictionary. BuildResponseDataTable needs at least one entry, and the key
        /// _ABR_INTERVAL is skipped in the DALM command.
        /// </summary>
        private Dictionary<string, RzField> _fieldsByName = new Dictionary<string, RzField>();
        private bool _subsequentCalculation;
        private string _fqResponseFilename;
        private string _fqResponseDBKey;

        public Dictionary<string, RzField> FieldsByName
        {
            get { return _fieldsByName; }
            set { _fieldsByName = value; }
        }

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
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }
        public string Filter
        {
            get { return _filter; }
            set { _filter = value; }
        }
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        public int? MonthFrom
        {
            get { return _monthFrom; }
            set { _monthFrom = value; }
        }

        public bool? MonthFromCurrentYear
        {
            get { return _monthFromCurrentYear; }
            set { _monthFromCurrentYear = value; }
        }
        public int? MonthTo
        {
            get { return _monthTo; }
            set { _monthTo = value; }
        }

        public bool? MonthToCurrentYear
        {
            get { return _monthToCurrentYear; }
            set { _monthToCurrentYear = value; }
        }
        public string TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; }
        }
        public int? Client
        {
            get { return _client; }
            set { _client = value; }
        }
        public int? ClientBis
        {
            get { return _clientBis; }
            set { _clientBis = value; }
        }
        public int? PersNr
        {
            get { return _persNr; }
            set { _persNr = value; }
        }
        public int? Year
        {
            get { return _year; }
            set { _year = value; }
        }
        public int? Consultant
        {
            get { return _consultant; }
            set { _consultant = value; }
        }
        /// <summary>
        /// Dictionary.Add throws ArgumentException on a name already present and
        /// ArgumentNullException on a null name, so each field name may appear only once per order.
        /// </summary>
        public void AddField(RzField rzField)
        {
            _fieldsByName.Add(rzField.Name, rzField);
        }

        public bool SubsequentCalculation
        {
            get { return _subsequentCalculation; }
            set { _subsequentCalculation = value; }
        }

        /// <summary>
        /// RzOrder exposes this as FqResponseFilename.
        /// </summary>
        public string FqResponseFilename
        {
            get { return _fqResponseFilename; }
            set { _fqResponseFilename = value; }
        }

        public string FqResponseDBKey
        {
            get { return _fqResponseDBKey; }
            set { _fqResponseDBKey = value; }
        }
    }
}
