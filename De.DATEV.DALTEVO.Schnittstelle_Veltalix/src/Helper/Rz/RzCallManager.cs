/*
 * Sends a remote data request through a DatenRzCommon wrapper and handles its answer. StartAbruf
 * generates the query file, sends the task, optionally starts a polling thread for progress and
 * then a file system watcher, so DatenRzWrapper and both callbacks must be set before calling it.
 * Each watcher event re-reads the folder. Once all orders have arrived, the handler stops polling
 * and watching, runs SaveAbstract, sets Common.RzSeqAutoResetEvent and raises OnRzQueryComplete.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Windows.Forms;
using Datev.CC.Interfaces;
using De.Torderel.DALTEVO.Framework.RZ;
using De.Torderel.DALTEVO.Framework.Utils;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper.Rz
{
    public class RzCallManager
    {
        private RzPollingThread _progressWatcher;
        private DatenRzCommon _datenRzWrapper;
        /// <summary>
        /// Stops HandleFileSysEvent from processing the answer again when more file events follow;
        /// each StartAbruf resets it.
        /// </summary>
        private bool _habeSchonWillNichtMehr;

        public ThreadAdapter.notifyChange OnRzQueryComplete { get; set; }

        public ThreadAdapter.notifyChange OnRzProgress { get; set; }

        public DatenRzCommon DatenRzWrapper
        {
            get => _datenRzWrapper;
            set => _datenRzWrapper = value;
        }

        public void StartAbruf(string bnr, string[] mnr, int jahr, int monatVon, bool imLfdJahrVon, int? monatBis = null, bool? imLfdJahrBis = null)
        {
            string step = "";
            try
            {
                _habeSchonWillNichtMehr = false;
                _datenRzWrapper.Month = monatVon;
                _datenRzWrapper.Year = jahr;

                Result res;

                string config;

                // Omitted end values repeat the start values, e.g. monatVon 5 with no monatBis
                // requests months 5 to 5.
                int monatBis_ = monatBis ?? monatVon;
                bool imLfdJahrBis_ = imLfdJahrBis ?? imLfdJahrVon;
                bool useNachberWerte = _datenRzWrapper.UseNachberWerte;

                // A start month above 12 takes the GenerateDalmQueryXmlFileAbsYear path, which
                // does not receive the running-year flags.
                if (monatVon > 12)
                {
                    res = _datenRzWrapper.GenerateDalmQueryXmlFileAbsYear(bnr, mnr, out config, monatVon, monatBis_, useNachberWerte, true, false);
                }
                else
                {
                    res = _datenRzWrapper.GenerateQueryXMLFile(bnr, mnr, out config, monatVon, imLfdJahrVon, monatBis_, imLfdJahrBis_, useNachberWerte, true);
                }

                if (!res.OpSucceeded)
                {
                    throw new Exception("Query konnte nicht erzeugt werden. Ursache: " + res.ErrMsg);
                }

                step = "XML Template erzeugt";

                ICContext ccc = _datenRzWrapper.RzFldMgr.CreateContext("Schnittstelle_Veltalix");
                step = "CC-Context erzeugt";
                // A failed send only shows a message and returns without throwing; no watcher is
                // started, so neither callback fires.
                if (!_datenRzWrapper.RzFldMgr.SendRzTask(Globals.CCManager, ccc))
                {
                    MessageBox.Show("Senden des RZ-Abrufs ist fehlgeschlagen");
                    return;
                }

                step = "Folder gesendet ";
                if (OnRzProgress != null)
                {
                    _progressWatcher = new PatchedRzPollThread(OnRzProgress, _datenRzWrapper.RzFldMgr, 1000);
                    _progressWatcher.ccc = ccc;
                    _progressWatcher.ccm = Globals.CCManager;
                    _progressWatcher.Launch();
                    step = "ProgressWatcher aktiviert";
                }

                // The watcher starts last, so the answer is handled only after the send and the
                // optional polling thread are set up.
                _datenRzWrapper.RzFldMgr.StartFileSystemWatcher(HandleFileSysEvent);
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.Error, e.Message + " in RzCallManager.startAbruf - " + step);
                LoggingService.Log(LogLevelEnum.Error, e.StackTrace + "\r\n");

                // The message and stack trace are logged with the last step reached, and the
                // exception is kept as the inner exception.
                throw new Exception("Beim Versenden des RZ-Abrufs ist ein Fehler aufgetreten. \r\nDer Abruf konnte nicht ordnungsgemäß abgeschickt werden. Ursache: \r\n" + e.Message, e);
            }
        }

        /// <summary>
        /// Eventhandler FileSystemWatcher
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="fsea"></param>
        private void HandleFileSysEvent(object sender, FileSystemEventArgs fsea)
        {
            // The folder is reloaded on every event so that the order count reflects the files
            // present now; while orders are missing the handler returns and waits for the next
            // event.
            _datenRzWrapper.RzFldMgr.InitRzFolder(_datenRzWrapper.RzFldMgr.CurrentRzFolder.Definition.FqXmlRequestFile);
            if (!_datenRzWrapper.CheckNumberOfReceivedOrders().OpSucceeded)
            {
                return;
            }

            if (_habeSchonWillNichtMehr)
            {
                return;
            }

            _habeSchonWillNichtMehr = true;
            // Progress is reported as 100 before the polling thread is aborted; both exist only
            // when StartAbruf was given a progress callback.
            if (OnRzProgress != null)
            {
                OnRzProgress.Invoke(_progressWatcher, "", 100);
                _progressWatcher.Abort();
            }

            _datenRzWrapper.RzFldMgr.StopFileSystemWatcher();
            // The column names are copied from the wrapper before SaveAbstract reads the response
            // data.
            _datenRzWrapper.RzFldMgr.StrColNameBerater = _datenRzWrapper.Berater; // paranoia ....
            _datenRzWrapper.RzFldMgr.StrColNameMandant = _datenRzWrapper.Mandant; // paranoia ....

            try
            {
                _datenRzWrapper.SaveAbstract();
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.Error, e.Message + " in RzCallManager.handleFileSysEvent");
                LoggingService.Log(LogLevelEnum.Error, e.StackTrace + "\r\n");

                if (OnRzQueryComplete != null)
                {
                    OnRzQueryComplete.Invoke(this, "Query Crashed", e);
                }
            }

            // The event is set and "Query Complete" is raised whether or not saving succeeded, so
            // after a crash OnRzQueryComplete fires twice.
            Common.RzSeqAutoResetEvent.Set();

            if (OnRzQueryComplete != null)
            {
                OnRzQueryComplete.Invoke(this, "Query Complete", null);
            }
        }
    }
}
