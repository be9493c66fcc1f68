/*
 * Requests payroll booking data for a list of clients from the computing centre, and the data
 * lands in the table u_daltevo_DatenLodas. The constructor only stores the query settings.
 * FillDbFromRzData clears the table, then sends the clients in groups of up to ten through the
 * RzCallManager. After each request it waits until a shared event is signalled, so the requests
 * run one after another.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading;
using static Common;
using De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper.Rz;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Business
{
    public class ImporterRz
    {
        private readonly List<string> _mnrList;
        private readonly RzCallManager _rzCallManager;
        private readonly int _monatVon;
        private readonly int _monatBis;
        private readonly int _jahr;
        private readonly string _beraterNr;
        private readonly bool _lfdJahrVon;
        private readonly bool _lfdJahrBis;
        private readonly bool _nachberWerte;

        /// <summary>Constructor of the importer rz class.</summary>
        /// <param name="mnrList">Client number list</param>
        /// <param name="rzCallManager">Rz call manager</param>
        /// <param name="monatVon">Start month of query</param>
        /// <param name="monatBis">End month of query</param>
        /// <param name="jahr">Jahr</param>
        /// <param name="beraterNr">The consultant number</param>
        /// <param name="lfdJahrVon">True for start at lfd. fiscal year, false otherwise.</param>
        /// <param name="lfdJahrBis">True for end at lfd. fiscal year, false otherwise.</param>
        /// <param name="nachberWerte">True for particular values, false otherwise.</param>
        public ImporterRz(List<string> mnrList, RzCallManager rzCallManager, int monatVon, int monatBis, int jahr,
                string beraterNr, bool lfdJahrVon, bool lfdJahrBis, bool nachberWerte)
        {
            _mnrList = mnrList;
            _rzCallManager = rzCallManager;
            _monatVon = monatVon;
            _monatBis = monatBis;
            _jahr = jahr;
            _beraterNr = beraterNr;
            _lfdJahrVon = lfdJahrVon;
            _lfdJahrBis = lfdJahrBis;
            _nachberWerte = nachberWerte;
        }

        /// <summary>Clears table u_daltevo_DatenLodas and requests the data from RZ in chunks of up to ten clients.</summary>
        public void FillDbFromRzData()
        {
            //Delete from DB here
            new SqlCommand("DELETE FROM DATEV.u_daltevo_DatenLodas", AppWorkDb.Connection.Connection).ExecuteNonQuery();

            var chunk = new List<string>();

            for (var i = 0; i <= _mnrList.Count - 1; i++)
            {
                // A chunk is sent when it already holds nine entries, after adding the tenth, or
                // at the last client. So 23 clients give requests with 10, 10 and 3 clients, and
                // one client gives a single request. An empty list sends nothing, although the
                // table has already been cleared.
                if (chunk.Count == 9 || i == _mnrList.Count - 1)
                {
                    chunk.Add(_mnrList[i]);
                    // Each request gets a fresh RzCallDalm with the query definition file and the
                    // follow-up-values setting.
                    _rzCallManager.DatenRzWrapper = new RzCallDalm("RzQuery\\RzQueryBuBe0400.xml") { UseNachberWerte = _nachberWerte };
                    //Wartet auf das Ende der RZ Abfrage
                    Common.RzSeqAutoResetEvent = new AutoResetEvent(false);
                    _rzCallManager.StartAbruf(_beraterNr, chunk.ToArray(), _jahr, _monatVon, _lfdJahrVon, _monatBis,
                        _lfdJahrBis);
                    // Blocks the calling thread until the event is signalled; only then is a new
                    // list started for the next chunk.
                    Common.RzSeqAutoResetEvent.WaitOne();
                    chunk = new List<string>();
                }
                else
                {
                    chunk.Add(_mnrList[i]);
                }

            }
        }
    }
}
