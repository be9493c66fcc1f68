/*
 * Windows Forms helpers that fill a text box from a folder or file dialog, open a path in Explorer
 * and let controls accept dropped files. controlDragDrop wires a control to the two drag handlers,
 * which work as a pair: t_DragEnter accepts every drag as a copy and t_DragDrop decides what to
 * take. Errors in the Explorer and drag handlers are shown in a message box instead of being
 * thrown.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper
{
    /// <summary>
    /// Hilfsroutinen für die GUI
    /// </summary>
    public static class GuiHelper
    {
        /// <summary>
        /// One dialog instance is created on first use and shared by every selectDir call, so the
        /// description and the last selected path carry over between calls.
        /// </summary>
        private static FolderBrowserDialog _folderBrowserDialog;

        /// <summary>
        /// FolderBrowserDialog für Ausgabeverzeichnis
        /// </summary>
        public static FolderBrowserDialog folderBrowserDialog1
        {
            get
            {
                if (_folderBrowserDialog == null)
                {
                    _folderBrowserDialog = new FolderBrowserDialog();
                }

                return _folderBrowserDialog;
            }
        }

        /// <summary>
        ///  Verzeichnis wählen
        /// </summary>
        /// <param name="destTextBox">Zielfeld</param>
        /// <param name="caption">Beschreibung</param>
        public static void selectDir(TextBox destTextBox, string caption)
        {
            folderBrowserDialog1.Description = caption;
            // Only OK writes the path; cancelling leaves the text box unchanged.
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                destTextBox.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        /// <summary>
        /// Datei auswählen
        /// </summary>
        /// <param name="destTextBox">Zielfeld</param>
        /// <param name="fileDialog">Dateiauswahl-Dialog</param>
        /// <param name="caption">Beschreibung</param>
        public static void selectFile(TextBox destTextBox, FileDialog fileDialog, string caption)
        {
            // The caller supplies the dialog, so filters and the open/save kind are set
            // beforehand; the text box changes only on OK.
            fileDialog.Title = caption;
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                destTextBox.Text = fileDialog.FileName;
            }
        }

        /// <summary>
        /// Datei/Verzeichnis im Explorer anzeigen
        /// </summary>
        /// <param name="f"></param>
        public static void showExplorer(string f)
        {
            try
            {
                // The path is passed to explorer.exe as its whole argument string; a start failure
                // is reported to the user and not rethrown.
                Process.Start("explorer.exe", f);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Unerwarteter Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Eventhandle für DragEnter, muss noch mit t_DragDrop verdrahtet werden.
        /// </summary>
        /// <param name="sender">Auslöser</param>
        /// <param name="e">Dateiname</param>
        public static void t_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                // The effect is set without looking at the data, so every drag shows as a copy;
                // non-file data is filtered out on drop.
                e.Effect = DragDropEffects.Copy;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Unerwarteter Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Eventhandle für DragDrop, muss mit t_DragEnter verdrahtet werden.
        /// </summary>
        /// <param name="sender">Auslöser (TextBox, ListBox oder Combo)</param>
        /// <param name="e">Dateiname</param>
        public static void t_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                // GetData yields no string array for drops that are not files, so those end here,
                // together with empty drops.
                if (!(e.Data.GetData(DataFormats.FileDrop) is string[] fileNames)
                    || fileNames.Length == 0)
                {
                    return;
                }

                // Text boxes and combo boxes take only the first dropped file; other control types
                // ignore the drop.
                if (sender is TextBox)
                {
                    ((TextBox)sender).Text = fileNames[0];
                }
                else if (sender is ComboBox)
                {
                    ((ComboBox)sender).Text = fileNames[0];
                }
                else if (sender is ListBox)
                {
                    ListBox lb = sender as ListBox;
                    for (int i = 0; i < fileNames.Length; ++i)
                    {
                        // List boxes append every dropped file not already listed, so dropping the
                        // same file twice adds it once.
                        if (!lb.Items.Contains(fileNames[i]))
                        {
                            lb.Items.Add(fileNames[i]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Unerwarteter Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Control mit DragDrop verdrahten
        /// </summary>
        /// <param name="sender">Das zu verdrahtende Control</param>
        public static void controlDragDrop(Control sender)
        {
            sender.AllowDrop = true;
            // Each call adds another pair of handlers, so call it once per control.
            sender.DragEnter += new DragEventHandler(t_DragEnter);
            sender.DragDrop += new DragEventHandler(t_DragDrop);
        }
    }
}
