/*
 * Saves the states of a sample form's controls for form number 7 into a fresh configuration root,
 * then reads them into new instances of the same form. Three rounds share one database: save, then
 * load and save a changed name, then load again. The final check counts five rows for form 7, one
 * per control, so the second save replaced the stored rows instead of adding to them.
 */
using System.IO;
using System.Windows.Forms;
using De.Torderel.DALTEVO.Framework.Utils;
using Xunit;

namespace LAUD.Tests
{
    // Forms need a display: run under Xvfb (test.sh).
    [Collection("DALTEVO_ROOT")]
    public class SettingsFormsTests
    {
        /// <summary>
        /// The five named controls sit inside a panel, so the saved and restored states come from
        /// controls nested below the form's own collection.
        /// </summary>
        private class SampleForm : Form
        {
            public readonly TextBox TxtName = new TextBox { Name = "txtName" };
            public readonly CheckBox Export = new CheckBox { Name = "chkExport" };
            public readonly ComboBox Month = new ComboBox { Name = "cboMonth" };
            public readonly RadioButton Lodas = new RadioButton { Name = "radLodas" };
            public readonly RadioButton Lug = new RadioButton { Name = "radLug" };

            public SampleForm()
            {
                Month.Items.AddRange(new object[] { "Januar", "Februar", "März" });
                var panel = new Panel { Name = "panel1" };
                panel.Controls.AddRange(new Control[] { TxtName, Export, Month, Lodas, Lug });
                Controls.Add(panel);
            }
        }

        [Fact]
        public void SavedControlStatesAreRestoredIntoANewFormInstance()
        {
            using (var root = new TempRoot())
            {
                // Creates the Daten folder of the DALTEVO0000 configuration inside the temporary
                // root before the database object is built on it.
                Directory.CreateDirectory(Path.Combine(root.Dir, "DALTEVO0000", "Daten"));
                var db = new DBFunctions(new ConfigDBNet(new ConfigDBCompSpec("DALTEVO0000", "Data", "1.0")), "RZFV.MDF", @"FvDbSetup\RzFvDb.xdbm", "FvDbSetup", @"FvDbSetup\RzFvDb.xdmt");

                using (var form = new SampleForm())
                using (var settings = new SettingsForms(db))
                {
                    form.TxtName.Text = "Anna";
                    form.Export.Checked = true;
                    // Index 1 is "Februar"; the next round checks that the index, not just the
                    // text, comes back.
                    form.Month.SelectedIndex = 1;
                    form.Lug.Checked = true;
                    Assert.True(settings.SaveControlSettings(7, form.Controls).OpSucceeded);
                }

                using (var form = new SampleForm())
                using (var settings = new SettingsForms(db))
                {
                    settings.LoadControlSettings(7, form.Controls);
                    Assert.Equal("Anna", form.TxtName.Text);
                    Assert.True(form.Export.Checked);
                    Assert.Equal(1, form.Month.SelectedIndex);
                    Assert.True(form.Lug.Checked);
                    Assert.False(form.Lodas.Checked);
                    // A second settings object is opened and disposed between the load and the
                    // save, and the first object's save must still succeed.
                    new SettingsForms(db).Dispose();   // another form's settings, closed meanwhile
                    form.TxtName.Text = "Bert";
                    Assert.True(settings.SaveControlSettings(7, form.Controls).OpSucceeded);
                }

                using (var form = new SampleForm())
                using (var settings = new SettingsForms(db))
                {
                    settings.LoadControlSettings(7, form.Controls);
                    Assert.Equal("Bert", form.TxtName.Text);
                    Assert.True(form.Lug.Checked);
                }
                // Two saves of five controls leave five rows, so the second save overwrote the
                // first.
                Assert.Equal(5, db.GetDataTable("SELECT * FROM Torderel.u_cpwsfw_settings WHERE SetFormularnummer = 7").Rows.Count);
            }
        }
    }
}
