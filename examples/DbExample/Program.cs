/*
 * README examples of the database jobs, with the configuration root DALTEVO beside the program:
 *   lodas     evaluates the test-run printouts of consultant 4711, client 101 at billing status
 *             02/2024 from the stand-in LODAS database (P0000004) and prints the three tables;
 *   settings  fills a form, saves its control states with SettingsForms (form number 7, work
 *             database of the PWS component P0000028), restores them into a new instance of the
 *             form and prints what the new instance shows (needs a display: run under Xvfb).
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using De.Torderel.DALTEVO.Framework.LAUD;
using De.Torderel.DALTEVO.Framework.Utils;

namespace DbExample
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args[0] == "lodas")
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                DBFunctions dbLodas = new DBFunctions(Path.Combine(new ConfigDBNet(new ConfigDBCompSpec("P0000004", "Data", "1.0")).CurrentActiveDataDir, "LODAS.MDF"), out string msg);
                DataSet ds = new DataSourceLodas(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Konfig")).ExtractBN("4711", "101", new DateTime(2024, 2, 1), dbLodas);
                foreach (DataTable dt in ds.Tables)
                {
                    Console.WriteLine(dt.TableName);
                    foreach (DataRow dr in dt.Rows)
                    { Console.WriteLine("  " + string.Join(" | ", dr.ItemArray)); }
                }
            }
            else
            {
                ConfigDBNet config = new ConfigDBNet(ConfigDBCompSpec.GetPWSSpec());
                FileIO.EnsureDirectoryExists(config.CurrentActiveDataDir);
                DBFunctions db = new DBFunctions(config, "RZFV.MDF", @"FvDbSetup\RzFvDb.xdbm", "FvDbSetup", @"FvDbSetup\RzFvDb.xdmt");

                using (Form form = NewForm())
                using (SettingsForms settings = new SettingsForms(db))
                {
                    form.Controls["txtName"].Text = "Anna Schmidt";
                    ((CheckBox)form.Controls["chkExport"]).Checked = true;
                    ((ComboBox)form.Controls["cboMonth"]).SelectedIndex = 1;
                    Console.WriteLine("saved: " + settings.SaveControlSettings(7, form.Controls).OpSucceeded);
                }
                using (Form form = NewForm())
                using (SettingsForms settings = new SettingsForms(db))
                {
                    settings.LoadControlSettings(7, form.Controls);
                    Console.WriteLine("restored: " + string.Join(", ", form.Controls.Cast<Control>().Select(c =>
                        c.Name + "=" + (c is CheckBox ? ((CheckBox)c).Checked.ToString() : c is ComboBox ? ((ComboBox)c).SelectedItem : c.Text))));
                }
            }
        }

        private static Form NewForm()
        {
            Form form = new Form();
            ComboBox month = new ComboBox { Name = "cboMonth" };
            month.Items.AddRange(new object[] { "Januar", "Februar", "März" });
            form.Controls.AddRange(new Control[] { new TextBox { Name = "txtName" }, new CheckBox { Name = "chkExport" }, month });
            return form;
        }
    }
}
