// Part of the plain Android stand-in (Mono.Android): Android.Widget -- text, buttons, images, layouts, lists and
// spinners (they ask their adapter for Count and every row at layout, which the main looper runs after the adapter
// is set or notifies a change), adapters and Toast (recorded by the device).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class TextView : View
    {
        string _text = string.Empty;
        Java.Lang.ICharSequence _formatted;

        public TextView(Context context)
            : base(context)
        {
        }

        public TextView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public enum BufferType
        {
            Normal = 0
        }

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public virtual string Text
        {
            get { return _text; }
            set { SetTextCore(value, null); }
        }

        /// <summary>The text with its spans when it was given as a spannable.</summary>
        public Java.Lang.ICharSequence TextFormatted
        {
            get { return _formatted ?? new Java.Lang.String(_text); }
            set { SetTextCore(value == null ? null : value.ToString(), value); }
        }

        public string Hint { get; set; }

        public void SetText(string text, BufferType type) { SetTextCore(text, null); }

        /// <summary>As on Android, every change of the text tells the watchers (before, changed, after).</summary>
        protected virtual void SetTextCore(string text, Java.Lang.ICharSequence formatted)
        {
            text = text ?? string.Empty;
            string before = _text;
            var b = BeforeTextChanged;
            if (b != null)
                b(this, new TextChangedEventArgs(new Java.Lang.String(before), 0, before.Length, text.Length));
            _text = text;
            _formatted = formatted;
            var c = TextChanged;
            if (c != null)
                c(this, new TextChangedEventArgs(new Java.Lang.String(text), 0, before.Length, text.Length));
            var a = AfterTextChanged;
            if (a != null)
                a(this, new AfterTextChangedEventArgs(new Java.Lang.String(text)));
        }

        internal override void ApplyAttributes(LayoutAttributes a)
        {
            base.ApplyAttributes(a);
            var t = a.Text("text");
            if (t != null)
                _text = t;
            Hint = a.Text("hint");
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context)
            : base(context)
        {
        }

        public Button(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    public abstract class CompoundButton : Button
    {
        bool _checked;

        protected CompoundButton(Context context)
            : base(context)
        {
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; private set; }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                OnCheckedChanged();
                var h = CheckedChange;
                if (h != null)
                    h(this, new CheckedChangeEventArgs(value));
            }
        }

        internal virtual void OnCheckedChanged()
        {
        }

        public void Toggle()
        {
            Checked = !Checked;
        }

        /// <summary>A click toggles the button, then tells the click listeners.</summary>
        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        internal override void ApplyAttributes(LayoutAttributes a)
        {
            base.ApplyAttributes(a);
            _checked = a.Bool("checked") ?? false;
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context)
            : base(context)
        {
        }
    }

    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context context)
            : base(context)
        {
            TextOn = "ON";
            TextOff = "OFF";
            Text = TextOff;
        }

        public string TextOn { get; set; }
        public string TextOff { get; set; }

        internal override void OnCheckedChanged()
        {
            Text = Checked ? TextOn : TextOff;
        }

        internal override void ApplyAttributes(LayoutAttributes a)
        {
            base.ApplyAttributes(a);
            TextOn = a.Text("textOn") ?? TextOn;
            TextOff = a.Text("textOff") ?? TextOff;
            Text = Checked ? TextOn : TextOff;
        }
    }

    /// <summary>Shows a drawable; as large as it (the matrix is the identity).</summary>
    public class ImageView : View
    {
        Drawable _drawable;

        public ImageView(Context context)
            : base(context)
        {
        }

        public ImageView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public Drawable Drawable { get { return _drawable; } }

        /// <summary>The drawable resource shown (0 when a bitmap or drawable was given instead).</summary>
        internal int ImageResource { get; private set; }

        internal Color? ColorFilter { get; private set; }

        /// <summary>
        /// A new identity matrix is returned on each call in this stub; Android returns the view's
        /// own matrix, which its scale type sets from the drawable and view sizes.
        /// </summary>
        public Matrix ImageMatrix { get { return new Matrix(); } }

        /// <summary>
        /// Width and Height follow the drawable's intrinsic size here (0 with no drawable or a
        /// negative size), whereas on Android they give the laid-out size set by the layout
        /// parameters.
        /// </summary>
        public override int Width { get { return _drawable == null || _drawable.IntrinsicWidth < 0 ? 0 : _drawable.IntrinsicWidth; } }
        public override int Height { get { return _drawable == null || _drawable.IntrinsicHeight < 0 ? 0 : _drawable.IntrinsicHeight; } }

        public void SetImageResource(int resId)
        {
            var file = Device.Require().Res.DrawableFile(resId);
            var bitmap = file == null ? null : BitmapFactory.DecodeFile(file);
            _drawable = bitmap == null ? null : new BitmapDrawable(Resources, bitmap);
            ImageResource = resId;
        }

        public void SetImageBitmap(Bitmap bm)
        {
            SetImageDrawable(bm == null ? null : new BitmapDrawable(Resources, bm));
        }

        public void SetImageDrawable(Drawable drawable)
        {
            _drawable = drawable;
            ImageResource = 0;
        }

        public void SetColorFilter(Color color)
        {
            // Only the colour is recorded; Android applies it to the drawable as a PorterDuff
            // SrcAtop filter.
            ColorFilter = color;
        }

        internal override void ApplyAttributes(LayoutAttributes a)
        {
            base.ApplyAttributes(a);
            var src = a.Ref("src");
            if (src.HasValue)
                SetImageResource(src.Value);
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context)
            : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context)
            : base(context)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context)
            : base(context)
        {
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context)
            : base(context)
        {
        }
    }

    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public interface ISpinnerAdapter : IAdapter
    {
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

        public BaseAdapter()
        {
        }

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return GetView(position, convertView, parent);
        }

        public virtual void RegisterDataSetObserver(DataSetObserver observer)
        {
            lock (_observers)
                _observers.Add(observer);
        }

        public virtual void UnregisterDataSetObserver(DataSetObserver observer)
        {
            lock (_observers)
                _observers.Remove(observer);
        }

        DataSetObserver[] Observers()
        {
            lock (_observers)
                return _observers.ToArray();
        }

        /// <summary>The lists showing this adapter lay their rows out again.</summary>
        public virtual void NotifyDataSetChanged()
        {
            foreach (var o in Observers())
                o.OnChanged();
        }
    }

    /// <summary>Shows each item's text in a TextView of the given layout.</summary>
    public class ArrayAdapter : BaseAdapter
    {
        readonly Context _context;
        readonly int _resource;
        readonly int _fieldId;
        int _dropDownResource;
        internal readonly List<object> Objects = new List<object>();

        public ArrayAdapter(Context context, int textViewResourceId)
            : this(context, textViewResourceId, 0)
        {
        }

        public ArrayAdapter(Context context, int resource, int textViewResourceId)
        {
            _context = context;
            _resource = resource;
            _dropDownResource = resource;
            _fieldId = textViewResourceId;
        }

        public override int Count { get { return Objects.Count; } }
        public override Java.Lang.Object GetItem(int position) { return Java.Lang.Object.Wrap(Objects[position]); }
        public override long GetItemId(int position) { return position; }

        public void SetDropDownViewResource(int resource)
        {
            _dropDownResource = resource;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            return RowView(position, convertView, parent, _resource);
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            return RowView(position, convertView, parent, _dropDownResource);
        }

        View RowView(int position, View convertView, ViewGroup parent, int resource)
        {
            var view = convertView ?? LayoutInflater.From(_context).Inflate(resource, parent, false);
            var text = _fieldId == 0 ? view as TextView : view.FindViewById<TextView>(_fieldId);
            if (text == null)
                throw new Java.Lang.IllegalStateException("ArrayAdapter requires the resource ID to be a TextView");
            // A null item shows the text "null" in this stub, whereas Android's ArrayAdapter calls
            // toString on it and throws NullPointerException.
            var item = Objects[position];
            var cs = item as Java.Lang.ICharSequence;
            if (cs != null)
                text.TextFormatted = cs;
            else
                text.Text = item == null ? "null" : item.ToString();
            return view;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, T[] objects)
            : this(context, textViewResourceId, (IList<T>)objects)
        {
        }

        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
            : base(context, textViewResourceId)
        {
            Objects.AddRange(objects.Cast<object>());
        }
    }

    /// <summary>
    /// A view showing an adapter's rows. Setting the adapter or its NotifyDataSetChanged asks for a layout on the main
    /// looper, where the view asks the adapter for Count and GetView of every row (handing back the old row view at
    /// the same position) and keeps the rows for the driver.
    /// </summary>
    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        IAdapter _adapter;
        readonly Observer _observer;
        bool _layoutPending;
        int _selected = InvalidPosition;
        int _notifiedSelection = InvalidPosition;
        IContextMenuContextMenuInfo _contextMenuInfo;
        internal readonly List<View> Rows = new List<View>();

        protected AdapterView(Context context)
            : base(context)
        {
            _observer = new Observer(this);
        }

        sealed class Observer : DataSetObserver
        {
            readonly AdapterView _view;
            public Observer(AdapterView view) { _view = view; }
            public override void OnChanged() { _view.RequestRowsLayout(); }
        }

        internal IAdapter RawAdapter
        {
            get { return _adapter; }
            set
            {
                if (_adapter != null)
                    _adapter.UnregisterDataSetObserver(_observer);
                _adapter = value;
                if (_adapter != null)
                    _adapter.RegisterDataSetObserver(_observer);
                _selected = SelectsFirstRow && _adapter != null && _adapter.Count > 0 ? 0 : InvalidPosition;
                Rows.Clear();
                RequestRowsLayout();
            }
        }

        /// <summary>A spinner always shows a selected row; a list has none until one is set.</summary>
        internal virtual bool SelectsFirstRow { get { return false; } }

        internal void RequestRowsLayout()
        {
            var d = Device.Current;
            if (d == null)
                return;
            lock (Rows)
            {
                if (_layoutPending)
                    return;
                _layoutPending = true;
            }
            d.Post(LayoutRows);
        }

        internal void LayoutRows()
        {
            lock (Rows)
                _layoutPending = false;
            var old = Rows.ToList();
            var rows = new List<View>();
            var adapter = _adapter;
            int count = adapter == null ? 0 : adapter.Count;
            // Every row is asked for here, and each is handed the old view at the same position as
            // convertView. Android's ListView asks only for rows that fit on screen and hands back
            // recycled views of the same view type from any position.
            for (int i = 0; i < count; i++)
                rows.Add(adapter.GetView(i, i < old.Count ? old[i] : null, this));
            Rows.Clear();
            Rows.AddRange(rows);
            if (_selected >= count)
                _selected = count - 1;
            if (_selected < 0 && SelectsFirstRow && count > 0)
                _selected = 0;
            if (_selected != _notifiedSelection)
            {
                _notifiedSelection = _selected;
                if (_selected >= 0)
                    FireItemSelected(_selected);
                else
                    FireNothingSelected();
            }
        }

        public int Count { get { return _adapter == null ? 0 : _adapter.Count; } }
        public int SelectedItemPosition { get { return _selected; } }
        public Java.Lang.Object SelectedItem { get { return _selected >= 0 && _selected < Count ? _adapter.GetItem(_selected) : null; } }

        public virtual void SetSelection(int position)
        {
            _selected = position;
            RequestRowsLayout();
        }

        // ---- events ----

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; private set; }
            public View View { get; private set; }
            public int Position { get; private set; }
            public long Id { get; private set; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id)
            {
                Handled = handled;
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public bool Handled { get; set; }
            public AdapterView Parent { get; private set; }
            public View View { get; private set; }
            public int Position { get; private set; }
            public long Id { get; private set; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; private set; }
            public View View { get; private set; }
            public int Position { get; private set; }
            public long Id { get; private set; }
        }

        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent)
            {
                Parent = parent;
            }

            public AdapterView Parent { get; private set; }
        }

        public interface IOnItemClickListener : IJavaObject
        {
            void OnItemClick(AdapterView parent, View view, int position, long id);
        }

        public interface IOnItemLongClickListener : IJavaObject
        {
            bool OnItemLongClick(AdapterView parent, View view, int position, long id);
        }

        public interface IOnItemSelectedListener : IJavaObject
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);
            void OnNothingSelected(AdapterView parent);
        }

        public class AdapterContextMenuInfo : Java.Lang.Object, IContextMenuContextMenuInfo
        {
            public AdapterContextMenuInfo(View targetView, int position, long id)
            {
                TargetView = targetView;
                Position = position;
                Id = id;
            }

            public View TargetView { get; private set; }
            public int Position { get; private set; }
            public long Id { get; private set; }
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;

        public IOnItemClickListener OnItemClickListener { get; set; }
        public IOnItemLongClickListener OnItemLongClickListener { get; set; }
        public IOnItemSelectedListener OnItemSelectedListener { get; set; }

        /// <summary>
        /// Both the listener and the ItemClick handlers run here, and handled is true if either
        /// exists. In Xamarin.Android, the ItemClick event is carried by the same Java listener
        /// that OnItemClickListener sets, so setting one replaces the other.
        /// </summary>
        public bool PerformItemClick(View view, int position, long id)
        {
            bool handled = false;
            if (OnItemClickListener != null)
            {
                OnItemClickListener.OnItemClick(this, view, position, id);
                handled = true;
            }
            var h = ItemClick;
            if (h != null)
            {
                h(this, new ItemClickEventArgs(this, view, position, id));
                handled = true;
            }
            return handled;
        }

        /// <summary>Runs a layout that is still waiting, so the rows are current.</summary>
        internal void FlushLayout()
        {
            if (_layoutPending)
                LayoutRows();
        }

        View RowAt(int position)
        {
            FlushLayout();
            if (position < 0 || position >= Rows.Count)
                throw new ArgumentOutOfRangeException("position", "The list shows " + Rows.Count + " rows.");
            return Rows[position];
        }

        internal void PerformItemClickAt(int position)
        {
            var row = RowAt(position);
            PerformItemClick(row, position, _adapter.GetItemId(position));
        }

        /// <summary>The long-click listener (or ItemLongClick), else the context menu when the activity registered the list.</summary>
        internal void PerformItemLongClickAt(int position)
        {
            var row = RowAt(position);
            long id = _adapter.GetItemId(position);
            _contextMenuInfo = new AdapterContextMenuInfo(row, position, id);
            bool handled = false;
            if (OnItemLongClickListener != null)
            {
                handled = OnItemLongClickListener.OnItemLongClick(this, row, position, id);
            }
            else if (ItemLongClick != null)
            {
                var e = new ItemLongClickEventArgs(true, this, row, position, id);
                ItemLongClick(this, e);
                handled = e.Handled;
            }
            if (!handled)
                ShowContextMenu();
        }

        internal override IContextMenuContextMenuInfo ContextMenuInfo { get { return _contextMenuInfo; } }

        void FireItemSelected(int position)
        {
            var row = position < Rows.Count ? Rows[position] : null;
            long id = _adapter.GetItemId(position);
            if (OnItemSelectedListener != null)
                OnItemSelectedListener.OnItemSelected(this, row, position, id);
            var h = ItemSelected;
            if (h != null)
                h(this, new ItemSelectedEventArgs(this, row, position, id));
        }

        void FireNothingSelected()
        {
            if (OnItemSelectedListener != null)
                OnItemSelectedListener.OnNothingSelected(this);
            var h = NothingSelected;
            if (h != null)
                h(this, new NothingSelectedEventArgs(this));
        }
    }

    public abstract class AbsListView : AdapterView
    {
        protected AbsListView(Context context)
            : base(context)
        {
        }

        public bool FastScrollEnabled { get; set; }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context)
            : base(context)
        {
        }

        public IListAdapter Adapter
        {
            get { return (IListAdapter)RawAdapter; }
            set { RawAdapter = value; }
        }
    }

    public class Spinner : AdapterView
    {
        public Spinner(Context context)
            : base(context)
        {
        }

        public ISpinnerAdapter Adapter
        {
            get { return (ISpinnerAdapter)RawAdapter; }
            set { RawAdapter = value; }
        }

        internal override bool SelectsFirstRow { get { return true; } }
    }

    /// <summary>Show() records the text on the device (Device.Toasts).</summary>
    public class Toast : Java.Lang.Object
    {
        string _text;

        Toast(string text, ToastLength duration)
        {
            _text = text;
            Duration = duration;
        }

        public ToastLength Duration { get; set; }
        public GravityFlags Gravity { get; private set; }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text, duration);
        }

        public static Toast MakeText(Context context, int resId, ToastLength duration)
        {
            return new Toast(context.GetString(resId), duration);
        }

        public void SetGravity(GravityFlags gravity, int xOffset, int yOffset)
        {
            // The x and y offsets are dropped in this stub, while Android's Toast keeps them as
            // XOffset and YOffset.
            Gravity = gravity;
        }

        public void Show()
        {
            Device.Require().ShowToast(_text);
        }

        /// <summary>
        /// An empty body here; Android's Cancel hides the toast if it is showing, or stops it from
        /// being shown.
        /// </summary>
        public void Cancel()
        {
        }
    }
}
