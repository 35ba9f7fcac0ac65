using System;
using Opc;
using Opc.Da;

namespace BelneLia.AlroNo
{
    /// <summary>
    /// A tag's name, path and item properties, read from a browsed item.
    /// </summary>
    [Serializable]
    public class TagInfo
    {
        /// <summary>
        /// gets or sets the tag.
        /// </summary>
        /// <value>
        /// the tag.
        /// </value>
        public string Tag { get; set; }

        /// <summary>
        /// gets or sets the tag path.
        /// </summary>
        /// <value>
        /// the tag path.
        /// </value>
        public string TagPath { get; set; }

        /// <summary>
        /// gets or sets the description.
        /// </summary>
        /// <value>
        /// the description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// gets or sets the value.
        /// </summary>
        /// <value>
        /// the value.
        /// </value>
        public object Value { get; set; }

        /// <summary>
        /// gets or sets the type of the data.
        /// </summary>
        /// <value>
        /// the type of the data.
        /// </value>
        public Type DataType { get; set; }

        /// <summary>
        /// gets or sets the quality.
        /// </summary>
        /// <value>
        /// the quality.
        /// </value>
        public string Quality { get; set; }

        /// <summary>
        /// gets or sets the timestamp.
        /// </summary>
        /// <value>
        /// the timestamp.
        /// </value>
        public object Timestamp { get; set; }

        /// <summary>
        /// gets or sets the class type.
        /// </summary>
        /// <value>
        /// the class type.
        /// </value>
        public object ClassType { get; set; }

        /// <summary>
        /// gets or sets the EU unit.
        /// </summary>
        /// <value>
        /// the EU unit.
        /// </value>
        public object EU_Unit { get; set; }

        /// <summary>
        /// gets or sets the access rights.
        /// </summary>
        /// <value>
        /// the access rights.
        /// </value>
        public object AccessRights { get; set; }

        /// <summary>
        /// constructor for taginfo.
        /// </summary>
        public TagInfo()
        {
        }

        /// <summary>
        /// constructor with tag info.
        /// </summary>
        /// <param name="item">item for populating tag info.</param>
        public TagInfo(BrowseElement item)
        {
            // item.Properties must be non-null here, so the element must have been browsed with
            // properties returned.
            Tag = item.ItemName;
            TagPath = item.ItemPath;
            // Properties are matched by their description text, ignoring case; unmatched
            // descriptions are skipped, and a repeated description overwrites the earlier value.
            foreach (ItemProperty property in item.Properties)
            {
                // Timestamp and Value keep the raw property object, while the following string
                // fields use ToString and stay null if that property's value is null.
                if (String.Equals(property.Description, "Item timestamp", StringComparison.OrdinalIgnoreCase))
                    this.Timestamp = property.Value;
                else if (String.Equals(property.Description, "Item value", StringComparison.OrdinalIgnoreCase))
                    this.Value = property.Value;
                else if (String.Equals(property.Description, "Item quality", StringComparison.OrdinalIgnoreCase))
                    this.Quality = property.Value?.ToString();
                else if (String.Equals(property.Description, "Item description", StringComparison.OrdinalIgnoreCase))
                    this.Description = property.Value?.ToString();
                else if (String.Equals(property.Description, "Object class this item belongs to", StringComparison.OrdinalIgnoreCase))
                    this.ClassType = property.Value?.ToString();
                else if (String.Equals(property.Description, "EU units", StringComparison.OrdinalIgnoreCase))
                    this.EU_Unit = property.Value?.ToString();
                else if (String.Equals(property.Description, "Item access rights", StringComparison.OrdinalIgnoreCase))
                    this.AccessRights = property.Value?.ToString();
                else if (String.Equals(property.Description, "Item Canonical DataType", StringComparison.OrdinalIgnoreCase))
                    this.DataType = (Type)property.Value;
            }
        }
    }
}
