// Part of the plain Android stand-in (Mono.Android): Android.OS -- the main looper and its Handler, Bundle,
// Build, Environment (folders under the device's data folder) and StatFs (real free space).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Android.Host;
using Android.Runtime;

namespace Android.OS
{
    public interface IBinder : IJavaObject
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public interface IParcelable : IJavaObject
    {
    }

    /// <summary>The message loop of the thread that drives the device (the main thread).</summary>
    public sealed class Looper : Java.Lang.Object
    {
        sealed class Message
        {
            public long Due;
            public long Seq;
            public Action Action;
            public Handler Owner;
            public object Token;
        }

        readonly object _lock = new object();
        readonly List<Message> _messages = new List<Message>();
        readonly AutoResetEvent _signal = new AutoResetEvent(false);
        readonly System.Diagnostics.Stopwatch _clock = System.Diagnostics.Stopwatch.StartNew();
        long _seq;

        internal Looper()
        {
        }

        /// <summary>The main looper on the main thread, null on any other thread.</summary>
        public static Looper MyLooper()
        {
            var d = Device.Current;
            return d != null && d.IsMainThread ? d.MainLooper : null;
        }

        internal long Now { get { return _clock.ElapsedMilliseconds; } }

        internal void Enqueue(Handler owner, Action action, long delayMillis, object token)
        {
            lock (_lock)
            {
                var m = new Message { Due = Now + Math.Max(0, delayMillis), Seq = _seq++, Action = action, Owner = owner, Token = token };
                int i = _messages.Count;
                while (i > 0 && _messages[i - 1].Due > m.Due)
                    i--;
                _messages.Insert(i, m);
            }
            _signal.Set();
        }

        internal void Remove(Handler owner, object token)
        {
            lock (_lock)
                _messages.RemoveAll(m => m.Owner == owner && (token == null || ReferenceEquals(m.Token, token)));
        }

        /// <summary>The next message that is due, or null.</summary>
        internal Action TakeDue()
        {
            lock (_lock)
            {
                if (_messages.Count == 0 || _messages[0].Due > Now)
                    return null;
                var m = _messages[0];
                _messages.RemoveAt(0);
                return m.Action;
            }
        }

        /// <summary>Milliseconds until the next message is due (0 when one is due, -1 when none waits).</summary>
        internal long NextDueIn()
        {
            lock (_lock)
                return _messages.Count == 0 ? -1 : Math.Max(0, _messages[0].Due - Now);
        }

        internal void Wait(int millis)
        {
            if (millis > 0)
                _signal.WaitOne(millis);
        }

        internal void Clear()
        {
            lock (_lock)
                _messages.Clear();
        }
    }

    public class Handler : Java.Lang.Object
    {
        readonly Looper _looper;

        /// <summary>A handler of the calling thread's looper (only the main thread has one).</summary>
        public Handler()
        {
            _looper = Looper.MyLooper();
            if (_looper == null)
                throw new Java.Lang.RuntimeException("Can't create handler inside thread that has not called Looper.prepare()");
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            _looper.Enqueue(this, action, delayMillis, action);
            return true;
        }

        /// <summary>Removes this handler's pending messages (all of them when token is null).</summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object token)
        {
            _looper.Remove(this, token);
        }
    }

    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Bundle()
        {
        }

        internal object Get(string key)
        {
            object v;
            return key != null && _values.TryGetValue(key, out v) ? v : null;
        }

        internal void Put(string key, object value)
        {
            _values[key] = value;
        }

        T GetOr<T>(string key, T defaultValue)
        {
            object v = Get(key);
            return v is T ? (T)v : defaultValue;
        }

        public bool IsEmpty { get { return _values.Count == 0; } }

        public string GetString(string key) { return Get(key) as string; }
        public int GetInt(string key, int defaultValue) { return GetOr(key, defaultValue); }
        public bool GetBoolean(string key, bool defaultValue) { return GetOr(key, defaultValue); }
        public byte[] GetByteArray(string key) { return Get(key) as byte[]; }
        public void PutStringArrayList(string key, IList<string> value) { Put(key, value == null ? null : new List<string>(value)); }
        public IList<string> GetStringArrayList(string key) { return Get(key) as IList<string>; }
    }

    /// <summary>The fields name the stand-in device.</summary>
    public class Build : Java.Lang.Object
    {
        public static readonly string Manufacturer = "Plain Android stand-in";
        public static readonly string Model = "Plain Android stand-in device";

        public class VERSION : Java.Lang.Object
        {
            public static readonly string Release = "9";
        }
    }

    /// <summary>External storage: the folder "sdcard" under the device's data folder.</summary>
    public class Environment : Java.Lang.Object
    {
        public static readonly string DirectoryPictures = "Pictures";

        public static Java.IO.File ExternalStorageDirectory { get { return new Java.IO.File(Device.Require().ExternalStoragePath); } }

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(Path.Combine(Device.Require().ExternalStoragePath, type ?? string.Empty));
        }
    }

    /// <summary>Real figures of the file system that holds the path.</summary>
    public class StatFs : Java.Lang.Object
    {
        readonly DriveInfo _drive;

        public StatFs(string path)
        {
            _drive = new DriveInfo(Path.GetFullPath(path));
        }

        public long AvailableBytes { get { return _drive.AvailableFreeSpace; } }
    }
}
