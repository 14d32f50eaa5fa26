/*
 * Builds fixed-layout binary request messages for the client protocol. Each class derives from
 * BaseClientSynchRqst, which owns the Bytes buffer. A class either wraps a received byte array or
 * allocates a buffer of a computed length, then packs its fields at fixed byte offsets, with every
 * payload starting at offset 17. Properties read and write straight through to Bytes via
 * BytePacker or ASCII/UTF-8 copies, so the buffer is the main state apart from a few managed-only
 * values such as request IDs, an instrument ID and a news handler ID. Constructors size the buffer
 * from the variable-length string or array they carry, so every later write has to fit inside that
 * size. Several classes override ResponseExpected or ToString to say how the reply is awaited and
 * how the request is logged.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using AM.SelreVel.Core.API;
using AM.SelreVel.Core.API.ThaiNews;
using AM.SelreVel.Core.API.TimeServices;
using AM.SelreVel.Core.Util;
using ThaiCharacter.Silverlight;

namespace AM.SelreVel.Core.Msg
{
    namespace asapClientRqst
    {
        // == Z_eventControlProc [see gcceclnt.cpp]

        internal class QMacrosRqst : BaseClientSynchRqst
        {
            /// <summary>
            /// Payload after the 17-byte header: three 2-byte numbers at 17, 19 and 21, then the
            /// ASCII macro symbol from 23.
            /// </summary>
            private const int ALLSYM_OFFSET = 17;
            private const int OPTLIST_OFFSET = 19;
            private const int SORTMODE_OFFSET = 21;
            private const int MACRO_OFFSET = 23;

            internal QMacrosRqst(byte[] msg)
                : base(msg)
            { }

            /// <summary>
            /// Buffer length is 40 + symbol length + 1. For symbol "ABC" that is 44 bytes, which
            /// leaves the symbol at 23..25 and spare bytes after it. The numeric fields are set to
            /// zero explicitly before the symbol is written.
            /// </summary>
            internal QMacrosRqst(string symbol)
                : base(40 + symbol.Length + 1, (byte)17)
            {
                AllSym = 0;
                OptList = false;
                SortMode = 0;
                MacroSymbol = symbol;
            }

            #region fields

            internal int AllSym
            {
                get { return BytePacker.unpack2ByteNum(Bytes, ALLSYM_OFFSET); }
                set { BytePacker.pack2ByteNum(Bytes, ALLSYM_OFFSET, (uint)value); }
            }

            internal bool OptList
            {
                // Any nonzero 2-byte value reads as true, and the setter writes exactly 1 or 0, so
                // a packed flag always reads back as the bool it was set from.
                get { return BytePacker.unpack2ByteNum(Bytes, OPTLIST_OFFSET) == 0 ? false : true; }
                set { BytePacker.pack2ByteNum(Bytes, OPTLIST_OFFSET, value ? (uint)1 : (uint)0); }
            }

            internal int SortMode
            {
                get { return BytePacker.unpack2ByteNum(Bytes, SORTMODE_OFFSET); }
                set { BytePacker.pack2ByteNum(Bytes, SORTMODE_OFFSET, (uint)value); }
            }

            internal string MacroSymbol
            {
                get { return BytePacker.unpackString(Bytes, MACRO_OFFSET); }
                set
                {
                    // Copies only the characters, with no terminator and no length check, so the
                    // value must fit in the space the constructor reserved after MACRO_OFFSET.
                    byte[] portBytes = ASCIIEncoding.ASCII.GetBytes(value.ToCharArray());
                    Array.Copy(portBytes, 0, Bytes, MACRO_OFFSET, portBytes.Length);
                }
            }
            #endregion

            #region inherited properties
            /// <summary>
            /// Overrides the base answer so this request is flagged as expecting a reply.
            /// </summary>
            internal override bool ResponseExpected { get { return true; } }
            #endregion

            #region ToString override

            /// <summary>
            /// Starts with the base class text and appends each field as read back from the buffer,
            /// so the log shows what the bytes actually hold.
            /// </summary>
            override public string ToString()
            {
                return base.ToString() + "QMacrosRqst "
                    + "Macro:" + MacroSymbol + " "
                    + "AllSym:" + AllSym.ToString() + " "
                    + "OptList:" + OptList.ToString() + " "
                    + "SortMode:" + SortMode.ToString()
                ;
            }
            #endregion
        }

        internal class SerialKeepAliveRqst : BaseClientSynchRqst
        {
            /// <summary>
            /// 21 bytes is the 17-byte header plus the single 4-byte serial number packed at
            /// DATA_OFFSET.
            /// </summary>
            private const int DATA_OFFSET = 17;
            private const int MSG_LEN = 21;

            internal SerialKeepAliveRqst(byte[] msg)
                : base(msg)
            {
            }

            /// <summary>
            /// Built as message type 100. ResponseExpected is not overridden here, so the base
            /// class decides whether a reply is awaited.
            /// </summary>
            internal SerialKeepAliveRqst(int serialNo)
                : base(MSG_LEN, (byte)100)
            {
                BytePacker.pack4ByteNum(Bytes, DATA_OFFSET, serialNo);
            }
        }

        internal class SetNewsWatchRqst : BaseClientSynchRqst
        {
            internal SetNewsWatchRqst(byte[] msg) : base(msg) { }

            /// <summary>
            /// Needs only the 17-byte header. The flag travels in the base QData value rather than
            /// in a payload.
            /// </summary>
            internal SetNewsWatchRqst(bool enable)
                : base(17 /*size*/, (byte)20) 
            {
                this.Enabled = enable;
            }       

            #region fields

            internal bool Enabled
            {
                get
                {
                    // Any nonzero QData counts as enabled, and the setter stores 1 or 0.
                    return ((QData == 0) ? false : true);
                }
                set
                {
                    this.QData = (value ? 1 : 0);
                }
            }
            #endregion

            /// <summary>
            /// Appends the flag to the base ToString text, not to the base ToDebugString.
            /// </summary>
            public override string ToDebugString()
            {
                return base.ToString()
                    + " Enabled:" + Enabled.ToString();
            }
        }

        internal class StopUpdatesRqst : BaseClientSynchRqst
        {
            /// <summary>
            /// Layout is a 2-byte count at 17, then one 4-byte number per entry from 19.
            /// </summary>
            internal const int COUNT_OFFSET = 17;
            internal const int COUNT_LEN = 2;
            internal const int INUMS_OFFSET = 19;
            internal const int INUM_LEN = 4;

            /// <summary>
            /// Buffer length is 19 + 4 per entry, so three entries give 31 bytes. Count is written
            /// before Inums, but the Inums setter walks the array it is given, not Count.
            /// </summary>
            internal StopUpdatesRqst(int[] inums)
                : base(19 + (inums.Length * 4), (byte)14)
            {
                this.Count = inums.Length;
                this.Inums = inums;

                // After packing the payload, this overwrites header byte 8 with 1 and packs the
                // value 3 as a 2-byte number at offset 8 + 3 = 11.
                base.Bytes[8] = (byte)1;
                BytePacker.pack2ByteNum(base.Bytes, 8 + 3, 3);
            }
            #region fields

            internal int Count
            {
                get
                {
                    return BytePacker.unpack2ByteNum(Bytes, COUNT_OFFSET);
                }
                set
                {
                    BytePacker.pack2ByteNum(Bytes, COUNT_OFFSET, (uint)value);
                }
            }

            /// <summary>
            /// The getter trusts Count to size its result and reads one 4-byte entry per count. The
            /// setter writes value.Length entries, so Count and the array must agree for a round
            /// trip.
            /// </summary>
            internal int[] Inums
            {
                get
                {
                    int count = this.Count;
                    int[] _inums = new int[count];

                    for (int i = 0; i < count; i++)
                        _inums[i] = BytePacker.unpack4ByteNum(Bytes, INUMS_OFFSET + (i * 4));
                    return _inums;
                }
                set
                {
                    for (int i = 0; i < value.Length; i++)
                        BytePacker.pack4ByteNum(Bytes, INUMS_OFFSET + (i * 4), (uint)value[i]);
                }
            }
            #endregion

            #region ToString override

            /// <summary>
            /// Shows the count and only the first entry of the list.
            /// </summary>
            public override string ToString()
            {
                return "StopUpdatesRqst " 
                    + "Count: " + this.Count.ToString() + " "
                    + "Inum: " + this.Inums[0].ToString();
            }
            #endregion
        }

        internal sealed class ThaiNewsRqst : BaseClientSynchRqst
        {
            /// <summary>
            /// Only the handler's ID is stored. The ThaiNewsHandler property looks the handler up
            /// again by this ID on every access.
            /// </summary>
            private int handlerID;
            private TQNewsMessageBase msg;
            private const int DATA_OFFSET = 17;

            /// <summary>
            /// The raw news bytes are parsed once into msg, so the type checks below do not re-read
            /// the buffer. The same bytes are also copied verbatim after the header, which is why
            /// the buffer length is 17 + data.Length.
            /// </summary>
            internal ThaiNewsRqst(byte[] data, int mySeqNum, ThaiNewsHandler tnHandler)
                : base(17 + data.Length, (byte)97, (byte)0, mySeqNum)
            {
                msg = TQNewsMessageBase.factory(data);
                for (int i = 0; i < data.Length; i++)
                {
                    this.Bytes[DATA_OFFSET + i] = data[i];
                }
                this.handlerID = tnHandler.ID;
            }

            internal ThaiNewsHandler ThaiNewsHandler
            {
                get
                {
                    return ThaiNewsHandler.GetNewsMessageHandler(this.handlerID);
                }
            }

            internal TQNewsMessageBase TQMsg
            {
                get
                {
                    return msg;
                }
            }

            /// <summary>
            /// Decided per message from the parsed type: every type except the one named in the
            /// inline note expects a reply.
            /// </summary>
            internal override bool ResponseExpected
            {
                get
                {
                    return (this.TQMsg.getMessageType()  != 5);    // 5 is heart beat, no response
                }
            }

            public int MessageType
            {
                get
                {
                    return TQMsg.getMessageType();
                }
            }

            /// <summary>
            /// Combines the full type name with the base class text.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(GetType().FullName);
                sb.Append(base.ToString() + "]");
                return sb.ToString();
            }
        }

        /// <summary>
        /// Login request whose layout must match the native server's. The two building constructors
        /// produce two different lengths under one message type, and only the longer one has room
        /// for the URL area.
        /// </summary>
        internal class ValidateLongUserRqst : BaseClientSynchRqst
        {
            // corresponds to same named constants in gcceclnt.cpp and ml_AcctMag.h 

            #region native message offsets

            private const int LOGIN_OFFSET = 17;
            /// <summary>
            /// The login field spans 17..144, so the password field begins right after it at 145.
            /// The new password follows 12 bytes later at 157.
            /// </summary>
            private const int LOGIN_LEN = 128;

            private const int PASSWORD_OFFSET = 145;
            private const int PASSWORD_LEN = 12;

            private const int NEW_PASSWORD_OFFSET = 157;

            private const int VERSION_OFFSET = 169; // C++ its the CLIENT VERSION field
            private const int VERSION_LEN = 80;

            private const int SRV_ADDR_OFFSET = 249;
            private const int SRV_ADDR_LEN = 128;

            private const int PORT_OFFSET = 377;
            private const int PORT_LEN = 4;

            private const int IP_OFFSET = 381;
            private const int IP_LEN = 4;

            /// <summary>
            /// Ends after the 4-byte IP field: 381 + 4 = 385, the full length of the request from
            /// the older constructor.
            /// </summary>
            private const int VALIDATE_MSG_LEN = IP_OFFSET + IP_LEN;

            private const int RESERVED_JACC_NEWFIELD_SPACE = 128;

            /// <summary>
            /// The AM info area starts after 128 reserved bytes: 385 + 128 = 513. The URL server
            /// string is written at this same offset.
            /// </summary>
            private const int AM_INFO_OFFSET = VALIDATE_MSG_LEN + RESERVED_JACC_NEWFIELD_SPACE;
            private const int AM_INFO_LEN = 255;

            private const int URL_SERVER_OFFSET = AM_INFO_OFFSET;
            /// <summary>
            /// 385 + 128 + 255 = 768, the maximum length of the request from the newer constructor.
            /// </summary>
            private const int VALIDATE_AM_MSG_LEN = VALIDATE_MSG_LEN +
                RESERVED_JACC_NEWFIELD_SPACE + AM_INFO_LEN;

            // OA new enhashment: client will notify its operating system info to server.
            // OSNAME(5), DEVICE(10), CONNECTION(5), OSVERSION(10), BROWSERNAME(10)   --> AspenDesktop msg
            private const int OSNAME_OFFSET = 249;
            /// <summary>
            /// The system-info fields from 249 up to 299 lie inside the 128-byte server address
            /// range that also starts at 249, so they share those bytes.
            /// </summary>
            private const int OSNAME_LEN = 5;

            private const int DEVICE_OFFSET = 254;
            private const int DEVICE_LEN = 10;

            private const int CONNECTION_OFFSET = 264;
            private const int CONNECTION_LEN = 5;

            private const int OSVERSION_OFFSET = 269;
            private const int OSVERSION_LEN = 10;

            private const int BROWSER_NAME_OFFSET = 279;
            private const int BROWSER_NAME_LEN = 10;

            private const int APPLICATION_NAME_OFFSET = 289;
            private const int APPLICATION_NAME_LEN = 10;

            // OA enhancemnet: -> url_server
            // Points to the memory location where we should write the url server for old clients, which are still
            // expecting to read the url there, we don't need this once we onboard them to the new authenticationV2 mode
            private const int URL_SERVER_LEGACY_OFFSET = 299;

            private const byte VALIDATE_QDATA = 17;

            #endregion


            #region fields

            internal string Login
            {
                // Read back upper-cased, whatever case was packed.
                get { return BytePacker.unpackString(Bytes, LOGIN_OFFSET).ToUpper(); } 
            }

            internal string OSName
            {
                get { return BytePacker.unpackString(Bytes, OSNAME_OFFSET); }
                set
                {
                    // Like the other info setters below, this copies raw ASCII with no length cap.
                    // Callers must keep each value within its *_LEN slot, or it spills into the
                    // next field.
                    byte[] b = ASCIIEncoding.ASCII.GetBytes(value.ToCharArray());
                    Array.Copy(b, 0, Bytes, OSNAME_OFFSET, b.Length);
                }
            }

            internal string OSVersion
            {
                get { return BytePacker.unpackString(Bytes, OSVERSION_OFFSET); }
                set
                {
                    byte[] b = ASCIIEncoding.ASCII.GetBytes(value.ToCharArray());
                    Array.Copy(b, 0, Bytes, OSVERSION_OFFSET, b.Length);
                }
            }

            internal string Device
            {
                get { return BytePacker.unpackString(Bytes, DEVICE_OFFSET); }
                set
                {
                    byte[] b = ASCIIEncoding.ASCII.GetBytes(value.ToCharArray());
                    Array.Copy(b, 0, Bytes, DEVICE_OFFSET, b.Length);
                }
            }

            internal string Connection
            {
                get { return BytePacker.unpackString(Bytes, CONNECTION_OFFSET); }
                set
                {
                    byte[] b = ASCIIEncoding.ASCII.GetBytes(value.ToCharArray());
                    Array.Copy(b, 0, Bytes, CONNECTION_OFFSET, b.Length);
                }
            }

            internal string BrowserName
            {
                get { return BytePacker.unpackString(Bytes, BROWSER_NAME_OFFSET); }
                set
                {
                    byte[] b = ASCIIEncoding.ASCII.GetBytes(value.ToCharArray());
                    Array.Copy(b, 0, Bytes, BROWSER_NAME_OFFSET, b.Length);
                }
            }

            internal string ApplicationName
            {
                get { return BytePacker.unpackString(Bytes, APPLICATION_NAME_OFFSET); }
                set
                {
                    byte[] b = ASCIIEncoding.ASCII.GetBytes(value.ToCharArray());
                    Array.Copy(b, 0, Bytes, APPLICATION_NAME_OFFSET, b.Length);
                }
            }

            internal string UrlServer
            {
                get { 
                    // Requests from the older constructor are 385 bytes, shorter than
                    // URL_SERVER_OFFSET 513. They have no URL area, so an empty string is returned
                    // instead of reading past the buffer.
                    if (Bytes.Length <= URL_SERVER_OFFSET)
                        return String.Empty;
                    else
                        return BytePacker.unpackString(Bytes, URL_SERVER_OFFSET);
                }
                set 
                {
                    byte[] b = ASCIIEncoding.ASCII.GetBytes(value.ToCharArray());
                    // Truncates to AM_INFO_LEN (255). The constructor has already sized the buffer
                    // to hold the URL plus one byte, capped at 768 = 513 + 255. The legacy copy at
                    // 299 is limited to 377 - 299 = 78 bytes, so it stops before the port field.
                    Array.Copy(b, 0, Bytes, URL_SERVER_OFFSET, Math.Min(b.Length, AM_INFO_LEN));
                    // In the new ValidateUserRqst message, which is part of AuthMag v2 handshake, we are no longer sending
                    // the UrlServer in LoginRequest we built in the AmInfo field. For backwards compatibility, we also copy the 
                    // the Url to the old field, we can remove this as soon as we get rid of the AuthMagV1 messages, but as before
                    // we are currently overloading the same message type with both message formats the only way to pass the Url in
                    // V1 mode is by copying it to both fields
                    Array.Copy(b, 0, Bytes, URL_SERVER_LEGACY_OFFSET, Math.Min(b.Length, PORT_OFFSET - URL_SERVER_LEGACY_OFFSET));

                }
            }

            /// <summary>
            /// Kept only in managed state. It reaches the buffer only through the version string
            /// that the constructors write.
            /// </summary>
            internal string LoginType
            {
                get { return _strLoginType; }
                set { _strLoginType = value; }
            }
            /// <summary>
            /// Defaults to "OA". The older constructor uses this default, because field
            /// initializers run before its body.
            /// </summary>
            private string _strLoginType = "OA";
        

            #endregion

            /// <summary>
            /// Wraps a received or prebuilt buffer, and the managed login type keeps its default.
            /// </summary>
            internal ValidateLongUserRqst(byte[] msg)
                : base(msg)
            {
            }

            /// <summary>
            /// Old style auth request, we should be eventually replacing this in all usages with the variant that takes the urlServer
            /// </summary>
            /// <param name="login"></param>
            /// <param name="password"></param>
            /// <param name="newPassword"></param>
            /// <param name="mySeqNum"></param>
            internal ValidateLongUserRqst(string login, string password, string newPassword, int mySeqNum)
                : base(VALIDATE_MSG_LEN, (byte)75, (byte)17, mySeqNum)
            {
                // The login is copied without a length check into the 128-byte login field.
                byte[] b = ASCIIEncoding.ASCII.GetBytes(login.ToCharArray());
                Array.Copy(b, 0, Bytes, LOGIN_OFFSET, b.Length);

                // Each password is mangled by Protect, converted to bytes by HexUtils and placed
                // in its own field. A null new password leaves that field as allocated.
                Protect p = new Protect();

                string mangled = p.mangle_pw(password);
                byte[] passwordBytes = HexUtils.convert(mangled);
                Array.Copy(passwordBytes, 0, Bytes, PASSWORD_OFFSET, passwordBytes.Length);

                if (newPassword != null)
                {
                    mangled = p.mangle_pw(newPassword);
                    passwordBytes = HexUtils.convert(mangled);
                    Array.Copy(passwordBytes, 0, Bytes, NEW_PASSWORD_OFFSET, passwordBytes.Length);
                }

                // Writes "OA APP=AD" here, bounded by the 80-byte version field.
                BytePacker.writeString(Bytes, _strLoginType + " APP=AD", VERSION_OFFSET, VERSION_LEN);
            }

            /// <summary>
            /// Constructor for the new style auth requests used for generating tokens. Note: this uses a greater length than
            /// the old auth message and also writes the URL server and the IP address.
            /// </summary>
            /// <param name="login"></param>
            /// <param name="password"></param>
            /// <param name="newPassword"></param>
            /// <param name="mySeqNum"></param>
            internal ValidateLongUserRqst(string login, string password, string newPassword, int mySeqNum, string urlServer, string loginType = "OA", byte[] ipAddr = null)
                : base(Math.Min(VALIDATE_AM_MSG_LEN, URL_SERVER_OFFSET + (urlServer == null ? 0 : urlServer.Length) + 1 /* include null string terminator*/), (byte)75, (byte)17, mySeqNum) 
            {
                // Buffer length is min(768, 513 + URL length + 1). A 3-character URL gives 517
                // bytes, a null URL gives 514, and a 300-character URL is capped at 768. The login
                // and password steps are the same as in the older constructor.
                byte[] b = ASCIIEncoding.ASCII.GetBytes(login.ToCharArray());
                Array.Copy(b, 0, Bytes, LOGIN_OFFSET, b.Length);

                Protect p = new Protect();
                string mangled = p.mangle_pw(password);
                byte[] passwordBytes = HexUtils.convert(mangled);
                Array.Copy(passwordBytes, 0, Bytes, PASSWORD_OFFSET, passwordBytes.Length);

                if (newPassword != null)
                {
                    mangled = p.mangle_pw(newPassword);
                    passwordBytes = HexUtils.convert(mangled);
                    Array.Copy(passwordBytes, 0, Bytes, NEW_PASSWORD_OFFSET, passwordBytes.Length);
                }

                string ipInfo = String.Empty;

                // The login type is stored first so that the version string below uses the
                // caller's value rather than the default.
                _strLoginType = loginType;
                // With an IP address, the version string gains " ||" and the address in text form.
                // IPAddress accepts 4- or 16-byte arrays.
                ipInfo = ipAddr == null ? string.Empty : (" ||" + (new IPAddress(ipAddr)).ToString());
                BytePacker.writeString(Bytes, _strLoginType + " APP=AD" + ipInfo, VERSION_OFFSET, VERSION_LEN);
                if (ipAddr != null && ipAddr.Length != 0)
                {
                    // Only 4 bytes fit the IP field, so a 16-byte address keeps just its first 4
                    // bytes here.
                    Array.Copy(ipAddr, 0, Bytes, IP_OFFSET, Math.Min(ipAddr.Length, IP_LEN));
                }


                // Written last through UrlServer, which also fills the legacy field at 299. With a
                // null URL, both areas stay as allocated.
                if (urlServer != null)
                    UrlServer = urlServer;
            }

            /// <summary>
            /// Returns true for this request type whatever its contents.
            /// </summary>
            internal override bool sendIfNotValidated()
            {
                return true;
            }

            public override string ToString()
            {
                return "ValidateLongUserRqst [" + base.ToString() + "]";
            }
        }


        // == ButtonNewsProc [see gcceclnt.cpp]

        internal class GetBarsNativeRqst : BaseClientSynchRqst
        {
            /// <summary>
            /// The field constructor passes this value as the third base-constructor byte. The
            /// value 0 is defined alongside it.
            /// </summary>
            internal const int IGNORE_DELETED_BARS = 1;
            internal const int INCLUDED_DELETED_BARS = 0;

            /// <summary>
            /// Fixed layout from 17: inum (4 bytes), bars back (2), bar width (2), start and end
            /// times (4 each), a 2-byte flag, a 33-byte request ID, then the symbol from 68.
            /// </summary>
            private const int INUM_OFFSET = 17;
            private const int INUM_LEN = 4;

            private const int BARBACK_OFFSET = 21;
            private const int BARBACK_LEN = 2;

            private const int BAR_WIDTH_OFFSET = 23;
            private const int BAR_WIDTH_LEN = 2;

            private const int START_TIME_OFFSET = 25;
            private const int START_TIME_LEN = 4;

            private const int END_TIME_OFFSET = 29;
            private const int END_TIME_LEN = 4;

            private const int IS_TIMEANDSALE_OFFSET = 33;
            private const int IS_TIMEANDSALE_LEN = 2;

            private const int REQUESTID_OFFSET = 35;
            private const int REQUESTID_LEN = 33;

            internal const int GET_BARS_RQST_LEN = 68;
            internal const int SYMBOL_OFFSET = 68;

            internal const int SERVER_DAILY_BAR = 1440;

            /// <summary>
            /// Neither instID nor requestID is read from the buffer. Both live only in this object,
            /// so an instance built from a received buffer has them unset.
            /// </summary>
            private int instID;
            private String requestID;

            #region constructors

            internal GetBarsNativeRqst(byte[] msg)
                : base(msg)
            {
            }
            internal GetBarsNativeRqst(int inum, int barback, DateTime startTime, DateTime endTime, uint barWidth, int instID, string requestID, int timeandsale, string symbol)
                : base(GET_BARS_RQST_LEN + symbol.Length + 1, (byte)144, (byte)IGNORE_DELETED_BARS, 1)
            {
                // Buffer length is 68 + symbol length + 1, so symbol "AAPL" gives 73 bytes. The
                // constructor passes a fixed 1 as the last base argument.
                this.Inum = inum;
                this.BarBack = barback;
                this.StartTime = startTime;
                this.EndTime = endTime;
                this.BarWidth = barWidth;
                this.InstID = instID;
                this.IsTimeAndSale = timeandsale;
                this.Symbol = symbol;
                // The ID is packed into the 33-byte native field and also kept in the managed
                // field that RequestID returns.
                this.RequestID_Native = requestID;

                this.requestID = requestID;

            }
            #endregion

            #region fields

            internal string Symbol
            {
                get
                {
                    return BytePacker.unpackString(Bytes, SYMBOL_OFFSET);
                }
                set
                {
                    // Copies the symbol bytes with no terminator. The constructor's extra byte
                    // leaves room for one after them.
                    byte[] portBytes = ASCIIEncoding.ASCII.GetBytes(value.ToCharArray());
                    Array.Copy(portBytes, 0, Bytes, SYMBOL_OFFSET, portBytes.Length);
                }
            }

            internal string RequestID_Native
            {
                get
                {
                    return BytePacker.unpackString(Bytes, REQUESTID_OFFSET);
                }
                set
                {
                    byte[] reqIDBytes = ASCIIEncoding.ASCII.GetBytes(value.ToCharArray());
                    Array.Copy(reqIDBytes, 0, Bytes, REQUESTID_OFFSET, reqIDBytes.Length);
                }
            }

            internal string RequestID
            {
                get
                {
                    return requestID;
                }
            }

            internal int Inum
            {
                get
                {
                    // Read as a 4-byte number from INUM_OFFSET, the first payload field.
                    return BytePacker.unpack4ByteNum(Bytes, INUM_OFFSET);
                }
                set
                {
                    BytePacker.pack4ByteNum(Bytes, INUM_OFFSET, (uint)value);
                }
            }

            internal int InstID
            {
                get { return instID; }
                set { instID = value; }
            }

            internal int BarBack
            {
                get
                {
                    return BytePacker.unpack2ByteNum(Bytes, BARBACK_OFFSET);
                }
                set
                {
                    BytePacker.pack2ByteNum(Bytes, BARBACK_OFFSET, (int)value);
                }
            }

            internal uint BarWidth
            {
                get
                {
                    return (uint)BytePacker.unpack2ByteNum(Bytes, BAR_WIDTH_OFFSET);
                }
                set
                {
                    BytePacker.pack2ByteNum(Bytes, BAR_WIDTH_OFFSET, value);
                }
            }

            /// <summary>
            /// Times are converted through AspenDate to an integer count and stored in 4 bytes. The
            /// getter converts back the same way, so a round trip keeps only the precision that
            /// count carries.
            /// </summary>
            internal DateTime StartTime
            {
                get
                {
                    int startTimeInt = BytePacker.unpack4ByteNum(Bytes, START_TIME_OFFSET);
                    return AspenDate.minsSince1900Factory(startTimeInt);
                }
                set
                {
                    uint start = (uint)AspenDate.getMinsSince1900(value);
                    BytePacker.pack4ByteNum(Bytes, START_TIME_OFFSET, start);
                }
            }

            /// <summary>
            /// Stored as a 2-byte number at 33, between the end time and the request ID.
            /// </summary>
            internal int IsTimeAndSale
            {
                get
                {
                    int ist = BytePacker.unpack2ByteNum(Bytes, IS_TIMEANDSALE_OFFSET);
                    return ist;
                }
                set { BytePacker.pack2ByteNum(Bytes, IS_TIMEANDSALE_OFFSET, (uint)value); }
            }

            internal DateTime EndTime
            {
                get
                {
                    int endTimeInt = BytePacker.unpack4ByteNum(Bytes, END_TIME_OFFSET);
                    return AspenDate.minsSince1900Factory(endTimeInt);
                }
                set
                {
                    uint end = (uint)AspenDate.getMinsSince1900(value);
                    BytePacker.pack4ByteNum(Bytes, END_TIME_OFFSET, end);
                }
            }
            #endregion

            #region inherited properties
            /// <summary>
            /// Flags this request as expecting a reply.
            /// </summary>
            internal override bool ResponseExpected { get { return true; } }
            #endregion

            /// <summary>
            /// Lists fields read back from the buffer, then appends the base text and a closing
            /// bracket.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(GetType().FullName);
                sb.Append("[ " + "Inum: " + Inum.ToString());
                sb.Append(", " + "BarWidth: " + BarWidth.ToString());
                sb.Append(", " + "StartTime: " + StartTime.ToString());
                sb.Append(", " + "EndTime: " + EndTime.ToString());

                sb.Append(base.ToString() + "]");
                return sb.ToString();
            }
        }

        // == GrabberProtocol [see gcceclnt.cpp]

        internal class BlackboxRqst : BaseClientSynchRqst
        {
            /// <summary>
            /// Payload is one service-type byte at 17, then the service string in UTF-8 from 18 to
            /// the end of the buffer.
            /// </summary>
            internal const int TYPE_SERVICE_OFFSET = 17;
            internal const int DATA_OFFSET = 18;

            private String requestID;

            public BlackboxRqst(byte[] data) : base(data) { }

            /// <summary>
            /// Sizes the buffer by UTF-8 byte count, not character count. "abc" needs 18 + 3 = 21
            /// bytes, while each Thai character takes 3 bytes in UTF-8. No terminator byte is
            /// reserved.
            /// </summary>
            internal BlackboxRqst(String service, int typeOfService)
                : base(DATA_OFFSET + Encoding.UTF8.GetBytes(service).Length, (byte)145)
            {
                this.Service = service;
                this.Type_Service = typeOfService;
            }

            #region fields

            internal string Service
            {
                get
                {
                    // The service string is everything after DATA_OFFSET, so its length comes from
                    // the buffer length rather than from a terminator.
                    byte[] data = getResponseData(Bytes);
                    return Encoding.UTF8.GetString(data);
                }
                set
                {
                    byte[] dataBytes = Encoding.UTF8.GetBytes(value);
                    Array.Copy(dataBytes, 0, Bytes, DATA_OFFSET, dataBytes.Length);
                }
            }

            internal int Type_Service
            {
                get
                {
                    return Bytes[TYPE_SERVICE_OFFSET];
                }
                set
                {
                    // The cast keeps only the low 8 bits, so 300 would be stored as 44.
                    Bytes[TYPE_SERVICE_OFFSET] = (byte)value;
                }
            }

            /// <summary>
            /// Managed only: nothing here writes it into the buffer.
            /// </summary>
            internal string RequestID
            {
                get
                {
                    return requestID;
                }
                set
                {
                    requestID = value;
                }
            }
            #endregion

            #region ToString override

            public override string ToString()
            {
                return "BlackboxRqst "
                    + "Sym:" + Service
                ;
            }
            #endregion      

            /// <summary>
            /// Copies Bytes from DATA_OFFSET to the end. If the buffer is shorter than DATA_OFFSET,
            /// the argument is returned unchanged. Service passes Bytes itself, so in that case the
            /// whole buffer is decoded.
            /// </summary>
            private byte[] getResponseData(byte[] responseData)
            {
                int dataLen = Bytes.Length - DATA_OFFSET;
                if (dataLen >= 0)
                {
                    responseData = new byte[dataLen];
                    for (int i = 0; i < dataLen; i++)
                    {
                        responseData[i] = Bytes[DATA_OFFSET + i];
                    }
                }
                return responseData;
            }

            /// <summary>
            /// Maps each byte to its string in the 256-entry Thai character table, in order.
            /// </summary>
            private string GetThaiString(byte[] b)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i <= b.GetUpperBound(0); i++)
                {
                    sb.Append(ThaiCharacter.Silverlight.ThaiCharacter.ThaiCharacterTable[b[i]]);
                }
                return sb.ToString();
            }
            /// <summary>
            /// Reverse of the table lookup. Each one-character substring is searched linearly
            /// through all 256 entries, and a character found nowhere leaves its byte as 0.
            /// </summary>
            protected byte[] GetBytesFromThaiString(string str)
            {
                byte[] result;
                string x = null;
                result = new byte[str.Length];
                for (int i = 0; i < str.Length; i++)
                {
                    x = str.Substring(i, 1);
                    for (int j = 0; j <= 255; j++)
                    {
                        if (string.Compare(ThaiCharacter.Silverlight.ThaiCharacter.ThaiCharacterTable[j], x) == 0)
                        {
                            result[i] = (byte)j;
                            break;
                        }
                    }
                }
                return result;
            }
            private byte[] packVarLengthString(String value, int offset)
            {
                byte[] valueBytes = GetBytesFromThaiString(value);
                return valueBytes;
            }
        }


        // == XTickerProtocol		[see gcceclnt.cpp]

        internal class GetXTickerRqst : BaseClientSynchRqst
        {
            #region native message offsets

            /// <summary>
            /// Layout from 17: id (2 bytes), flags (4), three timers of 2, 4 and 2 bytes, type (2),
            /// an 8-byte field at 33, then the inlist string from 41.
            /// </summary>
            private const int ID_OFFSET = 17;
            private const int ID_LEN = 2;

            private const int FLAGS_OFFSET = 19;
            private const int FLAGS_LEN = 4;

            private const int CTIMER_OFFSET = 23;
            private const int CTIMER_LEN = 2;

            private const int ITIMER_OFFSET = 25;
            private const int ITIMER_LEN = 4;

            private const int RTIMER_OFFSET = 29;
            private const int RTIMER_LEN = 2;

            private const int TYPE_OFFSET = 31;
            private const int TYPE_LEN = 2;

            private const int EXP_OFFSET = 33;
            private const int EXP_LEN = 8;

            private const int INLIST_OFFSET = 41;

            private String requestID;
            #endregion

            /// <summary>
            /// Buffer length is 41 + inlist length + 1, so a 10-character inlist gives 52 bytes.
            /// The string is written with length inlist.Length + 1, which matches that extra byte.
            /// </summary>
            internal GetXTickerRqst(int xtickerID, int flags, int cTimer, int iTimer, int rTimer, int type, string inlist, string RequestID) : base(INLIST_OFFSET + inlist.Length + 1, (byte)103, (byte)0, 1)
            {
                // Each argument is packed into its slot in layout order, with 2- or 4-byte widths
                // matching the offsets above.
                BytePacker.pack2ByteNum(Bytes, ID_OFFSET, xtickerID);
                BytePacker.pack4ByteNum(Bytes, FLAGS_OFFSET, flags);
                BytePacker.pack2ByteNum(Bytes, CTIMER_OFFSET, cTimer);
                BytePacker.pack4ByteNum(Bytes, ITIMER_OFFSET, iTimer);
                BytePacker.pack2ByteNum(Bytes, RTIMER_OFFSET, rTimer);
                BytePacker.pack2ByteNum(Bytes, TYPE_OFFSET, type);
                BytePacker.writeString(Bytes, inlist, INLIST_OFFSET, inlist.Length + 1);
                // The request ID is kept only in managed state, as in GetBarsNativeRqst.
                requestID = RequestID;
            }

            #region fields

            /// <summary>
            /// Read-only view of the 4-byte flags packed by the constructor.
            /// </summary>
            internal int Flags
            {
                get
                {
                    return BytePacker.unpack4ByteNum(Bytes, FLAGS_OFFSET);
                }
            }

            internal string RequestID
            {
                get
                {
                    return requestID;
                }
            }
            #endregion
        }

    } // end namespace
} // end namespace
