// Stands in for the EWS Managed API (Microsoft.Exchange.WebServices.Data): property definitions, the
// item and folder schemas, and the property sets that choose what a load brings back.
using System;
using System.Collections.Generic;

namespace Microsoft.Exchange.WebServices.Data
{
	/// <summary>A property that a property set can name.</summary>
	public abstract class PropertyDefinitionBase
	{
	}

	/// <summary>A first-class property of an item or a folder schema.</summary>
	public sealed class PropertyDefinition : PropertyDefinitionBase
	{
		private readonly string m_name;

		internal PropertyDefinition(string name)
		{
			m_name = name;
		}

		public override string ToString() => m_name;
	}

	public enum MapiPropertyType
	{
		Binary,
		Boolean,
		Integer,
		String,
		StringArray,
		SystemTime,
	}

	/// <summary>
	/// A MAPI property, addressed by tag, by property set and id, or by property set and name.
	/// Two definitions that address the same property with the same type are equal.
	/// </summary>
	public sealed class ExtendedPropertyDefinition : PropertyDefinitionBase
	{
		private readonly Guid? m_setId;
		private readonly int? m_id;
		private readonly string m_name;
		private readonly MapiPropertyType m_type;

		public ExtendedPropertyDefinition(int tag, MapiPropertyType mapiType)
		{
			if (tag < 0 || tag > 0xFFFF)
			{
				throw new ArgumentOutOfRangeException(nameof(tag));
			}
			m_id = tag;
			m_type = mapiType;
		}

		public ExtendedPropertyDefinition(Guid propertySetId, int id, MapiPropertyType mapiType)
		{
			m_setId = propertySetId;
			m_id = id;
			m_type = mapiType;
		}

		public ExtendedPropertyDefinition(Guid propertySetId, string name, MapiPropertyType mapiType)
		{
			m_setId = propertySetId;
			m_name = name ?? throw new ArgumentNullException(nameof(name));
			m_type = mapiType;
		}

		public override bool Equals(object obj) =>
			obj is ExtendedPropertyDefinition other && other.m_setId == m_setId && other.m_id == m_id
			&& other.m_name == m_name && other.m_type == m_type;

		public override int GetHashCode() =>
			(m_setId?.GetHashCode() ?? 0) ^ (m_id ?? 0) ^ (m_name?.GetHashCode() ?? 0) ^ ((int)m_type << 20);
	}

	/// <summary>A MAPI property value of an item; 001 only names the type in its lists.</summary>
	public sealed class ExtendedProperty
	{
		private ExtendedProperty()
		{
		}
	}

	public enum BasePropertySet
	{
		IdOnly,
	}

	/// <summary>What a load brings back: the id and every property added.</summary>
	public sealed class PropertySet
	{
		private readonly HashSet<PropertyDefinitionBase> m_added = new HashSet<PropertyDefinitionBase>();

		/// <summary>IdOnly, the one base set: nothing but the id until properties are added.</summary>
		public PropertySet(BasePropertySet basePropertySet)
		{
		}

		public void Add(PropertyDefinitionBase property)
		{
			m_added.Add(property);
		}

		/// <summary>The properties that this set loads.</summary>
		internal HashSet<PropertyDefinitionBase> Resolve()
		{
			return new HashSet<PropertyDefinitionBase>(m_added);
		}
	}

	/// <summary>The first-class properties of items.</summary>
	public static class ItemSchema
	{
		public static readonly PropertyDefinition ParentFolderId = new PropertyDefinition("ParentFolderId");
		public static readonly PropertyDefinition IsAssociated = new PropertyDefinition("IsAssociated");
		public static readonly PropertyDefinition Attachments = new PropertyDefinition("Attachments");
	}

	/// <summary>The first-class properties of folders.</summary>
	public static class FolderSchema
	{
		public static readonly PropertyDefinition WellKnownFolderName = new PropertyDefinition("WellKnownFolderName");
		public static readonly PropertyDefinition ParentFolderId = new PropertyDefinition("ParentFolderId");
		public static readonly PropertyDefinition ChildFolderCount = new PropertyDefinition("ChildFolderCount");
		public static readonly PropertyDefinition TotalCount = new PropertyDefinition("TotalCount");
	}
}
