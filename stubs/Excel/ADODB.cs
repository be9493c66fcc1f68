/*
 * Stand-in for the ADO recordset (ADODB.Recordset), which needs the Windows data access components: a client-side
 * recordset built in memory with fields and records, as ExcelClass.ConvertToRecordset (003) builds it and the Excel
 * stand-in's Range.CopyFromRecordset reads it. Only those members.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ADODB
{
    public enum DataTypeEnum
    {
        adBoolean = 11, adInteger = 3, adBigInt = 20, adDouble = 5, adDecimal = 14, adDate = 7, adVarWChar = 202, adLongVarWChar = 203
    }

    public enum CursorTypeEnum { adOpenUnspecified = -1, adOpenForwardOnly = 0, adOpenStatic = 3 }

    public enum LockTypeEnum { adLockUnspecified = -1, adLockReadOnly = 1, adLockOptimistic = 3 }

    public class Recordset
    {
        internal readonly List<object[]> Records = new List<object[]>();
        internal int Position;
        private bool _updatable;

        public Recordset()
        {
            Fields = new Fields(this);
        }

        public Fields Fields { get; }

        public bool EOF => Position >= Records.Count;

        /// <summary>Opens a recordset built from appended fields; records can be added with an updatable lock type.</summary>
        public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType = CursorTypeEnum.adOpenUnspecified,
            LockTypeEnum LockType = LockTypeEnum.adLockUnspecified, int Options = -1)
        {
            if (Fields.Count == 0)
            {
                throw new InvalidOperationException("The recordset has no fields to open.");
            }
            _updatable = LockType != LockTypeEnum.adLockUnspecified && LockType != LockTypeEnum.adLockReadOnly;
        }

        /// <summary>Appends an empty record and makes it the current one.</summary>
        public void AddNew(object FieldList, object Values)
        {
            if (!_updatable)
            {
                throw new InvalidOperationException("Current Recordset does not support updating.");
            }
            Records.Add(new object[Fields.Count]);
            Position = Records.Count - 1;
        }

        /// <summary>Field values are stored as they are set, so there is nothing left to write back.</summary>
        public void Update(object Fields, object Values)
        {
        }

        public void MoveFirst()
        {
            Position = 0;
        }

        public void MoveNext()
        {
            Position++;
        }
    }

    public class Fields
    {
        private readonly Recordset _recordset;
        private readonly List<DataTypeEnum> _types = new List<DataTypeEnum>();

        internal Fields(Recordset recordset)
        {
            _recordset = recordset;
        }

        public int Count => _types.Count;

        public void Append(string Name, DataTypeEnum Type, int DefinedSize = 0)
        {
            _types.Add(Type);
        }

        public Field this[object Index] => new Field(_recordset, Convert.ToInt32(Index), _types[Convert.ToInt32(Index)]);
    }

    /// <summary>A field of the current record; a value set is converted to the field's type (DBNull becomes null).</summary>
    public class Field
    {
        private readonly Recordset _recordset;
        private readonly int _index;
        private readonly DataTypeEnum _type;

        internal Field(Recordset recordset, int index, DataTypeEnum type)
        {
            _recordset = recordset;
            _index = index;
            _type = type;
        }

        public object Value
        {
            get { return _recordset.Records[_recordset.Position][_index]; }
            set { _recordset.Records[_recordset.Position][_index] = value == null || value is DBNull ? null
                : ClrType == typeof(string) ? Convert.ToString(value, CultureInfo.InvariantCulture) : Convert.ChangeType(value, ClrType, CultureInfo.InvariantCulture); }
        }

        private Type ClrType
        {
            get
            {
                switch (_type)
                {
                    case DataTypeEnum.adBoolean: return typeof(bool);
                    case DataTypeEnum.adInteger: return typeof(int);
                    case DataTypeEnum.adBigInt: return typeof(long);
                    case DataTypeEnum.adDouble: return typeof(double);
                    case DataTypeEnum.adDecimal: return typeof(decimal);
                    case DataTypeEnum.adDate: return typeof(DateTime);
                    default: return typeof(string);
                }
            }
        }
    }
}
