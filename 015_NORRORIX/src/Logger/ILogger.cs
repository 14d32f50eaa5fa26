/*
 * Sink contract: every logger accepts either text or raw bytes.
 */
namespace NORRORIX.Logger
{
	public interface ILogger
	{
		void WriteMessage(string message);
		void WriteMessage(byte[] msgByte);
	}
}
