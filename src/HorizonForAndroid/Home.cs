/*
 * Home screen activity that starts the app's main flow. OnCreate warms the REST connections on a
 * background task and logs any faults, sets the Home layout, appends the app version to the title,
 * then runs the startup routine. Tapping the logo ten times toggles the app-wide load-testing
 * mode.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Java.Lang;
using TinyMessenger;
using System;
using System.Threading.Tasks;
using System.Diagnostics;
using Android.Content.Res;
using ServiceStack;
using ServiceStack.Text;

namespace HorizonForAndroid
{
	[Activity( MainLauncher = false, 
               Theme = "@style/Theme.AppCompat", 
               ConfigurationChanges =
        ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.Keyboard)]
	public partial class Home : GlobalBaseActivity
	{
	    /// <summary>
	    /// Counts logo taps for the life of the activity and is never reset.
	    /// </summary>
	    int _loadTestingModeClickCount = 0;

        IMenu _optionsMenu;
        TinyMessageSubscriptionToken _categoriesReturnToken;
        TinyMessageSubscriptionToken _inspectionsReturnToken;
        TinyMessageSubscriptionToken _syncReturnToken;
        TinyMessageSubscriptionToken _syncFailedToken;
        public static ProgressDialogFragment _progressDialogFragment;
        TinyMessageSubscriptionToken _userAttribsReturnToken;

        /// <summary>
        /// The listed ConfigurationChanges route orientation, screen size and keyboard changes here
        /// instead of recreating the activity, so its fields and layout survive.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }

        protected override void OnCreate (Bundle bundle)
		{
		    ServiceStack.Licensing.RegisterLicense("YOUR_SERVICESTACK_LICENSE_KEY");    
            base.OnCreate (bundle);

            var restUrls = _app.ConstructRESTUrls();

            // Warmup runs off the UI thread, so a slow or failing connection does not block
            // startup.
            Task.Factory.StartNew(() =>
                {
                    StaticWarmupConnection.Warmup(restUrls);
                })
                .ContinueWith((tsk) =>
                {
                    AggregateException aggExceptions = tsk.Exception.Flatten();
                    // Returning true marks each flattened inner exception as handled, so the fault
                    // is only logged and never rethrown.
                    aggExceptions.Handle((ex) =>
                    {
                        System.Console.WriteLine("Warmup error:" + ex.Message);
                        return true;
                    });
                }, TaskContinuationOptions.OnlyOnFaulted);

            SetHomeContentView();

            // The title becomes the existing title followed by the version name in parentheses.
            this.Title = string.Format("{0} ({1})", Title, _app.GetVersionName());

            RunStartupRoutine();
        }

        // Home's layout with its logo's ten-tap handler; each setting of the layout makes a new logo.
        void SetHomeContentView()
        {
            SetContentView(Resource.Layout.Home);

            var imgView = FindViewById<ImageView>(Resource.Id.logoImageView);
            imgView.Click += LogoImageView_Click;
        }

        void LogoImageView_Click(object sender, EventArgs e)
        {
            _loadTestingModeClickCount++;
            // Taps 10, 20, 30 and so on each flip the mode, so tap 10 switches it on and tap 20
            // switches it back off.
            if (_loadTestingModeClickCount % 10 == 0)
            {
                _app.LoadTestingModeOn = !_app.LoadTestingModeOn;
                Android.Widget.Toast.MakeText(this, $"DEV LOAD TESTING MODE ON = {_app.LoadTestingModeOn}", ToastLength.Long).Show();
            }
        }
    }
}
