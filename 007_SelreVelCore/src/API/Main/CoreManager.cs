/*
 * Keeps a process-wide map from caller-chosen keys to CoreMain instances. AddCore creates a core
 * for a new key and queues its Init on that core's own delegate queue, where InitComplete is set
 * once Init returns. A key that is already present returns the stored core.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using SelreVel.Core.API.Util;
using SelreVel.Core.API.ServerConnection;

namespace SelreVel.Core.API.Main
{
    using Logging;

    public class CoreManager : IAspenDisposable
    {
        public static readonly CoreManager Instance = new CoreManager();

        private ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private CoreMain _primaryCore = null;

        private Dictionary<object, CoreMain> _cores = new Dictionary<object, CoreMain>();

        private CoreManager()
        {
        }

        public CoreMain AddCore(object key, DelegateQueue DQ = null)
        {
            CoreMain cm = null;

            // For a duplicate key the stored core is returned and DQ is ignored.
            if (!_cores.TryGetValue(key, out cm))
            {
                cm = new CoreMain(false, DQ);

                //Initialize CoreMain on its core thread
                cm.CoreDQ.Enqueue(Init, this, cm);

                // The core is stored and returned before its queued Init has run; Initialized
                // tells when it has.
                _cores.Add(key, cm);
            }

            return cm;
        }

        public void RemoveCore(object key)
        {
            CoreMain cm = null;

            if (_cores.TryGetValue(key, out cm))
            {
                _cores.Remove(key);
            }
        }

        private void Init(IAspenDisposable sender, object parms)
        {
            try
            {
                CoreMain c = (CoreMain)parms;

                c.Init();
                c.InitComplete = true;
            }
            catch(Exception ex)
            {
                log.Error("Can't init:", ex);
            }
        }

        public bool IsDisposed
        {
            get { return false; }
        }

        public void Dispose()
        {
        }
    }
}
