/*
 * Checks Factory's URL-to-server mapping, its recursive leaf browse, TagInfo's reading of
 * properties and the binary round trip of stored settings. The tests share no fields. Each test
 * builds its own servers and data from Plant's URLs and filters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Opc;
using Opc.Da;
using Xunit;

namespace BelneLia.AlroNo.Tests
{
	public class FactoryTests
	{
		[Fact]
		public void GetServerForURL_GivesEachSchemesServerAndRejectsOthers()
		{
			// Both the http and the opcda schemes give an Opc.Da.Server.
			Assert.IsType<Opc.Da.Server>(Factory.GetServerForURL(new URL("http://host/Xml")));
			Assert.IsType<Opc.Da.Server>(Factory.GetServerForURL(new URL("opcda://host/Da")));
			Assert.IsType<Opc.Ae.Server>(Factory.GetServerForURL(new URL("opcae://host/Ae")));
			Assert.IsType<Opc.Hda.Server>(Factory.GetServerForURL(new URL("opchda://host/Hda")));
			Assert.IsType<Opc.Dx.Server>(Factory.GetServerForURL(new URL("opcdx://host/Dx")));
			// Scheme matching is case-sensitive, so "HTTP" is rejected; the exception message is
			// the scheme itself.
			Assert.Equal("HTTP", Assert.Throws<NotSupportedException>(() => Factory.GetServerForURL(new URL("HTTP://host/Xml"))).Message);
			Assert.Throws<ArgumentNullException>(() => Factory.GetServerForURL(null));
		}

		[Fact]
		public void Browse_CollectsEveryLeafItemInBrowseOrder()
		{
			Opc.Da.Server server = (Opc.Da.Server)Factory.GetServerForURL(new URL(Plant.DaUrl));
			server.Connect(null);
			List<BrowseElement> items = new List<BrowseElement>();

			Factory.Browse(server, null, Plant.Filters, items);
			List<BrowseElement> batchedItems = new List<BrowseElement>();
			// With MaxElementsReturned set to 1, each Browse call returns a single element plus a
			// position for the rest. Browse must therefore follow BrowseNext to reach every
			// element. These filters set no PropertyIDs.
			Factory.Browse(server, null, new BrowseFilters { MaxElementsReturned = 1 }, batchedItems);

			// Only leaves are kept, in depth-first order, so Line.Current's parent Line.Motor does
			// not appear.
			Assert.Equal(new[] { "Line.Speed", "Line.Motor.Current", "Counter" }, items.Select(item => item.ItemName));
			Assert.Equal(items.Select(item => item.ItemName), batchedItems.Select(item => item.ItemName));
		}

		[Fact]
		public void TagInfo_TakesKnownPropertiesByDescriptionInAnyCase()
		{
			// Descriptions differ in case and order from the usual ones, and one is unknown.
			// values[ii] belongs to descriptions[ii]: for example, "ITEM VALUE" pairs with 7,
			// which must end up in tag.Value.
			string[] descriptions = { "ITEM VALUE", "item quality", "Item Timestamp", "Item Description", "Object class this item belongs to", "EU Units", "Item Access Rights", "Item Canonical DataType", "Unknown" };
			object[] values = { 7, "good", DateTime.MinValue, "pump", "analog", "bar", "readable", typeof(int), null };
			BrowseElement element = new BrowseElement { ItemName = "Tank.Level", ItemPath = "Plant", Properties = descriptions.Select((description, ii) => new ItemProperty { Description = description, Value = values[ii] }).ToArray() };

			TagInfo tag = new TagInfo(element);

			Assert.Equal(new object[] { "Tank.Level", "Plant", 7, "good", DateTime.MinValue, "pump", "analog", "bar", "readable", typeof(int) },
				new object[] { tag.Tag, tag.TagPath, tag.Value, tag.Quality, tag.Timestamp, tag.Description, tag.ClassType, tag.EU_Unit, tag.AccessRights, tag.DataType });

			// The same descriptions with no values must leave every field null, so TagInfo adds no
			// defaults of its own.
			element.Properties = descriptions.Select(description => new ItemProperty { Description = description }).ToArray();
			tag = new TagInfo(element);
			Assert.Equal(new object[8], new object[] { tag.Value, tag.Quality, tag.Timestamp, tag.Description, tag.ClassType, tag.EU_Unit, tag.AccessRights, tag.DataType });
		}

		[Fact]
		public void StoredSettings_ReloadWithUrlsSelectionAndTarget()
		{
			UserAppData data = new UserAppData { SelectedURL = 1, KnownUrls = new[] { new URL(Plant.DaUrl), new URL("http://cell2/Xml") } };
			DXConfiguration configuration = new DXConfiguration { Target = (Opc.Da.Server)Factory.GetServerForURL(new URL(Plant.DaUrl)), DXConnections = new[] { new Opc.Dx.DXConnection() } };

			UserAppData reloadedData = Reload(data);
			DXConfiguration reloadedConfiguration = Reload(configuration);

			Assert.Equal(1, reloadedData.SelectedURL);
			Assert.Equal(new[] { Plant.DaUrl, "http://cell2/Xml" }, reloadedData.KnownUrls.Select(url => url.ToString()));
			Assert.Equal("Test.Da", reloadedConfiguration.Target.Name);
			Assert.Single(reloadedConfiguration.DXConnections);
			// The server's m_remote field is NonSerialized, so the reloaded Target starts
			// disconnected. Its factory is serialized with it, so Connect still finds the
			// registered server.
			reloadedConfiguration.Target.Connect(null);
			Assert.True(reloadedConfiguration.Target.IsConnected);
		}

		private static T Reload<T>(T value)
		{
			// The round trip fails unless every type reachable from the value is marked
			// [Serializable].
			BinaryFormatter formatter = new BinaryFormatter();
			MemoryStream stream = new MemoryStream();
			formatter.Serialize(stream, value);
			stream.Position = 0;
			return (T)formatter.Deserialize(stream);
		}
	}
}
