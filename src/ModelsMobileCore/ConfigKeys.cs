/*
 * Holds constants shared by the app: a cap on images per inspection, the name of the
 * shared-preferences file, and the key names for the stored login values and for the display,
 * captioning, logging, gallery and sync settings.
 */
namespace ModelsMobileCore
{
    public class ConfigKeys
    {
        public const int MAX_IMAGES_PER_INSPECTION = 200;

        /// <summary>
        /// The SHAREDPREF_ key constants below are entry names used with this file.
        /// </summary>
        public const string SHAREDPREF_FILENAME = "HorizonForAndroidPrefs";
        public const string SHAREDPREF_USERNAME = "Username";
        public const string SHAREDPREF_PASSWORD = "Password";
        public const string SHAREDPREF_USERID = "UID";
        public const string SHAREDPREF_CATGETINCOMPLETE = "CategoryGetIncomplete";

        public const string SHAREDPREF_HIDEFIRST9TABS = "HideFirst9Tabs";
        public const string SHAREDPREF_DEFAULTCATEGORY = "DefaultCategory";
        public const string SHAREDPREF_USEAUTOCAPTIONING = "UseAutoCaptioning";
        public const string SHAREDPREF_USEAUTOHTMLMOBILELOGGING = "UseAutoHtmlMobileLogging";
        public const string SHAREDPREF_UNUSEDPHOTOGALLERYOPEN = "UnusedPhotoGalleryOpen";
        public const string SHAREDPREF_USEAUTOSYNC = "UseAutoSync";
    }
}
