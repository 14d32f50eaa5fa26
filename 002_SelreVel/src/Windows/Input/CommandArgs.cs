using System;
using System.Text;

namespace SelreVel.Windows.Input
{
	///<summary>
	/// Command Args
	///</summary>
	public class CommandArgs : EventArgs
	{
		string text;
		string[] args;

		///<summary>
		/// Create a CommandArgs instance
		///</summary>
		public CommandArgs ( string text )
		{
			// Null is rejected; empty text still yields one empty argument.
			if ( text == null )
			{
				throw new ArgumentNullException ( "text" );
			}

			this.text = text;
			// Consecutive separators produce empty entries; for example "A, B" splits into "A", ""
			// and "B".
			args = text.Split ( new char[] { ' ', ',', '\t', '\n', '\r' } );
		}
		
		///<summary>
		/// Count of parsed arguments
		///</summary>
		public int ArgCount
		{
			get
			{
				// This is never zero, because Split always returns at least one element.
				return args.Length;
			}
		}
		
		///<summary>
		/// Parsed arguments
		///</summary>
		public string[] Args
		{
			get
			{
				// The array itself is returned, so callers can change the stored arguments.
				return args;
			}
		}
		
		///<summary>
		/// Read-only, original comand text
		///</summary>
		public string Text
		{
			get
			{
				return text;
			}
		}

		///<summary>
		/// For debugging
		///</summary>
		public override string ToString()
		{
			StringBuilder text = new StringBuilder();
			
			text.Append ( "CommandLineArgs Text " + Text );
			
			if ( args != null && args.Length > 0 )
			{
				text.Append ( ", Args:" );
				int i = 0;
				foreach ( string s in args )
				{
					// Numbering starts at 1, giving for example " [1]=A [2]=B".
					text.Append ( " [" + ( ++i ).ToString() + "]=" + s );
				}
			}

			return text.ToString();
		}
	}
}
