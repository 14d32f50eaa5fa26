/*
 * Wraps one session's core engine and its server connection gateway under a UID. The constructor
 * takes a work-item queue, registers a new core on the least loaded delegate queue and waits up to
 * about one second for it to initialize. It then builds the gateway, seeds its initial sequence
 * number from the manager and plugs the gateway into the core. Destroy undoes the queue and core
 * registration.
 */
using System;
using SelreVel.Core.API.Main;
using SelreVel.Core.ServerConnection;
using NORRORIX.Threading;


namespace ELNODOR.ChartAdapter
{
    public class AMClient
    {
        private readonly CoreMain coreMain;
        private readonly ExtConGateway servMgr;
        private string _uid;
        private IWorkItemsGroup _wig;


        public ExtConGateway ServMgr
        {
            get { return servMgr; }
        }

        public IWorkItemsGroup Wig
        {
            get { return _wig; }
        }


        public string UID
        {
            get { return _uid; }
            set { _uid = value; }
        }
        
        public AMClient(string UID)
        {
            _uid = UID;
            if (_wig == null)
            {
                _wig = TheThreadPool.GetAssignedQueue();
            }

            coreMain = CoreManager.Instance.AddCore(this, DelegateQueuePool.Instance.GetMinLoadQueue());
            // Polls 100 times at 10 ms intervals, about one second in all; construction carries on
            // even if the core never reports Initialized.
            for (int i = 0; i < 100; ++i)
            {
                if (coreMain.Initialized)
                    break;
                System.Threading.Thread.Sleep(10);
            }
            if (!coreMain.Initialized)
                System.Console.WriteLine("Error in AMClient("+UID+"): CoreMain failed to initialized in 1 sec");
            servMgr = new ExtConGateway(coreMain, true);

            // The starting sequence number is read from the manager's shared InitSeqNum field.
            servMgr.InitSeqNumRqst = AMClientManager.Instance.InitSeqNum;
            coreMain.SetConnectionPlugin(servMgr);
        }

        public CoreMain CoreMain
        {
            get { return coreMain; }
        }

        public bool IsConnected
        {
            get { return servMgr.CheckConStatus(); }
        }

        public bool IsFlexV6
        {
            get { return coreMain.FlexLargeVol; }
        }

        public void Destroy()
        {
            // Gives the core's queue back to the pool before the core is removed.
            DelegateQueuePool.Instance.ReleaseQueue(coreMain.CoreDQ);
            CoreManager.Instance.RemoveCore(this);
        }

        public override int GetHashCode()
        {
            // The hash follows the current UID, so setting UID changes it.
            return _uid.GetHashCode();
        }
    }
}
