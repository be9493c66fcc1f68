/*
 * Builds the ADO recordset that Range.CopyFromRecordset takes from a DataTable: one field per column, in column order,
 * with the column's type, and one record per row, positioned on the first record.
 */
using System;
using System.Data;
using System.Reflection;

namespace De.Torderel.DALTEVO.Framework.XLS
{
    public partial class ExcelClass : IDisposable
    {
        /// <summary>
        /// Converts a data table into a client-side ADO recordset. DBNull values stay empty.
        /// </summary>
        /// <param name="myData">Contains the data to convert; callers pass only tables with rows and columns.</param>
        /// <returns>The recordset, positioned on its first record.</returns>
        private ADODB.Recordset ConvertToRecordset(DataTable myData)
        {
            ADODB.Recordset rs = new ADODB.Recordset();
            foreach (DataColumn column in myData.Columns)
            {
                rs.Fields.Append(column.ColumnName, TranslateType(column.DataType), column.MaxLength);
            }
            rs.Open(Missing.Value, Missing.Value, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockOptimistic);
            foreach (DataRow row in myData.Rows)
            {
                rs.AddNew(Missing.Value, Missing.Value);
                for (int i = 0; i < myData.Columns.Count; i++)
                {
                    rs.Fields[i].Value = row[i];
                }
                rs.Update(Missing.Value, Missing.Value);
            }
            rs.MoveFirst();
            return rs;
        }

        /// <summary>
        /// The ADO field type for a column type: numbers, dates and truth values keep their type, everything else is text.
        /// </summary>
        private static ADODB.DataTypeEnum TranslateType(Type columnType)
        {
            switch (Type.GetTypeCode(columnType))
            {
                case TypeCode.Boolean: return ADODB.DataTypeEnum.adBoolean;
                case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16: case TypeCode.Int32: return ADODB.DataTypeEnum.adInteger;
                case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64: return ADODB.DataTypeEnum.adBigInt;
                case TypeCode.Single: case TypeCode.Double: return ADODB.DataTypeEnum.adDouble;
                case TypeCode.Decimal: return ADODB.DataTypeEnum.adDecimal;
                case TypeCode.DateTime: return ADODB.DataTypeEnum.adDate;
                default: return ADODB.DataTypeEnum.adLongVarWChar;
            }
        }
    }
}
