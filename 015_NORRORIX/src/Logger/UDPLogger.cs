/*
 * Sends each log message as one UDP datagram, with text encoded as UTF-8, to the broadcast address
 * or to the parsed address given. Connection and send errors are swallowed.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Net;


namespace NORRORIX.Logger
{
	public class UDPLogger : ILogger
	{
		/// <summary>
		/// The _client field initializer runs before this body, so the client already exists here
		/// even though it is declared last.
		/// </summary>
		public UDPLogger(int port, string mCastAddrStr = null)
		{
			try
			{
				IPAddress groupAddr;
				if (mCastAddrStr == null || mCastAddrStr.Length == 0)
				{
					groupAddr = IPAddress.Parse(IPAddress.Broadcast.ToString());
				}
				else
				{
					groupAddr = IPAddress.Parse(mCastAddrStr);
				}
				_client.Connect(groupAddr, port);
			}
			catch(Exception)
			{
			}
		}

		public void WriteMessage(byte[] msgByte)
		{
			try
			{
				_client.Send(msgByte, msgByte.GetLength(0));
			}
			catch(Exception)
			{
			}
		}

		public void WriteMessage(string message)
		{
			byte[] msgByte = Encoding.UTF8.GetBytes(message);
			WriteMessage(msgByte);
		}

		private UdpClient _client = new UdpClient();
	}
}
