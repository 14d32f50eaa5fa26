using System;

using System.IO;
using System.Net.Sockets;

using SelreVel.Core.API.Util;
using SelreVel.Core.Msg;


namespace SelreVel.Core.ServerConnection
{
	/// <summary>
	/// Summary description for MsgReader.
	/// This class is currently only used by AspenIO, it is only a 
	/// class to separate the state of read operations from
	/// the AspenIO class
	/// </summary>
	internal class MsgReader
	{
		/// <summary>
		/// Maximum msg length is 4096.
		/// This buffer size is set to 10 times.
		/// </summary>
		public const int MAX_BUFFER_SIZE = 40960;

		/// <summary>
		/// Byte buffer for holding unread/partial msg.
		/// </summary>
		private byte[] byBuff;

		/// <summary>
		/// Split buff into messages.
		/// </summary>
		private MsgSplitter msgSplit;

		private Stream readStream;

		/// <summary>
		/// callback implementing the AsyncCallback interface using 
		/// the EndReceive method
		/// </summary>
		internal AsyncCallback asyncCB;


		internal MsgReader(Stream readStream)
		{
			this.readStream = readStream;
			// Allocated once per reader and reused for every read.
			this.byBuff = new byte[MAX_BUFFER_SIZE];
			// Keeps partial message bytes between reads, so one reader must serve only one stream.
			this.msgSplit = new MsgSplitter(false);
		}


		internal byte[] ByBuff
		{
			get
			{
				return byBuff;
			}
		}

		internal Stream ReadStream
		{
			get
			{
				return readStream;
			}
		}

		internal MsgSplitter msgSplitter
		{
			get
			{
				return msgSplit;
			}
		}

		/// <summary>
		/// Reads and writes the same field as asyncCB.
		/// </summary>
		internal AsyncCallback acb
		{
			get
			{
				return asyncCB;
			}
			set
			{
				asyncCB = value;
			}
		}
	}	
}
