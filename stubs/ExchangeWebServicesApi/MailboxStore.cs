// Stands in for the Exchange server behind the EWS Managed API: an in-memory mailbox that keeps
// folders and items, one per service Url (an address on this machine), for the life of the process.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
	/// <summary>
	/// A mailbox of folder and item records. A new one holds the distinguished folders:
	/// MsgFolderRoot with Inbox, Drafts, Tasks and Contacts under it, and PublicFoldersRoot apart. Values are copied in and out, so objects never share state with the store.
	/// </summary>
	internal sealed class MailboxStore
	{
		private static readonly Dictionary<string, MailboxStore> s_stores = new Dictionary<string, MailboxStore>(StringComparer.OrdinalIgnoreCase);

		private static readonly ExtendedPropertyDefinition AssocContentCount = new ExtendedPropertyDefinition(0x3617, MapiPropertyType.Integer);
		private static readonly ExtendedPropertyDefinition Subfolders = new ExtendedPropertyDefinition(0x360A, MapiPropertyType.Boolean);

		private sealed class Record
		{
			public string Id;
			public string ParentId;
			public Type Kind;
			public WellKnownFolderName? WellKnown;
			public readonly Dictionary<PropertyDefinitionBase, object> Values = new Dictionary<PropertyDefinitionBase, object>();
			public List<Attachment> Attachments = new List<Attachment>();

			public bool IsFolder => typeof(Folder).IsAssignableFrom(Kind);
		}

		private readonly Dictionary<string, Record> m_records = new Dictionary<string, Record>();
		private readonly Dictionary<WellKnownFolderName, string> m_wellKnown = new Dictionary<WellKnownFolderName, string>();
		private int m_lastId;

		/// <summary>
		/// A new mailbox holds only these six distinguished folders, while an Exchange mailbox also
		/// has others such as Calendar, Sent Items and Deleted Items.
		/// </summary>
		private MailboxStore()
		{
			string top = AddFolder(WellKnownFolderName.MsgFolderRoot, null);
			AddFolder(WellKnownFolderName.Inbox, top);
			AddFolder(WellKnownFolderName.Drafts, top);
			AddFolder(WellKnownFolderName.Tasks, top);
			AddFolder(WellKnownFolderName.Contacts, top);
			AddFolder(WellKnownFolderName.PublicFoldersRoot, null);
		}

		/// <summary>The mailbox at this address (scheme, host, port and path), made on first use.</summary>
		internal static MailboxStore For(Uri url)
		{
			string key = url.GetLeftPart(UriPartial.Path);
			lock (s_stores)
			{
				if (!s_stores.TryGetValue(key, out MailboxStore store))
				{
					store = new MailboxStore();
					s_stores.Add(key, store);
				}
				return store;
			}
		}

		internal ServiceObject Bind(ExchangeService service, ServiceId id, PropertySet propertySet)
		{
			lock (this)
			{
				Record record = Find(id, id is FolderId);
				ServiceObject obj = (ServiceObject)Activator.CreateInstance(record.Kind, service);
				obj.m_id = IdOf(record);
				obj.m_new = false;
				Fill(obj, record, propertySet);
				return obj;
			}
		}

		internal void Load(ServiceObject obj, PropertySet propertySet)
		{
			lock (this)
			{
				Fill(obj, Find(obj.m_id, obj is Folder), propertySet);
			}
		}

		internal void Create(ServiceObject obj, FolderId parentFolderId)
		{
			lock (this)
			{
				Record parent = Find(parentFolderId, true);
				Record record = new Record { Id = NextId(obj is Folder), ParentId = parent.Id, Kind = obj.GetType() };
				foreach (KeyValuePair<PropertyDefinitionBase, object> value in obj.m_values)
				{
					Write(record, value.Key, value.Value);
				}
				m_records.Add(record.Id, record);
				obj.m_id = IdOf(record);
				obj.m_new = false;
				obj.m_changed.Clear();
			}
		}

		internal void Update(ServiceObject obj)
		{
			lock (this)
			{
				Record record = Find(obj.m_id, obj is Folder);
				foreach (PropertyDefinitionBase property in obj.m_changed)
				{
					Write(record, property, obj.m_values[property]);
				}
				obj.m_changed.Clear();
			}
		}

		/// <summary>Removes the record for good, with everything under it.</summary>
		internal void Delete(ServiceObject obj)
		{
			lock (this)
			{
				RemoveTree(Find(obj.m_id, obj is Folder));
			}
		}

		internal void Empty(Folder folder, bool deleteSubFolders)
		{
			lock (this)
			{
				Record record = Find(folder.m_id, true);
				foreach (Record child in m_records.Values.Where(r => r.ParentId == record.Id).ToList())
				{
					if (!child.IsFolder || (deleteSubFolders && !child.WellKnown.HasValue))
					{
						RemoveTree(child);
					}
				}
			}
		}

		/// <summary>A saved-state copy of an item for an item attachment, with its own attachments copied too.</summary>
		internal static Item CopyItem(Item source, ExchangeService service)
		{
			Item copy = (Item)Activator.CreateInstance(source.GetType(), service);
			copy.m_new = false;
			foreach (KeyValuePair<PropertyDefinitionBase, object> value in source.m_values)
			{
				copy.m_values[value.Key] = value.Key == ItemSchema.Attachments
					? CopyAttachments(((AttachmentCollection)value.Value).m_items, copy)
					: CopyValue(value.Value);
			}
			return copy;
		}

		private static AttachmentCollection CopyAttachments(IEnumerable<Attachment> attachments, Item owner)
		{
			AttachmentCollection collection = new AttachmentCollection(owner);
			collection.m_items.AddRange(attachments.Select(a => a.Copy(owner)));
			return collection;
		}

		private static object CopyValue(object value) => value is Array array ? array.Clone() : value;

		private void RemoveTree(Record record)
		{
			m_records.Remove(record.Id);
			foreach (Record child in m_records.Values.Where(r => r.ParentId == record.Id).ToList())
			{
				RemoveTree(child);
			}
		}

		private string AddFolder(WellKnownFolderName name, string parentId)
		{
			Record record = new Record { Id = NextId(true), ParentId = parentId, Kind = typeof(Folder), WellKnown = name };
			m_records.Add(record.Id, record);
			m_wellKnown.Add(name, record.Id);
			return record.Id;
		}

		/// <summary>
		/// Ids here are short per-mailbox counters such as folder-1 or item-7, unlike the long
		/// opaque ids that Exchange gives out.
		/// </summary>
		private string NextId(bool folder) => (folder ? "folder-" : "item-") + (++m_lastId);

		private static ServiceId IdOf(Record record) => record.IsFolder ? (ServiceId)new FolderId(record.Id) : new ItemId(record.Id);

		private Record Find(ServiceId id, bool folder)
		{
			string uniqueId = id.UniqueId;
			if (id is FolderId folderId && folderId.FolderName.HasValue)
			{
				m_wellKnown.TryGetValue(folderId.FolderName.Value, out uniqueId);
			}
			if (uniqueId == null || !m_records.TryGetValue(uniqueId, out Record record) || record.IsFolder != folder)
			{
				throw new ServiceResponseException("The specified object was not found in the store.");
			}
			return record;
		}

		/// <summary>Replaces the object's values with those of the set, read from the record.</summary>
		private void Fill(ServiceObject obj, Record record, PropertySet propertySet)
		{
			obj.m_values.Clear();
			obj.m_changed.Clear();
			obj.m_loaded = propertySet.Resolve();
			foreach (PropertyDefinitionBase property in obj.m_loaded)
			{
				if (TryRead(obj, record, property, out object value))
				{
					obj.m_values[property] = value;
				}
			}
		}

		private bool TryRead(ServiceObject obj, Record record, PropertyDefinitionBase property, out object value)
		{
			IEnumerable<Record> children = m_records.Values.Where(r => r.ParentId == record.Id);
			if (property == ItemSchema.ParentFolderId || property == FolderSchema.ParentFolderId)
			{
				value = record.ParentId == null ? null : new FolderId(record.ParentId);
			}
			else if (property == ItemSchema.Attachments)
			{
				value = CopyAttachments(record.Attachments, (Item)obj);
			}
			else if (property == FolderSchema.WellKnownFolderName)
			{
				value = record.WellKnown;
			}
			else if (property == FolderSchema.ChildFolderCount)
			{
				value = children.Count(r => r.IsFolder);
			}
			else if (property == FolderSchema.TotalCount)
			{
				value = children.Count(r => !r.IsFolder && !IsAssociated(r));
			}
			else if (record.IsFolder && property.Equals(AssocContentCount))
			{
				value = children.Count(r => !r.IsFolder && IsAssociated(r));
			}
			else if (record.IsFolder && property.Equals(Subfolders))
			{
				value = children.Any(r => r.IsFolder);
			}
			else
			{
				return record.Values.TryGetValue(property, out value) && (value = CopyValue(value)) != null;
			}
			return value != null;
		}

		/// <summary>Stores one value; the properties that the mailbox works out itself are not stored.</summary>
		private static void Write(Record record, PropertyDefinitionBase property, object value)
		{
			if (property == ItemSchema.Attachments)
			{
				record.Attachments = ((AttachmentCollection)value).m_items.Select(a => a.Copy(null)).ToList();
			}
			else if (!(property is PropertyDefinition) || property == ItemSchema.IsAssociated)
			{
				record.Values[property] = CopyValue(value);
			}
		}

		private static bool IsAssociated(Record record) =>
			record.Values.TryGetValue(ItemSchema.IsAssociated, out object value) && (bool)value;
	}
}
