/*
 * Polls the request folder state every _delay milliseconds and raises "Change" only when the state
 * differs from the last one seen, then "Finished" once it equals _finalState. There is no timeout;
 * RzCallManager ends it early with Abort. With that caller's delay of 1000, the state is queried
 * once a second.
 */
using System;
using System.Threading;
using Datev.CC.Interfaces;
using De.Torderel.DALTEVO.Framework.RZ;
using De.Torderel.DALTEVO.Framework.Utils;

namespace De.DATEV.DALTEVO.Schnittstelle_Veltalix.Helper.Rz
{
    public class PatchedRzPollThread : RzPollingThread
    {
        public PatchedRzPollThread(ThreadAdapter.notifyChange progressHandler, RzFolderMgr rzfm, int delay)
            : base(progressHandler, rzfm, delay)
        {
        }


        public override void Execute()
        {
            object state = QueryState();
            object lastState = state;

            while (!state.Equals(_finalState))
            {
                Thread.Sleep(_delay);

                state = QueryState();
                if (!lastState.Equals(state))
                {
                    raiseNotify("Change", state);
                    lastState = state;
                }
            }

            raiseNotify("Finished", state);
        }
    }
}
