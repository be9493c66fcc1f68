/*
 * Stand-in for the Microsoft.Office.Interop.Excel enumerations that the 003 library (ExcelClass) and the 005 program
 * (ExcelDriver) name, with Excel's constant values. Part of the Excel stand-in over ClosedXML (see Excel.Application.cs).
 */
namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Only 51 (.xlsx) is declared here, while Excel's enumeration names many more formats, such as
    /// xlCSV = 6.
    /// </summary>
    public enum XlFileFormat { xlOpenXMLWorkbook = 51, xlWorkbookDefault = 51 }

    public enum XlSaveAsAccessMode { xlNoChange = 1, xlShared = 2, xlExclusive = 3 }

    /// <summary>
    /// Excel also defines xlRangeValueXMLSpreadsheet = 11 and xlRangeValueMSPersistXML = 12.
    /// </summary>
    public enum XlRangeValueDataType { xlRangeValueDefault = 10 }

    public enum XlInsertShiftDirection { xlShiftDown = -4121, xlShiftToRight = -4161 }

    public enum XlDeleteShiftDirection { xlShiftUp = -4162, xlShiftToLeft = -4159 }

    public enum XlHAlign
    {
        xlHAlignGeneral = 1, xlHAlignLeft = -4131, xlHAlignCenter = -4108, xlHAlignRight = -4152, xlHAlignFill = 5,
        xlHAlignJustify = -4130, xlHAlignCenterAcrossSelection = 7, xlHAlignDistributed = -4117
    }

    public enum XlVAlign { xlVAlignTop = -4160, xlVAlignCenter = -4108, xlVAlignBottom = -4107, xlVAlignJustify = -4130, xlVAlignDistributed = -4117 }

    public enum XlUnderlineStyle
    {
        xlUnderlineStyleNone = -4142, xlUnderlineStyleSingle = 2, xlUnderlineStyleDouble = -4119,
        xlUnderlineStyleSingleAccounting = 4, xlUnderlineStyleDoubleAccounting = 5
    }

    public enum XlBordersIndex
    {
        xlDiagonalDown = 5, xlDiagonalUp = 6, xlEdgeLeft = 7, xlEdgeTop = 8, xlEdgeBottom = 9, xlEdgeRight = 10,
        xlInsideVertical = 11, xlInsideHorizontal = 12
    }

    public enum XlLineStyle
    {
        xlContinuous = 1, xlDash = -4115, xlDashDot = 4, xlDashDotDot = 5, xlDot = -4118, xlDouble = -4119,
        xlSlantDashDot = 13, xlLineStyleNone = -4142
    }

    public enum XlBorderWeight { xlHairline = 1, xlThin = 2, xlMedium = -4138, xlThick = 4 }
}
