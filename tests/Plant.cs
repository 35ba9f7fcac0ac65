/*
 * Registers a simulated plant on the shared network once, in the static constructor, which runs
 * before any member of Plant is first used. It holds one DA server with a Line branch (Speed, and
 * Motor with its own Current child) and a top-level Counter item, plus an AE server and a second
 * DA server on another host.
 */
using System.Linq;
using System.Windows.Forms;
using Opc;
using Opc.Da;
using Xunit;

// The control and the simulated network are shared by all tests, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelneLia.AlroNo.Tests
{
	/// <summary>
	/// The simulated plant that the tests browse, registered once.
	/// </summary>
	internal static class Plant
	{
		public static readonly string DaUrl = "opcda://localhost/Test.Da";
		/// <summary>
		/// Property 99 is requested though no element registers it.
		/// </summary>
		public static readonly BrowseFilters Filters = new BrowseFilters { PropertyIDs = new[] { new PropertyID(1), new PropertyID(2), new PropertyID(99) }, ReturnPropertyValues = true };

		static Plant()
		{
			Opc.Server server = Add(DaUrl, Specification.COM_DA_30);
			Add(server, null, "Line", false);
			Add(server, "Line", "Line.Speed", true, new ItemProperty { ID = new PropertyID(1), Description = "Item Value", Value = 1.5 }, new ItemProperty { ID = new PropertyID(2), Description = "Limits", Value = new[] { 0, 10 } });
			Add(server, "Line", "Line.Motor", true);
			Add(server, "Line.Motor", "Line.Motor.Current", true);
			Add(server, null, "Counter", true);
			Add("opcae://localhost/Test.Ae", Specification.COM_AE_10);
			Add("opcda://cell2/Test.Cell", Specification.COM_DA_30);
		}

		public static Opc.Server Add(string url, Specification specification)
		{
			Opc.Server server = Factory.GetServerForURL(new URL(url));
			SimulatedNetwork.AddServer(server, specification);
			return server;
		}

		public static void Add(Opc.Server server, string parent, string name, bool isItem, params ItemProperty[] properties)
		{
			// Name keeps only the last dot-separated part, so "Line.Motor.Current" shows as
			// "Current", while ItemName keeps the full path.
			SimulatedNetwork.AddElement(server, parent, new BrowseElement { Name = name.Split('.').Last(), ItemName = name, IsItem = isItem, Properties = properties });
		}

		public static TreeNode Node(TreeNodeCollection nodes, string text)
		{
			// Single throws when no node, or more than one, has this text.
			return nodes.Cast<TreeNode>().Single(node => node.Text == text);
		}

		public static string[] Texts(TreeNode node)
		{
			// Only direct children are listed, in their tree order.
			return node.Nodes.Cast<TreeNode>().Select(child => child.Text).ToArray();
		}
	}
}
