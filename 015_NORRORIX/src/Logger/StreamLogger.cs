/*
 * Writes log text to a caller-supplied stream through a StreamWriter. Writes before Open or after
 * Close are dropped, and write errors are swallowed.
 */
using System;
using System.IO;
using System.Text;
using System.Net.Sockets;

namespace NORRORIX.Logger
{
	public class StreamLogger : ILogger
	{
		private StreamWriter _writer = null;

		public StreamLogger() { }

		public void Open(Stream stream, Encoding encoding=null, int bufferSize=1024, bool leaveOpen=true, bool autoFlush=false)
		{
			if (encoding == null) { encoding = Encoding.UTF8; }
			// leaveOpen defaults to true, so Close disposes the writer but not the caller's
			// stream.
			_writer = new StreamWriter(stream, encoding, bufferSize, leaveOpen);
			if (autoFlush) { _writer.AutoFlush = true; }
		}

		public void Close()
		{
			if (_writer != null)
			{
				_writer.Flush();
				_writer.Dispose();
				_writer = null;
			}
		}
		
		public void WriteMessage(string message)
		{
			if (_writer == null) { return; }
			try
			{
				_writer.Write(message);
			}
			catch(Exception)
			{
			}
		}

		public void WriteMessage(byte[] msgByte)
		{
			if (_writer == null) { return; }
			try
			{
				// Bypasses the writer's buffer, so earlier text not yet flushed can land after
				// these bytes.
				_writer.BaseStream.Write(msgByte, 0, msgByte.Length);
			}
			catch(Exception)
			{
			}
		}
	}
}
