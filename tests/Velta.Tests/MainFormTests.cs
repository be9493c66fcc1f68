using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Datev.Framework.Windows.Controls;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Presentation;
using Xunit;

namespace Velta.Tests
{
    [Collection("Program")]
    public class MainFormTests
    {
        private static MainForm ShowMainForm()
        {
            MainForm form = new MainForm();
            form.Show();
            Application.DoEvents();
            return form;
        }

        private static void ChooseSystem(MainForm form, int key)
        {
            ComboBox system = ProgramFixture.Field<ComboBox>(form, "cboAbrSystem");
            system.SelectedIndex = system.Items.Cast<KeyValuePair<int, string>>().ToList().FindIndex(item => item.Key == key);
            Application.DoEvents();
        }

        /// <summary>Picks a pair in the grid combo as the user does, which raises SelectedItemChanged.</summary>
        private static void ChoosePair(MainForm form, string pair)
        {
            ExtendedGridComboBox combo = ProgramFixture.Field<ExtendedGridComboBox>(form, "cboBeraterMandant");
            combo.SelectedItem = ((BindingSource)combo.DataSource).Cast<DataRowView>().Single(row => row["Berater"] + "/" + row["Mandant"] == pair);
            ProgramFixture.Handle(form, "cboBeraterMandant_SelectedIndexChanged", combo);
        }

        /// <summary>
        /// Each billing system lists its sample pairs less those the rights file refuses (LODAS
        /// 1001/2); a pair's billing status sets the months from January of the year before to the
        /// status month; a pair without one gets the error icon and no export.
        /// </summary>
        [Theory]
        [InlineData(0, "1234/1 2500/99999 4711/101 4711/102", "4711/101", "2500/99999")]
        [InlineData(1, "1234/5 3000/42 3300/77 4711/201", "4711/201", "3300/77")]
        public void PairsAndMonthsOfEachBillingSystem(int system, string pairs, string pairWithStatus, string pairWithoutStatus)
        {
            using (MainForm form = ShowMainForm())
            {
                ChooseSystem(form, system);
                ExtendedGridComboBox combo = ProgramFixture.Field<ExtendedGridComboBox>(form, "cboBeraterMandant");
                IEnumerable<string> listed = ((BindingSource)combo.DataSource).Cast<DataRowView>().Select(row => row["Berater"] + "/" + row["Mandant"]);
                Assert.Equal(pairs, String.Join(" ", listed.OrderBy(pair => pair, StringComparer.Ordinal)));

                DateTimePicker month = ProgramFixture.Field<DateTimePicker>(form, "dateAbrechnung");
                Button export = ProgramFixture.Field<Button>(form, "btnDateienErstellen");
                ErrorProvider error = ProgramFixture.Field<ErrorProvider>(form, "errorProviderAbrechnung");

                ChoosePair(form, pairWithStatus);
                Assert.Equal(new DateTime(2023, 1, 1), month.MinDate);
                Assert.Equal(new DateTime(2024, 2, 1), month.MaxDate);
                Assert.Equal(new DateTime(2024, 2, 1), month.Value);
                Assert.True(export.Enabled);
                Assert.Equal("", error.GetError(month));

                ChoosePair(form, pairWithoutStatus);
                Assert.False(export.Enabled);
                Assert.False(month.Enabled);
                Assert.NotEqual("", error.GetError(month));
            }
        }

        /// <summary>
        /// A LuG pair's billing status is read for the client number the pair list shows
        /// (Mandant_ZMSD_Nr), also where the client's MDT_Nr is another number.
        /// </summary>
        [Fact]
        public void LugBillingStatusOfTheListedClientNumber()
        {
            Common.LugDb.ExecuteStmt("UPDATE DATEV.k714 SET MDT_Nr = 7 WHERE Beraternr = 3000 AND Mandant_ZMSD_Nr = 42");
            try
            {
                using (MainForm form = ShowMainForm())
                {
                    ChooseSystem(form, 1);
                    ChoosePair(form, "3000/42");
                    Assert.Equal(new DateTime(2024, 2, 1), ProgramFixture.Field<DateTimePicker>(form, "dateAbrechnung").MaxDate);
                    Assert.True(ProgramFixture.Field<Button>(form, "btnDateienErstellen").Enabled);
                }
            }
            finally
            {
                Common.LugDb.ExecuteStmt("UPDATE DATEV.k714 SET MDT_Nr = 42 WHERE Beraternr = 3000 AND Mandant_ZMSD_Nr = 42");
            }
        }

        /// <summary>
        /// The folder chosen in the dialog is shown, saved in the user settings and shown again by
        /// the next window after the settings are read back from their file.
        /// </summary>
        [Fact]
        public void OutputFolderIsKept()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "velta-out-" + Guid.NewGuid().ToString("N"))).FullName;
            using (MainForm form = ShowMainForm())
            {
                GuiHelper.folderBrowserDialog1.SelectedPath = folder;
                // The folder dialog is modal: this timer answers it with OK from inside its loop.
                using (Timer accept = new Timer { Interval = 200 })
                {
                    accept.Tick += (sender, e) =>
                    {
                        foreach (Form open in Application.OpenForms.Cast<Form>().Where(open => open.Modal).ToList())
                        {
                            open.DialogResult = DialogResult.OK;
                        }
                    };
                    accept.Start();
                    ProgramFixture.Handle(form, "btnAusgabepfadWaehlen_Click");
                }
                Assert.Equal(folder, ProgramFixture.Field<TextBox>(form, "txtAusgabeverzeichnis").Text);
            }

            ProgramFixture.Settings.Reload();
            using (MainForm restarted = ShowMainForm())
            {
                Assert.Equal(folder, ProgramFixture.Field<TextBox>(restarted, "txtAusgabeverzeichnis").Text);
            }
            Directory.Delete(folder);
        }
    }
}
