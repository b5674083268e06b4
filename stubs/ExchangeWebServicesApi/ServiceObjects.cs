// Stands in for the EWS Managed API (Microsoft.Exchange.WebServices.Data): ids, items and folders.
// Each object keeps its own property values; Save, Update, Load, Bind and Delete go through the
// service's in-memory mailbox (MailboxStore), so a later call sees what an earlier one changed.
using System;
using System.Collections.Generic;

namespace Microsoft.Exchange.WebServices.Data
{
	/// <summary>The id of an object in the mailbox.</summary>
	public abstract class ServiceId
	{
		internal ServiceId(string uniqueId)
		{
			UniqueId = uniqueId;
		}

		public string UniqueId { get; }

		public override string ToString() => UniqueId;
	}

	public sealed class ItemId : ServiceId
	{
		internal ItemId(string uniqueId) : base(uniqueId)
		{
		}
	}

	/// <summary>A folder's id, or the well-known name that the mailbox resolves to one.</summary>
	public sealed class FolderId : ServiceId
	{
		internal FolderId(string uniqueId) : base(uniqueId)
		{
		}

		public FolderId(WellKnownFolderName folderName) : base(null)
		{
			FolderName = folderName;
		}

		internal WellKnownFolderName? FolderName { get; }

		public override string ToString() => UniqueId ?? FolderName.ToString();
	}

	/// <summary>
	/// An item or folder. One made here (new) can read every property it holds; one loaded from
	/// the mailbox can read only the properties of the set it was loaded with.
	/// </summary>
	public abstract class ServiceObject
	{
		internal readonly Dictionary<PropertyDefinitionBase, object> m_values = new Dictionary<PropertyDefinitionBase, object>();
		internal readonly HashSet<PropertyDefinitionBase> m_changed = new HashSet<PropertyDefinitionBase>();
		internal HashSet<PropertyDefinitionBase> m_loaded;
		internal ServiceId m_id;
		internal bool m_new = true;

		internal ServiceObject(ExchangeService service)
		{
			Service = service ?? throw new ArgumentNullException(nameof(service));
		}

		internal ExchangeService Service { get; }

		/// <summary>True until the object is saved; false for one bound or loaded from the mailbox.</summary>
		public bool IsNew => m_new;

		/// <summary>Creates the item in the given folder, or the folder under the given parent.</summary>
		public void Save(FolderId parentFolderId)
		{
			RequireNew();
			Service.Store.Create(this, parentFolderId);
		}

		/// <summary>Reloads the object from the mailbox with exactly the given properties; unsaved changes are dropped.</summary>
		public void Load(PropertySet propertySet)
		{
			RequireSaved();
			Service.Store.Load(this, propertySet);
		}

		/// <summary>Gives a property's value when it is loaded or set and of type T.</summary>
		public bool TryGetProperty<T>(PropertyDefinitionBase propertyDefinition, out T propertyValue)
		{
			if ((m_loaded == null || m_loaded.Contains(propertyDefinition))
				&& m_values.TryGetValue(propertyDefinition, out object value) && value is T typed)
			{
				propertyValue = typed;
				return true;
			}
			propertyValue = default;
			return false;
		}

		/// <summary>Sets a MAPI property; Save or Update writes it to the mailbox.</summary>
		public void SetExtendedProperty(ExtendedPropertyDefinition extendedPropertyDefinition, object value)
		{
			Set(extendedPropertyDefinition ?? throw new ArgumentNullException(nameof(extendedPropertyDefinition)), value);
		}

		internal T Get<T>(PropertyDefinitionBase property)
		{
			if (m_loaded != null && !m_loaded.Contains(property))
			{
				throw new ServiceObjectPropertyException("You must load or assign the property " + property + " before you can read its value.");
			}
			return m_values.TryGetValue(property, out object value) ? (T)value : default;
		}

		internal void Set(PropertyDefinitionBase property, object value)
		{
			m_values[property] = value;
			m_changed.Add(property);
			m_loaded?.Add(property);
		}

		/// <summary>Throws for an object with no id: a new one, or one held in an attachment.</summary>
		internal void RequireSaved()
		{
			if (m_id == null)
			{
				throw new InvalidOperationException("This operation can't be performed because this service object doesn't have an Id.");
			}
		}

		internal void RequireNew()
		{
			if (!m_new)
			{
				throw new InvalidOperationException("This operation can't be performed because this service object already has an ID. To update this service object, use the Update() method instead.");
			}
		}
	}

	/// <summary>A generic item; the kinds below differ only in what they are saved and bound as.</summary>
	public class Item : ServiceObject
	{
		public Item(ExchangeService service) : base(service)
		{
			m_values[ItemSchema.Attachments] = new AttachmentCollection(this);
		}

		/// <summary>Null until the item is saved, and for an item inside an attachment.</summary>
		public ItemId Id => (ItemId)m_id;

		/// <summary>True for an item held inside an item attachment.</summary>
		public bool IsAttachment { get; internal set; }

		/// <summary>True for a folder-associated (hidden) item.</summary>
		public bool IsAssociated
		{
			get => Get<bool>(ItemSchema.IsAssociated);
			set => Set(ItemSchema.IsAssociated, value);
		}

		public AttachmentCollection Attachments => Get<AttachmentCollection>(ItemSchema.Attachments);

		/// <summary>Loads an item from the mailbox as the kind it was saved as.</summary>
		public static Item Bind(ExchangeService service, ItemId id, PropertySet propertySet)
		{
			return (Item)service.Store.Bind(service, id, propertySet);
		}

		/// <summary>Writes the properties changed since the last load or save.</summary>
		public void Update(ConflictResolutionMode conflictResolutionMode)
		{
			RequireSaved();
			Service.Store.Update(this);
		}

		public void Delete(DeleteMode deleteMode)
		{
			RequireSaved();
			Service.Store.Delete(this);
		}
	}

	public class EmailMessage : Item
	{
		public EmailMessage(ExchangeService service) : base(service)
		{
		}
	}

	public class Task : Item
	{
		public Task(ExchangeService service) : base(service)
		{
		}
	}

	public class PostItem : Item
	{
		public PostItem(ExchangeService service) : base(service)
		{
		}
	}

	public class Persona : Item
	{
		public Persona(ExchangeService service) : base(service)
		{
		}
	}

	public class Folder : ServiceObject
	{
		public Folder(ExchangeService service) : base(service)
		{
		}

		/// <summary>Null until the folder is saved.</summary>
		public FolderId Id => (FolderId)m_id;

		/// <summary>The well-known name of a distinguished folder; null for any other.</summary>
		public WellKnownFolderName? WellKnownFolderName => Get<WellKnownFolderName?>(FolderSchema.WellKnownFolderName);

		/// <summary>The number of items in the folder, not counting associated ones.</summary>
		public int TotalCount => Get<int>(FolderSchema.TotalCount);

		public static Folder Bind(ExchangeService service, FolderId id, PropertySet propertySet)
		{
			return (Folder)service.Store.Bind(service, id, propertySet);
		}

		/// <summary>Writes the properties changed since the last load or save.</summary>
		public void Update()
		{
			RequireSaved();
			Service.Store.Update(this);
		}

		/// <summary>Deletes the folder's items and, when asked, its subfolders other than distinguished ones.</summary>
		public void Empty(DeleteMode deleteMode, bool deleteSubFolders)
		{
			RequireSaved();
			Service.Store.Empty(this, deleteSubFolders);
		}
	}
}
