using System;

using SelreVel.Core.API.Main;
using SelreVel.Core.Msg;

namespace SelreVel.Core.ServerConnection
{
    /// <summary>
    /// This class is the communication agent for the client library and outside communication service.
    /// default, this client library will communicate with the TCP and Web Services.
    /// After register external functions, the communication data will pass through the external
    /// communication services.
    /// </summary>
    public class ExtConGateway
    {
        private CoreMain m_coreMain;
        private bool m_useCoreMainThread;  // message could be processed by Main flow thread.

        /// <summary>
        /// These fields are public, so they can be set directly as well as through the Register
        /// methods. Each Register call replaces the previous callback. Passing null turns the
        /// matching path into a no-op.
        /// </summary>
        public ExtTCPSenderDelegate m_extTCPSender;
        public ExtTCPReaderDelegate m_extTCPReader;
        public ExtAspenSenderDelegate m_extAspenSender;
        public ExtAspenReaderDelegate m_extAspenReader;
        public ExtConStatusDelegate m_extConStatus;

        /// <summary>
        /// Defaults to 1; callers can change it through InitSeqNumRqst.
        /// </summary>
        private int m_initSeqNumRqst = 1;

        /// <summary>
        /// Getter for CoreMain.UseMainThread member.
        /// This property is used as a flag for the message passing way,
        /// if it true, the message will be processed by main thread.
        /// if it false, the message will be sent / proceed directly when received
        /// without any interactive.
        /// </summary>
        public bool UseCoreMainThread
        {
            get
            {
                return m_useCoreMainThread;
            }
        }

        public int InitSeqNumRqst
        {
            get
            {
                return m_initSeqNumRqst;
            }
            set
            {
                m_initSeqNumRqst = value;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="core"></param>
        /// <param name="useCoreMainThread"></param>
        public ExtConGateway(CoreMain core, bool useCoreMainThread)
        {
            m_coreMain = core;
            m_useCoreMainThread = useCoreMainThread;
        }

        /// <summary>
        /// Registe the TCP communication sender
        /// </summary>
        /// <param name="callback"></param>
        public void RegisterTCPSender(ExtTCPSenderDelegate callback)
        {
            m_extTCPSender = callback;
        }

        /// <summary>
        /// Registe the TCP communcation reader service
        /// </summary>
        /// <param name="callback"></param>
        public void RegisterTCPReader(ExtTCPReaderDelegate callback)
        {
            m_extTCPReader = callback;
        }

        /// <summary>
        /// Registe the Aspen Message sender
        /// </summary>
        /// <param name="callback"></param>
        public void RegisterMelneRagSender(ExtAspenSenderDelegate callback)
        {
            m_extAspenSender = callback;
        }

        /// <summary>
        /// Registe the Aspen Message reader
        /// </summary>
        /// <param name="callback"></param>
        public void RegisterMelneRagReader(ExtAspenReaderDelegate callback)
        {
            m_extAspenReader = callback;
        }

        /// <summary>
        /// Register the extern connection status function.
        /// </summary>
        /// <param name="callback"></param>
        public void RegisteConStatus(ExtConStatusDelegate callback)
        {
            m_extConStatus = callback;
        }

        /// <summary>
        /// Called by coreMain to do the external TCP send function.
        /// This function is designed for send data to external component 
        /// using the registered TCP sender function.
        /// </summary>
        /// <param name="msg"></param>
        public void SendMessage(byte[] msg)
        {
            // With no sender registered, the message is dropped silently.
            if (m_extTCPSender != null)
                m_extTCPSender(msg);
        }

        /// <summary>
        /// Called by ExtConGateway to send TCP read message to external component to read.
        /// Called by external message report function. This is the function running in the communication agent.
        /// After get the data, we call this TCP read function
        /// to read data in and proceed it.
        /// </summary>
        /// <param name="msg"></param>
        public void ReceiveMessage(byte[] msg)
        {
            // With no reader registered, nothing happens.
            if (m_extTCPReader != null)
            {
                // send a copy to client using external component
                m_extTCPReader(msg);
            }

        }

        /// <summary>
        /// Returns only the first message in the bytes. A fresh splitter is used on every call, so
        /// anything after that message is discarded. Any exception from nextMsg gives null, and
        /// callers then drop the message.
        /// </summary>
        private MelneRag ReadOneMelneRag(byte[] bytes, int byteCount)
        {
            MsgSplitter msgReader = new MsgSplitter(false);

            msgReader.addBytes(bytes, 0, byteCount);

            try
            {
                return msgReader.nextMsg();
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Aspen Messages handle for outside component.
        /// This function is designed for outside component using to send response message to client
        /// library. If useMainThread is true, then send to main thread, else will be proceed directly
        /// in this thread.
        /// </summary>
        /// <param name="bmsg"></param>
        public void OnMelneRagResponse(byte[] bmsg, int byteCount, bool readByExternal)
        {
            // With readByExternal set and no reader registered, the bytes are neither parsed nor
            // passed to the message sender.
            if (readByExternal == true)
            {
                // send it to external read delegate
                if (m_extAspenReader != null)
                {
                    MelneRag msg = ReadOneMelneRag(bmsg, byteCount);
                    if (msg != null)
                        m_extAspenReader(msg);
                }
            }
            else
            {
                // send it to message sender 
                MelneRag msg = ReadOneMelneRag(bmsg, byteCount);
                if (msg != null)
                {
                    // True queues the message for the main thread; false processes it on the
                    // calling thread.
                    if (m_useCoreMainThread == true)
                    {
                        m_coreMain.MsgSender.EnqueueToProceedMelneRag(msg);
                    }
                    else
                    {
                        m_coreMain.MsgSender.ProceedMelneRagDirectly(msg);
                    }
                }
            }
        }

        /// <summary>
        /// Called by external component to send request message to core server.
        /// If useMainThread is true, send to main thread, else will be proceed directly
        /// in this thread.
        /// </summary>
        /// <param name="melneRag"></param>
        public void OnMelneRagRequest(MelneRag melneRag, bool writeToExternal)
        {
            // Routes the same way as the byte overload, but the message arrives already parsed.
            if (writeToExternal)
            {
                if (m_extAspenSender != null)
                    m_extAspenSender(melneRag);
            }
            else
            {
                // Without the main thread, the message goes straight out through the TCP send
                // path.
                if (m_useCoreMainThread == true)
                {
                    m_coreMain.MsgSender.SendMsgToServer(melneRag);
                }
                else
                {
                    m_coreMain.MsgSender.SendMsgToServerDirectlyTCP(melneRag);
                }
            }
        }

        /// <summary>
        /// Called by external component to send request message to core server.
        /// If useMainThread is true, send to main thread, else will be proceed directly
        /// in this thread.
        /// </summary>
        /// <param name="bmsg"></param>
        public void OnMelneRagRequest(byte[] bmsg, int byteCount, bool writeToExternal)
        {
            // With writeToExternal set and no sender registered, the bytes are dropped unparsed.
            if (writeToExternal)
            {
                if (m_extAspenSender != null)
                {
                    MelneRag msg = ReadOneMelneRag(bmsg, byteCount);
                    if (msg != null)
                        m_extAspenSender(msg);
                }
            }
            else
            {
                MelneRag msg = ReadOneMelneRag(bmsg, byteCount);
                if (msg != null)
                {
                    if (m_useCoreMainThread == true)
                    {
                        m_coreMain.MsgSender.SendMsgToServer(msg);
                    }
                    else
                    {
                        m_coreMain.MsgSender.SendMsgToServerDirectlyTCP(msg);
                    }
                }
            }

        }

        public void OnLoginValidateCompleted(byte[] bresp)
        {
            // The raw validation response is passed on without parsing.
            m_coreMain.MsgSender.ExtValidateCompleted(bresp);
        }

        /// <summary>
        /// Called by CoreMain to check communication status.
        /// The basic communication thread service will create a time thread
        /// to send basic message to core server. Then recieve the response,
        /// report to client library to keep the communication connection.
        /// This function is used when the basic communication thread is disabled.
        /// By send back check time message periodically.
        /// </summary>
        /// <returns></returns>
        public bool CheckConStatus()
        {
            // Reports false when no status callback is registered.
            return (m_extConStatus != null ? m_extConStatus() : false);
        }
    };
}
