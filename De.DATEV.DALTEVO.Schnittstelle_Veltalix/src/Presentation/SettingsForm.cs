/*
 * Dialog for choosing which wage types of one payroll system count for a given bnr/mnr pair: the
 * left list shows the available wage types and the right list the chosen ones. The constructor
 * binds the disabled system combo to a single entry. Its SelectedIndexChanged handler clears both
 * lists and fills them from the LODAS or Lohn und Gehalt data contexts, removing chosen entries
 * from the available side. Buttons and double-clicks move entries between the lists, and each move
 * re-sorts both lists by wage type number. Saving writes the right list under the combo's system
 * key, and closing stores the window size.
 */
namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Presentation
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Represents the <see cref="SettingsForm"/>.
    /// </summary>
    public sealed class SettingsForm : Form
    {
        /// <summary>
        /// Represents the form <see cref="Color"/> for the Torderel buttons and highlighting.
        /// </summary>
        private readonly Color torderelColor = Color.FromArgb(194, 229, 143);
        /// <summary>
        /// Passed unchanged to every read and write of wage types, so both lists always belong to
        /// the one bnr/mnr pair given at construction.
        /// </summary>
        private readonly int _bnr;
        private readonly int _mnr;
        private IContainer components;

        #region Initialization

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsForm"/> class with <paramref name="bnr"/>, <paramref name="mnr"/> and <paramref name="abrSystemIndex"/>.
        /// </summary>
        /// <param name="bnr">The Berater.</param>
        /// <param name="mnr">The Mandant.</param>
        /// <param name="abrSystemIndex">The index of abrSystemList, which should be displayed</param>
        /// <param name="beraterMandant">The text shown for Berater/Mandant.</param>
        public SettingsForm(int bnr, int mnr, int abrSystemIndex, string beraterMandant)
        {
            //
            // Diese Methode wird vom Windows Form-Designer benötigt.
            //
            this.InitializeComponent();

            //
            // Here we set the private vars _bnr and _mnr
            //

            this._bnr = bnr;
            this._mnr = mnr;

            // Double buffering paints the form off-screen first, which reduces flicker when the
            // owner-drawn lists repaint.
            DoubleBuffered = true;

            //
            // Here we set the datasource for the Abr. System Combobox to only show the current system
            //

            BindingSource bindingSource = new BindingSource();
            // The list holds at most one entry, so the combo can only show the system that was
            // asked for. It must not be empty, because setting SelectedIndex to 0 on an empty
            // combo throws ArgumentOutOfRangeException. Once the entry is selected,
            // cboAbrSystem_SelectedIndexChanged fills both list boxes.
            bindingSource.DataSource = this.BuildAbrSystemListOnlyForKey(abrSystemIndex);
            this.cboAbrSystem.DataSource = bindingSource;
            // Value becomes the shown text, and Key (0 for LODAS, 1 for Lohn und Gehalt) is what
            // the load and save switches test.
            this.cboAbrSystem.DisplayMember = "Value";
            this.cboAbrSystem.ValueMember = "Key";
            this.cboAbrSystem.SelectedIndex = 0;

            // The disabled combo only displays the caller's Berater/Mandant text; it is given no
            // items.
            this.cboBeraterMandant.Text = beraterMandant;
            //
            // Do last things...
            //
            this.listVerfuegbareLA.SelectionMode = SelectionMode.MultiExtended;
            // MultiExtended lets the user select several entries with Shift and Ctrl, which is why
            // every move handler loops over SelectedItems.
            this.listBerueckLA.SelectionMode = SelectionMode.MultiExtended;
        }

        /// <summary>
        /// Builds the abr system list.
        /// </summary>
        /// <returns></returns>
        private List<KeyValuePair<int, string>> BuildAbrSystemListOnlyForKey(int abrSystemKey)
        {
            // An entry is added only when its system is installed and its key equals abrSystemKey.
            // Example: abrSystemKey 1 with LugInstalled true yields the single pair (1, "Lohn und
            // Gehalt"). Key 1 without Lohn und Gehalt installed, or any key other than 0 or 1,
            // yields an empty list.
            Dictionary<int, string> abrDict = new Dictionary<int, string>();

            if (Common.LodasInstalled == true && abrSystemKey == 0)
            {
                abrDict.Add(0, "LODAS");
            }

            if (Common.LugInstalled == true && abrSystemKey == 1)
            {
                abrDict.Add(1, "Lohn und Gehalt");
            }

            // Copies the dictionary into a list of pairs, which is the form the BindingSource
            // receives.
            List<KeyValuePair<int, string>> abrSystemList = new List<KeyValuePair<int, string>>();
            foreach (KeyValuePair<int, string> item in abrDict)
            {
                abrSystemList.Add(new KeyValuePair<int, string>(item.Key, item.Value));
            }
            return abrSystemList;
        }

        #endregion Initialization

        #region Read Form Data From Database

        /// <summary>
        /// Every available LODAS wage type goes to the left list as "number - description", and
        /// every stored choice goes to the right list. A choice is removed from the left only if an
        /// identical pair is there, because Items.Contains compares KeyValuePair by both key and
        /// text: 100 with "100 - Gehalt" matches only a stored text of exactly "100 - Gehalt". An
        /// unmatched choice stays on the right and raises a warning. Both lists are sorted at the
        /// end.
        /// </summary>
        private void FillListboxesLodasFromDb()
        {
            //
            // Lodas
            //
            Data.LodasDataContext dc = new Data.LodasDataContext();
            Data.AppDataContext adc = new Data.AppDataContext();

            foreach (Data.AppDataSet.LohnartenRow item in dc.GetVerfuegbareLohnartenLodas(this._bnr, this._mnr).Rows)
            {
                // The display text joins number and description, e.g. 200 and "Urlaubsgeld" give
                // "200 - Urlaubsgeld".
                KeyValuePair<int, string> tempLohnart = new KeyValuePair<int, string>(item.Lohnart, item.Lohnart.ToString() + " - " + item.Bezeichnung);
                this.listVerfuegbareLA.Items.Add(tempLohnart);
            }

            foreach (Data.AppDataSet.LohnartenRow item in adc.GetGewaehlteLohnartenLodas(this._bnr, this._mnr))
            {
                // The stored description is used as it stands, without the number prefix that the
                // left list adds.
                KeyValuePair<int, string> lohnart = new KeyValuePair<int, string>(item.Lohnart, item.Bezeichnung);
                this.listBerueckLA.Items.Add(lohnart);

                if (this.listVerfuegbareLA.Items.Contains(lohnart))
                {
                    this.listVerfuegbareLA.Items.Remove(lohnart);
                }
                else
                {
                    // One warning box appears per unmatched choice, so several stale wage types
                    // produce several boxes in a row.
                    MessageBox.Show($"Die Lohnart '{item.Lohnart}' ist nichtmehr in den verfügbaren Lohnarten enthalten, bitte prüfen Sie die Eingaben in LODAS.", "Warnung", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            //
            // Sortings
            //
            this.SortiereLohnarten(this.listVerfuegbareLA);
            // Sorting runs after both fills, so the order coming from the database does not
            // matter; a repeated number in either list stops that list's sort (see
            // SortiereLohnarten).
            this.SortiereLohnarten(this.listBerueckLA);
        }

        /// <summary>
        /// This method fills listboxes from database.
        /// Including resortings after each fill!
        /// </summary>
        private void FillListboxesLugFromDb()
        {
            //
            // Lohn und Gehalt
            //
            Data.LugDataContext dc = new Data.LugDataContext();

            foreach (Data.AppDataSet.LohnartenRow item in dc.GetVerfuegbareLohnartenLug(this._bnr, this._mnr).Rows)
            {
                KeyValuePair<int, string> tempLohnart = new KeyValuePair<int, string>(item.Lohnart, item.Lohnart.ToString() + " - " + item.Bezeichnung);
                this.listVerfuegbareLA.Items.Add(tempLohnart);
            }

            Data.AppDataContext adc = new Data.AppDataContext();
            // Matching works as in the LODAS fill: a choice leaves the left list only if both its
            // number and its text equal an available entry.
            foreach (Data.AppDataSet.LohnartenRow item in adc.GetGewaehlteLohnartenLuG(this._bnr, this._mnr).Rows)
            {
                KeyValuePair<int, string> lohnart = new KeyValuePair<int, string>(item.Lohnart, item.Bezeichnung);
                this.listBerueckLA.Items.Add(lohnart);

                if (this.listVerfuegbareLA.Items.Contains(lohnart))
                {
                    this.listVerfuegbareLA.Items.Remove(lohnart);
                }
                else
                {
                    MessageBox.Show($"Die Lohnart '{item.Lohnart}' ist nichtmehr in den verfügbaren Lohnarten enthalten, bitte prüfen Sie die Eingaben in Lohn und Gehalt.", "Warnung", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            //
            // Sortings
            //
            this.SortiereLohnarten(this.listVerfuegbareLA);
            this.SortiereLohnarten(this.listBerueckLA);
        }

        #endregion Read Form Data From Database

        #region Write Form Data To Database

        /// <summary>
        /// This method saves the current listbox items to the database.
        /// </summary>
        private bool SaveBerueckLaListToDb()
        {
            // Snapshot of the right list in its current order, which is sorted by number after
            // every move; only this list is saved, never the left one.
            List<KeyValuePair<int, string>> berueckLaList = new List<KeyValuePair<int, string>>();

            foreach (KeyValuePair<int, string> item in this.listBerueckLA.Items)
            {
                berueckLaList.Add(item);
            }

            Data.AppDataContext adc = new Data.AppDataContext();
            // Unboxing SelectedItem relies on the combo having an item selected, which the
            // constructor ensures by selecting index 0.
            var selectedItem = (KeyValuePair<int, string>)cboAbrSystem.SelectedItem;
            // Key 0 writes the LODAS choices and key 1 the Lohn und Gehalt choices. Any other key
            // shows an error and returns false, so btnSpeichernSchliessen_Click keeps the form
            // open.
            switch (selectedItem.Key)
            {
                case 0: // LODAS
                    adc.WriteLohnartToGewaehlteLohnartenLodas(berueckLaList, this._bnr, this._mnr);
                    break;

                case 1: // Lohn und Gehalt
                    adc.WriteLohnartToGewaehlteLohnartenLuG(berueckLaList, this._bnr, this._mnr);
                    break;

                default:
                    MessageBox.Show("Abrechnungssystem konnte nicht ermittelt werden.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
            }

            return true;
        }

        /// <summary>
        /// This method sorts the listboxes content by wage type number.
        /// </summary>
        /// <param name="listbox"></param>
        private void SortiereLohnarten(ListBox listbox)
        {
            // Keys are the wage type numbers; the dictionary both detects repeated numbers and
            // carries the texts into the new order.
            Dictionary<int, string> lohnartenNichtDoppelt = new Dictionary<int, string>();
            foreach (KeyValuePair<int, string> item in listbox.Items)
            {
                // A repeated number, even with different text, logs an error and aborts the sort.
                // The list is left exactly as it was, since nothing has been cleared yet.
                if (lohnartenNichtDoppelt.ContainsKey(item.Key))
                {
                    Torderel.DALTEVO.Framework.Utils.LoggingService.Log(Torderel.DALTEVO.Framework.Utils.LogLevelEnum.Error, "Sortierung der Lohnarten in Listbox '" + listbox.Name + "' fehlgeschlagen, da eine Lohnart doppelt vorkommt.");
                    return;
                }

                lohnartenNichtDoppelt.Add(item.Key, item.Value);
            }

            // Clearing happens only after the duplicate check has passed, so no entry is lost
            // here.
            listbox.Items.Clear();

            // Rebuilds the list in ascending key order, e.g. keys 300, 100, 200 come back as 100,
            // 200, 300.
            foreach (KeyValuePair<int, string> item in lohnartenNichtDoppelt.OrderBy(key => key.Key).ToDictionary(keyItem => keyItem.Key, valueItem => valueItem.Value))
            {
                listbox.Items.Add(new KeyValuePair<int, string>(item.Key, item.Value));
            }
        }

        #endregion Write Form Data To Database

        #region Button Handling

        /// <summary>
        /// Handles the Click event of the btnUebernehmen control. Saves the selected wage types.
        /// </summary>
        private void btnUebernehmen_Click(object sender, EventArgs e)
        {
            // The boolean result is ignored and the form stays open either way; a failure shows up
            // only through the save's own message box or through the exception caught below.
            try
            {
                this.SaveBerueckLaListToDb();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Handles the Click event of the btnSpeichernSchliessen control. Saves the selected wage types and then closes the form.
        /// </summary>
        private void btnSpeichernSchliessen_Click(object sender, EventArgs e)
        {
            try
            {
                // Closes only on a successful save; an exception or an unknown system key keeps
                // the dialog open with the entries unchanged.
                if (this.SaveBerueckLaListToDb() == true)
                {
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Handles the Click event of the btnAbbrechen control. Simply closes the form.
        /// </summary>
        private void btnAbbrechen_Click(object sender, EventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Handles the Click event of the btnEinzelLR control.
        /// Moves the selected item of the left listbox to the right listbox.
        /// Removes the selected item from the left listbox.
        /// Sorts both lists.
        /// </summary>
        private void btnEinzelLR_Click(object sender, EventArgs e)
        {
            // Entries are added before any removal, while SelectedItems still lists every selected
            // entry, so each of them reaches the right list.
            foreach (var item in this.listVerfuegbareLA.SelectedItems)
            {
                this.listBerueckLA.Items.Add(item);
            }

            // Removing one item may clear the others' selection (Mono), so remove a copy of the selection.
            foreach (var item in this.listVerfuegbareLA.SelectedItems.Cast<object>().ToList())
            {
                this.listVerfuegbareLA.Items.Remove(item);
            }

            // Sorting both lists puts moved entries into number order; if a moved number is
            // already present on the right, that list stays unsorted.
            this.SortiereLohnarten(this.listVerfuegbareLA);
            this.SortiereLohnarten(this.listBerueckLA);
        }

        /// <summary>
        /// Handles the Click event of the btnEinzelRL control.
        /// Moves the selected item of the right listbox to the left listbox.
        /// Removes the selected item from the right listbox.
        /// Sorts both lists.
        /// </summary>
        private void btnEinzelRL_Click(object sender, EventArgs e)
        {
            foreach (var item in this.listBerueckLA.SelectedItems)
            {
                this.listVerfuegbareLA.Items.Add(item);
            }

            foreach (var item in this.listBerueckLA.SelectedItems.Cast<object>().ToList())
            {
                this.listBerueckLA.Items.Remove(item);
            }

            this.SortiereLohnarten(this.listVerfuegbareLA);
            this.SortiereLohnarten(this.listBerueckLA);
        }

        /// <summary>
        /// Handles the Click event of the btnAlleLR control.
        /// Moves all items from the left listbox to the right listbox.
        /// Removes all items from the left listbox.
        /// Sorts both lists.
        /// </summary>
        private void btnAlleLR_Click(object sender, EventArgs e)
        {
            // Copies all entries first, while Items is not being changed, and only then empties
            // the left list.
            foreach (var item in this.listVerfuegbareLA.Items)
            {
                this.listBerueckLA.Items.Add(item);
            }

            // Removes the first entry repeatedly until none is left.
            while (this.listVerfuegbareLA.Items.Count > 0)
            {
                this.listVerfuegbareLA.Items.Remove(this.listVerfuegbareLA.Items[0]);
            }

            this.SortiereLohnarten(this.listVerfuegbareLA);
            this.SortiereLohnarten(this.listBerueckLA);
        }

        /// <summary>
        /// Handles the Click event of the btnAlleRL control.
        /// Moves all items from the right listbox to the left listbox.
        /// Removes all items from the right listbox.
        /// Sorts both lists.
        /// </summary>
        private void btnAlleRL_Click(object sender, EventArgs e)
        {
            // Mirrors btnAlleLR_Click, moving every entry from the right list to the left one.
            foreach (var item in this.listBerueckLA.Items)
            {
                this.listVerfuegbareLA.Items.Add(item);
            }

            while (this.listBerueckLA.Items.Count > 0)
            {
                this.listBerueckLA.Items.Remove(this.listBerueckLA.Items[0]);
            }

            this.SortiereLohnarten(this.listVerfuegbareLA);
            this.SortiereLohnarten(this.listBerueckLA);
        }

        #endregion Button Handling

        #region Combobox Handling

        /// <summary>
        /// Handles the SelectedIndexChanged event of the cboAbrSystem control. Changes the Listboxes depending on the selected Abr. system.
        /// </summary>
        private void cboAbrSystem_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Binding the combo can report the same index more than once: each fill starts empty.
            this.listVerfuegbareLA.Items.Clear();
            this.listBerueckLA.Items.Clear();
            // The selected key decides which data context fills the lists; any other key shows an
            // error and leaves both lists empty.
            var selectedItem = (KeyValuePair<int, string>)cboAbrSystem.SelectedItem;
            switch (selectedItem.Key)
            {
                case 0: // LODAS
                    this.FillListboxesLodasFromDb();
                    break;

                case 1: // Lohn und Gehalt
                    this.FillListboxesLugFromDb();
                    break;

                default:
                    MessageBox.Show("Abrechnungssystem konnte nicht ermittelt werden.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
            }
        }

        #endregion Combobox Handling

        #region Listbox Handling

        /// <summary>
        /// Doubleclick moves the selected item of the left listbox to the right listbox.
        /// Doubleclick removes the selected item from the left listbox.
        /// Sorts both lists.
        /// </summary>
        private void listVerfuegbareLA_DoubleClick(object sender, EventArgs e)
        {
            //
            //  Move selected item from left listbox the right listbox
            //  Remove from left listbox and sort lists
            //
            foreach (var item in this.listVerfuegbareLA.SelectedItems)
            {
                // A double-click does the same move as btnEinzelLR_Click, for every selected entry
                // and not only the one clicked.
                this.listBerueckLA.Items.Add(item);
            }

            foreach (var item in this.listVerfuegbareLA.SelectedItems.Cast<object>().ToList())
            {
                this.listVerfuegbareLA.Items.Remove(item);
            }

            this.SortiereLohnarten(this.listVerfuegbareLA);
            this.SortiereLohnarten(this.listBerueckLA);
        }

        /// <summary>
        /// Doubleclick moves the selected item of the right listbox to the left listbox.
        /// Doubleclick removes the selected item from the right listbox.
        /// Sorts both lists.
        /// </summary>
        private void listBerueckLA_DoubleClick(object sender, EventArgs e)
        {
            //
            // Move selected item from right listbox the left listbox
            // Remove from right listbox and sort lists
            //
            foreach (var item in this.listBerueckLA.SelectedItems)
            {
                // A double-click does the same move as btnEinzelRL_Click, for every selected
                // entry.
                this.listVerfuegbareLA.Items.Add(item);
            }

            foreach (var item in this.listBerueckLA.SelectedItems.Cast<object>().ToList())
            {
                this.listBerueckLA.Items.Remove(item);
            }

            this.SortiereLohnarten(this.listVerfuegbareLA);
            this.SortiereLohnarten(this.listBerueckLA);
        }

        /// <summary>
        /// Handles the DrawItem event of the listVerfuegbareLA control. Draws selected items with the highlight color.
        /// </summary>
        private void listVerfuegbareLA_DrawItem(object sender, DrawItemEventArgs e)
        {
            try
            {
                e.DrawBackground();
                Graphics g = e.Graphics;
                // Selected entries are filled with torderelColor and all others with the list's
                // own back color; the using block disposes the brush after each item.
                using (System.Drawing.Brush backgroundBrush = ((e.State & DrawItemState.Selected) == DrawItemState.Selected) ? new SolidBrush(torderelColor) : new SolidBrush(e.BackColor))
                    g.FillRectangle(backgroundBrush, e.Bounds);

                // Only the pair's Value is drawn, in black whether or not the entry is selected.
                // The empty catch below swallows any failure, such as an index outside Items, so
                // an error while painting does not leave the handler.
                e.Graphics.DrawString(((KeyValuePair<int, string>)this.listVerfuegbareLA.Items[e.Index]).Value, e.Font, Brushes.Black, e.Bounds, StringFormat.GenericDefault);
                e.DrawFocusRectangle();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles the DrawItem event of the listBerueckLA control. Draws selected items with the highlight color.
        /// </summary>
        private void listBerueckLA_DrawItem(object sender, DrawItemEventArgs e)
        {
            try
            {
                e.DrawBackground();
                Graphics g = e.Graphics;
                using (System.Drawing.Brush backgroundBrush = ((e.State & DrawItemState.Selected) == DrawItemState.Selected) ? new SolidBrush(torderelColor) : new SolidBrush(e.BackColor))
                    g.FillRectangle(backgroundBrush, e.Bounds);

                // Draws exactly as the left list does, reading the entry from listBerueckLA.
                e.Graphics.DrawString(((KeyValuePair<int, string>)this.listBerueckLA.Items[e.Index]).Value, e.Font, Brushes.Black, e.Bounds, StringFormat.GenericDefault);
                e.DrawFocusRectangle();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles the MeasureItem event of the listVerfuegbareLA control.
        /// </summary>
        private void listVerfuegbareLA_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            // With OwnerDrawVariable each item is measured separately; using the font height gives
            // every row the height of one text line.
            e.ItemHeight = this.listVerfuegbareLA.Font.Height;
        }

        /// <summary>
        /// Handles the MeasureItem event of the listBerueckLA control.
        /// </summary>
        private void listBerueckLA_MeasureItem(object sender, MeasureItemEventArgs e)
        {
            e.ItemHeight = this.listBerueckLA.Font.Height;
        }

        #endregion Listbox Handling

        private void SettingsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A wait cursor is shown while the size is written to the settings.
            this.Cursor = Cursors.WaitCursor;
            // Height and Width are stored on every close, Abbrechen included, and Save keeps them
            // beyond this process.
            Properties.Settings.Default.SettingsWindowHeight = this.Height;
            Properties.Settings.Default.SettingsWindowWidth = this.Width;
            Properties.Settings.Default.Save();
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose call, not from a
            // finalizer.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A 15-column, 17-row table holds all controls. Both combos are created disabled, so they
        /// only display values. Both lists are owner-drawn with variable item height, and their
        /// DrawItem, MeasureItem and DoubleClick handlers are attached here.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SettingsForm));
            this.tlpSettings = new TableLayoutPanel();
            this.label1 = new Label();
            this.label2 = new Label();
            this.listVerfuegbareLA = new ListBox();
            this.listBerueckLA = new ListBox();
            this.btnEinzelLR = new Button();
            this.btnEinzelRL = new Button();
            this.btnAlleLR = new Button();
            this.btnAlleRL = new Button();
            this.cboAbrSystem = new ComboBox();
            this.btnAbbrechen = new Button();
            this.label4 = new Label();
            this.cboBeraterMandant = new ComboBox();
            this.btnSpeichernSchliessen = new Button();
            this.label3 = new Label();
            this.tlpSettings.SuspendLayout();
            this.SuspendLayout();
            //
            // tlpSettings
            //
            this.tlpSettings.AutoSize = true;
            this.tlpSettings.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tlpSettings.ColumnCount = 15;
            this.tlpSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10F));
            this.tlpSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
            this.tlpSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 48F));
            this.tlpSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 5F));
            this.tlpSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
            this.tlpSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tlpSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 5F));
            this.tlpSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 46F));
            this.tlpSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 5F));
            this.tlpSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            this.tlpSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
            this.tlpSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 5F));
            this.tlpSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 48F));
            this.tlpSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 50F));
            this.tlpSettings.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 10F));
            this.tlpSettings.Controls.Add(this.label1, 1, 1);
            this.tlpSettings.Controls.Add(this.label2, 1, 4);
            this.tlpSettings.Controls.Add(this.listVerfuegbareLA, 1, 6);
            this.tlpSettings.Controls.Add(this.listBerueckLA, 9, 6);
            this.tlpSettings.Controls.Add(this.btnEinzelLR, 7, 6);
            this.tlpSettings.Controls.Add(this.btnEinzelRL, 7, 8);
            this.tlpSettings.Controls.Add(this.btnAlleLR, 7, 10);
            this.tlpSettings.Controls.Add(this.btnAlleRL, 7, 12);
            this.tlpSettings.Controls.Add(this.cboAbrSystem, 3, 1);
            this.tlpSettings.Controls.Add(this.btnAbbrechen, 12, 15);
            this.tlpSettings.Controls.Add(this.label4, 1, 2);
            this.tlpSettings.Controls.Add(this.cboBeraterMandant, 3, 2);
            this.tlpSettings.Controls.Add(this.btnSpeichernSchliessen, 9, 15);
            this.tlpSettings.Controls.Add(this.label3, 9, 4);
            this.tlpSettings.Dock = DockStyle.Fill;
            this.tlpSettings.Location = new Point(0, 0);
            this.tlpSettings.Name = "tlpSettings";
            this.tlpSettings.RowCount = 17;
            this.tlpSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
            this.tlpSettings.RowStyles.Add(new RowStyle());
            this.tlpSettings.RowStyles.Add(new RowStyle());
            this.tlpSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tlpSettings.RowStyles.Add(new RowStyle());
            this.tlpSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
            this.tlpSettings.RowStyles.Add(new RowStyle());
            this.tlpSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
            this.tlpSettings.RowStyles.Add(new RowStyle());
            this.tlpSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
            this.tlpSettings.RowStyles.Add(new RowStyle());
            this.tlpSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 5F));
            this.tlpSettings.RowStyles.Add(new RowStyle());
            this.tlpSettings.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tlpSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tlpSettings.RowStyles.Add(new RowStyle());
            this.tlpSettings.RowStyles.Add(new RowStyle(SizeType.Absolute, 10F));
            this.tlpSettings.Size = new Size(454, 452);
            this.tlpSettings.TabIndex = 0;
            //
            // label1
            //
            this.label1.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.label1.AutoSize = true;
            this.tlpSettings.SetColumnSpan(this.label1, 2);
            this.label1.Location = new Point(13, 17);
            this.label1.Margin = new Padding(3);
            this.label1.Name = "label1";
            this.label1.Size = new Size(92, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Abrechnung über:";
            //
            // label2
            //
            this.label2.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.label2.AutoSize = true;
            this.tlpSettings.SetColumnSpan(this.label2, 4);
            this.label2.Location = new Point(13, 87);
            this.label2.Margin = new Padding(3);
            this.label2.Name = "label2";
            this.label2.Size = new Size(147, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "verfügbare Lohnarten:";
            //
            // listVerfuegbareLA
            //
            this.tlpSettings.SetColumnSpan(this.listVerfuegbareLA, 5);
            this.listVerfuegbareLA.Dock = DockStyle.Fill;
            this.listVerfuegbareLA.DrawMode = DrawMode.OwnerDrawVariable;
            this.listVerfuegbareLA.FormattingEnabled = true;
            this.listVerfuegbareLA.Location = new Point(13, 111);
            this.listVerfuegbareLA.MinimumSize = new Size(149, 228);
            this.listVerfuegbareLA.Name = "listVerfuegbareLA";
            this.tlpSettings.SetRowSpan(this.listVerfuegbareLA, 8);
            this.listVerfuegbareLA.Size = new Size(183, 278);
            this.listVerfuegbareLA.TabIndex = 3;
            this.listVerfuegbareLA.DrawItem += new DrawItemEventHandler(this.listVerfuegbareLA_DrawItem);
            this.listVerfuegbareLA.MeasureItem += new MeasureItemEventHandler(this.listVerfuegbareLA_MeasureItem);
            this.listVerfuegbareLA.DoubleClick += new EventHandler(this.listVerfuegbareLA_DoubleClick);
            //
            // listBerueckLA
            //
            this.tlpSettings.SetColumnSpan(this.listBerueckLA, 5);
            this.listBerueckLA.Dock = DockStyle.Fill;
            this.listBerueckLA.DrawMode = DrawMode.OwnerDrawVariable;
            this.listBerueckLA.FormattingEnabled = true;
            this.listBerueckLA.Location = new Point(258, 111);
            this.listBerueckLA.MinimumSize = new Size(149, 228);
            this.listBerueckLA.Name = "listBerueckLA";
            this.tlpSettings.SetRowSpan(this.listBerueckLA, 8);
            this.listBerueckLA.Size = new Size(183, 278);
            this.listBerueckLA.TabIndex = 9;
            this.listBerueckLA.DrawItem += new DrawItemEventHandler(this.listBerueckLA_DrawItem);
            this.listBerueckLA.MeasureItem += new MeasureItemEventHandler(this.listBerueckLA_MeasureItem);
            this.listBerueckLA.DoubleClick += new EventHandler(this.listBerueckLA_DoubleClick);
            //
            // btnEinzelLR
            //
            this.btnEinzelLR.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right))));
            this.btnEinzelLR.Image = global::De.DATEV.DALTEVO.Schnittstelle_Veltalix.Properties.Resources.FI_Verschieben_nach_rechts_16x16;
            this.btnEinzelLR.Location = new Point(207, 111);
            this.btnEinzelLR.Name = "btnEinzelLR";
            this.btnEinzelLR.Size = new Size(40, 23);
            this.btnEinzelLR.TabIndex = 4;
            this.btnEinzelLR.UseVisualStyleBackColor = true;
            this.btnEinzelLR.Click += new EventHandler(this.btnEinzelLR_Click);
            //
            // btnEinzelRL
            //
            this.btnEinzelRL.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right))));
            this.btnEinzelRL.Image = global::De.DATEV.DALTEVO.Schnittstelle_Veltalix.Properties.Resources.FI_Verschieben_nach_links_16x16;
            this.btnEinzelRL.Location = new Point(207, 145);
            this.btnEinzelRL.Name = "btnEinzelRL";
            this.btnEinzelRL.Size = new Size(40, 23);
            this.btnEinzelRL.TabIndex = 5;
            this.btnEinzelRL.UseVisualStyleBackColor = true;
            this.btnEinzelRL.Click += new EventHandler(this.btnEinzelRL_Click);
            //
            // btnAlleLR
            //
            this.btnAlleLR.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right))));
            this.btnAlleLR.Image = global::De.DATEV.DALTEVO.Schnittstelle_Veltalix.Properties.Resources.FI_Alle_verschieben_nach_rechts_16x16;
            this.btnAlleLR.Location = new Point(207, 179);
            this.btnAlleLR.Name = "btnAlleLR";
            this.btnAlleLR.Size = new Size(40, 23);
            this.btnAlleLR.TabIndex = 6;
            this.btnAlleLR.UseVisualStyleBackColor = true;
            this.btnAlleLR.Click += new EventHandler(this.btnAlleLR_Click);
            //
            // btnAlleRL
            //
            this.btnAlleRL.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right))));
            this.btnAlleRL.Image = global::De.DATEV.DALTEVO.Schnittstelle_Veltalix.Properties.Resources.FI_Alle_verschieben_nach_links_16x16;
            this.btnAlleRL.Location = new Point(207, 213);
            this.btnAlleRL.Name = "btnAlleRL";
            this.btnAlleRL.Size = new Size(40, 23);
            this.btnAlleRL.TabIndex = 7;
            this.btnAlleRL.UseVisualStyleBackColor = true;
            this.btnAlleRL.Click += new EventHandler(this.btnAlleRL_Click);
            //
            // cboAbrSystem
            //
            this.tlpSettings.SetColumnSpan(this.cboAbrSystem, 8);
            this.cboAbrSystem.Dock = DockStyle.Fill;
            this.cboAbrSystem.Enabled = false;
            this.cboAbrSystem.FormattingEnabled = true;
            this.cboAbrSystem.Location = new Point(116, 13);
            this.cboAbrSystem.Margin = new Padding(8, 3, 3, 3);
            this.cboAbrSystem.Name = "cboAbrSystem";
            this.cboAbrSystem.Size = new Size(222, 21);
            this.cboAbrSystem.TabIndex = 1;
            this.cboAbrSystem.SelectedIndexChanged += new EventHandler(this.cboAbrSystem_SelectedIndexChanged);
            //
            // btnAbbrechen
            //
            this.tlpSettings.SetColumnSpan(this.btnAbbrechen, 2);
            this.btnAbbrechen.Dock = DockStyle.Fill;
            this.btnAbbrechen.ImageAlign = ContentAlignment.MiddleLeft;
            this.btnAbbrechen.Location = new Point(349, 415);
            this.btnAbbrechen.Name = "btnAbbrechen";
            this.btnAbbrechen.Size = new Size(92, 24);
            this.btnAbbrechen.TabIndex = 12;
            this.btnAbbrechen.Text = "Abbrechen";
            this.btnAbbrechen.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnAbbrechen.UseVisualStyleBackColor = true;
            this.btnAbbrechen.Click += new EventHandler(this.btnAbbrechen_Click);
            //
            // label4
            //
            this.label4.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.label4.AutoSize = true;
            this.tlpSettings.SetColumnSpan(this.label4, 2);
            this.label4.Location = new Point(13, 44);
            this.label4.Margin = new Padding(3);
            this.label4.Name = "label4";
            this.label4.Size = new Size(92, 13);
            this.label4.TabIndex = 13;
            this.label4.Text = "Berater/Mandant:";
            //
            // cboBeraterMandant
            //
            this.cboBeraterMandant.BackColor = SystemColors.Window;
            this.tlpSettings.SetColumnSpan(this.cboBeraterMandant, 10);
            this.cboBeraterMandant.Dock = DockStyle.Fill;
            this.cboBeraterMandant.Enabled = false;
            this.cboBeraterMandant.FormattingEnabled = true;
            this.cboBeraterMandant.Location = new Point(116, 40);
            this.cboBeraterMandant.Margin = new Padding(8, 3, 3, 3);
            this.cboBeraterMandant.Name = "cboBeraterMandant";
            this.cboBeraterMandant.Size = new Size(275, 21);
            this.cboBeraterMandant.TabIndex = 14;
            //
            // btnSpeichernSchliessen
            //
            this.btnSpeichernSchliessen.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.tlpSettings.SetColumnSpan(this.btnSpeichernSchliessen, 2);
            this.btnSpeichernSchliessen.ImageAlign = ContentAlignment.MiddleLeft;
            this.btnSpeichernSchliessen.Location = new Point(258, 415);
            this.btnSpeichernSchliessen.Name = "btnSpeichernSchliessen";
            this.btnSpeichernSchliessen.Size = new Size(80, 24);
            this.btnSpeichernSchliessen.TabIndex = 11;
            this.btnSpeichernSchliessen.Text = "OK";
            this.btnSpeichernSchliessen.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btnSpeichernSchliessen.UseVisualStyleBackColor = true;
            this.btnSpeichernSchliessen.Click += new EventHandler(this.btnSpeichernSchliessen_Click);
            //
            // label3
            //
            this.label3.Anchor = ((AnchorStyles)((AnchorStyles.Left | AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.tlpSettings.SetColumnSpan(this.label3, 4);
            this.label3.Location = new Point(258, 87);
            this.label3.Margin = new Padding(3);
            this.label3.Name = "label3";
            this.label3.Size = new Size(133, 13);
            this.label3.TabIndex = 8;
            this.label3.Text = "berücksichtigte Lohnarten:";
            //
            // SettingsForm
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(454, 452);
            this.Controls.Add(this.tlpSettings);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new Size(470, 490);
            this.Name = "SettingsForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Konfiguration Lohnarten";
            this.FormClosing += new FormClosingEventHandler(this.SettingsForm_FormClosing);
            this.tlpSettings.ResumeLayout(false);
            this.tlpSettings.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private TableLayoutPanel tlpSettings;
        private Label label3;
        private Label label1;
        private ComboBox cboAbrSystem;
        private Label label2;
        /// <summary>
        /// Items in both lists are KeyValuePair&lt;int, string&gt; with the wage type number as key
        /// and the display text as value; the draw, sort and save code casts them back to that
        /// type.
        /// </summary>
        private ListBox listVerfuegbareLA;
        private ListBox listBerueckLA;
        private Button btnEinzelLR;
        private Button btnEinzelRL;
        private Button btnAlleLR;
        private Button btnAlleRL;
        private Button btnSpeichernSchliessen;
        private Button btnAbbrechen;
        private Label label4;
        private ComboBox cboBeraterMandant;
    }
}
