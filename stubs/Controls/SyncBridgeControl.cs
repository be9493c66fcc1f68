/*
 * Stand-in for SyncBridgeControl of the outside control library Datev.Framework.Windows.Controls:
 * a hidden control that hands notifications from worker threads to the UI thread. Inbound may be
 * called from any thread; Outbound is raised with the same three arguments on the thread that
 * created the control. The control captures that thread's SynchronizationContext when it is
 * constructed and posts to it, because a hidden control may have no window handle, and without
 * one InvokeRequired answers false on every thread.
 */
using System.Threading;
using System.Windows.Forms;

namespace Datev.Framework.Windows.Controls
{
    public class SyncBridgeControl : UserControl
    {
        public delegate void GuiSyncEvent(object sender, string msg, object hint);

        /// <summary>
        /// Raised on the UI thread for every call of Inbound.
        /// </summary>
        public event GuiSyncEvent Outbound;

        private readonly SynchronizationContext _uiContext;

        public SyncBridgeControl()
        {
            // The Control constructor has installed the Windows Forms context on this thread.
            _uiContext = SynchronizationContext.Current;
        }

        /// <summary>
        /// Matches ThreadAdapter.notifyChange. Returns at once; the handlers run later on the UI
        /// thread, or right away when called there.
        /// </summary>
        public void Inbound(object sender, string msg, object hint)
        {
            if (_uiContext == null || SynchronizationContext.Current == _uiContext)
            {
                RaiseOutbound(sender, msg, hint);
                return;
            }
            _uiContext.Post(state => RaiseOutbound(sender, msg, hint), null);
        }

        private void RaiseOutbound(object sender, string msg, object hint)
        {
            GuiSyncEvent handler = Outbound;
            if (handler != null)
            {
                handler(sender, msg, hint);
            }
        }
    }
}
