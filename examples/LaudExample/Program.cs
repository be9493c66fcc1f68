/*
 * README example of the 006 library: evaluates the printout file given as argument with the layout
 * schema in Konfig/ beside the program and prints the header (BN), wage-type (LA) and deduction (NBA)
 * rows. The evaluation expects the German culture.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

using De.Torderel.DALTEVO.Framework.LAUD;

namespace LaudExample
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");

            DataSourceFile source = new DataSourceFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Konfig"));
            DataSet ds = source.ExtractBN(args[0], Encoding.UTF8);

            foreach (DataTable dt in ds.Tables)
            {
                Console.WriteLine(dt.TableName);
                Console.WriteLine("  " + string.Join(" | ", dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
                foreach (DataRow dr in dt.Rows)
                { Console.WriteLine("  " + string.Join(" | ", dr.ItemArray)); }
            }
        }
    }
}
