// Part of the plain Android stand-in (Mono.Android): the Android support libraries the app calls --
// Android.Support.V4.App (fragments and dialog fragments run by the activity's FragmentManager on the main looper,
// NotificationCompat, ActivityCompat), Android.Support.V4.Content (ContextCompat), Android.Support.V7.App
// (AppCompatActivity, ActionBar); V4.View and V4.Widget are named in the app's using lines only.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App
{
    using View = Android.Views.View;

    public class Fragment : Java.Lang.Object
    {
        public Fragment()
        {
        }

        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public FragmentActivity Activity { get; internal set; }
        public Context Context { get { return Activity; } }
        public string Tag { get; internal set; }
        public int Id { get; internal set; }
        public View View { get; internal set; }
        public bool IsAdded { get; internal set; }
        public bool IsVisible { get { return IsAdded && View != null && View.IsShown; } }
        public Bundle Arguments { get; set; }
        public bool RetainInstance { get; set; }
        public FragmentManager FragmentManager { get { return Activity == null ? null : Activity.SupportFragmentManager; } }
        public Resources Resources { get { return Activity.Resources; } }

        public string GetString(int resId)
        {
            return Activity.GetString(resId);
        }

        public void StartActivity(Intent intent)
        {
            Activity.StartActivity(intent);
        }

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) { return null; }
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }

        /// <summary>Creates the fragment's view (in its container, or for a dialog fragment in its dialog).</summary>
        internal virtual void CreateView(ViewGroup container)
        {
            var view = OnCreateView(Activity.LayoutInflater, container, null);
            View = view;
            if (view != null)
            {
                if (container != null)
                    container.AddView(view);
                OnViewCreated(view, null);
            }
        }

        internal virtual void DestroyView()
        {
            OnDestroyView();
            if (View != null && View.Parent is ViewGroup)
                ((ViewGroup)View.Parent).RemoveView(View);
            View = null;
        }
    }

    public class DialogFragment : Fragment
    {
        bool _cancelable = true;

        public DialogFragment()
        {
        }

        protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public Dialog Dialog { get; private set; }
        public bool ShowsDialog { get; set; } = true;

        public bool Cancelable
        {
            get { return _cancelable; }
            set
            {
                _cancelable = value;
                if (Dialog != null)
                    Dialog.SetCancelable(value);
            }
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new Dialog(Activity);
        }

        public virtual void Show(FragmentManager manager, string tag)
        {
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public virtual int Show(FragmentTransaction transaction, string tag)
        {
            transaction.Add(this, tag);
            return transaction.Commit();
        }

        /// <summary>Dismisses the dialog and removes the fragment from its manager.</summary>
        public virtual void Dismiss()
        {
            var manager = FragmentManager;
            if (manager != null)
                manager.Remove(this);
        }

        public virtual void DismissAllowingStateLoss()
        {
            Dismiss();
        }

        internal override void CreateView(ViewGroup container)
        {
            if (container != null || !ShowsDialog)
            {
                base.CreateView(container);
                return;
            }
            Dialog = OnCreateDialog(null);
            Dialog.SetCancelable(_cancelable);
            base.CreateView(null);
            if (View != null)
                Dialog.SetContentView(View);
            Dialog.DismissEvent += (s, e) =>
            {
                var manager = FragmentManager;
                if (IsAdded && manager != null)
                    manager.Remove(this);
            };
        }

        public override void OnStart()
        {
            if (Dialog != null)
                Dialog.Show();
        }

        public override void OnStop()
        {
            if (Dialog != null)
                Dialog.Dismiss();
        }

        internal override void DestroyView()
        {
            base.DestroyView();
            if (Dialog != null)
                Dialog.Dismiss();
            Dialog = null;
        }
    }

    /// <summary>An activity's fragments; transactions run on the main looper after Commit (from any thread).</summary>
    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity _activity;
        readonly List<Fragment> _added = new List<Fragment>();
        readonly List<Action> _pending = new List<Action>();

        internal FragmentManager(FragmentActivity activity)
        {
            _activity = activity;
        }

        public IList<Fragment> Fragments { get { lock (_added) return _added.ToList(); } }

        public FragmentTransaction BeginTransaction()
        {
            return new FragmentTransaction(this);
        }

        /// <summary>The fragment with that tag added last, or null (a commit not yet run has added nothing).</summary>
        public Fragment FindFragmentByTag(string tag)
        {
            lock (_added)
                return _added.LastOrDefault(f => f.Tag == tag);
        }

        public Fragment FindFragmentById(int id)
        {
            lock (_added)
                return _added.LastOrDefault(f => f.Id == id);
        }

        public bool ExecutePendingTransactions()
        {
            Action[] ops;
            lock (_pending)
            {
                ops = _pending.ToArray();
                _pending.Clear();
            }
            foreach (var op in ops)
                op();
            return ops.Length > 0;
        }

        internal void Enqueue(IEnumerable<Action> ops)
        {
            lock (_pending)
                _pending.AddRange(ops);
            Device.Require().Post(() => ExecutePendingTransactions());
        }

        internal void AddNow(Fragment fragment, string tag, int containerViewId)
        {
            if (_activity.IsDestroyed)
                return;
            fragment.Activity = _activity;
            fragment.Tag = tag;
            fragment.Id = containerViewId;
            lock (_added)
                _added.Add(fragment);
            fragment.IsAdded = true;
            fragment.OnAttach(_activity);
            fragment.OnCreate(null);
            fragment.CreateView(containerViewId == 0 ? null : _activity.FindViewById<ViewGroup>(containerViewId));
            fragment.OnActivityCreated(null);
            fragment.OnStart();
            fragment.OnResume();
        }

        internal void RemoveNow(Fragment fragment)
        {
            lock (_added)
            {
                if (!_added.Remove(fragment))
                    return;
            }
            fragment.IsAdded = false;
            fragment.OnPause();
            fragment.OnStop();
            fragment.DestroyView();
            fragment.OnDestroy();
            fragment.OnDetach();
        }

        /// <summary>Removes it now on the main thread, else on the main looper.</summary>
        internal void Remove(Fragment fragment)
        {
            var d = Device.Require();
            if (d.IsMainThread)
                RemoveNow(fragment);
            else
                d.Post(() => RemoveNow(fragment));
        }

        internal void DestroyAll()
        {
            foreach (var f in Fragments.AsEnumerable().Reverse())
                RemoveNow(f);
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager _manager;
        readonly List<Action> _ops = new List<Action>();
        bool _committed;

        internal FragmentTransaction(FragmentManager manager)
        {
            _manager = manager;
        }

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            _ops.Add(() => _manager.AddNow(fragment, tag, 0));
            return this;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment)
        {
            return Add(containerViewId, fragment, null);
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            _ops.Add(() => _manager.AddNow(fragment, tag, containerViewId));
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            return Replace(containerViewId, fragment, null);
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            _ops.Add(() =>
            {
                foreach (var f in _manager.Fragments.Where(f => f.Id == containerViewId))
                    _manager.RemoveNow(f);
                _manager.AddNow(fragment, tag, containerViewId);
            });
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            _ops.Add(() => _manager.RemoveNow(fragment));
            return this;
        }

        public FragmentTransaction AddToBackStack(string name)
        {
            return this;
        }

        public int Commit()
        {
            if (_committed)
                throw new Java.Lang.IllegalStateException("commit already called");
            _committed = true;
            _manager.Enqueue(_ops);
            return -1;
        }

        public int CommitAllowingStateLoss()
        {
            return Commit();
        }
    }

    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager _fragments;

        public FragmentActivity()
        {
        }

        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public FragmentManager SupportFragmentManager { get { return _fragments ?? (_fragments = new FragmentManager(this)); } }

        internal override void OnDestroyedByHost()
        {
            if (_fragments != null)
                _fragments.DestroyAll();
        }
    }

    public class ActivityCompat : Android.Support.V4.Content.ContextCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            activity.RequestPermissions(permissions, requestCode);
        }

        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission)
        {
            return activity.ShouldShowRequestPermissionRationale(permission);
        }
    }

    public class NotificationCompat : Java.Lang.Object
    {
        public const int PriorityMin = -2;
        public const int PriorityLow = -1;
        public const int PriorityDefault = 0;
        public const int PriorityHigh = 1;
        public const int PriorityMax = 2;

        public class Builder : Java.Lang.Object
        {
            readonly Notification.Builder _builder;

            public Builder(Context context)
            {
                _builder = new Notification.Builder(context);
            }

            public Builder(Context context, string channelId)
            {
                _builder = new Notification.Builder(context, channelId);
            }

            public Builder SetSmallIcon(int icon) { _builder.SetSmallIcon(icon); return this; }
            public Builder SetContentTitle(string title) { _builder.SetContentTitle(title); return this; }
            public Builder SetContentText(string text) { _builder.SetContentText(text); return this; }
            public Builder SetContentIntent(PendingIntent intent) { _builder.SetContentIntent(intent); return this; }
            public Builder SetAutoCancel(bool autoCancel) { _builder.SetAutoCancel(autoCancel); return this; }
            public Builder SetOngoing(bool ongoing) { _builder.SetOngoing(ongoing); return this; }
            public Builder SetPriority(int priority) { return this; }
            public Builder SetChannelId(string channelId) { _builder.SetChannelId(channelId); return this; }
            public Notification Build() { return _builder.Build(); }
        }
    }

    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        readonly NotificationManager _manager;

        NotificationManagerCompat(NotificationManager manager)
        {
            _manager = manager;
        }

        public static NotificationManagerCompat From(Context context)
        {
            return new NotificationManagerCompat((NotificationManager)context.GetSystemService(Context.NotificationService));
        }

        public void Notify(int id, Notification notification) { _manager.Notify(id, notification); }
        public void Cancel(int id) { _manager.Cancel(id); }
        public void CancelAll() { _manager.CancelAll(); }
    }
}

namespace Android.Support.V4.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        /// <summary>What the device's settings grant (Device.GrantedPermissions).</summary>
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return context.CheckSelfPermission(permission);
        }
    }
}

namespace Android.Support.V4.View
{
    // Named in the app's using lines only.
    public class ViewCompat : Java.Lang.Object
    {
    }
}

namespace Android.Support.V4.Widget
{
    // Named in the app's using lines only.
    public class TextViewCompat : Java.Lang.Object
    {
    }
}

namespace Android.Support.V7.App
{
    /// <summary>The action bar of an AppCompatActivity: title and colours are kept, nothing is drawn.</summary>
    public class ActionBar : Java.Lang.Object
    {
        readonly AppCompatActivity _activity;

        internal ActionBar(AppCompatActivity activity)
        {
            _activity = activity;
        }

        public string Title
        {
            get { return _activity.Title; }
            set { _activity.Title = value; }
        }

        public string Subtitle { get; set; }
        public bool IsShowing { get; private set; } = true;
        public Drawable Background { get; private set; }
        public bool DisplayHomeAsUpEnabled { get; private set; }

        public void SetBackgroundDrawable(Drawable d) { Background = d; }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { DisplayHomeAsUpEnabled = showHomeAsUp; }
        public void Show() { IsShowing = true; }
        public void Hide() { IsShowing = false; }
    }

    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        ActionBar _actionBar;

        public AppCompatActivity()
        {
        }

        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public ActionBar SupportActionBar { get { return _actionBar ?? (_actionBar = new ActionBar(this)); } }
    }
}
