using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Opc;
using Opc.Da;

namespace BelneLia.AlroNo.Example
{
	/// <summary>
	/// Registers a small simulated plant, then browses it in a window, or prints the leaf items
	/// of the server at the URL given.
	/// </summary>
	public static class Program
	{
		#region Public Methods
		[STAThread]
		public static int Main(string[] args)
		{
			RegisterPlant();

			BrowseFilters filters = new BrowseFilters();
			filters.PropertyIDs = s_descriptions.Select((description, ii) => new PropertyID(ii + 1)).ToArray();
			filters.ReturnPropertyValues = true;

			if (args.Length == 0)
			{
				Form form = new Form();
				form.Text = "OPC servers";
				BrowseTreeCtrl browser = new BrowseTreeCtrl();
				browser.Dock = DockStyle.Fill;
				form.Controls.Add(browser);

				browser.ElementSelected += delegate(BrowseElement element)
				{
					if (element != null && element.IsItem)
					{
						TagInfo tag = new TagInfo(element);
						form.Text = tag.Tag + " = " + Opc.Convert.ToString(tag.Value) + " (" + tag.Quality + ")";
					}
				};
				browser.ServerPicked += delegate(Opc.Server server) { Console.WriteLine("ServerPicked: " + server.Url); };
				browser.ItemPicked += delegate(ItemIdentifier itemID) { Console.WriteLine("ItemPicked: " + itemID.ItemName); };

				browser.ShowAllServers(new OpcCom.ServerEnumerator(), Specification.COM_DA_30, filters);
				Application.Run(form);
				return 0;
			}

			try
			{
				Opc.Da.Server server = (Opc.Da.Server)Factory.GetServerForURL(new URL(args[0]));
				server.Connect(null);

				List<BrowseElement> items = new List<BrowseElement>();
				Factory.Browse(server, null, filters, items);

				foreach (BrowseElement item in items)
				{
					TagInfo tag = new TagInfo(item);
					Console.WriteLine("{0}\t{1}\t{2}\t{3}\t{4}\t{5}", tag.Tag, tag.TagPath, Opc.Convert.ToString(tag.Value), tag.Quality, tag.DataType, tag.EU_Unit);
				}

				return 0;
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				return 1;
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Registers a DA server on localhost and one on a second host, each with a branch, items
		/// and an item with children, and an AE server that a DA discovery does not list.
		/// </summary>
		private static void RegisterPlant()
		{
			foreach (string host in new string[] { "localhost", "cell2" })
			{
				Opc.Server server = Factory.GetServerForURL(new URL("opcda://" + host + "/Sim.Robot"));
				SimulatedNetwork.AddServer(server, Specification.COM_DA_30);
				AddElement(server, null, "Arm", false);
				AddItem(server, "Arm", "Arm.Speed", 1.25, "m/s");
				AddItem(server, "Arm", "Arm.Joints", new int[] { 10, 45, 90 }, "deg");
				AddItem(server, "Arm", "Arm.Motor", true, "");
				AddItem(server, "Arm.Motor", "Arm.Motor.Current", 3.5, "A");
			}

			SimulatedNetwork.AddServer(Factory.GetServerForURL(new URL("opcae://localhost/Sim.Alarms")), Specification.COM_AE_10);
		}

		private static void AddElement(Opc.Server server, string parent, string name, bool isItem, params ItemProperty[] properties)
		{
			BrowseElement element = new BrowseElement();
			element.Name       = name.Substring(name.LastIndexOf('.') + 1);
			element.ItemName   = name;
			element.IsItem     = isItem;
			element.Properties = properties;
			SimulatedNetwork.AddElement(server, parent, element);
		}

		/// <summary>
		/// Adds an item with the properties that TagInfo reads, in the order of s_descriptions.
		/// </summary>
		private static void AddItem(Opc.Server server, string parent, string name, object value, string units)
		{
			object[] values = { value.GetType(), value, "good", DateTime.Now, "readWritable", units, "Simulated " + name };
			AddElement(server, parent, name, true, values.Select((propertyValue, ii) => new ItemProperty { ID = new PropertyID(ii + 1), Description = s_descriptions[ii], Value = propertyValue }).ToArray());
		}
		#endregion

		#region Private Members
		private static readonly string[] s_descriptions = { "Item Canonical DataType", "Item Value", "Item Quality", "Item Timestamp", "Item Access Rights", "EU Units", "Item Description" };
		#endregion
	}
}
