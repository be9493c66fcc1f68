/*
 * Reports the progress of the folder manager's current folder from a polling thread. On each poll
 * the manager refreshes state and progress using the CC manager and context held here, and the
 * poll then returns that folder's CurrentProgress. The ccm and ccc values are passed on as they
 * stand, so whatever is assigned when a poll runs is what the manager uses.
 */
using System.Linq;
using Datev.CC.Interfaces;
using De.Torderel.DALTEVO.Framework.Utils;
using De.Torderel.DALTEVO.Framework.RZ;

namespace De.Torderel.DALTEVO.Framework.RZ
{
    public class RzPollingThread : PollingThread
    {
        private RzFolderMgr _rzfm;
        
        // (re) cc-stuff. needed to access ccObjs.
        private ICCManager _ccm;
        private ICContext _ccc;
        private ICCFolder _ccf;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="progressHandler"></param>
        /// The PollingThread needs an RzFolderMgr, to actualize its current folder
        /// here: it is set to the current active folder of given rzfm
        /// 
        public RzPollingThread(ThreadAdapter.notifyChange progressHandler, RzFolderMgr rzfm, int delay) : base()
        {
            // The delay is kept in the inherited _delay field, and progressHandler is added to the
            // base class's Notify event.
            _delay = delay;
            _rzfm = rzfm;
            base.Notify += progressHandler;

        }

        public ICCManager ccm
        {
            get { return _ccm; }
            set { _ccm = value; }
        }

        public ICContext ccc
        {
            get { return _ccc; }
            set { _ccc = value; }
        }

        public ICCFolder ccf
        {
            get { return _ccf; }
            set { _ccf = value; }
        }


        public override object QueryState()
        {           
			// this is where the update from daltevo happens
            _rzfm.UpdateRzStateAndCurrentProgress(_ccm, _ccc);
            // The update must run first, so the returned progress reflects this poll rather than
            // the previous one.
            return _rzfm.CurrentRzFolder.CurrentProgress;
        }
    }
}
