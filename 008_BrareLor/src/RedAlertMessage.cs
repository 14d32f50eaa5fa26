/*
 * Alert text with integer foreground and background brushes, a Timeout, a Handle and display
 * flags.
 */
namespace BrareLor
{
	public class RedAlertMessage : BaseAspenMessage
	{
		public string Text;
		public int BrushForeGround;
		public int BrushBackGround;
		public bool DisplayOnStatusBar;
		public int Timeout;
		public bool Erase;
		public int Handle;
	}
}
