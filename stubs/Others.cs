// Stand-in for the rest of the OPC .NET API that BelneLia.AlroNo calls (namespaces Opc.Ae,
// Opc.Hda, Opc.Dx, OpcCom, OpcXml): the server types, the COM and XML-DA transports, and the
// discovery of the servers registered with Opc.SimulatedNetwork.
using System;
using System.Linq;
using Opc;

namespace Opc.Ae
{
	/// <summary>
	/// An Alarms and Events server.
	/// </summary>
	[Serializable]
	public class Server : Opc.Server
	{
		public Server(Opc.Factory factory, URL url) : base(factory, url)
		{
		}
	}
}

namespace Opc.Hda
{
	/// <summary>
	/// A Historical Data Access server.
	/// </summary>
	[Serializable]
	public class Server : Opc.Server
	{
		public Server(Opc.Factory factory, URL url) : base(factory, url)
		{
		}
	}
}

namespace Opc.Dx
{
	/// <summary>
	/// A Data eXchange server.
	/// </summary>
	[Serializable]
	public class Server : Opc.Da.Server
	{
		public Server(Opc.Factory factory, URL url) : base(factory, url)
		{
		}
	}

	/// <summary>
	/// A DX connection of a DX server.
	/// </summary>
	[Serializable]
	public class DXConnection
	{
	}
}

namespace OpcCom
{
	/// <summary>
	/// The COM transport.
	/// </summary>
	[Serializable]
	public class Factory : Opc.Factory
	{
	}

	/// <summary>
	/// Discovers the hosts and servers registered with Opc.SimulatedNetwork.
	/// </summary>
	public class ServerEnumerator : IDiscovery
	{
		/// <summary>
		/// The host of every registered server, each once.
		/// </summary>
		public string[] EnumerateHosts()
		{
			return SimulatedNetwork.Servers.Select(entry => entry.Server.Url.HostName).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
		}

		/// <summary>
		/// Disconnected copies of the host's servers (localhost for null) that implement the
		/// specification; throws for a host other than localhost that has no server.
		/// </summary>
		public Opc.Server[] GetAvailableServers(Specification specification, string hostName, ConnectData connectData)
		{
			hostName = hostName ?? "localhost";

			SimulatedNetwork.Entry[] entries = SimulatedNetwork.Servers.Where(entry => String.Equals(entry.Server.Url.HostName, hostName, StringComparison.OrdinalIgnoreCase)).ToArray();

			if (entries.Length == 0 && !String.Equals(hostName, "localhost", StringComparison.OrdinalIgnoreCase))
			{
				throw new InvalidOperationException("Host " + hostName + " cannot be reached.");
			}

			return entries.Where(entry => entry.Specification.Equals(specification)).Select(entry => entry.Server.Duplicate()).ToArray();
		}

		public void Dispose()
		{
		}
	}
}

namespace OpcXml
{
	/// <summary>
	/// The XML-DA transport.
	/// </summary>
	[Serializable]
	public class Factory : Opc.Factory
	{
	}
}
