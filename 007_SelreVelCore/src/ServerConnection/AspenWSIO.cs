/*
 * Queues outgoing byte messages and sends them, one at a time on a dedicated queue thread, to a
 * web service over HTTP. Each message goes out as a base64 request built from a status byte, the
 * session ID, the sequence number and an optional payload. Responses are decoded, checked against
 * the expected sequence, and their payload is passed to the MsgSender for reading. The send loop
 * repeats while the server signals continuation. When a send or response fails, reInit closes the
 * client, resets session and sequence, drops queued sends and reports the error back to the
 * MsgSender.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using System.Diagnostics;

using SelreVel.Core.Util;
using SelreVel.Logging;
using SelreVel.Core.API.Util;

namespace SelreVel.Core.ServerConnection
{
    internal sealed class AspenWSIO : IAspenDisposable
    {
        /// <summary>
        /// Bit flags in the first byte of each request and response; when the disconnect bit is
        /// set, the rest of a response is only a reason string.
        /// </summary>
        private const byte DISCONNECT_MASK = 0x80;
        private const byte ASAP_MASK = 0x01;
        private const byte SESSION_MASK = 0x02;
        private const byte CONTINUATION_MASK = 0x04;

		private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private AspenService.connect_PortTypeClient aspenWSClient;
        /// <summary>
        /// A value of -1 means no session yet, which is what Connected reports as disconnected.
        /// </summary>
        private int sessionID;
        private int sequenceNumber;
        /// <summary>
        /// Used with lastHadResp to hold back an empty poll for 20 ms after a response that carried
        /// data.
        /// </summary>
        private DateTime lastSendTime;
        private bool lastHadResp;
		private MsgSplitter msgSplit;
		private MsgSender myMsgSender;
        private DelegateQueue wsDQ;
        private DQDelegate WSSendDelegate;
        private bool isDisposed;

        internal AspenWSIO(MsgSender msgSender)
        {
            WSSendDelegate = new DQDelegate(doSendAspenWSMsg);
            // The queue must exist before reInit runs, because reInit's error path clears it.
            wsDQ = new DelegateQueue("AspenWSIO", ThreadPriority.AboveNormal);
            this.myMsgSender = msgSender;
            reInit(null);
        }

        /// <summary>
        /// Resets session and sequence to -1 and replaces the splitter, discarding any partial
        /// message data; errors from closing the client are ignored. With a null error nothing is
        /// reported and the queue is kept, which is how the constructor uses it.
        /// </summary>
        private void reInit(string error)
		{
			sessionID = -1;
			sequenceNumber = -1;
			msgSplit = new MsgSplitter(false);
			lastSendTime = DateTime.Now;
            lastHadResp = false;

			if (aspenWSClient != null)
			{
				try
				{
					aspenWSClient.Close();
				}
				catch (Exception){}
				finally 
				{
					aspenWSClient = null;
				}
			}

			if (error != null) 
			{
                wsDQ.Clear();
				myMsgSender.sendFailureCallback(error);
			}

		}

        internal bool Connected
        {
            get
            {
                return (sessionID > -1);
            }
        }

		/// <summary>
		/// Only enqueues; doSendAspenWSMsg runs later on the queue thread, so the caller does not
		/// block. A byteCount of 0 asks for a poll rather than a send.
		/// </summary>
		internal void sendAspenWSMsg(byte[] msgBytes, int byteCount, string hostName)
        {
            SendParms sp = new SendParms(msgBytes, byteCount, hostName);
            wsDQ.Enqueue(WSSendDelegate, this, sp);
        }

        private bool checkConnection(string hostName)
        {
            // It's possible to connect to the Service without a URI.
            try
            {
                if (aspenWSClient == null)
                {
                    if (hostName != null && ("l".Equals(hostName.ToLower()) || "localhost".Equals(hostName.ToLower())))
                    {
                        aspenWSClient = new AspenService.connect_PortTypeClient("connect_Port");
                    }
                    else
                    {
                        if (hostName == null || hostName.Length == 0)
                        {
                            hostName = "localhost";
                        }
                        else
                        {
                            hostName = hostName.Replace("\\", "/");
                        }

                        string url = "http://" + hostName + "/webservice/aspenService.php";

                        if (log.IsDebugEnabled)
                        {
                            log.Debug("Connecting to host: " + url);
                        }

                        aspenWSClient = new AspenService.connect_PortTypeClient("connect_Port", url);
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Error in sendAspenWSMsg:" + e, e);
                reInit("Error in sendAspenWSMsg:" + e);
                return false;
            }
            return true;
        }

		/// <summary>
		/// Every failure here calls reInit and then throws a bare Exception, so the caller simply
		/// stops its loop. Returns the next request string when the server asks for more, otherwise
		/// null.
		/// </summary>
		private string handleResponse(string response)
		{
            if ("WebServiceFailure".Equals(response))
            {
                log.Error("Web Service Failure");
                reInit("Web Service Failure");
                throw new Exception();
            }

            WebServiceResponse wsResponse = null;
            try
            {
                wsResponse = new WebServiceResponse(response);
            }
            catch (FormatException fe)
            {
                log.Error("format exc response [" + response + "] " + fe, fe);
                reInit("Error in WebServiceResponse:" + fe);
                throw new Exception();
            }
            catch (Exception e)
            {
                log.Error("Error in WebServiceResponse:" + e, e);
                reInit("Error in WebServiceResponse:" + e);
                throw new Exception();
            }
						
            if (wsResponse.DoDisconnect)
            {
                log.Info(wsResponse.DisconnectCause);
                reInit("Remote disconnect " + wsResponse.DisconnectCause);
                throw new Exception();
            }

            // A response without the session flag keeps Session at -1, so the stored session is
            // left unchanged.
            if (wsResponse.Session > -1)
            {
                sessionID = wsResponse.Session;
            }

            // Each response must carry the previous sequence plus one: after reInit the stored
            // value is -1, so the first response must carry 0, then 1, and so on.
            if (sequenceNumber != (wsResponse.Sequence - 1))
            {
                log.Error("Bad WS sequence number, expected " + (sequenceNumber + 1) + ", got " + wsResponse.Sequence);
                reInit("Sequence number mismatch");
                throw new Exception();
            }
            
            sequenceNumber = wsResponse.Sequence;         
            // Cleared on every accepted response and set again only if processWSRead reports true
            // for this payload.
            lastHadResp = false;
                
            if (wsResponse.AsapData != null) 
			{
                lastHadResp = myMsgSender.processWSRead(msgSplit, wsResponse.AsapData, 0, wsResponse.AsapData.Length);
            }

			string moreData = null;
            // Continuation is followed up only when nothing is queued; otherwise the queued sends
            // go out next, using the session and sequence stored here.
            if (wsResponse.Continuation && wsDQ.Empty)
            {
                WebServiceRqst wsRqst = new WebServiceRqst(null, sessionID, sequenceNumber);
                moreData = wsRqst.DataString;
            }

            return moreData;
        }

        internal void doSendAspenWSMsg(IAspenDisposable sender, Object parms)
        {
			try 
			{

                log.Debug("WS send message invoked");

				SendParms sp = parms as SendParms;
				byte[] msgBytes = sp.msgBytes;
                int byteCount = sp.byteCount;
                string hostName = sp.hostName;

                // Before a session exists, empty polls are dropped unless the MsgSender forces an
                // attempt; real messages are always sent so they can open a session.
                if ((sessionID < 0 || sequenceNumber < 0) &&
					byteCount == 0 && !myMsgSender.ForceAttemptPoll)
                    return;

                if (byteCount == 0)
                {
                    // a simple poll.  If there's anything in the delegate queue, no need to read network
                    if (wsDQ.Empty == false)
                        return;
                   
                    // If there is a read outstanding, delay, and only delay once
                    if (lastHadResp && (DateTime.Compare(lastSendTime, 
                        DateTime.Now.AddMilliseconds(-20)) > 0))
                        return;
                }
                
                // Trims the payload to byteCount: a 100-byte buffer with byteCount 30 yields a
                // 30-byte copy, while an exactly sized buffer is used as is.
                byte[] payload = msgBytes;
                if (byteCount == 0)
                {
                    payload = null;
                }
                else if (msgBytes != null && msgBytes.Length > byteCount)
                {
                    payload = new byte[byteCount];
                    Array.Copy(msgBytes, payload, byteCount);
                }
                WebServiceRqst wsRqst = new WebServiceRqst(payload, sessionID, sequenceNumber);
				
				String sreq = wsRqst.DataString;
                if (sreq == null) 
				{
					// this shouldn't happen
					reInit("Error creating sendMessage");
					return;
				}
				
				// One HTTP call per pass; the loop goes on only while handleResponse returns a
				// continuation request.
				do
				{
					if (!checkConnection(hostName))
						return;

					String resp = null;
					
					try
					{
						resp = aspenWSClient.connect(sreq);
						// Updated only after a call returns without throwing, so the 20 ms poll
						// delay counts from the last successful call.
						lastSendTime = DateTime.Now;
					}
					catch (Exception e)
					{
						log.Error("Error in connect:" + e, e);
						reInit("Error in connect:" + e);
						return;
					}
					
					try
					{
						sreq = handleResponse(resp);
					}
					catch (Exception)
					{
						return;
					}

				
				} while (sreq != null);
			}
			catch (System.Exception e)
			{
				// Catches anything else thrown during a send, including a bad parms object, and
				// resets the connection.
				log.Error(e, e);
                reInit(e.ToString());
			}
        }

        private sealed class SendParms
        {
            internal byte[] msgBytes;
            internal int byteCount;
            internal string hostName;

            internal SendParms(byte[] msgBytes, int byteCount, string hostName)
            {
                this.msgBytes = msgBytes;
                this.byteCount = byteCount;
                this.hostName = hostName;
            }
        }

        /// <summary>
        /// Decodes a base64 response: a status byte, then the session (only if the session flag is
        /// set), then a 4-byte sequence, then the payload (if the ASAP flag is set) up to the end.
        /// </summary>
        private sealed class WebServiceResponse
        {
            private int session;
            private int sequence;
            private bool continuation;
            private Byte[] asapData;
            private bool doDisconnect;
            private string disconnectReason;

            public int Session
            {
                get
                {
                    return session;
                }
            }

            public int Sequence
            {
                get
                {
                    return sequence;
                }
            }

            public bool Continuation 
            {
                get 
                {
                    return this.continuation;
                }		
            }

            public Byte[] AsapData
            {
                get
                {
                    return this.asapData;
                }
            }

            public bool DoDisconnect
            {
                get
                {
                    return doDisconnect;
                }
            }

            public string DisconnectCause
            {
                get
                {
                    return this.disconnectReason;
                }
            }

            public WebServiceResponse(string data)
            {
                Byte[] lbyResp = System.Convert.FromBase64String(data);
                session = -1;
                sequence = -1;
                doDisconnect = false;
                // An empty decoded array throws here; handleResponse turns that into a reset.
                byte status = lbyResp[0];

                if ((status & DISCONNECT_MASK) != 0)
                {
                    this.doDisconnect = true;
                    if (lbyResp.Length > 1)
                    {
                        this.disconnectReason = BytePacker.unpackString(lbyResp, 1);
                    }
                }
                else
                {
                    int offset = 1;

                    if ((status & CONTINUATION_MASK) != 0)
                    {
                        this.continuation = true;
                    }

                    if ((status & SESSION_MASK) != 0)
                    {
                        this.session = BytePacker.unpack4ByteNum(lbyResp, offset);
                        offset += 4;
                    }

                    this.sequence = BytePacker.unpack4ByteNum(lbyResp, offset);
                    offset += 4;

                    // The payload is every byte after the header. For status 0x07, the session is
                    // at offset 1, the sequence at 5 and the data starts at 9.
                    if ((status & ASAP_MASK) != 0)
                    {
                        int length = lbyResp.Length - offset;
                        this.asapData = new Byte[length];
                        for (int i = 0; i < length; i++)
                        {
                            this.asapData[i] = lbyResp[i + offset];
                        }
                    }
                }
            }		
        }

        public sealed class WebServiceRqst
        {
            private string dataString;

            public string DataString
            {
                get
                {
                    return this.dataString;
                }
            }

            /// <summary>
            /// Always builds a 9-byte header with the session flag set, the session at offset 1 and
            /// the sequence at offset 5; a payload adds the ASAP flag and follows at offset 9. A
            /// 3-byte payload gives 12 bytes with status 0x03.
            /// </summary>
            public WebServiceRqst (byte[] asapData, int session, int sequence)
            {
                int reqSize = 9;
                if (asapData != null)
                {
                    reqSize += asapData.Length;
                }
                byte[] lbyMsg = new byte[reqSize];
                int offset = 1;
                lbyMsg[0] |= SESSION_MASK;
                BytePacker.pack4ByteNum(lbyMsg, offset, session);
                offset += 4;
                BytePacker.pack4ByteNum(lbyMsg, offset, sequence);
                offset += 4;
                if (asapData != null)
                {
                    lbyMsg[0] |= ASAP_MASK;
                    for (int i = 0; i < asapData.Length; i++)
                    {
                        lbyMsg[i + offset] = asapData[i];
                    }
                }
                this.dataString = System.Convert.ToBase64String(lbyMsg);
            }
        }

        public bool IsDisposed
        {
            get
            {
                return isDisposed;
            }
        }

        /// <summary>
        /// Only sets the flag that IsDisposed reports; the client and the queue are left as they
        /// are.
        /// </summary>
        public void Dispose()
        {
            isDisposed = true;
        }
    }
}
