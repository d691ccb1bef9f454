// Part of the plain Android stand-in (Mono.Android): Android.Content (Context, Intent, SharedPreferences saved under
// the device's data folder, dialog click types), Android.Content.PM (package info from the app's manifest, the
// activity attribute enums) and Android.Content.Res (Resources reading the app's Resources folder, Configuration).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string NotificationService = "notification";
        public const string WindowService = "window";

        protected Context()
        {
        }

        protected Context(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public virtual Context ApplicationContext { get { return Device.Require().Application; } }

        public Resources Resources { get { return Resources.For(Device.Require()); } }

        public string PackageName { get { return Device.Require().PackageName; } }

        public PackageManager PackageManager { get { return new PackageManager(); } }

        public ApplicationInfo ApplicationInfo { get { return new ApplicationInfo(Device.Require()); } }

        public string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            return Device.Require().SystemService(name);
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            return SharedPreferences.Open(Device.Require(), name);
        }

        /// <summary>data/&lt;package&gt;/files under the device's data folder.</summary>
        public Java.IO.File FilesDir { get { return Dir("files"); } }

        static Java.IO.File Dir(string name)
        {
            var path = Path.Combine(Device.Require().AppDataPath, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        /// <summary>sdcard/Android/data/&lt;package&gt;/files[/type] under the device's data folder.</summary>
        public Java.IO.File GetExternalFilesDir(string type)
        {
            var d = Device.Require();
            var path = Path.Combine(d.ExternalStoragePath, "Android", "data", d.PackageName, "files");
            if (!string.IsNullOrEmpty(type))
                path = Path.Combine(path, type);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public Permission CheckSelfPermission(string permission)
        {
            return Device.Require().GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
        }

        public virtual void StartActivity(Intent intent)
        {
            Device.Require().StartFrom(this as Android.App.Activity, intent, -1);
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }
    }

    /// <summary>The base context of the application and of each activity.</summary>
    internal sealed class ContextImpl : Context
    {
    }

    public class ContextWrapper : Context
    {
        Context _base;

        public ContextWrapper(Context @base)
        {
            _base = @base;
        }

        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Context BaseContext { get { return _base; } }

        protected virtual void AttachBaseContext(Context @base)
        {
            _base = @base;
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        None = 0,
        ClearTop = 0x04000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000,
        NoHistory = 0x40000000
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraTitle = "android.intent.extra.TITLE";
        public const string ExtraIntent = "android.intent.extra.INTENT";

        readonly Bundle _extras = new Bundle();
        readonly List<string> _categories = new List<string>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>
        /// The context is ignored here and in the Java.Lang.Class overload, and only the class is
        /// kept, whereas Android also takes the component's package name from that context.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            SetComponentType(type);
        }

        public Intent(Context packageContext, Java.Lang.Class cls)
        {
            SetComponentType(cls.Type);
        }

        string _className;
        Type _componentType;

        /// <summary>The activity class the intent names (null for an implicit intent).</summary>
        internal Type ComponentType
        {
            get
            {
                if (_componentType == null && _className != null)
                    _componentType = FindActivityClass(_className);
                return _componentType;
            }
        }

        internal string ClassName { get { return _componentType != null ? Java.Lang.Class.JavaName(_componentType) : _className; } }

        internal void SetComponentType(Type type)
        {
            _componentType = type;
            _className = null;
        }

        /// <summary>The activity class of that Java name among the loaded assemblies, or null.</summary>
        static Type FindActivityClass(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                var found = types.FirstOrDefault(t => typeof(Android.App.Activity).IsAssignableFrom(t) && Java.Lang.Class.JavaName(t) == className);
                if (found != null)
                    return found;
            }
            return null;
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; set; }

        public Intent SetType(string type) { Type = type; Data = null; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { _categories.Add(category); return this; }
        /// <summary>
        /// The context is ignored and only the class name is stored, whereas Android builds the
        /// component from the context's package name and this class name.
        /// </summary>
        public Intent SetClassName(Context packageContext, string className) { _componentType = null; _className = className; return this; }

        public Intent PutExtra(string name, string value) { _extras.Put(name, value); return this; }
        public Intent PutExtra(string name, int value) { _extras.Put(name, value); return this; }
        public Intent PutExtra(string name, bool value) { _extras.Put(name, value); return this; }
        public Intent PutExtra(string name, byte[] value) { _extras.Put(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { _extras.Put(name, value); return this; }
        public Intent PutExtra(string name, IParcelable value) { _extras.Put(name, value); return this; }
        public Intent PutExtra(string name, Java.IO.ISerializable value) { _extras.Put(name, value); return this; }
        public Intent PutStringArrayListExtra(string name, IList<string> value) { _extras.PutStringArrayList(name, value); return this; }

        public string GetStringExtra(string name) { return _extras.GetString(name); }
        public int GetIntExtra(string name, int defaultValue) { return _extras.GetInt(name, defaultValue); }
        public bool GetBooleanExtra(string name, bool defaultValue) { return _extras.GetBoolean(name, defaultValue); }
        public byte[] GetByteArrayExtra(string name) { return _extras.GetByteArray(name); }
        public IList<string> GetStringArrayListExtra(string name) { return _extras.GetStringArrayList(name); }
        public Java.Lang.Object GetParcelableExtra(string name) { return _extras.Get(name) as Java.Lang.Object; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            if (title != null)
                chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }

        public override string ToString()
        {
            // Flags and categories are left out of the text, and cmp= shows the class name alone,
            // where Android's Intent.toString also prints flg=0x..., cat=[...] and a package/class
            // component.
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (Data != null) parts.Add("dat=" + Data);
            if (Type != null) parts.Add("typ=" + Type);
            if (ClassName != null) parts.Add("cmp=" + ClassName);
            if (!_extras.IsEmpty) parts.Add("(has extras)");
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    public class ActivityNotFoundException : Android.Util.AndroidRuntimeException
    {
        public ActivityNotFoundException(string message)
            : base(message)
        {
        }
    }

    public interface IDialogInterface : IJavaObject
    {
    }

    public enum DialogButtonType
    {
        Positive = -1
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; private set; }
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        bool Commit();
    }

    public interface ISharedPreferences : IJavaObject
    {
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
    }

    /// <summary>A preferences file: data/&lt;package&gt;/shared_prefs/&lt;name&gt;.xml, in Android's format.</summary>
    internal sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        readonly string _file;
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        SharedPreferences(string file)
        {
            _file = file;
            if (File.Exists(file))
                Load();
        }

        internal static ISharedPreferences Open(Device device, string name)
        {
            lock (device.Preferences)
            {
                SharedPreferences p;
                if (!device.Preferences.TryGetValue(name, out p))
                {
                    p = new SharedPreferences(Path.Combine(device.AppDataPath, "shared_prefs", name + ".xml"));
                    device.Preferences[name] = p;
                }
                return p;
            }
        }

        void Load()
        {
            foreach (var el in XDocument.Load(_file).Root.Elements())
            {
                string key = (string)el.Attribute("name");
                string v = (string)el.Attribute("value");
                switch (el.Name.LocalName)
                {
                    case "string": _values[key] = el.Value; break;
                    case "int": _values[key] = int.Parse(v, CultureInfo.InvariantCulture); break;
                    case "long": _values[key] = long.Parse(v, CultureInfo.InvariantCulture); break;
                    case "float": _values[key] = float.Parse(v, CultureInfo.InvariantCulture); break;
                    case "boolean": _values[key] = v == "true"; break;
                    case "set": _values[key] = new HashSet<string>(el.Elements("string").Select(s => s.Value)); break;
                }
            }
        }

        void Save()
        {
            var root = new XElement("map");
            foreach (var kv in _values.OrderBy(k => k.Key, StringComparer.Ordinal))
            {
                var v = kv.Value;
                var name = new XAttribute("name", kv.Key);
                XElement el;
                if (v is string) el = new XElement("string", name, v);
                else if (v is int) el = new XElement("int", name, new XAttribute("value", ((int)v).ToString(CultureInfo.InvariantCulture)));
                else if (v is long) el = new XElement("long", name, new XAttribute("value", ((long)v).ToString(CultureInfo.InvariantCulture)));
                else if (v is float) el = new XElement("float", name, new XAttribute("value", ((float)v).ToString(CultureInfo.InvariantCulture)));
                else if (v is bool) el = new XElement("boolean", name, new XAttribute("value", (bool)v ? "true" : "false"));
                else el = new XElement("set", name, ((ICollection<string>)v).Select(s => new XElement("string", s)));
                root.Add(el);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            var tmp = _file + ".tmp";
            new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root).Save(tmp);
            File.Move(tmp, _file, true);
        }

        T Get<T>(string key, T defValue)
        {
            lock (_values)
            {
                object v;
                if (!_values.TryGetValue(key, out v))
                    return defValue;
                // A stored value of another type throws .NET's InvalidCastException here, whereas
                // Mono.Android surfaces Java's ClassCastException.
                if (!(v is T))
                    throw new InvalidCastException(v.GetType().Name + " cannot be cast to " + typeof(T).Name + " (preference '" + key + "')");
                return (T)v;
            }
        }

        public string GetString(string key, string defValue) { return Get(key, defValue); }

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences _prefs;
            readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
            readonly object _removed = new object();
            bool _clear;

            public Editor(SharedPreferences prefs)
            {
                _prefs = prefs;
            }

            ISharedPreferencesEditor Put(string key, object value) { lock (_changes) _changes[key] = value ?? _removed; return this; }
            public ISharedPreferencesEditor PutString(string key, string value) { return Put(key, value); }

            /// <summary>
            /// This returns true or throws, because an error while writing the file propagates out
            /// of Save, whereas Android's commit returns false when the write fails.
            /// </summary>
            public bool Commit()
            {
                lock (_prefs._values)
                {
                    if (_clear)
                        _prefs._values.Clear();
                    lock (_changes)
                    {
                        foreach (var kv in _changes)
                        {
                            if (kv.Value == _removed)
                                _prefs._values.Remove(kv.Key);
                            else
                                _prefs._values[kv.Key] = kv.Value;
                        }
                    }
                    _prefs.Save();
                }
                return true;
            }
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 0x0010,
        KeyboardHidden = 0x0020,
        Navigation = 0x0040,
        Orientation = 0x0080,
        ScreenSize = 0x0400
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }

    public enum LaunchMode
    {
        SingleTop = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        internal ApplicationInfo(Device device)
        {
            PackageName = device.PackageName;
        }

        public string PackageName { get; private set; }
    }

    /// <summary>Knows the one installed package: the app, from its Properties/AndroidManifest.xml.</summary>
    public class PackageManager : Java.Lang.Object
    {
        internal PackageManager()
        {
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var res = Device.Require().Res;
            // Any name other than the app's own throws NameNotFoundException, whereas Android also
            // finds the other packages installed on the device.
            if (packageName != res.PackageName)
                throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = res.PackageName, VersionName = res.VersionName, VersionCode = res.VersionCode };
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name)
                : base(name)
            {
            }
        }
    }
}

namespace Android.Content.Res
{
    public enum Orientation
    {
        Portrait = 1,
        Landscape = 2
    }

    public class Configuration : Java.Lang.Object
    {
        /// <summary>
        /// Starts as Portrait and changes only when something sets it, whereas on Android the
        /// configuration follows the device's actual orientation.
        /// </summary>
        public Orientation Orientation { get; set; } = Orientation.Portrait;
    }

    public class ColorStateList : Java.Lang.Object
    {
    }

    /// <summary>The app's resources: strings from Resources/values, the device's configuration and metrics.</summary>
    public class Resources : Java.Lang.Object
    {
        readonly Device _device;

        Resources(Device device)
        {
            _device = device;
        }

        internal static Resources For(Device device)
        {
            return device.ResourcesObject ?? (device.ResourcesObject = new Resources(device));
        }

        public Configuration Configuration { get; } = new Configuration();

        public string GetString(int id)
        {
            return _device.Res.GetString(id);
        }

        /// <summary>Java-style format: %s, %d and %1$s ... take the arguments.</summary>
        public string GetString(int id, params Java.Lang.Object[] formatArgs)
        {
            int next = 0;
            // Only %s, %d and their n$ positional forms are replaced; other specifiers such as %%
            // or %.2f stay as written, and a missing argument becomes the text null. Java's
            // String.format handles every specifier and throws for a missing argument.
            return Regex.Replace(GetString(id), @"%(?:(\d+)\$)?[sd]", m =>
            {
                int i = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                return i < formatArgs.Length && formatArgs[i] != null ? formatArgs[i].ToString() : "null";
            });
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string name)
                : base(name)
            {
            }
        }
    }
}
