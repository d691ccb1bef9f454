using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;

namespace ModelsMFA
{
    /// <summary>
    /// The Android side of the platform interfaces of ModelsMobileCore: settings, files, device
    /// details, connectivity, the status bar, e-mail and free disk space. It is registered
    /// multi-instance and built with the "context" it is resolved with.
    /// </summary>
    public class PlatformAPIWrapperAndroid : IAppConfigStringReaderWriter, IAppTextFileReaderWriter, IHardwareInfoGetter, IInternetConnectionChecker, ISystemStatusBarNotifier, ISystemEmailer, IDiskInfo
    {
        /// <summary>
        /// One status bar slot for the app, so CancelNotificationMessage knows what to remove.
        /// </summary>
        const int STATUS_NOTIFICATION_ID = 1;

        Context _context;

        public PlatformAPIWrapperAndroid(Context context)
        {
            _context = context;
        }

        #region IAppConfigStringReaderWriter

        public void WriteConfigString(string key, string value)
        {
            ISharedPreferences prefs = _context.GetSharedPreferences(ConfigKeys.SHAREDPREF_FILENAME, FileCreationMode.Private);
            ISharedPreferencesEditor editor = prefs.Edit();
            editor.PutString(key, value);
            editor.Commit();
        }

        /// <summary>
        /// A key never written reads as an empty string, so callers can compare or ToUpper it.
        /// </summary>
        public string ReadConfigString(string key)
        {
            ISharedPreferences prefs = _context.GetSharedPreferences(ConfigKeys.SHAREDPREF_FILENAME, FileCreationMode.Private);
            return prefs.GetString(key, string.Empty);
        }

        #endregion

        #region IAppTextFileReaderWriter

        public void WriteTextFile(string filename, string value)
        {
            File.WriteAllText(Path.Combine(_context.FilesDir.AbsolutePath, filename), value);
        }

        /// <summary>
        /// A file never written throws FileNotFoundException; the cache readers catch it and start
        /// empty.
        /// </summary>
        public string ReadTextFile(string filename)
        {
            return File.ReadAllText(Path.Combine(_context.FilesDir.AbsolutePath, filename));
        }

        public void WritePublicTextFile(string filename, string value)
        {
            string path = GetPublicFilePath(filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, value);
        }

        /// <summary>
        /// Where WritePublicTextFile puts a file: the external storage folder, which other apps
        /// (the e-mail app) can read.
        /// </summary>
        public static string GetPublicFilePath(string filename)
        {
            return Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, filename);
        }

        #endregion

        #region IHardwareInfoGetter

        public string GetOperatingSystem()
        {
            return string.Format("Android {0}", Build.VERSION.Release);
        }

        public string GetModel()
        {
            return Build.Model;
        }

        public string GetManufacturer()
        {
            return Build.Manufacturer;
        }

        /// <summary>
        /// For example "Samsung SM-T510 (Android 10)".
        /// </summary>
        public string GetAllConsolidatedInfo()
        {
            return string.Format("{0} {1} ({2})", GetManufacturer(), GetModel(), GetOperatingSystem());
        }

        /// <summary>
        /// Fills the device fields of the package and returns the same package.
        /// </summary>
        public JSONSyncPackage AssignDeviceInfoToSyncPackage(JSONSyncPackage package)
        {
            package.ClientOS = GetOperatingSystem();
            package.HorizonClientVersion = GetVersionName();
            package.DeviceModel = GetModel();
            package.DeviceManufacturer = GetManufacturer();
            package.DeviceConsolidatedInfo = GetAllConsolidatedInfo();
            return package;
        }

        string GetVersionName()
        {
            return _context.PackageManager.GetPackageInfo(_context.PackageName, 0).VersionName;
        }

        #endregion

        #region IInternetConnectionChecker

        public Task<bool> InternetConnectionExists()
        {
            var connectivityManager = (ConnectivityManager)_context.GetSystemService(Context.ConnectivityService);
            NetworkInfo activeNetwork = connectivityManager.ActiveNetworkInfo;
            return Task.FromResult(activeNetwork != null && activeNetwork.IsConnected);
        }

        #endregion

        #region ISystemStatusBarNotifier

        /// <summary>
        /// Shows the message in the app's one status bar slot, replacing what was there. Tapping
        /// it opens the screen named by localClassName (an Activity's LocalClassName, which is the
        /// full Java class name, since the app's activity classes lie outside its package).
        /// </summary>
        public void ShowStatusNotificationMessage(string title, string message, int iconResourceID, string localClassName)
        {
            var intent = new Intent();
            intent.SetClassName(_context, localClassName);
            PendingIntent pendingIntent = PendingIntent.GetActivity(_context, 0, intent, PendingIntentFlags.UpdateCurrent);

            Notification notification = new Notification.Builder(_context)
                .SetContentTitle(title)
                .SetContentText(message)
                .SetSmallIcon(iconResourceID)
                .SetContentIntent(pendingIntent)
                .SetAutoCancel(true)
                .Build();

            var notificationManager = (NotificationManager)_context.GetSystemService(Context.NotificationService);
            notificationManager.Notify(STATUS_NOTIFICATION_ID, notification);
        }

        public void CancelNotificationMessage()
        {
            var notificationManager = (NotificationManager)_context.GetSystemService(Context.NotificationService);
            notificationManager.Cancel(STATUS_NOTIFICATION_ID);
        }

        #endregion

        #region ISystemEmailer

        /// <summary>
        /// Hands the message to the user's e-mail app (the user sends it there); false when no app
        /// takes it.
        /// </summary>
        public bool SendEmailWithAttachment(string targetEmail, string subject, string body, string pathToAttachment)
        {
            var attachment = new Java.IO.File(pathToAttachment);
            var email = new Intent(Intent.ActionSend);
            email.SetType("message/rfc822");
            email.PutExtra(Intent.ExtraEmail, new string[] { targetEmail });
            email.PutExtra(Intent.ExtraSubject, subject);
            email.PutExtra(Intent.ExtraText, body);
            email.PutExtra(Intent.ExtraStream, Android.Net.Uri.FromFile(attachment));

            Intent chooser = Intent.CreateChooser(email, _context.GetString(HorizonForAndroid.Resource.String.ChooseEmailProgIntent));
            chooser.AddFlags(ActivityFlags.NewTask);
            try
            {
                _context.StartActivity(chooser);
            }
            catch (ActivityNotFoundException)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region IDiskInfo

        /// <summary>
        /// Free space of the folder the app writes its files to.
        /// </summary>
        public long GetFreeDiskSpaceInKiloBytes()
        {
            var stat = new StatFs(_context.FilesDir.AbsolutePath);
            return stat.AvailableBytes / 1024;
        }

        #endregion
    }
}
