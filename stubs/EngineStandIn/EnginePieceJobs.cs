// Stands in for the native mail engine that loads the Exchange adapter (001_ExchangeWebServices):
// the engine-side pieces that the adapter keeps. The engine's containers (vectors, trees,
// wide strings, handle slots) are laid out in their 32-bit layouts below 4 GB (EngineMemory), the
// adapter's functions are called on them as the engine would, and each result is printed.
using System;
using System.Collections.Generic;
using EngineInterfaces;
using ExchangeWebServices;
using Microsoft.Exchange.WebServices.Data;
using MSAL;
using std;

namespace EngineStandIn
{
    internal static unsafe class EnginePieceJobs
    {
        public static void Run(ExchangeService service, Action<string> print)
        {
            CachedPropVector(print);
            NodeList(print);
            Trees(print);
            WideStrings(print);
            FileAsMappings(print);
            AdapterDeleters(service, print);
            ReferenceAttachments(service, print);
        }

        /// <summary>
        /// An 8-byte node that shares an object: the object's word (+0) and its control block (+4),
        /// which counts the given number of owners.
        /// </summary>
        public static byte* NewNode(int owners)
        {
            byte* node = EngineMemory.Allocate(8);
            byte* owned = EngineMemory.Allocate(4);
            *(int*)node = EngineMemory.Word(owned);
            *(int*)(node + 4) = EngineMemory.Word(EngineMemory.NewControlBlock(owners, owned));
            return node;
        }

        /// <summary>An 8-byte cached property: its tag (+0) and the GCHandle of its value (+4, zero for none).</summary>
        public static byte* NewCachedProp(uint tag, object value)
        {
            byte* prop = EngineMemory.Allocate(8);
            *(uint*)prop = tag;
            if (value != null)
            {
                EngineMemory.PutHandle(prop + 4, value);
            }
            return prop;
        }

        /// <summary>
        /// The engine's 32-byte reference attachment: the attachment's GCHandle at +16 and, at +28,
        /// the word that its release frees (zero here).
        /// </summary>
        public static byte* NewReferenceAttachment(object link)
        {
            return EngineMemory.NewHandleObject(32, 16, link);
        }

        public static string CachedProps(byte* vector)
        {
            string text = "";
            for (byte* prop = EngineMemory.First(vector); prop != (byte*)*(uint*)(vector + 4); prop += 8)
            {
                text += $" 0x{*(uint*)prop:X4}=\"{Module1.GCHandleTarget(prop + 4)}\"";
            }
            return text.Length == 0 ? " (none)" : text;
        }

        private static void CachedPropVector(Action<string> print)
        {
            byte* vector = EngineMemory.NewVector(8, 1);
            Module1.InsertCachedProp((CachedPropVector*)vector, (EWSFolder.MsgCachedProp*)NewCachedProp(0x37, "Quarterly report"));
            Module1.InsertCachedProp((CachedPropVector*)vector, (EWSFolder.MsgCachedProp*)NewCachedProp(0x1A, "IPM.Note"));
            print($"cached-property vector: inserted 2 (the second grows it): count {EngineMemory.Count(vector, 8)}, capacity {EngineMemory.Capacity(vector, 8)}:{CachedProps(vector)}");

            byte* first = EngineMemory.First(vector);
            byte* end = (byte*)Module1.CopyCachedProps((EWSFolder.MsgCachedProp*)(first + 8), (EWSFolder.MsgCachedProp*)(first + 16), (EWSFolder.MsgCachedProp*)first);
            print($"cached-property vector: copied the second over the first, end +{end - first}:{CachedProps(vector)}");

            Module1.DestroyCachedPropRange((CachedPropVector*)vector, (EWSFolder.MsgCachedProp*)(first + 8), (EWSFolder.MsgCachedProp*)(first + 16));
            *(int*)(vector + 4) = EngineMemory.Word(first + 8);
            print($"cached-property vector: destroyed the last one, handle word {*(int*)(first + 12)}:{CachedProps(vector)}");

            Module1.DestroyCachedProps((CachedPropVector*)vector);
            print($"cached-property vector: destroyed all, count {EngineMemory.Count(vector, 8)}, capacity kept {EngineMemory.Capacity(vector, 8)}");
            Module1.InsertCachedProp((CachedPropVector*)vector, (EWSFolder.MsgCachedProp*)NewCachedProp(0x3001, "Inbox"));
            Module1.ResetCachedProps((CachedPropVector*)vector);
            print($"cached-property vector: reset: first/last/end words {*(int*)vector}/{*(int*)(vector + 4)}/{*(int*)(vector + 8)}");
        }

        private static void NodeList(Action<string> print)
        {
            byte* list = EngineMemory.NewVector(8, 1);
            byte* first = NewNode(2);
            byte* second = NewNode(1);
            byte* shared = (byte*)*(uint*)(first + 4);
            byte* single = (byte*)*(uint*)(second + 4);
            bool inPlace = (byte*)Module1.AppendNode((NodeList*)list, (NativeHandle*)first) == EngineMemory.First(list);
            NativeHandle* grown = Module1.AppendNode((NodeList*)list, (NativeHandle*)second);
            print($"node list: appended 2, the first in place ({inPlace}), the second grows it: count {EngineMemory.Count(list, 8)}, capacity {EngineMemory.Capacity(list, 8)}, "
                + $"second at +{(byte*)grown - EngineMemory.First(list)}, first still owns {(*(uint*)(EngineMemory.First(list) + 4) == (uint)shared)}, moved-from words {*(int*)(first + 4)} and {*(int*)(second + 4)}");

            byte* begin = EngineMemory.First(list);
            Module1.FreeNodeRangeWithList((NodeList*)list, (NativeHandle*)begin, (NativeHandle*)(begin + 16));
            *(int*)(list + 4) = *(int*)list;
            print($"node list: freed the range: owners left {*(int*)(shared + 4)} (of 2) and {*(int*)(single + 4)} (of 1, released)");
            Module1.AppendNode((NodeList*)list, (NativeHandle*)NewNode(1));
            Module1.ResetNodes((NodeList*)list);
            print($"node list: reset: first/last/end words {*(int*)list}/{*(int*)(list + 4)}/{*(int*)(list + 8)}");
        }

        private static void Trees(Action<string> print)
        {
            byte* tree = EngineMemory.NewTree(32);
            foreach (ulong id in new ulong[] { 20, 10, 30 })
            {
                byte* node = EngineMemory.InsertIdNode(tree, id);
                EngineMemory.InitTree(node + 24, 44);
                EngineMemory.InsertScopeNode(node + 24, 2, "second scope of " + id);
                EngineMemory.InsertScopeNode(node + 24, 1, "first scope of " + id);
            }
            byte* head = (byte*)*(uint*)tree;
            ulong key = 15;
            byte* found = (byte*)Module1.FindLowerBoundNode((IdTree*)tree, &key);
            ulong past = 31;
            byte* none = (byte*)Module1.FindLowerBoundNode((IdTree*)tree, &past);
            print($"id tree: lower bound of 15 is {*(ulong*)(found + 16)}; lower bound of 31 is {(none == head ? "the head (none)" : "a node")}");

            Scope scope = Scope.ExchangeDefault;
            byte* entry = (byte*)Module1.FindScopeLowerBound((ScopeTree*)(found + 24), &scope);
            print($"scope tree of id 20: lower bound of Scope 2 holds \"{EngineMemory.ReadWideString(entry + 20)}\"");

            byte* small = (byte*)Module1.AllocateTreeNodes((IdTreeNodeAllocator*)tree, 1);
            byte* large = (byte*)Module1.AllocateTreeNodes((IdTreeNodeAllocator*)tree, 200);
            byte* empty = (byte*)Module1.AllocateTreeNodes((IdTreeNodeAllocator*)tree, 0);
            byte* entries = (byte*)Module1.AllocateMapNodes((ScopeTreeNodeAllocator*)tree, 2);
            print($"allocate: 1 id node {(small != null ? "ok" : "null")}, 200 id nodes (6400 bytes) {(large != null ? "ok" : "null")}, 0 nodes {(empty == null ? "null" : "a block")}, 2 scope nodes {(entries != null ? "ok" : "null")}, all below 4 GB: {(ulong)large < 0x100000000uL}");
            Module1.FreeTreeNode((IdTreeNodeAllocator*)tree, (IdTreeNode*)small);
            Module1.FreeEntryNode((ScopeTreeNodeAllocator*)tree, (ScopeTreeNode*)entries);
            EngineMemory.Free(large);

            byte* inner = EngineMemory.NewTree(44);
            EngineMemory.InsertScopeNode(inner, 1, "a token that is long enough to sit in its own buffer");
            Module1.ClearTreeEntries((ScopeMap*)inner);
            print($"scope tree: cleared");

            Module1.DestroyTreeNodes((IdTree*)tree, (IdTreeNode*)*(uint*)(head + 4));
            *(int*)(head + 4) = EngineMemory.Word(head);
            *(int*)head = EngineMemory.Word(head);
            *(int*)(head + 8) = EngineMemory.Word(head);
            *(int*)(tree + 4) = 0;
            Module1.FreeTreeHead((IdTreeHead*)tree);
            print($"id tree: destroyed its 3 nodes with their scope trees, then freed the head");
        }

        private static void WideStrings(Action<string> print)
        {
            byte* shortText = EngineMemory.NewWideString("Inbox");
            byte* longText = EngineMemory.NewWideString("mailbox@contoso.example");
            foreach (IntPtr text in new[] { (IntPtr)shortText, (IntPtr)longText })
            {
                int begin, end;
                Module1.GetStringBeginPointer((WideString*)text, (WideStringIterator*)&begin);
                Module1.GetStringEndPointer((WideString*)text, (WideStringIterator*)&end);
                print($"wide string \"{EngineMemory.ReadWideString((byte*)text)}\": begin {(begin == (int)text ? "inline" : "in its buffer")}, end - begin = {end - begin} bytes");
            }
            int same = Module1.CompareWideString((WideString*)shortText, EngineMemory.NewCString("Inbox"));
            int before = Module1.CompareWideString((WideString*)shortText, EngineMemory.NewCString("Outbox"));
            print($"compare \"Inbox\" with \"Inbox\": {same}; with \"Outbox\": {before}");
            uint at = Module1.FindWideString((WideString*)longText, EngineMemory.NewCString("contoso"), 0);
            uint missing = Module1.FindWideString((WideString*)longText, EngineMemory.NewCString("fabrikam"), 0);
            print($"find \"contoso\" in \"mailbox@contoso.example\": {at}; \"fabrikam\": {(missing == uint.MaxValue ? "npos" : missing.ToString())}");
            ushort* buffer = (ushort*)EngineMemory.Allocate(64);
            uint size = 32;
            EngineResult copied = Module1.CopyWideStringToBuffer((WideString*)longText, buffer, &size);
            print($"copy into a 32-character buffer: {copied}, \"{new string((char*)buffer)}\", size {size}");
        }

        private static void FileAsMappings(Action<string> print)
        {
            Dictionary<uint, FileAsMapping> first = new Dictionary<uint, FileAsMapping>();
            byte* slot = EngineMemory.NewHandleObject(4, 0, first);
            int handle = *(int*)slot;
            Dictionary<uint, FileAsMapping> second = new Dictionary<uint, FileAsMapping>();
            Module1.ReplaceFileAsMappingDictionary((FileAsMappingSlot*)slot, second);
            bool replaced = Module1.GetFileAsMappingDictionary((FileAsMappingHandle*)slot) == second;
            print($"FileAsMapping handle: replaced the dictionary: {replaced}, same handle kept: {handle == *(int*)slot}");
            Module1.FreeFileAsMappingHandle((FileAsMappingHandle*)slot);
            print($"FileAsMapping handle: freed, slot word {*(int*)slot}");
        }

        private static void AdapterDeleters(ExchangeService service, Action<string> print)
        {
            var deleters = new (string Name, Action<IntPtr> Delete)[]
            {
                ("DeleteMessageAdapterHandle", s => Module1.DeleteMessageAdapterHandle((MessageHandleOwner*)s)),
                ("DeletePostItemAdapter", s => Module1.DeletePostItemAdapter((PostItemHandleOwner*)s)),
                ("DeletePersonaAdapter", s => Module1.DeletePersonaAdapter((PersonaHandleOwner*)s)),
                ("DeleteContactGroupAdapter", s => Module1.DeleteContactGroupAdapter((ContactGroupAdapterOwner*)s)),
                ("DeleteContactAdapter", s => Module1.DeleteContactAdapter((ContactAdapterOwner*)s)),
                ("DeleteAppointmentAdapter", s => Module1.DeleteAppointmentAdapter((AppointmentAdapterOwner*)s)),
                ("DeleteTaskAdapter", s => Module1.DeleteTaskAdapter((TaskAdapterOwner*)s)),
                ("DeleteEmailAdapter", s => Module1.DeleteEmailAdapter((EmailAdapterOwner*)s)),
            };
            foreach (var deleter in deleters)
            {
                byte* slot = EngineMemory.Allocate(4);
                byte* adapter = MailboxJobs.NewAdapter(new Item(service));
                *(int*)slot = EngineMemory.Word(adapter);
                deleter.Delete((IntPtr)slot);
                bool freed = *(int*)(adapter + 4) == 0;
                byte* reused = EngineMemory.Allocate(8);
                print($"{deleter.Name}: handle freed {freed}, the 8-byte adapter deleted {reused == adapter}");
                EngineMemory.Free(reused);
                *(int*)slot = 0;
                deleter.Delete((IntPtr)slot);
            }
            print("adapter deleters: an empty slot is left alone");
        }

        private static void ReferenceAttachments(ExchangeService service, Action<string> print)
        {
            Item item = new Item(service);
            Microsoft.Exchange.WebServices.Data.ReferenceAttachment link = item.Attachments.AddReferenceAttachment("budget.xlsx");
            ExchangeWebServices.ReferenceAttachment* e = (ExchangeWebServices.ReferenceAttachment*)NewReferenceAttachment(link);
            uint size = 77;
            print($"reference attachment \"{Module1.GetAttachment(e).Name}\": export {Module1.ExportReferenceAttachment(e, EngineMemory.NewCString("/tmp/budget.xlsx"), (CopyOptions)0)}, "
                + $"message {(Module1.GetReferenceMessage(e) == null ? "null" : "an object")}, size {Module1.GetReferenceSize(e, &size)} ({size} bytes), read {Module1.ReadReferenceContent(e, null, 0)}");
            Module1.ReleaseReferenceAttachment(e);
            print("reference attachment: released");
        }
    }
}
