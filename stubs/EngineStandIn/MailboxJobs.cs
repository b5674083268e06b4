// Stands in for the native mail engine that loads the Exchange adapter (001_ExchangeWebServices):
// the mailbox side, run the way the engine runs it. The engine's message, folder and adapter objects
// are laid out in memory below 4 GB (EngineMemory) with GCHandle words at the offsets the adapter
// reads, and the adapter's functions are called on them against the EWS replacement's in-memory
// mailbox; each result is printed.
using System;
using System.Linq;
using EngineInterfaces;
using ExchangeWebServices;
using Microsoft.Exchange.WebServices.Data;

namespace EngineStandIn
{
    internal static unsafe class MailboxJobs
    {
        public static readonly ExtendedPropertyDefinition Subject = new ExtendedPropertyDefinition(0x37, MapiPropertyType.String);

        /// <summary>An 8-byte adapter object: vtable word (+0) and the item's GCHandle (+4).</summary>
        public static byte* NewAdapter(object item)
        {
            return EngineMemory.NewHandleObject(8, 4, item);
        }

        /// <summary>
        /// The engine's message object: its own table word at +0 (left zero here: the adapter does
        /// not read it), the item's GCHandle at +8 and the engine's options word at +12, which also
        /// picks the application's locker.
        /// </summary>
        public static byte* NewMessage(Item item, int options)
        {
            byte* message = EngineMemory.NewHandleObject(16, 8, item);
            *(int*)(message + 12) = options;
            return message;
        }

        /// <summary>
        /// The engine's folder object: its own table word at +0 (left zero here), and its folder
        /// handle at +8, holding the folder's GCHandle (+8) and the GCHandle of the id of the parent
        /// that a new folder is created under (+12).
        /// </summary>
        public static byte* NewFolder(Folder folder, FolderId parentId)
        {
            byte* block = EngineMemory.Allocate(16);
            EngineMemory.PutHandle(block + 8, folder);
            EngineMemory.PutHandle(block + 12, parentId);
            return block;
        }

        public static string SubjectOf(Item item)
        {
            return item.TryGetProperty(Subject, out string subject) ? subject : "(none)";
        }

        /// <summary>Each SaveOrUpdate creates a new object under its parent, then updates it.</summary>
        public static void Saving(ExchangeService service, Action<string> print)
        {
            FolderId inbox = new FolderId(WellKnownFolderName.Inbox);
            SaveTwice(service, "Item", new Item(service), inbox, print, (a, p) => Module1.SaveOrUpdateForItem((ItemHandle*)a, p));
            SaveTwice(service, "Task", new Task(service), new FolderId(WellKnownFolderName.Tasks), print, (a, p) => Module1.SaveOrUpdateForTask((TaskHandle*)a, p));
            SaveTwice(service, "PostItem", new PostItem(service), inbox, print, (a, p) => Module1.SaveOrUpdateForPostItem((PostItemHandle*)a, p));
            SaveTwice(service, "EmailMessage", new EmailMessage(service), new FolderId(WellKnownFolderName.Drafts), print, (a, p) => Module1.SaveOrUpdateForMessage((MessageHandle*)a, p));
            SaveTwice(service, "Persona", new Persona(service), new FolderId(WellKnownFolderName.Contacts), print, (a, p) => Module1.SaveOrUpdateForPersona((PersonaHandle*)a, p));

            Folder folder = new Folder(service);
            folder.SetExtendedProperty(new ExtendedPropertyDefinition(0x3001, MapiPropertyType.String), "Archive");
            byte* engineFolder = NewFolder(folder, inbox);
            EngineResult created = Module1.SaveOrUpdateFolder((EWSFolder*)engineFolder);
            folder.SetExtendedProperty(new ExtendedPropertyDefinition(0x3001, MapiPropertyType.String), "Archive 2026");
            EngineResult updated = Module1.SaveOrUpdateFolder((EWSFolder*)engineFolder);
            Folder loaded = Folder.Bind(service, folder.Id, Module1.BuildFolderPropertySet((EWSFolder*)engineFolder));
            loaded.TryGetProperty(new ExtendedPropertyDefinition(0x3001, MapiPropertyType.String), out string name);
            print($"SaveOrUpdateFolder: created {created} as {folder.Id}, updated {updated}; loaded: \"{name}\" under {ParentOf(loaded)}");
        }

        private static void SaveTwice(ExchangeService service, string kind, Item item, FolderId parent, Action<string> print, Func<IntPtr, FolderId, EngineResult> save)
        {
            byte* adapter = NewAdapter(item);
            item.SetExtendedProperty(Subject, kind + " from the engine");
            EngineResult created = save((IntPtr)adapter, parent);
            item.SetExtendedProperty(Subject, kind + " from the engine, updated");
            EngineResult updated = save((IntPtr)adapter, null);
            Item loaded = Item.Bind(service, item.Id, Module1.BuildBasePropertySet());
            print($"SaveOrUpdateFor{(kind == "EmailMessage" ? "Message" : kind)}: created {created} as {item.Id}, updated {updated}; loaded {loaded.GetType().Name}: \"{SubjectOf(loaded)}\" in {ParentOf(loaded)}");
        }

        /// <summary>A draft is not sent to the mailbox, a saved item is hard-deleted; root folders are emptied.</summary>
        public static void Deleting(ExchangeService service, Action<string> print)
        {
            FolderId drafts = new FolderId(WellKnownFolderName.Drafts);
            int before = CountIn(service, drafts);
            bool draftResult = Module1.DeleteItemIfSaved((EWSMessage*)NewMessage(new EmailMessage(service), 1));
            print($"DeleteItemIfSaved on a never-saved draft: {draftResult}; items in Drafts {before} -> {CountIn(service, drafts)}");

            EmailMessage saved = new EmailMessage(service);
            saved.SetExtendedProperty(Subject, "to be deleted");
            saved.Save(drafts);
            before = CountIn(service, drafts);
            bool savedResult = Module1.DeleteItemIfSaved((EWSMessage*)NewMessage(saved, 1));
            string later;
            try
            {
                Item.Bind(service, saved.Id, Module1.BuildBasePropertySet());
                later = "still there";
            }
            catch (ServiceResponseException ex)
            {
                later = ex.Message;
            }
            print($"DeleteItemIfSaved on saved {saved.Id}: {savedResult}; items in Drafts {before} -> {CountIn(service, drafts)}; binding it again: {later}");

            // Only the two root folders are emptied; this runs on a mailbox of its own.
            ExchangeService scratch = new ExchangeService { Url = new Uri(service.Url, "/EWS/Scratch.asmx") };
            foreach (WellKnownFolderName name in new[] { WellKnownFolderName.Inbox, WellKnownFolderName.MsgFolderRoot, WellKnownFolderName.PublicFoldersRoot })
            {
                new Item(scratch).Save(new FolderId(name));
                new Folder(scratch).Save(new FolderId(name));
                PropertySet set = Module1.BuildFolderPropertySet(null);
                Folder folder = Folder.Bind(scratch, new FolderId(name), set);
                folder.TryGetProperty(FolderSchema.ChildFolderCount, out int children);
                int items = folder.TotalCount;
                Module1.DeleteSpecialFolder((EWSFolder*)NewFolder(folder, null));
                Folder after = Folder.Bind(scratch, new FolderId(name), set);
                after.TryGetProperty(FolderSchema.ChildFolderCount, out int childrenAfter);
                print($"DeleteSpecialFolder on {name}: items {items} -> {after.TotalCount}, subfolders {children} -> {childrenAfter}");
            }
            Folder unsaved = new Folder(service);
            Module1.DeleteSpecialFolder((EWSFolder*)NewFolder(unsaved, null));
            print($"DeleteSpecialFolder on a new folder: left alone, still new: {unsaved.IsNew}");
        }

        /// <summary>The item and folder states that the engine asks about, and SetFolderId.</summary>
        public static void State(ExchangeService service, Action<string> print)
        {
            EmailMessage message = new EmailMessage(service);
            message.IsAssociated = true;
            message.Attachments.AddItemAttachment<EmailMessage>();
            print($"IsExistingNonAttachment on a new message: {Module1.IsExistingNonAttachment((EWSMessage*)NewMessage(message, 0))}");
            message.Save(new FolderId(WellKnownFolderName.Inbox));
            Item loaded = Item.Bind(service, message.Id, Module1.BuildAttachmentPropertySet());
            Item attached = ((ItemAttachment)loaded.Attachments.First()).Item;
            print($"IsExistingNonAttachment on the saved message: {Module1.IsExistingNonAttachment((EWSMessage*)NewMessage(loaded, 0))}, on the item attached to it: {Module1.IsExistingNonAttachment((EWSMessage*)NewMessage(attached, 0))}");
            Item plain = new Item(service);
            plain.Save(new FolderId(WellKnownFolderName.Inbox));
            print($"IsAssociatedItem: associated message {Module1.IsAssociatedItem((EWSMessage*)NewMessage(loaded, 0))}, "
                + $"ordinary item {Module1.IsAssociatedItem((EWSMessage*)NewMessage(Item.Bind(service, plain.Id, Module1.BuildBasePropertySet()), 0))}");

            Folder empty = new Folder(service);
            empty.Save(new FolderId(WellKnownFolderName.MsgFolderRoot));
            foreach (FolderId id in new[] { new FolderId(WellKnownFolderName.Inbox), empty.Id })
            {
                Folder folder = Folder.Bind(service, id, Module1.BuildFolderPropertySet(null));
                print($"HasTotalItems on {id}: {Module1.HasTotalItems((EWSFolder*)NewFolder(folder, null))} ({folder.TotalCount} items)");
            }

            FolderId inbox = new FolderId(WellKnownFolderName.Inbox);
            byte* slot = EngineMemory.NewHandleObject(4, 0, inbox);
            int handle = *(int*)slot;
            Module1.SetFolderId((FolderIdSlot*)slot, empty.Id);
            print($"SetFolderId: slot now holds {Module1.GCHandleTarget(slot)} (was {inbox}), same handle kept: {handle == *(int*)slot}");
        }

        /// <summary>The adapter's property sets, used to load items and folders from the mailbox.</summary>
        public static void PropertySets(ExchangeService service, Action<string> print)
        {
            EmailMessage message = new EmailMessage(service);
            message.SetExtendedProperty(Subject, "Status report");
            message.SetExtendedProperty(new ExtendedPropertyDefinition(0x1000, MapiPropertyType.String), "All on track.");
            message.Attachments.AddFileAttachment("status.txt", new byte[] { 1, 2, 3 });
            message.Save(new FolderId(WellKnownFolderName.Inbox));
            byte* engineMessage = NewMessage(message, 0);

            Item basic = Item.Bind(service, message.Id, Module1.GetMessagePropertySet((EWSMessage*)engineMessage));
            basic.TryGetProperty(new ExtendedPropertyDefinition(0x1000, MapiPropertyType.String), out string body);
            print($"GetMessagePropertySet (= BuildBasePropertySet): loaded \"{SubjectOf(basic)}\" in {ParentOf(basic)}, associated {basic.IsAssociated}, "
                + $"body {(body == null ? "not loaded" : "loaded")}, attachments {(basic.TryGetProperty(ItemSchema.Attachments, out AttachmentCollection none) ? "loaded" : "not loaded")}");

            Item full = Item.Bind(service, message.Id, Module1.BuildAttachmentPropertySet());
            full.TryGetProperty(new ExtendedPropertyDefinition(0x1000, MapiPropertyType.String), out body);
            print($"BuildAttachmentPropertySet: loaded \"{SubjectOf(full)}\", body \"{body}\", attachments: {string.Join(", ", full.Attachments.Select(a => a.Name))}");

            Folder inbox = Folder.Bind(service, new FolderId(WellKnownFolderName.Inbox), Module1.BuildFolderPropertySet(null));
            inbox.TryGetProperty(FolderSchema.ChildFolderCount, out int children);
            inbox.TryGetProperty(new ExtendedPropertyDefinition(0x360A, MapiPropertyType.Boolean), out bool subfolders);
            print($"BuildFolderPropertySet: Inbox loaded as {inbox.WellKnownFolderName} in {ParentOf(inbox)}, {inbox.TotalCount} items, {children} child folders, has subfolders {subfolders}");
        }

        /// <summary>CopyAttachments loads a message's attachments when they are not loaded and walks them.</summary>
        public static void Attachments(ExchangeService service, Action<string> print)
        {
            EmailMessage message = new EmailMessage(service);
            message.Attachments.AddFileAttachment("agenda.txt", new byte[] { 65 });
            ItemAttachment<EmailMessage> forwarded = message.Attachments.AddItemAttachment<EmailMessage>();
            forwarded.Item.Attachments.AddFileAttachment("minutes.txt", new byte[] { 66 });
            message.Save(new FolderId(WellKnownFolderName.Inbox));

            Item loaded = Item.Bind(service, message.Id, Module1.BuildBasePropertySet());
            bool before = loaded.TryGetProperty(ItemSchema.Attachments, out AttachmentCollection unused);
            byte* engineMessage = NewMessage(loaded, 0);
            byte* source = EngineMemory.Allocate(32);
            EngineResult result = Module1.CopyAttachments((EWSMessage*)engineMessage, (IAttachment*)source, 0);
            print($"CopyAttachments: {result}; attachments loaded before {before}, after {loaded.TryGetProperty(ItemSchema.Attachments, out AttachmentCollection after)}: "
                + string.Join(", ", after.Select(a => a is ItemAttachment nested ? "an item with " + string.Join(", ", nested.Item.Attachments.Select(n => n.Name)) : a.Name)));
        }

        private static int CountIn(ExchangeService service, FolderId folder)
        {
            return Folder.Bind(service, folder, Module1.BuildFolderPropertySet(null)).TotalCount;
        }

        private static string ParentOf(ServiceObject obj)
        {
            PropertyDefinition parent = obj is Folder ? FolderSchema.ParentFolderId : ItemSchema.ParentFolderId;
            return obj.TryGetProperty(parent, out FolderId id) ? id.ToString() : "(not loaded)";
        }
    }
}
