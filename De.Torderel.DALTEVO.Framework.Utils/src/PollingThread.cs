/*
 * Asks QueryState every _delay milliseconds until the state equals _finalState. The final state is
 * a boxed 100, the progress in percent at which a polled job is done; each state seen on the way
 * is reported as "Change", the last one as "Finished".
 */
using System.Threading;

namespace De.Torderel.DALTEVO.Framework.Utils
{
    public abstract class PollingThread : ThreadAdapter
    {
        protected int _delay = 1000;
        protected object _finalState = 100;

        protected PollingThread()
        {
        }

        public abstract object QueryState();

        public override void Execute()
        {
            object state;
            while (!(state = QueryState()).Equals(_finalState))
            {
                raiseNotify("Change", state);
                Thread.Sleep(_delay);
            }
            raiseNotify("Finished", state);
        }
    }
}
