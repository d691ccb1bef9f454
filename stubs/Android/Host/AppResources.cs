// Part of the plain Android stand-in (Mono.Android): the app's resources as the device reads them -- ids from the
// app's generated Resource class (by reflection), Resources/layout/*.xml built into views, Resources/menu/*.xml,
// Resources/values/*.xml strings, Resources/drawable/* files and Properties/AndroidManifest.xml; plus the few
// framework layouts (Android.Resource.Layout) the app names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    internal sealed class AppResources
    {
        internal const string AndroidNs = "http://schemas.android.com/apk/res/android";
        const string FrameworkPackage = "android";

        readonly string _resFolder;
        readonly Dictionary<int, Tuple<string, string, string>> _byId = new Dictionary<int, Tuple<string, string, string>>();
        readonly Dictionary<string, int> _byName = new Dictionary<string, int>();
        readonly Dictionary<string, string> _strings = new Dictionary<string, string>();
        readonly Dictionary<string, XDocument> _xml = new Dictionary<string, XDocument>();
        readonly Assembly _app;
        /// <summary>
        /// Id names that the Resource class lacks get numbers counted up from here, in the order
        /// they are first asked for. Android instead gives every id its number when the app is
        /// built.
        /// </summary>
        int _nextGeneratedId = 0x7f200000;

        public AppResources(Assembly app, string appFolder)
        {
            _app = app;
            _resFolder = Path.Combine(appFolder, "Resources");
            var resourceClass = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedTypes().Any());
            if (resourceClass != null)
                AddIds(resourceClass, app.GetName().Name);
            AddIds(typeof(Android.Resource), FrameworkPackage);
            LoadStrings();
            LoadManifest(Path.Combine(appFolder, "Properties", "AndroidManifest.xml"));
        }

        public string PackageName { get; private set; }
        public string VersionName { get; private set; }
        public int VersionCode { get; private set; }
        public string ApplicationLabel { get; private set; }

        static string Key(string package, string kind, string name)
        {
            return package + ":" + kind + "/" + name;
        }

        void AddIds(Type resourceClass, string package)
        {
            string owner = package == FrameworkPackage ? FrameworkPackage : "";
            foreach (var nested in resourceClass.GetNestedTypes())
            {
                string kind = nested.Name.ToLowerInvariant();
                foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    int id = (int)(f.IsLiteral ? f.GetRawConstantValue() : f.GetValue(null));
                    string name = package == FrameworkPackage ? f.Name.ToLowerInvariant() : f.Name;
                    _byName[Key(owner, kind, name)] = id;
                    if (!_byId.ContainsKey(id))
                        _byId[id] = Tuple.Create(owner, kind, name);
                }
            }
        }

        /// <summary>The id of an app resource (kind "id", "layout", "string" ...); an id name the Resource class lacks gets a new id.</summary>
        public int IdOf(string kind, string name, bool framework = false)
        {
            string key = Key(framework ? FrameworkPackage : "", kind, name);
            int id;
            lock (_byName)
            {
                if (_byName.TryGetValue(key, out id))
                    return id;
                if (kind != "id")
                    throw new Resources.NotFoundException("No resource " + kind + "/" + name);
                id = _nextGeneratedId++;
                _byName[key] = id;
                _byId[id] = Tuple.Create(framework ? FrameworkPackage : "", kind, name);
                return id;
            }
        }

        public string NameOf(int id)
        {
            Tuple<string, string, string> t;
            lock (_byName)
                return _byId.TryGetValue(id, out t) ? t.Item3 : null;
        }

        Tuple<string, string, string> Entry(int id, string kind)
        {
            Tuple<string, string, string> t;
            lock (_byName)
            {
                if (!_byId.TryGetValue(id, out t) || t.Item2 != kind)
                    throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
            }
            return t;
        }

        // ---- strings ----

        void LoadStrings()
        {
            // Only the plain values folder is read. Qualified folders such as values-fr are
            // skipped, whereas Android picks among them by the device's configuration.
            var dir = Path.Combine(_resFolder, "values");
            if (!Directory.Exists(dir))
                return;
            foreach (var file in Directory.GetFiles(dir, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
            {
                foreach (var el in XDocument.Load(file).Root.Elements("string"))
                    _strings[(string)el.Attribute("name")] = Unescape(el.Value);
            }
        }

        /// <summary>Android's reading of a string value: quotes keep whitespace, otherwise runs collapse; backslash escapes.</summary>
        static string Unescape(string raw)
        {
            string s = raw.Trim();
            bool quoted = s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"';
            if (quoted)
                s = s.Substring(1, s.Length - 2);
            else
                s = Regex.Replace(s, @"\s+", " ");
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 'n' ? '\n' : n == 't' ? '\t' : n);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        public string GetString(int id)
        {
            var t = Entry(id, "string");
            string s;
            if (!_strings.TryGetValue(t.Item3, out s))
                throw new Resources.NotFoundException("String resource ID #0x" + id.ToString("x") + " (" + t.Item3 + ") is not in Resources/values");
            return s;
        }

        /// <summary>An attribute value: "@string/name" read from the strings, anything else as written.</summary>
        public string Text(string value)
        {
            if (value == null)
                return null;
            // An @android:string/ reference is looked up among the app's own strings, not among
            // Android's framework strings.
            if (value.StartsWith("@string/") || value.StartsWith("@android:string/"))
            {
                string name = value.Substring(value.IndexOf('/') + 1);
                string s;
                if (!_strings.TryGetValue(name, out s))
                    throw new Resources.NotFoundException("No string resource '" + name + "'");
                return s;
            }
            if (value.StartsWith("\\@") || value.StartsWith("\\?"))
                return value.Substring(1);
            return value;
        }

        /// <summary>"@+id/x", "@id/x", "@android:id/x", "@drawable/x" ... to the resource id.</summary>
        public int Ref(string value)
        {
            var m = Regex.Match(value ?? string.Empty, @"^@\+?(android:)?([a-z]+)/(.+)$");
            if (!m.Success)
                throw new InflateException("Not a resource reference: " + value);
            return IdOf(m.Groups[2].Value, m.Groups[3].Value, m.Groups[1].Success);
        }

        // ---- files ----

        XDocument LoadXml(string kind, string name)
        {
            string key = kind + "/" + name;
            lock (_xml)
            {
                XDocument doc;
                if (_xml.TryGetValue(key, out doc))
                    return doc;
                // Only the unqualified folder is searched (layout, not layout-land), unlike
                // Android, which chooses the folder by configuration.
                var dir = Path.Combine(_resFolder, kind);
                var file = Directory.Exists(dir)
                    ? Directory.GetFiles(dir, "*.xml").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                    : null;
                if (file == null)
                    throw new Resources.NotFoundException("No file Resources/" + kind + "/" + name + ".xml");
                doc = XDocument.Load(file, LoadOptions.SetLineInfo);
                _xml[key] = doc;
                return doc;
            }
        }

        /// <summary>The file of a drawable resource, or null (framework drawables have none).</summary>
        public string DrawableFile(int id)
        {
            Tuple<string, string, string> t;
            lock (_byName)
            {
                if (!_byId.TryGetValue(id, out t) || t.Item1 == FrameworkPackage)
                    return null;
            }
            if (!Directory.Exists(_resFolder))
                return null;
            // Every drawable* folder is searched and the first name match wins whatever its
            // density, whereas Android picks the folder that fits the screen.
            return Directory.GetDirectories(_resFolder, "drawable*")
                .SelectMany(d => Directory.GetFiles(d))
                .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), t.Item3, StringComparison.OrdinalIgnoreCase));
        }

        void LoadManifest(string file)
        {
            PackageName = _app.GetName().Name.ToLowerInvariant();
            if (!File.Exists(file))
                return;
            var root = XDocument.Load(file).Root;
            XNamespace a = AndroidNs;
            PackageName = (string)root.Attribute("package") ?? PackageName;
            VersionName = (string)root.Attribute(a + "versionName");
            int code;
            if (int.TryParse((string)root.Attribute(a + "versionCode"), out code))
                VersionCode = code;
            var application = root.Element("application");
            if (application != null && application.Attribute(a + "label") != null)
                ApplicationLabel = Text((string)application.Attribute(a + "label"));
        }

        /// <summary>The label an activity's title starts as: its [Activity] Label, else the application's label.</summary>
        public string ActivityLabel(Type activityType, Type applicationType)
        {
            var attr = activityType.GetCustomAttribute<Android.App.ActivityAttribute>(false);
            if (attr != null && attr.Label != null)
                return Text(attr.Label);
            var appAttr = applicationType == null ? null : applicationType.GetCustomAttribute<Android.App.ApplicationAttribute>(false);
            if (appAttr != null && appAttr.Label != null)
                return Text(appAttr.Label);
            return ApplicationLabel ?? PackageName;
        }

        // ---- layouts ----

        public View Inflate(int layoutId, Context context, ViewGroup root, bool attachToRoot)
        {
            var t = Entry(layoutId, "layout");
            View view;
            if (t.Item1 == FrameworkPackage)
            {
                view = FrameworkLayout(t.Item3, context);
            }
            else
            {
                var el = LoadXml("layout", t.Item3).Root;
                if (el.Name.LocalName == "merge")
                {
                    if (root == null || !attachToRoot)
                        throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                    InflateChildren(el, root, context);
                    return root;
                }
                view = CreateView(el, context);
                InflateChildren(el, view, context);
            }
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        View FrameworkLayout(string name, Context context)
        {
            // Every framework layout becomes one TextView with id Text1, whatever its name. On
            // Android that fits simple_list_item_1, while simple_list_item_2, for one, holds two
            // text views.
            var text = new TextView(context);
            text.Id = Android.Resource.Id.Text1;
            return text;
        }

        void InflateChildren(XElement parent, View view, Context context)
        {
            foreach (var el in parent.Elements())
            {
                string name = el.Name.LocalName;
                // requestFocus and tag elements are skipped here, whereas Android's inflater gives
                // the view focus or sets its tag.
                if (name == "requestFocus" || name == "tag")
                    continue;
                var group = view as ViewGroup;
                if (group == null)
                    throw new InflateException(Where(el) + ": " + view.GetType().Name + " cannot hold child views");
                if (name == "include")
                {
                    var included = Inflate(Ref((string)el.Attribute("layout")), context, null, false);
                    var idAttr = el.Attribute(XName.Get("id", AndroidNs));
                    // Only the include's id is carried over; Android also lets an include's
                    // layout_ attributes override the included root's layout parameters.
                    if (idAttr != null)
                        included.Id = Ref(idAttr.Value);
                    group.AddView(included);
                    continue;
                }
                var child = CreateView(el, context);
                InflateChildren(el, child, context);
                group.AddView(child);
            }
        }

        static string Where(XElement el)
        {
            var li = (System.Xml.IXmlLineInfo)el;
            return "Binary XML file line #" + li.LineNumber;
        }

        View CreateView(XElement el, Context context)
        {
            string name = el.Name.LocalName;
            if (name == "view")
                name = (string)el.Attribute("class");
            var type = ViewType(name);
            if (type == null)
                throw new InflateException(Where(el) + ": Error inflating class " + name);
            var attrs = new LayoutAttributes(el, this);
            View view;
            var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            if (withAttrs != null)
                view = (View)withAttrs.Invoke(new object[] { context, attrs });
            else
                view = (View)Activator.CreateInstance(type, context);
            view.ApplyAttributes(attrs);
            return view;
        }

        static readonly string[] ShortNamePrefixes = { "Android.Widget.", "Android.Views.", "Android.Webkit." };

        readonly Dictionary<string, Type> _viewTypes = new Dictionary<string, Type>();

        Type ViewType(string name)
        {
            lock (_viewTypes)
            {
                Type t;
                if (!_viewTypes.TryGetValue(name, out t))
                    _viewTypes[name] = t = FindViewType(name);
                return t;
            }
        }

        Type FindViewType(string name)
        {
            if (!name.Contains('.'))
            {
                // Short names are tried in Android.Widget, then Android.Views, then
                // Android.Webkit. Android's inflater also tries the android.app package.
                foreach (var p in ShortNamePrefixes)
                {
                    var t = typeof(View).Assembly.GetType(p + name);
                    if (t != null && typeof(View).IsAssignableFrom(t))
                        return t;
                }
                return null;
            }
            foreach (var asm in new[] { typeof(View).Assembly, _app }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Distinct())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                var t = types.FirstOrDefault(x => string.Equals(x.FullName, name, StringComparison.OrdinalIgnoreCase) && typeof(View).IsAssignableFrom(x));
                if (t != null)
                    return t;
            }
            return null;
        }

        // ---- menus ----

        public void InflateMenu(int menuId, MenuImpl menu)
        {
            var t = Entry(menuId, "menu");
            AddMenuItems(LoadXml("menu", t.Item3).Root, menu, 0);
        }

        void AddMenuItems(XElement parent, MenuImpl menu, int groupId)
        {
            XNamespace a = AndroidNs;
            foreach (var el in parent.Elements())
            {
                if (el.Name.LocalName == "group")
                {
                    var gid = el.Attribute(a + "id");
                    AddMenuItems(el, menu, gid == null ? 0 : Ref(gid.Value));
                    continue;
                }
                if (el.Name.LocalName != "item")
                    continue;
                var idAttr = el.Attribute(a + "id");
                int id = idAttr == null ? 0 : Ref(idAttr.Value);
                int order;
                int.TryParse((string)el.Attribute(a + "orderInCategory"), out order);
                string title = Text((string)el.Attribute(a + "title"));
                var item = (MenuItemImpl)menu.Add(groupId, id, order, title);
                item.SetCheckable(Flag(el, "checkable", false));
                item.SetChecked(Flag(el, "checked", false));
                item.SetVisible(Flag(el, "visible", true));
                item.SetEnabled(Flag(el, "enabled", true));
                var icon = el.Attribute(a + "icon");
                if (icon != null)
                    item.SetIcon(Ref(icon.Value));
                var sub = el.Element("menu");
                if (sub != null)
                {
                    var subMenu = new MenuImpl(menu.Owner, null);
                    item.SubMenuImpl = subMenu;
                    AddMenuItems(sub, subMenu, 0);
                }
            }
        }

        static bool Flag(XElement el, string name, bool defaultValue)
        {
            var v = (string)el.Attribute(XName.Get(name, AndroidNs));
            return v == null ? defaultValue : v == "true";
        }
    }

    /// <summary>The attributes of one layout element, as views read them.</summary>
    internal sealed class LayoutAttributes : Java.Lang.Object, IAttributeSet
    {
        readonly XElement _el;
        readonly AppResources _res;

        public LayoutAttributes(XElement el, AppResources res)
        {
            _el = el;
            _res = res;
        }

        public string GetAttributeValue(string namespaceUri, string name)
        {
            var a = _el.Attribute(XName.Get(name, namespaceUri ?? string.Empty));
            return a == null ? null : a.Value;
        }

        /// <summary>An android: attribute as written, or null.</summary>
        public string Raw(string name)
        {
            return GetAttributeValue(AppResources.AndroidNs, name);
        }

        public string Text(string name)
        {
            return _res.Text(Raw(name));
        }

        public int? Ref(string name)
        {
            var v = Raw(name);
            return v == null ? (int?)null : _res.Ref(v);
        }

        public bool? Bool(string name)
        {
            var v = Raw(name);
            return v == null ? (bool?)null : v == "true";
        }
    }
}
