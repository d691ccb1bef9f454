using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Host;
using Android.Widget;
using HorizonForAndroid;
using ModelsMobileCore;
using TinyIoC;
using TinyMessenger;

namespace HorizonMobile.Tests.Helpers
{
    /// <summary>
    /// The app on the stand-in device for one test: the server back at its seed, a fresh device
    /// data folder, HorizonForAndroidApp booted. Home's start stops at the ServiceStack licence
    /// line, so StartHome begins behind it. Tests using it join ServerFixture.Collection;
    /// a new harness per test (the app's container is static, as in one Android process, so its
    /// message hub is made anew here as a new process would).
    /// </summary>
    public sealed class AppHarness : IDisposable
    {
        public Device Device { get; private set; }
        public HorizonForAndroidApp App { get; private set; }
        public string DataFolder { get; private set; }

        public AppHarness(ServerFixture server)
        {
            server.Reset();
            DataFolder = Path.Combine(Path.GetTempPath(), "horizon-apptest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            Device = new Device { DataFolder = DataFolder };
            Boot();
        }

        void Boot()
        {
            TinyIoCContainer.Current.Register<ITinyMessengerHub, TinyMessengerHub>();
            Home._progressDialogFragment = null;
            // The app's static counters start from zero, as in a new process: auto sync's skip
            // counter and the entry counter of the background HTML log.
            typeof(RWBaseActivity).GetField("_skippedAutoSyncs", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
            typeof(HorizonForAndroidApp).GetField("_itemEntryCounter", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
            App = (HorizonForAndroidApp)Device.Boot(typeof(HorizonForAndroidApp));
            App.MessageHub.Subscribe<JSONSyncPackageMessage>(m => _syncsAnswered++);
            App.MessageHub.Subscribe<SyncUploadFailedMessage>(m => _syncsAnswered++);
        }

        /// <summary>
        /// The same device and data folder in a new process: shuts the app down and boots it again.
        /// </summary>
        public void Restart()
        {
            Device.Shutdown();
            Boot();
        }

        /// <summary>
        /// The real start from SplashActivity (it ends at the licence check in Home.OnCreate).
        /// </summary>
        public void Launch()
        {
            Device.Launch();
        }

        /// <summary>
        /// Home's start from behind the licence line: its app, its layout and RunStartupRoutine,
        /// then OnStart/OnResume; runs until idle.
        /// </summary>
        public Home StartHome()
        {
            var home = Device.Attach<Home>();
            Device.RunOnMain(() =>
            {
                typeof(GlobalBaseActivity).GetField("_app", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(home, home.ApplicationContext);
                typeof(Home).GetMethod("SetHomeContentView", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(home, null);
                typeof(Home).GetMethod("RunStartupRoutine", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(home, null);
            });
            Device.Resume(home);
            Device.RunUntilIdle();
            return home;
        }

        /// <summary>
        /// Types the user and password on the login screen and taps login; runs until the login is
        /// answered and, when it succeeds, its work (the list, categories, full sync) is done.
        /// </summary>
        public void TypeLogin(string username, string password)
        {
            Device.Type("username", username);
            Device.Type("password", password);
            var answered = _syncsAnswered;
            Device.Tap("loginbutton");
            Device.RunUntil(() => Device.View<Button>("loginbutton") == null || Device.View<Button>("loginbutton").Enabled);
            if (Device.View<Button>("loginbutton") == null)
                RunUntilSynced(answered);
        }

        /// <summary>
        /// StartHome with nothing saved, then logs in on the login screen; Home is showing the
        /// user's inspections afterwards.
        /// </summary>
        public Home LoginAs(string username = ServerFixture.User1Name, string password = ServerFixture.User1Password)
        {
            var home = StartHome();
            TypeLogin(username, password);
            if (!Device.RunUntil(() => InspectionRows > 0))
                throw new InvalidOperationException("The inspection list did not show after logging in as " + username + ".");
            return home;
        }

        /// <summary>
        /// Saves a login on the device as the login screen does (Home then starts from the caches).
        /// </summary>
        public void SaveLogin(string username, string password, Guid userID)
        {
            App.ConstructLocalHorizonLoginSettingsReaderWriter().SetLocalHorizonLoginSettings(username, password, userID.ToString());
        }

        /// <summary>
        /// Full and quick syncs answered so far (the server's package or a failure).
        /// </summary>
        public int SyncsAnswered { get { return _syncsAnswered; } }
        int _syncsAnswered;

        /// <summary>
        /// Runs until a sync answered after the given count has been handled by the screen and no
        /// progress dialog shows.
        /// </summary>
        public bool RunUntilSynced(int answeredBefore)
        {
            return Device.RunUntil(() => _syncsAnswered > answeredBefore && !ProgressShowing);
        }

        public bool ProgressShowing
        {
            get { return Device.TopActivity is Android.Support.V7.App.AppCompatActivity a && a.SupportFragmentManager.FindFragmentByTag("progressfragment") != null; }
        }

        /// <summary>
        /// Rows of Home's inspection list (0 when it is not showing).
        /// </summary>
        public int InspectionRows
        {
            get { return Device.View<ListView>("homeListView")?.Adapter?.Count ?? 0; }
        }

        /// <summary>
        /// Taps the inspection's row on Home; runs until the categories screen shows.
        /// </summary>
        public RWNavActivity OpenInspection(int inspectionID)
        {
            var list = Device.View<ListView>("homeListView");
            var position = Enumerable.Range(0, list.Adapter.Count).First(i => list.Adapter.GetItemId(i) == inspectionID);
            Device.ClickRow(list, position);
            Device.RunUntil(() => Device.TopActivity is RWNavActivity);
            Device.RunUntilIdle();
            return (RWNavActivity)Device.TopActivity;
        }

        public void Dispose()
        {
            Device.Shutdown();
            try
            {
                Directory.Delete(DataFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
