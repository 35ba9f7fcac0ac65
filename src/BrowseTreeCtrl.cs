using System;
using System.Net;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Opc;
using Opc.Da;

namespace BelneLia.AlroNo
{
	/// <summary>
	/// A control that browses OPC Servers.
	/// </summary>
	public class BrowseTreeCtrl : System.Windows.Forms.UserControl
	{
		#region Constructors
		/// <summary>
		/// Initializes the control.
		/// </summary>
		public BrowseTreeCtrl()
		{
			InitializeComponent();
			// The Resources image indices used for every node refer to this list, so it must be
			// set before any node is added.
			BrowseTV.ImageList = Resources.Instance.ImageList;
			Clear();
		}

		/// <summary>
		/// Frees any unmanaged resources.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				// Clear disconnects all servers in the tree and disposes the discovery object
				// before the designer components go.
				Clear();

				if( components != null ) components.Dispose();
			}

			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.BrowseTV = new System.Windows.Forms.TreeView();
            this.PopupMenu = new System.Windows.Forms.ContextMenu();
            this.RefreshMI = new System.Windows.Forms.MenuItem();
            this.AddServerMI = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // BrowseTV
            // 
            this.BrowseTV.ContextMenu = this.PopupMenu;
            this.BrowseTV.Dock = System.Windows.Forms.DockStyle.Fill;
            this.BrowseTV.ImageIndex = -1;
            this.BrowseTV.Location = new System.Drawing.Point(0, 0);
            this.BrowseTV.Name = "BrowseTV";
            this.BrowseTV.SelectedImageIndex = -1;
            this.BrowseTV.Size = new System.Drawing.Size(400, 400);
            this.BrowseTV.TabIndex = 0;
            this.BrowseTV.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BrowseTV_MouseDown);
            this.BrowseTV.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.BrowseTV_AfterSelect);
            this.BrowseTV.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.BrowseTV_BeforeExpand);
            // 
            // PopupMenu
            // 
            this.PopupMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.RefreshMI,
            this.AddServerMI});
            // 
            // RefreshMI
            // 
            this.RefreshMI.Index = 0;
            this.RefreshMI.Text = "&Refresh";
            this.RefreshMI.Click += new System.EventHandler(this.RefreshMI_Click);
            // 
            // AddServerMI
            // 
            this.AddServerMI.Index = 1;
            this.AddServerMI.Text = "&Add/Connect Server...";
            this.AddServerMI.Click += new System.EventHandler(this.AddServerMI_Click);
            // 
            // BrowseTreeCtrl
            // 
            this.Controls.Add(this.BrowseTV);
            this.Name = "BrowseTreeCtrl";
            this.Size = new System.Drawing.Size(400, 400);
            this.ResumeLayout(false);

        }
		#endregion

   		#region Public Members
		/// <summary>
		/// The underlying tree view control.
		/// </summary>
		public TreeView View
		{
			get { return BrowseTV; }
		}

		/// <summary>
		/// Gets the server selected in the browse tree.
		/// Null if no server was selected.
		/// </summary> 
		public Opc.Server SelectedServer
		{
			get 
			{
				// FindServer walks up the parents, so selecting an item or property node still
				// yields its owning server.
				Opc.Server server = FindServer(BrowseTV.SelectedNode);

				if (server != null)
				{
					// The caller gets the result of Duplicate and not the Server object held in
					// the node's Tag.
					return server.Duplicate();
				}

				return null;
			}
		}

		/// <summary>
		/// Gets the currently selected item identifier.
		/// Null if no item is selected.
		/// </summary>
		public ItemIdentifier SelectedItem
		{
			get
			{
				TreeNode node = BrowseTV.SelectedNode;

				if (IsBrowseElementNode(node))
				{
					BrowseElement element = (BrowseElement)node.Tag;

					if (element.IsItem)
					{
						return new ItemIdentifier(element.ItemPath, element.ItemName);
					}
				}

				if (IsItemPropertyNode(node))
				{
					ItemProperty property = (ItemProperty)node.Tag;

					if (property.ItemName != null)
					{
						return new ItemIdentifier(property.ItemPath, property.ItemName);
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Returns the credentials applicable to the current node.
		/// </summary>
		public ConnectData SelectedConnectData
		{
			get { return FindConnectData(BrowseTV.SelectedNode); }
		}
		#endregion
		
		#region Event Handlers
		/// <summary>
		/// Fires when a server is connected.
		/// </summary>
		public event ServerPicked_EventHandler ServerPicked;
		
		/// <summary>
		/// Fires when an item is selected.
		/// </summary>
		public event ItemPicked_EventHandler ItemPicked;
		
		/// <summary>
		/// Fires when a different element is selected.
		/// </summary>
		public event ElementSelected_EventHandler ElementSelected;
		#endregion

		#region Public Methods
		/// <summary>
		/// Displays a list of the available OPC data access servers.
		/// </summary>
		/// <param name="discovery">A registry that can be queried to discover server locations.</param>
		/// <param name="specification">A specification to use to query the registry.</param>
		/// <param name="filters">A set of filters to apply when browsing the address space on servers.</param>
		/// <exception cref="System.ArgumentNullException">
		/// Thrown if the any of the arguments passed into the method are null.
		/// </exception>
		public void ShowAllServers(
			IDiscovery discovery,
			Specification specification,
			BrowseFilters filters)
		{
			#region Pre-Condition Check
			if (discovery == null) throw new ArgumentNullException("discovery");
			#endregion

			// Clear disconnects servers still in the tree and disposes the current discovery
			// object. A discovery passed here is disposed by the next Clear, including the one in
			// Dispose.
			Clear();

			m_discovery     = discovery;
			m_specification = specification;
			// A null filter set is replaced with a default one, so m_filters is never null after a
			// Show call, which Browse and GetProperties rely on.
			m_filters       = (filters == null)?new BrowseFilters():filters;

			BrowseTV.ContextMenu = PopupMenu;

			m_localServers = new TreeNode("Local Servers");
			m_localServers.ImageIndex         = Resources.IMAGE_LOCAL_COMPUTER;
			m_localServers.SelectedImageIndex = Resources.IMAGE_LOCAL_COMPUTER;
			m_localServers.Tag                = null;
			// m_localServers must be assigned before this call, because BrowseServers compares the
			// node against it to pass a null host name for the local machine.
			BrowseServers(m_localServers);
			BrowseTV.Nodes.Add(m_localServers);

			m_localNetwork = new TreeNode("Local Network");
			m_localNetwork.ImageIndex         = Resources.IMAGE_LOCAL_NETWORK;
			m_localNetwork.SelectedImageIndex = Resources.IMAGE_LOCAL_NETWORK;
			m_localNetwork.Tag                = null;
			BrowseNetwork(m_localNetwork);
			BrowseTV.Nodes.Add(m_localNetwork);

			m_otherServers = new TreeNode("Other Network Servers");
			m_otherServers.ImageIndex         = Resources.IMAGE_LOCAL_NETWORK;
			m_otherServers.SelectedImageIndex = Resources.IMAGE_LOCAL_NETWORK;
			m_otherServers.Tag                = null;
			BrowseTV.Nodes.Add(m_otherServers);
		}
	
		/// <summary>
		/// Displays the address space on a particular server.
		/// </summary>
		/// <param name="server">The server to show.</param>
		/// <param name="filters">A set of filters to apply when browsing the address space on servers.</param>
		/// <exception cref="System.ArgumentNullException">
		/// Thrown if the any of the arguments passed into the method are null.
		/// </exception>
		public void ShowSingleServer(
			Opc.Server server,
			BrowseFilters filters)
		{
			#region Pre-Condition Check
			if (server == null) throw new ArgumentNullException("server");
			#endregion

			Clear();

			m_discovery = null;
			m_filters   = (filters == null)?new BrowseFilters():filters;

			BrowseTV.ContextMenu = PopupMenu;

			m_singleServer = new TreeNode(server.Name);
			m_singleServer.ImageIndex         = Resources.IMAGE_LOCAL_SERVER;
			m_singleServer.SelectedImageIndex = Resources.IMAGE_LOCAL_SERVER;
			// The node keeps the result of Duplicate and not the caller's object, and Clear later
			// disconnects whatever the node holds.
			m_singleServer.Tag                = server.Duplicate();
			Connect(m_singleServer);
			BrowseTV.Nodes.Add(m_singleServer);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Connects to the server and browse it.
		/// </summary>
		/// <param name="node">The tree node to use.</param>
		private void Connect(TreeNode node)
		{
			try
			{							
				if (!IsServerNode(node))
				{
					return;
				}

				Opc.Server server = (Opc.Server)node.Tag;

				if (!server.IsConnected)
				{
					// Connects only when not yet connected, using the nearest credentials up the
					// tree.
					server.Connect(FindConnectData(node));
				}

				if (ServerPicked != null)
				{
					ServerPicked(server);
				}

				Browse(node);
			}
			catch (Exception)
			{
				// ignore errors.
			}
		}

		/// <summary>
		/// Finds the credentials for the node.
		/// </summary>
		/// <param name="node">The tree node to search.</param>
		private ConnectData FindConnectData(TreeNode node)
		{
			// Walks up from the node and takes the first ancestor whose Tag is exactly
			// ConnectData, since subclasses fail the GetType test. After the root, the tree view's
			// own Tag is used, and null comes back when neither holds credentials.
			if (node != null)
			{
				if (node.Tag != null && node.Tag.GetType() == typeof(ConnectData))
				{
					return (ConnectData)node.Tag;
				}

				return FindConnectData(node.Parent);
			}

			if (BrowseTV.Tag != null && BrowseTV.Tag.GetType() == typeof(ConnectData))
			{
				return (ConnectData)BrowseTV.Tag;
			}

			return null;
		}

		/// <summary>
		/// Browses the contents of the local network node.
		/// </summary>
		/// <param name="node">The tree node to use.</param>
		private void BrowseNetwork(
			TreeNode node)
		{
			try
			{
				node.Nodes.Clear();

				string[] hostNames = m_discovery.EnumerateHosts();

				if (hostNames != null)
				{
					foreach (string hostName in hostNames)
					{
						TreeNode branch = new TreeNode(hostName);
						branch.ImageIndex = branch.SelectedImageIndex = Resources.IMAGE_LOCAL_COMPUTER;
						branch.Tag        = null;

						// add empty node to make branch expandable.
						branch.Nodes.Add(new TreeNode());

						node.Nodes.Add(branch);
					}
				
					node.Expand();
				}
			}
			catch (Exception)
			{
				// ignore errors.
			}
		}

		/// <summary>
		/// Browses the servers available on a host node.
		/// </summary>
		/// <param name="node">The tree node to update.</param>
		private void BrowseServers(
			TreeNode node)
		{
			try
			{
				node.Nodes.Clear();

				string hostName = null;

				// Only the Local Servers node maps to a null host name; every other host node
				// passes its own text as the host name.
				if (node != m_localServers)
				{
					hostName = node.Text;
				}

				ConnectData connectData = FindConnectData(node);
				Opc.Server[] servers = m_discovery.GetAvailableServers(
					m_specification, 
					hostName,
					connectData);

				if (servers != null)
				{
					foreach (Opc.Server server in servers)
					{
						TreeNode branch = new TreeNode(server.Name);
						branch.ImageIndex         = Resources.IMAGE_LOCAL_SERVER;
						branch.SelectedImageIndex = Resources.IMAGE_LOCAL_SERVER;
						branch.Tag                = server;

						// add empty node to make the server expandable, so expanding connects it.
						branch.Nodes.Add(new TreeNode());

						node.Nodes.Add(branch);
					}
				
					node.Expand();
				}
			}
			catch (Exception)
			{
				// ignore errors.
			}
		}
		
		/// <summary>
		/// Browses the contents of a container node.
		/// </summary>
		/// <param name="node">The tree node to use.</param>
		private void Browse(TreeNode node)
		{
			try
			{
				// get the parent server.
				Opc.Server server = FindServer(node);

				// IsInstanceOfType is false for null, so a node with no server ancestor returns
				// without browsing.
				if (!typeof(Opc.Da.Server).IsInstanceOfType(server))
				{
					return;
				}

				Opc.Da.Server browser = (Opc.Da.Server)server;

				// find the parent browse element.
				BrowseElement element = null;
				ItemIdentifier itemID = null;

				// For a server node itemID stays null, and the browse starts at the root of the
				// server's address space.
				if (node.Tag != null && node.Tag.GetType() == typeof(BrowseElement))
				{
					element = (BrowseElement)node.Tag;
					itemID  = new ItemIdentifier(element.ItemPath, element.ItemName);
				}
				
				// clear any existing nodes.
				node.Nodes.Clear();

				// add any item properties cached on the browse element.
				if (element != null && element.Properties != null)
				{
					foreach (ItemProperty property in element.Properties)
					{
						AddItemProperty(node, property);
					}
				}
					
				// browse for items matching the current filters.
				BrowsePosition position = null;
				BrowseElement[] elements = browser.Browse(
					itemID,
					m_filters,
					out position);

				// add elements to tree.
				if (elements != null)
				{
					foreach (BrowseElement child in elements)
					{
						AddBrowseElement(node, child);
					}

					node.Expand();
				}
								
				// loop until all elements are returned.
				while (position != null)
				{
					DialogResult result = MessageBox.Show(
						"More items meeting search criteria exist. Continue browse?",
						"Browse Items",
						MessageBoxButtons.YesNo);

					if (result == DialogResult.No)
					{
						break;
					}

					elements = browser.BrowseNext(ref position);

					if (elements != null)
					{
						foreach (BrowseElement child in elements)
						{
							AddBrowseElement(node, child);
						}

						node.Expand();
					}
				}

				// report selected element.
				if (ElementSelected != null)
				{
					if (node.Tag.GetType() == typeof(BrowseElement))
					{
						ElementSelected((BrowseElement)node.Tag);
					}
					else
					{
						ElementSelected(null);
					}
				}
			}
			catch (Exception)
			{
				// ignore errors.
			}	
		}

		/// <summary>
		/// Gets the properties for the browse element.
		/// </summary>
		/// <param name="node">The tree node to use.</param>
		private void GetProperties(TreeNode node)
		{
			try
			{
				// get the parent server.
				Opc.Server server = FindServer(node);

				if (!typeof(Opc.Da.Server).IsInstanceOfType(server))
				{
					return;
				}

				Opc.Da.Server browser = (Opc.Da.Server)server;

				// find the parent browse element.
				BrowseElement element = null;

				if (node.Tag != null && node.Tag.GetType() == typeof(BrowseElement))
				{
					element = (BrowseElement)node.Tag;
				}
				
				// don't get properties for containers.
				if (!element.IsItem)
				{
					return;
				}

				// clear any existing nodes.
				node.Nodes.Clear();

				ItemIdentifier itemID = new ItemIdentifier(element.ItemPath, element.ItemName);

				ItemPropertyCollection[] properties = browser.GetProperties(
					new ItemIdentifier[] { itemID },
					m_filters.PropertyIDs,
					m_filters.ReturnPropertyValues);

				if (properties != null)
				{
					foreach (ItemPropertyCollection collection in properties)
					{
						foreach (ItemProperty property in collection)
						{
							AddItemProperty(node, property);
						}
						
						// Only one item is requested, so this caches that item's properties on the
						// element for later Browse and AddBrowseElement calls.
						element.Properties = (ItemProperty[])collection.ToArray(typeof(ItemProperty));
					}
				}
					
				node.Expand();

				// report selected element.
				if (ElementSelected != null)
				{
					ElementSelected(element);
				}
			}
			catch (Exception)
			{
				// ignore errors.
			}
		}

		/// <summary>
		/// Returns true if the node represents a host.
		/// </summary>
		private bool IsHostNode(TreeNode node)
		{
			if (node == null)
			{
				return false;
			}

			// Only Local Servers, the single-server root and direct children of Local Network
			// count as hosts. Hosts added under Other Network Servers do not, so Refresh stays
			// disabled for them.
			if (node == m_localServers || node == m_singleServer)
			{
				return true;
			}
			
			if (node.Parent == m_localNetwork)
			{
				return true;
			}
	
			return false;
		}

		/// <summary>
		/// Returns true if the node represents a server.
		/// </summary>
		private bool IsServerNode(TreeNode node)
		{
			if (node == null || node.Tag == null)
			{
				return false;
			}

			return typeof(Opc.Server).IsInstanceOfType(node.Tag);
		}

		/// <summary>
		/// Returns true if the node represents a browse element.
		/// </summary>
		private bool IsBrowseElementNode(TreeNode node)
		{
			if (node == null || node.Tag == null)
			{
				return false;
			}

			return node.Tag.GetType() == typeof(BrowseElement);
		}

		/// <summary>
		/// Returns true if the node represents an item property.
		/// </summary>
		private bool IsItemPropertyNode(TreeNode node)
		{
			if (node == null || node.Tag == null)
			{
				return false;
			}

			return node.Tag.GetType() == typeof(ItemProperty);
		}
		
		/// <summary>
		/// Finds the server for the node.
		/// </summary>
		/// <param name="node">The tree node to search.</param>
		/// <returns>The parent server. Null if no parent server exists.</returns>
		private Opc.Server FindServer(TreeNode node)
		{
			if (node != null)
			{
				if (IsServerNode(node))
				{
					return (Opc.Server)node.Tag;
				}

				return FindServer(node.Parent);
			}

			return null;
		}

		/// <summary>
		/// Adds a BrowseElement object to the tree node.
		/// </summary>
		private void AddBrowseElement(TreeNode parent, BrowseElement element)
		{
			TreeNode branch = new TreeNode(element.Name);

			if (element.IsItem)
			{
				branch.ImageIndex = branch.SelectedImageIndex = Resources.IMAGE_YELLOW_SCROLL;
			}
			else
			{
				branch.ImageIndex = branch.SelectedImageIndex = Resources.IMAGE_CLOSED_YELLOW_FOLDER;
			}
			
			branch.Tag = element;

			// add empty node to make branch expandable.
			if (element.HasChildren)
			{
				branch.Nodes.Add(new TreeNode());
			}

			if (element.Properties != null)
			{
				foreach (ItemProperty property in element.Properties)
				{
					AddItemProperty(branch, property);
				}
			}

			parent.Nodes.Add(branch);
		}

		/// <summary>
		/// Adds a ItemProperty object to the tree node.
		/// </summary>
		private void AddItemProperty(TreeNode parent, ItemProperty property)
		{
			// Properties whose result is not a success get no node at all.
			if (!property.ResultID.Succeeded())
			{
				return;
			}

			TreeNode branch = new TreeNode(property.Description);

			// A property that names an item gets the item icon; the others get the plain property
			// icon.
			if (property.ItemName != null && property.ItemName != "")
			{
				branch.ImageIndex = branch.SelectedImageIndex = Resources.IMAGE_YELLOW_SCROLL;
			}
			else
			{
				branch.ImageIndex = branch.SelectedImageIndex = Resources.IMAGE_EXPLODING_BOX;
			}
			
			branch.Tag = property;

			if (property.Value != null)
			{
				TreeNode item = new TreeNode(Opc.Convert.ToString(property.Value));
				item.ImageIndex = item.SelectedImageIndex = Resources.IMAGE_LIST_BOX;
				item.Tag = property.Value;

				branch.Nodes.Add(item);

				// An array value gets one extra child node per element under the node showing the
				// whole value.
				if (property.Value.GetType().IsArray)
				{
					foreach (object element in (Array)property.Value)
					{
						TreeNode child = new TreeNode(Opc.Convert.ToString(element));
						child.ImageIndex = child.SelectedImageIndex = Resources.IMAGE_LIST_BOX;
						child.Tag = element;

						item.Nodes.Add(child);
					}
				}
			}

			parent.Nodes.Add(branch);
		}

		/// <summary>
		/// Clears the browse tree.
		/// </summary>
		public void Clear()
		{
			foreach (TreeNode node in BrowseTV.Nodes)
			{
				Clear(node);
			}

			BrowseTV.Nodes.Clear();

			if (m_discovery != null)
			{
				m_discovery.Dispose();
				m_discovery = null;
			}

			m_localServers = null;
			m_localNetwork = null;
			m_singleServer = null;
		}

		/// <summary>
		/// Clears the subtree starting at the specified node.
		/// </summary>
		private void Clear(TreeNode parent)
		{
			// Children are cleared before the parent, so every connected server in the subtree is
			// disconnected before the nodes are dropped.
			foreach (TreeNode node in parent.Nodes)
			{
				Clear(node);
			}

			if (IsServerNode(parent))
			{
				Opc.Server server = (Opc.Server)parent.Tag;

				if (server.IsConnected)
				{
					server.Disconnect();
				}
			}
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Browses under the selected node.
		/// </summary>
		private void BrowseTV_BeforeExpand(object sender, System.Windows.Forms.TreeViewCancelEventArgs e)
		{
			TreeNode selection = e.Node;

			// A host under Local Network still holds only the empty placeholder added by
			// BrowseNetwork until its first expansion; only then are its servers fetched. Later
			// expansions keep the loaded list until Refresh.
			if (selection != null && selection.Parent == m_localNetwork && selection.Nodes.Count == 1 && selection.Nodes[0].Text == "")
			{
				BrowseServers(selection);
			}

			if (IsServerNode(selection))
			{
				// Connect runs only while the server node holds a single empty child, so expanding
				// a node that is already browsed does not browse it again.
				if (selection.Nodes.Count == 1 && selection.Nodes[0].Text == "")
				{
					Connect(selection);
				}
				
				return;
			}

			if (IsBrowseElementNode(selection))
			{
				// The test is ">= 1" and not "== 1" because AddBrowseElement puts the placeholder
				// at index 0 and any cached property nodes after it.
				if (selection.Nodes.Count >= 1 && selection.Nodes[0].Text == "")
				{
					Browse(selection);
				}

				return;
			}
		}

		/// <summary>
		/// Shows the popup menu on a right button down of the mouse.
		/// </summary>
		private void BrowseTV_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right) return;

			TreeNode selection = BrowseTV.GetNodeAt(e.X, e.Y);

			if (selection == null) return;

			// A right click selects the node first, so the menu actions work on the clicked node
			// and not on the previous selection.
			BrowseTV.SelectedNode = selection;

			RefreshMI.Enabled   = false;
			AddServerMI.Enabled = false;

			if (selection == m_localNetwork || IsHostNode(selection))
			{
				RefreshMI.Enabled   = true;
			}		

			if (selection == m_otherServers)
			{
				AddServerMI.Enabled = true;
			}
		}

		/// <summary>
		/// Called when the filters have changed.
		/// </summary>
		private void OnBrowseFiltersChanged(BrowseFilters filters)
		{
			m_filters = filters;

			// A leaf element only has its properties refetched with the new filters; any other
			// node is browsed again.
			if (IsBrowseElementNode(BrowseTV.SelectedNode) && !((BrowseElement)BrowseTV.SelectedNode.Tag).HasChildren)
			{
				GetProperties(BrowseTV.SelectedNode);
			}
			else
			{
				Browse(BrowseTV.SelectedNode);
			}
		}

		/// <summary>
		/// Refreshes the current selection.
		/// </summary>
		private void RefreshMI_Click(object sender, System.EventArgs e)
		{
			TreeNode selection = BrowseTV.SelectedNode;

			// Refresh re-enumerates hosts for Local Network, servers for a host, and the address
			// space for anything else, the single-server root included.
			if (selection == m_localNetwork)
			{
				BrowseNetwork(selection);
				return;
			}

			if (IsHostNode(selection) && !IsServerNode(selection))
			{
				BrowseServers(selection);
				return;
			}

			Browse(selection);
		}
		#endregion

		#region Private Methods
		private void AddServerMI_Click(object sender, System.EventArgs e)
		{
			TreeNode selection = BrowseTV.SelectedNode;

			if (selection == m_otherServers)
			{
				// The first Add/Connect creates a ConnectData with no credential and keeps it in
				// this node's Tag. Every host and server added below then finds it through
				// FindConnectData.
				ConnectData connectData = (ConnectData)selection.Tag;

				if (connectData == null)
				{
					selection.Tag = connectData = new ConnectData((NetworkCredential)null);
				}

				string hostName = new NetworkCredentialsDlg().ShowDialog(null);

				try
				{
					// update tree.
					selection.Nodes.Clear();

					if (hostName != null)
					{
						Opc.Server[] servers = m_discovery.GetAvailableServers(
							m_specification, 
							hostName,
							connectData);

						// add host node.
						TreeNode node = new TreeNode(hostName);
						node.ImageIndex = node.SelectedImageIndex = Resources.IMAGE_LOCAL_COMPUTER;
						node.Tag        = null;
						selection.Nodes.Add(node);

						// add server nodes.
						if (servers != null)
						{
							foreach (Opc.Server server in servers)
							{
								TreeNode branch = new TreeNode(server.Name);
								branch.ImageIndex         = branch.SelectedImageIndex = Resources.IMAGE_LOCAL_SERVER;
								branch.Tag                = server;

								// add empty node to make the server expandable, so expanding connects it.
								branch.Nodes.Add(new TreeNode());

								node.Nodes.Add(branch);
							}
						}

						selection.Expand();
					}
				}
				catch (Exception)
				{
					// ignore errors.
				}
			}
		}

		private void BrowseTV_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			TreeNode selection = BrowseTV.SelectedNode;

			if (ElementSelected != null)
			{
				if (IsBrowseElementNode(selection))
				{
					ElementSelected((BrowseElement)selection.Tag);
				}
				else
				{
					// Selecting a node that is not a browse element reports null, so listeners can
					// clear what they show.
					ElementSelected(null);
				}
			}

			ItemIdentifier itemID = SelectedItem;

			if (itemID != null && ItemPicked != null)
			{
				ItemPicked(itemID);
			}
		}
		#endregion
					
		#region Private Members
		private System.ComponentModel.Container components = null;

		private IDiscovery m_discovery;
		private Specification m_specification;
		private BrowseFilters m_filters;
		
		private TreeNode m_localServers;
		private TreeNode m_localNetwork;
		private TreeNode m_otherServers;
		private TreeNode m_singleServer;

		private System.Windows.Forms.TreeView BrowseTV;
		private System.Windows.Forms.ContextMenu PopupMenu;
		private System.Windows.Forms.MenuItem RefreshMI;
		private System.Windows.Forms.MenuItem AddServerMI;
		#endregion
	}
}
