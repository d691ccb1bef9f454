/*
 * Keeps the Plugin.CurrentActivity reference pointing at the latest activity that was created,
 * started or resumed. It does this by registering the application itself as the activity lifecycle
 * listener in OnCreate and unregistering it in OnTerminate.
 */
using System;
using Android.App;
using Android.Runtime;

namespace HorizonForAndroid
{
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Handle constructor that the Android runtime uses when it creates the managed application
        /// object.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer)
          : base(handle, transer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // Registration happens in the application's OnCreate, which runs before any activity
            // is created, so the first activity's callbacks are already caught.
            RegisterActivityLifecycleCallbacks(this);
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        /// <summary>
        /// The destroyed, paused, save-state and stopped callbacks do nothing, so the
        /// current-activity reference stays on the last activity set above.
        /// </summary>
        public void OnActivityDestroyed(Activity activity)
        {

        }

        public void OnActivityPaused(Activity activity)
        {

        }

        public void OnActivityResumed(Activity activity)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState)
        {

        }

        public void OnActivityStarted(Activity activity)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {

        }

    }
}
