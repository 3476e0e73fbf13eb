// Stand-in for Firebase (not the real service): the realtime database serves the JSON file named by
// GAME_DATABASE_FILE (default stubs/database.json) for every database URL; analytics events are
// printed; push messages are those the start queues.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Firebase
{
    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
        internal string databaseUrl;
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        /// <summary>Every URL is served from the same file here.</summary>
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url) => app.databaseUrl = url;
    }
}

namespace Firebase.Extensions
{
    public static class MainThreadTasks
    {
        /// <summary>Runs the continuation on the engine stand-in's main loop, in a later frame.</summary>
        public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation) =>
            task.ContinueWith(continuation, Engine.MainLoop);
    }
}

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        static readonly FirebaseDatabase instance = new FirebaseDatabase();
        static readonly List<(string path, EventHandler<ValueChangedEventArgs> handler)> listeners = new List<(string, EventHandler<ValueChangedEventArgs>)>();
        static DateTime lastWrite;

        static FirebaseDatabase()
        {
            Engine.FrameStarted += Poll;
            Engine.Resetting += () => listeners.Clear();
        }

        public static FirebaseDatabase DefaultInstance => instance;
        /// <summary>
        /// Every URL gets the one shared instance, unlike Firebase, where each database URL has its
        /// own instance.
        /// </summary>
        public static FirebaseDatabase GetInstance(string url) => instance;
        public DatabaseReference RootReference => GetReference(string.Empty);
        public DatabaseReference GetReference(string path) => new DatabaseReference(path);

        static string FilePath
        {
            get
            {
                string file = Environment.GetEnvironmentVariable("GAME_DATABASE_FILE");
                return string.IsNullOrEmpty(file) ? Path.Combine("stubs", "database.json") : file;
            }
        }

        internal static DataSnapshot Read(string path) => new DataSnapshot(path, Walk(JToken.Parse(File.ReadAllText(FilePath)), path));

        /// <summary>Follows "a/b/0" through objects and array indexes; null where nothing is.</summary>
        internal static JToken Walk(JToken token, string path)
        {
            foreach (string key in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
                token = token is JObject o ? o[key]
                    : token is JArray a && int.TryParse(key, out int i) && i >= 0 && i < a.Count ? a[i] : null;
            return token;
        }

        internal static void Listen(string path, EventHandler<ValueChangedEventArgs> handler)
        {
            if (listeners.Count == 0) lastWrite = File.GetLastWriteTimeUtc(FilePath);
            listeners.Add((path, handler));
            Task.Factory.StartNew(() => Deliver(path, handler), CancellationToken.None, TaskCreationOptions.None, Engine.MainLoop);
        }

        internal static void Unlisten(string path, EventHandler<ValueChangedEventArgs> handler) => listeners.Remove((path, handler));

        /// <summary>When the file changes, every listener gets its path's new value.</summary>
        static void Poll()
        {
            if (listeners.Count == 0 || File.GetLastWriteTimeUtc(FilePath) == lastWrite) return;
            lastWrite = File.GetLastWriteTimeUtc(FilePath);
            // Every listener is called whenever the file changes, even when its own path's value
            // is the same. Firebase fires ValueChanged only when the data at that location
            // changes.
            foreach (var (path, handler) in listeners.ToList()) Deliver(path, handler);
        }

        static void Deliver(string path, EventHandler<ValueChangedEventArgs> handler)
        {
            ValueChangedEventArgs args;
            try { args = new ValueChangedEventArgs { Snapshot = Read(path) }; }
            catch (Exception e) { args = new ValueChangedEventArgs { DatabaseError = new DatabaseError { Message = e.Message } }; }
            handler(instance, args);
        }
    }

    public class DatabaseReference
    {
        readonly string path;
        internal DatabaseReference(string path) { this.path = path; }

        /// <summary>Faults when the file cannot be read or parsed.</summary>
        public Task<DataSnapshot> GetValueAsync()
        {
            // The task is already complete when it is returned, whereas Firebase completes
            // GetValueAsync asynchronously.
            try { return Task.FromResult(FirebaseDatabase.Read(path)); }
            catch (Exception e) { return Task.FromException<DataSnapshot>(e); }
        }

        /// <summary>A new handler gets the current value in a later frame, then every change.</summary>
        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add => FirebaseDatabase.Listen(path, value);
            remove => FirebaseDatabase.Unlisten(path, value);
        }
    }

    public class ValueChangedEventArgs : EventArgs
    {
        public DataSnapshot Snapshot { get; internal set; }
        public DatabaseError DatabaseError { get; internal set; }
    }

    public class DatabaseError
    {
        public string Message { get; internal set; }
    }

    /// <summary>The value at a path; a JSON null counts as nothing stored.</summary>
    public class DataSnapshot
    {
        readonly JToken token;

        internal DataSnapshot(string path, JToken token)
        {
            Key = path.Split('/', StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
            this.token = token == null || token.Type == JTokenType.Null ? null : token;
        }

        public string Key { get; }
        public object Value => Plain(token);
        public long ChildrenCount => Children.LongCount();
        public bool HasChild(string path) => Child(path).token != null;

        public DataSnapshot Child(string path) =>
            new DataSnapshot(path, FirebaseDatabase.Walk(token, path));

        public IEnumerable<DataSnapshot> Children =>
            token is JObject o ? o.Properties().Select(p => new DataSnapshot(p.Name, p.Value))
            : token is JArray a ? a.Select((t, i) => new DataSnapshot(i.ToString(), t))
            : Enumerable.Empty<DataSnapshot>();

        public string GetRawJsonValue() => token?.ToString(Newtonsoft.Json.Formatting.None);

        static object Plain(JToken t) =>
            t is JValue v ? v.Value
            : t is JObject o ? o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value))
            : t is JArray a ? a.Select(Plain).ToList()
            : (object)null;
    }
}

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        /// <summary>
        /// This only writes a log line and sends no event, unlike Firebase Analytics, which uploads
        /// the events it logs.
        /// </summary>
        public static void LogEvent(string name, string parameterName, string parameterValue) =>
            Debug.Log("Analytics event " + name + ": " + parameterName + " = " + parameterValue);
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessage
    {
        public IDictionary<string, string> Data { get; internal set; }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; internal set; }
    }

    /// <summary>Delivers the queued push messages on the main loop, in a later frame; a message
    /// queued before anyone listens waits for the first listener.</summary>
    public static class FirebaseMessaging
    {
        static readonly List<EventHandler<MessageReceivedEventArgs>> handlers = new List<EventHandler<MessageReceivedEventArgs>>();
        static readonly Queue<FirebaseMessage> waiting = new Queue<FirebaseMessage>();

        static FirebaseMessaging()
        {
            Engine.FrameStarted += Deliver;
            Engine.Resetting += () => { handlers.Clear(); waiting.Clear(); };
        }

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived
        {
            add => handlers.Add(value);
            remove => handlers.Remove(value);
        }

        /// <summary>A push message arrives (the start's notify command).</summary>
        public static void Queue(IDictionary<string, string> data) => waiting.Enqueue(new FirebaseMessage { Data = data });

        static void Deliver()
        {
            while (handlers.Count > 0 && waiting.Count > 0)
            {
                var args = new MessageReceivedEventArgs { Message = waiting.Dequeue() };
                foreach (var handler in handlers.ToList()) handler(null, args);
            }
        }
    }
}
