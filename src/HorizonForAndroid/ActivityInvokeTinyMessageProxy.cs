/*
 * Moves messenger deliveries onto an Android Activity's UI thread so that subscribers can touch
 * views. The hub passes each message and its subscription to Deliver.
 */
using System;
using Android.App;
using ModelsMobileCore;
using TinyMessenger;

namespace HorizonForAndroid
{
    public class ActivityInvokeTinyMessageProxy : ITinyMessageProxy
    {
        // Use a weak reference to avoid the proxy keeping the Activity in memory
        private readonly WeakReference _activity;

        public ActivityInvokeTinyMessageProxy(Activity activity)
        {
            _activity = new WeakReference(activity);
        }

        public void Deliver(
            ITinyMessage message,
            ITinyMessageSubscription subscription)
        {
            var activity = _activity.Target as Activity;

            // Once the Activity has been collected, the message is dropped silently and not
            // delivered.
            if (activity == null)
                return;

            activity.RunOnUiThread(() => subscription.Deliver(message));
        }
    }
}
