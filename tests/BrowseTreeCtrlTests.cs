/*
 * Exercises BrowseTreeCtrl through its tree view and context menu, with servers found by
 * OpcCom.ServerEnumerator and the filters in Plant.Filters. Each test builds a fresh control whose
 * ServerPicked and ItemPicked handlers append to one shared list, so one assertion checks both
 * which events fired and their order. Nodes are found by their text, and a node is expanded before
 * its children are read. Menu commands run by selecting a node and then clicking the context menu
 * entry with the matching text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Opc;
using Opc.Da;
using Xunit;

namespace BelneLia.AlroNo.Tests
{
	public class BrowseTreeCtrlTests : IDisposable
	{
		private readonly BrowseTreeCtrl m_control = new BrowseTreeCtrl();
		/// <summary>
		/// Holds the Opc.Server objects from ServerPicked and the ItemIdentifier objects from
		/// ItemPicked, in the order they fired.
		/// </summary>
		private readonly List<object> m_events = new List<object>();

		public BrowseTreeCtrlTests()
		{
			m_control.ServerPicked += server => m_events.Add(server);
			m_control.ItemPicked += itemID => m_events.Add(itemID);
		}

		public void Dispose()
		{
			m_control.Dispose();
		}

		private TreeNode Root(string text)
		{
			return Plant.Node(m_control.View.Nodes, text);
		}

		private void ShowAllServers()
		{
			m_control.ShowAllServers(new OpcCom.ServerEnumerator(), Specification.COM_DA_30, Plant.Filters);
		}

		[Fact]
		public void ShowAllServers_ListsHostsAndServersAndBrowsesOnExpand()
		{
			BrowseElement selected = null;
			m_control.ElementSelected += element => selected = element;
			ShowAllServers();

			Assert.Equal(new[] { "Local Servers", "Local Network", "Other Network Servers" }, m_control.View.Nodes.Cast<TreeNode>().Select(node => node.Text));
			Assert.Contains("Test.Da", Plant.Texts(Root("Local Servers")));
			// Discovery asks for COM_DA_30, so a server registered for another specification must
			// not appear.
			Assert.DoesNotContain("Test.Ae", Plant.Texts(Root("Local Servers")));
			Assert.Contains("cell2", Plant.Texts(Root("Local Network")));
			TreeNode host = Plant.Node(Root("Local Network").Nodes, "cell2");
			host.Expand();
			Assert.Equal(new[] { "Test.Cell" }, Plant.Texts(host));

			TreeNode server = Plant.Node(Root("Local Servers").Nodes, "Test.Da");
			server.Expand();
			// Expanding the server node raises ServerPicked once, with the object held in the
			// node's Tag; expanding the cell2 host before it added nothing to the list.
			Assert.Equal(new object[] { server.Tag }, m_events);
			Assert.Equal(new[] { "Line", "Counter" }, Plant.Texts(server));
			TreeNode branch = Plant.Node(server.Nodes, "Line");
			branch.Expand();
			Assert.Equal(new[] { "Speed", "Motor" }, Plant.Texts(branch));

			m_events.Clear();
			m_control.View.SelectedNode = branch;
			// Selecting a branch raises no ItemPicked; the next selection, of an item node, raises
			// exactly one.
			Assert.Empty(m_events);
			m_control.View.SelectedNode = Plant.Node(branch.Nodes, "Speed");
			Assert.Equal("Line.Speed", m_control.SelectedItem.ItemName);
			Assert.Equal("Line.Speed", selected.ItemName);
			Assert.Equal("Line.Speed", Assert.IsType<ItemIdentifier>(Assert.Single(m_events)).ItemName);
			// SelectedServer is a different object from the node's Tag but has the same URL.
			Assert.NotSame(server.Tag, m_control.SelectedServer);
			Assert.Equal(Plant.DaUrl, m_control.SelectedServer.Url.ToString());
		}

		[Fact]
		public void Show_NullArgumentsThrow()
		{
			// Both Show methods must throw ArgumentNullException for a null first argument.
			Assert.Throws<ArgumentNullException>(() => m_control.ShowAllServers(null, Specification.COM_DA_30, null));
			Assert.Throws<ArgumentNullException>(() => m_control.ShowSingleServer(null, null));
		}

		[Fact]
		public void ShowSingleServer_ShowsSucceededPropertiesAndArrayElements()
		{
			m_control.ShowSingleServer(Factory.GetServerForURL(new URL(Plant.DaUrl)), Plant.Filters);

			TreeNode branch = Plant.Node(Root("Test.Da").Nodes, "Line");
			branch.Expand();
			TreeNode item = Plant.Node(branch.Nodes, "Speed");
			Assert.Equal(new[] { "Item Value", "Limits" }, Plant.Texts(item));
			TreeNode array = Plant.Node(item.Nodes, "Limits").Nodes[0];
			// An array value is shown as its element type and length, as Opc.Convert.ToString
			// gives "Int32[2]", with one child node per element.
			Assert.Equal("Int32[2]", array.Text);
			Assert.Equal(new[] { "0", "10" }, Plant.Texts(array));
		}

		[Fact]
		public void ShowSingleServer_ServerThatCannotConnectStaysEmpty()
		{
			// Nothing answers at this URL, so the root node, named after the URL path, is expected
			// with no children rather than an exception.
			m_control.ShowSingleServer(Factory.GetServerForURL(new URL("opcda://localhost/Missing")), Plant.Filters);

			Assert.Empty(Root("Missing").Nodes);
		}

		[Fact]
		public void Refresh_RereadsTheHostsServersOrTheSingleServersAddressSpace()
		{
			ShowAllServers();
			// The server is registered after the listing, so it must not show until Refresh runs.
			Plant.Add("opcda://localhost/Test.Late", Specification.COM_DA_30);
			Assert.DoesNotContain("Test.Late", Plant.Texts(Root("Local Servers")));

			m_control.View.SelectedNode = Root("Local Servers");
			Click("&Refresh");

			Assert.Contains("Test.Late", Plant.Texts(Root("Local Servers")));

			m_control.ShowSingleServer(Factory.GetServerForURL(new URL(Plant.DaUrl)), Plant.Filters);
			m_control.View.SelectedNode = Root("Test.Da");
			Click("&Refresh");
			Assert.Equal(new[] { "Line", "Counter" }, Plant.Texts(Root("Test.Da")));
		}

		[Theory]
		[InlineData("cell2", true)]
		[InlineData("", true)]
		[InlineData("cell2", false)]
		public void AddConnectServer_AddsTheHostEnteredWithItsServers(string hostName, bool accept)
		{
			ShowAllServers();
			TreeNode other = Root("Other Network Servers");
			m_control.View.SelectedNode = other;

			// The menu command shows the dialog modally and Click does not return until it closes.
			// This timer runs on the same UI thread, polls every 50 ms until the dialog is
			// visible, fills in its only text box, and then presses OK or Cancel.
			Timer timer = new Timer { Interval = 50 };
			timer.Tick += delegate
			{
				NetworkCredentialsDlg dialog = Application.OpenForms.OfType<NetworkCredentialsDlg>().FirstOrDefault();

				if (dialog != null && dialog.Visible)
				{
					timer.Stop();
					dialog.Controls.OfType<TextBox>().Single().Text = hostName;
					((Button)(accept ? dialog.AcceptButton : dialog.CancelButton)).PerformClick();
				}
			};
			timer.Start();
			Click("&Add/Connect Server...");

			// The dialog returns null both for an empty host name and for Cancel, so no host node
			// is added in either case.
			if (hostName == "" || !accept)
			{
				Assert.Empty(other.Nodes);
				return;
			}

			TreeNode host = Plant.Node(other.Nodes, hostName);
			Assert.Equal(new[] { "Test.Cell" }, Plant.Texts(host));
			m_control.View.SelectedNode = host.Nodes[0];
			// A server under a host added this way reports, as SelectedConnectData, the
			// ConnectData object held in the Other Network Servers node's Tag.
			Assert.Same(other.Tag, m_control.SelectedConnectData);
			Assert.IsType<ConnectData>(other.Tag);
		}

		private void Click(string text)
		{
			// Single throws unless exactly one entry has this text; the "&" marks the access key
			// and is part of the text.
			m_control.View.ContextMenu.MenuItems.Cast<MenuItem>().Single(item => item.Text == text).PerformClick();
		}
	}
}
