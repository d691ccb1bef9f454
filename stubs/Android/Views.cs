// Part of the plain Android stand-in (Mono.Android): Android.Views -- View and ViewGroup holding state and raising
// their events (nothing is drawn), LayoutInflater and MenuInflater reading the app's Resources, menus, MotionEvent,
// Window, the window manager's display; Android.Views.InputMethods (the soft keyboard does nothing).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 0x01,
        Left = 0x03,
        Right = 0x05,
        FillHorizontal = 0x07,
        CenterVertical = 0x10,
        Center = 0x11,
        Top = 0x30,
        Bottom = 0x50,
        FillVertical = 0x70,
        Fill = 0x77
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0x00,
        StateUnchanged = 0x01,
        StateHidden = 0x02,
        StateAlwaysHidden = 0x03,
        StateVisible = 0x04,
        StateAlwaysVisible = 0x05,
        AdjustUnspecified = 0x00,
        AdjustResize = 0x10,
        AdjustPan = 0x20,
        AdjustNothing = 0x30
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x00000080,
        Fullscreen = 0x00000400,
        Secure = 0x00002000
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Outside = 4,
        PointerDown = 5,
        PointerUp = 6,
        Mask = 0xff
    }

    [Flags]
    public enum MetaKeyStates
    {
        None = 0
    }

    public enum SurfaceOrientation
    {
        Rotation0 = 0,
        Rotation90 = 1,
        Rotation180 = 2,
        Rotation270 = 3
    }

    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message)
            : base(message)
        {
        }
    }

    public interface IViewParent : IJavaObject
    {
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        MotionEvent()
        {
        }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, MetaKeyStates metaState)
        {
            return new MotionEvent { DownTime = downTime, EventTime = eventTime, Action = action, X = x, Y = y, RawX = x, RawY = y };
        }

        public MotionEventActions Action { get; private set; }
        public MotionEventActions ActionMasked { get { return Action & MotionEventActions.Mask; } }
        public float X { get; private set; }
        public float Y { get; private set; }
        public float RawX { get; private set; }
        public float RawY { get; private set; }
        public long DownTime { get; private set; }
        public long EventTime { get; private set; }
        public float GetX() { return X; }
        public float GetY() { return Y; }
        public void Recycle() { }
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;
        static readonly IBinder WindowTokenBinder = new Binder();

        ViewGroup _parent;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs)
            : this(context)
        {
        }

        protected View(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Context Context { get; private set; }
        public Resources Resources { get { return Context.Resources; } }
        public int Id { get; set; } = NoId;
        public Java.Lang.Object Tag { get; set; }
        public ViewStates Visibility { get; set; } = ViewStates.Visible;
        public virtual bool Enabled { get; set; } = true;
        public bool Focusable { get; set; }
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool IsFocused { get; private set; }
        public bool Selected { get; set; }
        public string ContentDescription { get; set; }
        public int ScrollX { get; set; }
        public int ScrollY { get; set; }
        public IViewParent Parent { get { return _parent; } }
        public View RootView { get { View v = this; while (v._parent != null) v = v._parent; return v; } }
        public virtual int Width { get { return 0; } }
        public virtual int Height { get { return 0; } }
        public Drawable Background { get; set; }
        /// <summary>The colour given to SetBackgroundColor (what a driver reads; nothing is drawn).</summary>
        internal Color? BackgroundColor { get; private set; }
        internal int BackgroundResource { get; private set; }

        internal void SetParent(ViewGroup parent)
        {
            _parent = parent;
        }

        public IBinder ApplicationWindowToken { get { return WindowTokenBinder; } }
        public IBinder WindowToken { get { return WindowTokenBinder; } }

        /// <summary>Visible, and so are all its parents.</summary>
        public bool IsShown { get { return IsShownInternal; } }

        internal bool IsShownInternal
        {
            get
            {
                for (View v = this; v != null; v = v._parent)
                {
                    if (v.Visibility != ViewStates.Visible)
                        return false;
                }
                return true;
            }
        }

        public void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
        }

        public void SetBackgroundResource(int resid)
        {
            BackgroundResource = resid;
        }

        public void SetBackgroundDrawable(Drawable d)
        {
            Background = d;
        }

        public void Invalidate()
        {
        }

        public void RequestLayout()
        {
        }

        public virtual void Draw(Canvas canvas)
        {
        }

        public bool RequestFocus()
        {
            IsFocused = true;
            return true;
        }

        public void ClearFocus()
        {
            IsFocused = false;
        }

        public bool Post(Action action)
        {
            Device.Require().Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Device.Require().MainLooper.Enqueue(null, action, delayMillis, null);
            return true;
        }

        // ---- events ----

        public interface IOnClickListener : IJavaObject
        {
            void OnClick(View v);
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled)
            {
                Handled = handled;
            }

            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent Event { get; private set; }
        }

        IOnClickListener _onClick;

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;

        public void SetOnClickListener(IOnClickListener l)
        {
            _onClick = l;
        }

        public bool HasOnClickListeners { get { return _onClick != null || Click != null; } }

        public virtual bool PerformClick()
        {
            bool handled = false;
            if (_onClick != null)
            {
                _onClick.OnClick(this);
                handled = true;
            }
            var h = Click;
            if (h != null)
            {
                h(this, EventArgs.Empty);
                handled = true;
            }
            return handled;
        }

        public bool CallOnClick()
        {
            return PerformClick();
        }

        /// <summary>LongClick handlers, else the context menu when the activity registered this view.</summary>
        public bool PerformLongClick()
        {
            var h = LongClick;
            if (h != null)
            {
                var e = new LongClickEventArgs(true);
                h(this, e);
                if (e.Handled)
                    return true;
            }
            return ShowContextMenu();
        }

        internal bool DispatchTouch(MotionEvent e)
        {
            var h = Touch;
            if (h == null)
                return false;
            var args = new TouchEventArgs(true, e);
            h(this, args);
            return args.Handled;
        }

        public bool ShowContextMenu()
        {
            return Device.Require().ShowContextMenuFor(this, ContextMenuInfo);
        }

        internal virtual IContextMenuContextMenuInfo ContextMenuInfo { get { return null; } }

        // ---- finding ----

        public View FindViewById(int id)
        {
            return id == NoId ? null : FindViewTraversal(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return Cast<T>(FindViewById(id));
        }

        internal virtual View FindViewTraversal(int id)
        {
            return Id == id ? this : null;
        }

        internal static T Cast<T>(View v) where T : View
        {
            if (v == null)
                return null;
            var t = v as T;
            if (t == null)
                throw new InvalidCastException(string.Format("Unable to convert instance of type '{0}' to type '{1}'.", v.GetType().FullName, typeof(T).FullName));
            return t;
        }

        /// <summary>Reads the layout element's attributes (id, visibility, enabled ...).</summary>
        internal virtual void ApplyAttributes(LayoutAttributes a)
        {
            var id = a.Ref("id");
            if (id.HasValue)
                Id = id.Value;
            switch (a.Raw("visibility"))
            {
                case "invisible": Visibility = ViewStates.Invisible; break;
                case "gone": Visibility = ViewStates.Gone; break;
            }
            Enabled = a.Bool("enabled") ?? true;
            var tag = a.Text("tag");
            if (tag != null)
                Tag = new Java.Lang.String(tag);
            ContentDescription = a.Text("contentDescription");
        }

        public override string ToString()
        {
            string name = null;
            var d = Device.Current;
            if (d != null && d.Res != null && Id != NoId)
                name = d.Res.NameOf(Id);
            return GetType().Name + (name == null ? "" : "(" + name + ")");
        }
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context)
            : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public int ChildCount { get { return _children.Count; } }

        public View GetChildAt(int index)
        {
            return index >= 0 && index < _children.Count ? _children[index] : null;
        }

        public void AddView(View child)
        {
            AddView(child, -1);
        }

        public void AddView(View child, int index)
        {
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            if (index < 0 || index > _children.Count)
                _children.Add(child);
            else
                _children.Insert(index, child);
            child.SetParent(this);
        }

        public void RemoveView(View view)
        {
            if (_children.Remove(view))
                view.SetParent(null);
        }

        public void RemoveAllViews()
        {
            foreach (var c in _children)
                c.SetParent(null);
            _children.Clear();
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
                return this;
            foreach (var c in _children)
            {
                var v = c.FindViewTraversal(id);
                if (v != null)
                    return v;
            }
            return null;
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        internal LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; private set; }

        public static LayoutInflater From(Context context)
        {
            var activity = context as Android.App.Activity;
            return activity != null ? activity.LayoutInflater : new LayoutInflater(context);
        }

        public View Inflate(int resource, ViewGroup root)
        {
            return Inflate(resource, root, root != null);
        }

        /// <summary>Builds the views of Resources/layout/&lt;name&gt;.xml (root returned when attached to it).</summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            return Device.Require().Res.Inflate(resource, Context, root, attachToRoot);
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        readonly Context _context;

        public MenuInflater(Context context)
        {
            _context = context;
        }

        /// <summary>Adds the items of Resources/menu/&lt;name&gt;.xml in file order.</summary>
        public void Inflate(int menuRes, IMenu menu)
        {
            Device.Require().Res.InflateMenu(menuRes, (MenuImpl)menu);
        }
    }

    public interface IContextMenuContextMenuInfo : IJavaObject
    {
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        int GroupId { get; }
        int Order { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsCheckable { get; }
        bool IsChecked { get; }
        bool HasSubMenu { get; }
        ISubMenu SubMenu { get; }
        IContextMenuContextMenuInfo MenuInfo { get; }
        IMenuItem SetTitle(int title);
        IMenuItem SetTitle(string title);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetCheckable(bool checkable);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetIcon(int iconRes);
    }

    public interface IMenu : IJavaObject
    {
        IMenuItem Add(string title);
        IMenuItem Add(int titleRes);
        IMenuItem Add(int groupId, int itemId, int order, int titleRes);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
        void Clear();
        void RemoveItem(int id);
        bool HasVisibleItems { get; }
        void SetGroupVisible(int group, bool visible);
        void SetGroupEnabled(int group, bool enabled);
    }

    public interface ISubMenu : IMenu
    {
        IMenuItem Item { get; }
    }

    public interface IContextMenu : IMenu
    {
        IContextMenu SetHeaderTitle(string title);
        IContextMenu SetHeaderTitle(int titleRes);
    }

    /// <summary>An options, context or sub menu: items kept in order (then as added).</summary>
    internal sealed class MenuImpl : Java.Lang.Object, IContextMenu, ISubMenu
    {
        internal readonly List<MenuItemImpl> Items = new List<MenuItemImpl>();

        public MenuImpl(Context owner, IContextMenuContextMenuInfo info)
        {
            Owner = owner;
            Info = info;
        }

        internal Context Owner { get; private set; }
        internal IContextMenuContextMenuInfo Info { get; private set; }
        internal string HeaderTitle { get; private set; }
        public IMenuItem Item { get; internal set; }

        /// <summary>The items and their sub menus' items.</summary>
        internal IEnumerable<MenuItemImpl> AllItems
        {
            get { return Items.SelectMany(i => i.SubMenuImpl == null ? new[] { i } : new[] { i }.Concat(i.SubMenuImpl.AllItems)); }
        }

        public IMenuItem Add(string title) { return Add(0, 0, 0, title); }
        public IMenuItem Add(int titleRes) { return Add(0, 0, 0, titleRes); }
        public IMenuItem Add(int groupId, int itemId, int order, int titleRes) { return Add(groupId, itemId, order, Owner.GetString(titleRes)); }

        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItemImpl(this, groupId, itemId, order, title);
            int i = Items.Count;
            while (i > 0 && Items[i - 1].Order > order)
                i--;
            Items.Insert(i, item);
            return item;
        }

        public IMenuItem FindItem(int id) { return AllItems.FirstOrDefault(i => i.ItemId == id); }

        public IMenuItem GetItem(int index)
        {
            if (index < 0 || index >= Items.Count)
                throw new IndexOutOfRangeException("Menu item index " + index + " of " + Items.Count);
            return Items[index];
        }

        public int Size() { return Items.Count; }
        public void Clear() { Items.Clear(); }
        public void RemoveItem(int id) { Items.RemoveAll(i => i.ItemId == id); }
        public bool HasVisibleItems { get { return Items.Any(i => i.IsVisible); } }
        public void SetGroupVisible(int group, bool visible) { foreach (var i in Items.Where(i => i.GroupId == group)) i.SetVisible(visible); }
        public void SetGroupEnabled(int group, bool enabled) { foreach (var i in Items.Where(i => i.GroupId == group)) i.SetEnabled(enabled); }
        public IContextMenu SetHeaderTitle(string title) { HeaderTitle = title; return this; }
        public IContextMenu SetHeaderTitle(int titleRes) { HeaderTitle = Owner.GetString(titleRes); return this; }
    }

    internal sealed class MenuItemImpl : Java.Lang.Object, IMenuItem
    {
        readonly MenuImpl _menu;

        public MenuItemImpl(MenuImpl menu, int groupId, int itemId, int order, string title)
        {
            _menu = menu;
            GroupId = groupId;
            ItemId = itemId;
            Order = order;
            TitleText = title;
            IsVisible = true;
            IsEnabled = true;
        }

        internal string TitleText { get; private set; }
        internal int Icon { get; private set; }
        internal MenuImpl SubMenuImpl { get; set; }

        public int ItemId { get; private set; }
        public int GroupId { get; private set; }
        public int Order { get; private set; }
        public Java.Lang.ICharSequence TitleFormatted { get { return TitleText == null ? null : new Java.Lang.String(TitleText); } }
        public bool IsVisible { get; private set; }
        public bool IsEnabled { get; private set; }
        public bool IsCheckable { get; private set; }
        public bool IsChecked { get; private set; }
        public bool HasSubMenu { get { return SubMenuImpl != null; } }
        public ISubMenu SubMenu { get { return SubMenuImpl; } }
        public IContextMenuContextMenuInfo MenuInfo { get { return _menu.Info; } }

        public IMenuItem SetTitle(int title) { TitleText = _menu.Owner.GetString(title); return this; }
        public IMenuItem SetTitle(string title) { TitleText = title; return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetCheckable(bool checkable) { IsCheckable = checkable; return this; }
        public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
        public IMenuItem SetIcon(int iconRes) { Icon = iconRes; return this; }

        public override string ToString() { return TitleText; }
    }

    public class Window : Java.Lang.Object
    {
        readonly Android.App.Activity _activity;

        internal Window(Android.App.Activity activity)
        {
            _activity = activity;
        }

        public Context Context { get { return _activity; } }
        public SoftInput SoftInputMode { get; private set; }
        public WindowManagerFlags Flags { get; private set; }
        public View DecorView { get { return _activity.ContentRoot; } }

        public void SetSoftInputMode(SoftInput mode) { SoftInputMode = mode; }
        public void AddFlags(WindowManagerFlags flags) { Flags |= flags; }
        public void ClearFlags(WindowManagerFlags flags) { Flags &= ~flags; }
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) { Flags = (Flags & ~mask) | (flags & mask); }
    }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    /// <summary>The stand-in's screen: 720 x 1280 at density 1.</summary>
    public class Display : Java.Lang.Object
    {
        internal Display()
        {
        }

        public int DisplayId { get { return 0; } }
        public SurfaceOrientation Rotation { get { return SurfaceOrientation.Rotation0; } }
        public int Width { get { return DisplayMetrics.ScreenWidth; } }
        public int Height { get { return DisplayMetrics.ScreenHeight; } }

        public void GetMetrics(DisplayMetrics outMetrics)
        {
            outMetrics.SetToDefaults();
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1,
        NotAlways = 2
    }

    [Flags]
    public enum ShowFlags
    {
        Implicit = 1,
        Forced = 2
    }

    /// <summary>The stand-in has no soft keyboard: the calls answer as if it had been hidden or shown.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager()
        {
        }

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            return true;
        }

        public bool ShowSoftInput(View view, ShowFlags flags)
        {
            return true;
        }

        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags)
        {
        }
    }
}

namespace Android.Views.Animations
{
    // The app names this namespace in its using lines; the stand-in needs no animation.
    public abstract class Animation : Java.Lang.Object
    {
    }
}
