using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AM.SelreVel.Core.Msg;
using AM.SelreVel.Core.Msg.asapServerResp;
using AM.SelreVel.Core.ServerConnection;

namespace mellaRex
{
    public delegate void OnReceive(string strLoginName, MelneRag melneRag);
    public delegate void OnConnectionDown(string strLoginName);
    public delegate void OnLogInfoNative(string strFormat, params object[] args);
    public delegate void OnLogErrorNative(string strFormat, params object[] args);
    public delegate void OnLogDebugNative(string strFormat, params object[] args);
    public delegate void OnSendMailConnectServerError(string serverIP);

    /// <summary>
    /// The TCP link of one session to the data server ("host:port", port 4530 when none is given):
    /// it opens the pseudo-SSL session, sends framed messages, can wait for the reply to one
    /// request, and then reads every message in a receive loop (split by MsgSplitter) and raises
    /// _eReceive for each, and _eConnectionDown when the link drops.
    /// </summary>
    public class CClientSocket
    {
        public const int DEFAULT_PORT = 4530;
        const int SSL_ID = 1;
        const int RESPONSE_TIMEOUT_MILLIS = 20000;

        public event OnReceive _eReceive;
        public event OnConnectionDown _eConnectionDown;
        public event OnLogInfoNative _eLogInfoNative;
        public event OnLogErrorNative _eLogErrorNative;
        public event OnLogDebugNative _eLogDebugNative;
        public event OnSendMailConnectServerError _eOnSendMailConnectServerError;

        public bool _isRetryLogging = false;
        /// <summary>A new value for every connection, so a drop is reported once per link.</summary>
        public string _strConnectionStateID = Guid.NewGuid().ToString();
        public ClientSession Session { get; set; }

        readonly string _strLoginName;
        readonly object _sendLock = new object();
        readonly MsgSplitter _splitter = new MsgSplitter();
        TcpClient _tcp;
        NetworkStream _stream;
        Thread _receiveThread;
        volatile bool _closing;

        public CClientSocket(string strLoginName)
        {
            _strLoginName = strLoginName;
        }

        public bool Connected
        {
            get { return _tcp != null && _tcp.Client != null && _tcp.Connected && !_closing; }
        }

        /// <summary>The local IPv4 address of the link, sent in the login.</summary>
        public byte[] LocalIPAddr
        {
            get { return Connected ? ((IPEndPoint)_tcp.Client.LocalEndPoint).Address.MapToIPv4().GetAddressBytes() : null; }
        }

        internal string LocalEndPoint { get { return Connected ? _tcp.Client.LocalEndPoint.ToString() : ""; } }
        internal string RemoteEndPoint { get { return Connected ? _tcp.Client.RemoteEndPoint.ToString() : ""; } }

        public bool Connect(string strServerAddress, ref string strError)
        {
            try
            {
                string host = strServerAddress.Trim();
                int port = DEFAULT_PORT;
                int colon = host.LastIndexOf(':');
                if (colon > 0)
                {
                    port = int.Parse(host.Substring(colon + 1));
                    host = host.Substring(0, colon);
                }
                _closing = false;
                _strConnectionStateID = Guid.NewGuid().ToString();
                _tcp = new TcpClient();
                _tcp.NoDelay = true;
                _tcp.Connect(host, port);
                _stream = _tcp.GetStream();
                LogInfo("Client[{0}] connected to {1}", _strLoginName, strServerAddress);

                // Pseudo-SSL open: the server answers subtype 2 with the same id.
                if (!SendMessage(new ClientOpenSSL(SSL_ID).Bytes))
                    throw new Exception("cannot send the SSL open");
                _tcp.ReceiveTimeout = RESPONSE_TIMEOUT_MILLIS;
                MelneRag reply = ReadMessage();
                _tcp.ReceiveTimeout = 0;
                ServerOpenSSL open = reply as ServerOpenSSL;
                if (open == null)
                    throw new Exception("unexpected answer to the SSL open: " + reply);
                open.checkSslOpenMsg(SSL_ID);
                return true;
            }
            catch (Exception e)
            {
                strError = e.Message;
                LogError("Client[{0}] cannot connect to {1}: {2}", _strLoginName, strServerAddress, e.Message);
                if (_eOnSendMailConnectServerError != null)
                    _eOnSendMailConnectServerError(strServerAddress);
                Close();
                return false;
            }
        }

        public bool SendMessage(byte[] msg)
        {
            try
            {
                lock (_sendLock)
                {
                    _stream.Write(msg, 0, msg.Length);
                }
                return true;
            }
            catch (Exception e)
            {
                LogError("Client[{0}] send failed: {1}", _strLoginName, e.Message);
                ConnectionLost();
                return false;
            }
        }

        /// <summary>
        /// Sends a request and reads until the reply with its sequence number arrives (used before
        /// the receive loop runs). Other messages read meanwhile are raised as usual.
        /// </summary>
        public bool SendMessageAndWaitForResponseData(byte[] msg, out byte[] resp)
        {
            resp = null;
            int seqNum = msg[6] | (msg[7] << 8);
            if (!SendMessage(msg))
                return false;
            try
            {
                _tcp.ReceiveTimeout = RESPONSE_TIMEOUT_MILLIS;
                while (true)
                {
                    MelneRag m = ReadMessage();
                    BaseServerSynchResp r = m as BaseServerSynchResp;
                    if (r != null && r.Seqnum == seqNum)
                    {
                        resp = r.Bytes;
                        return true;
                    }
                    Raise(m);
                }
            }
            catch (Exception e)
            {
                LogError("Client[{0}] no response: {1}", _strLoginName, e.Message);
                return false;
            }
            finally
            {
                if (_tcp != null) _tcp.ReceiveTimeout = 0;
            }
        }

        public void BeginReceiveMessage()
        {
            _receiveThread = new Thread(ReceiveLoop);
            _receiveThread.IsBackground = true;
            _receiveThread.Name = "CClientSocket " + _strLoginName;
            _receiveThread.Start();
        }

        public void Close()
        {
            _closing = true;
            try
            {
                if (_tcp != null) _tcp.Close();
            }
            catch (Exception)
            {
            }
        }

        void ReceiveLoop()
        {
            try
            {
                while (!_closing)
                    Raise(ReadMessage());
            }
            catch (Exception e)
            {
                if (!_closing)
                    LogDebug("Client[{0}] receive loop ended: {1}", _strLoginName, e.Message);
            }
            ConnectionLost();
        }

        /// <summary>Next whole message from the stream (blocks until one is complete).</summary>
        MelneRag ReadMessage()
        {
            byte[] buffer = new byte[8192];
            while (true)
            {
                MelneRag m = _splitter.nextMsg();
                if (m != null)
                    return m;
                int n = _stream.Read(buffer, 0, buffer.Length);
                if (n <= 0)
                    throw new SocketException((int)SocketError.ConnectionReset);
                _splitter.addBytes(buffer, 0, n);
            }
        }

        void Raise(MelneRag m)
        {
            try
            {
                if (_eReceive != null)
                    _eReceive(_strLoginName, m);
            }
            catch (Exception e)
            {
                LogError("Client[{0}] receive handler: {1}", _strLoginName, e.ToString());
            }
        }

        void ConnectionLost()
        {
            if (_closing)
                return;
            _closing = true;
            try { _tcp.Close(); } catch (Exception) { }
            LogInfo("Client[{0}] connection down", _strLoginName);
            if (_eConnectionDown != null)
                _eConnectionDown(_strLoginName);
        }

        void LogInfo(string f, params object[] a) { if (_eLogInfoNative != null) _eLogInfoNative(f, a); }
        void LogError(string f, params object[] a) { if (_eLogErrorNative != null) _eLogErrorNative(f, a); }
        void LogDebug(string f, params object[] a) { if (_eLogDebugNative != null) _eLogDebugNative(f, a); }
    }
}
