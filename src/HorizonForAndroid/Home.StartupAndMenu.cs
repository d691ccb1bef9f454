/*
 * Drives the home screen's startup, options menu and login flow for the Home activity, moving data
 * between disk caches, the shared _app state and a remote server. RunStartupRoutine loads the
 * context, inspection list, inspection data and category caches from disk. It then either shows
 * the login view or chains PopulateInspectionList and PopulateCategories, and adds a full Sync
 * when categories had to be fetched. Server replies arrive as MessageHub messages whose
 * subscription tokens are kept in fields and disposed by the handlers, so each request's reply is
 * handled once. A progress fragment tagged "progressfragment" is shown before each remote step and
 * hidden when its result is handled, and both a successful login and the refresh menu item blank
 * the list and category disk caches and rerun the startup chain.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using TinyMessenger;
using ModelsMobileCore;
using Android.Text;
using Android.Views.InputMethods;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using ModelsMobileCoreProtobuf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Support.V4.App;

namespace HorizonForAndroid
{
    public partial class Home : GlobalBaseActivity
    {
        /// <summary>
        /// Resets the shared navigation context to a fresh state with an empty inspection and no
        /// selected node or notes; this must run before InitialLoadRWNavCache, which writes
        /// CategoryID into the object created here.
        /// </summary>
        void InitialLoadRWContextCache()
        {
            _app.RWContext = new CurrentRWContext()
            {
                CategoryID = 0,
                ClassificationID = 1,
                ClientSideCustomNotesWithDataID = null,
                Inspection = new InspectionForList(),
                NodeID = 0,
                ClientSideNodeWithDataID = null,
                SubCategoryID = 0
            };
        }
        /// <summary>
        /// Keeps the menu in _optionsMenu and inflates home_menu; returning true makes Android
        /// display it.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            this._optionsMenu = menu;
            base.OnCreateOptionsMenu(menu);

            this.MenuInflater.Inflate(Resource.Menu.home_menu, menu);
            return true;
        }
        /// <summary>
        /// Retitles the logging and sync items from stored config each time the menu is prepared;
        /// any stored value other than FALSE (compared case-insensitively), including an empty one,
        /// shows the "on" title.
        /// </summary>
        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            var loggingString = Resource.String.logging_on;
            if (_app.ConstructAppConfigStringReaderWriter().ReadConfigString("UseAutoHtmlMobileLogging").ToUpper() == "FALSE")
            {
                loggingString = Resource.String.logging_off;
            }
            // Items are addressed by position, so the logging entry must stay at index 3 and the
            // sync entry at index 4 of home_menu, or other items get these titles.
            menu.GetItem(3).SetTitle(loggingString);

            var syncString = Resource.String.sync_on;
            if (_app.ConstructAppConfigStringReaderWriter().ReadConfigString("UseAutoSync").ToUpper() == "FALSE")
            {
                syncString = Resource.String.sync_off;
            }
            menu.GetItem(4).SetTitle(syncString);

            return base.OnPrepareOptionsMenu(menu);
        }
        /// <summary>
        /// Returns true at once; the async handler runs synchronously up to its first await, so
        /// every case except refresh finishes before this returns.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            OnOptionsItemSelectedAsync(item);
            return true;
        }
        public async Task<bool> OnOptionsItemSelectedAsync(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menuitem_sync:
                    LoginSync();
                    return true;

                case Resource.Id.menuitem_sentdata:

                    // Example: 12.3456 MB logged since a Monday afternoon reads "Approx 12.35
                    // total MB transferred up/down since Monday, 3:05 PM", because "0.##" keeps at
                    // most two decimals.
                    Toast.MakeText(this, "Approx " + ModelsMobileCore.StaticHtmlTrafficLogger.TotalMegabytes.ToString("0.##") + " total MB transferred up/down since " + ModelsMobileCore.StaticHtmlTrafficLogger.TrackingStartTime.ToString("dddd, h:mm tt"), ToastLength.Long).Show();
                    return true;

                case Resource.Id.menuitem_htmllogging:
                    ToggleMobileHtmlLogging();
                    return true;

                case Resource.Id.menuitem_nav_autosync:
                    ToggleAutoSync();
                    return true;

                // The email, print and unmatched items fall through to the final return true
                // without doing anything.
                case Resource.Id.menuitem_sendemail:
                    
                    break;
                case Resource.Id.menuitem_printdocument:
                    
                    break;
                // Refresh proceeds only with a connection; the disk caches are blanked first so
                // that RunStartupRoutine's cache loads come back empty and force fresh server
                // fetches.
                case Resource.Id.menuitem_refresh2:
                    bool result = await RequiredInternetConnectionExists();
                    if (result)
                    {
                        DeleteAllLocalDiskCachesForRefresh();
                        SetHomeContentView();
                        RunStartupRoutine();
                    }
                    return true;
                default:

                    break;
            }  
            return true;
        }
        /// <summary>
        /// Turning logging on happens immediately, but turning it off needs confirmation. Example:
        /// a stored "false" upper-cases to FALSE, so TRUE is written straight away; a stored "TRUE"
        /// or empty value leads to the dialog, and FALSE is written only if its positive button is
        /// pressed.
        /// </summary>
        void ToggleMobileHtmlLogging()
        {
            string toggleResult = "FALSE";
            if (_app.ConstructAppConfigStringReaderWriter().ReadConfigString("UseAutoHtmlMobileLogging").ToUpper() == "FALSE")
            {
                toggleResult = "TRUE";
            }
            if (toggleResult == "FALSE")
            {
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                alert.SetMessage(Resource.String.dlg_turn_off_mobile_html_message);
                alert.SetCancelable(false);
                alert.SetPositiveButton(Resource.String.dlg_turn_off_mobile_html_yes, delegate
                {
                    _app.ConstructAppConfigStringReaderWriter().WriteConfigString("UseAutoHtmlMobileLogging", "FALSE");
                });
                // The negative button writes nothing, leaving the setting as it was.
                alert.SetNegativeButton(Resource.String.dlg_turn_off_mobile_html_no, delegate { return; });
                alert.Show();
            }
            else
            {
                _app.ConstructAppConfigStringReaderWriter().WriteConfigString("UseAutoHtmlMobileLogging", toggleResult);
            }
        }
        /// <summary>
        /// Same confirm-only-when-turning-off pattern as ToggleMobileHtmlLogging, plus an app event
        /// logged on each actual change; cancelling the dialog logs nothing and leaves UseAutoSync
        /// unchanged.
        /// </summary>
        void ToggleAutoSync()
        {
            string toggleResult = "FALSE";
            if (_app.ConstructAppConfigStringReaderWriter().ReadConfigString("UseAutoSync").ToUpper() == "FALSE")
            {
                toggleResult = "TRUE";
            }
            if (toggleResult == "FALSE")
            {
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                alert.SetMessage(Resource.String.dlg_turn_off_sync_message);
                alert.SetCancelable(false);
                alert.SetPositiveButton(Resource.String.dlg_turn_off_sync_yes, delegate
                {
                    _app.HorizonMobileLogEvent(AppLoggingConstants.HorizonMobileAppEvents.TurnAutoSyncOff);
                    _app.ConstructAppConfigStringReaderWriter().WriteConfigString("UseAutoSync", "FALSE");

                });
                alert.SetNegativeButton(Resource.String.dlg_turn_off_sync_no, delegate { return; });
                alert.Show();
            }
            else
            {
                _app.HorizonMobileLogEvent(AppLoggingConstants.HorizonMobileAppEvents.TurnAutoSyncOn);
                _app.ConstructAppConfigStringReaderWriter().WriteConfigString("UseAutoSync", toggleResult);
            }
        }
        /// <summary>
        /// Asks for confirmation before calling SendDiagnosticEmail; because the dialog is not
        /// cancelable, it can't be dismissed with back or an outside tap, so one of its two buttons
        /// must be chosen.
        /// </summary>
        void SendDiagnostic()
        {
            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
            alert.SetMessage(Resource.String.dlg_diagnostic_message);
            alert.SetCancelable(false);
            alert.SetPositiveButton(Resource.String.dlg_diagnostic_yes, delegate
            {
                SendDiagnosticEmail();
            });
            alert.SetNegativeButton(Resource.String.dlg_diagnostic_cancel, delegate { return; });
            alert.Show();
        }
        /// <summary>
        /// Confirms a user change before swapping the screen to the login layout; the current
        /// caches stay untouched until a new login succeeds in LoginResultReturned.
        /// </summary>
        void LoginSync()
        {
            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
            alert.SetMessage(Resource.String.dlg_change_user_message);
            alert.SetCancelable(false);
            alert.SetPositiveButton(Resource.String.dlg_change_user_yes, delegate
            {
                _app.HorizonMobileLogEvent(AppLoggingConstants.HorizonMobileAppEvents.ChangeUser);
                ShowLogin();
            });
            alert.SetNegativeButton(Resource.String.dlg_change_user_cancel, delegate { return; });
            alert.Show();

        }
        /// <summary>
        /// Fills categories, the DD items lookup and the TaskTimeLocCost items from the local
        /// category cache without any network call, and selects the first category when there is
        /// one. An empty cache leaves CategoryID at the 0 set by InitialLoadRWContextCache and
        /// leaves _app.Categories empty, which later makes PopulateCategories fetch from the
        /// server.
        /// </summary>
        void InitialLoadRWNavCache()
        {
            _app.Categories = new List<JSONCategory>();

            CategoryLogic logic = new CategoryLogic(_app.MessageHub, _app.ConstructHttpUtil(), _app.ConstructSerializer(), _app.ConstructRESTUrls(), _app.ConstructAppTextFileReaderWriter(),
                _app.ConstructAppConfigStringReaderWriter());

            _app.Categories = logic.GetLocalCategoriesCache().Categories;

            _app.DDItemsByCategoryLookupCache = _app.Categories.GetAllDDItemsByCategory();

            _app.TaskTimeLocCostItems = logic.GetLocalCategoriesCache().TaskTimeLocCostListItems;

            if (_app.Categories.Count() > 0)
            {
                _app.RWContext.CategoryID = _app.Categories[0].PK_CategoryID;
            }
        }
        /// <summary>
        /// Fetches categories only when none are cached. The subscription is made before the
        /// request so the JSONSyncCategoryMessage reply is not missed, and its handler runs on the
        /// UI thread because CategoriesResultReturned shows toasts and dismisses fragments. When
        /// categories are already cached, only the first is selected and no sync starts, since Sync
        /// is reached only through CategoriesResultReturned.
        /// </summary>
        async Task PopulateCategories()
        {
            if (_app.Categories == null || !(_app.Categories.Any()))
            {
                _categoriesReturnToken = _app.MessageHub.Subscribe<JSONSyncCategoryMessage>(m =>
                {
                    RunOnUiThread(() =>
                    {
                        CategoriesResultReturned(m.Content);
                    });
                });

                CategoryLogic logic = new CategoryLogic(_app.MessageHub, _app.ConstructHttpUtil(), _app.ConstructSerializer(), _app.ConstructRESTUrls(), _app.ConstructAppTextFileReaderWriter(),
                    _app.ConstructAppConfigStringReaderWriter());

                ShowProgressNew(this.GetString(Resource.String.category_list_update));

                // The categories themselves are taken from the message subscribed above; the
                // progress fragment stays until CategoriesResultReturned hides it.
                await logic.GetAllCategoriesForUserIDAsync(_app.CurrentUserID);
            }
            else
            {
                _app.RWContext.CategoryID = _app.Categories[0].PK_CategoryID;
            }
        }
        /// <summary>
        /// Adds a ProgressDialogFragment under the tag that HideProgressNew searches for;
        /// CommitAllowingStateLoss lets the commit go through even after the activity has saved its
        /// instance state, for example when a reply arrives while the app is in the background.
        /// </summary>
        public void ShowProgressNew(string message)
        {
            Task.Delay(100);
            Android.Support.V4.App.FragmentTransaction transaction = this.SupportFragmentManager.BeginTransaction();
            ProgressDialogFragment fragment = new ProgressDialogFragment(message);
            transaction.Add(fragment, "progressfragment");
            transaction.CommitAllowingStateLoss();
        }
        /// <summary>
        /// Flushes pending transactions first so that a fragment whose ShowProgressNew commit has
        /// not yet run can be found by its tag. Only one fragment is looked up per call, so each
        /// ShowProgressNew needs its own HideProgressNew. Exceptions from lookup or dismissal are
        /// caught, so callers carry on.
        /// </summary>
        public void HideProgressNew()
        {
            Task.Delay(100);
            try
            {
                this.SupportFragmentManager.ExecutePendingTransactions();
                _progressDialogFragment = (ProgressDialogFragment)this.SupportFragmentManager.FindFragmentByTag("progressfragment");
                if (_progressDialogFragment != null)
                {
                    _progressDialogFragment.Dismiss();
                    _progressDialogFragment.Dispose();
                    _progressDialogFragment = null;
                }
            }
            catch (Exception ex)
            {
                string test = ex.Message;
            }
        }
        /// <summary>
        /// Loads the inspection data package from disk; a package whose ClientOS is empty is
        /// re-read through the Old writer and saved back through the current writer. Errors are
        /// logged, and default inspections are placed afterwards even if loading failed, so
        /// _app.Inspections must already be loaded by InitialLoadInspectionsForListCache.
        /// </summary>
        void InitialLoadInspectionDataCache()
        {
            try
            {
                _app.DataCache = _app.ConstructInspectionDataCacheWriter().GetFromDisk();

                if (_app.DataCache.ClientOS == string.Empty)
                {
                    _app.DataCache = _app.ConstructInspectionDataCacheWriterOld().GetFromDisk();
                    _app.ConstructInspectionDataCacheWriter().WriteToDisk(_app.DataCache);
                }
            }
            catch (Exception ex)
            {
                _app.ConstructErrorLogger().LogException("Error in InitialLoadInspectionDataCache", ex.Message, ex.StackTrace);
            }

            _app.DataCache.PlaceDefaultInspectionsInPackage(_app.Inspections);            
        }
        /// <summary>
        /// Replaces the in-memory inspection list with the disk copy; after
        /// DeleteAllLocalDiskCachesForRefresh this yields an empty list, which makes
        /// PopulateInspectionList fetch from the server.
        /// </summary>
        void InitialLoadInspectionsForListCache()
        {
            _app.Inspections = _app.ConstructInspectionsForListCacheWriter().GetFromDisk().InspectionsForList;
        }
        /// <summary>
        /// The token is disposed first so that a later category message is not handled again.
        /// Categories, the DD lookup and the TaskTimeLocCost items are then replaced and the first
        /// category selected, while an empty reply only shows a toast. Finally the progress
        /// fragment is hidden and a full Sync starts as the last step of the startup chain.
        /// </summary>
        void CategoriesResultReturned(JSONCategoryPackage result)
        {
            _categoriesReturnToken.Dispose();

            _app.Categories = result.Categories;
            _app.DDItemsByCategoryLookupCache = _app.Categories.GetAllDDItemsByCategory();
            _app.TaskTimeLocCostItems = result.TaskTimeLocCostListItems;
            
            if (result.Categories != null && result.Categories.Count > 0)
            {
                _app.RWContext.CategoryID = _app.Categories[0].PK_CategoryID;
            }
            else
            {
                Toast.MakeText(this, "category result returned nothing", ToastLength.Long).Show();
            }
               
            HideProgressNew();

            Sync();
       }
        /// <summary>
        /// With no cached inspections, fetches the list for the current user and hands it on;
        /// otherwise binds the cached list immediately. Both paths end in PopulateCategories, so
        /// categories are considered only after the inspection list is in place.
        /// </summary>
        async Task PopulateInspectionList()
        {
            if (_app.Inspections == null || _app.Inspections.Count == 0)
            {
                ShowProgressNew(this.GetString(Resource.String.inspection_list_update));

                IHorizonMobileInspectionListService logic = _app.ConstructInspectionListService();

                List<InspectionForList> returnedInspectionList = await logic.GetAllInspectionsForList(_app.CurrentUserID);

                await InspectionsForTableResultReturned(returnedInspectionList);
            }
            else
            {
                BindAdapterToListView(this, FindViewById<ListView>(Resource.Id.homeListView));

                await PopulateCategories();
            }
        }
        /// <summary>
        /// Merges the fetched inspections into the data cache as defaults, stores them in memory
        /// and on disk, then binds the list view. An empty result is kept in memory but not
        /// written, so the disk cache stays as it was.
        /// </summary>
        async Task InspectionsForTableResultReturned(List<InspectionForList> result)
        {
            _app.DataCache.PlaceDefaultInspectionsInPackage(result);

            if (result.Count > 0)
            {
                //convert inspection start time here to server time AT LAST SO THE MINUTES OFFSET IS RIGHT FOR WRITING FILE
                foreach(var insp in result)
                {
                    // Each StartTime is overwritten in place, and these same objects become
                    // _app.Inspections and the disk copy, so the converted time is what the rest
                    // of the app sees.
                    insp.StartTime = TimeZoneInfo.ConvertTime(insp.StartTime, TimeZoneInfo.FindSystemTimeZoneById("America/Toronto"));
                }


                _app.ConstructInspectionsForListCacheWriter().WriteToDisk(new InspectionsForListPackage() { InspectionsForList = result });
            }

            _app.Inspections = result;

            using (var listView = FindViewById<ListView>(Resource.Id.homeListView))
            {
                listView.FastScrollEnabled = true;
                BindAdapterToListView(this, listView);
            }
            HideProgressNew();

            await PopulateCategories();
        }
        /// <summary>
        /// Shows only inspections that already have an entry in DataCache. Example: with 5
        /// inspections of which 3 have inspection data, the adapter receives those 3 in their
        /// original order.
        /// </summary>
        void BindAdapterToListView(Android.App.Activity context, ListView listView)
        {
            List<InspectionForList> inspectionsWithData = new List<InspectionForList>();
            for (int i = 0; i < _app.Inspections.Count; i++)
            {
                JSONInspectionData inspData = _app.DataCache.InspectionData.GetInspectionDataForInspectionID(_app.Inspections[i].InspectionID);
                if (inspData != null)
                {
                    inspectionsWithData.Add(_app.Inspections[i]);
                }
            }

            HomeListItemAdapter adapter = new HomeListItemAdapter(context);
            adapter.Items = inspectionsWithData;

            listView.Adapter = adapter;             //NOTE: THIS ONE LINE CAUSES THE LIST VIEW TO DISPLAY THE LIST - THE ADAPTER FOLLOWS THE IENUMERABLE.COUNT INTERFACE
            // Removing before adding keeps a single click handler when the list is bound more than
            // once, so one tap opens RWNavActivity once.
            listView.ItemClick -= listView_ItemClick;
            listView.ItemClick += listView_ItemClick;
        }
        /// <summary>
        /// Opens the navigation activity for the tapped inspection only when categories are loaded
        /// and there is enough disk space; with no categories the tap is ignored.
        /// SpeedWriteNodeIDInclusions is cleared on every tap, so no value from an earlier visit
        /// carries into the next one.
        /// </summary>
        void listView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            _app.RWContext.SpeedWriteNodeIDInclusions = null;

            if (_app.Categories.Any())
            {
                if (!RequiredMinimumDiskSpaceExists())
                {
                    ShowNotEnoughDiskSpaceWarning();
                }
                else
                {
                    // e.Id is the row id reported by HomeListItemAdapter and is matched against
                    // InspectionID; if nothing matches, Inspection becomes null.
                    _app.RWContext.Inspection = _app.Inspections.Where(i => i.InspectionID == e.Id).FirstOrDefault();   //trip this to the view select state function inside activity

                    StartActivity(typeof(RWNavActivity));
                }
            }
        }
        /// <summary>
        /// Redraws the bound adapter on return from other activities so that changes to the shared
        /// data are shown; the null checks cover resuming while the login layout, which has no
        /// homeListView, is displayed.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (FindViewById<ListView>(Resource.Id.homeListView) != null && FindViewById<ListView>(Resource.Id.homeListView).Adapter != null)
            {
                ((HomeListItemAdapter)FindViewById<ListView>(Resource.Id.homeListView).Adapter).NotifyDataSetChanged();
            }
        }
        /// <summary>
        /// Entry point of the startup chain. The CategoryGetIncomplete alert does not block:
        /// loading continues below, and the activity finishes only when its button is pressed. The
        /// four cache loads must keep this order, because the inspection data load uses the
        /// inspection list and the nav cache load writes into the context created first.
        /// </summary>
        async void RunStartupRoutine()
        {
            if (_app.ConstructAppConfigStringReaderWriter().ReadConfigString("CategoryGetIncomplete") != string.Empty)
            {
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                alert.SetMessage(Resource.String.category_list_invalid_alert);
                alert.SetCancelable(false);
                alert.SetPositiveButton(Resource.String.category_list_invalid_button, delegate
                {
                    this.Finish();
                });
                alert.Show();
            }

            InitialLoadRWContextCache();
            InitialLoadInspectionsForListCache();
            InitialLoadInspectionDataCache();
            InitialLoadRWNavCache();

            HorizonLogin login = _app.ConstructLocalHorizonLoginSettingsReaderWriter().GetLocalHorizonLoginSettings();

            // A saved non-empty username together with a user ID that differs from the empty
            // Guid's text counts as logged in; otherwise the login screen is shown and startup
            // resumes from LoginResultReturned.
            if (login.Username != string.Empty && login.UserID != default(Guid).ToString())
            {
                _app.CurrentUserID = new Guid(login.UserID);

                bool hideFirst9Tabs = false;
                // TryParse leaves false when the key is missing or unparsable; UserAttribsReturned
                // stores the value with bool.ToString(), and TryParse reads that back
                // case-insensitively.
                bool.TryParse(_app.ConstructAppConfigStringReaderWriter().ReadConfigString("HideFirst9Tabs"), out hideFirst9Tabs);
                _app.HideFirst9Tabs = hideFirst9Tabs;
                _app.CurrentUsername = login.Username;

                await PopulateInspectionList();
            }
            else
            {
                ShowLogin();
            }
        }
        /// <summary>
        /// Requests the user's attributes after each sync; the reply arrives through
        /// JSONUserAttributeMessage and is handled without RunOnUiThread, and UserAttribsReturned
        /// only updates app state and config.
        /// </summary>
        void SetHide9TabsUserAttribute()
        {
            _userAttribsReturnToken = _app.MessageHub.Subscribe<JSONUserAttributeMessage>(m =>
            {
                UserAttribsReturned(m.Content);
            });

            UserAttributeLogic logic = new UserAttributeLogic(_app.MessageHub, _app.ConstructHttpUtil(), _app.ConstructSerializer(), _app.ConstructRESTUrls());

            logic.GetUserAttributesAsync(_app.CurrentUserID);
        }
        /// <summary>
        /// Persists HideStdCats under HideFirst9Tabs so that RunStartupRoutine can restore it
        /// without a connection. A null reply sets the in-memory flag to false but leaves the
        /// stored value, so the next startup may restore the earlier setting.
        /// </summary>
        void UserAttribsReturned(JSONUserAttributes userAttribs)
        {
            _userAttribsReturnToken.Dispose();

            if(userAttribs != null)
            {
                _app.HideFirst9Tabs = userAttribs.HideStdCats;
                _app.ConstructAppConfigStringReaderWriter().WriteConfigString("HideFirst9Tabs", userAttribs.HideStdCats.ToString());
            }
            else
            {
                _app.HideFirst9Tabs = false;
            }
        }         
        /// <summary>
        /// Uploads everything awaiting sync, first sending the full inspections that own pending
        /// items to the remote logger unless HTML logging is switched off. Success and failure
        /// subscriptions are both made before the upload starts. Whichever reply is handled
        /// disposes both tokens and hides the progress fragment.
        /// </summary>
        async void Sync()
        {
            _app.HorizonMobileLogEvent(AppLoggingConstants.HorizonMobileAppEvents.FullSync);

            ShowProgressNew(this.GetString(Resource.String.sync_started));

            if (_app.ConstructAppConfigStringReaderWriter().ReadConfigString("UseAutoHtmlMobileLogging").ToUpper() != "FALSE")
            {
                _app.LogAllMobileEntriesAsHtmlToRemoteServer(_app.DataCache.GetPackageWithFullInspectionsOwningAnyItemsAwaitingSync().InspectionData);
            }

            // Only items awaiting sync are uploaded, but the reply handled in
            // SyncUploadFinishedResultReturned may replace the whole DataCache.
            JSONSyncPackage package = _app.DataCache.GetPackageWithItemsAwaitingSync();

            package.UserID = _app.CurrentUserID;
            package = _app.ConstructHardwareInfoGetter().AssignDeviceInfoToSyncPackage(package);    

            _syncReturnToken = _app.MessageHub.Subscribe<JSONSyncPackageMessage>(m =>
            {
                SyncUploadFinishedResultReturned(m.Content);
            });
            _syncFailedToken = _app.MessageHub.Subscribe<SyncUploadFailedMessage>(m =>
            {
                SyncUploadFailed(m.Content);
            });

            IJSONSyncPackageService jsonService = _app.ConstructJSONSyncPackageService();
            await jsonService.SyncToRemoteServer(package, SyncMode.Full);
        }
        /// <summary>
        /// Unsubscribes and disposes both tokens so neither handler fires again for this cycle. It
        /// then reports the failure with a toast built from the sync_fail_message format string and
        /// with a status bar notification, which SyncUploadFinishedResultReturned cancels after a
        /// later success. Local data is not touched, so pending items remain for the next sync.
        /// </summary>
        void SyncUploadFailed(string result)
        {
            _app.MessageHub.Unsubscribe<SyncUploadFailedMessage>(_syncFailedToken);
            _app.MessageHub.Unsubscribe<JSONSyncPackageMessage>(_syncReturnToken);
            _syncReturnToken.Dispose();
            _syncFailedToken.Dispose();

            Toast.MakeText(this, string.Format(this.Resources.GetString(Resource.String.sync_fail_message), result), ToastLength.Long).Show();

            _app.ConstructSystemStatusBarNotifier().ShowStatusNotificationMessage(this.Resources.GetString(Resource.String.sync_failed_title),
                this.Resources.GetString(Resource.String.sync_failed_text), Resource.Drawable.ic_cloud, this.LocalClassName);

            HideProgressNew();
        }
        /// <summary>
        /// Overwrites the inspection list and category caches with empty packages instead of
        /// removing them, so later reads still succeed but return empty lists. The inspection data
        /// cache is not cleared, so unsynced work survives a refresh or a user change.
        /// </summary>
        void DeleteAllLocalDiskCachesForRefresh()
        {
            _app.ConstructInspectionsForListCacheWriter().WriteToDisk(new InspectionsForListPackage() { InspectionsForList = new List<InspectionForList>() });

            CategoryLogic logic = new CategoryLogic(_app.MessageHub, _app.ConstructHttpUtil(), _app.ConstructSerializer(), _app.ConstructRESTUrls(), _app.ConstructAppTextFileReaderWriter(),
                _app.ConstructAppConfigStringReaderWriter());

            logic.SetLocalCategoriesCache(new JSONCategoryPackage() { Categories = new List<JSONCategory>(), TaskTimeLocCostListItems = new List<JSONTaskTimeLocCostListItem>() });
        }
        /// <summary>
        /// DataCache is replaced only when some returned inspection has custom notes or nodes and
        /// ClientOS is not SYNCERROR; the result is then cleaned against the current inspection
        /// list. Example: a reply with two inspections that both lack notes and nodes leaves
        /// DataCache as it was.
        /// </summary>
        void SyncUploadFinishedResultReturned(JSONSyncPackage syncResults)
        {
            _syncFailedToken.Dispose();
            _syncReturnToken.Dispose();



            try
            {
                _app.ConstructSystemStatusBarNotifier().CancelNotificationMessage();

                bool itemsFound = false;

                if (syncResults.InspectionData.Count > 0)
                {
                    foreach (var insp in syncResults.InspectionData)
                    {
                        if ((insp.CustomNotesWithData != null && insp.CustomNotesWithData.Count > 0) || (insp.NodesWithData != null && insp.NodesWithData.Count > 0))
                        {
                            itemsFound = true;
                            break;
                        }
                    }
                    if (itemsFound)
                    {
                        if (syncResults.ClientOS != "SYNCERROR")
                        {
                            _app.DataCache = syncResults;

                            _app.DataCache = _app.DataCache.CleanPackage(_app.Inspections);
                             _app.ConstructInspectionsForListCacheWriter().WriteToDisk(new InspectionsForListPackage() { InspectionsForList = _app.Inspections });
                        }
                        else
                        {
                            Toast.MakeText(this, this.Resources.GetString(Resource.String.bad_sync_alert), ToastLength.Short).Show();
                        }
                    }
                }

                // Whether or not the reply replaced it, DataCache gets device details and is
                // written to disk.
                _app.ConstructHardwareInfoGetter().AssignDeviceInfoToSyncPackage(_app.DataCache);

                _app.ConstructInspectionDataCacheWriter().WriteToDisk(_app.DataCache);
            }
            catch (Exception ex)
            {
                _app.ConstructErrorLogger().LogException("Error in SyncUploadFinishedResultReturned", ex.Message, ex.StackTrace);
            }
            finally
            {
                // This finally block runs even after an exception, so user attributes are still
                // refreshed, the list redrawn and the progress fragment hidden.
                SetHide9TabsUserAttribute();

                ((HomeListItemAdapter)FindViewById<ListView>(Resource.Id.homeListView).Adapter).NotifyDataSetChanged();

                HideProgressNew();
            }
        }
        /// <summary>
        /// Replaces the whole content view with the login layout and prefills both fields from
        /// stored settings; after a failed login this shows the last successfully saved credentials
        /// rather than what was typed.
        /// </summary>
        public void ShowLogin()
        {
            SetContentView(Resource.Layout.login);

            using (Button loginButton = FindViewById<Button>(Resource.Id.loginbutton)) 
            {
                // Removing before adding keeps a single handler if ShowLogin runs more than once.
                loginButton.Click -= loginButton_Click;
                loginButton.Click += loginButton_Click;
            }

            HorizonLogin result = _app.ConstructLocalHorizonLoginSettingsReaderWriter().GetLocalHorizonLoginSettings();

            using (EditText editText = FindViewById<EditText>(Resource.Id.username))
            {
                editText.SetText(result.Username, Android.Widget.TextView.BufferType.Normal);
            }
            using (EditText editText = FindViewById<EditText>(Resource.Id.password))
            {
                editText.SetText(result.Password, Android.Widget.TextView.BufferType.Normal);
            }
        }
        /// <summary>
        /// Uses the username field's window token, so this applies only while the login layout is
        /// showing.
        /// </summary>
        private void HideKeyboard()
        {
            this.Window.SetSoftInputMode(SoftInput.StateAlwaysHidden);
            InputMethodManager imm = (InputMethodManager) GetSystemService (Context.InputMethodService);
			imm.HideSoftInputFromWindow (this.FindViewById<EditText>(Resource.Id.username).ApplicationWindowToken, HideSoftInputFlags.None);
        }
        /// <summary>
        /// Disables the button for the whole attempt so a second tap can't submit again; without a
        /// connection nothing is sent and the button is re-enabled. The typed credentials are kept
        /// in the candidate fields so that LoginResultReturned can persist them only after the
        /// server accepts them.
        /// </summary>
        async void loginButton_Click(object sender, EventArgs e)
        {
            using (Button loginButton = FindViewById<Button>(Resource.Id.loginbutton)) 
            {
                loginButton.Enabled = false;
                HideKeyboard();

                bool result = await RequiredInternetConnectionExists();
                if (result)
                {
                    EditText usernameEditText = FindViewById<EditText>(Resource.Id.username);
                    EditText passwordEditText = FindViewById<EditText>(Resource.Id.password);
                    ILoginService logic = _app.ConstructLoginService();
                    ShowProgressNew(this.GetString(Resource.String.login_authenticating));

                    _usernameCandidate = usernameEditText.Text;
                    _passwordCandidate = passwordEditText.Text;

                    HorizonLoginResult loginResult = await logic.LoginRemoteAsync(usernameEditText.Text, passwordEditText.Text);
                    LoginResultReturned(loginResult);
                }
                loginButton.Enabled = true;
            }
        }
        string _usernameCandidate = string.Empty;
        string _passwordCandidate = string.Empty;
        /// <summary>
        /// On success, stores the credentials and user ID, empties the in-memory caches and the
        /// list and category disk caches, then restarts the startup chain, which fetches everything
        /// for the new user. On failure, the login view is shown again.
        /// </summary>
        void LoginResultReturned(HorizonLoginResult result)
        {
            HideProgressNew();

            if (result.Success)
            {
                _app.CurrentUserID = result.UserID;

                _app.ConstructLocalHorizonLoginSettingsReaderWriter().SetLocalHorizonLoginSettings(_usernameCandidate, _passwordCandidate, result.UserID.ToString());

                _app.Categories = new List<JSONCategory>();
                _app.TaskTimeLocCostItems = new List<JSONTaskTimeLocCostListItem>();
                _app.Inspections = new List<InspectionForList>();
                _app.DataCache = new JSONSyncPackage() { InspectionData = new List<JSONInspectionData>() };
                // Inspections ends up null here; RunStartupRoutine reloads it from the disk cache
                // that is blanked just below.
                _app.Inspections = null;

                DeleteAllLocalDiskCachesForRefresh();

                SetHomeContentView();

                RunStartupRoutine();
            }
            else
            {
                ShowLogin();
            }
        }
    }
}
