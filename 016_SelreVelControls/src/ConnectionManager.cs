/*
 * Wraps the core connection for a login view: server addresses, connection mode and credentials
 * are bindable properties, connections are opened and closed through CoreMain, and the core's
 * CONNECTION and CONNECTION_INFO global events become property notifications plus the Connected,
 * Disconnected and ConnectionChanged events. Login picks the TCP or web-service address from
 * useWebService. The ConnectionMode and TcpServer setters reset that flag, and the TCP_FAIL
 * handler sets it for one fallback attempt. Model exports and imports ConnectionData without the
 * password. An import that arrives while loginPending is set is held in _data until the connection
 * reports CLOSED.
 */
using SelreVel.ApplicationModel;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.ServerConnection;
using SelreVel.Core.API.Util;
using SelreVel.Logging;
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Threading;

namespace SelreVel.Controls
{
	/// <summary>
	/// Settings carried in and out through ConnectionManager.Model; the Model getter leaves
	/// Password unset, so an exported copy never holds it.
	/// </summary>
	[DataContract]
	public class ConnectionData
	{
		[DataMember]
		public string Username { get; set; }

		[DataMember]
		public string Password { get; set; }

		[DataMember]
		public ConnectionMode ConnectionMode { get; set; }

		[DataMember]
		public string TcpServer { get; set; }

		[DataMember]
		public string WebServer { get; set; }
	}

	/// <summary>
	/// TcpOrWebService tries TCP first and, after a TCP_FAIL state, retries against the web server.
	/// </summary>
	public enum ConnectionMode
	{
		Tcp,
		WebService,
		TcpOrWebService,
	}

	public class ConnectionManager : ViewModel, IAspenControl
	{
		#region Variables

		private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		bool disposed;
		CoreMain coreMain;
		ConnectionInfo conInfo;

		string username;
		string password;
		string newPassword;
		string verifyPassword;

		string tcpServer = "feed.server.example";
		string webServer = "feed.server.example";

		ConnectionInfo.ConState conState;
		bool changePassword;
		bool showConnectMode;
		bool isConnected;
		ConnectionMode connectMode = ConnectionMode.TcpOrWebService;
		/// <summary>
		/// True when the next Login targets webServer; the mode and TcpServer setters derive it
		/// from connectMode, and the TCP fallback sets it.
		/// </summary>
		bool useWebService;
		/// <summary>
		/// While true, Model assignments are held in _data rather than applied.
		/// </summary>
		bool loginPending;

		int _feedID = AspenFeed.BAD_FEED.Number;
		int _errorCode = -1;
		private static readonly ConnectionMode[] _connectionModes = { ConnectionMode.Tcp, ConnectionMode.TcpOrWebService, ConnectionMode.WebService };
		#endregion

		#region Constructors

		/// <summary>
		/// Blocks the calling thread, polling every 10 ms, until coreMain reports Initialized; only
		/// then does it register for connection events and read ConInfo.
		/// </summary>
		public ConnectionManager(CoreMain coreMain)
		{
			this.coreMain = coreMain;

			while (!coreMain.Initialized)
				System.Threading.Thread.Sleep(10);

			coreMain.GlobalEvents.Register(null, Core.API.GlobalEvent.GlobalEvents.EventVals.CONNECTION, new DQDelegateOld(OnConnectionChanged));
			coreMain.GlobalEvents.Register(null, Core.API.GlobalEvent.GlobalEvents.EventVals.CONNECTION_INFO, new DQDelegateOld(OnConnectionInfoChanged));
			this.conInfo = coreMain.ConInfo;
		}

		#endregion

		protected override void OnDispose()
		{
			if (disposed)
				return;

			disposed = true;

		}

		#region Events

		/// <summary>
		/// Occurs after a login has been successfully made
		/// </summary>
		public event EventHandler Connected;
		/// <summary>
		/// Occurs after a login has been dropped
		/// </summary>
		public event EventHandler Disconnected;
		/// <summary>
		/// Occurs after any of the connection properties have changed
		/// </summary>
		public event EventHandler ConnectionChanged;

		#endregion

		#region IAspenControl

		/// <summary>
		/// Gets or Sets the data model for this instance
		/// </summary>
		public object Model
		{
			get
			{
				return new ConnectionData
				{
					Username = username,
					ConnectionMode = ConnectionMode,
					TcpServer = tcpServer,
					WebServer = webServer,
				};
			}
			set
			{
				var data = value as ConnectionData;
				if (data == null)
					return;

				// Data held here is applied by OnConnectionChanged once the state reaches CLOSED.
				if (loginPending)
				{
					_data = data;
					return;
				}

				Username = data.Username;
				// The saved mode is applied only when the mode selector is shown; otherwise the
				// current mode is kept.
				if (showConnectMode)
					ConnectionMode = data.ConnectionMode;

				TcpServer = data.TcpServer;
				WebServer = data.WebServer;
			}
		}
		private ConnectionData _data;

		/// <summary>
		/// Gets the type of the data model that this instance consumes
		/// </summary>
		public System.Type ModelType
		{
			get { return typeof(ConnectionData); }
		}
		#endregion

		#region Properties

		public ConnectionMode ConnectionMode
		{
			get { return connectMode; }
			set
			{
				if (connectMode != value)
				{
					connectMode = value;
					// Only WebService selects the web server directly; TcpOrWebService starts on
					// TCP and reaches the web server only through the TCP_FAIL fallback.
					useWebService = connectMode == ConnectionMode.WebService;
					RaisePropertyChanged("ConnectionMode");
					RaisePropertyChanged("ShowTcpServer");
					RaisePropertyChanged("ShowWebServer");

					// Example: switching to WebService while webServer is empty and tcpServer is
					// "host" sets WebServer to "host", so Login still has an address.
					if (useWebService && string.IsNullOrEmpty(webServer))
						WebServer = tcpServer;
				}
			}
		}

		public ConnectionMode[] ConnectionModes
		{
			get { return _connectionModes; }
		}

		public ConnectionInfo.ConState ConnectionState
		{
			get { return conState; }
			private set
			{
				if (conState != value)
				{
					conState = value;
					RaisePropertyChanged("ConnectionState");
				}
			}
		}

		public Dispatcher Dispatcher
		{
			get { return ThreadManager.Instance.Dispatcher; }
		}

		public bool IsConnected
		{
			get { return isConnected; }
			private set
			{
				if (isConnected != value)
				{
					isConnected = value;
					RaisePropertyChanged("IsConnected");
					RaisePropertyChanged("IsDisconnected");
					// IsConnectedTCP reads useWebService rather than isConnected; it is raised
					// here so bindings refresh after each connect or disconnect.
					RaisePropertyChanged("IsConnectedTCP");

					// Connected and Disconnected fire only when this flag changes, so a run of
					// non-READY states raises Disconnected once.
					if (isConnected)
						RaiseEvent(Connected);
					else
						RaiseEvent(Disconnected);
				}
			}
		}

		public bool IsDisconnected
		{
			get { return !isConnected; }
		}

		/// <summary>
		/// Reflects the current target rather than the connection state: true until the mode or the
		/// fallback selects the web service.
		/// </summary>
		public bool IsConnectedTCP
		{
			get { return !useWebService; }
		}

		public bool ShowTcpServer
		{
			get { return connectMode != ConnectionMode.WebService; }
		}

		/// <summary>
		/// With TcpOrWebService both this and ShowTcpServer are true, so both address fields are
		/// shown.
		/// </summary>
		public bool ShowWebServer
		{
			get { return connectMode != ConnectionMode.Tcp; }
		}

		public bool ShowConnectionMode
		{
			get { return showConnectMode; }
			set
			{
				if (showConnectMode != value)
				{
					showConnectMode = value;
					RaisePropertyChanged("ShowConnectionMode");
				}
			}
		}

		public string Status
		{
			// Empty without ConInfo; the connection string is appended only when it differs from
			// the validated one, e.g. "state a" when both are "a", "state a b" otherwise.
			get { return conInfo == null ? string.Empty : conInfo.ValidatedStr == conInfo.ConnectionStr ? conInfo.ConnectState + " " + conInfo.ValidatedStr : conInfo.ConnectState + " " + conInfo.ValidatedStr + " " + conInfo.ConnectionStr; }
		}

		public string TcpServer
		{
			get { return tcpServer; }
			set
			{
				if (tcpServer != value)
				{
					tcpServer = value;
					// A new TCP address resets any earlier fallback, so the next Login tries TCP
					// again unless the mode is WebService.
					useWebService = connectMode == ConnectionMode.WebService;
					RaisePropertyChanged("TcpServer");
				}
			}
		}

		public string WebServer
		{
			get { return webServer; }
			set
			{
				if (webServer != value)
				{
					webServer = value;
					RaisePropertyChanged("WebServer");
				}
			}
		}

		public string Username
		{
			get { return username; }
			set
			{
				if (username != value)
				{
					username = value;
					RaisePropertyChanged("Username");
				}
			}
		}

		public string Password
		{
			get { return password; }
			set
			{
				if (password != value)
				{
					password = value;
					RaisePropertyChanged("Password");
				}
			}
		}

		public bool ChangePassword
		{
			get { return changePassword; }
			set
			{
				if (changePassword != value)
				{
					changePassword = value;
					RaisePropertyChanged("ChangePassword");
				}
			}
		}

		public string NewPassword
		{
			get { return newPassword; }
			set
			{
				if (newPassword != value)
				{
					newPassword = value;
					RaisePropertyChanged("NewPassword");
				}
			}
		}

		public string VerifyPassword
		{
			get { return verifyPassword; }
			set
			{
				if (verifyPassword != value)
				{
					verifyPassword = value;
					RaisePropertyChanged("VerifyPassword");
				}
			}
		}

		public int FeedID
		{
			get { return _feedID; }
			private set
			{
				if (_feedID != value)
				{
					_feedID = value;
					RaisePropertyChanged("FeedID");
				}
			}
		}

		public int ErrorCode
		{
			get { return _errorCode; }
			private set
			{
				if (_errorCode != value)
				{
					_errorCode = value;
				}
			}
		}

		#endregion

		#region Methods

		public ConnectionInfo ConInfo
		{
			get { return conInfo; }
		}

		/// <summary>
		/// Uses one address for both transports with the TCP-first fallback mode.
		/// </summary>
		public void Connect(string server, string username, string password)
		{
			Connect(server, server, username, password, ConnectionMode.TcpOrWebService);
		}

		public void Connect(string tcpServer, string webServer, string username, string password, ConnectionMode mode)
		{
			// TcpServer is set before ConnectionMode: its setter resets useWebService from the
			// current mode, which the mode setter then updates for the new mode.
			this.TcpServer = tcpServer;
			this.WebServer = webServer;
			this.Username = username;
			this.Password = password;
			ConnectionMode = mode;

			Login();
		}

		public void Disconnect()
		{
			// Closes only an open connection, so calling this while disconnected does nothing.
			if (coreMain.Connected)
				coreMain.closeConnection();

		}

		public void Login()
		{
			// This local holds the new password sent to the core: it is set only when a change is
			// requested and NewPassword equals VerifyPassword; on a mismatch it stays null and the
			// login uses just the current password.
			string password = null;
			if (changePassword && newPassword == verifyPassword)
				password = newPassword;

			// Closing any open connection first lets Login also act as a reconnect, as in the
			// fallback retry from OnConnectionChanged.
			if (coreMain.Connected)
				coreMain.closeConnection();

			// this.password is the current password; the address and transport both follow
			// useWebService.
			coreMain.OpenConnection(useWebService ? webServer : tcpServer, username, this.password, password, useWebService);
		}

		public void Logout()
		{
			if (coreMain.Connected)
				coreMain.closeConnection();
		}

		#endregion

		#region Event Handlers

		private static string Decrypt(byte[] key, string data)
		{
			AesManaged aesManaged = new AesManaged();
			aesManaged.Key = key;
			aesManaged.IV = key;

			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aesManaged.CreateDecryptor(), CryptoStreamMode.Write))
				{
					byte[] bytes = Convert.FromBase64String(data);

					cryptoStream.Write(bytes, 0, bytes.Length);
					cryptoStream.Flush();
					cryptoStream.Close();

					byte[] b = memoryStream.ToArray();

					return Encoding.UTF8.GetString(b, 0, b.Length);
				}
			}
		}

		private static string Encrypt(byte[] key, string data)
		{
			AesManaged aesManaged = new AesManaged();
			aesManaged.Key = key;
			aesManaged.IV = key;

			using (MemoryStream memoryStream = new MemoryStream())
			{
				using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aesManaged.CreateEncryptor(), CryptoStreamMode.Write))
				{
					byte[] buffer = Encoding.UTF8.GetBytes(data);

					cryptoStream.Write(buffer, 0, buffer.Length);
					cryptoStream.FlushFinalBlock();
					cryptoStream.Close();

					return Convert.ToBase64String(memoryStream.ToArray());
				}
			}
		}

		private static byte[] GetHashKey(string hashKey)
		{
			UTF8Encoding encoder = new UTF8Encoding();
			string salt = "I am a nice little salt";

			byte[] saltBytes = encoder.GetBytes(salt);
			Rfc2898DeriveBytes rfc = new Rfc2898DeriveBytes(hashKey, saltBytes);

			return rfc.GetBytes(16);
		}

		/// <summary>
		/// Handles the core CONNECTION event; parms carries the new ConState, and a repeat of the
		/// current state is ignored.
		/// </summary>
		private void OnConnectionChanged(object sender, object parms)
		{
			var state = (ConnectionInfo.ConState)parms;
			if (conState == state)
				return;

			ConnectionState = state;

			// Only READY counts as connected; every other state reports disconnected.
			IsConnected = state == ConnectionInfo.ConState.READY;

			switch (conState)
			{
				case ConnectionInfo.ConState.CLOSED:
					// loginPending is cleared before the held data is reapplied, otherwise the
					// Model setter would hold it again.
					loginPending = false;
					if (_data != null)
						Model = _data;
					break;

				case ConnectionInfo.ConState.TCP_FAIL:
					loginPending = false;
					// The useWebService guard limits this to one retry; the retry stays on the web
					// server until TcpServer or a ConnectionMode change resets the flag.
					if (connectMode == ConnectionMode.TcpOrWebService && !useWebService)
					{
						useWebService = true;
						Login();
					}
					break;
				// The core's ConState has no login-failure state: a refused login ends as CLOSED (above).
				//case ConnectionInfo.ConState.LoggedInFailure:
				//	loginPending = false;
				//	// A model parked during a failed login is dropped, not applied.
				//	if (_data != null)
				//		_data = null;
				//	break;
			}
		}

		/// <summary>
		/// Handles CONNECTION_INFO: refreshes the derived Status text and forwards parms to
		/// ConnectionChanged subscribers.
		/// </summary>
		private void OnConnectionInfoChanged(object sender, object parms)
		{
			RaisePropertyChanged("Status");

			RaiseEvent(ConnectionChanged, parms);
		}
		#endregion

		/// <summary>
		/// parms reaches handlers only when it is an EventArgs; anything else, including null, is
		/// replaced by EventArgs.Empty.
		/// </summary>
		private void RaiseEvent(EventHandler handler, object parms = null)
		{
			if (handler != null)
				handler(this, parms != null && parms is EventArgs ? (EventArgs)parms : EventArgs.Empty);
		}
	}
}
