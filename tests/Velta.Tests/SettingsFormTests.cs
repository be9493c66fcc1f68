/*
 * Tests the wage-type settings dialog and the choice it stores, on the program that the shared
 * "Program" fixture starts once. Listed reads a dialog's private ListBox and joins the keys of its
 * items with spaces. Stored reads the chosen wage types for a pair back through AppDataContext and
 * sorts them, so the order in which rows are stored does not matter. The theory moves wage types,
 * saves, cancels and reopens the dialog. The fact writes choices straight through the data context
 * and reads them back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Data;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Presentation;
using Xunit;

namespace Velta.Tests
{
    /// <summary>
    /// All tests in the "Program" collection share one ProgramFixture and run one after another, so
    /// the database a test writes is still there for later tests. The pairs used here (4711/102,
    /// 1234/5, 1/1, 1/2) do not overlap.
    /// </summary>
    [Collection("Program")]
    public class SettingsFormTests
    {
        private static string Listed(SettingsForm dialog, string list)
        {
            // Each item is cast to KeyValuePair<int, string> and only its key is kept, e.g. "1000
            // 2000".
            return string.Join(" ", ProgramFixture.Field<ListBox>(dialog, list).Items.Cast<KeyValuePair<int, string>>().Select(item => item.Key));
        }

        private static string Stored(int system, int bnr, int mnr)
        {
            AppDataContext context = new AppDataContext();
            // System 0 reads the LODAS choice; any other value reads the LuG choice.
            var rows = system == 0 ? context.GetGewaehlteLohnartenLodas(bnr, mnr) : context.GetGewaehlteLohnartenLuG(bnr, mnr);
            return string.Join(" ", rows.Select(row => row.Lohnart).OrderBy(lohnart => lohnart));
        }

        /// <summary>
        /// Two wage types moved together to the chosen list leave the available list; saved, they
        /// are chosen when the dialog opens again, and the database holds exactly those; a move
        /// left with Abbrechen is not kept.
        /// </summary>
        [Theory]
        [InlineData(0, 4711, 102, "1000 2000 3100 4200")]
        [InlineData(1, 1234, 5, "1000 1100 2000 4200")]
        public void ChosenWageTypesAreSavedAndReloaded(int system, int bnr, int mnr, string available)
        {
            using (SettingsForm dialog = new SettingsForm(bnr, mnr, system, bnr + " / " + mnr))
            {
                // The InlineData string is the full available list at first open; its positions
                // are used below.
                Assert.Equal(available, Listed(dialog, "listVerfuegbareLA"));
                ListBox left = ProgramFixture.Field<ListBox>(dialog, "listVerfuegbareLA");
                // With "1000 2000 3100 4200", indexes 1 and 3 select 2000 and 4200, so one button
                // click moves two items at once.
                left.SetSelected(1, true);
                left.SetSelected(3, true);
                ProgramFixture.Handle(dialog, "btnEinzelLR_Click");
                // The items at positions 0 and 2 stay behind, e.g. "1000 3100".
                Assert.Equal(string.Join(" ", available.Split(' ')[0], available.Split(' ')[2]), Listed(dialog, "listVerfuegbareLA"));
                ProgramFixture.Handle(dialog, "btnSpeichernSchliessen_Click");
            }
            // The moved items at positions 1 and 3: "2000 4200" for the LODAS row, "1100 4200" for
            // the LuG row.
            string chosen = string.Join(" ", available.Split(' ')[1], available.Split(' ')[3]);
            Assert.Equal(chosen, Stored(system, bnr, mnr));

            using (SettingsForm dialog = new SettingsForm(bnr, mnr, system, bnr + " / " + mnr))
            {
                Assert.Equal(chosen, Listed(dialog, "listBerueckLA"));
                // Every wage type is moved to the chosen list and the dialog is left with
                // Abbrechen, so the next dialog must still show only the saved pair.
                ProgramFixture.Handle(dialog, "btnAlleLR_Click");
                ProgramFixture.Handle(dialog, "btnAbbrechen_Click");
            }
            using (SettingsForm dialog = new SettingsForm(bnr, mnr, system, bnr + " / " + mnr))
            {
                Assert.Equal(chosen, Listed(dialog, "listBerueckLA"));
            }
        }

        /// <summary>
        /// Saving a pair's choice replaces the old one as a whole and leaves other pairs alone.
        /// </summary>
        [Fact]
        public void SavingReplacesTheWholeChoice()
        {
            AppDataContext context = new AppDataContext();
            // Pair 1/2 gets its own choice first, so the test can show that rewriting pair 1/1
            // leaves it alone.
            context.WriteLohnartToGewaehlteLohnartenLodas(new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(1, "a") }, 1, 2);
            context.WriteLohnartToGewaehlteLohnartenLodas(new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(100, "a"), new KeyValuePair<int, string>(300, "c") }, 1, 1);
            // The second write for pair 1/1 drops 300 and adds 200; only the key is checked, not
            // the text.
            context.WriteLohnartToGewaehlteLohnartenLodas(new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(100, "a"), new KeyValuePair<int, string>(200, "b") }, 1, 1);

            Assert.Equal("100 200", Stored(0, 1, 1));
            Assert.Equal("1", Stored(0, 1, 2));
        }
    }
}
