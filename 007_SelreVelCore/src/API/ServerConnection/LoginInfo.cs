using SelreVel.Core;
using SelreVel.Logging;
using System;
using System.Collections.Generic;

using System.Reflection;
using System.Runtime.Serialization;

using Nap;

namespace SelreVel.Core.API.ServerConnection
{
	// ///////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// The class holds login information about the asapserver or location (hostname)
	/// that this this instance of Aspect will login to or is logged into.
	/// </summary>
	//---------------------------------------------------------------------------------------
	[Serializable]
	public class LoginInfo : ISerializable
	{
		static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Caps each history, login and host name, at 10 entries, with the most recent first.
		/// </summary>
		const int MAX_HISTORY = 10;

		private List<string> loginHist;
		private string   password;
		private string   newPassword;

		private List<string> hostnameHist;
		
		// after an attempt to login, successfully or not
		private bool loginPasswordGood;

		public LoginInfo()
		{
			loginHist = new List<string>();
			// The histories start with one empty entry, so Login and HostName can read index 0
			// before anything is set.
			loginHist.Add((string) string.Empty);
			hostnameHist = new List<string>();
			hostnameHist.Add((string) string.Empty);
			password = (string) string.Empty;
			loginPasswordGood = true;
		}

		private const string LOGIN_INFO_NAME = "LoginInfo.xml";

		public static LoginInfo GetFromStore()
		{
			// When nothing is stored yet, GetSerializedObject returns null and a fresh instance
			// with empty histories is used.
			LoginInfo li = (LoginInfo) PreferencesFactory.GetProjectNode(projectName).GetSerializedObject(
			        LOGIN_INFO_NAME, typeof (LoginInfo), null);

			if (li == null)
			{
				li = new LoginInfo();
			}

			return li;
		}

		public void SaveToStore()
		{
			PreferencesFactory.GetProjectNode(projectName)[LOGIN_INFO_NAME] = this;
		}
		
		const string projectName = "Core";
		
		private void pruneHistory(List<string> history)
		{
			while (history.Count > MAX_HISTORY)
			{
				// Entries are removed from the end, so the oldest ones are dropped first.
				history.RemoveAt(history.Count - 1);
			}
		}
		
		private void addToHistory(string val, List<string> history)
		{
			// Removing an existing copy first keeps entries unique; the value then moves to the
			// front instead of appearing twice.
			history.Remove(val);
			history.Insert(0, val);
			pruneHistory(history);   // trim length
		}

		/// <summary>
		/// Login name such as myid@domain.
		/// Case insensitive.
		/// Required for login to asapserver. Set by the asapclient and then asapserver
		/// may reject abandon, request login, or request a new password.
		/// Login name associated with corresponding set of workspaces.
		/// Login name can be changed to populate other workspaces.
		/// </summary>
		//---------------------------------------------------------------------------------------
		public string Login
		{
			// The current login is the first history entry; an empty history would throw here.
			get { return (string) loginHist[0]; }
			// Stored upper-cased, so case variants count as one entry; a null value throws here.
			set { addToHistory(value.ToUpper(), loginHist); }
		}
		
		public string[] LoginHistory
		{
			get
			{
				var hstrs = new string[loginHist.Count];
				int icnt = 0;
				foreach (string str in loginHist)
				{
					hstrs[icnt++] = (string) str;
				}
				return hstrs;
			}
			
			set
			{
				// The incoming array is copied and then trimmed to MAX_HISTORY, and it is not
				// upper-cased or made unique.
				loginHist = new List<string>(value);
				pruneHistory(loginHist);   // trim length
			}
		}

		/// <summary>
		/// Login password
		/// Required for login to asapserver. Set by the asapclient and then asapserver
		/// may reject, request a new password.
		/// </summary>
		//---------------------------------------------------------------------------------------
		public string Password
		{
			get { return (string) password; }
			set { password = value; }
		}

		/// <summary>
		/// Login new password for an expired login.
		/// Required for login to asapserver when asapserver request a new password and
		/// this is not a change password request (temporary password).
		/// Set by the asapclient and then asapserver may request another new password.
		/// </summary>
		public string NewPassword
		{
			get { return (string) newPassword; }
			set { newPassword = value; }
		}

		/// <summary>
		/// Name of asapserver host such as asapserver.example.
		/// Query aserver at location hostname to get actual host name.
		/// Then login to actual aserver host.
		/// 
		/// Negotiated with aserver host so must be actual server.
		/// Certificate negotiated are associated with actual server host.
		/// 
		/// If aserver is running as a load balancer the actual asapserver host
		/// may differ from this location - hostname
		/// </summary>
		//---------------------------------------------------------------------------------------
		public string HostName
		{
			// The current host is the first history entry, set the same way as Login.
			get { return (string) hostnameHist[0]; }
			set { addToHistory(value.ToUpper(), hostnameHist); }
		}

		public string[] HostNameHistory
		{
			get
			{
				var hstrs = new string[hostnameHist.Count];
				int icnt = 0;
				foreach (string str in hostnameHist)
				{
					hstrs[icnt++] = (string) str;
				}
				return hstrs;
			}
			
			set
			{
				hostnameHist = new List<string>(value);
				pruneHistory(hostnameHist);   // trim length
			}
		}

		/// <summary>
		/// Login name and password sent.
		/// True if login name and password were accepted by asapserver.
		/// Even if validated may have to change password or enter new password.
		/// </summary>
		//---------------------------------------------------------------------------------------
		public bool LoginPasswordGood     // after an attempt to login, successfully or not
		{
			get { return this.loginPasswordGood; }
			set { this.loginPasswordGood = value; }
		}

		/// <summary>
		/// Constructs the login and host name histories from the
		/// LoginInfo properties in SerializationInfo
		/// </summary>
		///
		/// <Remarks>
		/// The fields Password and NewPassword are sensitive and not serialized:
		///
		/// Password - <Passwords are never persisted>
		/// NewPassword - <Passwords are never persisted>
		/// </Remarks>
		//---------------------------------------------------------------------------------------
		internal LoginInfo(SerializationInfo info, StreamingContext context)
		{
			// The version is read, but the loading code does not use it.
			int version = info.GetInt32("version");
			
			// Restores only what GetObjectData writes: the two histories under indexed keys. The
			// password fields stay null and LoginPasswordGood resets to true.
			loginHist  = new List<string>();
			int iHistCnt = info.GetInt32("loginHistCount");
			for( int iHist=0; iHist < iHistCnt; iHist++ )
			{
				string temp = info.GetString("loginHist"+iHist.ToString());
				loginHist.Add(temp);
			}
			
			hostnameHist  = new List<string>();
			iHistCnt = info.GetInt32("hostNameHistCount");
			for( int iHist=0; iHist < iHistCnt; iHist++ )
			{
				string temp = info.GetString("hostnameHist"+iHist.ToString());
				hostnameHist.Add(temp);
			}

			loginPasswordGood = true;
		}

		const int serializedVersion = 1;

		//-----------------------------------------------------------------------------
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The password fields are never written, so they are not persisted between sessions.
			info.AddValue("version", serializedVersion);
			int iHist = 0;
			info.AddValue("loginHistCount", loginHist.Count );
			foreach (string temp in loginHist)
			{
				// The index is post-incremented, so the keys run loginHist0 to loginHist(Count-1),
				// matching the loading loop.
				info.AddValue("loginHist"+iHist++.ToString(), temp);
			}
			info.AddValue("hostNameHistCount", hostnameHist.Count );
			iHist = 0;
			foreach (string temp in hostnameHist)
			{
				info.AddValue("hostnameHist"+iHist++.ToString(), temp);
			}
		}
	}
}
