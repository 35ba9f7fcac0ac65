// Stand-in for the OPC .NET API's Data Access part (namespace Opc.Da): browsing and item
// properties answered from the address spaces registered with Opc.SimulatedNetwork.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Opc.Da
{
	/// <summary>
	/// A branch or item of a server's address space.
	/// </summary>
	public class BrowseElement
	{
		public string Name { get; set; }
		public string ItemName { get; set; }
		public string ItemPath { get; set; }
		public bool IsItem { get; set; }
		public bool HasChildren { get; set; }
		public ItemProperty[] Properties { get; set; }
	}

	/// <summary>
	/// What a browse returns with each element.
	/// </summary>
	public class BrowseFilters
	{
		public PropertyID[] PropertyIDs { get; set; }
		public bool ReturnPropertyValues { get; set; }
		public int MaxElementsReturned { get; set; }
	}

	/// <summary>
	/// Where a browse that returned only part of the elements goes on.
	/// </summary>
	public class BrowsePosition
	{
		internal BrowseElement[] Rest;
		internal BrowseFilters Filters;
	}

	/// <summary>
	/// The code of an item property, equal by code.
	/// </summary>
	[Serializable]
	public struct PropertyID
	{
		public PropertyID(int code)
		{
			Code = code;
		}

		public int Code { get; }
	}

	/// <summary>
	/// A property of an item.
	/// </summary>
	public class ItemProperty
	{
		public PropertyID ID { get; set; }
		public string Description { get; set; }
		public object Value { get; set; }
		public string ItemName { get; set; }
		public string ItemPath { get; set; }
		public ResultID ResultID { get; set; }
	}

	/// <summary>
	/// The properties of one item.
	/// </summary>
	public class ItemPropertyCollection : ArrayList
	{
	}

	/// <summary>
	/// A Data Access server.
	/// </summary>
	[Serializable]
	public class Server : Opc.Server
	{
		public Server(Opc.Factory factory, URL url) : base(factory, url)
		{
		}

		/// <summary>
		/// Returns the children of the item (the root for null), in batches when the filters set a
		/// maximum.
		/// </summary>
		public BrowseElement[] Browse(ItemIdentifier itemID, BrowseFilters filters, out BrowsePosition position)
		{
			SimulatedNetwork.Entry remote = Remote;
			List<BrowseElement> children;

			if (!remote.Children.TryGetValue((itemID == null) ? "" : itemID.ItemName, out children))
			{
				children = new List<BrowseElement>();
			}

			return Batch(children.Select(child => new BrowseElement
			{
				Name        = child.Name,
				ItemName    = child.ItemName,
				ItemPath    = child.ItemPath,
				IsItem      = child.IsItem,
				HasChildren = child.ItemName != null && remote.Children.ContainsKey(child.ItemName),
				Properties  = (filters == null || filters.PropertyIDs == null) ? null : Select(child, filters.PropertyIDs, filters.ReturnPropertyValues)
			}).ToArray(), filters, out position);
		}

		/// <summary>
		/// Returns the next batch of a browse; position becomes null after the last one.
		/// </summary>
		public BrowseElement[] BrowseNext(ref BrowsePosition position)
		{
			// Remote throws when not connected.
			SimulatedNetwork.Entry remote = Remote;
			return Batch(position.Rest, position.Filters, out position);
		}

		/// <summary>
		/// The first MaxElementsReturned elements (all for 0), and a position for the rest if any.
		/// </summary>
		private static BrowseElement[] Batch(BrowseElement[] elements, BrowseFilters filters, out BrowsePosition position)
		{
			int count = (filters == null || filters.MaxElementsReturned <= 0) ? elements.Length : Math.Min(filters.MaxElementsReturned, elements.Length);
			position  = (count < elements.Length) ? new BrowsePosition { Rest = elements.Skip(count).ToArray(), Filters = filters } : null;
			return elements.Take(count).ToArray();
		}

		/// <summary>
		/// Returns the properties of each item; null property IDs mean all of an item's properties.
		/// </summary>
		public ItemPropertyCollection[] GetProperties(ItemIdentifier[] itemIDs, PropertyID[] propertyIDs, bool returnValues)
		{
			IEnumerable<BrowseElement> elements = Remote.Children.Values.SelectMany(list => list);

			return itemIDs.Select(itemID =>
			{
				ItemPropertyCollection collection = new ItemPropertyCollection();
				BrowseElement element = elements.FirstOrDefault(candidate => candidate.ItemName == itemID.ItemName);

				if (element != null)
				{
					collection.AddRange(Select(element, propertyIDs, returnValues));
				}

				return collection;
			}).ToArray();
		}

		/// <summary>
		/// The element's properties with the IDs asked for; an ID it lacks gives a failed property.
		/// </summary>
		private static ItemProperty[] Select(BrowseElement element, PropertyID[] propertyIDs, bool returnValues)
		{
			ItemProperty[] properties = element.Properties ?? new ItemProperty[0];

			return (propertyIDs ?? properties.Select(property => property.ID).ToArray()).Select(id =>
			{
				ItemProperty found = properties.FirstOrDefault(property => property.ID.Equals(id));

				if (found == null)
				{
					return new ItemProperty { ID = id, ResultID = ResultID.E_INVALID_PID };
				}

				return new ItemProperty
				{
					ID          = id,
					Description = found.Description,
					Value       = returnValues ? found.Value : null,
					ItemName    = found.ItemName,
					ItemPath    = found.ItemPath
				};
			}).ToArray();
		}
	}
}
