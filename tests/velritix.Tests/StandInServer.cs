using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace velritix.Tests
{
    /// <summary>
    /// The stand-in server (stubs/Server) on a free port of 127.0.0.1, on a temporary copy of its data
    /// so that what a test changes (a password, a file) stays out of the tree. Its output is kept in Log.
    /// </summary>
    internal sealed class StandInServer : IDisposable
    {
        private Process _process;
        private readonly string _root;
        internal readonly int Port;
        internal readonly string Data;
        private readonly StringBuilder _log = new StringBuilder();

        /// <summary>The server's output so far (written by the output reader's thread).</summary>
        internal string Log
        {
            get { lock (_log) return _log.ToString(); }
        }

        internal void ClearLog()
        {
            lock (_log) _log.Clear();
        }

        internal StandInServer()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            _root = Path.GetDirectoryName(typeof(StandInServer).Assembly.Location);
            while (!Directory.Exists(Path.Combine(_root, "stubs", "Server", "data")))
                _root = Path.GetDirectoryName(_root);
            string from = Path.Combine(_root, "stubs", "Server", "data");
            Data = Path.Combine(Path.GetTempPath(), "velritix-data-" + Guid.NewGuid().ToString("N"));
            foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string to = Data + f.Substring(from.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
            Start();
        }

        /// <summary>Starts the server on its port (again after Stop) and waits until it listens.</summary>
        internal void Start()
        {
            _process = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\"",
                Path.Combine(_root, "stubs", "Server", "bin", "Release", "Server.exe"), Port, Data))
            { UseShellExecute = false, RedirectStandardOutput = true });
            _process.OutputDataReceived += (s, e) => { lock (_log) _log.AppendLine(e.Data); };   // read, so the server never blocks on a full pipe
            _process.BeginOutputReadLine();
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.Elapsed < TimeSpan.FromSeconds(20))
            {
                try { new TcpClient("127.0.0.1", Port).Close(); return; }
                catch (SocketException) { System.Threading.Thread.Sleep(200); }
            }
        }

        internal void Stop()
        {
            _process.Kill();
            _process.WaitForExit();
        }

        public void Dispose()
        {
            _process.Kill();
            try { Directory.Delete(Data, true); } catch (IOException) { }
        }
    }
}
