using SelreVel.Core.API.Main;
using SelreVel.Core.Util;
using SelreVel.Logging;
using System;
using System.Text;

namespace SelreVel.Core.Msg.asapClientRqst
{
    /// <summary>
	/// login
	/// </summary>
	internal class ValidateLongUserRqst : BaseClientSynchRqst
	{
		/// <summary>
		/// Offsets: login 17, password 145, new password 157, version 169, server address 249, port
		/// 377, IP 381. The base message is 385 bytes.
		/// </summary>
		private const int LOGIN_OFFSET = CommMsgBody.START_OFFSET;
		private const int LOGIN_LEN = 128;

		private const int PASSWORD_OFFSET = LOGIN_OFFSET + LOGIN_LEN;
		private const int PASSWORD_LEN = 12;

		private const int NEW_PASSWORD_OFFSET = PASSWORD_OFFSET + PASSWORD_LEN;

		private const int VERSION_OFFSET = NEW_PASSWORD_OFFSET + PASSWORD_LEN;
		private const int VERSION_LEN = 80;

		private const int SRV_ADDR_OFFSET = VERSION_OFFSET + VERSION_LEN;
		private const int SRV_ADDR_LEN = 128;
        
        private const int PORT_OFFSET = SRV_ADDR_OFFSET + SRV_ADDR_LEN;
        private const int PORT_LEN = 4;

        private const int SERVER_PORT_MSG_LEN = PORT_OFFSET + PORT_LEN;

        private const int IP_OFFSET = PORT_OFFSET + PORT_LEN;
        private const int IP_LEN = 4;
        
		private const int VALIDATE_MSG_LEN = IP_OFFSET + IP_LEN;
        
        // not being used right now, keep it here for later use.
        private const int RESERVED_JACC_NEWFIELD_SPACE = 128;
        
        //Message length includes above field and option field
        // of AMInfo(255 chars) along with a space character for a separator added in.
        private const int AM_INFO_OFFSET = VALIDATE_MSG_LEN + RESERVED_JACC_NEWFIELD_SPACE; // 385 + 128 = 513
        private const int AM_INFO_LEN = 255;
        
        // URL server is the same data as AMInfo
        // but the position is structured differently
        // however, I'm leaving it here for semantics and integration with 
        // any possible enhanced login requirements
        private const int URL_SERVER_OFFSET = AM_INFO_OFFSET;
            
        private const int VALIDATE_AM_MSG_LEN = AM_INFO_OFFSET + AM_INFO_LEN;
        
        /// <summary>
        /// The OS name, device, connection, OS version, browser and application fields reuse the
        /// server-address area starting at 249. They are not extra space.
        /// </summary>
        private const int OSNAME_OFFSET = SRV_ADDR_OFFSET; // 249
        private const int OSNAME_LEN = 5;

        private const int DEVICE_OFFSET = OSNAME_OFFSET + OSNAME_LEN; // 254
        private const int DEVICE_LEN = 10;

        private const int CONNECTION_OFFSET = DEVICE_OFFSET + DEVICE_LEN; // 264
        private const int CONNECTION_LEN = 5;

        private const int OSVERSION_OFFSET = CONNECTION_OFFSET + CONNECTION_LEN; // 269
        private const int OSVERSION_LEN = 10;

        private const int BROWSER_NAME_OFFSET = OSVERSION_OFFSET + OSVERSION_LEN; // 279
        private const int BROWSER_NAME_LEN = 10;

        private const int APPLICATION_NAME_OFFSET = BROWSER_NAME_OFFSET + BROWSER_NAME_LEN; // 289
        private const int APPLICATION_NAME_LEN = 10;

        // server and client must agree on this size
        // instead of urlserver this data needs to be
        // passed to the appropriate offset
        // keep it around for future bug fix integration.
        private const int URL_SERVER_LEGACY_OFFSET = APPLICATION_NAME_OFFSET + APPLICATION_NAME_LEN;


        private const byte VALIDATE_QDATA = 17;
		
        /// <summary>
        /// This is the only place where accesss to urlserver is done.
        /// eliminates the problem of belittling and late version release
        /// </summary>
        internal string UrlServer
        {
            get
            {
                // Messages built without a URL end before offset 513, so reading there would go
                // past the buffer. An empty string is returned instead.
                if (Bytes.Length <= URL_SERVER_OFFSET)
                    return string.Empty;

                return BytePacker.unpackString(Bytes, URL_SERVER_OFFSET);
            }

            set
            {
                byte[] b = System.Text.Encoding.ASCII.GetBytes(value.ToCharArray());
                // The same bytes go to two places, the AM info area at 513 and the legacy area at
                // 299. The first copy is capped at 255 bytes, the legacy one at the port field.
                Array.Copy(b, 0, Bytes, URL_SERVER_OFFSET, Math.Min(b.Length, AM_INFO_LEN));

                // not changing jacc server to accomodate a new offset position for data
                // that already exists in AMInfo on server, so client must accomodate it here.
                Array.Copy(b, 0, Bytes, URL_SERVER_LEGACY_OFFSET, Math.Min(b.Length, PORT_OFFSET - URL_SERVER_LEGACY_OFFSET));
            }
        }

        internal ValidateLongUserRqst(byte[] msg) : base(msg)
		{
		}


		internal ValidateLongUserRqst(
			string login,
			string password,
			string newPassword,
			int mySeqNum,
			byte[] ipAddr,
            string urlServer = null) : base(urlServer == null ? VALIDATE_MSG_LEN : Math.Min(VALIDATE_AM_MSG_LEN,URL_SERVER_OFFSET + urlServer.Length + 1), 75, VALIDATE_QDATA, mySeqNum)
		{
			byte[] b = Encoding.ASCII.GetBytes(login.ToCharArray());
			Array.Copy(b, 0, Bytes, LOGIN_OFFSET, b.Length);

			Protect protect = new Protect();

			// password mangling from simplex code - it ain't pretty but it get the job done
			byte[] pwBytes = HexUtils.convert(protect.mangle_pw(password));
			Array.Copy(pwBytes, 0, Bytes, PASSWORD_OFFSET, pwBytes.Length);


			// With no new password, the new-password slot stays all zero.
			if (newPassword != null) {
				pwBytes = HexUtils.convert(protect.mangle_pw(newPassword));
				Array.Copy(pwBytes, 0, Bytes, NEW_PASSWORD_OFFSET, pwBytes.Length);
			}

			// The version string is written into its 80-byte field at 169. When an address is
			// supplied, it is appended after " ||" in dotted form.
			BytePacker.writeString(Bytes,
				UberMgr.Instance.ProductType.Abbreviation +
				" " + CoreMain.AGCoreAbbreviatedVersion
				+ (ipAddr != null ? " ||" + new System.Net.IPAddress(ipAddr).ToString() : String.Empty),
				VERSION_OFFSET, VERSION_LEN);

			if (ipAddr != null && ipAddr.Length > 0)
            {
				// This probably doesn't work correcly
			    Array.Copy(ipAddr, 0, Bytes, SERVER_PORT_MSG_LEN,
                    Math.Min(ipAddr.Length, IP_LEN));
            }

            // The URL is set last, after every fixed field, so the legacy copy at 299 is written
            // after the version and login data.
            if (urlServer != null)
                UrlServer = urlServer;
		}


		// ValidateLogin gets sent before we're validated, so tell the "send queue".  Otherwise, it won't send us.
		internal override Boolean sendIfNotValidated()
		{
			// Returning true lets this request leave the send queue before the session is
			// validated. Login could not proceed otherwise.
			return true;
		}

		public override string ToString()
		{
			return ("ValidateLongUserRqst [" + base.ToString() + "]");
		}
	}
}
