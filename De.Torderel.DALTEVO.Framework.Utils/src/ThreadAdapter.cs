/*
 * Runs Execute on a background thread of its own and reports to its Notify subscribers. Abort
 * stops that thread from another thread; a thread that has ended already is left alone.
 */
using System.Threading;

namespace De.Torderel.DALTEVO.Framework.Utils
{
    public abstract class ThreadAdapter
    {
        public delegate void notifyChange(object sender, string msg, object hint);

        public event notifyChange Notify;

        private Thread _thread;

        protected void raiseNotify(string msg, object hint)
        {
            Notify?.Invoke(this, msg, hint);
        }

        public void Launch()
        {
            _thread = new Thread(Execute) { IsBackground = true };
            _thread.Start();
        }

        public void Abort()
        {
            if (_thread != null && _thread.IsAlive)
                _thread.Abort();
        }

        public abstract void Execute();
    }
}
