using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;
using TinyMessenger;

namespace HorizonForAndroid
{
    /// <summary>
    /// Lists the templates RWBaseActivity put in _app.Templates. Tapping one applies it to the
    /// current inspection on the server; the applied items then come back with a full sync.
    /// </summary>
    [Activity(Label = "Horizon Mobile", Theme = "@style/Theme.AppCompat", MainLauncher = false)]
    public class RWApplyTemplateListActivity : RWBaseActivity
    {
        TinyMessageSubscriptionToken _appliedItemsReturnToken;
        TinyMessageSubscriptionToken _appliedItemsFailedToken;
        bool _applying = false;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.RWApplyTemplateList);

            using (var listView = FindViewById<ListView>(Resource.Id.templateListView))
            {
                listView.Adapter = new TemplateListAdapter(this) { Items = _app.Templates };
                // The row id is the template id (TemplateListAdapter.GetItemId).
                listView.ItemClick += async (sender, e) => { await ApplyTemplate((int)e.Id); };
            }
        }

        async Task ApplyTemplate(int templateID)
        {
            // One template at a time.
            if (_applying)
                return;

            if (!await RequiredInternetConnectionExists())
                return;

            _applying = true;
            ShowProgressNew(GetString(Resource.String.ApplyingTemplate));

            try
            {
                var templateLogic = new TemplateLogic(_app.MessageHub, _app.ConstructHttpUtil(), _app.ConstructSerializer(), _app.ConstructRESTUrls());

                var appliedCount = await templateLogic.ApplyTemplateAsync(_app.CurrentUserID, _app.RWContext.Inspection.InspectionID, templateID);

                if (appliedCount > 0)
                {
                    Toast.MakeText(this, String.Format(GetString(Resource.String.TotalTemplateItemsApplied), appliedCount), ToastLength.Long).Show();
                    // The progress dialog stays up until the sync answers.
                    await SyncAppliedItems();
                }
                else
                {
                    HideProgressNew();
                    _applying = false;
                    Toast.MakeText(this, GetString(Resource.String.NoTemplateItemsApplied), ToastLength.Long).Show();
                }
            }
            catch (Exception ex)
            {
                HideProgressNew();
                _applying = false;
                Toast.MakeText(this, ex.Message, ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// The applied items exist only on the server, so they are fetched as Home's full sync
        /// does: the entries awaiting sync go up, and the user's whole inspection data comes back
        /// in their place.
        /// </summary>
        async Task SyncAppliedItems()
        {
            JSONSyncPackage package = _app.DataCache.GetPackageWithItemsAwaitingSync();
            package.UserID = _app.CurrentUserID;
            package = _app.ConstructHardwareInfoGetter().AssignDeviceInfoToSyncPackage(package);

            _appliedItemsReturnToken = _app.MessageHub.Subscribe<JSONSyncPackageMessage>(m => RunOnUiThread(() => AppliedItemsReturned(m.Content)));
            _appliedItemsFailedToken = _app.MessageHub.Subscribe<SyncUploadFailedMessage>(m => RunOnUiThread(() => AppliedItemsFailed(m.Content)));

            await _app.ConstructJSONSyncPackageService().SyncToRemoteServer(package, SyncMode.Full);
        }

        void AppliedItemsFailed(string result)
        {
            _appliedItemsReturnToken.Dispose();
            _appliedItemsFailedToken.Dispose();
            HideProgressNew();
            _applying = false;

            Toast.MakeText(this, String.Format(GetString(Resource.String.sync_failed_message), result), ToastLength.Long).Show();
        }

        void AppliedItemsReturned(JSONSyncPackage syncResults)
        {
            _appliedItemsReturnToken.Dispose();
            _appliedItemsFailedToken.Dispose();

            try
            {
                if (syncResults.ClientOS != "SYNCERROR")
                {
                    _app.DataCache = syncResults.CleanPackage(_app.Inspections).PlaceDefaultInspectionsInPackage(_app.Inspections);
                    _app.ConstructHardwareInfoGetter().AssignDeviceInfoToSyncPackage(_app.DataCache);
                    _app.WriteDataCacheToDisk();
                }
                else
                {
                    Toast.MakeText(this, GetString(Resource.String.bad_sync_alert), ToastLength.Short).Show();
                }
            }
            catch (Exception ex)
            {
                _app.ConstructErrorLogger().LogException("Error in AppliedItemsReturned", ex.Message, ex.StackTrace);
            }
            finally
            {
                HideProgressNew();
            }

            // Back to the categories: the screens above it were built from the old cache, and
            // rebuilt ones show the applied items.
            var intent = new Intent(this, typeof(RWNavActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
            Finish();
        }
    }
}
