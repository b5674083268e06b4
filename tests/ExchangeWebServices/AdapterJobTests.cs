/*
 * Runs Module1's adapter routines against the EWS service at a local URL and against engine memory
 * built by the test helpers. Results are checked by binding items and folders back through the
 * service, or by reading engine memory at fixed offsets. AdapterTestBase gives every test instance
 * a service with its own URL, plus helpers that save and bind items and folders and wrap them into
 * engine-side pointers for Module1. The token tests first acquire a token through Module1 into a
 * helper block, then read the token, expiry and app key from it. The refresher test needs that
 * sign-in to happen before the refresher starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using EngineInterfaces;
using EngineStandIn;
using ExchangeWebServices;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.IdentityModel.Abstractions;
using MSAL;
using std;
using Xunit;
using RefAttachment = global::ExchangeWebServices.ReferenceAttachment;

namespace Valnenix.Tests.ExchangeWebServices
{
    /// <summary>
    /// Each test gets a mailbox of its own in the EWS replacement (a fresh Url on this machine),
    /// and the sign-in settings point MSAL at the sign-in stand-in on this machine.
    /// </summary>
    public abstract unsafe class AdapterTestBase
    {
        /// <summary>
        /// The subject definition comes from MailboxJobs, so the saves and SubjectOf read the same
        /// property.
        /// </summary>
        internal static readonly ExtendedPropertyDefinition Subject = MailboxJobs.Subject;
        internal readonly ExchangeService Service = new ExchangeService { Url = new Uri("https://localhost/EWS/" + Guid.NewGuid().ToString("N") + ".asmx") };

        /// <summary>
        /// This is a well-known-name id, not a unique id; tests that compare parent ids bind it
        /// first to get its unique id.
        /// </summary>
        internal static FolderId Inbox => new FolderId(WellKnownFolderName.Inbox);

        internal T Saved<T>(T item, FolderId parent = null) where T : Item
        {
            // Saves under Inbox when no parent is given, and returns the same item so that
            // creating and saving fit in one expression.
            item.Save(parent ?? Inbox);
            return item;
        }

        internal Item Load(Item item, PropertySet set = null)
        {
            // Binds a fresh copy by id, with the base property set unless another set is given.
            // Tests therefore see what the service stored, not the local object.
            return Item.Bind(Service, item.Id, set ?? Module1.BuildBasePropertySet());
        }

        internal Folder LoadFolder(FolderId id)
        {
            return Folder.Bind(Service, id, Module1.BuildFolderPropertySet(null));
        }

        internal static EWSMessage* Message(Item item, int options = 0)
        {
            // The returned pointer wraps the managed item in engine memory. options defaults to 0;
            // the delete tests pass 3.
            return (EWSMessage*)MailboxJobs.NewMessage(item, options);
        }

        internal static EWSFolder* EngineFolder(Folder folder, FolderId parent = null)
        {
            return (EWSFolder*)MailboxJobs.NewFolder(folder, parent);
        }

        internal static string SubjectOf(Item item) => MailboxJobs.SubjectOf(item);

        /// <summary>Acquires a token for the first scope into a new helper object.</summary>
        internal static MSALHelpers* SignedIn()
        {
            // The helper block is 8 bytes of engine memory, initialized by Module1. The test fails
            // here unless the first-scope token call succeeds.
            MSALHelpers* helpers = Module1.InitializeMsalHelpers((MSALHelpers*)EngineMemory.Allocate(8));
            Assert.Equal(EngineResult.EngineSuccess, Module1.AcquireFirstScopeToken(helpers, EngineMemory.NewCString(TokenJobs.ClientId), EngineMemory.NewCString(TokenJobs.TenantId)));
            return helpers;
        }
    }

    /// <summary>One test for each part that the stand-in engine (stubs/EngineStandIn) runs, each run as it runs it.</summary>
    public unsafe class AdapterJobTests : AdapterTestBase
    {
        [Fact]
        public void SaveOrUpdateCreatesUnderTheParentThenUpdates()
        {
            // Each entry pairs a new item of one EWS type with the Module1 save routine for that
            // type, cast to its handle pointer type, so one loop covers all five kinds.
            var kinds = new (Item Item, Func<IntPtr, FolderId, EngineResult> Save)[]
            {
                (new Item(Service), (a, p) => Module1.SaveOrUpdateForItem((ItemHandle*)a, p)),
                (new Task(Service), (a, p) => Module1.SaveOrUpdateForTask((TaskHandle*)a, p)),
                (new PostItem(Service), (a, p) => Module1.SaveOrUpdateForPostItem((PostItemHandle*)a, p)),
                (new EmailMessage(Service), (a, p) => Module1.SaveOrUpdateForMessage((MessageHandle*)a, p)),
                (new Persona(Service), (a, p) => Module1.SaveOrUpdateForPersona((PersonaHandle*)a, p)),
            };
            foreach (var kind in kinds)
            {
                IntPtr adapter = (IntPtr)MailboxJobs.NewAdapter(kind.Item);
                kind.Item.SetExtendedProperty(Subject, "first");
                // The first save passes Inbox as the parent and creates the item. The second
                // passes null and must update that same item without a parent.
                Assert.Equal(EngineResult.EngineSuccess, kind.Save(adapter, Inbox));
                kind.Item.SetExtendedProperty(Subject, "second");
                Assert.Equal(EngineResult.EngineSuccess, kind.Save(adapter, null));
                Item loaded = Load(kind.Item);
                // IsType checks the exact runtime type, so binding must return the same class that
                // was saved.
                Assert.IsType(kind.Item.GetType(), loaded);
                Assert.Equal("second", SubjectOf(loaded));
                Assert.True(loaded.TryGetProperty(ItemSchema.ParentFolderId, out FolderId parent));
                // Inbox is bound first to get the unique id, which is what the saved item's parent
                // reference holds.
                Assert.Equal(LoadFolder(Inbox).Id.UniqueId, parent.UniqueId);
            }

            Folder folder = new Folder(Service);
            EWSFolder* engineFolder = EngineFolder(folder, Inbox);
            // The first call creates the folder under Inbox, after which IsNew is false; the
            // second call updates it with the new display name.
            Assert.Equal(EngineResult.EngineSuccess, Module1.SaveOrUpdateFolder(engineFolder));
            Assert.False(folder.IsNew);
            ExtendedPropertyDefinition displayName = new ExtendedPropertyDefinition(0x3001, MapiPropertyType.String);
            folder.SetExtendedProperty(displayName, "Archive");
            Assert.Equal(EngineResult.EngineSuccess, Module1.SaveOrUpdateFolder(engineFolder));
            Folder loadedFolder = LoadFolder(folder.Id);
            Assert.True(loadedFolder.TryGetProperty(displayName, out string name));
            Assert.Equal("Archive", name);
            // The inbox now has exactly one child folder; -1 would mean the count was not loaded
            // at all.
            Assert.Equal(1, LoadFolder(Inbox).TryGetProperty(FolderSchema.ChildFolderCount, out int children) ? children : -1);
        }

        [Fact]
        public void DeleteItemIfSavedAndDeleteSpecialFolder()
        {
            // A message that was never saved still returns true.
            Assert.True(Module1.DeleteItemIfSaved(Message(new EmailMessage(Service), 3)));

            EmailMessage saved = Saved(new EmailMessage(Service));
            Assert.True(Module1.DeleteItemIfSaved(Message(saved, 3)));
            // Binding a deleted item's id throws from the service.
            Assert.Throws<ServiceResponseException>(() => Load(saved));

            FolderId publicRoot = new FolderId(WellKnownFolderName.PublicFoldersRoot);
            Saved(new Item(Service), publicRoot);
            new Folder(Service).Save(publicRoot);
            // DeleteSpecialFolder empties the public folders root of its item and its subfolder,
            // yet the folder itself still binds afterwards.
            Module1.DeleteSpecialFolder(EngineFolder(LoadFolder(publicRoot)));
            Folder emptied = LoadFolder(publicRoot);
            Assert.Equal(0, emptied.TotalCount);
            Assert.True(emptied.TryGetProperty(FolderSchema.ChildFolderCount, out int children));
            Assert.Equal(0, children);
        }

        [Fact]
        public void StateOfItemsAndFolders()
        {
            EmailMessage message = new EmailMessage(Service) { IsAssociated = true };
            // An unsaved message has no id, so it is not an existing item. The IsAssociated flag
            // set here is read back after the save.
            Assert.False(Module1.IsExistingNonAttachment(Message(message)));
            Saved(message);
            Assert.True(Module1.IsExistingNonAttachment(Message(Load(message))));
            Assert.True(Module1.IsAssociatedItem(Message(Load(message))));

            // Each test's mailbox starts empty, so the inbox has no items until one is saved.
            Assert.False(Module1.HasTotalItems(EngineFolder(LoadFolder(Inbox))));
            Saved(new Item(Service));
            Assert.True(Module1.HasTotalItems(EngineFolder(LoadFolder(Inbox))));

            // The slot holds an int handle at its start, whose target is Inbox.
            byte* slot = EngineMemory.NewHandleObject(4, 0, Inbox);
            int handle = *(int*)slot;
            FolderId drafts = new FolderId(WellKnownFolderName.Drafts);
            Module1.SetFolderId((FolderIdSlot*)slot, drafts);
            Assert.Same(drafts, Module1.GCHandleTarget(slot));
            // SetFolderId changes the handle's target, while the handle value stored in the slot
            // stays the same.
            Assert.Equal(handle, *(int*)slot);
        }

        [Fact]
        public void PropertySetsLoadWhatTheEngineReads()
        {
            EmailMessage message = new EmailMessage(Service);
            message.SetExtendedProperty(Subject, "Status");
            message.SetExtendedProperty(new ExtendedPropertyDefinition(0x1000, MapiPropertyType.String), "Body");
            message.Attachments.AddFileAttachment("a.txt", new byte[] { 1 });
            Saved(message);

            // The message property set loads the subject but neither the attachments nor the extra
            // string property, and IsAssociated reads false.
            Item basic = Load(message, Module1.GetMessagePropertySet(Message(message)));
            Assert.Equal("Status", SubjectOf(basic));
            Assert.False(basic.IsAssociated);
            Assert.False(basic.TryGetProperty(ItemSchema.Attachments, out AttachmentCollection _));
            Assert.False(basic.TryGetProperty(new ExtendedPropertyDefinition(0x1000, MapiPropertyType.String), out string _));

            // The attachment property set loads both the attachment list and the extra string
            // property.
            Item full = Load(message, Module1.BuildAttachmentPropertySet());
            Assert.Equal("a.txt", full.Attachments.Single().Name);
            Assert.True(full.TryGetProperty(new ExtendedPropertyDefinition(0x1000, MapiPropertyType.String), out string body));
            Assert.Equal("Body", body);

            Folder inbox = LoadFolder(Inbox);
            Assert.Equal(WellKnownFolderName.Inbox, inbox.WellKnownFolderName);
            // TotalCount is 1, from the single message saved in this test's mailbox. The folder
            // property set also loads the child count, the parent id and the two extended
            // properties checked below.
            Assert.Equal(1, inbox.TotalCount);
            Assert.True(inbox.TryGetProperty(FolderSchema.ChildFolderCount, out int children));
            Assert.Equal(0, children);
            Assert.True(inbox.TryGetProperty(FolderSchema.ParentFolderId, out FolderId _));
            Assert.True(inbox.TryGetProperty(new ExtendedPropertyDefinition(0x360A, MapiPropertyType.Boolean), out bool _));
            Assert.True(inbox.TryGetProperty(new ExtendedPropertyDefinition(0x3617, MapiPropertyType.Integer), out int _));
        }

        [Fact]
        public void CopyAttachmentsLoadsAndTraversesThem()
        {
            EmailMessage message = new EmailMessage(Service);
            message.Attachments.AddFileAttachment("agenda.txt", new byte[] { 1 });
            message.Attachments.AddItemAttachment<EmailMessage>().Item.Attachments.AddFileAttachment("minutes.txt", new byte[] { 2 });
            Saved(message);
            Item loaded = Load(message);

            // A 32-byte engine buffer is passed as the attachment target, with option 0.
            // Afterwards the loaded item holds both attachments, and the nested item attachment's
            // own file can be read.
            Assert.Equal(EngineResult.EngineSuccess, Module1.CopyAttachments(Message(loaded), (IAttachment*)EngineMemory.Allocate(32), 0));
            Assert.True(loaded.TryGetProperty(ItemSchema.Attachments, out AttachmentCollection attachments));
            Assert.Equal(2, attachments.Count());
            Assert.Equal("minutes.txt", ((ItemAttachment)attachments.ElementAt(1)).Item.Attachments.Single().Name);
        }

        [Fact]
        public void TokensThroughTheSignInStandIn()
        {
            MSALHelpers* helpers = Module1.InitializeMsalHelpers((MSALHelpers*)EngineMemory.Allocate(8));
            ushort* clientId = EngineMemory.NewCString(TokenJobs.ClientId);
            ushort* tenantId = EngineMemory.NewCString(TokenJobs.TenantId);
            // A null client id or a null tenant id is rejected with EngineInvalidArgument.
            Assert.Equal(EngineResult.EngineInvalidArgument, Module1.AcquireFirstScopeToken(helpers, null, tenantId));
            Assert.Equal(EngineResult.EngineInvalidArgument, Module1.AcquireSecondScopeToken(helpers, clientId, null));
            Assert.Equal(EngineResult.EngineSuccess, Module1.AcquireSecondScopeToken(helpers, clientId, tenantId));

            uint size = 0;
            // With a null buffer the call reports BufferTooSmall and writes the needed size, in
            // characters, into size.
            Assert.Equal(EngineResult.EngineBufferTooSmall, Module1.GetAccessToken(helpers, null, &size));
            // Size counts UTF-16 characters, so the buffer takes two bytes for each.
            ushort* buffer = (ushort*)EngineMemory.Allocate(size * 2);
            Assert.Equal(EngineResult.EngineSuccess, Module1.GetAccessToken(helpers, buffer, &size));
            // The size includes the terminating zero: a token of n characters reports n + 1.
            Assert.Equal((int)size - 1, new string((char*)buffer).Length);

            // expirySize is given in characters; 64 characters fill the 128-byte buffer.
            uint expirySize = 64;
            ushort* expiry = (ushort*)EngineMemory.Allocate(128);
            Assert.Equal(EngineResult.EngineSuccess, Module1.GetTokenExpiration(helpers, expiry, &expirySize));
            // The expiry comes back as a date string that parses to a time later than now.
            Assert.True(DateTime.Parse(new string((char*)expiry)).ToUniversalTime() > DateTime.UtcNow);

            ulong key = 0;
            Assert.Equal(EngineResult.EngineSuccess, Module1.GetLastAppKey(helpers, &key));
            Assert.NotEqual(0uL, key);

            Module1.ResetMsalHelpers(helpers);
            // After the reset, the first int of the helper block reads 0, and a call that needs
            // the token then returns EngineInvalidArgument.
            Assert.Equal(0, *(int*)helpers);
            Assert.Equal(EngineResult.EngineInvalidArgument, Module1.GetTokenExpiration(helpers, expiry, &expirySize));
        }

        [Fact]
        public void TokenRefresherKeepsCredentialsFreshUntilDisposed()
        {
            // The returned block is not kept. The sign-in sets Module1.LastAppKey, which the
            // refresher is given.
            SignedIn();
            ulong key = Module1.LastAppKey;
            // The refresher is set to refresh every 200 milliseconds.
            TokenRefresher refresher = new TokenRefresher(Service, TimeSpan.FromMilliseconds(200), SignIn.LocalSignInService.DefaultUser, key);
            refresher.StartRunning();
            DateTime until = DateTime.UtcNow.AddSeconds(10);
            // Waits up to ten seconds for the first OAuth credentials, then for a different
            // credentials object, which shows that a later refresh happened.
            while (!(Service.Credentials is OAuthCredentials) && DateTime.UtcNow < until)
            {
                Thread.Sleep(20);
            }
            ExchangeCredentials first = Service.Credentials;
            Assert.IsType<OAuthCredentials>(first);
            while (ReferenceEquals(first, Service.Credentials) && DateTime.UtcNow < until)
            {
                Thread.Sleep(20);
            }
            Assert.NotSame(first, Service.Credentials);

            refresher.Dispose();
            // The 50 millisecond pause lets a tick already running finish. After that, no new
            // credentials may appear within 500 milliseconds, more than two refresh periods.
            Thread.Sleep(50);
            ExchangeCredentials stopped = Service.Credentials;
            Thread.Sleep(500);
            Assert.Same(stopped, Service.Credentials);
        }

        [Fact]
        public void MsalLoggerPassesEntriesByLevel()
        {
            // With Warning as the threshold, Critical and Warning are enabled and Informational is
            // not.
            MSALLogger logger = new MSALLogger(EventLogLevel.Warning);
            Assert.True(logger.IsEnabled(EventLogLevel.Critical));
            Assert.True(logger.IsEnabled(EventLogLevel.Warning));
            Assert.False(logger.IsEnabled(EventLogLevel.Informational));

            TokenJobs.TraceCapture capture = new TokenJobs.TraceCapture();
            // The capture listener is removed in finally so that later tests do not write into it.
            System.Diagnostics.Trace.Listeners.Add(capture);
            try
            {
                // An Error entry, above the threshold, is passed on to System.Diagnostics.Trace.
                logger.Log(new LogEntry { EventLogLevel = EventLogLevel.Error, Message = "cache miss" });
            }
            finally
            {
                System.Diagnostics.Trace.Listeners.Remove(capture);
            }
            Assert.Contains("cache miss", capture.Text);
        }

        [Fact]
        public void EngineSidePiecesKeptByTheAdapter()
        {
            // The cached-property vector and the node list are reset to 0/0/0, releasing what they hold.
            byte* props = EngineMemory.NewVector(8, 1);
            Module1.InsertCachedProp((CachedPropVector*)props, (EWSFolder.MsgCachedProp*)EnginePieceJobs.NewCachedProp(0x37, "a"));
            Module1.ResetCachedProps((CachedPropVector*)props);
            Assert.Equal(0, *(int*)props);

            byte* list = EngineMemory.NewVector(8, 1);
            byte* node = EnginePieceJobs.NewNode(2);
            // The block pointer is read from offset 4 of the node before the append, so it can
            // still be checked after the list lets go of the node.
            byte* block = (byte*)*(uint*)(node + 4);
            Module1.AppendNode((NodeList*)list, (NativeHandle*)node);
            Module1.ResetNodes((NodeList*)list);
            Assert.Equal(1, *(int*)(block + 4));
            // After the reset, the int at offset 8 of the list reads 0.
            Assert.Equal(0, *(int*)(list + 8));

            // An id node is destroyed with its Scope tree, and its memory is reused.
            byte* tree = EngineMemory.NewTree(32);
            byte* twenty = EngineMemory.InsertIdNode(tree, 20);
            EngineMemory.InitTree(twenty + 24, 44);
            EngineMemory.InsertScopeNode(twenty + 24, 2, "a token for the default scope");
            // DestroyTreeNodes tears down the node for 20 together with the tree built at its
            // offset 24.
            Module1.DestroyTreeNodes((IdTree*)tree, (IdTreeNode*)twenty);
            // The next single-node allocation returns the very address just freed.
            Assert.True(twenty == (byte*)Module1.AllocateTreeNodes((IdTreeNodeAllocator*)tree, 1));

            // The wide-string helpers on a string in its own buffer, the FileAsMapping handle and the reference attachment.
            byte* text = EngineMemory.NewWideString("mailbox@contoso.example");
            int begin, end;
            Module1.GetStringBeginPointer((WideString*)text, (WideStringIterator*)&begin);
            Module1.GetStringEndPointer((WideString*)text, (WideStringIterator*)&end);
            // begin and end hold byte addresses. The 23-character address spans 46 bytes, two for
            // each UTF-16 character.
            Assert.Equal(46, end - begin);
            // CompareWideString returns 0 when the wide string and the C string hold the same
            // text.
            Assert.Equal(0, Module1.CompareWideString((WideString*)text, EngineMemory.NewCString("mailbox@contoso.example")));

            byte* mapping = EngineMemory.NewHandleObject(4, 0, new Dictionary<uint, FileAsMapping>());
            Dictionary<uint, FileAsMapping> replacement = new Dictionary<uint, FileAsMapping>();
            // After the replacement, the handle returns the new dictionary instance itself.
            Module1.ReplaceFileAsMappingDictionary((FileAsMappingSlot*)mapping, replacement);
            Assert.Same(replacement, Module1.GetFileAsMappingDictionary((FileAsMappingHandle*)mapping));

            RefAttachment* reference = (RefAttachment*)EnginePieceJobs.NewReferenceAttachment(new Item(Service).Attachments.AddReferenceAttachment("budget.xlsx"));
            // size starts at 5 so the test can see GetReferenceSize overwrite it with 0.
            uint size = 5;
            Assert.Equal("budget.xlsx", Module1.GetAttachment(reference).Name);
            // Exporting a reference attachment to a file returns EngineExportFailed, and reading
            // its content returns EngineReadFailed, while its name still comes back.
            Assert.Equal(EngineResult.EngineExportFailed, Module1.ExportReferenceAttachment(reference, EngineMemory.NewCString("/tmp/x"), default(CopyOptions)));
            Assert.Equal(EngineResult.EngineSuccess, Module1.GetReferenceSize(reference, &size));
            Assert.Equal(0u, size);
            Assert.Equal(EngineResult.EngineReadFailed, Module1.ReadReferenceContent(reference, null, 0));
        }
    }
}
