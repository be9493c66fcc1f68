/*
 * Entry point of the export program: initialises the global services, the configuration, logging
 * and databases, checks that the user may run the program and opens the main window. A failure or
 * a refusal before the window opens is shown and ends the program.
 */
using System;
using System.Windows.Forms;
using Datev.Framework.WorkItemModel;
using De.Torderel.DALTEVO.Framework.Utils;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Presentation;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                Globals.Init(new WorkItem(), InitType.Everything);
                Common.StartUp();
                // Throws UnauthorizedAccessException when the program is locked for the user.
                NuKoChecks.EnsureNuKo();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "DATEV Datenexport Buchungsdaten Veltalix", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Application.Run(new MainForm());
        }
    }
}
