// Part of the plain Android stand-in (Mono.Android): the Android support libraries the app calls --
// Android.Support.V4.App (fragments and dialog fragments run by the activity's FragmentManager on the main looper),
// Android.Support.V7.App (AppCompatActivity, ActionBar); V4.Content, V4.View and V4.Widget are named in the app's
// using lines only.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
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
        public string Tag { get; internal set; }
        public View View { get; internal set; }
        public bool IsAdded { get; internal set; }
        public FragmentManager FragmentManager { get { return Activity == null ? null : Activity.SupportFragmentManager; } }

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

        /// <summary>Creates the fragment's view (for a dialog fragment, in its dialog).</summary>
        internal virtual void CreateView()
        {
            // Passes a null container and no saved state; the support library passes the host's
            // container view when there is one.
            var view = OnCreateView(Activity.LayoutInflater, null, null);
            View = view;
            if (view != null)
                OnViewCreated(view, null);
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

        /// <summary>Dismisses the dialog and removes the fragment from its manager.</summary>
        public virtual void Dismiss()
        {
            var manager = FragmentManager;
            if (manager != null)
                manager.Remove(this);
        }

        internal override void CreateView()
        {
            if (!ShowsDialog)
            {
                base.CreateView();
                return;
            }
            Dialog = OnCreateDialog(null);
            Dialog.SetCancelable(_cancelable);
            base.CreateView();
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

        /// <summary>
        /// Runs the queued operations on whatever thread calls it, with no check; the support
        /// library throws when this is called off the main thread.
        /// </summary>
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

        /// <summary>
        /// Runs every lifecycle step up to OnResume at once, whatever state the activity is in; in
        /// the support library a fragment only moves up to the activity's own state.
        /// </summary>
        internal void AddNow(Fragment fragment, string tag)
        {
            // An add to a destroyed activity is dropped silently here; the support library throws
            // at commit instead.
            if (_activity.IsDestroyed)
                return;
            fragment.Activity = _activity;
            fragment.Tag = tag;
            lock (_added)
                _added.Add(fragment);
            fragment.IsAdded = true;
            fragment.OnAttach(_activity);
            fragment.OnCreate(null);
            fragment.CreateView();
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
            _ops.Add(() => _manager.AddNow(fragment, tag));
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

        public FragmentManager SupportFragmentManager { get { return _fragments ?? (_fragments = new FragmentManager(this)); } }

        internal override void OnDestroyedByHost()
        {
            if (_fragments != null)
                _fragments.DestroyAll();
        }
    }
}

namespace Android.Support.V4.Content
{
    // Named in the app's using lines only.
    public class ContextCompat : Java.Lang.Object
    {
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
    /// <summary>The action bar of an AppCompatActivity: its background is kept, nothing is drawn.</summary>
    public class ActionBar : Java.Lang.Object
    {
        internal ActionBar()
        {
        }

        public Drawable Background { get; private set; }

        public void SetBackgroundDrawable(Drawable d) { Background = d; }
    }

    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        ActionBar _actionBar;

        public AppCompatActivity()
        {
        }

        /// <summary>
        /// Always gives an action bar here, created on first use; in AppCompat it is null when the
        /// activity's theme has no action bar.
        /// </summary>
        public ActionBar SupportActionBar { get { return _actionBar ?? (_actionBar = new ActionBar()); } }
    }
}
