// Part of the plain Android stand-in (Mono.Android): Android.Views -- View and ViewGroup holding state and raising
// their events (nothing is drawn), LayoutInflater and MenuInflater reading the app's Resources, menus, MotionEvent,
// Window, the window manager's display; Android.Views.InputMethods (the soft keyboard does nothing).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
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
        Center = 0x11
    }

    [Flags]
    public enum SoftInput
    {
        StateHidden = 0x02,
        StateAlwaysHidden = 0x03
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1
    }

    [Flags]
    public enum MetaKeyStates
    {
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
            // downTime, eventTime and metaState are dropped in this stub, whereas Android's
            // MotionEvent keeps them as DownTime, EventTime and MetaState.
            return new MotionEvent { Action = action, X = x, Y = y };
        }

        public MotionEventActions Action { get; private set; }
        public float X { get; private set; }
        public float Y { get; private set; }
        public float GetX() { return X; }
        public float GetY() { return Y; }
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

        public Context Context { get; private set; }
        public Resources Resources { get { return Context.Resources; } }
        public int Id { get; set; } = NoId;
        public Java.Lang.Object Tag { get; set; }
        public ViewStates Visibility { get; set; } = ViewStates.Visible;
        public virtual bool Enabled { get; set; } = true;
        public bool IsFocused { get; private set; }
        public int ScrollX { get; set; }
        public int ScrollY { get; set; }
        public IViewParent Parent { get { return _parent; } }
        /// <summary>
        /// Width and Height are always 0 in this stub because nothing is laid out; on Android they
        /// give the view's size once it has been laid out.
        /// </summary>
        public virtual int Width { get { return 0; } }
        public virtual int Height { get { return 0; } }
        /// <summary>The colour given to SetBackgroundColor (what a driver reads; nothing is drawn).</summary>
        internal Color? BackgroundColor { get; private set; }

        internal void SetParent(ViewGroup parent)
        {
            _parent = parent;
        }

        public IBinder ApplicationWindowToken { get { return WindowTokenBinder; } }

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

        /// <summary>
        /// An empty body here; on Android, Invalidate schedules the view to be drawn again.
        /// </summary>
        public void Invalidate()
        {
        }

        public virtual void Draw(Canvas canvas)
        {
        }

        /// <summary>
        /// This stub sets IsFocused and returns true for any view, and it never clears IsFocused on
        /// the view that had focus before. Android returns false for a view that cannot take focus
        /// and moves focus away from the old view.
        /// </summary>
        public bool RequestFocus()
        {
            IsFocused = true;
            return true;
        }

        // ---- events ----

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

        public event EventHandler Click;
        public event EventHandler<TouchEventArgs> Touch;

        public virtual bool PerformClick()
        {
            bool handled = false;
            var h = Click;
            if (h != null)
            {
                h(this, EventArgs.Empty);
                handled = true;
            }
            return handled;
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

        public int ChildCount { get { return _children.Count; } }

        public void AddView(View child)
        {
            AddView(child, -1);
        }

        public void AddView(View child, int index)
        {
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            // Any index below 0 or above ChildCount appends here. Android appends only for a
            // negative index and throws IndexOutOfBoundsException when the index is above
            // ChildCount.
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
            // A menu not created by this stub fails the cast with InvalidCastException, while
            // Android's MenuInflater adds its items to any IMenu it is given.
            Device.Require().Res.InflateMenu(menuRes, (MenuImpl)menu);
        }
    }

    public interface IContextMenuContextMenuInfo : IJavaObject
    {
    }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        bool IsVisible { get; }
        IContextMenuContextMenuInfo MenuInfo { get; }
        IMenuItem SetTitle(int title);
        IMenuItem SetVisible(bool visible);
    }

    public interface IMenu : IJavaObject
    {
        IMenuItem Add(int groupId, int itemId, int order, int titleRes);
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
    }

    public interface IContextMenu : IMenu
    {
    }

    /// <summary>An options, context or sub menu: items kept in order (then as added).</summary>
    internal sealed class MenuImpl : Java.Lang.Object, IContextMenu
    {
        internal readonly List<MenuItemImpl> Items = new List<MenuItemImpl>();

        public MenuImpl(Context owner, IContextMenuContextMenuInfo info)
        {
            Owner = owner;
            Info = info;
        }

        internal Context Owner { get; private set; }
        internal IContextMenuContextMenuInfo Info { get; private set; }

        /// <summary>The items and their sub menus' items.</summary>
        internal IEnumerable<MenuItemImpl> AllItems
        {
            get { return Items.SelectMany(i => i.SubMenuImpl == null ? new[] { i } : new[] { i }.Concat(i.SubMenuImpl.AllItems)); }
        }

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
            // An out-of-range index throws System.IndexOutOfRangeException here; Android's menu
            // throws Java.Lang.IndexOutOfBoundsException from its item list.
            if (index < 0 || index >= Items.Count)
                throw new IndexOutOfRangeException("Menu item index " + index + " of " + Items.Count);
            return Items[index];
        }

        public int Size() { return Items.Count; }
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
        public IContextMenuContextMenuInfo MenuInfo { get { return _menu.Info; } }

        public IMenuItem SetTitle(int title) { TitleText = _menu.Owner.GetString(title); return this; }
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

        public SoftInput SoftInputMode { get; private set; }
        public View DecorView { get { return _activity.ContentRoot; } }

        public void SetSoftInputMode(SoftInput mode) { SoftInputMode = mode; }
    }

    public interface IWindowManager : IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    internal sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    /// <summary>The stand-in's screen: density 1.</summary>
    public class Display : Java.Lang.Object
    {
        internal Display()
        {
        }

        public void GetMetrics(DisplayMetrics outMetrics)
        {
            // Every call gives the defaults (ScaledDensity 1) whatever the display, whereas
            // Android fills in the metrics of the real screen.
            outMetrics.SetToDefaults();
        }
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0
    }

    /// <summary>The stand-in has no soft keyboard: the calls answer as if it had been hidden or shown.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager()
        {
        }

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            // The token and flags are ignored and the answer is always true here; Android returns
            // false when the token is not that of the window the input method is serving.
            return true;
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
