/*
 * Stand-in for Microsoft.Office.Interop.Excel's Range (with Interior, Font, Borders) over ClosedXML (see
 * Excel.Application.cs): a block of cells given by its corner rows and columns. Values are read as Excel gives them
 * (null, double, string, bool, DateTime; a 1-based object[,] for several cells) and written as Excel takes them: a
 * string starting with "=" becomes a formula, a string that reads as a number in the current culture becomes that
 * number (unless the cell is formatted as text "@"), null and "" empty the cell. Colours are OLE (BGR) integers.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Range
    {
        internal readonly Worksheet Sheet;
        internal readonly int Row1, Col1, Row2, Col2;
        private readonly char _kind;   // 'c' cells, 'r' rows, 'k' columns: what Count counts and AutoFit fits

        internal Range(Worksheet sheet, int row1, int col1, int row2, int col2, char kind = 'c')
        {
            if (Math.Min(row1, row2) < 1 || Math.Max(row1, row2) > Interop.MaxRow || Math.Min(col1, col2) < 1 || Math.Max(col1, col2) > Interop.MaxColumn)
            {
                throw Interop.Error("The cell lies outside the worksheet.");
            }
            Sheet = sheet;
            Row1 = Math.Min(row1, row2);
            Row2 = Math.Max(row1, row2);
            Col1 = Math.Min(col1, col2);
            Col2 = Math.Max(col1, col2);
            _kind = kind;
        }

        private IXLWorksheet XL => Sheet.XL;
        private int RowCount => Row2 - Row1 + 1;
        private int ColumnCount => Col2 - Col1 + 1;
        private bool IsEntireRow => Col1 == 1 && Col2 == Interop.MaxColumn;
        private bool IsEntireColumn => Row1 == 1 && Row2 == Interop.MaxRow;
        private IXLRange XLRange => XL.Range(Row1, Col1, Row2, Col2);

        /// <summary>Whole rows and columns take their style on the row or column, not cell by cell.</summary>
        private IXLStyle Style => IsEntireRow ? XL.Rows(Row1, Row2).Style : IsEntireColumn ? XL.Columns(Col1, Col2).Style : XLRange.Style;

        public int Row => Row1;
        public int Column => Col1;
        public Range Rows => new Range(Sheet, Row1, Col1, Row2, Col2, 'r');
        public Range Columns => new Range(Sheet, Row1, Col1, Row2, Col2, 'k');
        public int Count => _kind == 'r' ? RowCount : _kind == 'k' ? ColumnCount : RowCount * ColumnCount;
        public Range EntireRow => new Range(Sheet, Row1, 1, Row2, Interop.MaxColumn, 'r');
        public Range EntireColumn => new Range(Sheet, 1, Col1, Interop.MaxRow, Col2, 'k');

        /// <summary>The cell at RowIndex, ColumnIndex counted from this range's top-left cell (1-based); setting writes its value.</summary>
        public dynamic this[object RowIndex, object ColumnIndex]
        {
            get { return CellAt(RowIndex, ColumnIndex); }
            set { CellAt(RowIndex, ColumnIndex).Write((object)value, true); }
        }

        private Range CellAt(object row, object column)
        {
            int r = Row1 + Interop.ToInt(row) - 1, c = Col1 + Interop.ToInt(column) - 1;
            return new Range(Sheet, r, c, r, c);
        }

        /// <summary>Resize[rows, columns]: the block of that size from this range's top-left cell.</summary>
        public RangeIndexer Resize => new RangeIndexer((rows, columns) =>
            new Range(Sheet, Row1, Col1, Row1 + Interop.ToInt(rows) - 1, Col1 + Interop.ToInt(columns) - 1));

        public RangeValue Value
        {
            get { return new RangeValue(this); }
            set { Write(value.Pending, true); }
        }

        public object Value2
        {
            get { return Read(true); }
            set { Write(value, true); }
        }

        public object Formula
        {
            set { Write(value, true); }
        }

        public object NumberFormat
        {
            set { Style.NumberFormat.Format = Convert.ToString(value, CultureInfo.InvariantCulture); }
        }

        /// <summary>A format code in the notation of the current culture (e.g. German "#.##0,00", "TT.MM.JJJJ").</summary>
        public object NumberFormatLocal
        {
            set { Style.NumberFormat.Format = FromLocalFormat(Convert.ToString(value, CultureInfo.InvariantCulture)); }
        }

        public object HorizontalAlignment
        {
            set
            {
                switch ((XlHAlign)Interop.ToInt(value))
                {
                    case XlHAlign.xlHAlignLeft: Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left; break;
                    case XlHAlign.xlHAlignCenter: Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center; break;
                    case XlHAlign.xlHAlignRight: Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Right; break;
                    case XlHAlign.xlHAlignFill: Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Fill; break;
                    case XlHAlign.xlHAlignJustify: Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Justify; break;
                    case XlHAlign.xlHAlignCenterAcrossSelection: Style.Alignment.Horizontal = XLAlignmentHorizontalValues.CenterContinuous; break;
                    case XlHAlign.xlHAlignDistributed: Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Distributed; break;
                    default: Style.Alignment.Horizontal = XLAlignmentHorizontalValues.General; break;
                }
            }
        }

        public object VerticalAlignment
        {
            set
            {
                switch ((XlVAlign)Interop.ToInt(value))
                {
                    case XlVAlign.xlVAlignTop: Style.Alignment.Vertical = XLAlignmentVerticalValues.Top; break;
                    case XlVAlign.xlVAlignCenter: Style.Alignment.Vertical = XLAlignmentVerticalValues.Center; break;
                    case XlVAlign.xlVAlignJustify: Style.Alignment.Vertical = XLAlignmentVerticalValues.Justify; break;
                    case XlVAlign.xlVAlignDistributed: Style.Alignment.Vertical = XLAlignmentVerticalValues.Distributed; break;
                    default: Style.Alignment.Vertical = XLAlignmentVerticalValues.Bottom; break;
                }
            }
        }

        /// <summary>Width of this range's columns in characters.</summary>
        public object ColumnWidth
        {
            set { XL.Columns(Col1, Col2).Width = Convert.ToDouble(value, CultureInfo.InvariantCulture); }
        }

        /// <summary>Height of this range's rows in points.</summary>
        public object RowHeight
        {
            set { XL.Rows(Row1, Row2).Height = Convert.ToDouble(value, CultureInfo.InvariantCulture); }
        }

        public Interior Interior => new Interior(Style);
        public Font Font => new Font(Style);
        public Borders Borders => new Borders(this);

        /// <summary>Inserts empty cells of this range's size here; the cells move down or right (whole rows move down,
        /// whole columns right; without Shift a wide range moves down).</summary>
        public object Insert(object Shift, object CopyOrigin)
        {
            if (IsEntireRow)
            {
                XL.Row(Row1).InsertRowsAbove(RowCount);
            }
            else if (IsEntireColumn)
            {
                XL.Column(Col1).InsertColumnsBefore(ColumnCount);
            }
            else if (Interop.IsMissing(Shift) ? ColumnCount >= RowCount : Interop.ToInt(Shift) == (int)XlInsertShiftDirection.xlShiftDown)
            {
                XLRange.InsertRowsAbove(RowCount);
            }
            else
            {
                XLRange.InsertColumnsBefore(ColumnCount);
            }
            return true;
        }

        /// <summary>Deletes this range; the cells below move up or those to the right move left.</summary>
        public object Delete(object Shift)
        {
            if (IsEntireRow)
            {
                XL.Rows(Row1, Row2).Delete();
            }
            else if (IsEntireColumn)
            {
                XL.Columns(Col1, Col2).Delete();
            }
            else
            {
                bool up = Interop.IsMissing(Shift) ? ColumnCount >= RowCount : Interop.ToInt(Shift) == (int)XlDeleteShiftDirection.xlShiftUp;
                XLRange.Delete(up ? XLShiftDeletedCells.ShiftCellsUp : XLShiftDeletedCells.ShiftCellsLeft);
            }
            return true;
        }

        /// <summary>Copies values, formulas (relative references move along) and formats to Destination; a destination that
        /// is a multiple of this range's size is filled with copies, any other gets one copy at its top-left cell.</summary>
        public object Copy(object Destination)
        {
            var target = Destination as Range;
            if (target == null)
            {
                throw Interop.Error("Copy needs a destination range (there is no clipboard).");
            }
            // whole rows or columns are copied as far as the sheet is used
            int row2 = IsEntireColumn ? Math.Max(Row1, XL.LastRowUsed(XLCellsUsedOptions.All)?.RowNumber() ?? Row1) : Row2;
            int col2 = IsEntireRow ? Math.Max(Col1, XL.LastColumnUsed(XLCellsUsedOptions.All)?.ColumnNumber() ?? Col1) : Col2;
            int rows = RowCount, columns = ColumnCount;
            int tilesDown = target.RowCount % rows == 0 ? target.RowCount / rows : 1;
            int tilesRight = target.ColumnCount % columns == 0 ? target.ColumnCount / columns : 1;
            IXLRange source = XL.Range(Row1, Col1, Math.Min(row2, Row2), Math.Min(col2, Col2));
            for (int i = 0; i < tilesDown; i++)
            {
                for (int j = 0; j < tilesRight; j++)
                {
                    IXLCell at = target.XL.Cell(target.Row1 + i * rows, target.Col1 + j * columns);
                    if (target.XL != XL || at.Address.RowNumber != Row1 || at.Address.ColumnNumber != Col1)   // a copy onto itself changes nothing
                    {
                        source.CopyTo(at);
                    }
                }
            }
            return true;
        }

        /// <summary>Fits the widths of these columns (or the heights of these rows) to their contents.</summary>
        public object AutoFit()
        {
            if (_kind == 'r')
            {
                XL.Rows(Row1, Math.Min(Row2, Math.Max(Row1, XL.LastRowUsed()?.RowNumber() ?? Row1))).AdjustToContents();
            }
            else
            {
                XL.Columns(Col1, Math.Min(Col2, Math.Max(Col1, XL.LastColumnUsed()?.ColumnNumber() ?? Col1))).AdjustToContents();
            }
            return true;
        }

        /// <summary>Writes the records from the recordset's current one to its end (at most MaxRows, MaxColumns fields)
        /// from this range's top-left cell, values as they are typed; returns the number of records written.</summary>
        public int CopyFromRecordset(object Data, object MaxRows = null, object MaxColumns = null)
        {
            var recordset = (ADODB.Recordset)Data;
            int maxRows = Interop.IsMissing(MaxRows) ? int.MaxValue : Interop.ToInt(MaxRows);
            int columns = Math.Min(recordset.Fields.Count, Interop.IsMissing(MaxColumns) ? int.MaxValue : Interop.ToInt(MaxColumns));
            int row = 0;
            for (; row < maxRows && !recordset.EOF; row++, recordset.MoveNext())
            {
                for (int i = 0; i < columns; i++)
                {
                    new Range(Sheet, Row1 + row, Col1 + i, Row1 + row, Col1 + i).Write(recordset.Fields[i].Value, false);
                }
            }
            return row;
        }

        /// <summary>Sets the note of the top-left cell to Text (when given) and returns the note's text.</summary>
        public string NoteText(object Text, object Start, object Length)
        {
            IXLCell cell = XL.Cell(Row1, Col1);
            if (Text is string text)
            {
                cell.Clear(XLClearOptions.Comments);
                cell.CreateComment().AddText(text);
            }
            return cell.HasComment ? cell.GetComment().Text : "";
        }

        internal object Read(bool value2)
        {
            if (RowCount == 1 && ColumnCount == 1)
            {
                return CellValue(XL.Cell(Row1, Col1), value2);
            }
            var values = (object[,])Array.CreateInstance(typeof(object), new[] { RowCount, ColumnCount }, new[] { 1, 1 });
            for (int r = 1; r <= RowCount; r++)
            {
                for (int c = 1; c <= ColumnCount; c++)
                {
                    values[r, c] = CellValue(XL.Cell(Row1 + r - 1, Col1 + c - 1), value2);
                }
            }
            return values;
        }

        /// <summary>An array fills the range (cells beyond it get #N/A, an empty array writes nothing); any other value
        /// goes into every cell. With asTyped, strings are taken as typed into Excel.</summary>
        internal void Write(object value, bool asTyped)
        {
            if (value is Array array)
            {
                if (array.Length == 0)
                {
                    return;
                }
                for (int r = 0; r < RowCount; r++)
                {
                    for (int c = 0; c < ColumnCount; c++)
                    {
                        object item = XLError.NoValueAvailable;
                        if (array.Rank == 2 && r < array.GetLength(0) && c < array.GetLength(1))
                        {
                            item = array.GetValue(array.GetLowerBound(0) + r, array.GetLowerBound(1) + c);
                        }
                        else if (array.Rank == 1 && c < array.Length)
                        {
                            item = array.GetValue(array.GetLowerBound(0) + c);
                        }
                        WriteCell(XL.Cell(Row1 + r, Col1 + c), item, asTyped);
                    }
                }
                return;
            }
            foreach (IXLCell cell in XLRange.Cells(false))
            {
                WriteCell(cell, value, asTyped);
            }
        }

        private static void WriteCell(IXLCell cell, object value, bool asTyped)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                case System.Reflection.Missing _:
                case string empty when empty.Length == 0:
                    cell.Value = Blank.Value;
                    break;
                case XLError error:
                    cell.Value = error;
                    break;
                case string text when asTyped && text.Length > 1 && text[0] == '=':
                    cell.FormulaA1 = Regex.Replace(text, @"([A-Za-z][A-Za-z0-9.]*)\(", m => m.Groups[1].Value.ToUpperInvariant() + "(");   // as Excel stores it
                    break;
                case string text when asTyped && cell.Style.NumberFormat.Format != "@" && cell.Style.NumberFormat.NumberFormatId != 49
                                      && double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out double number)
                                      && !double.IsNaN(number) && !double.IsInfinity(number):
                    cell.Value = number;
                    break;
                case string text:
                    cell.Value = text;
                    break;
                case bool flag:
                    cell.Value = flag;
                    break;
                case DateTime date:
                    cell.Value = date;
                    break;
                case char ch:
                    cell.Value = ch.ToString();
                    break;
                case IConvertible numeric when !(value is Enum) && numeric.GetTypeCode() >= TypeCode.SByte && numeric.GetTypeCode() <= TypeCode.Decimal:
                    cell.Value = numeric.ToDouble(CultureInfo.InvariantCulture);
                    break;
                default:
                    if (value is Enum)
                    {
                        cell.Value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                        break;
                    }
                    throw new ArgumentException("Type mismatch: a " + value.GetType().Name + " is no cell value.");
            }
        }

        private static object CellValue(IXLCell cell, bool value2)
        {
            XLCellValue value;
            try
            {
                value = cell.Value;
            }
            catch (Exception)
            {
                value = cell.CachedValue;   // a formula ClosedXML cannot calculate keeps its stored result
            }
            switch (value.Type)
            {
                case XLDataType.Blank: return null;
                case XLDataType.Boolean: return value.GetBoolean();
                case XLDataType.Number: return value.GetNumber();
                case XLDataType.Text: return value.GetText();
                case XLDataType.DateTime: return value2 ? (object)value.GetDateTime().ToOADate() : value.GetDateTime();
                case XLDataType.TimeSpan: return value.GetTimeSpan().TotalDays;
                default: return -2146828288 + ErrorCode(value.GetError());   // Excel's CVErr values
            }
        }

        private static int ErrorCode(XLError error)
        {
            switch (error)
            {
                case XLError.NullValue: return 2000;
                case XLError.DivisionByZero: return 2007;
                case XLError.IncompatibleValue: return 2015;
                case XLError.CellReference: return 2023;
                case XLError.NameNotRecognized: return 2029;
                case XLError.NumberInvalid: return 2036;
                default: return 2042;
            }
        }

        /// <summary>Turns a format code in the current culture's notation into Excel's stored (English) notation: in number
        /// formats the culture's decimal and group separators become "." and ","; German date letters T and J become d and
        /// y (a date format keeps its separators). Quoted text, escaped characters and [..] sections stay.</summary>
        private static string FromLocalFormat(string local)
        {
            NumberFormatInfo nf = CultureInfo.CurrentCulture.NumberFormat;
            bool german = CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "de";
            bool date = Regex.IsMatch(Regex.Replace(local, @"""[^""]*""|\\.|\[[^\]]*\]", ""), german ? "[tTjJ]" : "[dDyY]");
            var sb = new System.Text.StringBuilder();
            bool quoted = false, bracket = false;
            for (int i = 0; i < local.Length; i++)
            {
                char ch = local[i];
                if (ch == '"' && !bracket) quoted = !quoted;
                else if (ch == '[' && !quoted) bracket = true;
                else if (ch == ']' && !quoted) bracket = false;
                if (quoted || bracket || ch == '"' || ch == ']')
                {
                    sb.Append(ch);
                }
                else if (ch == '\\' && i + 1 < local.Length)
                {
                    sb.Append(ch).Append(local[++i]);
                }
                else if (!date && ch.ToString() == nf.NumberDecimalSeparator)
                {
                    sb.Append('.');
                }
                else if (!date && ch.ToString() == nf.NumberGroupSeparator)
                {
                    sb.Append(',');
                }
                else if (german && (ch == 'T' || ch == 't'))
                {
                    sb.Append('d');
                }
                else if (german && (ch == 'J' || ch == 'j'))
                {
                    sb.Append('y');
                }
                else
                {
                    sb.Append(ch);
                }
            }
            return sb.ToString();
        }
    }

    /// <summary>A worksheet's Cells: the whole sheet as a range, with Range[Cell1, Cell2] as on the worksheet.</summary>
    public class CellsRange : Range
    {
        internal CellsRange(Worksheet sheet) : base(sheet, 1, 1, Interop.MaxRow, Interop.MaxColumn)
        {
        }

        public RangeIndexer Range => new RangeIndexer(Sheet.get_Range);
    }

    /// <summary>A named indexed property (Range[a, b], Resize[r, c]), which C# cannot declare directly.</summary>
    public class RangeIndexer
    {
        private readonly Func<object, object, Range> _get;

        internal RangeIndexer(Func<object, object, Range> get)
        {
            _get = get;
        }

        public Range this[object Cell1, object Cell2] => _get(Cell1, Cell2);
    }

    /// <summary>Range.Value: reads as object[,] (several cells) or through Value[xlRangeValueDefault] (any shape), and takes
    /// an object[,] when assigned.</summary>
    public class RangeValue
    {
        private readonly Range _range;
        internal readonly object Pending;

        internal RangeValue(Range range)
        {
            _range = range;
        }

        private RangeValue(object[,] pending)
        {
            Pending = pending;
        }

        public object this[object RangeValueDataType]
        {
            get { return _range.Read(false); }
            set { _range.Write(value, true); }
        }

        public static implicit operator object[,](RangeValue value)
        {
            return (object[,])value._range.Read(false);
        }

        public static implicit operator RangeValue(object[,] values)
        {
            return new RangeValue(values);
        }
    }

    public class Interior
    {
        private readonly IXLStyle _style;

        internal Interior(IXLStyle style)
        {
            _style = style;
        }

        /// <summary>Fill colour as an OLE colour (0x00BBGGRR).</summary>
        public object Color
        {
            set { _style.Fill.BackgroundColor = Colors.FromOle(value); }
        }
    }

    public class Font
    {
        private readonly IXLStyle _style;

        internal Font(IXLStyle style)
        {
            _style = style;
        }

        public object Name { set { _style.Font.FontName = (string)value; } }
        public object Size { set { _style.Font.FontSize = Convert.ToDouble(value, CultureInfo.InvariantCulture); } }
        public object Bold { set { _style.Font.Bold = Convert.ToBoolean(value); } }
        public object Italic { set { _style.Font.Italic = Convert.ToBoolean(value); } }
        public object Color { set { _style.Font.FontColor = Colors.FromOle(value); } }

        /// <summary>An XlUnderlineStyle, or true/false for single/none.</summary>
        public object Underline
        {
            set
            {
                switch (value is bool flag ? (flag ? XlUnderlineStyle.xlUnderlineStyleSingle : XlUnderlineStyle.xlUnderlineStyleNone) : (XlUnderlineStyle)Interop.ToInt(value))
                {
                    case XlUnderlineStyle.xlUnderlineStyleSingle: _style.Font.Underline = XLFontUnderlineValues.Single; break;
                    case XlUnderlineStyle.xlUnderlineStyleDouble: _style.Font.Underline = XLFontUnderlineValues.Double; break;
                    case XlUnderlineStyle.xlUnderlineStyleSingleAccounting: _style.Font.Underline = XLFontUnderlineValues.SingleAccounting; break;
                    case XlUnderlineStyle.xlUnderlineStyleDoubleAccounting: _style.Font.Underline = XLFontUnderlineValues.DoubleAccounting; break;
                    default: _style.Font.Underline = XLFontUnderlineValues.None; break;
                }
            }
        }
    }

    public class Borders
    {
        private readonly Range _range;

        internal Borders(Range range)
        {
            _range = range;
        }

        public Border this[XlBordersIndex Index] => new Border(_range, Index);
    }

    /// <summary>One border line of a range: its outer edges, inner lines or diagonals.</summary>
    public class Border
    {
        // Excel's line style and weight pairs for each ClosedXML border style (first match wins when composing)
        private static readonly (XLBorderStyleValues Style, XlLineStyle Line, XlBorderWeight Weight)[] Styles =
        {
            (XLBorderStyleValues.Thin, XlLineStyle.xlContinuous, XlBorderWeight.xlThin),
            (XLBorderStyleValues.Hair, XlLineStyle.xlContinuous, XlBorderWeight.xlHairline),
            (XLBorderStyleValues.Medium, XlLineStyle.xlContinuous, XlBorderWeight.xlMedium),
            (XLBorderStyleValues.Thick, XlLineStyle.xlContinuous, XlBorderWeight.xlThick),
            (XLBorderStyleValues.Dashed, XlLineStyle.xlDash, XlBorderWeight.xlThin),
            (XLBorderStyleValues.MediumDashed, XlLineStyle.xlDash, XlBorderWeight.xlMedium),
            (XLBorderStyleValues.Dotted, XlLineStyle.xlDot, XlBorderWeight.xlThin),
            (XLBorderStyleValues.DashDot, XlLineStyle.xlDashDot, XlBorderWeight.xlThin),
            (XLBorderStyleValues.MediumDashDot, XlLineStyle.xlDashDot, XlBorderWeight.xlMedium),
            (XLBorderStyleValues.DashDotDot, XlLineStyle.xlDashDotDot, XlBorderWeight.xlThin),
            (XLBorderStyleValues.MediumDashDotDot, XlLineStyle.xlDashDotDot, XlBorderWeight.xlMedium),
            (XLBorderStyleValues.SlantDashDot, XlLineStyle.xlSlantDashDot, XlBorderWeight.xlMedium),
            (XLBorderStyleValues.Double, XlLineStyle.xlDouble, XlBorderWeight.xlThick),
            (XLBorderStyleValues.None, XlLineStyle.xlLineStyleNone, XlBorderWeight.xlThin),
        };

        private readonly Range _range;
        private readonly XlBordersIndex _index;

        internal Border(Range range, XlBordersIndex index)
        {
            _range = range;
            _index = index;
        }

        public object Color
        {
            set { Apply(null, null, Colors.FromOle(value)); }
        }

        public object LineStyle
        {
            set { Apply((XlLineStyle)Interop.ToInt(value), null, null); }
        }

        public object Weight
        {
            set { Apply(null, (XlBorderWeight)Interop.ToInt(value), null); }
        }

        /// <summary>Sets line style, weight or colour on every cell side that forms this border; weight or colour on a
        /// border without line makes it a continuous line, as in Excel.</summary>
        private void Apply(XlLineStyle? line, XlBorderWeight? weight, XLColor color)
        {
            int r1 = _range.Row1, c1 = _range.Col1, r2 = _range.Row2, c2 = _range.Col2;
            IXLWorksheet ws = _range.Sheet.XL;
            IXLRange cells;
            switch (_index)
            {
                case XlBordersIndex.xlEdgeLeft: cells = ws.Range(r1, c1, r2, c1); break;
                case XlBordersIndex.xlEdgeRight: cells = ws.Range(r1, c2, r2, c2); break;
                case XlBordersIndex.xlEdgeTop: cells = ws.Range(r1, c1, r1, c2); break;
                case XlBordersIndex.xlEdgeBottom: cells = ws.Range(r2, c1, r2, c2); break;
                case XlBordersIndex.xlInsideVertical: if (c2 == c1) return; cells = ws.Range(r1, c1, r2, c2 - 1); break;
                case XlBordersIndex.xlInsideHorizontal: if (r2 == r1) return; cells = ws.Range(r1, c1, r2 - 1, c2); break;
                default: cells = ws.Range(r1, c1, r2, c2); break;
            }
            IXLBorder border = cells.Style.Border;
            XLBorderStyleValues current;
            switch (_index)
            {
                case XlBordersIndex.xlEdgeLeft: current = border.LeftBorder; break;
                case XlBordersIndex.xlEdgeRight: case XlBordersIndex.xlInsideVertical: current = border.RightBorder; break;
                case XlBordersIndex.xlEdgeTop: current = border.TopBorder; break;
                case XlBordersIndex.xlEdgeBottom: case XlBordersIndex.xlInsideHorizontal: current = border.BottomBorder; break;
                default: current = border.DiagonalBorder; break;
            }
            var now = Array.Find(Styles, s => s.Style == current);
            XlLineStyle newLine = line ?? (now.Line == XlLineStyle.xlLineStyleNone ? XlLineStyle.xlContinuous : now.Line);   // a weight or colour draws the line
            XlBorderWeight newWeight = weight ?? now.Weight;
            var style = Array.Find(Styles, s => s.Line == newLine && s.Weight == newWeight);
            XLBorderStyleValues next = style.Line == newLine ? style.Style : Array.Find(Styles, s => s.Line == newLine).Style;
            switch (_index)
            {
                case XlBordersIndex.xlEdgeLeft:
                    border.LeftBorder = next; if (color != null) border.LeftBorderColor = color; break;
                case XlBordersIndex.xlEdgeRight: case XlBordersIndex.xlInsideVertical:
                    border.RightBorder = next; if (color != null) border.RightBorderColor = color; break;
                case XlBordersIndex.xlEdgeTop:
                    border.TopBorder = next; if (color != null) border.TopBorderColor = color; break;
                case XlBordersIndex.xlEdgeBottom: case XlBordersIndex.xlInsideHorizontal:
                    border.BottomBorder = next; if (color != null) border.BottomBorderColor = color; break;
                default:
                    border.DiagonalBorder = next; if (color != null) border.DiagonalBorderColor = color;
                    if (_index == XlBordersIndex.xlDiagonalDown) border.DiagonalDown = true; else border.DiagonalUp = true;
                    break;
            }
        }
    }

    internal static class Colors
    {
        /// <summary>An OLE colour 0x00BBGGRR; anything else is rejected as Excel does.</summary>
        internal static XLColor FromOle(object value)
        {
            int ole = Interop.ToInt(value);
            if (ole < 0 || ole > 0xFFFFFF)
            {
                throw Interop.Error("Unable to set the Color property: " + ole + " is no colour value.");
            }
            return XLColor.FromArgb(ole & 0xFF, (ole >> 8) & 0xFF, (ole >> 16) & 0xFF);
        }
    }
}
