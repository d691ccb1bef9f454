using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using ModelsMobileCore;
using ModelsMFA;

namespace HorizonForAndroid
{
    /// <summary>
    /// Base of the app's screens. It is a support-library activity, so SupportFragmentManager
    /// serves ProgressDialogFragment, and it holds the checks and title bar colours every screen
    /// shares.
    /// </summary>
    public class GlobalBaseActivity : AppCompatActivity
    {
        /// <summary>
        /// Set in OnCreate from ApplicationContext. Subclasses may set it earlier themselves.
        /// </summary>
        protected HorizonForAndroidApp _app;

        /// <summary>
        /// Title bar colours of the categories, left to right; the tenth category starts over at
        /// the first colour.
        /// </summary>
        static readonly string[] _leftToRightCategoryColors = new string[]
        {
            "#1F5C99", "#2E7D32", "#C62828", "#6A1B9A", "#EF6C00",
            "#00838F", "#AD1457", "#5D4037", "#455A64"
        };

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _app = (HorizonForAndroidApp)this.ApplicationContext;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The crash handler restarts the app from the screen in front, so each screen
            // registers itself as it comes up.
            _app.SetCurrentActivity(this);
        }

        #region Title bar

        /// <summary>
        /// Colours the title bar for the category in RWContext. With no category chosen (ID 0 or
        /// below) the bar keeps its colour.
        /// </summary>
        public void SetTitlebar()
        {
            if (_app.RWContext == null || _app.RWContext.CategoryID <= 0)
                return;

            SetTitlebar(GetZeroBasedOrdinalForColorSetDisplayForCategoryID(_app.RWContext.CategoryID, _app.Categories));
        }

        /// <summary>
        /// Colours the title bar with the colour of the given left-to-right category position.
        /// </summary>
        public void SetTitlebar(int zeroBasedOrdinal)
        {
            var titlebarColor = HexToUIColor(GetColorForZeroBasedLeftToRightOrdinalPosition(zeroBasedOrdinal));
            if (this.SupportActionBar != null)
            {
                this.SupportActionBar.SetBackgroundDrawable(new ColorDrawable(titlebarColor));
            }
        }

        /// <summary>
        /// The position of the category among all categories as they are listed (standard ones
        /// first, each group by SortOrder); 0 when the ID is not among them.
        /// </summary>
        public static int GetZeroBasedOrdinalForColorSetDisplayForCategoryID(int categoryID, List<JSONCategory> categories)
        {
            var orderedCategories = categories.GetAllCategories();
            for (int i = 0; i < orderedCategories.Count; i++)
            {
                if (orderedCategories[i].PK_CategoryID == categoryID)
                    return i;
            }
            return 0;
        }

        /// <summary>
        /// A "#RRGGBB" colour for the position; positions past the last colour wrap around.
        /// </summary>
        public static string GetColorForZeroBasedLeftToRightOrdinalPosition(int zeroBasedOrdinal)
        {
            return _leftToRightCategoryColors[Math.Abs(zeroBasedOrdinal) % _leftToRightCategoryColors.Length];
        }

        /// <summary>
        /// "#RRGGBB" (or "RRGGBB") to an opaque colour.
        /// </summary>
        public static Android.Graphics.Color HexToUIColor(string hexColor)
        {
            var hex = hexColor.TrimStart('#');
            int red = Convert.ToInt32(hex.Substring(0, 2), 16);
            int green = Convert.ToInt32(hex.Substring(2, 2), 16);
            int blue = Convert.ToInt32(hex.Substring(4, 2), 16);
            return new Android.Graphics.Color(red, green, blue, 255);
        }

        #endregion

        #region Checks before an operation

        /// <summary>
        /// True when the device has a connection; otherwise tells the user the operation needs
        /// one and gives false.
        /// </summary>
        public async Task<bool> RequiredInternetConnectionExists()
        {
            bool connectionExists = await _app.ConstructInternetConnectionChecker().InternetConnectionExists();
            if (!connectionExists)
            {
                Toast.MakeText(this, Resource.String.ToastOperationRequiresAnInternetConnection, ToastLength.Long).Show();
            }
            return connectionExists;
        }

        public bool RequiredMinimumDiskSpaceExists()
        {
            return _app.ConstructDiskInfo().GetFreeDiskSpaceInKiloBytes() >= HorizonForAndroidApp.MINIMUM_KB_FOR_OPERATION;
        }

        public void ShowNotEnoughDiskSpaceWarning()
        {
            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
            alert.SetMessage(Resource.String.DiskSpaceLowMsg);
            alert.SetCancelable(false);
            alert.SetPositiveButton(Resource.String.OkayButton, delegate { return; });
            alert.Show();
        }

        #endregion

        /// <summary>
        /// Hands the error log (the public copy ErrorLogUtil writes) and the device details to the
        /// user's e-mail app; the user picks the recipient there.
        /// </summary>
        public void SendDiagnosticEmail()
        {
            var errorLogger = _app.ConstructErrorLogger();
            var pathToErrorLog = PlatformAPIWrapperAndroid.GetPublicFilePath(errorLogger.ERRORLOGFILENAME);
            var subject = string.Format("Horizon Mobile diagnostic log ({0})", _app.GetVersionName());
            var body = _app.ConstructHardwareInfoGetter().GetAllConsolidatedInfo();

            _app.ConstructSystemEmailer().SendEmailWithAttachment(string.Empty, subject, body, pathToErrorLog);
        }

        /// <summary>
        /// Keeps the orientation the screen started in, so a rotation does not move what the user
        /// is working on.
        /// </summary>
        public void LockActivityOrientationToStartup()
        {
            if (this.Resources.Configuration.Orientation == Orientation.Landscape)
            {
                this.RequestedOrientation = ScreenOrientation.Landscape;
            }
            else
            {
                this.RequestedOrientation = ScreenOrientation.Portrait;
            }
        }
    }
}
