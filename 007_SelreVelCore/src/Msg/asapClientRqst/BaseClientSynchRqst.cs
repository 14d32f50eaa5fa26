/*
 * Lays out the 17-byte header shared by client requests to the server and carries per-request
 * timeout and retry state. Constructors write the length prefix (message length minus two), the
 * message type and the service code, and optionally QData and the sequence number. Properties read
 * and write these fields in Bytes in place. Header and packHeader copy bytes 2–16 out and back in,
 * so a header can move onto another request. For requests whose ResponseExpected is true,
 * CheckSetTimer arms a one-shot timer, and its expiry hands an error response to the sender's
 * timeout delegate. CanReRequest counts retries against a limit of five.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SelreVel.Core.API.FFPage;
using SelreVel.Core.API.Main;
using SelreVel.Core.Msg.asapServerResp;
using SelreVel.Core.Util;
using SelreVel.Logging;
using System.Reflection;

namespace SelreVel.Core.Msg.asapClientRqst {
	/// <summary>
	/// The super class for messages from q client to the server.
	/// </summary>
	internal class BaseClientSynchRqst : MelneRag {
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Header offsets: the service code byte is at 4, the QData byte at 5 and the 2-byte
		/// sequence number at 6–7.
		/// </summary>
		internal const int SERVICE_CODE_OFFSET = 4;
		internal const int QDATA_OFFSET = 5;
		internal const int SEQ_NUM_OFFSET = 6;
		internal const int EXPANSION_OFFSET = 8;
		internal const byte ZPAD = 0;
		/// <summary>The 17-byte asap header (length, type, service, qdata, seq, expansion); the body starts here.</summary>
		internal const int full_network_header_len = 17;
		internal const int HEADER_LEN = full_network_header_len;
		internal const int FIRST_DATA_OFFSET = full_network_header_len;
		internal const int START_OFFSET = full_network_header_len;
		// QData bits: real-time updates of a contract (legacy record, flex fields) as the program's
		// FindMultipleRqst gives them; the real-time bit of an object request.
		internal const byte Q_GET_CONTRACT_RQST_ORIG_RT = 0x01;
		internal const byte Q_GET_CONTRACT_RQST_FLEX_RT = 0x02;
		internal const byte Q_GET_OBJECT_REQUEST_RT = 0x01;
		// QData bits of a multi-packet upload; given nowhere, bit 0 marks the last packet as in a
		// blackbox request, bit 1 the first.
		internal const byte QDATA_LAST_PACKET = 0x01;
		internal const byte QDATA_INIT_PACKET = 0x02;
		// Service codes under the names the request classes use.
		internal const byte MT_GET_SERVER_VERSION_RQST = Services.GET_VERSION;
		internal const byte MT_GET_SERVER_INFO_RQST = Services.GET_AWDSINFO;
		internal const byte MT_GET_SERVER_TIME_RQST = Services.GET_AWDSTIME;
		internal const byte MT_GET_SERVR_TIME_ZONE_RQST = Services.GET_TZ_TEXT;
		internal const byte MT_GET_HLDY_RQST = Services.GET_HOLIDAYS;
		internal const byte MT_GET_EXCHANGE_INFO_RQST = Services.GET_XCHG_INFO;
		internal const byte MT_GET_CONTRACT_RQST = Services.GET_CONTRACT;
		internal const byte MT_GET_SYMBOL_RQST = Services.QFIND;
		internal const byte MT_GET_TICKS_RQST = Services.GET_TS;
		internal const byte MT_GET_BARS_RQST = Services.GET_BARS;
		internal const byte MT_NEWS_GET_NEWS_INDEX_REQUEST = Services.GET_NEWS_INDEX;
		internal const byte MT_NEWS_GET_STORY_STAT_REQUEST = Services.GET_STORY_INFO;
		internal const byte MT_NEWS_GET_STORIES_STAT_REQUEST = Services.GET_STORY_INFO_BATCH;
		internal const byte MT_GET_NEWS_STORY_RQST = Services.GET_NEWS_STORY;
		internal const byte MT_NEWS_GET_NUMBERED_STORY_BY_ID = Services.GET_NUMBERED_STORY;
		internal const byte MT_GET_FF_RQST = Services.GET_FF_PAGE;
		internal const byte MT_BT_GET_OBJECT = Services.GET_OBJECT;
		internal const byte MT_GET_DTN_NEWS_CATEGORIES_RQST = Services.DTN_GET_NEWS_KEY_LIST;
		internal const byte MT_BT_GET_FUND = Services.GET_FUND;

		/// <summary>
		/// Set by NotifyOfTimeout on the first expiry and by ResetTimer; read through IsTimedOut.
		/// </summary>
		private bool isTimedOut;
		/// <summary>
		/// Counts calls to CanReRequest; any nonzero value makes IsReRequest true.
		/// </summary>
		private ushort reRequestCnt;
		private static readonly int _reRequestLimit = 5;

		/// <summary>
		/// Captured from the sender in CheckSetTimer and called with an error response when the
		/// timer fires.
		/// </summary>
		private TimeOutCallbackDelegate timeoutDelegate;
		/// <summary>
		/// Created lazily by CheckSetTimer as a one-shot timer and reused when the request is armed
		/// again.
		/// </summary>
		private Timer timer;

		/// <summary>
		/// Constructor to be used only when reading a new message
		/// </summary>
		/// <param name="msg"></param>
		protected internal BaseClientSynchRqst(byte[] msg)
			: base(msg) {
			this.isTimedOut = false;
			this.reRequestCnt = 0;
			this.timer = null;
		}

		/// <summary>
		/// Constructor to be used to write out a new message
		/// </summary>
		/// <param name="msgLen">The Full length of the message</param>
		/// <param name="serviceCode">The service being requested of the server</param>
		protected internal BaseClientSynchRqst(int msgLen, byte serviceCode)
			: base(msgLen) {
			// Bytes 0–1 hold the length minus the two prefix bytes, so a 27-byte request stores
			// 25.
			BytePacker.pack2ByteNum(Bytes, 0, (uint)(msgLen - 2));
			MsgType = 1412;
			Service = serviceCode;
			isTimedOut = false;
			reRequestCnt = 0;
			this.timer = null;
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="request"></param>
		protected internal BaseClientSynchRqst(BaseClientSynchRqst request)
			: base(request) {
		}

		/// <summary>
		/// Unlike the two-argument constructor, this one also sets QData and the 2-byte sequence
		/// number at offset 6. It leaves the timeout and retry fields at their defaults.
		/// </summary>
		internal BaseClientSynchRqst(int msgLen, byte serviceCode, byte qdata, int mySeqNum)
			: base(msgLen) {
			BytePacker.pack2ByteNum(Bytes, 0, (uint)(msgLen - 2));
			MsgType = 1412;
			Service = serviceCode;
			QData = qdata;
			BytePacker.pack2ByteNum(Bytes, SEQ_NUM_OFFSET, (uint)mySeqNum);
		}

		/// <summary>
		/// Constructor to be used to write resize the message but maintain previous Seq #
		/// and part of the header
		/// </summary>
		/// <param name="msgLen"></param>
		/// <param name="serviceCode"> - should be same as used to construct bcsr!</param>
		/// <param name="bcsr"> - we will copy data after the header (everything after first 15 bytes)</param>
		protected internal BaseClientSynchRqst(int msgLen, byte serviceCode, BaseClientSynchRqst bcsr)
			: this(msgLen, serviceCode) {
			// Copies from offset 5 up to the shorter of the two lengths. This keeps QData, the
			// sequence number and the rest of the old header and body, while the new length
			// prefix, message type and service code stay as just written. If bcsr.MsgLen is 40 and
			// msgLen is 60, bytes 5–39 are copied; in the reverse case, the same bytes are copied
			// and the old tail is dropped.
			int bcsrLen = bcsr.MsgLen;
			int copyLen = bcsrLen < msgLen ? bcsrLen : msgLen;

			Array.Copy(bcsr.Bytes, QDATA_OFFSET, Bytes, QDATA_OFFSET, copyLen - QDATA_OFFSET);
		}

		internal virtual int Service {
			get { return Bytes[SERVICE_CODE_OFFSET]; }
			set { Bytes[SERVICE_CODE_OFFSET] = (byte)value; }
		}

		internal virtual int QData {
			get { return Bytes[QDATA_OFFSET]; }
			set { Bytes[QDATA_OFFSET] = (byte)value; }
		}

		internal int ExpansionLong {
			get { return BytePacker.unpack4ByteNum(Bytes, 13 /* skip QDATA , reqFlags , reqPriority, and init byte*/); }
			set { BytePacker.pack4ByteNum(Bytes, 13, (uint)value); }
		}

		internal virtual int Seqnum {
			get { return BytePacker.unpack2ByteNum(Bytes, SEQ_NUM_OFFSET); }
			set { BytePacker.pack2ByteNum(Bytes, SEQ_NUM_OFFSET, (uint)value); }
		}

		/// <summary>
		/// The part of the header which should NOT be altered due to combining packets
		/// </summary>
		internal virtual byte[] Header {
			get {
				// Returns bytes 2–16, the 15 header bytes after the length prefix. packHeader
				// writes the same span back, so a header taken from one request can be placed on
				// another whose length prefix differs.
				byte[] headData = new byte[15];
				// the length fields [0-1] and the service code [4-5]
				// variable part of header start after SERVICE_CODE_OFFSET: = 4
				Array.Copy(Bytes, //we skip the first 2 bytes - they are data reqLen - written when sent
							SERVICE_CODE_OFFSET - 2, headData, 0, 15);
				return headData;
			}
		}

		internal override string MsgName {
			get { return getService(Service); }
		}

		/// <summary>
		/// Will the server provide a ServerRepResp? (markets ask this question...)
		/// </summary>
		/// <returns></returns>
		internal bool IsReplyExpected() {
			// Only these three services are sent without a server reply. Every other code, listed
			// or not, expects one.
			switch (Service) {
				case Services.UPDATE_CONTRACT_NO_RESP:
				case Services.UPDATE_STOP:
				case Services.PUT_TS_TICK:
					return false;
				default:
					break;
			}
			return true;
		}

		internal virtual void packHeader(byte[] newHeader) {
			// Writes 15 bytes at offset 2, the same span that Header returns. newHeader needs at
			// least 15 bytes, or Array.Copy throws.
			Array.Copy(newHeader, 0, Bytes, 2, 15);
		}

		internal override bool sendIfNotValidated() {
			return false;
		}

		public override string ToString() {
			System.Text.StringBuilder sb = new System.Text.StringBuilder("BaseClientSynchRqst [");
			sb.Append("Service: " + BaseClientSynchRqst.getService(Service) + ", ");
			sb.Append("QData: 0x" + Convert.ToString(QData, 16) + ", ");
			sb.Append("SeqNum: " + Seqnum + ", ");
			sb.Append("MsgLen: " + MsgLen);
			sb.Append("]");
			return sb.ToString();
		}

		/// <summary>
		/// Maps a service code to a display name for ToString and MsgName. An unlisted code comes
		/// back in hex; for example, 255 gives "0xff".
		/// </summary>
		static internal string getService(int service) {
			switch (service) {
				case Services.VALIDATE:
					return "Validate";
				case Services.VALIDATE_LU:
					return "Validate Long User";
				case Services.GET_AWDSINFO:
					return "Get Server Info";
				case Services.GET_AWDSTIME:
					return "Get Server Time";
				case Services.GET_VERSION:
					return "Get Server Version";
				case Services.CREATE_CONTRACT:
					return "Create Contract";
				case Services.GET_CONTRACT:
					return "Get Contract";
				case Services.GET_CONTRACT_NO_UPDATE:
					return "Get Contract No Updates";
				case Services.GET_TS:
					return "Get Ticks";
				case Services.PUT_TS_TICK:
					return "Put Tick";
				case Services.GET_BARS:
					return "Get Bars";
				case Services.APPLY_BAR:
					return "Apply Bar";
				case Services.MAP_PSEUDO_2_REAL:
					return "Map Pseudo 2 Real";
				case Services.FIND_CONTRACT:
					return "Find Contract";
				case Services.QFIND:
					return "QFind";
				case Services.GET_NEXT_CONTRACT:
					return "Get Next Contract";
				case Services.UPDATE_CONTRACT:
					return "Get Contract For Update";
				case Services.DELETE_SYMBOL:
					return "Delete Symbol";
				case Services.UPDATE_STOP:
					return "Stop Updates";
				case Services.GET_NEXT_EXCH_CONT_BATCH:
					return "Get Next Exchange Contract";
				case Services.JACC_PUT_TS_TICK:
					return "JACC Put Tick";
				case Services.HISTORICAL_REFRESH:
					return "Historical Refresh";
				case Services.QMACRO:
					return "QMacros";
				case Services.GET_NEWS_INDEX:
					return "Get News Index";
				case Services.APPLY_BARS:
					return "Apply Bars";
				case Services.APPLY_TICKS:
					return "Apply Ticks";
				case Services.INVALIDATE:
					return "Invalidate";
				case Services.GET_TZ_TEXT:
					return "Get TZ Text";
				case Services.GET_HOLIDAYS:
					return "Get Holidays";
				case Services.GET_XCHG_INFO:
					return "Get Xchg Info";
				case Services.UPDATE_CONTRACT_NO_RESP:
					return "Update Contract";
				case Services.SET_NEWS_WATCH:
					return "Set News Watch";
				case Services.GET_STORY_INFO:
					return "Get Story Info";
				case Services.GET_STORY_INFO_BATCH:
					return "Get Story Info Batch";
				case Services.GET_NEWS_STORY:
					return "Get News Story";
				case Services.GET_NUMBERED_STORY:
					return "Get Numbered Story";
				case Services.GET_FF_PAGE:
					return "Get FF Page";
				case Services.REL_FF_PAGE:
					return "Rel FF Page";
				case Services.GET_OPT_XLAT_INFO:
					return "Get Option Xlat Info";
				case Services.GET_CURR_XLAT_INFO:
					return "Get Currency Xlat Info";
				case Services.GET_TZ_TABLES:
					return "Get TZ Tables";
				case Services.BUILD_DICTIONARY:
					return "Build Dictionary";
				case Services.GET_DICTIONARY:
					return "Get Dictionary";
				case Services.DB_GET_AWDS_PROFILE_NAMES:
					return "Get Profile Names";
				case Services.DB_GET_AWDS_PROFILE:
					return "Get Profile";
				case Services.DB_UPDATE_AWDS_PROFILE:
					return "Update Profile";
				case Services.DB_BIND_AWDS_PROFILE:
					return "Bind Profile";
				case AsapLongUser.DB_GET_AWDS_PROFILE_LU:
					return "Get Profile Long User";
				case AsapLongUser.DB_UPDATE_AWDS_PROFILE_LU:
					return "Update Profile Long User";
				case AsapLongUser.DB_BIND_AWDS_PROFILE_LU:
					return "Bind Profile Long User";
				case Services.DB_DEL_AWDS_PROFILE:
					return "Delete Profile";
				case Services.SET_PASSWORD:
					return "Set Password";
				case Services.GET_PLOG_DATA:
					return "Get PLog Data";
				case Services.CREATE_PLOG:
					return "Create PLog";
				case Services.GET_REGISTRATION:
					return "Get Registration";
				case Services.SET_REGISTRATION:
					return "Set Registration";
				case Services.GET_VENDOR_INFO:
					return "Get Vendor Info";
				case Services.GET_OBJECT:
					return "Get Object";
				case Services.FUTURE_OBJ_1:
					return "Future Object 1";
				case Services.FUTURE_OBJ_2:
					return "Future Object 2";
				case Services.FUTURE_OBJ_3:
					return "Future Object 3";
				case Services.DTN_GET_SEGMENT_LIST:
					return "DTN Get Segment List";
				case Services.DTN_GET_SEGMENT_DEF:
					return "DTN Get Segment Def";
				case Services.DTN_GET_DATA:
					return "DTN Get Data";
				case Services.DTN_GET_NEWS_KEY_LIST:
					return "DTN Get News Key List";
				case Services.DTN_GET_SEGMENT_CATEGORY_MAP:
					return "DTN Get Seg Cat Map";
				case Services.DTN_GET_ANIMATION:
					return "DTN Get Animations";
				case Services.DTN_FUTURE:
					return "DTN Future";
				case Services.LOOKUP_CONTRACT:
					return "Lookup Contract";
				case Services.SET_VENDOR_ACCOUNT:
					return "Set Vendor Account";
				case Services.SET_SERVER_PASSWORD:
					return "Set Server Password";
				case Services.GET_MONITOR_INFO:
					return "Get Monitor Info";
				case Services.FUTURE_ADMIN_4:
					return "Future Admin 4";
				case Services.FUTURE_ADMIN_5:
					return "Future Admin 5";
				case Services.FUTURE_ADMIN_6:
					return "Future Admin 6";
				case Services.FUTURE_ADMIN_7:
					return "Future Admin 7";
				case Services.FUTURE_ADMIN_8:
					return "Future Admin 8";
				case Services.FUTURE_ADMIN_9:
					return "Future Admin 9";
				case Services.FUTURE_ADMIN_10:
					return "Future Admin 10";
				case Services.DTN_GET_RT_ADDR:
					return "DTN Get RT Addr";
				case Services.DTN_GET_RT_LINE:
					return "DTN Get RT Line";
				case Services.SET_XCHG_USER:
					return "Set Xchg User";
				case Services.GET_NEWS_INDEX_WITH_TAGS:
					return "Get News Index With Tags";
				case Services.QFID_LU:
					return "Jacc Find Contract";
				case Services.DELETE_SYMBOL_WITH_TAGS:
					return "Delete Symbol With Tags";
				case Services.NEXT_CONTRACT_BATCH_WITH_TAGS:
					return "Get Next Contract With Tags";
				case Services.GET_FUND:
					return "Get Fund";
				case Services.PUT_FUND:
					return "Put Fund";
				case Services.JACC_FILE:
					return "Jacc File";
				case Services.VALIDATE_SERVER:
					return "Validate Server";
				case Services.GET_CONTRACT2:
					return "Get Contract2";
				case Services.JACC_FINDFID:
					return "Request FID";
				case Services.GET_EXT_TS_DATA:
					return "Get Ext TS";
				case Services.GET_DOM:
					return "Get DOM";
				case Services.GET_DOM_WITH_TAGS:
					return "Get Dom With Tags";
				case Asynch_Services.CLIENT_DATA:
					return "Client Data";
				case Services.JACC_THAI_NEWS:
					return "Thai News";
				case Services.GET_NEWSWVOL:
					return "Get All News Packets";
				case Services.BIND_SERVICE:
					return "Bind Secondary User";
				case Services.JACC_SERIAL_KEEPALIVE:
					return "Serial KeepAlive";
				case Services.JACC_FIND_MULTIPLE:
					return "Find Multiple";
				case Services.JACC_SET_SERVER_ID:
					return "Set Server ID";
				case Services.GET_XTICKER:
					return "Get XTicker";
				case Services.GET_XTICKER_WITH_TAGS:
					return "Get XTicker With Tags";
				case Services.GET_XTICKERS:
					return "Get Predefined XTickers";
				default:
					return "0x" + Convert.ToString(service, 16);
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread when the one-shot timer expires. The delegate receives an
		/// error response built for this request's sequence number. The first expiry also marks the
		/// request as timed out and stops the timer. Once ResetTimer has set the flag, later
		/// expiries still call the delegate but skip that branch.
		/// </summary>
		private void NotifyOfTimeout(object state) {
			if (log.IsDebugEnabled) {
				log.Debug("got timeout " + ToString());
			}
			if (timeoutDelegate != null) {
				timeoutDelegate(ServerSynchRespFactory.createErrResponse(Seqnum, 3, 0));
			}
			if (!isTimedOut) {
				isTimedOut = true;
				CancelTimer();
			}
		}

		/// <summary>
		/// Base requests report false, so CheckSetTimer arms no timer for them. Subclasses that
		/// wait for a reply override this.
		/// </summary>
		internal virtual bool ResponseExpected {
			get { return false; }
		}

		internal void CancelTimer() {
			if (this.timer != null) {
				// Setting both due time and period to Infinite stops the timer without disposing
				// it, so CheckSetTimer can restart it with Change.
				this.timer.Change(Timeout.Infinite, Timeout.Infinite);
			}
		}

		/// <summary>
		/// Does nothing unless ResponseExpected is true. A negative duration, which is the default,
		/// takes ServerRequestTimeoutMillis from the global config, and 0 fires at once. The timer
		/// fires only once because its period is Infinite; calling this again restarts the
		/// countdown on the same timer.
		/// </summary>
		internal void CheckSetTimer(CoreMain coreMain, long timerDuration = -1) {		//// in milliseconds
			if (this.ResponseExpected) {
				if (timerDuration < 0) {		//// Grab timeout duration from config if not assigned.
					timerDuration = coreMain.GlobalConfig.ServerRequestTimeoutMillis;
				}
				this.timeoutDelegate = coreMain.MsgSender.TimeoutDelegate;
				if (this.timer == null) {
					this.timer = new Timer(this.NotifyOfTimeout, null, timerDuration, Timeout.Infinite);
				} else {
					this.timer.Change(timerDuration, Timeout.Infinite);
				}
			}
		}

		internal bool IsTimedOut {
			get { return this.isTimedOut; }
		}

		internal void ResetTimer(CoreMain coreMain) {
			// Leaves isTimedOut true while re-arming, so IsTimedOut stays true across the retry.
			this.isTimedOut = true;
			CheckSetTimer(coreMain);
		}

		internal bool IsReRequest {
			get { return this.reRequestCnt > 0; }
		}

		internal bool CanReRequest() {
			// Increments before comparing, so the first five calls return true and the sixth and
			// later calls return false. The count keeps rising on each call.
			return ++this.reRequestCnt <= _reRequestLimit;
		}
	}
}
