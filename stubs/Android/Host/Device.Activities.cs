// Part of the plain Android stand-in (Mono.Android): the device's activity stack -- launches (flags ClearTop and
// SingleTop, launch mode, NoHistory), Finish and Back bringing back the one below, activity results, and the
// intents for other apps (recorded; the speech recognizer answers with the device's spoken phrase).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;

namespace Android.Host
{
    public sealed partial class Device
    {
        sealed class PendingLaunch
        {
            public Intent Intent;
            public Activity Caller;
            public int RequestCode;
        }

        internal readonly List<Activity> Stack = new List<Activity>();
        readonly object _navLock = new object();
        readonly List<PendingLaunch> _pending = new List<PendingLaunch>();
        bool _navPosted;

        /// <summary>StartActivity / StartActivityForResult of a context (any thread); the launch happens on the main looper.</summary>
        internal void StartFrom(Activity caller, Intent intent, int requestCode)
        {
            var type = intent.ComponentType;
            if (type == null && intent.ClassName != null)
                throw new ActivityNotFoundException("Unable to find explicit activity class {" + PackageName + "/" + intent.ClassName + "}; have you declared this activity in your AndroidManifest.xml?");
            if (type == null)
            {
                // An intent that no class of the app handles opens no other app here. A chooser is
                // unwrapped to the intent it carries and recorded, and no chooser is shown.
                var target = intent.Action == Intent.ActionChooser ? (intent.GetParcelableExtra(Intent.ExtraIntent) as Intent) ?? intent : intent;
                Record(ExternalIntentList, target);
                if (caller != null && requestCode >= 0)
                    Post(() => AnswerExternal(caller, target, requestCode));
                return;
            }
            lock (_navLock)
                _pending.Add(new PendingLaunch { Intent = intent, Caller = requestCode >= 0 ? caller : null, RequestCode = requestCode });
            PostNavigation();
        }

        /// <summary>Another app answers a request for a result: the recognizer with the spoken phrase, others cancel.</summary>
        void AnswerExternal(Activity caller, Intent intent, int requestCode)
        {
            // The speech recognizer answers Ok with the device's SpokenPhrase as its only result.
            // Every other app, and the recognizer when no phrase is set, answers Canceled without
            // showing anything.
            var code = Result.Canceled;
            Intent data = null;
            if (intent.Action == Android.Speech.RecognizerIntent.ActionRecognizeSpeech && SpokenPhrase != null)
            {
                code = Result.Ok;
                data = new Intent();
                data.PutStringArrayListExtra(Android.Speech.RecognizerIntent.ExtraResults, new List<string> { SpokenPhrase });
            }
            caller.PendingResults.Add(new Activity.PendingResult { RequestCode = requestCode, ResultCode = code, Data = data });
            if (caller.State == ActivityState.Resumed)
            {
                caller.PerformPause();
                caller.PerformResume();
            }
        }

        internal void PostNavigation()
        {
            lock (_navLock)
            {
                if (_navPosted)
                    return;
                _navPosted = true;
            }
            Post(ProcessNavigation);
        }

        void ProcessNavigation()
        {
            lock (_navLock)
                _navPosted = false;
            bool more = false;
            try
            {
                while (FatalException == null && Current == this)
                {
                    PendingLaunch next = null;
                    lock (_navLock)
                    {
                        if (_pending.Count > 0)
                        {
                            next = _pending[0];
                            _pending.RemoveAt(0);
                        }
                    }
                    if (next != null)
                        DoLaunch(next);
                    else if (!SettleFinishing())
                        break;
                }
            }
            finally
            {
                lock (_navLock)
                    more = _pending.Count > 0;
                if ((more || Stack.Any(a => a.IsFinishing)) && FatalException == null && Current == this)
                    PostNavigation();
            }
        }

        void DoLaunch(PendingLaunch launch)
        {
            var type = launch.Intent.ComponentType;
            var flags = launch.Intent.Flags;
            var attr = type.GetCustomAttribute<ActivityAttribute>(false);
            // Only SingleTop is honoured among launch modes. SingleTask and SingleInstance
            // activities start as new instances here, unlike Android, which reuses the existing
            // instance.
            bool singleTop = (flags & ActivityFlags.SingleTop) != 0 || (attr != null && attr.LaunchMode == LaunchMode.SingleTop);
            var top = Stack.LastOrDefault(a => !a.IsFinishing);

            if ((flags & ActivityFlags.ClearTop) != 0)
            {
                int idx = Stack.FindLastIndex(a => a.GetType() == type && !a.IsFinishing);
                if (idx >= 0)
                {
                    var existing = Stack[idx];
                    for (int i = idx + 1; i < Stack.Count; i++)
                        Stack[i].MarkFinishing();
                    if (singleTop)
                    {
                        foreach (var a in Stack.Where(a => a.State == ActivityState.Resumed).ToList())
                            a.PerformPause();
                        existing.PerformNewIntent(launch.Intent);
                        BringToFront(existing);
                        return;
                    }
                    existing.MarkFinishing();
                }
            }
            else if (singleTop && top != null && top.GetType() == type)
            {
                if (top.State == ActivityState.Resumed)
                    top.PerformPause();
                top.PerformNewIntent(launch.Intent);
                BringToFront(top);
                return;
            }

            var prev = Stack.LastOrDefault();
            if (prev != null && prev.State == ActivityState.Resumed)
                prev.PerformPause();
            var act = (Activity)Activator.CreateInstance(type, true);
            act.AttachActivity(Application, launch.Intent, launch.Caller, launch.RequestCode);
            Stack.Add(act);
            act.PerformCreate(null);
            if (act.IsFinishing)
                return;
            act.PerformStart();
            act.PerformResume();
            PostOptionsMenu(act);
            foreach (var a in Stack.Where(a => a != act).ToList())
            {
                if (a.State == ActivityState.Resumed)
                    a.PerformPause();
                if (a == prev && a.NoHistory)
                    a.MarkFinishing();
                if (a.State == ActivityState.Paused || a.State == ActivityState.Started)
                    a.PerformStop();
            }
        }

        /// <summary>Destroys the topmost finishing activity, bringing back the one below when it was on top. False when none.</summary>
        bool SettleFinishing()
        {
            var finishing = Stack.LastOrDefault(a => a.IsFinishing);
            if (finishing == null)
                return false;
            bool wasTop = finishing == Stack.Last();
            if (finishing.State == ActivityState.Resumed)
                finishing.PerformPause();
            if (finishing.ResultTo != null && finishing.RequestCode >= 0)
            {
                finishing.ResultTo.PendingResults.Add(new Activity.PendingResult
                {
                    RequestCode = finishing.RequestCode,
                    ResultCode = finishing.ResultCode,
                    Data = finishing.ResultData
                });
            }
            if (wasTop)
            {
                var next = Stack.LastOrDefault(a => a != finishing && !a.IsFinishing);
                if (next != null)
                    BringToFront(next);
            }
            if (finishing.State == ActivityState.Paused || finishing.State == ActivityState.Started)
                finishing.PerformStop();
            Stack.Remove(finishing);
            finishing.PerformDestroy();
            DismissDialogsOf(finishing);
            if (OpenContextMenu != null && OpenContextMenu.Activity == finishing)
                OpenContextMenu = null;
            return true;
        }

        void BringToFront(Activity a)
        {
            if (a.State == ActivityState.Stopped)
            {
                a.PerformRestart();
                a.PerformStart();
            }
            else if (a.State == ActivityState.Created)
            {
                a.PerformStart();
            }
            if (a.State == ActivityState.Started || a.State == ActivityState.Paused)
                a.PerformResume();
        }

        void PostOptionsMenu(Activity a)
        {
            Post(() =>
            {
                if (a.State != ActivityState.Destroyed && !a.IsFinishing)
                    a.CreateOptionsMenu();
            });
        }

        void DismissDialogsOf(Activity a)
        {
            foreach (var d in Dialogs.Where(d => d.OwnerActivity == a))
                d.Dismiss();
        }

        /// <summary>Shows the view's context menu when its activity registered it; true when a menu opened.</summary>
        internal bool ShowContextMenuFor(View view, IContextMenuContextMenuInfo info)
        {
            var activity = view.Context as Activity;
            if (activity == null || !activity.ContextMenuViews.Contains(view))
                return false;
            var menu = new MenuImpl(activity, info);
            activity.OnCreateContextMenu(menu, view, info);
            if (menu.Size() == 0)
                return false;
            OpenContextMenu = new ShownContextMenu { Activity = activity, Menu = menu };
            return true;
        }
    }
}
