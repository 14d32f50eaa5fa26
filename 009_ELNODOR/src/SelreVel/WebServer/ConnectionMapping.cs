/*
 * Tracks, for each key, the set of connection IDs registered under it. Add and Remove lock the
 * whole map while changing it, and each set is also locked while it is read or changed.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace SelreVel.WebServer
{
	public class ConnectionMapping<T>
	{
		private readonly IDictionary<T, HashSet<string>> _connections =
			new ConcurrentDictionary<T, HashSet<string>>();

		/// <summary>
		/// Counts keys, not connections.
		/// </summary>
		public int Count
		{
			get
			{
				return _connections.Count;
			}
		}

		public void Add(T key, string connectionId)
		{
			lock (_connections)
			{
				HashSet<string> connections;
				if (!_connections.TryGetValue(key, out connections))
				{
					connections = new HashSet<string>();
					_connections.Add(key, connections);
				}

				lock (connections)
				{
					connections.Add(connectionId);
				}
			}
		}

		/// <summary>
		/// Returns a copy of the set made under its lock, so callers can enumerate it while
		/// connections change. An unknown key gives an empty sequence.
		/// </summary>
		public IEnumerable<string> GetConnections(T key)
		{
			HashSet<string> connections;
			if (_connections.TryGetValue(key, out connections))
			{
				lock (connections)
				{
					return connections.ToArray();
				}
			}

			return Enumerable.Empty<string>();
		}

		public void Remove(T key, string connectionId)
		{
			lock (_connections)
			{
				HashSet<string> connections;
				if (!_connections.TryGetValue(key, out connections))
				{
					return;
				}

				lock (connections)
				{
					connections.Remove(connectionId);
				}

				// A key is dropped when its last connection is removed, so Count includes only
				// keys that still have a connection.
				if (connections.Count == 0)
				{
					_connections.Remove(key);
				}
			}
		}
	}
}
