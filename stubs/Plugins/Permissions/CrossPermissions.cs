// Stands for Plugin.Permissions: a permission group is granted when every Android permission in it is.
// Checks ask the current activity's CheckSelfPermission and requests go through its RequestPermissions;
// the device answers from its permission setting (Android.Host.Device.GrantedPermissions) by calling the
// activity's OnRequestPermissionsResult, which the app forwards to PermissionsImplementation.Current.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Plugin.CurrentActivity;
using Plugin.Permissions.Abstractions;
using AndroidPermission = Android.Content.PM.Permission;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current { get { return PermissionsImplementation.Current; } }
    }

    public class PermissionsImplementation : IPermissions
    {
        const int PermissionCode = 25;

        readonly object _lock = new object();
        TaskCompletionSource<Dictionary<Permission, PermissionStatus>> _pending;
        Permission[] _pendingPermissions;

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        static string[] AndroidNames(Permission permission)
        {
            switch (permission)
            {
                case Permission.Camera: return new[] { "android.permission.CAMERA" };
                case Permission.Storage: return new[] { "android.permission.READ_EXTERNAL_STORAGE", "android.permission.WRITE_EXTERNAL_STORAGE" };
                // Only Camera and Storage have Android names in this stub, so any other group
                // checks as Unknown and is never requested. Plugin.Permissions maps its other
                // groups to their Android permissions too.
                default: return new string[0];
            }
        }

        static PermissionStatus Check(Context context, Permission permission)
        {
            var names = AndroidNames(permission);
            if (context == null || names.Length == 0)
                return PermissionStatus.Unknown;
            return names.All(n => context.CheckSelfPermission(n) == AndroidPermission.Granted)
                ? PermissionStatus.Granted
                : PermissionStatus.Denied;
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(Check(CrossCurrentActivity.Current.Activity, permission));
        }

        /// <summary>
        /// Groups already granted answer at once; the rest are asked of the device in one request,
        /// and the task finishes when OnRequestPermissionsResult brings the answer.
        /// </summary>
        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var activity = CrossCurrentActivity.Current.Activity;
            var results = new Dictionary<Permission, PermissionStatus>();
            var toRequest = new List<Permission>();
            foreach (var permission in permissions.Distinct())
            {
                var status = Check(activity, permission);
                if (status == PermissionStatus.Denied)
                    toRequest.Add(permission);
                else
                    results[permission] = status;
            }
            if (toRequest.Count == 0)
                return results;

            // A new request replaces one still waiting for its answer; that one is cancelled.
            TaskCompletionSource<Dictionary<Permission, PermissionStatus>> pending, replaced;
            lock (_lock)
            {
                replaced = _pending;
                pending = _pending = new TaskCompletionSource<Dictionary<Permission, PermissionStatus>>(TaskCreationOptions.RunContinuationsAsynchronously);
                _pendingPermissions = toRequest.ToArray();
            }
            if (replaced != null)
                replaced.TrySetCanceled();

            activity.RequestPermissions(toRequest.SelectMany(AndroidNames).ToArray(), PermissionCode);
            var answered = await pending.Task;
            foreach (var pair in answered)
                results[pair.Key] = pair.Value;
            return results;
        }

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, AndroidPermission[] grantResults)
        {
            TaskCompletionSource<Dictionary<Permission, PermissionStatus>> pending;
            var results = new Dictionary<Permission, PermissionStatus>();
            lock (_lock)
            {
                if (requestCode != PermissionCode || _pending == null)
                    return;
                foreach (var permission in _pendingPermissions)
                {
                    var names = AndroidNames(permission);
                    bool granted = names.All(n =>
                    {
                        int index = System.Array.IndexOf(permissions, n);
                        return index >= 0 && index < grantResults.Length && grantResults[index] == AndroidPermission.Granted;
                    });
                    results[permission] = granted ? PermissionStatus.Granted : PermissionStatus.Denied;
                }
                pending = _pending;
                _pending = null;
                _pendingPermissions = null;
            }
            pending.SetResult(results);
        }
    }
}
