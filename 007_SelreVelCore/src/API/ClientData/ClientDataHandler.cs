/*
 * Turns blocking client-data file calls (write, get, file info, rename, directory listing, delete,
 * create directory) into server messages sent on the core thread, and waits for the reply. Each
 * public method packs its arguments into an object array and calls WaitForResponse. Under a lock,
 * WaitForResponse clears the shared response field, enqueues the matching Do* delegate on
 * coreMain.CoreDQ and polls every 2 ms until the field is set. The Do* method sends the request.
 * OnCDResponse, reached through CDResponseDelegate, gathers multi-part replies per request in
 * requestMap and sets the response once the final part arrives. The lock permits one outstanding
 * call at a time.
 */
using System;
using System.Collections.Generic;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.Util;
using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.IO;
using SelreVel.Core.Msg.asapServerResp;
using SelreVel.Core.Msg;
using SelreVel.Logging;

namespace SelreVel.Core.API.ClientData {
    public class ClientDataHandler : IAspenDisposable, IClientDataHandler {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Reply parts gathered per request, in arrival order. Requests are matched by branch,
        /// subtype and sequence number, not by reference.
        /// </summary>
        private Dictionary<BaseClientDataRqst, List<ClientDataResp>> requestMap;
        private bool isDisposed = false;
        /// <summary>
        /// The one hand-off slot between the core thread and the waiting caller: null means still
        /// waiting, and any value ends the wait.
        /// </summary>
        private ClientDataResponse response;
        /// <summary>
        /// Serializes callers of WaitForResponse so that only one request uses the response slot at
        /// a time.
        /// </summary>
        private Object lockObj;

        private DQDelegate ClientDataWriteFileDelegate;
        private DQDelegate ClientDataGetFileDelegate;
        private DQDelegate ClientDataGetFileInfoDelegate;
        private DQDelegate ClientDataRenameDelegate;
        private DQDelegate ClientDataDirDelegate;
        private DQDelegate ClientDataDeleteDelegate;
        private DQDelegate ClientDataCreateDirDelegate;

        /// <summary>
        /// Handed out through CDResponseDelegate so that server replies can be queued to
        /// OnCDResponse on the core thread.
        /// </summary>
        private DQDelegate OnCDResponseDelegate;
        private CoreMain coreMain;
        public ClientDataHandler(CoreMain coreMain) {
            this.coreMain = coreMain;
            OnCDResponseDelegate = new DQDelegate(OnCDResponse);
            requestMap = new Dictionary<BaseClientDataRqst, List<ClientDataResp>>(new ClientDataRqstComparer());

            ClientDataWriteFileDelegate = new DQDelegate(DoClientDataWriteFile);
            ClientDataGetFileDelegate = new DQDelegate(DoClientDataGetFile);
            ClientDataGetFileInfoDelegate = new DQDelegate(DoClientDataGetFileInfo);
            ClientDataRenameDelegate = new DQDelegate(DoClientDataRename);
            ClientDataDirDelegate = new DQDelegate(DoClientDataDir);
            ClientDataDeleteDelegate= new DQDelegate(DoClientDataDelete);
            ClientDataCreateDirDelegate= new DQDelegate(DoClientDataCreateDir);
            lockObj = new object();
        }


        private ClientDataResponse WaitForResponse(DQDelegate myDelegate, Object[] parms)
        {
            // Waiting on the core thread would block the thread that must run the queued delegate,
            // so the response would never be set; such calls throw instead.
            if (coreMain.OnCoreThread())
                throw new Exception("Method cannot be called on core thread");
            lock (lockObj) {
                // When not connected, a failed reply is returned at once and nothing is queued.
                if (coreMain.Connected == false)
                    return new ClientDataResponse(false);

                // Cleared before queuing, so a reply left over from an earlier call cannot end
                // this wait.
                response = null;
                coreMain.CoreDQ.Enqueue(myDelegate, this, parms);
                // The loop has no timeout. It ends only when a Do* error path, OnCDResponse or
                // Dispose sets response.
                while (response == null) {
                    System.Threading.Thread.Sleep(2);
                }
                return response;
            }
        }
        public ClientDataResponse ClientDataWriteFile(int branch, string path, byte[] data) {
            if (log.IsDebugEnabled)
                log.Debug("ClientDataWriteFile called with path " + path + ", data len " + data.Length);
            // The array order must match the indexes that DoClientDataWriteFile reads back.
            return WaitForResponse(ClientDataWriteFileDelegate, new Object[3] { branch, path, data });
        }
        /// <summary>
        /// Runs on the core thread. A failure while sending sets a failed reply so the waiting
        /// caller is released. Returning early after disposal sets a failed reply.
        /// </summary>
        private void DoClientDataWriteFile(IAspenDisposable sender, Object parms) {
            try {
                if (this.isDisposed) {
                    this.response = new ClientDataResponse(false);
                    return;
                }

                // The casts must match the array built by the public method; a mismatch throws,
                // and the catch below turns it into a failed reply.
                var paramsArray = (Object[])parms;
                int branch = (int)paramsArray[0];
                string path = (string)paramsArray[1];
                byte[] data = (byte[])paramsArray[2];

                // The factory returns a sequence of requests for the one write, and each is sent
                // in order; the reply arrives later through OnCDResponse.
                var writeFileRqstList = ClientDataWriteFileRqst.factory(branch, path, data);
                foreach (var writeFileRqst in writeFileRqstList) {
                    coreMain.CMSendMsgToServer(writeFileRqst);
                }
            }
            catch (Exception e) {
                this.response = new ClientDataResponse(false);
                log.Error(e, e);
            }
        }

        public ClientDataResponse ClientDataGetFile(int branch, string path) {
            if (log.IsDebugEnabled)
                log.Debug("ClientDataGetFile called with path " + path);
            return WaitForResponse(ClientDataGetFileDelegate, new Object[2]{branch, path});
        }
        /// <summary>
        /// On a successful send no response is set here; the caller keeps waiting until
        /// OnCDResponse handles the server's reply.
        /// </summary>
        private void DoClientDataGetFile(IAspenDisposable sender, Object parms) {
            try {
                if (this.isDisposed) {
                    this.response = new ClientDataResponse(false);
                    return;
                }
                var paramsArray = (Object[])parms;
                int branch = (int)paramsArray[0];
                string path = (string)paramsArray[1];

                var getFileRqst = new ClientDataGetFileRqst(branch, path);

                coreMain.CMSendMsgToServer(getFileRqst);
            }
            catch (Exception e) {
                this.response = new ClientDataResponse(false);
                log.Error(e, e);
            }
        }

        public ClientDataResponse ClientDataGetFileInfo(int branch, string path) {
            if (log.IsDebugEnabled)
                log.Debug("ClientDataGetFileInfo called with path " + path);
            return WaitForResponse(ClientDataGetFileInfoDelegate, new Object[2] { branch, path });
        }
        /// <summary>
        /// Same pattern as the other Do* methods: only a disposal or an error sets the response
        /// here, and a success waits for OnCDResponse.
        /// </summary>
        private void DoClientDataGetFileInfo(IAspenDisposable sender, Object parms) {
            try {
                if (this.isDisposed) {
                    this.response = new ClientDataResponse(false);
                    return;
                }
                var paramsArray = (Object[])parms;
                int branch = (int)paramsArray[0];
                string path = (string)paramsArray[1];

                var getFileInfoRqst = new ClientDataGetFileInfoRqst(branch, path);

                coreMain.CMSendMsgToServer(getFileInfoRqst);
            } catch (Exception e) {
                this.response = new ClientDataResponse(false);
                log.Error(e, e);
            }
        }

        public ClientDataResponse ClientDataDelete(int branch, string path)
        {
            if (log.IsDebugEnabled)
                log.Debug("ClientDataDelete called with path " + path);
            return WaitForResponse(ClientDataDeleteDelegate, new Object[2] { branch, path });
        }
        /// <summary>
        /// Runs on the core thread; disposal and any exception set a failed reply at once, while a
        /// sent request waits for the server.
        /// </summary>
        private void DoClientDataDelete(IAspenDisposable sender, Object parms)
        {
            try
            {
                if (this.isDisposed)
                {
                    this.response = new ClientDataResponse(false);
                    return;
                }
                var paramsArray = (Object[])parms;
                int branch = (int)paramsArray[0];
                string path = (string)paramsArray[1];

                var deleteFileRqst = new ClientDataDeleteRqst(branch, path);

                coreMain.CMSendMsgToServer(deleteFileRqst);
            }
            catch (Exception e)
            {
                this.response = new ClientDataResponse(false);
                log.Error(e, e);
            }
        }

        public ClientDataResponse ClientDataRename(int branch, string sourcePath, string destPath) {
            if (log.IsDebugEnabled)
                log.Debug("ClientDataRename called with sourcePath " + sourcePath + ", destPath " + destPath);
            return WaitForResponse(ClientDataRenameDelegate, new Object[3] { branch, sourcePath, destPath });
        }
        /// <summary>
        /// Element 1 is the source path and element 2 the destination, matching the order built in
        /// ClientDataRename.
        /// </summary>
        private void DoClientDataRename(IAspenDisposable sender, Object parms) {
            try {
                if (this.isDisposed) {
                    this.response = new ClientDataResponse(false);
                    return;
                }
                var paramsArray = (Object[])parms;
                int branch = (int)paramsArray[0];
                string sourcePath = (string)paramsArray[1];
                string destPath = (string)paramsArray[2];

                var renameRqst = new ClientDataRenameRqst(branch, sourcePath, destPath);

                coreMain.CMSendMsgToServer(renameRqst);
            }
            catch (Exception e) {
                this.response = new ClientDataResponse(false);
                log.Error(e, e);
            }
        }

        public ClientDataResponse ClientDataDir(int branch, string path, bool recursive) {
            if (log.IsDebugEnabled)
                log.Debug("ClientDataDir called with path " + path + ", recursive " + recursive);
            return WaitForResponse(ClientDataDirDelegate, new Object[3] { branch, path , recursive});
        }
        /// <summary>
        /// The third array element must be a boxed bool, as ClientDataDir builds it, or the
        /// unboxing cast throws.
        /// </summary>
        private void DoClientDataDir(IAspenDisposable sender, Object parms) {
            try {
                if (this.isDisposed) {
                    this.response = new ClientDataResponse(false);
                    return;
                }
                var paramsArray = (Object[])parms;
                int branch = (int)paramsArray[0];
                string path = (string)paramsArray[1];
                bool recursive = (bool)paramsArray[2];

                var dirRqst = new ClientDataDirRqst(branch, path, recursive);
                coreMain.CMSendMsgToServer(dirRqst);
            }
            catch (Exception e) {
                this.response = new ClientDataResponse(false);
                log.Error(e, e);
            }
        }

        public ClientDataResponse ClientDataCreateDir(int branch, string path) {
            if (log.IsDebugEnabled)
                log.Debug("ClientDataCreateDir called with path " + path);
            return WaitForResponse(ClientDataCreateDirDelegate, new Object[2] { branch, path });
        }
        /// <summary>
        /// As in the other Do* methods, only a disposal or an error sets the response here.
        /// </summary>
        private void DoClientDataCreateDir(IAspenDisposable sender, Object parms) {
            try {
                if (this.isDisposed) {
                    this.response = new ClientDataResponse(false);
                    return;
                }
                var paramsArray = (Object[])parms;
                int branch = (int)paramsArray[0];
                string path = (string)paramsArray[1];

                var createDirRqst = new ClientDataCreateDirRqst(branch, path);
                coreMain.CMSendMsgToServer(createDirRqst);
            }
            catch (Exception e) {
                this.response = new ClientDataResponse(false);
                log.Error(e, e);
            }
        }


        /// <summary>
        /// Runs on the core thread once for each reply part from the server, and sets response only
        /// on failure or on the final part.
        /// </summary>
        private void OnCDResponse(IAspenDisposable sender, Object parms) {
            BaseClientDataRqst rqst = null;

            try {
                // After disposal, replies are dropped; Dispose has already set a failed reply.
                if (this.isDisposed)
                    return;
                if (log.IsDebugEnabled)
                    log.Debug("Got Response " + parms);
                // parms must be a ClientDataResp; anything else leaves resp null, and the
                // NullReferenceException that follows is caught below as a failed reply.
                ClientDataResp resp = parms as ClientDataResp;
                rqst = (BaseClientDataRqst)resp.Rqst;
                // A failed part discards any parts already gathered for this request and ends the
                // wait with failure.
                if (!resp.wasSuccessful()) {
                    requestMap.Remove(rqst);
                    this.response = new ClientDataResponse(false);
                    return;
                }
                // Only message types that carry response data are buffered; the others simply wait
                // for the final flag.
                if (rqst.getClientDataMsgType().HasResponseData()) {
                    List<ClientDataResp> respList;
                    if (!requestMap.TryGetValue(rqst, out respList)) {
                        requestMap.Add(rqst, respList = new List<ClientDataResp>());
                    }
                    respList.Add(resp);
                }
                // Non-final parts return here without setting response, so the caller keeps
                // waiting.
                if (resp.isFinal()) {
                    byte[] data = null;
                    if (rqst.getClientDataMsgType().HasResponseData()) {
                        // Two passes over the parts: the first sums their lengths and the second
                        // copies them in order. Parts of 3 and 2 bytes give a 5-byte array, the
                        // first part at offsets 0 to 2 and the second at 3 to 4.
                        int len = 0;
                        foreach (ClientDataResp respPart in requestMap[rqst])
                            len += respPart.Data.Length;
                        data = new byte[len];
                        int dataOffset = 0;
                        foreach (ClientDataResp respPart in requestMap[rqst]) {
                            byte[] partData = respPart.Data;
                            for (int i = 0; i < partData.Length; i++, dataOffset++) {
                                data[dataOffset] = partData[i];
                            }

                        }
                        // Removing the entry lets a later request with an equal key start a fresh
                        // list.
                        requestMap.Remove(rqst);
                    }
                    // File-info types build the reply from the final part's fields. Other types
                    // return the joined data, which stays null for types without response data.
                    if (rqst.getClientDataMsgType().HasFileInfo()) {
                        this.response = new ClientDataResponse(resp.fileExists(), resp.isDirectory(),
                                               resp.modDateLow(), resp.modDateHigh(), resp.fileSize());
                        
                    }
                    else  {
                        this.response = new ClientDataResponse(data);
                    }
                }
            }
            catch (Exception e) {
                this.response = new ClientDataResponse(false);
                log.Error(e, e);
            }
        }
        internal DQDelegate CDResponseDelegate {
            get { return this.OnCDResponseDelegate; }
        }
        public bool IsDisposed {
            get { return this.isDisposed; }
        }

        /// <summary>
        /// Sets the flag and a failed reply, so a caller waiting on the current request is
        /// released. Queued work that runs later sees the flag and returns without sending.
        /// </summary>
        public void Dispose() {
            // A second call returns at once. The flag is set before the response, so queued work
            // that runs later sees it.
            if (this.isDisposed == true)
                return;
            this.isDisposed = true;
            this.response = new ClientDataResponse(false);
        }
    }

    /// <summary>
    /// Compares client-data requests by branch, subtype and sequence number, so requestMap can
    /// match a reply's request to the stored key.
    /// </summary>
    class ClientDataRqstComparer : IEqualityComparer<BaseClientDataRqst> {

        #region IEqualityComparer<ClientDataRqst> Members

        public bool Equals(BaseClientDataRqst x, BaseClientDataRqst y) {
            // Two nulls are equal, and one null against a non-null is unequal.
            if (x == null || y == null)
                return x == y;
            if (x.Branch != y.Branch)
                return false;
            if (x.Subtype != y.Subtype)
                return false;
            if (x.Seqnum != y.Seqnum)
                return false;
            return true;
        }

        public int GetHashCode(BaseClientDataRqst obj) {
            // Uses the sequence number alone, which agrees with Equals. Requests that differ only
            // in branch or subtype share a hash but still compare unequal.
            return obj.Seqnum;
        }

        #endregion
    }
}
