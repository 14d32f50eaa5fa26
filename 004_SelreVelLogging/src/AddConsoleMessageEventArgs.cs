/*
 * Event data holding one fixed text line that log wrappers echo to the console.
 */
using System;

namespace SelreVel.Logging
{
	public class AddConsoleMessageEventArgs : EventArgs
	{
		string message;

		public AddConsoleMessageEventArgs(string message)
		{
			this.message = message;
		}

		public string Message
		{
			get { return message; }
		}
	}
}
