/*
 * Checks the adapter's rules by driving `Module1` entry points against a mailbox service and raw
 * engine memory from `AdapterTestBase`, `MailboxJobs`, `TokenJobs`, `EnginePieceJobs` and
 * `EngineMemory`. The checks fall into three groups: mailbox jobs, token helpers with the MSAL
 * logger, and engine-side containers. Most engine checks build a structure in unmanaged memory,
 * call one adapter function on it, then read fixed word offsets to see what changed. Static state
 * such as `LastAppKey` and the global trace listeners is restored in `finally` blocks, so later
 * checks see the same starting state.
 */
using System;
using System.Collections.Generic;
using EngineInterfaces;
using EngineStandIn;
using ExchangeWebServices;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.IdentityModel.Abstractions;
using MSAL;
using std;
using Xunit;

namespace Valnenix.Tests.ExchangeWebServices
{
    /// <summary>The rules, branches and error paths that the adapter's mailbox jobs rest on.</summary>
    public unsafe class AdapterMailboxRuleTests : AdapterTestBase
    {
        /// <summary>
        /// A save that the mailbox rejects must raise `ServiceResponseException` to the caller and
        /// leave the item unsaved.
        /// </summary>
        [Fact]
        public void SaveOrUpdateErrorsFromTheMailboxPropagate()
        {
            Item item = new Item(Service);
            // The folder id is built from `Inbox + 100`, and the check expects the mailbox to
            // reject a save into it.
            Assert.Throws<ServiceResponseException>(() => Module1.SaveOrUpdateForItem((ItemHandle*)MailboxJobs.NewAdapter(item), new FolderId(WellKnownFolderName.Inbox + 100)));
            Assert.True(item.IsNew);
        }

        /// <summary>
        /// `other` is a second loaded copy of the saved message. After the hard delete, that copy
        /// still looks saved, so `DeleteItemIfSaved` must reach the mailbox and pass its error on.
        /// </summary>
        [Fact]
        public void DeleteItemIfSavedPassesOnTheMailboxError()
        {
            EmailMessage saved = Saved(new EmailMessage(Service));
            Item other = Load(saved);
            saved.Delete(DeleteMode.HardDelete);
            Assert.Throws<ServiceResponseException>(() => Module1.DeleteItemIfSaved(Message(other, 1)));
        }

        /// <summary>
        /// Three cases: the Inbox keeps its item, an unsaved folder stays new, and a child created
        /// under the message-folder root is removed.
        /// </summary>
        [Fact]
        public void DeleteSpecialFolderEmptiesOnlyTheRootFolders()
        {
            Saved(new Item(Service));
            Module1.DeleteSpecialFolder(EngineFolder(LoadFolder(Inbox)));
            // The item saved above still counts in the Inbox, so `DeleteSpecialFolder` did not
            // empty it.
            Assert.Equal(1, LoadFolder(Inbox).TotalCount);

            Folder unsaved = new Folder(Service);
            Module1.DeleteSpecialFolder(EngineFolder(unsaved));
            Assert.True(unsaved.IsNew);

            FolderId root = new FolderId(WellKnownFolderName.MsgFolderRoot);
            Folder created = new Folder(Service);
            created.Save(root);
            Module1.DeleteSpecialFolder(EngineFolder(LoadFolder(root)));
            // Loading the deleted child now fails, which shows that clearing the root removed the
            // folder itself.
            Assert.Throws<ServiceResponseException>(() => LoadFolder(created.Id));
        }

        [Fact]
        public void IsExistingNonAttachmentIsFalseForAnAttachedItem()
        {
            EmailMessage message = new EmailMessage(Service);
            message.Attachments.AddItemAttachment<EmailMessage>();
            Saved(message);
            // The attachment property set is needed for the load to return the attachment, whose
            // embedded item is then taken as an engine message.
            Item attached = ((ItemAttachment)System.Linq.Enumerable.Single(Load(message, Module1.BuildAttachmentPropertySet()).Attachments)).Item;
            Assert.False(Module1.IsExistingNonAttachment(Message(attached)));
        }

        /// <summary>
        /// With no source and a zero count, the call must succeed and keep the attachments already
        /// on the unsaved draft.
        /// </summary>
        [Fact]
        public void CopyAttachmentsKeepsTheCollectionOfANewMessage()
        {
            EmailMessage draft = new EmailMessage(Service);
            draft.Attachments.AddFileAttachment("draft.txt", new byte[] { 1 });
            Assert.Equal(EngineResult.EngineSuccess, Module1.CopyAttachments(Message(draft), null, 0));
            Assert.Equal("draft.txt", System.Linq.Enumerable.Single(draft.Attachments).Name);
        }

        /// <summary>
        /// Storing the id that the slot already holds must not swap the handle word, so the same
        /// handle keeps pointing at the same object.
        /// </summary>
        [Fact]
        public void SetFolderIdWithTheSameIdLeavesTheSlot()
        {
            FolderId id = Inbox;
            byte* slot = EngineMemory.NewHandleObject(4, 0, id);
            int handle = *(int*)slot;
            Module1.SetFolderId((FolderIdSlot*)slot, id);
            Assert.Equal(handle, *(int*)slot);
            Assert.Same(id, Module1.GCHandleTarget(slot));
        }
    }

    /// <summary>The rules and error paths of the token helpers and the MSAL logger.</summary>
    public unsafe class AdapterTokenRuleTests : AdapterTestBase
    {
        /// <summary>
        /// Covers the argument, size-query and copy paths. The reported size counts the terminator:
        /// "abcde" needs 6 units.
        /// </summary>
        [Fact]
        public void CopyWideStringToBufferRules()
        {
            uint size = 10;
            // A null string is rejected.
            Assert.Equal(EngineResult.EngineInvalidArgument, Module1.CopyWideStringToBuffer(null, null, &size));
            // An empty string with no buffer is also rejected, and `size` is left at 10.
            Assert.Equal(EngineResult.EngineInvalidArgument, Module1.CopyWideStringToBuffer((WideString*)EngineMemory.NewWideString(""), null, &size));
            Assert.Equal(10u, size);

            WideString* text = (WideString*)EngineMemory.NewWideString("abcde");
            size = 5;
            // A size of 5 has no room for the terminator, so the call fails and writes back the 6
            // units needed.
            Assert.Equal(EngineResult.EngineBufferTooSmall, Module1.CopyWideStringToBuffer(text, null, &size));
            Assert.Equal(6u, size);
            ushort* buffer = (ushort*)EngineMemory.Allocate(32);
            // The 'x' sits where the terminator must go, so reading back exactly "abcde" proves
            // the terminator was written.
            buffer[5] = 'x';
            size = 16;
            Assert.Equal(EngineResult.EngineSuccess, Module1.CopyWideStringToBuffer(text, buffer, &size));
            Assert.Equal("abcde", new string((char*)buffer));
            // On success, `size` is the count copied including the terminator, not the buffer size
            // of 16.
            Assert.Equal(6u, size);
        }

        [Fact]
        public void GetLastAppKeyLeavesTheKeyWithoutAnApplication()
        {
            // `LastAppKey` is static and shared, so it is saved here and restored in `finally`.
            ulong saved = Module1.LastAppKey;
            try
            {
                Module1.LastAppKey = 0;
                ulong key = 77;
                // With no application and a zero key, the call fails and must not touch the
                // output, so 77 survives.
                Assert.Equal(EngineResult.EngineFailure, Module1.GetLastAppKey(null, &key));
                Assert.Equal(77uL, key);
            }
            finally
            {
                Module1.LastAppKey = saved;
            }
        }

        /// <summary>
        /// The first word of the helpers holds the token string and the word at offset 4 holds a
        /// second value. A repeat acquire must replace both.
        /// </summary>
        [Fact]
        public void AcquiringAgainReplacesBothStrings()
        {
            MSALHelpers* helpers = SignedIn();
            int token = *(int*)helpers;
            string first = EngineMemory.ReadWideString((byte*)token);
            Assert.Equal(EngineResult.EngineSuccess, Module1.AcquireFirstScopeToken(helpers, EngineMemory.NewCString(TokenJobs.ClientId), EngineMemory.NewCString(TokenJobs.TenantId)));
            Assert.NotEqual(first, EngineMemory.ReadWideString((byte*)*(int*)helpers));
            Assert.NotEqual(0, *(int*)((byte*)helpers + 4));
            // Reset is called twice to show that a second reset on cleared helpers is harmless and
            // leaves offset 4 at zero.
            Module1.ResetMsalHelpers(helpers);
            Module1.ResetMsalHelpers(helpers);
            Assert.Equal(0, *(int*)((byte*)helpers + 4));
        }

        [Fact]
        public void TokenRefresherWithAnUnknownKeyKeepsTheCredentials()
        {
            OAuthCredentials kept = new OAuthCredentials("kept");
            Service.Credentials = kept;
            // With a 50 ms period, the 300 ms sleep gives the refresher several runs. The
            // `ulong.MaxValue` key matches no application, so the credentials object must stay the
            // same instance.
            TokenRefresher refresher = new TokenRefresher(Service, TimeSpan.FromMilliseconds(50), "nobody@localhost", ulong.MaxValue);
            refresher.StartRunning();
            System.Threading.Thread.Sleep(300);
            refresher.Dispose();
            Assert.Same(kept, Service.Credentials);
        }

        /// <summary>
        /// A new logger enables only Error. A Warning entry must not reach the trace output, and a
        /// null entry must not throw.
        /// </summary>
        [Fact]
        public void MsalLoggerDefaultsToErrorAndDropsDisabledEntries()
        {
            MSALLogger logger = new MSALLogger();
            Assert.True(logger.IsEnabled(EventLogLevel.Error));
            Assert.False(logger.IsEnabled(EventLogLevel.Warning));
            TokenJobs.TraceCapture capture = new TokenJobs.TraceCapture();
            // The listener is added to the process-wide trace list and removed in `finally`, so
            // other checks are unaffected.
            System.Diagnostics.Trace.Listeners.Add(capture);
            try
            {
                logger.Log(new LogEntry { EventLogLevel = EventLogLevel.Warning, Message = "dropped" });
                logger.Log(null);
            }
            finally
            {
                System.Diagnostics.Trace.Listeners.Remove(capture);
            }
            Assert.DoesNotContain("dropped", capture.Text);
        }
    }

    /// <summary>The rules of the engine-side containers and helpers that the adapter keeps.</summary>
    public unsafe class AdapterEnginePieceRuleTests : AdapterTestBase
    {
        /// <summary>
        /// Capacity is read after each append. From 0 the list grows to 1, 2, 3, 4 and then 6,
        /// since 4 + 4/2 = 6. The small sizes grow by at least one.
        /// </summary>
        [Fact]
        public void NodeListGrowsByHalfAndKeepsTheOrder()
        {
            byte* list = EngineMemory.NewVector(8, 0);
            var blocks = new List<uint>();
            var capacities = new List<int>();
            for (int i = 0; i < 5; i++)
            {
                byte* node = EnginePieceJobs.NewNode(1);
                // The node's block word is recorded before the append, because `AppendNode` moves
                // it into the list and zeroes the source.
                blocks.Add(*(uint*)(node + 4));
                Module1.AppendNode((NodeList*)list, (NativeHandle*)node);
                Assert.Equal(0, *(int*)(node + 4));
                capacities.Add(EngineMemory.Capacity(list, 8));
            }
            Assert.Equal(new[] { 1, 2, 3, 4, 6 }, capacities);
            for (int i = 0; i < 5; i++)
            {
                // Each 8-byte element keeps its block word at offset 4, in insertion order.
                Assert.Equal(blocks[i], *(uint*)(EngineMemory.First(list) + i * 8 + 4));
            }
        }

        /// <summary>
        /// The first node's block starts with two owners. The second node comes from a zeroed
        /// allocation, so its block word is zero and must be skipped.
        /// </summary>
        [Fact]
        public void FreeNodeRangeReleasesOneOwnerAndSkipsEmptyNodes()
        {
            byte* list = EngineMemory.NewVector(8, 2);
            byte* node = EnginePieceJobs.NewNode(2);
            byte* block = (byte*)*(uint*)(node + 4);
            Module1.AppendNode((NodeList*)list, (NativeHandle*)node);
            Module1.AppendNode((NodeList*)list, (NativeHandle*)EngineMemory.Allocate(8));
            byte* first = EngineMemory.First(list);
            Module1.FreeNodeRangeWithList((NodeList*)list, (NativeHandle*)first, (NativeHandle*)(first + 16));
            // The owner count at offset 4 of the block drops from 2 to 1, while the list keeps
            // both elements and the first still points at the block.
            Assert.Equal(1, *(int*)(block + 4));
            Assert.Equal(2, EngineMemory.Count(list, 8));
            Assert.Equal(EngineMemory.Word(block), *(int*)(first + 4));
        }

        /// <summary>
        /// Inserted props must get their own handles. A prop with null text gets no handle, which
        /// is the zero word at `first + 12` in the second 8-byte element.
        /// </summary>
        [Fact]
        public void CachedPropsAreCopiesWithHandlesOfTheirOwn()
        {
            byte* vector = EngineMemory.NewVector(8, 0);
            byte* source = EnginePieceJobs.NewCachedProp(0x37, "subject");
            Module1.InsertCachedProp((CachedPropVector*)vector, (EWSFolder.MsgCachedProp*)source);
            Module1.InsertCachedProp((CachedPropVector*)vector, (EWSFolder.MsgCachedProp*)EnginePieceJobs.NewCachedProp(0x1A, null));
            byte* first = EngineMemory.First(vector);
            Assert.NotEqual(*(int*)(source + 4), *(int*)(first + 4));
            Assert.Equal(0, *(int*)(first + 12));

            // Copying the one-element range `[first, first + 8)` onto `first + 8` returns `first +
            // 16` and overwrites the second prop with the subject.
            byte* end = (byte*)Module1.CopyCachedProps((EWSFolder.MsgCachedProp*)first, (EWSFolder.MsgCachedProp*)(first + 8), (EWSFolder.MsgCachedProp*)(first + 8));
            Assert.True(end == first + 16);
            Assert.Equal(" 0x0037=\"subject\" 0x0037=\"subject\"", EnginePieceJobs.CachedProps(vector));

            // Destroying the first element clears its handle but not the vector's count, and the
            // source's own handle still targets "subject".
            Module1.DestroyCachedPropRange((CachedPropVector*)vector, (EWSFolder.MsgCachedProp*)first, (EWSFolder.MsgCachedProp*)(first + 8));
            Assert.Equal(0, *(int*)(first + 4));
            Assert.Equal(2, EngineMemory.Count(vector, 8));
            Assert.Equal("subject", Module1.GCHandleTarget(source + 4));
        }

        /// <summary>
        /// The keys are 10, 20, 25 and 30. Each query returns the first key that is not less than
        /// it: 0→10, 20→20, 21→25, 26→30.
        /// </summary>
        [Fact]
        public void LowerBoundsFindTheFirstKeyNotBelow()
        {
            byte* tree = EngineMemory.NewTree(32);
            byte* head = (byte*)*(uint*)tree;
            foreach (ulong id in new ulong[] { 20, 10, 30, 25 })
            {
                EngineMemory.InsertIdNode(tree, id);
            }
            foreach (var (key, expected) in new (ulong, ulong)[] { (0, 10), (20, 20), (21, 25), (26, 30) })
            {
                ulong k = key;
                Assert.Equal(expected, *(ulong*)((byte*)Module1.FindLowerBoundNode((IdTree*)tree, &k) + 16));
            }
            ulong past = 31;
            // 31 is above every key, so the lower bound is the head node, which marks the end.
            Assert.True(head == (byte*)Module1.FindLowerBoundNode((IdTree*)tree, &past));

            byte* scopes = EngineMemory.NewTree(44);
            EngineMemory.InsertScopeNode(scopes, 2, "default");
            Scope user = Scope.ExchangeUser, after = (Scope)3;
            // The scope tree holds one node with key 2, and the lookup returns it for
            // `Scope.ExchangeUser`.
            Assert.Equal("default", EngineMemory.ReadWideString((byte*)Module1.FindScopeLowerBound((ScopeTree*)scopes, &user) + 20));
            // `(Scope)3` is past the only key, so the head comes back.
            Assert.True((byte*)*(uint*)scopes == (byte*)Module1.FindScopeLowerBound((ScopeTree*)scopes, &after));
        }

        [Fact]
        public void TreeNodeAllocationRules()
        {
            // A zero count returns null from both allocators.
            Assert.True(Module1.AllocateTreeNodes(null, 0) == null);
            Assert.True(Module1.AllocateMapNodes(null, 0) == null);
            // 100 map nodes take 4400 bytes, so the write at byte 4399 must be in bounds. The
            // whole block must also end at or below the 4 GiB line.
            byte* large = (byte*)Module1.AllocateMapNodes(null, 100);
            large[4399] = 1;
            Assert.True((ulong)large + 4400 <= 0x100000000uL);
        }

        [Fact]
        public void ClearingAScopeTreeFreesItsNodesAndHead()
        {
            byte* tree = EngineMemory.NewTree(44);
            byte* head = (byte*)*(uint*)tree;
            byte* node = EngineMemory.InsertScopeNode(tree, 1, "a token long enough for its own buffer");
            // After clearing, the next two 44-byte allocations reuse the head and the node, which
            // shows that both were freed.
            Module1.ClearTreeEntries((ScopeMap*)tree);
            var reused = new HashSet<IntPtr> { (IntPtr)EngineMemory.Allocate(44), (IntPtr)EngineMemory.Allocate(44) };
            Assert.Contains((IntPtr)head, reused);
            Assert.Contains((IntPtr)node, reused);
            // A zeroed 8-byte tree with no head must be cleared without a fault.
            Module1.ClearTreeEntries((ScopeMap*)EngineMemory.Allocate(8));
        }

        [Fact]
        public void WideStringHelperRules()
        {
            byte* inline = EngineMemory.NewWideString("Inbox");
            int begin, end;
            Module1.GetStringBeginPointer((WideString*)inline, (WideStringIterator*)&begin);
            Module1.GetStringEndPointer((WideString*)inline, (WideStringIterator*)&end);
            // "Inbox" is short enough to be stored in the string object itself, so the begin
            // pointer is the object's own address.
            Assert.Equal(EngineMemory.Word(inline), begin);
            // 5 UTF-16 units take 10 bytes between begin and end.
            Assert.Equal(10, end - begin);

            // A shorter prefix sorts first, a longer text sorts after its own prefix, and
            // otherwise the first differing unit decides ('I' before 'J').
            Assert.True(Module1.CompareWideString((WideString*)inline, EngineMemory.NewCString("Inbox2")) < 0);
            Assert.True(Module1.CompareWideString((WideString*)inline, EngineMemory.NewCString("Inb")) > 0);
            Assert.True(Module1.CompareWideString((WideString*)inline, EngineMemory.NewCString("Junk")) < 0);

            byte* text = EngineMemory.NewWideString("abcabcabc");
            // Searching from 1 skips the match at 0 and finds the next at 3.
            Assert.Equal(3u, Module1.FindWideString((WideString*)text, EngineMemory.NewCString("abc"), 1));
            // From 7 only two units remain, so there is no match and the result is
            // `uint.MaxValue`.
            Assert.Equal(uint.MaxValue, Module1.FindWideString((WideString*)text, EngineMemory.NewCString("abc"), 7));
            // An empty pattern matches at the start position itself.
            Assert.Equal(4u, Module1.FindWideString((WideString*)text, EngineMemory.NewCString(""), 4));
        }

        [Fact]
        public void UnmanagedStringHolderCopiesTheTextAndFreesItOnce()
        {
            ushort* copy;
            msclr.interop.UnmanagedStringHolder holder = new msclr.interop.UnmanagedStringHolder(&copy, "Inbox");
            Assert.Equal("Inbox", new string((char*)copy));

            // The second `Dispose` must not free the copied text again.
            holder.Dispose();
            holder.Dispose();
        }

        [Fact]
        public void ReplacingTheFileAsMappingWithItselfKeepsIt()
        {
            Dictionary<uint, FileAsMapping> mapping = new Dictionary<uint, FileAsMapping> { { 1u, new FileAsMapping() } };
            byte* slot = EngineMemory.NewHandleObject(4, 0, mapping);
            // Replacing the dictionary with itself must keep it, neither clearing it nor swapping
            // the handle.
            Module1.ReplaceFileAsMappingDictionary((FileAsMappingSlot*)slot, mapping);
            Assert.Same(mapping, Module1.GetFileAsMappingDictionary((FileAsMappingHandle*)slot));
            Assert.Single(mapping);
            // Freeing the handle zeroes the slot word.
            Module1.FreeFileAsMappingHandle((FileAsMappingHandle*)slot);
            Assert.Equal(0, *(int*)slot);
        }

        [Fact]
        public void AdapterDeletersFreeTheHandleAndSkipAnEmptySlot()
        {
            var deleters = new Action<IntPtr>[]
            {
                s => Module1.DeleteMessageAdapterHandle((MessageHandleOwner*)s), s => Module1.DeletePostItemAdapter((PostItemHandleOwner*)s),
                s => Module1.DeletePersonaAdapter((PersonaHandleOwner*)s), s => Module1.DeleteContactGroupAdapter((ContactGroupAdapterOwner*)s),
                s => Module1.DeleteContactAdapter((ContactAdapterOwner*)s), s => Module1.DeleteAppointmentAdapter((AppointmentAdapterOwner*)s),
                s => Module1.DeleteEmailAdapter((EmailAdapterOwner*)s), s => Module1.DeleteTaskAdapter((TaskAdapterOwner*)s),
            };
            // Each deleter is first given an empty slot, which it must skip. It is then given a
            // slot pointing at an adapter, whose handle word at offset 4 must be zero afterward.
            foreach (Action<IntPtr> delete in deleters)
            {
                byte* slot = EngineMemory.Allocate(4);
                delete((IntPtr)slot);
                byte* adapter = MailboxJobs.NewAdapter(new Item(Service));
                *(int*)slot = EngineMemory.Word(adapter);
                delete((IntPtr)slot);
                Assert.Equal(0, *(int*)(adapter + 4));
            }
        }

        [Fact]
        public void ReleasingAReferenceAttachmentFreesTheWordAt28()
        {
            byte* attachment = EngineMemory.Allocate(32);
            EngineMemory.PutHandle(attachment + 28, new object());
            // The handle word at offset 28 is freed and zeroed. A second release sees zero and
            // does nothing, and the getter then returns null.
            Module1.ReleaseReferenceAttachment((global::ExchangeWebServices.ReferenceAttachment*)attachment);
            Assert.Equal(0, *(int*)(attachment + 28));
            Module1.ReleaseReferenceAttachment((global::ExchangeWebServices.ReferenceAttachment*)attachment);
            Assert.True(Module1.GetReferenceMessage((global::ExchangeWebServices.ReferenceAttachment*)attachment) == null);
        }
    }
}
