/*
 * Keeps the client's view of its server connection and shows it through localized property-grid
 * attributes. ConnectionState, the connection and validation texts, the SSL flag, keep-alive
 * times, server info, server time, version and feature entitlements are each set through an
 * internal setter. Each setter stores its value and then raises events on coreMain.GlobalEvents.
 * Several setters also call LogConnectionEvent, which writes a one-line summary only when that
 * summary has changed. Login fields are read through to a LoginInfo instance. FeatureEntitlements
 * turns the server's validate-response bitmask into levels and flags that are fixed once the
 * object is built.
 */
using System;
using System.ComponentModel;

using SelreVel.Logging;

using SelreVel.Core;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.GlobalEvent;
using SelreVel.Core.API.Holiday;
using SelreVel.Core.API.Exchange;
using SelreVel.Core.API.Util;
using SelreVel.Core.API.TimeServices;

namespace SelreVel.Core.API.ServerConnection
{
	// ///////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// The class holds connection information about the server that this instance
	/// of Aspect is now connected to (tcp level) or for the prefered server to connect to.
	/// </summary>
	[TypeConverter(typeof(LocalizableTypeConverter))]
	public class ConnectionInfo
	{    // ---------------------------------------------------------------------------------------
		/// <summary>
		/// Shared by all instances; state changes that differ from the last stored value are logged
		/// through it at info level.
		/// </summary>
		static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		
		//***************** ConnectionInfo Section **************************************************
		/**
			The current connection state;
			closed: no connection to aserver, 
			opening: trying to connect to aserver, 
			connected: aspect negotiated encryption with aserver, (ssl open)
			validated: aspect negotiated authentication with aserver, (login accepted)
		*/
		public enum ConState
		{
			/// <summary>
			/// The order of these members is relied on. Values at or below TCP_FAIL count as closed
			/// in SetConnectionState and ConnectionStateClosed, and values at or above VALIDATED
			/// count as validated. Inserting a member shifts those groupings.
			/// </summary>
			CLOSED,
			/// <summary>
			/// Counts as closed together with CLOSED, so entering it also resets the server time.
			/// Unlike CLOSED, it leaves IsStageClosedWithReconnect unchanged.
			/// </summary>
			TCP_FAIL,
			OPENING,
			OPEN,
			VALIDATED,
			/// <summary>
			/// Sits above VALIDATED, so Validated stays true in READY while Ready is true only
			/// here.
			/// </summary>
			READY,
		};

		private CoreMain coreMain;
		private LoginInfo loginInfo;
		private ServerInfo myServerInfo;
		/// <summary>
		/// Holds MaxValue until SetServerTime first runs; afterwards it holds the display-zone
		/// conversion of whatever time was passed.
		/// </summary>
		private System.DateTime myServerTime = System.DateTime.MaxValue;
		private ServerVersionInfo myServerVersionInfo;
		private FeatureEntitlements myFeatureEntitlements;

		/// <summary>
		/// Has no initializer, so a new instance starts in CLOSED, the enum's zero value.
		/// </summary>
		private ConState conState;
		private bool           sslOpened = false;
		private string         connectionStr = "";
		private string         validatedStr = "";
		/// <summary>
		/// Both keep-alive times hold NO_DATE until their setters are first called.
		/// </summary>
		private DateTime       lastKeepAliveSent =AspenDate.NO_DATE;
		private DateTime       lastKeepAliveRcvd = AspenDate.NO_DATE;

		private string         curConnectionEvent;
		/// <summary>
		/// Starts empty, so the first summary is always logged; the summary always contains
		/// separating spaces and so is never empty.
		/// </summary>
		private string         prevConnectionEvent = "";

		/// <summary>
		/// coreMain must be non-null because every setter raises events through it. Placeholder
		/// objects are created so the getters return values before the server has answered.
		/// </summary>
		public ConnectionInfo( CoreMain coreMain)
		{
			this.coreMain = coreMain;
			myServerInfo = new ServerInfo();
			myServerVersionInfo = new ServerVersionInfo();
			myFeatureEntitlements = new FeatureEntitlements();
			// A fresh LoginInfo starts with an empty history entry, so HostName and Login read as
			// empty strings until they are set.
			loginInfo = new LoginInfo();
		}

		[LocalizableCategory("Login Info", typeof(ConnectionInfo))]
		[Browsable(false)]
		public LoginInfo MyLoginInfo
		{
			// Returns the live instance, so changes made through it show up at once in HostName,
			// Login, Password and NewPassword.
			get { return loginInfo; }			
		}

		[LocalizableCategory("Login Info", typeof(ConnectionInfo))]
		[LocalizableDescription("HostName.Description", typeof(ConnectionInfo))]
		[ReadOnly(true)]
		public string HostName
		{
			get { return loginInfo.HostName; }
		}

		[LocalizableCategory("Login Info", typeof(ConnectionInfo))]
		[LocalizableDescription("Login.Description", typeof(ConnectionInfo))]
		[ReadOnly(true)]
		public string Login
		{
		    get { return loginInfo.Login; }
		}

		[LocalizableCategory("Login Info", typeof(ConnectionInfo))]
		[LocalizableDescription("Password.Description", typeof(ConnectionInfo))]
		[Browsable(false)]
		public string Password
		{
		    get { return loginInfo.Password; }
		}

		[LocalizableCategory("Login Info", typeof(ConnectionInfo))]
		[LocalizableDescription("NewPassword.Description", typeof(ConnectionInfo))]
		[Browsable(false)]
		public string NewPassword
		{
			get { return loginInfo.NewPassword; }
		}

		[LocalizableCategory("Connection Info", typeof(ConnectionInfo))]
		[Browsable(false)]
		public ConState ConnectionState
		{
		    get { return conState; }
		}

		[LocalizableCategory("Connection Info", typeof(ConnectionInfo))]
		[LocalizableDescription("ConnectState.Description", typeof(ConnectionInfo))]
		[ReadOnly(true)]
		public string ConnectState
		{
			// Builds the resource key from the enum name; for example, OPEN looks up
			// "ConnectionInfo_OPEN". LogConnectionEvent uses this text as the first part of its
			// summary.
			get { return CoreMain.GetLocalizedString("ConnectionInfo_"+conState.ToString()); }
		}

		/// <summary>
		/// The side effects for a state run before the new state is stored and before listeners are
		/// notified. Afterwards CONNECTION carries the enum value, CONNECTION_INFO carries this
		/// object, and the summary is logged. CLOSED and TCP_FAIL then also reset the server time,
		/// which raises SERVER_TIME and CONNECTION_STATUS_WINDOW.
		/// </summary>
		internal void SetConnectionState(ConState conState)
		{
			if (conState == ConState.CLOSED)
			{
				// stopAutoReconnect is read only at this moment. If it is false, a move to CLOSED
				// sets IsStageClosedWithReconnect to true.
				isStageClosedWithReconnect = !stopAutoReconnect;
			}
			else if (conState == ConState.VALIDATED)
			{
				// Runs only for VALIDATED, before that state is stored or announced.
				coreMain.ClearOnMsgSender();
			}
			// The parameter has the same name as the field, so "this." is needed; without it the
			// field would never change.
			this.conState = conState;
			coreMain.GlobalEvents.RaiseEvent(GlobalEvents.EventVals.CONNECTION, this.conState);
			coreMain.GlobalEvents.RaiseEvent(GlobalEvents.EventVals.CONNECTION_INFO,
				new ConnectionInfoEventArgs(this));
			// Runs after the store so that ConnectState in the summary shows the new state.
			LogConnectionEvent();

            // Compares the new state, which now equals the field. Reusing SetServerTime means
            // listeners also hear about the reset.
            if ( conState <= ConState.TCP_FAIL ) {
				SetServerTime( DateTime.MaxValue );
			}
		}

		//-----------------------------------------------------------------------------
		[LocalizableCategory("Connection Info", typeof(ConnectionInfo))]
		[LocalizableDescription("ConnectionStr.Description", typeof(ConnectionInfo))]
		[ReadOnly(true)]
		public string ConnectionStr
		{
		    get { return connectionStr; }
		}
		
		/// <summary>
		/// Logging happens only when the text changes, but the event and the summary check run on
		/// every call. A repeated string therefore still notifies CONNECTION_INFO listeners, while
		/// LogConnectionEvent drops the duplicate summary.
		/// </summary>
		internal void SetConnectionStr(string str)
		{
			if(connectionStr != str)
			{
				if(log.IsInfoEnabled) log.Info("Connection:"+str);
			}
			connectionStr = str;
			coreMain.GlobalEvents.RaiseEvent( GlobalEvents.EventVals.CONNECTION_INFO,
				new ConnectionInfoEventArgs(this));
			LogConnectionEvent();
		}

		//-----------------------------------------------------------------------------
		[LocalizableCategory("Connection Info", typeof(ConnectionInfo))]
		[LocalizableDescription("Validated.Description", typeof(ConnectionInfo))]
		[ReadOnly(true)]
		public bool Validated
		{
		    // True for both VALIDATED and READY.
		    get { return conState >= ConState.VALIDATED; }
		}
		public bool Ready
		{
		    get { return conState == ConState.READY; }
		}

		//-----------------------------------------------------------------------------
		[LocalizableCategory("Connection Info", typeof(ConnectionInfo))]
		[LocalizableDescription("ValidatedStr.Description", typeof(ConnectionInfo))]
		[ReadOnly(true)]
		public string ValidatedStr
		{
		    get { return validatedStr; }
		}

		/// <summary>
		/// Raises only CONNECTION_STATUS_WINDOW and does not call LogConnectionEvent. The new text
		/// therefore reaches the summary log only when another setter next logs.
		/// </summary>
		internal void SetValidatedStr(string str)
		{
			if(validatedStr != str)
			{
				// Reads Validated and Login as they are now, so calling
				// SetConnectionState(VALIDATED) first makes this line report true.
				if(log.IsInfoEnabled) log.Info("Validated:"+Validated+" as "+Login+", "+str);
			}
			validatedStr = str;
			coreMain.GlobalEvents.RaiseEvent( GlobalEvents.EventVals.CONNECTION_STATUS_WINDOW, null);
		}

		//-----------------------------------------------------------------------------
		[LocalizableCategory("Connection Info", typeof(ConnectionInfo))]
		[LocalizableDescription("SslOpened.Description", typeof(ConnectionInfo))]
		[ReadOnly(true)]
		public bool SslOpened
		{
		    get { return sslOpened; }
		}

		/// <summary>
		/// Only a change is stored and logged, but the events and the summary check fire on every
		/// call.
		/// </summary>
		internal void SetSslOpened(bool val)
		{
			if (sslOpened != val)
			{
				sslOpened = val;
			    log.Info("SslOpen:" + sslOpened + " to:" + HostName);
			}
			coreMain.GlobalEvents.RaiseEvent( GlobalEvents.EventVals.CONNECTION_INFO,
				new ConnectionInfoEventArgs(this));
			LogConnectionEvent();
		}

		//-----------------------------------------------------------------------------
		[LocalizableCategory("Connection Info", typeof(ConnectionInfo))]
		[LocalizableDescription("SocketConnected.Description", typeof(ConnectionInfo))]
		[ReadOnly(true)]
		public bool SocketConnected
		{
			// Reads coreMain's live socket flag rather than stored state, so it can disagree with
			// ConnectionState.
			get { return coreMain.Connected; }
		}

		//-----------------------------------------------------------------------------
		[LocalizableCategory("Connection Info", typeof(ConnectionInfo))]
		[LocalizableDescription("KeepAliveSentTime.Description", typeof(ConnectionInfo))]
		[ReadOnly(true)]
		public DateTime KeepAliveSentTime
		{
		    get { return lastKeepAliveSent; }
		}

		/// <summary>
		/// No change check: every call stores the time and redraws the status window. The summary
		/// log is not touched.
		/// </summary>
		internal void SetKeepAliveSentTime(DateTime val)
		{
			lastKeepAliveSent = val;
			coreMain.GlobalEvents.RaiseEvent(GlobalEvents.EventVals.CONNECTION_STATUS_WINDOW, null);
		}

		//-----------------------------------------------------------------------------
		[LocalizableCategory("Connection Info", typeof(ConnectionInfo))]
		[LocalizableDescription("KeepAliveRcvdTime.Description", typeof(ConnectionInfo))]
		[ReadOnly(true)]
		public DateTime KeepAliveRcvdTime
		{
		    get { return lastKeepAliveRcvd; }
		}

		/// <summary>
		/// Works the same way as SetKeepAliveSentTime, but for received keep-alives.
		/// </summary>
		internal void SetKeepAliveRcvdTime(DateTime val)
		{
			lastKeepAliveRcvd = val;
			coreMain.GlobalEvents.RaiseEvent(GlobalEvents.EventVals.CONNECTION_STATUS_WINDOW, null);
		}

		/// <summary>
		/// get connected server information after validation
		/// </summary>
		//-----------------------------------------------------------------------------
		[LocalizableCategory("Connection Info", typeof(ConnectionInfo))]
		[LocalizableDescription("ConnectedServerInfo.Description", typeof(ConnectionInfo))]
		[ReadOnly(true)]
		public ServerInfo ConnectedServerInfo
		{
		    get { return myServerInfo; }
		}

		/// <summary>
		/// Accepts null, and ConnectedServerInfo then returns null. CONNECTION_INFO listeners run
		/// before ServerTime takes val.Time, so during that event they see the previous server
		/// time.
		/// </summary>
		internal void SetConnectedServerInfo(ServerInfo val)
		{
			myServerInfo = val;
			coreMain.GlobalEvents.RaiseEvent( GlobalEvents.EventVals.CONNECTION_INFO,
				new ConnectionInfoEventArgs(this));
			LogConnectionEvent();
			if (val != null)
			{
				SetServerTime(val.Time);
			}
		}

		/// <summary>
		/// get connected server time gmt relative to displayed time zone
		/// </summary>
		//-----------------------------------------------------------------------------
		[LocalizableCategory("ServerTime Info", typeof(ConnectionInfo))]
		[ReadOnly(true)]
		public DateTime ServerTime
		{
		    get { return myServerTime; }
		}

		/// <summary>
		/// The field stores the display-zone conversion, while the SERVER_TIME event carries the
		/// raw argument. SetConnectionState passes DateTime.MaxValue here.
		/// </summary>
		internal void SetServerTime(DateTime time)
		{
			myServerTime = AspenTimeZoneInfo.ConvertFromUTCToDisplay(time);
			coreMain.GlobalEvents.RaiseEvent(GlobalEvents.EventVals.SERVER_TIME,
				new ServerTimeEventArgs(time));
			coreMain.GlobalEvents.RaiseEvent(GlobalEvents.EventVals.CONNECTION_STATUS_WINDOW, null);
		}

		/// <summary>
		/// get connected asapserver version
		/// </summary>
		//-----------------------------------------------------------------------------
		[LocalizableCategory("Connection Info", typeof(ConnectionInfo))]
		[LocalizableDescription("ConnectedServerVersion.Description", typeof(ConnectionInfo))]
		[ReadOnly(true)]
		public ServerVersionInfo ConnectedServerVersion
		{
		    get { return myServerVersionInfo; }
		}

		/// <summary>
		/// The summary holds only state, validated text and connection text. This call, like those
		/// for server info and SSL, therefore logs only if one of those three changed without being
		/// logged yet.
		/// </summary>
		internal void SetConnectedServerVersion(ServerVersionInfo val)
		{
			myServerVersionInfo = val;
			coreMain.GlobalEvents.RaiseEvent( GlobalEvents.EventVals.CONNECTION_INFO,
				new ConnectionInfoEventArgs(this));
			LogConnectionEvent();
		}

		/// <summary>
		/// get Feature Entitlements
		/// </summary>
		//-----------------------------------------------------------------------------
		[LocalizableCategory("Connection Info", typeof(ConnectionInfo))]
		[LocalizableDescription("Features.Description", typeof(ConnectionInfo))]
		[ReadOnly(true)]
		public SelreVel.Core.API.ServerConnection.FeatureEntitlements Features
		{
		    get { return myFeatureEntitlements; }
		}

		/// <summary>
		/// Replaces the whole entitlement object and raises CONNECTION_INFO, but writes no summary
		/// log.
		/// </summary>
		internal void SetFeatureEntitlements(FeatureEntitlements features)
		{
			myFeatureEntitlements = features;
			coreMain.GlobalEvents.RaiseEvent( GlobalEvents.EventVals.CONNECTION_INFO,
				new ConnectionInfoEventArgs(this));
		}
		
		[LocalizableCategory("Holiday Info", typeof(ConnectionInfo))]
		[LocalizableDescription("Holidays.Description", typeof(ConnectionInfo))]
		[TypeConverter(typeof(ArrayConverter))]
		[ReadOnly(true)]
		public HolidayInfo[] Holidays
		{
		    // Reads a process-wide singleton rather than per-connection data. ArrayConverter lets
		    // the grid expand each element.
		    get { return HolidayCollection.Instance.HolidayIDSet; }
		}

		[LocalizableCategory("Exchange Info", typeof(ConnectionInfo))]
		[LocalizableDescription("Exchanges.Description", typeof(ConnectionInfo))]
		[TypeConverter(typeof(ArrayConverter))]
		[ReadOnly(true)]
		public ExchangeInfo[] Exchanges
		{
		    // Like Holidays, this comes from a shared singleton and not from this connection.
		    get { return ExchangeCollection.Instance.ExchangeInfoSet; }
		}

		//-----------------------------------------------------------------------------
		public bool ConnectionStateClosed
		{
			// True for CLOSED and TCP_FAIL. OPENING and every later state count as not closed.
			get { return this.conState <= ConState.TCP_FAIL; }
		}
		
		//-----------------------------------------------------------------------------
		private void LogConnectionEvent()
		{
			// Example: state OPEN, empty validated text and connection text "x" give "<localized
			// OPEN>  x", with two spaces.
			curConnectionEvent = ConnectState+" "+ValidatedStr+" "+ConnectionStr;
			// Deduplicates, so repeated setter calls with unchanged values write nothing.
			if( curConnectionEvent != prevConnectionEvent )
			{
				// The log level is raised only around this one entry and then restored, so the
				// summary is written at INFO.
				LogManager.SetLogLevel(this, LogLevel.INFO);
			  	// only log facts about what we are up to.
				log.Info( curConnectionEvent );
				// Restores the level saved by SetLogLevel, so these two calls must stay paired
				// around the single log call.
				LogManager.RestoreLogLevel(this);
				// Updated only when logging, so the next call is compared against the last summary
				// that was written.
				prevConnectionEvent = curConnectionEvent;
			}
		}
		
		//-----------------------------------------------------------------------------
		private bool isStageClosedWithReconnect = false;
		/// <summary>
		/// Written only when moving to CLOSED and never cleared by later states, so after a
		/// reconnect it keeps its last CLOSED value.
		/// </summary>
		public bool IsStageClosedWithReconnect
		{
		    get { return isStageClosedWithReconnect; }
		}

		/// <summary>
		/// A later change has no effect until the next move to CLOSED.
		/// </summary>
		public bool stopAutoReconnect = false;

		public override string ToString()
		{
			// Builds a multi-line description without the password or new password.
			return "Host: "+HostName
			    +"\nLogin: "+Login
			    +"\nSslOpen:"+SslOpened
			    +"\nValidated: "+Validated+" - "+ValidatedStr
			    +"\nReady: "+Ready
			    +"\nConnection: "+ConnectionStr
			    ;
		}
	}
	
	// ///////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// The class holds the feature entitlements that the server granted
	/// to this instance of Aspect.
	/// </summary>
	[TypeConverter(typeof(LocalizableTypeConverter))]
	public class FeatureEntitlements
	{    // ---------------------------------------------------------------------------------------
		/// <summary>
		/// Decoded from OPT_MP together with OPT2_MP_PLUS and OPT2_MP_HELIX; the plus and helix
		/// bits count only when OPT_MP is set.
		/// </summary>
		public enum MarketProfileLevel
		{
			MARKET_PROFILE_NONE,
			MARKET_PROFILE_BASIC,
			MARKET_PROFILE_PLUS,
			MARKET_PROFILE_HELIX
		};

		/// <summary>
		/// Two separate bits map here. When both are set, LEVEL_2 wins.
		/// </summary>
		public enum OptionsLevel
		{
			OPTIONS_NONE,
			OPTIONS_LEVEL_1,
			OPTIONS_LEVEL_2
		};

		/// <summary>
		/// When both Kase bits are set, CORPORATE wins.
		/// </summary>
		public enum KaseLevel
		{
			KASE_NONE,
			KASE_CORPORATE,
			KASE_PERSONAL
		};

		/// <summary>
		/// These initializers match resetFeatures, so an object built either way starts with
		/// nothing granted.
		/// </summary>
		private int	            extraVideoCount = 0;
		private OptionsLevel    optionLevel = OptionsLevel.OPTIONS_NONE;
		private bool intraday = false;
		private bool daily = false;
		private bool tick = false;
		private MarketProfileLevel marketProfile = MarketProfileLevel.MARKET_PROFILE_NONE;
		private bool mesa = false;

		private bool demarkSeq = false;
		private bool demarkTDLine = false;
		private bool demarkOther = false;
		private bool editData = false;

		private KaseLevel       kase = KaseLevel.KASE_NONE;

		// defined in asapi\aserver\code\slevel.h
		// mask for extra video bits
		private const uint OPT_VIDCNT = 0x00000007;
		// options levels are mutually exclusive
		private const uint OPT_OPT_2 = 0x00000008;
		/// <summary>
		/// Each mask from here on is a single bit of FeatureBits. The OPT2 names share that one
		/// uint with the OPT names rather than using a second word.
		/// </summary>
		private const uint OPT_INTRADAY = 0x00000010;
		private const uint OPT_DAILY = 0x00000020;
		private const uint OPT_TICK = 0x00000040;
		private const uint OPT_MP = 0x00000080;
		private const uint OPT_OPT_1 = 0x00000100;
		private const uint OPT_MESA = 0x00000200;
		private const uint OPT2_DEMARK_SEQ = 0x00000400;
		private const uint OPT2_DEMARK_TDLINE = 0x00000800;
		private const uint OPT2_DEMARK_OTHER = 0x00001000;
		private const uint OPT2_EDIT_DATA = 0x00002000;
		// can't have both
		private const uint OPT2_KASE_CORP = 0x00004000;
		private const uint OPT2_KASE_IND = 0x00008000;

		/// <summary>
		/// Meaningful only when OPT_MP is set; without it they are ignored and MarketProfile stays
		/// NONE.
		/// </summary>
		private const uint OPT2_MP_PLUS = 0x00010000;
		private const uint OPT2_MP_HELIX = 0x00020000;

		//-----------------------------------------------------------------------------
		internal FeatureEntitlements()
		{
		    // Used by ConnectionInfo as a placeholder before the server replies, so every
		    // entitlement reads as none or false.
		    resetFeatures();
		}

		//-----------------------------------------------------------------------------
		internal FeatureEntitlements(Msg.asapServerResp.ValidateResponse message)
		{
			// Every field is reset before decoding, so any bit that is absent leaves its default.
			// message must be non-null, because FeatureBits is read without a check.
			resetFeatures();

			uint aserverFeatures = message.FeatureBits;

			// Masks the low three bits, giving a range of 0 to 7. Example: 0x35 & 0x7 = 5 extra
			// videos. The same 0x35 contains 0x10 and 0x20, so Intraday and Daily become true,
			// Tick stays false, and Chart reads true.
			setExtraVideoCount((int)(aserverFeatures & OPT_VIDCNT));
			
			// Checks OPT_OPT_2 first, so it wins over OPT_OPT_1. If neither bit is set, the reset
			// value OPTIONS_NONE remains.
			if( (aserverFeatures & OPT_OPT_2) != 0 )    setOptionLevel(OptionsLevel.OPTIONS_LEVEL_2);
			else if( (aserverFeatures & OPT_OPT_1) != 0) setOptionLevel(OptionsLevel.OPTIONS_LEVEL_1);

			setIntraday( (aserverFeatures & OPT_INTRADAY) != 0 );
			setDaily( (aserverFeatures & OPT_DAILY) != 0 );
			setTick( (aserverFeatures & OPT_TICK) != 0 );
		
			// Example: 0x00010080 gives PLUS, 0x00030080 gives HELIX, and 0x00010000 alone leaves
			// NONE because OPT_MP is missing.
			if( (aserverFeatures & OPT_MP) != 0 )
			{
				if( (aserverFeatures & OPT2_MP_HELIX) != 0 )
					setMarketProfile(MarketProfileLevel.MARKET_PROFILE_HELIX);
				else if( (aserverFeatures & OPT2_MP_PLUS) != 0 )
					setMarketProfile(MarketProfileLevel.MARKET_PROFILE_PLUS);
				else setMarketProfile(MarketProfileLevel.MARKET_PROFILE_BASIC);
			}
			setMesa( (aserverFeatures & OPT_MESA) != 0 );

			setDemarkSeq( (aserverFeatures & OPT2_DEMARK_SEQ) != 0 );
			setDemarkTDLine( (aserverFeatures & OPT2_DEMARK_TDLINE) != 0 );
			setDemarkOther( (aserverFeatures & OPT2_DEMARK_OTHER) != 0 );
			setEditData( (aserverFeatures & OPT2_EDIT_DATA) != 0 );

			// Corporate is checked first, so it wins when both bits are set. With neither bit,
			// KASE_NONE remains.
			if( (aserverFeatures & OPT2_KASE_CORP) != 0 )      setKase(KaseLevel.KASE_CORPORATE);
			else if( (aserverFeatures & OPT2_KASE_IND) != 0 )  setKase(KaseLevel.KASE_PERSONAL);
		}

		/// <summary>
		/// Uses the private setters, so the defaults go through the same path as decoded values.
		/// </summary>
		private void resetFeatures()
		{
		    setExtraVideoCount(0);
		    setOptionLevel( OptionsLevel.OPTIONS_NONE );
		    setIntraday(false);
		    setDaily(false);
		    setTick(false);
		    setMarketProfile(MarketProfileLevel.MARKET_PROFILE_NONE);
		    setMesa(false);
		    setDemarkSeq(false);
		    setDemarkTDLine(false);
		    setDemarkOther(false);
		    setEditData(false);
		    setKase(KaseLevel.KASE_NONE);
		}
		
		/// <summary>
		/// Number of additional video allowed.
		/// Does not effect TSL number of videos displayed at a time.
		/// If value is 0 new window (new video) does not open.
		/// A product such as Bond Monitor requires more than zero for aserver
		/// to accept subscriptions for pricing monitor.
		/// </summary>
		/// 
		//-----------------------------------------------------------------------------
		[LocalizableCategory("Feature Entitlements", typeof(FeatureEntitlements))]
		[LocalizableDescription("ExtraVideoCount.Description", typeof(FeatureEntitlements))]
		[ReadOnly(true)]
		public int ExtraVideoCount
		{
		    get { return extraVideoCount; }
		}
		/// <summary>
		/// Every setter in this class is private and called only from the constructors, so an
		/// instance never changes after it is built.
		/// </summary>
		private void setExtraVideoCount(int value)
		{
		    extraVideoCount = value;
		}
		
		//-----------------------------------------------------------------------------
		/// <summary>
		/// Options access level for opening the Tradestation option window.
		/// </summary>
		[LocalizableCategory("Feature Entitlements", typeof(FeatureEntitlements))]
		[LocalizableDescription("OptionLevel.Description", typeof(FeatureEntitlements))]
		[ReadOnly(true)]
		public OptionsLevel OptionLevel
		{
		    get { return optionLevel; }
		}
		private void setOptionLevel(OptionsLevel value)
		{
		    optionLevel = value;
		}
		
		//-----------------------------------------------------------------------------
		/// <summary>
		/// Any chart access.
		/// </summary>
		[LocalizableCategory("Feature Entitlements", typeof(FeatureEntitlements))]
		[LocalizableDescription("Chart.Description", typeof(FeatureEntitlements))]
		[ReadOnly(true)]
		public bool Chart
		{
		    // Has no bit of its own; it is true when any of the intraday, daily or tick grants is
		    // present.
		    get { return intraday || daily || tick; }
		}

		//-----------------------------------------------------------------------------
		/// <summary>
		/// intraday Chart access.
		/// </summary>
		[LocalizableCategory("Feature Entitlements", typeof(FeatureEntitlements))]
		[LocalizableDescription("Intraday.Description", typeof(FeatureEntitlements))]
		[ReadOnly(true)]
		public bool Intraday
		{
		    get { return intraday; }
		}
		private void setIntraday(bool value)
		{
		    intraday = value;
		}
		
		//-----------------------------------------------------------------------------
		/// <summary>
		/// daily Chart access.
		/// </summary>
		[LocalizableCategory("Feature Entitlements", typeof(FeatureEntitlements))]
		[LocalizableDescription("Daily.Description", typeof(FeatureEntitlements))]
		[ReadOnly(true)]
		public bool Daily
		{
		    get { return daily; }
		}
		private void setDaily(bool value)
		{
		    daily = value;
		}
		
		//-----------------------------------------------------------------------------
		/// <summary>
		/// tick Chart access.
		/// </summary>
		[LocalizableCategory("Feature Entitlements", typeof(FeatureEntitlements))]
		[LocalizableDescription("Tick.Description", typeof(FeatureEntitlements))]
		[ReadOnly(true)]
		public bool Tick
		{
		    get { return tick; }
		}
		private void setTick(bool value)
		{
		    tick = value;
		}
		
		//-----------------------------------------------------------------------------
		// MarketProfile Access
		[LocalizableCategory("Feature Entitlements", typeof(FeatureEntitlements))]
		[LocalizableDescription("MarketProfile.Description", typeof(FeatureEntitlements))]
		public MarketProfileLevel MarketProfile
		{
		    get { return marketProfile; }
		}
		private void setMarketProfile(MarketProfileLevel value)
		{
		    marketProfile = value;
		}
		
		//-----------------------------------------------------------------------------
		// MESA access
		[LocalizableCategory("Feature Entitlements", typeof(FeatureEntitlements))]
		[LocalizableDescription("Mesa.Description", typeof(FeatureEntitlements))]
		[ReadOnly(true)]
		public bool Mesa
		{
		    get { return mesa; }
		}
		private void setMesa(bool value)
		{
		    mesa = value;
		}
		
		//-----------------------------------------------------------------------------
		// Demark Sequential access
		[LocalizableCategory("Feature Entitlements", typeof(FeatureEntitlements))]
		[LocalizableDescription("DemarkSeq.Description", typeof(FeatureEntitlements))]
		[ReadOnly(true)]
		public bool DemarkSeq
		{
		    get { return demarkSeq; }
		}
		private void setDemarkSeq(bool value)
		{
		    demarkSeq = value;
		}
		
		//-----------------------------------------------------------------------------
		// Demark TD Line access
		[LocalizableCategory("Feature Entitlements", typeof(FeatureEntitlements))]
		[LocalizableDescription("DemarkTDLine.Description", typeof(FeatureEntitlements))]
		[ReadOnly(true)]
		public bool DemarkTDLine
		{
		    get { return demarkTDLine; }
		}
		private void setDemarkTDLine(bool value)
		{
		    demarkTDLine = value;
		}
		
		//-----------------------------------------------------------------------------
		// Demark Other access
		[LocalizableCategory("Feature Entitlements", typeof(FeatureEntitlements))]
		[LocalizableDescription("DemarkOther.Description", typeof(FeatureEntitlements))]
		[ReadOnly(true)]
		public bool DemarkOther
		{
		    get { return demarkOther; }
		}
		private void setDemarkOther(bool value)
		{
		    demarkOther = value;
		}
		
		//-----------------------------------------------------------------------------
		// Edit Data access
		[LocalizableCategory("Feature Entitlements", typeof(FeatureEntitlements))]
		[LocalizableDescription("EditData.Description", typeof(FeatureEntitlements))]
		[ReadOnly(true)]
		public bool EditData
		{
		    get { return editData; }
		}
		private void setEditData(bool value)
		{
		    editData = value;
		}
		
		//-----------------------------------------------------------------------------
		// Kase access
		[LocalizableCategory("Feature Entitlements", typeof(FeatureEntitlements))]
		[LocalizableDescription("Kase.Description", typeof(FeatureEntitlements))]
		[ReadOnly(true)]
		public KaseLevel Kase
		{
		    get { return kase; }
		}
		private void setKase(KaseLevel value)
		{
		    kase = value;
		}
		
		//-----------------------------------------------------------------------------
		public override string ToString()
		{
			// Returns an empty string, so a property grid or a string concatenation shows no text
			// for the object itself.
			return "";
		}
	}
}
