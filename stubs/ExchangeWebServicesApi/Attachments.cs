// Stands in for the EWS Managed API (Microsoft.Exchange.WebServices.Data): an item's attachments.
// They are written to the in-memory mailbox with the item's Save or Update and come back as copies
// when the item is loaded with ItemSchema.Attachments.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Exchange.WebServices.Data
{
	public abstract class Attachment
	{
		public string Name { get; internal set; }

		/// <summary>A copy for the given item, or for the mailbox when owner is null.</summary>
		internal abstract Attachment Copy(Item owner);
	}

	/// <summary>A file held in the item.</summary>
	public sealed class FileAttachment : Attachment
	{
		internal byte[] Content;

		internal override Attachment Copy(Item owner) =>
			new FileAttachment { Name = Name, Content = (byte[])Content?.Clone() };
	}

	/// <summary>A link to a file kept elsewhere.</summary>
	public sealed class ReferenceAttachment : Attachment
	{
		internal override Attachment Copy(Item owner) => new ReferenceAttachment { Name = Name };
	}

	/// <summary>An item held inside another item.</summary>
	public class ItemAttachment : Attachment
	{
		private Item m_item;

		public Item Item => m_item;

		internal void SetItem(Item item)
		{
			item.IsAttachment = true;
			m_item = item;
		}

		internal override Attachment Copy(Item owner)
		{
			ItemAttachment copy = new ItemAttachment { Name = Name };
			copy.SetItem(MailboxStore.CopyItem(m_item, owner?.Service ?? m_item.Service));
			return copy;
		}
	}

	public sealed class ItemAttachment<TItem> : ItemAttachment where TItem : Item
	{
		internal ItemAttachment()
		{
		}

		public new TItem Item => (TItem)base.Item;
	}

	/// <summary>The attachments of one item; adding one marks the item's attachments as changed.</summary>
	public sealed class AttachmentCollection : IEnumerable<Attachment>
	{
		private readonly Item m_owner;
		internal readonly List<Attachment> m_items = new List<Attachment>();

		internal AttachmentCollection(Item owner)
		{
			m_owner = owner;
		}

		public FileAttachment AddFileAttachment(string name, byte[] content)
		{
			return Add(new FileAttachment { Name = name, Content = content });
		}

		public ReferenceAttachment AddReferenceAttachment(string name)
		{
			return Add(new ReferenceAttachment { Name = name });
		}

		/// <summary>Adds a new, empty item of kind TItem as an attachment.</summary>
		public ItemAttachment<TItem> AddItemAttachment<TItem>() where TItem : Item
		{
			ItemAttachment<TItem> attachment = new ItemAttachment<TItem>();
			attachment.SetItem((TItem)Activator.CreateInstance(typeof(TItem), m_owner.Service));
			return Add(attachment);
		}

		public IEnumerator<Attachment> GetEnumerator() => m_items.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		private T Add<T>(T attachment) where T : Attachment
		{
			m_items.Add(attachment);
			m_owner.m_changed.Add(ItemSchema.Attachments);
			return attachment;
		}
	}
}
