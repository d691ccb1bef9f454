// Part of the plain Android stand-in (Mono.Android): the device that runs an app on the stand-in (the host's part).
// It owns the main looper (the thread that calls the driving methods is the main thread while it does), the
// activity stack, the app's resources, the device settings and what the app showed (toasts, dialogs,
// notifications, intents for other apps).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Host
{
    /// <summary>
    /// The stand-in Android device: boots an app, drives it like a user and reads what it shows.
    /// <para>Settings (set before <see cref="Boot(Type)"/>; none has a built-in answer except the network):
    /// <see cref="DataFolder"/> (required: the app's files, shared preferences and "sdcard" go under it),
    /// <see cref="NetworkConnected"/> (true by default), <see cref="CameraPicturePath"/>, <see cref="GalleryPicturePath"/>,
    /// <see cref="SpokenPhrase"/> (what the speech recognizer hears; null: the recognizer is cancelled),
    /// <see cref="ScannedCard"/>, <see cref="GrantedPermissions"/> (Android permission names, e.g. "android.permission.CAMERA"),
    /// <see cref="AppFolder"/> (where Resources/ and Properties/AndroidManifest.xml are; default: the app assembly's folder).
    /// <see cref="Current"/> is the booted device (plug-in stand-ins read the settings from it).</para>
    /// <para>Start: <see cref="Boot(Type)"/> / <see cref="Boot(Assembly)"/> (creates the Application, runs OnCreate),
    /// <see cref="Launch"/> (the MainLauncher activity), <see cref="StartActivity(Intent)"/> (like "am start"),
    /// <see cref="Attach{T}"/> (puts an activity on top without running its OnCreate) and <see cref="Resume"/>
    /// (runs the rest of its start), <see cref="Shutdown"/> (clears everything; the next test boots again).</para>
    /// <para>Main thread: <see cref="RunOnMain(Action)"/>, <see cref="RunUntil"/> (condition, timeout),
    /// <see cref="RunUntilIdle"/>, <see cref="RunFor"/>. Every driving method runs on the calling thread as the main
    /// thread and then runs the messages that are due. An exception app code does not catch on the main thread
    /// goes to AndroidEnvironment.UnhandledExceptionRaiser first; unless a handler marks it handled it ends the
    /// run: <see cref="FatalException"/> is set and every later driving call throws <see cref="AppCrashedException"/>.</para>
    /// <para>Act: <see cref="Tap(View)"/>, <see cref="Type(EditText, string)"/> (raises TextChanged),
    /// <see cref="ClickRow(AdapterView, int)"/>, <see cref="LongClickRow(AdapterView, int)"/> (long-click listener, else the
    /// context menu when registered), <see cref="PickSpinnerRow(Spinner, int)"/>, <see cref="ChooseOptionsMenuItem(int)"/>,
    /// <see cref="ChooseContextMenuItem(int)"/>, <see cref="PressDialogButton(DialogButtonType)"/> / by text,
    /// <see cref="PressBack"/>, <see cref="TouchImage(ImageView, float, float)"/>. Views may be given by their id name.</para>
    /// <para>Read: <see cref="TopActivity"/>, <see cref="Activities"/>, <see cref="Title"/>, <see cref="View{T}(string)"/>,
    /// <see cref="Rows(AdapterView)"/>, <see cref="Toasts"/>, <see cref="Dialogs"/>, <see cref="Alert"/>,
    /// <see cref="DialogTitle"/>, <see cref="DialogMessage"/>, <see cref="DialogButtons"/>, <see cref="OptionsMenuItems"/>,
    /// <see cref="ContextMenuItems"/>, <see cref="Notifications"/>, <see cref="ExternalIntents"/>,
    /// <see cref="FatalException"/>.</para>
    /// </summary>
    public sealed partial class Device
    {
        public static Device Current { get; private set; }

        internal static Device Require()
        {
            var d = Current;
            if (d == null)
                throw new InvalidOperationException("No Android stand-in device is booted (Android.Host.Device.Boot).");
            return d;
        }

        // ---- settings ----
        public string DataFolder { get; set; }
        public bool NetworkConnected { get; set; } = true;
        public string CameraPicturePath { get; set; }
        public string GalleryPicturePath { get; set; }
        public string SpokenPhrase { get; set; }
        public ScannedCard ScannedCard { get; set; }
        public ISet<string> GrantedPermissions { get; } = new HashSet<string>();
        public string AppFolder { get; set; }

        // ---- state ----
        public Application Application { get; private set; }
        public Exception FatalException { get; private set; }
        internal Looper MainLooper { get; private set; }
        internal AppResources Res { get; private set; }
        internal Assembly AppAssembly { get; private set; }

        Thread _mainThread;
        int _depth;
        readonly MainSyncContext _sync;
        internal readonly List<string> ToastList = new List<string>();
        internal readonly List<Dialog> DialogList = new List<Dialog>();
        internal readonly List<PostedNotification> NotificationList = new List<PostedNotification>();
        internal readonly List<Intent> ExternalIntentList = new List<Intent>();

        public Device()
        {
            MainLooper = new Looper();
            _sync = new MainSyncContext(this);
        }

        internal bool IsMainThread { get { return _depth > 0 && Thread.CurrentThread == _mainThread; } }

        internal string PackageName { get { return Res.PackageName; } }
        internal string AppDataPath { get { return Path.Combine(DataFolder, "data", PackageName); } }
        internal string ExternalStoragePath { get { return Path.Combine(DataFolder, "sdcard"); } }

        internal void Record<T>(List<T> list, T item)
        {
            lock (list)
                list.Add(item);
        }

        static IReadOnlyList<T> Snapshot<T>(List<T> list)
        {
            lock (list)
                return list.ToArray();
        }

        // ---- boot and shutdown ----

        /// <summary>Boots the app of the assembly: its [Application] class (or a plain Application), then OnCreate.</summary>
        public Application Boot(Assembly appAssembly)
        {
            var appType = appAssembly.GetTypes().FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
            return Boot(appType ?? typeof(Application), appAssembly);
        }

        /// <summary>Boots the given Application class (its (IntPtr, JniHandleOwnership) constructor when it has one), then OnCreate.</summary>
        public Application Boot(Type applicationType)
        {
            return Boot(applicationType, applicationType.Assembly);
        }

        Application Boot(Type applicationType, Assembly appAssembly)
        {
            if (string.IsNullOrEmpty(DataFolder))
                throw new InvalidOperationException("Device.DataFolder must be set before Boot.");
            if (Current != null)
                Current.Shutdown();
            Current = this;
            FatalException = null;
            ClearRecords();
            AppAssembly = appAssembly;
            if (AppFolder == null)
                AppFolder = Path.GetDirectoryName(appAssembly.Location);
            Res = new AppResources(appAssembly, AppFolder);
            Directory.CreateDirectory(AppDataPath);
            Directory.CreateDirectory(ExternalStoragePath);
            Drive(() =>
            {
                var jni = applicationType.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
                var app = jni != null
                    ? (Application)jni.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer })
                    : (Application)Activator.CreateInstance(applicationType, true);
                app.AttachApplication(new ContextImpl());
                Application = app;
                app.OnCreate();
            });
            return Application;
        }

        /// <summary>Starts the launcher activity (the [Activity(MainLauncher = true)] of the app, or the given type).</summary>
        public Activity Launch(Type activityType = null)
        {
            var type = activityType ?? AppAssembly.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
                && t.GetCustomAttribute<ActivityAttribute>(false) != null && t.GetCustomAttribute<ActivityAttribute>(false).MainLauncher);
            if (type == null)
                throw new InvalidOperationException("The app has no MainLauncher activity.");
            var intent = new Intent(Intent.ActionMain);
            intent.AddCategory(Intent.CategoryLauncher);
            intent.SetComponentType(type);
            intent.AddFlags(ActivityFlags.NewTask);
            return StartActivity(intent);
        }

        /// <summary>Starts an activity from outside the app (like "am start"); returns the top activity afterwards.</summary>
        public Activity StartActivity(Intent intent)
        {
            return Drive(() =>
            {
                StartFrom(null, intent, -1);
                return (Activity)null;
            }) ?? TopActivity;
        }

        /// <summary>
        /// Creates T and puts it on top of the stack (pausing and stopping the one below) with its Intent,
        /// Application and context wired, WITHOUT running OnCreate. Call <see cref="Resume"/> afterwards.
        /// </summary>
        public T Attach<T>(Intent intent = null) where T : Activity
        {
            return Drive(() =>
            {
                var act = (T)Activator.CreateInstance(typeof(T), true);
                intent = intent ?? new Intent();
                if (intent.ComponentType == null)
                    intent.SetComponentType(typeof(T));
                var prev = TopActivity;
                if (prev != null && prev.State == ActivityState.Resumed)
                    prev.PerformPause();
                act.AttachActivity(Application, intent, null, -1);
                act.State = ActivityState.Created;
                Stack.Add(act);
                if (prev != null && (prev.State == ActivityState.Paused || prev.State == ActivityState.Started))
                    prev.PerformStop();
                return act;
            });
        }

        /// <summary>Runs OnStart, OnResume and the options menu of an attached (or stopped) activity.</summary>
        public void Resume(Activity activity)
        {
            Drive(() => { BringToFront(activity); PostOptionsMenu(activity); });
        }

        /// <summary>Drops the app, its activities, dialogs and records; Current becomes null.</summary>
        public void Shutdown()
        {
            ClearRecords();
            AndroidEnvironment.Reset();
            Application = null;
            if (Current == this)
                Current = null;
        }

        void ClearRecords()
        {
            MainLooper.Clear();
            lock (_navLock)
                _pending.Clear();
            Stack.Clear();
            OpenContextMenu = null;
            foreach (var list in new System.Collections.IList[] { DialogList, NotificationList, ToastList, ExternalIntentList })
            {
                lock (list)
                    list.Clear();
            }
            lock (Preferences)
                Preferences.Clear();
            lock (_services)
                _services.Clear();
            ResourcesObject = null;
        }

        // ---- the main thread ----

        internal T Drive<T>(Func<T> action)
        {
            Enter();
            try
            {
                ThrowIfCrashed();
                T result = default(T);
                Guard(() => result = action());
                Drain();
                ThrowIfCrashed();
                return result;
            }
            finally
            {
                Exit();
            }
        }

        internal void Drive(Action action)
        {
            Drive<object>(() => { action(); return null; });
        }

        SynchronizationContext _outerContext;

        void Enter()
        {
            if (_depth > 0 && Thread.CurrentThread != _mainThread)
                throw new InvalidOperationException("The device is being driven by another thread.");
            if (_depth++ == 0)
            {
                _mainThread = Thread.CurrentThread;
                _outerContext = SynchronizationContext.Current;
                SynchronizationContext.SetSynchronizationContext(_sync);
            }
        }

        void Exit()
        {
            if (--_depth == 0)
                SynchronizationContext.SetSynchronizationContext(_outerContext);
        }

        void ThrowIfCrashed()
        {
            if (FatalException != null)
                throw new AppCrashedException(FatalException);
        }

        /// <summary>Runs app code on the main thread; what it does not catch goes the way of an uncaught exception.</summary>
        internal void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Crash(e);
            }
        }

        void Crash(Exception e)
        {
            if (FatalException != null)
                return;
            bool handled = false;
            try
            {
                handled = AndroidEnvironment.Raise(e);
            }
            catch (Exception)
            {
            }
            if (!handled)
                FatalException = e;
        }

        /// <summary>Runs every message that is due; the number run.</summary>
        int Drain()
        {
            int n = 0;
            while (FatalException == null)
            {
                var a = MainLooper.TakeDue();
                if (a == null)
                    break;
                Guard(a);
                n++;
            }
            return n;
        }

        internal void Post(Action action)
        {
            MainLooper.Enqueue(null, action, 0, null);
        }

        /// <summary>Runs the action on the main thread (then what is due).</summary>
        public void RunOnMain(Action action)
        {
            Drive(action);
        }

        /// <summary>Runs the looper until the condition holds (true) or the timeout passes (false).</summary>
        public bool RunUntil(Func<bool> condition, int timeoutMillis = 10000)
        {
            return Loop(condition, timeoutMillis, 0);
        }

        /// <summary>Runs the looper until nothing has run for quietMillis and nothing is due within it (or the timeout).</summary>
        public bool RunUntilIdle(int quietMillis = 300, int timeoutMillis = 10000)
        {
            return Loop(null, timeoutMillis, quietMillis);
        }

        /// <summary>Runs the looper for the given time.</summary>
        public void RunFor(int millis)
        {
            Loop(() => false, millis, 0);
        }

        bool Loop(Func<bool> condition, int timeoutMillis, int quietMillis)
        {
            Enter();
            try
            {
                var clock = System.Diagnostics.Stopwatch.StartNew();
                long lastWork = 0;
                while (true)
                {
                    ThrowIfCrashed();
                    if (Drain() > 0)
                        lastWork = clock.ElapsedMilliseconds;
                    ThrowIfCrashed();
                    if (condition != null && condition())
                        return true;
                    long next = MainLooper.NextDueIn();
                    if (condition == null && clock.ElapsedMilliseconds - lastWork >= quietMillis && (next < 0 || next > quietMillis))
                        return true;
                    long left = timeoutMillis - clock.ElapsedMilliseconds;
                    if (left <= 0)
                        return false;
                    long wait = Math.Min(left, next < 0 ? 20 : Math.Min(next, 20));
                    MainLooper.Wait((int)Math.Max(1, wait));
                }
            }
            finally
            {
                Exit();
            }
        }

        sealed class MainSyncContext : SynchronizationContext
        {
            readonly Device _device;

            public MainSyncContext(Device device)
            {
                _device = device;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                _device.MainLooper.Enqueue(null, () => d(state), 0, null);
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (_device.IsMainThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Post(s => { try { d(s); } finally { done.Set(); } }, state);
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }

        // ---- reading the screen ----

        public Activity TopActivity { get { return Stack.LastOrDefault(); } }

        /// <summary>The activity stack, bottom first.</summary>
        public IReadOnlyList<Activity> Activities { get { return Stack.ToArray(); } }

        public string Title { get { var a = TopActivity; return a == null ? null : a.Title; } }

        /// <summary>The view with that id name in the top activity (its content, its dialogs, its fragments), or null.</summary>
        public T View<T>(string idName) where T : View
        {
            return (T)View(idName);
        }

        public View View(string idName)
        {
            int id = Res.IdOf("id", idName);
            var a = TopActivity;
            if (a == null)
                return null;
            var v = a.FindViewById(id);
            if (v != null)
                return v;
            foreach (var d in Dialogs.Where(d => d.OwnerActivity == a).Reverse())
            {
                v = d.FindViewById(id);
                if (v != null)
                    return v;
            }
            return null;
        }

        /// <summary>The row views the list (or spinner) got from its adapter at its last layout.</summary>
        public IReadOnlyList<View> Rows(AdapterView list)
        {
            return Drive(() => { list.FlushLayout(); return list.Rows.ToArray(); });
        }

        public IReadOnlyList<View> Rows(string listIdName)
        {
            return Rows(ViewNamed<AdapterView>(listIdName));
        }

        public IReadOnlyList<string> Toasts { get { return Snapshot(ToastList); } }

        public string LastToast { get { return Toasts.LastOrDefault(); } }

        /// <summary>Dialogs showing now (alert dialogs and dialog fragments' dialogs), oldest first.</summary>
        public IReadOnlyList<Dialog> Dialogs { get { return Snapshot(DialogList); } }

        /// <summary>The newest showing AlertDialog, or null.</summary>
        public AlertDialog Alert { get { return Dialogs.OfType<AlertDialog>().LastOrDefault(); } }

        public string DialogTitle(Dialog dialog = null)
        {
            var d = dialog ?? Alert;
            return d == null ? null : d.TitleText;
        }

        public string DialogMessage(AlertDialog dialog = null)
        {
            var d = dialog ?? Alert;
            return d == null ? null : d.MessageText;
        }

        /// <summary>The button texts of the alert dialog: positive, negative, neutral (those it has).</summary>
        public IReadOnlyList<string> DialogButtons(AlertDialog dialog = null)
        {
            var d = dialog ?? Alert;
            return d == null ? new string[0] : d.ButtonTexts();
        }

        public IReadOnlyList<PostedNotification> Notifications { get { return Snapshot(NotificationList); } }

        /// <summary>Intents for other apps (VIEW of a URL, SEND, the speech recognizer ...).</summary>
        public IReadOnlyList<Intent> ExternalIntents { get { return Snapshot(ExternalIntentList); } }

        /// <summary>The top activity's options menu as the user opens it (after OnPrepareOptionsMenu).</summary>
        public IReadOnlyList<IMenuItem> OptionsMenuItems()
        {
            return Drive(() => PreparedOptionsMenu(TopActivity).Items.Cast<IMenuItem>().ToArray());
        }

        /// <summary>The open context menu's items (empty when none is open).</summary>
        public IReadOnlyList<IMenuItem> ContextMenuItems
        {
            get { var m = OpenContextMenu; return m == null ? new IMenuItem[0] : m.Menu.Items.Cast<IMenuItem>().ToArray(); }
        }

        // ---- acting ----

        T ViewNamed<T>(string idName) where T : View
        {
            var v = View(idName);
            if (v == null)
                throw new InvalidOperationException("No view with id '" + idName + "' on the screen of " + (TopActivity == null ? "(no activity)" : TopActivity.GetType().Name) + ".");
            return (T)v;
        }

        static void RequireUsable(View v)
        {
            if (!v.IsShownInternal)
                throw new InvalidOperationException("The view " + v + " is not shown.");
            if (!v.Enabled)
                throw new InvalidOperationException("The view " + v + " is disabled.");
        }

        public void Tap(View view)
        {
            Drive(() => { RequireUsable(view); view.PerformClick(); });
        }

        public void Tap(string idName)
        {
            Tap(ViewNamed<View>(idName));
        }

        /// <summary>Replaces the text of the EditText as typing does (TextChanged is raised).</summary>
        public void Type(EditText editText, string text)
        {
            Drive(() => { RequireUsable(editText); editText.RequestFocus(); editText.Text = text; });
        }

        public void Type(string idName, string text)
        {
            Type(ViewNamed<EditText>(idName), text);
        }

        public void ClickRow(AdapterView list, int position)
        {
            Drive(() => { RequireUsable(list); list.PerformItemClickAt(position); });
        }

        public void ClickRow(string listIdName, int position)
        {
            ClickRow(ViewNamed<AdapterView>(listIdName), position);
        }

        /// <summary>A long press on a row: the OnItemLongClickListener (or ItemLongClick), else the context menu when registered.</summary>
        public void LongClickRow(AdapterView list, int position)
        {
            Drive(() => { RequireUsable(list); list.PerformItemLongClickAt(position); });
        }

        public void LongClickRow(string listIdName, int position)
        {
            LongClickRow(ViewNamed<AdapterView>(listIdName), position);
        }

        public void PickSpinnerRow(Spinner spinner, int position)
        {
            Drive(() =>
            {
                RequireUsable(spinner);
                if (spinner.Adapter == null || position < 0 || position >= spinner.Adapter.Count)
                    throw new ArgumentOutOfRangeException("position");
                spinner.SetSelection(position);
            });
        }

        public void PickSpinnerRow(string spinnerIdName, int position)
        {
            PickSpinnerRow(ViewNamed<Spinner>(spinnerIdName), position);
        }

        Android.Views.MenuImpl PreparedOptionsMenu(Activity a)
        {
            if (a == null)
                throw new InvalidOperationException("No activity is showing.");
            if (a.OptionsMenu == null)
                a.CreateOptionsMenu();
            if (a.OptionsMenu == null || !a.OnPrepareOptionsMenu(a.OptionsMenu))
                throw new InvalidOperationException(a.GetType().Name + " shows no options menu.");
            return a.OptionsMenu;
        }

        public void ChooseOptionsMenuItem(int itemId)
        {
            Drive(() =>
            {
                var a = TopActivity;
                var menu = PreparedOptionsMenu(a);
                var item = menu.AllItems.FirstOrDefault(m => m.ItemId == itemId);
                if (item == null || !item.IsVisible || !item.IsEnabled)
                    throw new InvalidOperationException("The options menu of " + a.GetType().Name + " shows no item id " + itemId + ".");
                a.OnOptionsItemSelected(item);
            });
        }

        internal sealed class ShownContextMenu
        {
            public Activity Activity;
            public Android.Views.MenuImpl Menu;
        }

        internal ShownContextMenu OpenContextMenu;

        public void ChooseContextMenuItem(int itemId)
        {
            Drive(() =>
            {
                var open = OpenContextMenu;
                if (open == null)
                    throw new InvalidOperationException("No context menu is open.");
                var item = open.Menu.AllItems.FirstOrDefault(m => m.ItemId == itemId);
                if (item == null || !item.IsVisible || !item.IsEnabled)
                    throw new InvalidOperationException("The context menu shows no item id " + itemId + ".");
                OpenContextMenu = null;
                open.Activity.OnContextItemSelected(item);
            });
        }

        public void PressDialogButton(DialogButtonType which)
        {
            Drive(() =>
            {
                var d = Alert;
                if (d == null)
                    throw new InvalidOperationException("No alert dialog is showing.");
                if (!d.Press((int)which))
                    throw new InvalidOperationException("The dialog has no " + which + " button.");
            });
        }

        public void PressDialogButton(string text)
        {
            Drive(() =>
            {
                var d = Alert;
                if (d == null)
                    throw new InvalidOperationException("No alert dialog is showing.");
                int which;
                if (!d.TryFindButton(text, out which) || !d.Press(which))
                    throw new InvalidOperationException("The dialog has no button '" + text + "'.");
            });
        }

        /// <summary>Back: cancels the top dialog when it is cancelable (a non-cancelable one keeps it), else OnBackPressed.</summary>
        public void PressBack()
        {
            Drive(() =>
            {
                var a = TopActivity;
                if (a == null)
                    throw new InvalidOperationException("No activity is showing.");
                if (OpenContextMenu != null)
                {
                    OpenContextMenu = null;
                    return;
                }
                var d = Dialogs.LastOrDefault(x => x.OwnerActivity == a);
                if (d != null)
                {
                    if (d.IsCancelable)
                        d.Cancel();
                    return;
                }
                a.OnBackPressed();
            });
        }

        /// <summary>A touch (down, then up) at the point of the ImageView.</summary>
        public void TouchImage(ImageView view, float x, float y)
        {
            Drive(() =>
            {
                RequireUsable(view);
                view.DispatchTouch(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x, y, 0));
                view.DispatchTouch(MotionEvent.Obtain(0, 0, MotionEventActions.Up, x, y, 0));
            });
        }

        public void TouchImage(string idName, float x, float y)
        {
            TouchImage(ViewNamed<ImageView>(idName), x, y);
        }

        /// <summary>The name of the drawable resource an ImageView shows (null when it shows a bitmap or nothing).</summary>
        public string ImageResourceName(ImageView view)
        {
            return view.ImageResource == 0 ? null : Res.NameOf(view.ImageResource);
        }

        /// <summary>The colour last given to the view's SetBackgroundColor, or null.</summary>
        public Android.Graphics.Color? BackgroundColor(View view)
        {
            return view.BackgroundColor;
        }

        // ---- services the stand-in's classes ask for ----

        internal readonly Dictionary<string, SharedPreferences> Preferences = new Dictionary<string, SharedPreferences>();
        internal Android.Content.Res.Resources ResourcesObject;
        readonly Dictionary<string, Java.Lang.Object> _services = new Dictionary<string, Java.Lang.Object>();

        internal Java.Lang.Object SystemService(string name)
        {
            lock (_services)
            {
                Java.Lang.Object service;
                if (_services.TryGetValue(name, out service))
                    return service;
                switch (name)
                {
                    case Context.InputMethodService: service = new Android.Views.InputMethods.InputMethodManager(); break;
                    case Context.NotificationService: service = new NotificationManager(); break;
                    case Context.ConnectivityService: service = new Android.Net.ConnectivityManager(); break;
                    case Context.WindowService: service = new WindowManagerImpl(); break;
                    case Context.LayoutInflaterService: service = new LayoutInflater(Application); break;
                    default: return null;
                }
                _services[name] = service;
                return service;
            }
        }

        internal void ShowToast(string text)
        {
            Record(ToastList, text);
        }

        internal void ShowDialog(Dialog dialog)
        {
            lock (DialogList)
            {
                if (!DialogList.Contains(dialog))
                    DialogList.Add(dialog);
            }
        }

        internal void HideDialog(Dialog dialog)
        {
            lock (DialogList)
                DialogList.Remove(dialog);
        }

        internal void PostNotification(string tag, int id, Notification n)
        {
            lock (NotificationList)
            {
                NotificationList.RemoveAll(p => p.Id == id && p.Tag == tag);
                NotificationList.Add(new PostedNotification(tag, id, n));
            }
        }

        internal void CancelNotification(string tag, int id)
        {
            lock (NotificationList)
                NotificationList.RemoveAll(p => p.Id == id && p.Tag == tag);
        }
    }

    /// <summary>A run ended by an exception app code did not catch on the main thread.</summary>
    public class AppCrashedException : Exception
    {
        public AppCrashedException(Exception inner)
            : base("The app crashed: " + inner.GetType().FullName + ": " + inner.Message, inner)
        {
        }
    }

    /// <summary>The card the card scanner reads (device setting).</summary>
    public class ScannedCard
    {
        public string CardNumber { get; set; }
        public int ExpiryMonth { get; set; }
        public int ExpiryYear { get; set; }
        public string CardholderName { get; set; }
        public string PostalCode { get; set; }
        public string Cvv { get; set; }
    }

    /// <summary>A notification showing in the status bar.</summary>
    public sealed class PostedNotification
    {
        internal PostedNotification(string tag, int id, Notification n)
        {
            Tag = tag;
            Id = id;
            Notification = n;
        }

        public string Tag { get; private set; }
        public int Id { get; private set; }
        public Notification Notification { get; private set; }
        public string Title { get { return Notification.ContentTitle; } }
        public string Text { get { return Notification.ContentText; } }
        public int SmallIcon { get { return Notification.Icon; } }
    }
}
