// Stand-in for the Firebase Realtime Database (Firebase.Database): one in-memory JSON tree per process
// (shared by every reference, cleared by EngineLoop.Reset), with push keys, set/update/remove, get, value
// listeners, transactions, on-disconnect writes and ".info/connected". Answers come on a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Firebase.Database
{
    public sealed class FirebaseDatabase
    {
        static readonly FirebaseDatabase defaultInstance = new FirebaseDatabase();

        FirebaseDatabase() { }

        public static FirebaseDatabase DefaultInstance { get { FirebaseLoop.Ensure(); return defaultInstance; } }
        public DatabaseReference RootReference { get { return new DatabaseReference(new string[0]); } }
        public DatabaseReference GetReference(string path) { return new DatabaseReference(DbStore.Split(path)); }

        // The connection drops: the server performs the on-disconnect writes; ".info/connected" turns false.
        public void GoOffline()
        {
            // Nothing in this stub sets online back to true except Reset, unlike Firebase, whose
            // GoOnline reconnects.
            if (!DbStore.online) return;
            DbStore.RunOnDisconnect();
            DbStore.Apply(DbStore.root, false);
        }

        // Stand-in only: the value at a path now, as DataSnapshot.Value would give it (null if absent).
        public static object PeekValue(string path)
        {
            FirebaseLoop.Ensure();
            return DbStore.ToPublic(DbStore.Read(DbStore.root, DbStore.online, DbStore.Split(path)));
        }
    }

    /// <summary>
    /// A query here is only a path, with no ordering, filtering or limits. Firebase's Query also
    /// offers OrderByChild, LimitToFirst and similar calls, and child events such as ChildAdded.
    /// </summary>
    public class Query
    {
        internal readonly string[] path;

        internal Query(string[] path) { this.path = path; }

        public FrameTask<DataSnapshot> GetValueAsync()
        {
            string[] p = path;
            if (!DbStore.ReadablePath(p)) return FrameTask<DataSnapshot>.Failed(DbStore.InvalidPath(p));
            return FrameTask<DataSnapshot>.Later(() => new DataSnapshot(p, DbStore.Read(DbStore.root, DbStore.online, p)));
        }

        // Raised once with the current value after it is attached, then after every change of the value.
        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add { DbStore.AddListener(this, value); }
            remove { DbStore.RemoveListener(path, value); }
        }
    }

    public class DatabaseReference : Query
    {
        internal DatabaseReference(string[] path) : base(path) { }

        public string Key { get { return path.Length == 0 ? null : path[path.Length - 1]; } }

        public DatabaseReference Child(string pathString) { return new DatabaseReference(path.Concat(DbStore.Split(pathString)).ToArray()); }

        public DatabaseReference Push() { return new DatabaseReference(path.Concat(new[] { DbStore.NextPushId() }).ToArray()); }

        public FrameTask SetValueAsync(object value)
        {
            return DbStore.Write(path, new[] { new KeyValuePair<string, object>("", value) });
        }

        // Multi-path update: each key is a path below this reference; a null value removes.
        public FrameTask UpdateChildrenAsync(IDictionary<string, object> update)
        {
            if (update == null) return FrameTask.Later(new DatabaseException("UpdateChildren: null update"));
            return DbStore.Write(path, update.ToList());
        }

        public FrameTask RemoveValueAsync() { return SetValueAsync(null); }

        // The handler runs on a later frame with the current value; Success stores the data it returns,
        // whole; Abort leaves the value and the task fails, as Firebase does.
        public FrameTask<DataSnapshot> RunTransaction(Func<MutableData, TransactionResult> transaction)
        {
            string[] p = path;
            var task = new FrameTask<DataSnapshot>();
            if (!DbStore.WritablePath(p)) { FirebaseLoop.Later(() => task.Fail(DbStore.InvalidPath(p))); return task; }
            FirebaseLoop.Later(() =>
            {
                // The handler runs exactly once, on the value stored now. Firebase may call it
                // several times, first with a locally cached value that can be null, and again
                // whenever the server's value differs.
                var data = new MutableData(new MutableData.Holder { root = DbStore.Read(DbStore.root, true, p) }, new string[0], p.LastOrDefault());
                TransactionResult result;
                try { result = transaction(data); }
                catch (Exception e) { FirebaseLoop.Later(() => task.Fail(e)); return; }
                if (result == null || !result.success)
                {
                    FirebaseLoop.Later(() => task.Fail(new DatabaseException("The transaction was aborted, because the transaction function returned Abort.")));
                    return;
                }
                object value = result.data.Node;
                DbStore.Apply(DbStore.With(DbStore.root, p, 0, value), DbStore.online);
                var snapshot = new DataSnapshot(p, value);
                FirebaseLoop.Later(() => task.Complete(snapshot));
            }, needsServer: true);
            return task;
        }

        public OnDisconnect OnDisconnect() { return new OnDisconnect(path); }

        public override string ToString() { return "/" + string.Join("/", path); }
    }

    /// <summary>
    /// Only RemoveValue is offered here, whereas Firebase's OnDisconnect also has SetValue,
    /// UpdateChildren and Cancel.
    /// </summary>
    public sealed class OnDisconnect
    {
        readonly string[] path;

        internal OnDisconnect(string[] path) { this.path = path; }

        public FrameTask RemoveValue()
        {
            if (!DbStore.WritablePath(path)) return FrameTask.Later(DbStore.InvalidPath(path));
            DbStore.onDisconnect.Add(new KeyValuePair<string[], object>(path, null));
            return FrameTask.Later(needsServer: true);
        }
    }

    /// <summary>
    /// Only Key, Value, Child and the raw JSON are offered here, whereas Firebase's DataSnapshot
    /// also has Exists, HasChild, ChildrenCount and Children.
    /// </summary>
    public sealed class DataSnapshot
    {
        readonly string[] path;
        readonly object node;

        internal DataSnapshot(string[] path, object node) { this.path = path; this.node = node; }

        public string Key { get { return path.Length == 0 ? null : path[path.Length - 1]; } }
        public object Value { get { return DbStore.ToPublic(node); } }
        /// <summary>
        /// The argument is ignored and the plain value comes back either way, whereas Firebase's
        /// export format, asked for with true, also carries each node's priority.
        /// </summary>
        public object GetValue(bool useExportFormat) { return Value; }

        public DataSnapshot Child(string path)
        {
            string[] sub = DbStore.Split(path);
            return new DataSnapshot(this.path.Concat(sub).ToArray(), DbStore.At(node, sub, 0));
        }

        public string GetRawJsonValue() { return node == null ? null : DbStore.ToJson(Value); }

        public override string ToString() { return "DataSnapshot { key = " + Key + ", value = " + GetRawJsonValue() + " }"; }
    }

    // The data a transaction handler sees and changes (a working copy of the value at the location).
    public sealed class MutableData
    {
        internal sealed class Holder { internal object root; }

        readonly Holder holder;
        readonly string[] path;
        readonly string key;

        internal MutableData(Holder holder, string[] path, string key) { this.holder = holder; this.path = path; this.key = key; }

        internal object Node { get { return DbStore.At(holder.root, path, 0); } }

        public string Key { get { return key; } }
        public object Value
        {
            get { return DbStore.ToPublic(Node); }
            set { holder.root = DbStore.With(holder.root, path, 0, DbStore.Normalize(value)); }
        }
        public long ChildrenCount { get { return Node is Dictionary<string, object> m ? m.Count : 0; } }
        public bool HasChild(string path) { return DbStore.At(Node, DbStore.Split(path), 0) != null; }

        public MutableData Child(string path)
        {
            string[] sub = DbStore.Split(path);
            return new MutableData(holder, this.path.Concat(sub).ToArray(), sub.Length > 0 ? sub[sub.Length - 1] : key);
        }

        public IEnumerable<MutableData> Children
        {
            get
            {
                if (!(Node is Dictionary<string, object> m)) return new MutableData[0];
                return DbStore.OrderedKeys(m).Select(k => new MutableData(holder, path.Concat(new[] { k }).ToArray(), k)).ToList();
            }
        }
    }

    public sealed class TransactionResult
    {
        internal bool success;
        internal MutableData data;

        TransactionResult() { }

        public static TransactionResult Success(MutableData resultData) { return new TransactionResult { success = true, data = resultData }; }
        public static TransactionResult Abort() { return new TransactionResult(); }
    }

    public sealed class ValueChangedEventArgs : EventArgs
    {
        internal ValueChangedEventArgs(DataSnapshot snapshot, DatabaseError error) { Snapshot = snapshot; DatabaseError = error; }

        public DataSnapshot Snapshot { get; }
        public DatabaseError DatabaseError { get; }
    }

    public sealed class DatabaseError
    {
        internal DatabaseError(int code, string message) { Code = code; Message = message; }

        public int Code { get; }
        public string Message { get; }
        public override string ToString() { return "DatabaseError: " + Message; }
    }

    public class DatabaseException : Exception
    {
        public DatabaseException(string message) : base(message) { }
    }

    // The tree and the connection. Nodes are null, bool, long, double, string, or Dictionary<string, object>
    // (never empty, never changed once built: a write builds new maps along its path).
    internal static class DbStore
    {
        internal static object root;
        internal static bool online = true;
        internal static readonly List<KeyValuePair<string[], object>> onDisconnect = new List<KeyValuePair<string[], object>>();
        static readonly List<Listener> listeners = new List<Listener>();
        static bool quitHandled;

        const string PushChars = "-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz";
        const long EpochMs = 1514764800000L; // push-key clock: 2018-01-01 UTC plus the engine's real time
        const int Seed = 20180101;
        /// <summary>
        /// The fixed seed makes the random part of push keys repeat after each Reset, whereas
        /// Firebase draws it from a fresh random source.
        /// </summary>
        static System.Random random = new System.Random(Seed);
        static long lastPushTime = long.MinValue;
        static readonly int[] lastRandom = new int[12];

        sealed class Listener
        {
            internal string[] path;
            internal string key;
            internal object sender;
            internal EventHandler<ValueChangedEventArgs> handler;
            internal bool active = true;
        }

        internal static void Reset()
        {
            root = null;
            online = true;
            onDisconnect.Clear();
            foreach (Listener l in listeners) l.active = false;
            listeners.Clear();
            quitHandled = false;
            random = new System.Random(Seed);
            lastPushTime = long.MinValue;
        }

        // The app quitting drops the connection (seen on the next frame: the engine has no quit hook).
        internal static void PollQuit()
        {
            if (!Application.HasQuit || quitHandled) return;
            quitHandled = true;
            FirebaseDatabase.DefaultInstance.GoOffline();
        }

        // ---- paths ----
        internal static string[] Split(string path)
        {
            return (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        static bool ValidKey(string k)
        {
            return k.Length > 0 && k.IndexOfAny(new[] { '.', '#', '$', '[', ']' }) < 0 && !k.Any(c => c < 32 || c == 127)
                && Encoding.UTF8.GetByteCount(k) <= 768;
        }

        internal static bool WritablePath(string[] p) { return p.All(ValidKey); }
        internal static bool ReadablePath(string[] p) { return p.Length > 0 && p[0] == ".info" ? p.Skip(1).All(ValidKey) : WritablePath(p); }

        internal static Exception InvalidPath(string[] p)
        {
            return new DatabaseException("Invalid path: /" + string.Join("/", p) + " (keys may not be empty or contain '.', '#', '$', '[' or ']')");
        }

        // ---- reading and writing nodes ----
        internal static object At(object node, string[] p, int i)
        {
            for (; i < p.Length && node != null; i++)
                node = node is Dictionary<string, object> m && m.TryGetValue(p[i], out object c) ? c : null;
            return node;
        }

        internal static object Read(object tree, bool connected, string[] p)
        {
            if (p.Length > 0 && p[0] == ".info") return At(new Dictionary<string, object> { ["connected"] = connected }, p, 1);
            return At(tree, p, 0);
        }

        internal static object With(object node, string[] p, int i, object value)
        {
            if (i == p.Length) return value;
            var map = node as Dictionary<string, object>;
            object child = null;
            if (map != null) map.TryGetValue(p[i], out child);
            object newChild = With(child, p, i + 1, value);
            if (ReferenceEquals(newChild, child) && map != null) return map;
            var copy = map != null ? new Dictionary<string, object>(map) : new Dictionary<string, object>();
            if (newChild == null) copy.Remove(p[i]); else copy[p[i]] = newChild;
            return copy.Count == 0 ? null : copy;
        }

        internal static object Normalize(object v)
        {
            switch (v)
            {
                case null: return null;
                case string s: return s;
                case bool b: return b;
                case char c: return c.ToString();
                case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _: case long _:
                    return Convert.ToInt64(v);
                case ulong ul: return ul <= long.MaxValue ? (object)(long)ul : (double)ul;
                case float _: case double _: case decimal _:
                    double d = Convert.ToDouble(v);
                    if (double.IsNaN(d) || double.IsInfinity(d)) throw new DatabaseException("Invalid number: " + d);
                    return Math.Floor(d) == d && Math.Abs(d) < 9.2e18 ? (object)(long)d : d;
                case IDictionary<string, object> dict:
                    return MapOf(dict.Select(e => new KeyValuePair<string, object>(e.Key, e.Value)));
                case IDictionary dict:
                    return MapOf(dict.Cast<DictionaryEntry>().Select(e => new KeyValuePair<string, object>(Convert.ToString(e.Key), e.Value)));
                case IEnumerable list:
                    return MapOf(list.Cast<object>().Select((x, i) => new KeyValuePair<string, object>(i.ToString(), x)));
                default:
                    throw new DatabaseException("Unsupported value type: " + v.GetType().FullName);
            }
        }

        static object MapOf(IEnumerable<KeyValuePair<string, object>> entries)
        {
            var map = new Dictionary<string, object>();
            foreach (var e in entries)
            {
                if (e.Key == null || !ValidKey(e.Key)) throw new DatabaseException("Invalid key: " + e.Key);
                object child = Normalize(e.Value);
                if (child != null) map[e.Key] = child;
            }
            return map.Count == 0 ? null : map;
        }

        // Maps whose keys are all non-negative integers with max key < 2 * count come back as lists.
        internal static object ToPublic(object node)
        {
            if (!(node is Dictionary<string, object> m)) return node;
            bool arrayLike = true;
            long max = -1;
            foreach (string k in m.Keys)
            {
                if (!ArrayIndex.IsMatch(k) || k.Length > 10 || !long.TryParse(k, out long n)) { arrayLike = false; break; }
                max = Math.Max(max, n);
            }
            if (arrayLike && max < 2L * m.Count)
            {
                var list = new List<object>();
                for (long i = 0; i <= max; i++) list.Add(m.TryGetValue(i.ToString(), out object c) ? ToPublic(c) : null);
                return list;
            }
            var dict = new Dictionary<string, object>();
            foreach (string k in OrderedKeys(m)) dict[k] = ToPublic(m[k]);
            return dict;
        }

        static readonly Regex ArrayIndex = new Regex("^(0|[1-9][0-9]*)$");
        static readonly Regex IntegerKey = new Regex("^-?0*[0-9]{1,10}$");

        // Firebase's key order: keys that read as 32-bit integers first, numerically; then the others.
        internal static List<string> OrderedKeys(Dictionary<string, object> m)
        {
            var keys = m.Keys.ToList();
            keys.Sort(CompareKeys);
            return keys;
        }

        static int? AsInt(string k)
        {
            if (!IntegerKey.IsMatch(k) || !long.TryParse(k, out long n) || n < int.MinValue || n > int.MaxValue) return null;
            return (int)n;
        }

        internal static int CompareKeys(string a, string b)
        {
            if (a == b) return 0;
            int? ia = AsInt(a), ib = AsInt(b);
            if (ia.HasValue && ib.HasValue) return ia.Value != ib.Value ? ia.Value.CompareTo(ib.Value) : a.Length.CompareTo(b.Length);
            if (ia.HasValue) return -1;
            if (ib.HasValue) return 1;
            return string.CompareOrdinal(a, b);
        }

        static bool DeepEquals(object a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a is Dictionary<string, object> ma && b is Dictionary<string, object> mb)
                return ma.Count == mb.Count && ma.All(e => mb.TryGetValue(e.Key, out object x) && DeepEquals(e.Value, x));
            return a != null && a.Equals(b);
        }

        internal static string ToJson(object value)
        {
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream)) WriteJson(w, value);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void WriteJson(Utf8JsonWriter w, object v)
        {
            switch (v)
            {
                case null: w.WriteNullValue(); break;
                case bool b: w.WriteBooleanValue(b); break;
                case long l: w.WriteNumberValue(l); break;
                case double d: w.WriteNumberValue(d); break;
                case string s: w.WriteStringValue(s); break;
                case List<object> list: w.WriteStartArray(); foreach (object x in list) WriteJson(w, x); w.WriteEndArray(); break;
                case Dictionary<string, object> m:
                    w.WriteStartObject();
                    foreach (var e in m) { w.WritePropertyName(e.Key); WriteJson(w, e.Value); }
                    w.WriteEndObject();
                    break;
            }
        }

        // ---- writes and events ----
        internal static FrameTask Write(string[] basePath, IEnumerable<KeyValuePair<string, object>> parts)
        {
            object tree = root;
            try
            {
                foreach (var part in parts)
                {
                    string[] p = basePath.Concat(Split(part.Key)).ToArray();
                    if (!WritablePath(p)) throw InvalidPath(p);
                    tree = With(tree, p, 0, Normalize(part.Value));
                }
            }
            catch (DatabaseException e) { return FrameTask.Later(e); }
            Apply(tree, online);
            return FrameTask.Later(needsServer: true);
        }

        // Makes the new state current and queues a value event for every listener whose value changed.
        internal static void Apply(object newRoot, bool newOnline)
        {
            object oldRoot = root;
            bool oldOnline = online;
            root = newRoot;
            online = newOnline;
            foreach (Listener l in listeners.ToList())
            {
                object before = Read(oldRoot, oldOnline, l.path), after = Read(newRoot, newOnline, l.path);
                if (DeepEquals(before, after)) continue;
                var args = new ValueChangedEventArgs(new DataSnapshot(l.path, after), null);
                FirebaseLoop.Later(() => Fire(l, args));
            }
        }

        internal static void RunOnDisconnect()
        {
            if (onDisconnect.Count == 0) return;
            object tree = root;
            foreach (var op in onDisconnect) tree = With(tree, op.Key, 0, op.Value);
            onDisconnect.Clear();
            Apply(tree, online);
        }

        internal static void AddListener(Query query, EventHandler<ValueChangedEventArgs> handler)
        {
            if (handler == null) return;
            var l = new Listener { path = query.path, key = string.Join("/", query.path), sender = query, handler = handler };
            listeners.Add(l);
            ValueChangedEventArgs args = ReadablePath(l.path)
                ? new ValueChangedEventArgs(new DataSnapshot(l.path, Read(root, online, l.path)), null)
                : new ValueChangedEventArgs(null, new DatabaseError(-1, InvalidPath(l.path).Message));
            FirebaseLoop.Later(() => Fire(l, args));
        }

        internal static void RemoveListener(string[] path, EventHandler<ValueChangedEventArgs> handler)
        {
            string key = string.Join("/", path);
            Listener l = listeners.LastOrDefault(x => x.key == key && x.handler == handler);
            if (l == null) return;
            l.active = false;
            listeners.Remove(l);
        }

        static void Fire(Listener l, ValueChangedEventArgs args)
        {
            if (!l.active) return;
            FirebaseLoop.Guard(() => l.handler(l.sender, args));
        }

        // Firebase push ids: 8 characters of time (ms), 12 random; within one ms the random part counts up.
        internal static string NextPushId()
        {
            FirebaseLoop.Ensure();
            long now = EpochMs + (long)(Time.realtimeSinceStartup * 1000.0);
            bool sameMs = now == lastPushTime;
            lastPushTime = now;
            var id = new char[20];
            for (int i = 7; i >= 0; i--) { id[i] = PushChars[(int)(now % 64)]; now /= 64; }
            if (!sameMs) for (int i = 0; i < 12; i++) lastRandom[i] = random.Next(64);
            else
            {
                int i = 11;
                for (; i >= 0 && lastRandom[i] == 63; i--) lastRandom[i] = 0;
                if (i >= 0) lastRandom[i]++;
            }
            for (int i = 0; i < 12; i++) id[8 + i] = PushChars[lastRandom[i]];
            return new string(id);
        }
    }
}
