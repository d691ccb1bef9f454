// Part of the plain Android stand-in (Mono.Android): Android.OS -- the main looper and its Handler, Bundle,
// Build, Environment (folders under the device's data folder), StatFs (real free space) and Vibrator.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

        public static Looper MainLooper { get { return Device.Current == null ? null : Device.Current.MainLooper; } }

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

        public Handler(Looper looper)
        {
            _looper = looper;
        }

        public Looper Looper { get { return _looper; } }

        public bool Post(Action action)
        {
            _looper.Enqueue(this, action, 0, action);
            return true;
        }

        public bool Post(Java.Lang.IRunnable r)
        {
            _looper.Enqueue(this, r.Run, 0, r);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            _looper.Enqueue(this, action, delayMillis, action);
            return true;
        }

        public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis)
        {
            _looper.Enqueue(this, r.Run, delayMillis, r);
            return true;
        }

        public void RemoveCallbacks(Action action)
        {
            _looper.Remove(this, action);
        }

        public void RemoveCallbacks(Java.Lang.IRunnable r)
        {
            _looper.Remove(this, r);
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

        public Bundle(Bundle b)
        {
            PutAll(b);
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

        public int Size() { return _values.Count; }
        public bool IsEmpty { get { return _values.Count == 0; } }
        public bool ContainsKey(string key) { return _values.ContainsKey(key); }
        public ICollection<string> KeySet() { return _values.Keys.ToList(); }
        public void Remove(string key) { _values.Remove(key); }
        public void Clear() { _values.Clear(); }

        public void PutAll(Bundle bundle)
        {
            if (bundle == null)
                return;
            foreach (var kv in bundle._values)
                _values[kv.Key] = kv.Value;
        }

        public void PutString(string key, string value) { Put(key, value); }
        public string GetString(string key) { return Get(key) as string; }
        public string GetString(string key, string defaultValue) { return (Get(key) as string) ?? defaultValue; }
        public void PutInt(string key, int value) { Put(key, value); }
        public int GetInt(string key) { return GetOr(key, 0); }
        public int GetInt(string key, int defaultValue) { return GetOr(key, defaultValue); }
        public void PutLong(string key, long value) { Put(key, value); }
        public long GetLong(string key) { return GetOr(key, 0L); }
        public long GetLong(string key, long defaultValue) { return GetOr(key, defaultValue); }
        public void PutBoolean(string key, bool value) { Put(key, value); }
        public bool GetBoolean(string key) { return GetOr(key, false); }
        public bool GetBoolean(string key, bool defaultValue) { return GetOr(key, defaultValue); }
        public void PutDouble(string key, double value) { Put(key, value); }
        public double GetDouble(string key) { return GetOr(key, 0d); }
        public void PutFloat(string key, float value) { Put(key, value); }
        public float GetFloat(string key) { return GetOr(key, 0f); }
        public void PutByteArray(string key, byte[] value) { Put(key, value); }
        public byte[] GetByteArray(string key) { return Get(key) as byte[]; }
        public void PutStringArray(string key, string[] value) { Put(key, value); }
        public string[] GetStringArray(string key) { return Get(key) as string[]; }
        public void PutStringArrayList(string key, IList<string> value) { Put(key, value == null ? null : new List<string>(value)); }
        public IList<string> GetStringArrayList(string key) { return Get(key) as IList<string>; }
        public void PutParcelable(string key, IParcelable value) { Put(key, value); }
        public Java.Lang.Object GetParcelable(string key) { return Get(key) as Java.Lang.Object; }
        public void PutSerializable(string key, Java.IO.ISerializable value) { Put(key, value); }
        public Java.IO.ISerializable GetSerializable(string key) { return Get(key) as Java.IO.ISerializable; }
        public void PutBundle(string key, Bundle value) { Put(key, value); }
        public Bundle GetBundle(string key) { return Get(key) as Bundle; }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28
    }

    /// <summary>The fields name the stand-in device.</summary>
    public class Build : Java.Lang.Object
    {
        public static readonly string Brand = "PlainAndroid";
        public static readonly string Manufacturer = "Plain Android stand-in";
        public static readonly string Model = "Plain Android stand-in device";
        public static readonly string Device = "plain_standin";
        public static readonly string Product = "plain_standin";
        public static readonly string Board = "plain";
        public static readonly string Hardware = "standin";
        public static readonly string Id = "STANDIN";
        public static readonly string Display = "plain-android-standin";
        public static readonly string Serial = "unknown";

        public class VERSION : Java.Lang.Object
        {
            public static readonly string Release = "9";
            public static readonly BuildVersionCodes SdkInt = BuildVersionCodes.P;
            public static readonly string Sdk = "28";
            public static readonly string Codename = "REL";
            public static readonly string Incremental = "standin";
        }
    }

    /// <summary>External storage: the folder "sdcard" under the device's data folder.</summary>
    public class Environment : Java.Lang.Object
    {
        public const string MediaMounted = "mounted";
        public static readonly string DirectoryPictures = "Pictures";
        public static readonly string DirectoryDcim = "DCIM";
        public static readonly string DirectoryDownloads = "Download";
        public static readonly string DirectoryDocuments = "Documents";
        public static readonly string DirectoryMovies = "Movies";
        public static readonly string DirectoryMusic = "Music";

        public static Java.IO.File ExternalStorageDirectory { get { return new Java.IO.File(Device.Require().ExternalStoragePath); } }

        public static Java.IO.File DataDirectory { get { return new Java.IO.File(Path.Combine(Device.Require().DataFolder, "data")); } }

        public static string ExternalStorageState { get { return MediaMounted; } }

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            return new Java.IO.File(Path.Combine(Device.Require().ExternalStoragePath, type ?? string.Empty));
        }
    }

    /// <summary>Real figures of the file system that holds the path.</summary>
    public class StatFs : Java.Lang.Object
    {
        const long Block = 4096;
        readonly DriveInfo _drive;

        public StatFs(string path)
        {
            _drive = new DriveInfo(Path.GetFullPath(path));
        }

        public long BlockSizeLong { get { return Block; } }
        public int BlockSize { get { return (int)Block; } }
        public long AvailableBytes { get { return _drive.AvailableFreeSpace; } }
        public long FreeBytes { get { return _drive.TotalFreeSpace; } }
        public long TotalBytes { get { return _drive.TotalSize; } }
        public long AvailableBlocksLong { get { return AvailableBytes / Block; } }
        public int AvailableBlocks { get { return (int)Math.Min(int.MaxValue, AvailableBlocksLong); } }
        public long FreeBlocksLong { get { return FreeBytes / Block; } }
        public int FreeBlocks { get { return (int)Math.Min(int.MaxValue, FreeBlocksLong); } }
        public long BlockCountLong { get { return TotalBytes / Block; } }
        public int BlockCount { get { return (int)Math.Min(int.MaxValue, BlockCountLong); } }
    }

    /// <summary>Records what it is asked to do (Device.Vibrations).</summary>
    public class Vibrator : Java.Lang.Object
    {
        internal Vibrator()
        {
        }

        public bool HasVibrator { get { return true; } }

        public void Vibrate(long milliseconds)
        {
            Device.Require().Record(Device.Require().VibrationList, milliseconds);
        }

        public void Vibrate(long[] pattern, int repeat)
        {
            Device.Require().Record(Device.Require().VibrationList, pattern.Sum());
        }

        public void Cancel()
        {
        }
    }
}
