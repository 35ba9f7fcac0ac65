// Stand-in for the OPC .NET API (namespace Opc) and for the OPC servers it reaches, which this
// project cannot have: only the members that BelneLia.AlroNo calls, written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Opc
{
	/// <summary>
	/// A server address of the form scheme://host/path.
	/// </summary>
	[Serializable]
	public class URL
	{
		/// <summary>
		/// Parses the address; the scheme stays null when the text has none.
		/// </summary>
		public URL(string url)
		{
			int index = url.IndexOf("://");

			if (index >= 0)
			{
				Scheme = url.Substring(0, index);
				url    = url.Substring(index + 3);
			}

			index    = url.IndexOf('/');
			HostName = (index < 0) ? url : url.Substring(0, index);
			Path     = (index < 0) ? "" : url.Substring(index + 1);
		}

		public string Scheme { get; }
		public string HostName { get; }
		public string Path { get; }

		public override string ToString()
		{
			return Scheme + "://" + HostName + "/" + Path;
		}
	}

	/// <summary>
	/// Identifies an item in a server's address space.
	/// </summary>
	[Serializable]
	public class ItemIdentifier
	{
		public ItemIdentifier(string itemPath, string itemName)
		{
			ItemPath = itemPath;
			ItemName = itemName;
		}

		public string ItemPath { get; }
		public string ItemName { get; }
	}

	/// <summary>
	/// The credentials used to connect to a host or server.
	/// </summary>
	[Serializable]
	public class ConnectData
	{
		public ConnectData(NetworkCredential credentials)
		{
			Credentials = credentials;
		}

		public NetworkCredential Credentials { get; }
	}

	/// <summary>
	/// An OPC specification that a server implements, equal by ID.
	/// </summary>
	[Serializable]
	public struct Specification
	{
		public static readonly Specification COM_DA_30 = new Specification("COM_DA_30", "Data Access 3.00");
		public static readonly Specification COM_AE_10 = new Specification("COM_AE_10", "Alarms and Events 1.10");

		public Specification(string id, string description)
		{
			ID          = id;
			Description = description;
		}

		public string ID { get; }
		public string Description { get; }

		public override bool Equals(object target)
		{
			return target is Specification && ((Specification)target).ID == ID;
		}

		public override int GetHashCode()
		{
			return (ID == null) ? 0 : ID.GetHashCode();
		}
	}

	/// <summary>
	/// Finds the hosts of a network and the servers on a host.
	/// </summary>
	public interface IDiscovery : IDisposable
	{
		string[] EnumerateHosts();
		Server[] GetAvailableServers(Specification specification, string hostName, ConnectData connectData);
	}

	/// <summary>
	/// The result of an operation; the default value is a success.
	/// </summary>
	[Serializable]
	public struct ResultID
	{
		public static readonly ResultID S_OK = new ResultID(0);
		public static readonly ResultID E_INVALID_PID = new ResultID(-1);

		private ResultID(int code)
		{
			m_code = code;
		}

		public bool Succeeded()
		{
			return m_code >= 0;
		}

		private int m_code;
	}

	/// <summary>
	/// Turns values into display text.
	/// </summary>
	public static class Convert
	{
		/// <summary>
		/// "" for null, the element type and length for an array, else the value's own text.
		/// </summary>
		public static string ToString(object source)
		{
			if (source == null)
			{
				return "";
			}

			Array array = source as Array;

			if (array != null)
			{
				return array.GetType().GetElementType().Name + "[" + array.Length + "]";
			}

			return source.ToString();
		}
	}

	/// <summary>
	/// A transport that reaches the server at a URL.
	/// </summary>
	[Serializable]
	public abstract class Factory
	{
		/// <summary>
		/// Returns the simulated server at the URL; throws when nothing answers there.
		/// </summary>
		internal SimulatedNetwork.Entry Find(URL url)
		{
			SimulatedNetwork.Entry entry = SimulatedNetwork.Find(url);

			if (entry == null)
			{
				throw new InvalidOperationException("No server answers at " + url + ".");
			}

			return entry;
		}
	}

	/// <summary>
	/// An OPC server reached through a factory at a URL.
	/// </summary>
	[Serializable]
	public class Server
	{
		public Server(Factory factory, URL url)
		{
			m_factory = factory;
			Url       = url;
			Name      = url.Path;
		}

		public string Name { get; set; }
		public URL Url { get; }

		public bool IsConnected
		{
			get { return m_remote != null; }
		}

		public void Connect(ConnectData connectData)
		{
			m_remote = m_factory.Find(Url);
		}

		public void Disconnect()
		{
			m_remote = null;
		}

		/// <summary>
		/// Returns a disconnected copy of the same type.
		/// </summary>
		public Server Duplicate()
		{
			Server copy = (Server)MemberwiseClone();
			copy.m_remote = null;
			return copy;
		}

		/// <summary>
		/// The connected simulated server; throws when not connected.
		/// </summary>
		internal SimulatedNetwork.Entry Remote
		{
			get
			{
				if (m_remote == null) throw new InvalidOperationException("The server is not connected.");
				return m_remote;
			}
		}

		private Factory m_factory;
		[NonSerialized] private SimulatedNetwork.Entry m_remote;
	}

	/// <summary>
	/// Stand-in for the OPC servers of a plant: the servers registered here, with their address
	/// spaces, are the ones that discovery lists and that servers connect to, in this process.
	/// </summary>
	public static class SimulatedNetwork
	{
		/// <summary>
		/// Registers a server, as made for its URL, with the specification it implements.
		/// </summary>
		public static void AddServer(Server server, Specification specification)
		{
			Servers.Add(new Entry { Server = server, Specification = specification });
		}

		/// <summary>
		/// Adds an element under a parent item (null for the root) of a registered server.
		/// </summary>
		public static void AddElement(Server server, string parentItemName, Da.BrowseElement element)
		{
			Dictionary<string, List<Da.BrowseElement>> children = Find(server.Url).Children;
			string key = parentItemName ?? "";

			if (!children.ContainsKey(key))
			{
				children[key] = new List<Da.BrowseElement>();
			}

			children[key].Add(element);
		}

		internal static Entry Find(URL url)
		{
			return Servers.FirstOrDefault(entry => entry.Server.Url.ToString() == url.ToString());
		}

		internal static readonly List<Entry> Servers = new List<Entry>();

		/// <summary>
		/// A registered server and its address space: the elements under each parent item name.
		/// </summary>
		internal class Entry
		{
			public Server Server;
			public Specification Specification;
			public Dictionary<string, List<Da.BrowseElement>> Children = new Dictionary<string, List<Da.BrowseElement>>();
		}
	}
}
