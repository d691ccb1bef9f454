// Part of the plain Android stand-in (Mono.Android): Android.App -- Activity (lifecycle run by the device, content
// views from the app's layouts, menus, results), Application (lifecycle callbacks), the [Activity] and
// [Application] attributes, Dialog and AlertDialog (shown to the device's driver), notifications.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    internal enum ActivityState
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public string Label { get; set; }
    }

    public class Application : ContextWrapper
    {
        readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        public Application()
            : base(null)
        {
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>The running application (null before the device boots one).</summary>
        public static Context Context { get { return Device.Current == null ? null : Device.Current.Application; } }

        public override Context ApplicationContext { get { return this; } }

        internal void AttachApplication(Context baseContext)
        {
            AttachBaseContext(baseContext);
        }

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (_callbacks)
                _callbacks.Add(callback);
        }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (_callbacks)
                _callbacks.Remove(callback);
        }

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            IActivityLifecycleCallbacks[] all;
            lock (_callbacks)
                all = _callbacks.ToArray();
            foreach (var c in all)
                call(c);
        }

        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public class Activity : ContextWrapper
    {
        internal sealed class PendingResult
        {
            public int RequestCode;
            public Result ResultCode;
            public Intent Data;
        }

        Application _application;
        Device _device;
        FrameLayout _content;
        LayoutInflater _inflater;
        Window _window;
        volatile bool _finishing;

        internal ActivityState State = ActivityState.Initialized;
        internal Activity ResultTo;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal readonly List<PendingResult> PendingResults = new List<PendingResult>();
        internal MenuImpl OptionsMenu;
        internal readonly HashSet<View> ContextMenuViews = new HashSet<View>();

        public Activity()
            : base(null)
        {
        }

        internal void AttachActivity(Application application, Intent intent, Activity resultTo, int requestCode)
        {
            _device = Device.Require();
            _application = application;
            AttachBaseContext(new ContextImpl());
            Intent = intent;
            ResultTo = resultTo;
            RequestCode = requestCode;
            Title = _device.Res.ActivityLabel(GetType(), application == null ? null : application.GetType());
            _content = new FrameLayout(this);
        }

        internal Device Device { get { return _device ?? Device.Require(); } }

        internal bool NoHistory
        {
            get
            {
                var attr = (ActivityAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ActivityAttribute), false);
                return (attr != null && attr.NoHistory) || (Intent != null && (Intent.Flags & ActivityFlags.NoHistory) != 0);
            }
        }

        public Intent Intent { get; set; }

        public override Context ApplicationContext { get { return _application; } }

        public string Title { get; set; }

        public bool IsFinishing { get { return _finishing; } }

        public bool IsDestroyed { get { return State == ActivityState.Destroyed; } }

        /// <summary>The activity's class name, without the package when it starts with it.</summary>
        public string LocalClassName
        {
            get
            {
                string name = Java.Lang.Class.JavaName(GetType());
                string pkg = PackageName + ".";
                return name.StartsWith(pkg) ? name.Substring(pkg.Length) : name;
            }
        }

        /// <summary>
        /// Setting this only stores the value in this stub, while Android applies the requested
        /// orientation to the activity.
        /// </summary>
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        public Window Window { get { return _window ?? (_window = new Window(this)); } }

        public IWindowManager WindowManager { get { return (IWindowManager)GetSystemService(WindowService); } }

        public LayoutInflater LayoutInflater { get { return _inflater ?? (_inflater = new LayoutInflater(this)); } }

        public MenuInflater MenuInflater { get { return new MenuInflater(this); } }

        internal View ContentRoot { get { return _content; } }

        // ---- content ----

        public virtual void SetContentView(int layoutResID)
        {
            _content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, _content, true);
        }

        public View FindViewById(int id)
        {
            return _content == null ? null : _content.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return View.Cast<T>(FindViewById(id));
        }

        public void RunOnUiThread(Action action)
        {
            if (Device.IsMainThread)
                action();
            else
                Device.Post(action);
        }

        // ---- navigation ----

        public virtual void Finish()
        {
            MarkFinishing();
        }

        internal void MarkFinishing()
        {
            if (_finishing)
                return;
            _finishing = true;
            if (_device != null)
                _device.PostNavigation();
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            Device.StartFrom(this, intent, requestCode);
        }

        public void SetResult(Result resultCode)
        {
            ResultCode = resultCode;
            ResultData = null;
        }

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        // ---- menus ----

        public void RegisterForContextMenu(View view)
        {
            ContextMenuViews.Add(view);
        }

        /// <summary>
        /// Does nothing in this stub, unlike Android, which closes an options menu that is open.
        /// </summary>
        public void CloseOptionsMenu()
        {
        }

        internal void CreateOptionsMenu()
        {
            var menu = new MenuImpl(this, null);
            if (OnCreateOptionsMenu(menu))
            {
                OptionsMenu = menu;
                OnPrepareOptionsMenu(menu);
            }
            else
            {
                OptionsMenu = null;
            }
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual bool OnPrepareOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
        }

        public virtual bool OnContextItemSelected(IMenuItem item)
        {
            return false;
        }

        // ---- permissions ----

        /// <summary>The device answers at once (on the main looper) with what its settings grant.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var d = Device;
            var results = permissions.Select(p => d.GrantedPermissions.Contains(p) ? Permission.Granted : Permission.Denied).ToArray();
            d.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        // ---- lifecycle ----

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            if (_application != null)
                _application.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        }

        protected virtual void OnStart()
        {
            if (_application != null)
                _application.Dispatch(c => c.OnActivityStarted(this));
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
            if (_application != null)
                _application.Dispatch(c => c.OnActivityResumed(this));
        }

        protected virtual void OnPause()
        {
            if (_application != null)
                _application.Dispatch(c => c.OnActivityPaused(this));
        }

        protected virtual void OnStop()
        {
            if (_application != null)
                _application.Dispatch(c => c.OnActivityStopped(this));
        }

        protected virtual void OnDestroy()
        {
            if (_application != null)
                _application.Dispatch(c => c.OnActivityDestroyed(this));
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        internal virtual void OnDestroyedByHost()
        {
        }

        internal void PerformCreate(Bundle savedInstanceState)
        {
            State = ActivityState.Created;
            OnCreate(savedInstanceState);
        }

        internal void PerformStart()
        {
            OnStart();
            State = ActivityState.Started;
        }

        internal void PerformRestart()
        {
            OnRestart();
        }

        internal void PerformResume()
        {
            while (PendingResults.Count > 0)
            {
                var r = PendingResults[0];
                PendingResults.RemoveAt(0);
                OnActivityResult(r.RequestCode, r.ResultCode, r.Data);
            }
            OnResume();
            State = ActivityState.Resumed;
        }

        internal void PerformPause()
        {
            State = ActivityState.Paused;
            OnPause();
        }

        internal void PerformStop()
        {
            State = ActivityState.Stopped;
            OnStop();
        }

        internal void PerformDestroy()
        {
            State = ActivityState.Destroyed;
            OnDestroy();
            OnDestroyedByHost();
        }

        internal void PerformNewIntent(Intent intent)
        {
            OnNewIntent(intent);
        }

        public override string ToString()
        {
            return GetType().Name + (Title == null ? "" : " \"" + Title + "\"");
        }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        View _content;
        bool _cancelable = true;

        public Dialog(Context context)
        {
            Context = context;
            OwnerActivity = context as Activity;
        }

        public Context Context { get; private set; }
        public Activity OwnerActivity { get; set; }
        public bool IsShowing { get; private set; }
        internal bool IsCancelable { get { return _cancelable; } }
        internal string TitleText { get; set; }

        public event EventHandler ShowEvent;
        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;

        public void SetTitle(string title)
        {
            TitleText = title;
        }

        public void SetContentView(View view)
        {
            _content = view;
        }

        public View FindViewById(int id)
        {
            return _content == null ? null : _content.FindViewById(id);
        }

        public void SetCancelable(bool flag)
        {
            _cancelable = flag;
        }

        public virtual void Show()
        {
            if (IsShowing)
                return;
            IsShowing = true;
            Device.Require().ShowDialog(this);
            var h = ShowEvent;
            if (h != null)
                h(this, EventArgs.Empty);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            var d = Device.Current;
            if (d != null)
                d.HideDialog(this);
            var h = DismissEvent;
            if (h != null)
                h(this, EventArgs.Empty);
        }

        public void Cancel()
        {
            var h = CancelEvent;
            if (h != null)
                h(this, EventArgs.Empty);
            Dismiss();
        }

        public override string ToString()
        {
            return GetType().Name + (TitleText == null ? "" : " \"" + TitleText + "\"");
        }
    }

    public class AlertDialog : Dialog
    {
        sealed class ButtonSpec
        {
            public string Text;
            public EventHandler<DialogClickEventArgs> Handler;
        }

        readonly Dictionary<int, ButtonSpec> _buttons = new Dictionary<int, ButtonSpec>();

        protected AlertDialog(Context context)
            : base(context)
        {
        }

        internal string MessageText { get; set; }

        public void SetMessage(string message)
        {
            MessageText = message;
        }

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            _buttons[whichButton] = new ButtonSpec { Text = text, Handler = handler };
        }

        internal string[] ButtonTexts()
        {
            return new[] { -1, -2, -3 }.Where(_buttons.ContainsKey).Select(w => _buttons[w].Text).ToArray();
        }

        internal bool TryFindButton(string text, out int which)
        {
            foreach (var w in new[] { -1, -2, -3 })
            {
                if (_buttons.ContainsKey(w) && _buttons[w].Text == text)
                {
                    which = w;
                    return true;
                }
            }
            which = 0;
            return false;
        }

        /// <summary>A press of the button: its handler, then the dialog is dismissed.</summary>
        internal bool Press(int which)
        {
            ButtonSpec spec;
            if (!_buttons.TryGetValue(which, out spec))
                return false;
            if (spec.Handler != null)
                spec.Handler(this, new DialogClickEventArgs(which));
            Dismiss();
            return true;
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context _context;
            string _title;
            string _message;
            bool _cancelable = true;
            readonly Dictionary<int, Tuple<string, EventHandler<DialogClickEventArgs>>> _buttons = new Dictionary<int, Tuple<string, EventHandler<DialogClickEventArgs>>>();

            public Builder(Context context)
            {
                _context = context;
            }

            public Builder SetTitle(string title) { _title = title; return this; }
            public Builder SetMessage(int messageId) { _message = _context.GetString(messageId); return this; }
            public Builder SetMessage(string message) { _message = message; return this; }
            public Builder SetCancelable(bool cancelable) { _cancelable = cancelable; return this; }

            Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                _buttons[which] = Tuple.Create(text, handler);
                return this;
            }

            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) { return Button(-1, _context.GetString(textId), handler); }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(-1, text, handler); }
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) { return Button(-2, _context.GetString(textId), handler); }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(-2, text, handler); }

            public AlertDialog Create()
            {
                var d = new AlertDialog(_context);
                d.SetTitle(_title);
                d.SetMessage(_message);
                d.SetCancelable(_cancelable);
                foreach (var b in _buttons)
                    d.SetButton(b.Key, b.Value.Item1, b.Value.Item2);
                return d;
            }

            public AlertDialog Show()
            {
                var d = Create();
                d.Show();
                return d;
            }
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x08000000
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent)
        {
            Intent = intent;
        }

        internal Intent Intent { get; private set; }

        /// <summary>
        /// In this stub the context, requestCode and flags are ignored and every call returns a new
        /// object. In Android, an equal intent with the same request code gives back the existing
        /// PendingIntent, and UpdateCurrent replaces its extras.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(intent);
        }
    }

    [Flags]
    public enum NotificationFlags
    {
        AutoCancel = 0x0010
    }

    public class Notification : Java.Lang.Object
    {
        internal Notification()
        {
        }

        public int Icon { get; internal set; }
        public NotificationFlags Flags { get; set; }
        public PendingIntent ContentIntent { get; set; }
        internal string ContentTitle { get; set; }
        internal string ContentText { get; set; }

        public class Builder : Java.Lang.Object
        {
            readonly Notification _n = new Notification();

            public Builder(Context context)
            {
            }

            public Builder SetSmallIcon(int icon) { _n.Icon = icon; return this; }
            public Builder SetContentTitle(string title) { _n.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { _n.ContentText = text; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
            public Builder SetAutoCancel(bool autoCancel) { SetFlag(NotificationFlags.AutoCancel, autoCancel); return this; }

            void SetFlag(NotificationFlags flag, bool on)
            {
                _n.Flags = on ? _n.Flags | flag : _n.Flags & ~flag;
            }

            public Notification Build()
            {
                return new Notification { Icon = _n.Icon, Flags = _n.Flags, ContentIntent = _n.ContentIntent, ContentTitle = _n.ContentTitle, ContentText = _n.ContentText };
            }
        }
    }

    /// <summary>Posts notifications to the device's status bar (Device.Notifications).</summary>
    public class NotificationManager : Java.Lang.Object
    {
        internal NotificationManager()
        {
        }

        public void Notify(int id, Notification notification)
        {
            Notify(null, id, notification);
        }

        public void Notify(string tag, int id, Notification notification)
        {
            Device.Require().PostNotification(tag, id, notification);
        }

        public void Cancel(int id)
        {
            Cancel(null, id);
        }

        public void Cancel(string tag, int id)
        {
            Device.Require().CancelNotification(tag, id);
        }
    }
}
