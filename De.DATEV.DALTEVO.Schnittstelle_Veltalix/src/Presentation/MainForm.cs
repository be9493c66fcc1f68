/*
 * Drives one export run from a single form: the user picks a billing system, a consultant/client
 * pair and a month, and a click produces an Excel upload file plus a protocol. The two systems
 * take different paths. Key 1 imports, generates and exports synchronously inside the click
 * handler. Key 0 starts a worker thread that issues a data-centre request; generation and export
 * then happen in OnRzQueryComplete, which the RzCallManager reaches through a SyncBridgeControl.
 * The selected numbers (_bnr, _mnr), the target path and the running flag are fields, so the click
 * handler must set them before the asynchronous completion reads them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using De.Torderel.DALTEVO.Framework.Utils;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Business;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Data;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper.Rz;
using Datev.Framework.Windows.Controls;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Presentation
{
   public partial class MainForm : Form
   {
      // utility- and helper classes
      private RzCallManager _rzCallManager;
      /// <summary>
      /// True from the moment a data-centre request is started until its completion is handled.
      /// OnRzQueryComplete uses it to run only once, and MainForm_FormClosing uses it to warn
      /// before quitting.
      /// </summary>
      private bool _rzRunning = false;
      /// <summary>
      /// Worker that runs the importer's FillDbFromRzData. The completion handler checks IsAlive,
      /// so it must be assigned before any completion can arrive.
      /// </summary>
      private Thread _rzCallThread;
      /// <summary>
      /// Set in btnDateienErstellen_Click before either path starts. The asynchronous completion
      /// handler reads it later as the target of both the protocol and the Excel file.
      /// </summary>
      private String _outputFilePath;
      /// <summary>
      /// Minimum and maximum bound the value drawn by picProgress_Paint; values passed to
      /// SetProgressPictureText are meant to lie in 0..100.
      /// </summary>
      private readonly Int32 _progressMinimum = 0;
      private readonly Int32 _progressMaximum = 100;
      private Int32 _progressValue;
      /// <summary>
      /// -1 for both numbers means no consultant/client has been taken from the combo yet.
      /// SetAbrechnungsstandOnDateTimePicker does nothing while either is still -1.
      /// </summary>
      private Int32 _bnr = -1;
      private Int32 _mnr = -1;
      /// <summary>
      /// Light green highlight shared by the progress fill, the owner-drawn combo selection and the
      /// grid combo selection.
      /// </summary>
      private readonly Color datevColor = Color.FromArgb(194, 229, 143);

      /// <summary>
      /// Builds the designer controls, then wires the data-centre callbacks, restores the saved
      /// output folder and keeps the month picker disabled until a billing status has been read.
      /// </summary>
      public MainForm()
      {
         InitializeComponent();
         // The output text box is read-only, so a folder reaches it only through this
         // drag-and-drop helper or the folder dialog.
         GuiHelper.controlDragDrop(txtAusgabeverzeichnis);
         InitializeRzCallManager();

         this.menuStrip1.Renderer = new MenuStripRenderer();
         this.txtAusgabeverzeichnis.Text = Properties.Settings.Default.Ausgabepfad;
         // Enabled again by cboBeraterMandant_SelectedIndexChanged or
         // SetAbrechnungsstandOnDateTimePicker once a pair is selected.
         this.dateAbrechnung.Enabled = false;
      }

      /// <summary>
      /// Connects the manager's two notifications to the form. Each callback goes into a hidden
      /// bridge control's Inbound, and that control's Outbound event raises the matching handler
      /// here. Completion uses bridge 1 and progress uses bridge 2, so the two never share a
      /// channel.
      /// </summary>
      private void InitializeRzCallManager()
      {
         _rzCallManager = new RzCallManager();
         
         syncBridgeControlMain1.Outbound += new SyncBridgeControl.GuiSyncEvent(OnRzQueryComplete);
         _rzCallManager.OnRzQueryComplete = new ThreadAdapter.notifyChange(syncBridgeControlMain1.Inbound);

         syncBridgeControlMain2.Outbound += new SyncBridgeControl.GuiSyncEvent(OnRzProgress);
         _rzCallManager.OnRzProgress = new ThreadAdapter.notifyChange(syncBridgeControlMain2.Inbound);
      }

      /// <summary>
      /// Progress notification from the data-centre manager: the hint carries the percentage.
      /// </summary>
      private void OnRzProgress(object sender, string msg, object hint)
      {
         try
         {
            // The hint is cast to Int32. A hint of any other type throws, and the empty catch then
            // ignores that notification.
            this.SetProgressPictureText((Int32)hint);
         }
         catch 
         {
         }
      }

      /// <summary>
      /// Finishes a key-0 export after the worker has filled the local data. It generates the
      /// export rows, writes the protocol and then the Excel file, stopping at the first failing
      /// step with its own message and re-enabling the controls. Warnings are reported only after
      /// all three steps succeed.
      /// </summary>
      private void OnRzQueryComplete(object sender, string msg, object hint)
      {
         try
         {
            // A little delay to make sure the RZ is ready
            Thread.Sleep(2000);

            // Processes only when the worker has ended and a run is still flagged. Clearing the
            // flag right after makes any further completion notice for the same run a no-op.
            if (!_rzCallThread.IsAlive && _rzRunning)
            {
               _rzRunning = false;
               // Fills the bar completely before the generation starts.
               this.SetProgressPictureText(_progressMaximum);

               GeneratorExportData generator = new GeneratorExportData();
               Boolean anredeWarning, printLine1Warning;
               
               try
               {
                  // The card-delivery checkbox is read now, not when the run started. The two out
                  // flags report entries that the generator could not fill.
                  generator.GenerateExportDataFromBuBe(chkSammel.Checked, _bnr, _mnr, out anredeWarning, out printLine1Warning);
               }
               catch (Exception ex)
               {
                  MessageBox.Show("Fehler beim Generieren der Export-Daten aus LODAS." + Environment.NewLine + ex.Message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                  this.EnableControls();
                  return;
               }
               try
               {
                  // True marks the key-0 source; the key-1 path in btnDateienErstellen_Click
                  // passes false.
                  generator.GenerateNegOrNullProtocol(true, this._outputFilePath, _bnr, _mnr);
               }
               catch (Exception)
               {
                  MessageBox.Show("Fehler beim Generieren der Protokoll-Datei für LODAS.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                  this.EnableControls();
                  return;
               }
               try
               {
                  ExporterExcel exporter = new ExporterExcel();
                  exporter.GenerateExportExcelFile(this._outputFilePath);
               }
               catch (Exception)
               {
                  MessageBox.Show("Fehler beim Erzeugen der CSV-Datei aus LODAS.", "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                  this.EnableControls();
                  return;
               }

               // Controls come back before the warning boxes, so the form is already usable while
               // the user reads them.
               this.EnableControls();

               // Both warnings can appear one after the other. The success box appears only when
               // neither flag is set.
               if (anredeWarning)
               {
                  MessageBox.Show("Export-Datei mit Warnungen erstellt.\r\n\r\n " +
                                    "Für mindestens eine Person konnte keine Anrede vergeben werden,\r\n" +
                                    "da Veltalix derzeit lediglich die Auswahl \"Herr\" und \"Frau\" ermöglicht.\r\n" +
                                    "Tragen Sie in der Exportdatei (Spalte B) eine der beiden Anreden ein,\r\n" +
                                    "da ansonsten der Upload der Datei fehlschlägt.",
                                   "Export mit Warnungen!",
                                   MessageBoxButtons.OK,
                                   MessageBoxIcon.Warning);
               }

               if (printLine1Warning)
               {
                  MessageBox.Show("Export-Datei mit Warnungen erstellt.\r\n\r\n " +
                                    "Für mindestens eine Person konnte keine Aufdruckzeile 1 erstellt werden,\r\n" +
                                    "da die Länge auf 20 Zeichen begrentzt und der Nachname zu lang ist.\r\n" +
                                    "Tragen Sie in der Exportdatei (Spalte E) einen Aufrduck für die 1. Zeile der Karte ein,\r\n" +
                                    "da ansonsten der Upload der Datei fehlschlägt.",
                                   "Export mit Warnungen!",
                                   MessageBoxButtons.OK,
                                   MessageBoxIcon.Warning);
               }

               if (!anredeWarning && !printLine1Warning)
               {
                  MessageBox.Show("Export-Datei erfolgreich erstellt.", "Export erfolgreich", MessageBoxButtons.OK, MessageBoxIcon.Information);
               }
            }
         }
         catch (Exception ex)
         {
            // Any failure outside the three guarded steps, including a null _rzCallThread, ends up
            // here and unlocks the form.
            this.EnableControls();
            MessageBox.Show(ex.Message, "Unerwarteter Fehler bei Verarbeitung der RZ-Antwort.", MessageBoxButtons.OK, MessageBoxIcon.Error);
         }
      }

      /// <summary>
      /// Starts the key-0 import on a separate thread and returns at once. Control comes back
      /// through OnRzQueryComplete.
      /// </summary>
      private void DalmAbrufLodasData(String beraterNr, Int32 mnr, Int32 monat, Int32 jahr, Boolean nachBer)
      {
         this._rzRunning = true;
         // Month and year are packed into one number. For example, month 3 gives 30000 plus the
         // year, and month 12 gives 120000 plus the year, so each month stays distinct while the
         // year has at most four digits.
         Int32 monatsMarker = monat * 10000 + jahr;

         // Requests exactly one client and passes the same marker twice, so a single month is
         // requested.
         ImporterRz importer = new ImporterRz(new List<string> { mnr.ToString() }, this._rzCallManager, monatsMarker, monatsMarker, DateTime.Now.Year, beraterNr, true, true, nachBer);

         // A thread created this way is a foreground thread, so it keeps running until
         // FillDbFromRzData returns or MainForm_FormClosing aborts it.
         this._rzCallThread = new Thread(importer.FillDbFromRzData);
         this._rzCallThread.Start();
      }

      /// <summary>
      /// Fills the billing-system combo with key/value pairs and selects the first entry, then
      /// refreshes the selected numbers and the month range.
      /// </summary>
      private void InitializeCombos()
      {
         GuiComboboxHelper combo = new GuiComboboxHelper();
         BindingSource binder = new BindingSource();

         // Setting the source for the Billing system ComboBox
         binder.DataSource = combo.BuildAbrSystemList();
         this.cboAbrSystem.DataSource = binder;
         // The combo shows the Value text, while code elsewhere casts SelectedItem to
         // KeyValuePair<Int32, String> and switches on Key.
         this.cboAbrSystem.DisplayMember = "Value";
         this.cboAbrSystem.ValueMember = "Key";
         this.cboAbrSystem.SelectedIndex = 0;

         UpdateGlobalBnrMnr();
         this.SetAbrechnungsstandOnDateTimePicker();
      }

      /// <summary>
      /// Reloads the consultant/client grid combo for the current billing system: key 0 and key 1
      /// each have their own list builder, and any other key shows an error and leaves the combo
      /// unchanged. After rebinding, it refreshes the selected numbers and the allowed months.
      /// </summary>
      private void InitializeBnrMnrCombo()
      {
         GuiComboboxHelper combo = new GuiComboboxHelper();
         BindingSource binder = new BindingSource();
         AppDataSet.BeraterMandantDataTable beraterMandantTable;

         KeyValuePair<Int32, String> selected = (KeyValuePair<Int32, String>)this.cboAbrSystem.SelectedItem;
         switch (selected.Key)
         {
            case 0:
               beraterMandantTable = combo.BuildConsultantClientListLodasDt();
               break;
            case 1:
               beraterMandantTable = combo.BuildConsultantClientListLugDt();
               break;
            default:
               MessageBox.Show(
                   "Abrechnungssystem konnte nicht ermittelt werden.", "Fehler",
                   MessageBoxButtons.OK,
                   MessageBoxIcon.Error);
               return;
         }

         // Dropping the ID column makes the first three remaining columns the ones used below for
         // the display text and for search.
         beraterMandantTable.Columns.Remove(beraterMandantTable.Columns["ID"]);
         // Setting a convenient source of the FilterableComboBox for the user to choose Berater and Mandat
         binder.DataSource = beraterMandantTable;
         this.cboBeraterMandant.DataSource = binder; 
         this.cboBeraterMandant.ColumnHeadersVisible = true;
         this.cboBeraterMandant.SelectionBackColor = datevColor;
         this.cboBeraterMandant.SelectionForeColor = Color.Black;
         this.cboBeraterMandant.DropDownControl.RowAlternateBackColor = Color.FromArgb(243, 242, 239);
         this.cboBeraterMandant.DropDownControl.BorderColor = Color.DarkGray;
         this.cboBeraterMandant.DropDownControl.HeadersBackColor = Color.LightGray;

         // The display text joins these three columns with " / ". That text is what the
         // placeholder checks elsewhere compare against.
         string[] columns = {beraterMandantTable.Columns[0].ColumnName, beraterMandantTable.Columns[1].ColumnName, beraterMandantTable.Columns[2].ColumnName};

         this.cboBeraterMandant.SetDisplayMembers( columns, " / " );

         this.cboBeraterMandant.SetSearchColumns( columns );

         // Rebinding can change the current row, so the numbers and the picker range are read
         // again.
         this.UpdateGlobalBnrMnr();
         this.SetAbrechnungsstandOnDateTimePicker();
      }

      /// <summary>
      /// Owner-draw routine for cboAbrSystem. It paints the background green when selected, in the
      /// combo's colour when enabled, or in the system control colour otherwise. It then writes the
      /// pair's Value text in ForeColor or dim grey.
      /// </summary>
      private void DrawCombobox(object sender, System.Windows.Forms.DrawItemEventArgs e)
      {
         // Index -1 occurs when there is no item to paint, and indexing Items would throw.
         if (e.Index < 0)
         {
            return;
         }
         
         ComboBox combo = sender as ComboBox;

         if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
         {
            // Selected item
            using (SolidBrush brush = new SolidBrush(datevColor))
               e.Graphics.FillRectangle(brush, e.Bounds);
         }
         else if((combo != null) && (combo.Enabled))
         {
            // Unselected enabled item
            using (SolidBrush brush = new SolidBrush(combo.BackColor))
               e.Graphics.FillRectangle(brush, e.Bounds);
         }
         else
         { 
            // Unselected disabled item
            e.Graphics.FillRectangle(SystemBrushes.Control, e.Bounds);
         }

         // Every item is cast to KeyValuePair<int, string>, so the combo must only ever hold such
         // pairs.
         if (combo.Enabled)
         {
            // Draw the item in forecolor
            using (SolidBrush brush = new SolidBrush(combo.ForeColor))
               e.Graphics.DrawString(((KeyValuePair<int, string>)combo.Items[e.Index]).Value, e.Font, brush, new Point(e.Bounds.X, e.Bounds.Y));
         }
         else
         {
            // Draw the item in gray
            e.Graphics.DrawString(((KeyValuePair<int, string>)combo.Items[e.Index]).Value, e.Font, Brushes.DimGray, new Point(e.Bounds.X, e.Bounds.Y));
         }

         e.DrawFocusRectangle();
      }

      /// <summary>
      /// Draws the custom progress bar. The filled width is the share of _progressValue in the
      /// 0..100 range times the box width. For example, 5 on a 474-pixel box gives 0.05 × 474 = 23
      /// pixels and the caption reads 5 %.
      /// </summary>
      private void picProgress_Paint(object sender, PaintEventArgs e)
      {
         e.Graphics.Clear(this.picProgress.BackColor);
         // The float cast before the division matters; integer division would give 0 for every
         // value below 100.
         Single progressRatio = (Single)(_progressValue - _progressMinimum) / (_progressMaximum - _progressMinimum);
         Int32 progressRight = (Int32)(progressRatio * this.picProgress.ClientSize.Width);

         using (SolidBrush brush = new SolidBrush(datevColor))
            e.Graphics.FillRectangle(brush, 0, 0, progressRight, this.picProgress.ClientSize.Height);
         e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

         using (StringFormat stringFormat = new StringFormat
         {
            Alignment = StringAlignment.Center,
            LineAlignment = StringAlignment.Center
         })
         {
            Int32 percent = (Int32)(progressRatio * 100);
            String caption = "";
            // At 0 % the caption stays empty, so the idle bar shows no text.
            if (percent > 0)
            {
               caption = String.Format("Übertragung Rechenzentrum: {0} %", percent);
            }
            using (Font font = new Font("Segoe UI", 9F, FontStyle.Italic))
               e.Graphics.DrawString(caption, font, Brushes.Black, this.picProgress.ClientRectangle, stringFormat);
         }
      }

      /// <summary>
      /// Stores the value and repaints immediately; picProgress_Paint reads the stored field.
      /// </summary>
      private void SetProgressPictureText(Int32 percentage)
      {
         this._progressValue = percentage;
         // Refresh paints synchronously, so the new value shows even while the handler keeps
         // running.
         this.picProgress.Refresh();
      }

      /// <summary>
      /// Locks every input that could change the selection or start a second run while an export is
      /// in progress.
      /// </summary>
      private void DisableControls()
      {
         this.Cursor = Cursors.WaitCursor;
         this.mi_ExtrasEinstellungen.Enabled = false;
         this.cboAbrSystem.Enabled = false;
         this.cboBeraterMandant.Enabled = false;
         this.dateAbrechnung.Enabled = false;
         this.chkNachberechnungen.Enabled = false;
         this.btnAusgabepfadWaehlen.Enabled = false;
         this.btnKonfigLohnarten.Enabled = false;
         this.chkSammel.Enabled = false;
         this.btnDateienErstellen.Enabled = false;
      }

      /// <summary>
      /// Reverses DisableControls and also resets both progress displays to zero. Every exit path
      /// of an export, successful or failed, calls it.
      /// </summary>
      private void EnableControls()
      {
         this.pbRzQuery.Value = 0;
         this.SetProgressPictureText(this._progressMinimum);
         this.mi_ExtrasEinstellungen.Enabled = true;
         this.cboAbrSystem.Enabled = true;
         this.cboBeraterMandant.Enabled = true;
         this.dateAbrechnung.Enabled = true;
         this.chkNachberechnungen.Enabled = true;
         this.btnAusgabepfadWaehlen.Enabled = true;
         this.btnKonfigLohnarten.Enabled = true;
         this.chkSammel.Enabled = true;
         this.Cursor = Cursors.Default;
         this.btnDateienErstellen.Enabled = true;
      }

      /// <summary>
      /// Opens the wage-type settings for the current pair as a modal dialog. It refuses when no
      /// real pair is selected.
      /// </summary>
      private void OpenSettingsForm()
      {
         // Sanity check
         if (String.IsNullOrWhiteSpace(this.cboBeraterMandant.Text) || this.cboBeraterMandant.Text == "<Keine Angabe>")
         {
            MessageBox.Show("Keinen Berater/Mandanten gewählt.", "Fehler bei der Eingabe", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
         }

         // Join the underlying data into the form
         KeyValuePair<Int32, String> selected = (KeyValuePair<Int32, String>)this.cboAbrSystem.SelectedItem;
         // Passes the current numbers, the billing-system key and the combo's display text.
         SettingsForm settings = new SettingsForm(this._bnr, this._mnr, selected.Key, this.cboBeraterMandant.Text);

         // keep window resize et. al. settings from session to session
         if ((Properties.Settings.Default.SettingsWindowHeight > 0) &&
             (Properties.Settings.Default.SettingsWindowWidth > 0))
         {
            // Both stored sizes must be positive; otherwise the dialog keeps its designed size.
            settings.Height = Properties.Settings.Default.SettingsWindowHeight;
            settings.Width = Properties.Settings.Default.SettingsWindowWidth;
         }

         // Open the form modal
         settings.ShowDialog();
         settings.Dispose();
      }

      /// <summary>
      /// Reads the billing status of the selected pair from the matching data context and limits
      /// the month picker to it. For example, a status on day 15 of month 6 of year Y allows months
      /// from January of Y-1 up to month 6 of Y, with month 6 preselected. If the status cannot be
      /// read, the picker and the export button are disabled and an error icon is shown.
      /// </summary>
      private void SetAbrechnungsstandOnDateTimePicker()
      {
         this.errorProviderAbrechnung.Clear();

         // With no pair selected nothing changes, and the previous range and enable state stay as
         // they are.
         if (this._bnr != -1 && this._mnr != -1)
         {
            this.dateAbrechnung.Enabled = true;
            System.Data.DataTable abrechnungsstand;
            DateTime abrechnungsstandDateTime;

            try
            {
               DateTime asDefaultMonth;
               KeyValuePair<Int32, String> selected = (KeyValuePair<Int32, String>)this.cboAbrSystem.SelectedItem;

               switch (selected.Key)
               {
                  case 0:
                     LodasDataContext odc = new LodasDataContext();
                     abrechnungsstand = odc.GetAbrechnungsstand(_bnr, _mnr);
                     break;
                  case 1:
                     LugDataContext ldc = new LugDataContext();
                     abrechnungsstand = ldc.GetAbrechnungsstand(_bnr, _mnr);
                     break;
                  default:
                     MessageBox.Show(
                         "Abrechnungssystem konnte nicht ermittelt werden.", "Fehler",
                         MessageBoxButtons.OK,
                         MessageBoxIcon.Error);
                     return;
               }
               // An empty table or a DBNull value throws here and lands in the catch below.
               abrechnungsstandDateTime = Convert.ToDateTime(abrechnungsstand.Rows[0][0]);
               asDefaultMonth = new DateTime(abrechnungsstandDateTime.Year, abrechnungsstandDateTime.Month, 1);

               // Widening both bounds first keeps the next two assignments from failing.
               // DateTimePicker rejects a MaxDate below the current MinDate, and the reverse, even
               // for a moment.
               dateAbrechnung.MaxDate = DateTimePicker.MaxDateTime;
               dateAbrechnung.MinDate = DateTimePicker.MinDateTime;

               /* Set the selectable dates
                * - The Abrechnungsstand is the master date
                * - The default and latest month is the month of the Abrechnungsstand
                * - The earliest month is January of the previous year
                */
               dateAbrechnung.MaxDate = asDefaultMonth;
               dateAbrechnung.MinDate = new DateTime(abrechnungsstandDateTime.Year - 1, 1, 1);
               dateAbrechnung.Value = asDefaultMonth;

               // Only a successfully read status enables the export button, which the designer
               // creates disabled.
               btnDateienErstellen.Enabled = true;
            }
            catch (Exception)
            {
               this.dateAbrechnung.Enabled = false;
               this.btnDateienErstellen.Enabled = false;
               this.errorProviderAbrechnung.SetError(this.dateAbrechnung, "Abrechnungsstand konnte nicht ermittelt werden. Export nicht möglich.");
            }
         }
      }

      private void cboAbrSystem_DrawItem(object sender, DrawItemEventArgs e)
      {
         DrawCombobox(sender, e);
      }

      /// <summary>
      /// Runs when the grid combo is loaded: it fills the billing systems first, because
      /// InitializeBnrMnrCombo reads the selected system.
      /// </summary>
      private void cboBeraterMandant_Load(object sender, EventArgs e)
      {
         this.InitializeCombos();
         this.InitializeBnrMnrCombo();
      }

      /// <summary>
      /// Copies the numbers from the current row of the grid combo's BindingSource. When there is
      /// no source, or the placeholder text is shown, it keeps the previous values, which are -1 at
      /// start.
      /// </summary>
      private void UpdateGlobalBnrMnr()
      {
         if (this.cboBeraterMandant.DataSource != null && this.cboBeraterMandant.Text != "<Keine Angabe>")
         {
            // The cast assumes the source holds BeraterMandant rows, which InitializeBnrMnrCombo
            // binds.
            AppDataSet.BeraterMandantRow selected = ((this.cboBeraterMandant.DataSource as BindingSource).Current as DataRowView).Row as AppDataSet.BeraterMandantRow;

            this._bnr = selected.Berater;
            this._mnr = selected.Mandant;
         }
      }

      /// <summary>
      /// Handles the grid combo's SelectedItemChanged event. A non-null selection updates both
      /// numbers and re-reads the month range.
      /// </summary>
      private void cboBeraterMandant_SelectedIndexChanged(object sender, EventArgs e)
      {
         ExtendedGridComboBox c = (ExtendedGridComboBox)sender;

         if ( c.SelectedItem != null ) {
            AppDataSet.BeraterMandantRow selected = (AppDataSet.BeraterMandantRow)(((DataRowView)c.SelectedItem).Row);
            this._bnr = selected.Berater;
            this._mnr = selected.Mandant;
            // This enables the picker up front; SetAbrechnungsstandOnDateTimePicker disables it
            // again if the status read fails.
            this.dateAbrechnung.Enabled = true;
            this.SetAbrechnungsstandOnDateTimePicker();
         }
      }

      /// <summary>
      /// Lets the user choose the output folder and stores it in the user settings, which the
      /// constructor reads back on the next start.
      /// </summary>
      private void btnAusgabepfadWaehlen_Click(object sender, EventArgs e)
      {
         try
         {
            GuiHelper.selectDir(this.txtAusgabeverzeichnis, "Ausgabeverzeichnis");
            Properties.Settings.Default.Ausgabepfad = this.txtAusgabeverzeichnis.Text;
            Properties.Settings.Default.Save();
         }
         catch (Exception ex)
         {
            MessageBox.Show(ex.Message, "Unerwarteter Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
         }
      }

      private void btnZeigenAusgabepfad_Click(object sender, EventArgs e)
      {
         try
         {
            GuiHelper.showExplorer(this.txtAusgabeverzeichnis.Text);
         }
         catch (Exception ex)
         {
            MessageBox.Show(ex.Message, "Unerwarteter Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
         }
      }

      /// <summary>
      /// Starts an export. It validates the pair and the folder, maps the billing system to a file
      /// tag and checks access. It then builds the target path, asks before overwriting, and
      /// empties the export table. Key 0 then runs asynchronously; key 1 completes here.
      /// </summary>
      private void btnDateienErstellen_Click(object sender, EventArgs e)
      {
         // Only an empty text is rejected here, while OpenSettingsForm also rejects whitespace.
         if (this.cboBeraterMandant.Text == String.Empty || this.cboBeraterMandant.Text == "<Keine Angabe>")
         {
            MessageBox.Show("Keinen Berater/Mandanten gewählt.", "Fehler bei der Eingabe", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
         }
         if (this.txtAusgabeverzeichnis.Text == String.Empty)
         {
            MessageBox.Show("Kein Ausgabeverzeichnis angegeben.", "Fehler bei der Eingabe", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
         }

         String exportFileName    = String.Empty;
         Boolean isLodasExport    = false;

         KeyValuePair<Int32, String> selected = (KeyValuePair<Int32, String>)this.cboAbrSystem.SelectedItem;

         // Key 0 gives the tag "LOD" and the asynchronous data-centre path. Key 1 gives "LUG" and
         // the direct database path.
         switch ( selected.Key ) {
            case 0:
               exportFileName = "LOD";
               isLodasExport = true;
               break;
            case 1:
               exportFileName = "LUG";
               isLodasExport = false;
               break;
            default:
               MessageBox.Show(
                  "Abrechnungssystem konnte nicht ermittelt werden.", "Fehler",
                  MessageBoxButtons.OK,
                  MessageBoxIcon.Error);
               return;
         }

         // Runs after the system is known because the access check needs to know which of the two
         // sources is meant.
         Boolean canAccess = NuKoChecks.CanAccessConsultantClient(_bnr, _mnr, isLodasExport);
         if (!canAccess)
         {
            MessageBox.Show("Sie haben keine Berechtigung, die Berater-/Mandantendaten (" + _bnr + "/" + _mnr + ") abzurufen.", 
                            "Fehler bei der Eingabe",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
            return;
         }

         // determine file export name
         Int32 year = this.dateAbrechnung.Value.Year;
         Int32 month = this.dateAbrechnung.Value.Month;
         // The month is zero-padded. For example, key 0, consultant 123, client 45, month 3 yields
         // a name with the parts LOD, 123, 45, the year and 03, ending in .xlsx.
         this._outputFilePath = Path.Combine(this.txtAusgabeverzeichnis.Text, String.Format("Veltalix_{0}_{1}_{2}_{3}_{4}.xlsx", exportFileName, this._bnr, this._mnr, year, month.ToString().PadLeft(2, '0')));
         // if file exists
         if (File.Exists(this._outputFilePath))
         {
            // dialog if I should overwrite
            if (MessageBox.Show("Die Ausgabedatei existiert bereits. Wollen Sie sie überschreiben?", "Datei existiert bereits", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
            {
               // and/or return
               return;
            }
            else
            {
               try
               {
                  // Deleted up front so a locked file is reported here, before any data is
                  // fetched.
                  File.Delete(this._outputFilePath);
               }
               catch(Exception ex)
               {
                  MessageBox.Show("Datei konnte nicht überschrieben werden. Bitte prüfen Sie, ob sie sich gerade im Zugriff befindet: " + Environment.NewLine + ex.Message,
                                   "Fehler",
                                   MessageBoxButtons.OK,
                                   MessageBoxIcon.Error);
                  return;
               }
            }
         }

         // From here on every failure path must call EnableControls, or the form stays locked.
         this.DisableControls();
         this.SetProgressPictureText(this._progressMinimum);

         // truncate export
         try
         {
            AppDataContext sdc = new AppDataContext();
            // Emptied before the import so rows from an earlier run are not carried into this
            // file.
            sdc.TruncateExportDataTable();
         }
         catch (Exception ex)
         {
            MessageBox.Show("Fehler beim Leeren der Exporttabelle. Verarbeitung kann nicht fortgesetzt werden: " + Environment.NewLine + ex.Message,
                           "Fehler",
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Error);
            this.EnableControls();
            return;
         }

         // On the asynchronous path, controls stay disabled after this handler returns;
         // OnRzQueryComplete re-enables them.
         if (isLodasExport)
         {
            // provide RZ backend with bnr, mnr, month, year
            // end sit back, retrieve data later
            this.SetProgressPictureText(5);

            try
            {
               Boolean nachBer = this.chkNachberechnungen.Checked;
               // Only the start of the thread can fail here; errors inside the worker do not reach
               // this catch.
               DalmAbrufLodasData(_bnr.ToString(), _mnr, month, year, nachBer);
            }
            catch (Exception ex)
            {
               MessageBox.Show("Fehler beim Anstoßen des RZ-Abrufs: " + Environment.NewLine + ex.Message,
                              "Fehler",
                              MessageBoxButtons.OK,
                              MessageBoxIcon.Error);
               this.EnableControls();
            }
         }
         else
         {
            ImporterLug lugImporter;
            GeneratorExportData generator;

            // retrieve data from database and LuG
            try
            {
               lugImporter = new ImporterLug();
               Boolean nachBer = this.chkNachberechnungen.Checked;
               // The direct path needs the pair, the month and year, and the recalculation flag;
               // it fills local data synchronously.
               lugImporter.ImportDataFromLugToLocal(_bnr, _mnr, month, year, nachBer);
            }
            catch (Exception ex)
            {
               MessageBox.Show("Fehler beim Holen der Daten aus LuG-Datenbank: " + Environment.NewLine + ex.Message,
                              "Fehler",
                              MessageBoxButtons.OK,
                              MessageBoxIcon.Error);
               this.EnableControls();
               return;
            }

            // generate export data
            Boolean anredeWarning, printLine1Warning;
            generator = new GeneratorExportData();
            
            try
            {
               // Same generation as OnRzQueryComplete but for the key-1 source, with the same two
               // warning flags.
               generator.GenerateExportDataFromLuG(chkSammel.Checked, _bnr, _mnr, out anredeWarning, out printLine1Warning);
            }
            catch (Exception ex)
            {
               MessageBox.Show("Fehler beim Generieren der Export-Daten aus LuG: " + Environment.NewLine + ex.Message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
               this.EnableControls();
               return;
            }

            // generate protocol
            try
            {
               // False marks the key-1 source for the protocol.
               generator.GenerateNegOrNullProtocol(false, this._outputFilePath, _bnr, _mnr);
            }
            catch (Exception ex)
            {
               MessageBox.Show("Fehler beim Generieren der Protokoll-Datei für Lohn und Gehalt: " + Environment.NewLine + ex.Message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
               this.EnableControls();
               return;
            }

            // generate export file
            try
            {
               ExporterExcel exporter = new ExporterExcel();
               // Written last, so a failure in an earlier step leaves no output file behind.
               exporter.GenerateExportExcelFile(this._outputFilePath);
            }
            catch (Exception ex)
            {
               MessageBox.Show("Fehler beim Erzeugen der CSV-Datei aus LuG: " + Environment.NewLine + ex.Message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
               this.EnableControls();
               return;
            }
            
            // As in the asynchronous path, controls return before the warnings are shown, and the
            // success box appears only without warnings.
            this.EnableControls();

            if (anredeWarning)
            {
               MessageBox.Show("Export-Datei mit Warnungen erstellt.\r\n\r\n " +
                                 "Für mindestens eine Person konnte keine Anrede vergeben werden,\r\n" +
                                 "da Veltalix derzeit lediglich die Auswahl \"Herr\" und \"Frau\" ermöglicht.\r\n" +
                                 "Tragen Sie in der Exportdatei (Spalte B) eine der beiden Anreden ein,\r\n" +
                                 "da ansonsten der Upload der Datei fehlschlägt.",
                                "Export mit Warnungen!",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
            }

            if (printLine1Warning)
            {
               MessageBox.Show("Export-Datei mit Warnungen erstellt.\r\n\r\n " +
                                 "Für mindestens eine Person konnte keine Aufdruckzeile 1 erstellt werden,\r\n" +
                                 "da die Länge auf 20 Zeichen begrentzt und der Nachname zu lang ist.\r\n" +
                                 "Tragen Sie in der Exportdatei (Spalte E) einen Aufrduck für die 1. Zeile der Karte ein,\r\n" +
                                 "da ansonsten der Upload der Datei fehlschlägt.",
                                "Export mit Warnungen!",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Warning);
            }

            if (!anredeWarning && !printLine1Warning)
            {
               MessageBox.Show("Export-Datei erfolgreich erstellt.", "Export erfolgreich", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
         }
      }

      private void btnBeenden_Click(object sender, EventArgs e)
      {
         this.Close();
      }

      private void mi_ExtrasEinstellungen_Click(object sender, EventArgs e)
      {
         OpenSettingsForm();
      }

      private void mi_DateiBeenden_Click(object sender, EventArgs e)
      {
          this.Close();
      }

        /// <summary>
        /// Runs for every close, including the one from MainForm_Load. It asks before abandoning an
        /// open data-centre run, saves the window size and ends the process.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_rzRunning)
            {
               if (MessageBox.Show("Der RZ-Abruf ist noch nicht beendet.\r\nSind Sie sicher, dass Sie abbrechen und das Programm schließen wollen?", "Warnung", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
               {
                  // Cancelling keeps the form and the worker running.
                  e.Cancel = true;
                  return;
               }
               else if(_rzCallThread != null && _rzCallThread.IsAlive)
               {
                  // Reached only after the user agrees to quit during a run.
                  this._rzCallThread.Abort();
               }
            }


            this.Cursor = Cursors.WaitCursor;
            Properties.Settings.Default.MainWindowHeight = this.Height;
            Properties.Settings.Default.MainWindowWidth = this.Width;
            Properties.Settings.Default.Save();
            // The process ends here, so nothing after the close, not even a still-running
            // foreground worker, keeps it alive.
            Environment.Exit(0);
        }

      private void btnKonfigLohnarten_Click(object sender, EventArgs e)
      {
         OpenSettingsForm();
      }

      private void mi_HilfeInfo_Click(object sender, EventArgs e)
      {
         InfoForm infoForm = new InfoForm();
         infoForm.ShowDialog();
         infoForm.Dispose();
      }

      private void anleitungToolStripMenuItem_Click(object sender, EventArgs e)
      {
         const String path = ".\\Handbuch_DATEV_Datenexport_Buchungsdaten_Veltalix.pdf";
         // The manual is opened by a relative path, so it must sit where that path resolves.
         Help.ShowHelp(this, path);
      }

      /// <summary>
      /// Leaving the system combo rebuilds the grid combo as well as changing the selection does,
      /// so both events reload the list.
      /// </summary>
      private void cboAbrSystem_Leave(object sender, EventArgs e)
      {
         this.InitializeBnrMnrCombo();
      }

      private void cboAbrSystem_SelectedIndexChanged(object sender, EventArgs e)
      {
         this.InitializeBnrMnrCombo();
      }

      /// <summary>
      /// Checks the local application database at start-up. A failed check shows an error and
      /// closes the form, which runs MainForm_FormClosing and ends the process.
      /// </summary>
      private void MainForm_Load(object sender, EventArgs e)
      {
         AppDataContext adc = new AppDataContext();
         if (!adc.ValidateDatabase())
         {
            MessageBox.Show("Die Integritäts-Prüfung der Anwendungs-Datenbank ist fehlgeschlagen. Bitte installieren Sie das Programm erneut oder wenden Sie sich an den Service.",
                           "Datenbank-Fehler",
                           MessageBoxButtons.OK,
                           MessageBoxIcon.Error);
            this.Close();
         }
      }

      #region MenuStrip helper classes

      /// <summary>
      /// Renderer for the main menu that draws with the colour table below.
      /// </summary>
      private class MenuStripRenderer : ToolStripProfessionalRenderer
      {
         public MenuStripRenderer()
             : base(new MenuStripColors())
         {
         }
      }

      /// <summary>
      /// Overrides the highlight colour and the gradient colours of menu items and the strip. The
      /// strip's begin and end colours are equal, so the strip is drawn flat.
      /// </summary>
      private class MenuStripColors : ProfessionalColorTable
      {
         public override Color MenuItemSelected
         {
            get
            {
               return Color.FromArgb(233, 241, 222);
            }
         }

         public override Color MenuItemSelectedGradientBegin
         {
            get
            {
               return Color.FromArgb(228, 227, 226);
            }
         }

         public override Color MenuItemSelectedGradientEnd
         {
            get
            {
               return Color.FromArgb(233, 241, 222);
            }
         }

         public override Color MenuStripGradientBegin
         {
            get
            {
               return Color.FromArgb(240, 240, 240);
            }
         }

         public override Color MenuStripGradientEnd
         {
            get
            {
               return Color.FromArgb(240, 240, 240);
            }
         }
      }

      #endregion MenuStrip helper classes
   }
}
