/*
 * Callback shape for a closed connection, which is given its host and port.
 */
using System.Net.Sockets;

namespace KingdomsClient
{
	public delegate void ConnectionClosedDelegate(string host, int port);
}
