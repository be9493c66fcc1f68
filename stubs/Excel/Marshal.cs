/*
 * Stand-in for the COM part of System.Runtime.InteropServices.Marshal, which Mono does not have: Excel's class id
 * gives the Excel stand-in's Application type (Excel.Application.cs), and releasing one of the stand-in's objects
 * succeeds. Internal: it takes the place of the runtime's Marshal only inside the compilation that holds it (003, 005).
 */
using System.Reflection;

namespace System.Runtime.InteropServices
{
    internal static class Marshal
    {
        private static readonly Guid ExcelApplication = new Guid("00024500-0000-0000-C000-000000000046");

        internal static Type GetTypeFromCLSID(Guid clsid)
        {
            return clsid == ExcelApplication ? typeof(Microsoft.Office.Interop.Excel.Application) : Type.GetTypeFromCLSID(clsid);
        }

        /// <summary>Returns the remaining reference count (0); objects that are no stand-in COM objects are refused as by the runtime.</summary>
        internal static int ReleaseComObject(object o)
        {
            if (o == null)
            {
                throw new ArgumentNullException(nameof(o));
            }
            string ns = o.GetType().Namespace;
            if (ns != "Microsoft.Office.Interop.Excel" && ns != "ADODB")
            {
                throw new ArgumentException("The object's type must be __ComObject or derived from __ComObject.", nameof(o));
            }
            return 0;
        }
    }
}
