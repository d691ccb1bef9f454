/*
 * Launcher activity shown first under the splash theme. It starts App Center analytics and crash
 * reporting, then opens the Home activity straight away.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace HorizonForAndroid
{
    /// <summary>
    /// NoHistory takes the splash off the back stack once Home opens, so pressing Back does not
    /// return to it.
    /// </summary>
    [Activity(MainLauncher = true, Label = "Horizon Mobile", Theme = "@style/Theme.Splash", NoHistory = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            AppCenter.Start("YOUR_APPCENTER_APP_SECRET",
               typeof(Analytics), typeof(Crashes));

            Intent startupWork = new Intent(BaseContext, typeof(Home));
            StartActivity(startupWork);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }
    }
}
