/*
 * Declares an activity that only runs the base OnCreate, setting no layout or camera behavior of
 * its own.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Plugin.Permissions;
using Android.Graphics;

namespace HorizonForAndroid
{
    [Activity(Label = "My Activity")]
    public class IntegratedCameraActivity : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }
    }
}
