/*
 * Drives the Home activity through AppHarness, its Device and the ServerFixture server: the launch
 * from the splash screen, login and refused login, a restart from the saved caches, changing user,
 * the options-menu toggles, refresh, failed syncs and opening an inspection. Each test gets its
 * own harness, and _d is that harness's device. The helpers read a string resource, a text view of
 * a list row, the resource name of a row's cloud icon and an inspection from the in-memory
 * DataCache. Syncs are awaited by comparing the harness's count of answered syncs before and after
 * an action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Host;
using Android.Widget;
using HorizonForAndroid;
using HorizonMobile.Tests.Helpers;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;
using ServiceStack;
using Xunit;

namespace HorizonMobile.Tests.App
{
    /// <summary>
    /// Home's jobs through the app on the stand-in device and the server replacement.
    /// </summary>
    [Collection(ServerFixture.Collection)]
    public class HomeTests : IDisposable
    {
        readonly AppHarness _h;
        readonly Device _d;

        public HomeTests(ServerFixture server)
        {
            _h = new AppHarness(server);
            _d = _h.Device;
        }

        public void Dispose()
        {
            _h.Dispose();
        }

        string Text(int resourceID)
        {
            return _h.App.GetString(resourceID);
        }

        static string RowText(Android.Views.View row, int id)
        {
            return row.FindViewById<TextView>(id).Text;
        }

        /// <summary>
        /// Gives the resource name of the cloud image on the given homeListView row; the tests
        /// compare it with "cloud_up" or "cloud_stacked".
        /// </summary>
        string CloudIcon(int row)
        {
            return _d.ImageResourceName(_d.Rows("homeListView")[row].FindViewById<ImageView>(Resource.Id.iconInspectionCloud));
        }

        JSONInspectionData Data(int inspectionID)
        {
            // Single throws unless the in-memory cache holds exactly one entry for the ID.
            return _h.App.DataCache.InspectionData.Single(i => i.InspectionID == inspectionID);
        }

        static JSONNodeWithData PendingNode(int inspectionID)
        {
            // A fresh Guid and IsSynced false make this node wait for upload; the tests look for
            // its notes, "Pump hums.", afterwards.
            return new JSONNodeWithData { ClientSideNodeWithDataID = Guid.NewGuid(), FK_InspectionID = inspectionID, FK_NodeDropDownItemID = 101011, Notes = "Pump hums.", IsSynced = false, Photos = new List<JSONPhoto>() };
        }

        [Fact]
        public void StartFromSplashReachesHomeStopsAtTheLicenceCheckAndLogsIt()
        {
            // Launching from the splash screen reaches Home and then fails its licence check,
            // which comes out as an AppCrashedException around a LicenseException; the error log
            // ends up with exactly that one entry.
            var crash = Assert.Throws<AppCrashedException>(() => _h.Launch());

            Assert.IsType<LicenseException>(crash.InnerException);
            Assert.IsType<Home>(_d.TopActivity);
            var logged = _h.App.ConstructErrorLogger().GetFromDisk().Errors.Single();
            Assert.Equal(crash.InnerException.Message, logged.ErrorMessage);
        }

        [Fact]
        public void StartWithNoSavedLoginShowsTheLoginScreen()
        {
            _h.StartHome();

            // Without a saved login, Home shows an empty username box and the login button, and no
            // inspection list.
            Assert.Equal(string.Empty, _d.View<EditText>("username").Text);
            Assert.NotNull(_d.View<Button>("loginbutton"));
            Assert.Null(_d.View("homeListView"));
        }

        [Fact]
        public void GoodLoginShowsTheUsersInspectionsAfterCategoriesAndAFullSync()
        {
            // LoginAs with its defaults logs in user 1, whose three inspections appear after the
            // categories and a full sync have loaded, and whose UserID is saved in the local login
            // settings.
            _h.LoginAs();

            var rows = _d.Rows("homeListView");
            Assert.Equal(3, rows.Count);
            Assert.Equal("12 Maple Street, Toronto", RowText(rows[0], Resource.Id.textInspectionDescription));
            Assert.Equal("Mon, Dec 14, 26 9:00 AM", RowText(rows[0], Resource.Id.startTime));
            Assert.Equal("cloud_up", CloudIcon(0));
            Assert.NotEmpty(_h.App.Categories);
            Assert.Equal("Shingles are curling at the edges.", Data(1002).NodesWithData.Single().Notes);
            Assert.Equal(ServerFixture.User1ID.ToString(), _h.App.ConstructLocalHorizonLoginSettingsReaderWriter().GetLocalHorizonLoginSettings().UserID);
        }

        [Fact]
        public void LoginIsRefusedOfflineAndWithABadPassword()
        {
            _h.StartHome();
            // Offline, the login only toasts; the wrong password that follows is refused, so no
            // user is set and no username is saved.
            _d.NetworkConnected = false;
            _h.TypeLogin(ServerFixture.User1Name, ServerFixture.User1Password);
            Assert.Equal(Text(Resource.String.ToastOperationRequiresAnInternetConnection), _d.LastToast);

            _d.NetworkConnected = true;
            _h.TypeLogin(ServerFixture.User1Name, "wrong");

            Assert.NotNull(_d.View<Button>("loginbutton"));
            Assert.Equal(Guid.Empty, _h.App.CurrentUserID);
            Assert.Equal(string.Empty, _h.App.ConstructLocalHorizonLoginSettingsReaderWriter().GetLocalHorizonLoginSettings().Username);
        }

        [Fact]
        public void SavedLoginStartsFromTheCachesAndReadsAnOldJsonInspectionCache()
        {
            _h.LoginAs();
            var app = _h.App;
            var list = app.ConstructInspectionsForListCacheWriter().GetFromDisk();
            // The list cache loses inspection 1003 and inspection 1001 gains a pending node, which
            // is written only through the old-format writer; the start after Restart must read
            // both from disk.
            list.InspectionsForList.RemoveAll(i => i.InspectionID == 1003);
            app.ConstructInspectionsForListCacheWriter().WriteToDisk(list);
            Data(1001).NodesWithData.Add(PendingNode(1001));
            app.ConstructInspectionDataCacheWriterOld().WriteToDisk(app.DataCache);
            var syncs = _h.SyncsAnswered;

            _h.Restart();
            _h.StartHome();

            // Two rows and an unchanged sync count show that the list came from the cache and no
            // sync ran at start.
            Assert.Equal(2, _h.InspectionRows);
            Assert.Equal(syncs, _h.SyncsAnswered);
            Assert.Equal(ServerFixture.User1Name, _h.App.CurrentUsername);
            // Row 0 is inspection 1001, whose pending node turns its icon to "cloud_stacked"; the
            // new-format cache now holds that node as well.
            Assert.Equal(new[] { "cloud_stacked", "cloud_up" }, new[] { CloudIcon(0), CloudIcon(1) });
            Assert.Equal("Pump hums.", _h.App.ConstructInspectionDataCacheWriter().GetFromDisk().InspectionData.Single(i => i.InspectionID == 1001).NodesWithData.Single().Notes);
        }

        [Fact]
        public void ChangeUserAsksThenShowsTheLoginForAnotherUser()
        {
            _h.LoginAs();
            // The menuitem_sync item asks before changing user; cancelling leaves the three rows
            // in place.
            _d.ChooseOptionsMenuItem(Resource.Id.menuitem_sync);
            Assert.Equal(Text(Resource.String.dlg_change_user_message), _d.DialogMessage());
            _d.PressDialogButton(Text(Resource.String.dlg_change_user_cancel));
            Assert.Equal(3, _h.InspectionRows);

            _d.ChooseOptionsMenuItem(Resource.Id.menuitem_sync);
            _d.PressDialogButton(Text(Resource.String.dlg_change_user_yes));
            // Agreeing opens the login screen with the current username filled in; logging in as
            // user 2 shows that user's two inspections, and HideFirst9Tabs, awaited because it is
            // set later, is stored as the string "True".
            Assert.Equal(ServerFixture.User1Name, _d.View<EditText>("username").Text);
            _h.TypeLogin(ServerFixture.User2Name, ServerFixture.User2Password);

            Assert.Equal("301 King Street West, Hamilton", RowText(_d.Rows("homeListView")[0], Resource.Id.textInspectionDescription));
            Assert.Equal(2, _h.InspectionRows);
            Assert.True(_d.RunUntil(() => _h.App.HideFirst9Tabs));
            Assert.Equal("True", _h.App.ConstructAppConfigStringReaderWriter().ReadConfigString("HideFirst9Tabs"));
        }

        [Fact]
        public void DataSentTellsTheMegabytesTransferred()
        {
            _h.LoginAs();

            _d.ChooseOptionsMenuItem(Resource.Id.menuitem_sentdata);

            // The toast carries TotalMegabytes in the "0.##" format, so 1.256 shows as "1.26" and
            // 2 shows as "2".
            Assert.StartsWith("Approx " + StaticHtmlTrafficLogger.TotalMegabytes.ToString("0.##") + " total MB transferred up/down since ", _d.LastToast);
        }

        [Theory]
        [InlineData(Resource.Id.menuitem_htmllogging, "UseAutoHtmlMobileLogging", Resource.String.logging_on, Resource.String.logging_off, Resource.String.dlg_turn_off_mobile_html_yes, Resource.String.dlg_turn_off_mobile_html_no)]
        [InlineData(Resource.Id.menuitem_nav_autosync, "UseAutoSync", Resource.String.sync_on, Resource.String.sync_off, Resource.String.dlg_turn_off_sync_yes, Resource.String.dlg_turn_off_sync_no)]
        public void TogglesAskBeforeTurningOffAndTurnOnAtOnce(int itemID, string setting, int onTitle, int offTitle, int turnOff, int keepOn)
        {
            _h.LoginAs();
            Func<string> title = () => _d.OptionsMenuItems().Single(m => m.ItemId == itemID).TitleFormatted.ToString();
            var config = _h.App.ConstructAppConfigStringReaderWriter();
            // An empty setting counts as on, so a new login shows the on title.
            Assert.Equal(Text(onTitle), title());

            _d.ChooseOptionsMenuItem(itemID);
            _d.PressDialogButton(Text(keepOn));
            // Keeping the setting on writes nothing, and turning it off writes "FALSE" and swaps
            // the title.
            Assert.Equal(string.Empty, config.ReadConfigString(setting));
            _d.ChooseOptionsMenuItem(itemID);
            _d.PressDialogButton(Text(turnOff));
            Assert.Equal("FALSE", config.ReadConfigString(setting));
            Assert.Equal(Text(offTitle), title());

            // Turning it back on asks nothing, as no alert shows, and writes "TRUE".
            _d.ChooseOptionsMenuItem(itemID);
            Assert.Null(_d.Alert);
            Assert.Equal("TRUE", config.ReadConfigString(setting));
        }

        [Fact]
        public void RefreshFromTheLoginScreenNeedsAConnectionThenReloadsAndItsFullSyncReplacesTheCache()
        {
            _h.LoginAs();
            // The pending node is written to the disk cache before the change of user leads to the
            // login screen.
            Data(1001).NodesWithData.Add(PendingNode(1001));
            _h.App.WriteDataCacheToDisk();
            _d.ChooseOptionsMenuItem(Resource.Id.menuitem_sync);
            _d.PressDialogButton(Text(Resource.String.dlg_change_user_yes));
            Assert.Null(_d.View("homeListView"));
            _d.NetworkConnected = false;
            _d.ChooseOptionsMenuItem(Resource.Id.menuitem_refresh2);
            Assert.Equal(Text(Resource.String.ToastOperationRequiresAnInternetConnection), _d.LastToast);

            _d.NetworkConnected = true;
            var syncs = _h.SyncsAnswered;
            _d.ChooseOptionsMenuItem(Resource.Id.menuitem_refresh2);

            // The refresh runs a full sync, after which the node is marked synced both in memory
            // and in the cache file, and inspection 1001's icon returns to "cloud_up".
            Assert.True(_h.RunUntilSynced(syncs));
            Assert.True(Data(1001).NodesWithData.Single().IsSynced);
            Assert.True(_h.App.ConstructInspectionDataCacheWriter().GetFromDisk().InspectionData.Single(i => i.InspectionID == 1001).NodesWithData.Single().IsSynced);
            Assert.Equal(3, _h.InspectionRows);
            Assert.Equal("cloud_up", CloudIcon(0));
        }

        [Fact]
        public void TenLogoTapsToggleLoadTestingModeAfterALoginAndAfterARefresh()
        {
            _h.LoginAs();
            // Ten taps on the logo switch load-testing mode on, with a toast.
            for (int i = 0; i < 10; i++)
                _d.Tap("logoImageView");
            Assert.True(_h.App.LoadTestingModeOn);
            Assert.Equal("DEV LOAD TESTING MODE ON = True", _d.LastToast);

            // After a refresh has reloaded the three rows, ten more taps switch the mode off
            // again.
            _d.ChooseOptionsMenuItem(Resource.Id.menuitem_refresh2);
            Assert.True(_d.RunUntil(() => _h.InspectionRows == 3));
            for (int i = 0; i < 10; i++)
                _d.Tap("logoImageView");
            Assert.False(_h.App.LoadTestingModeOn);
        }

        [Fact]
        public void FullSyncThatFailsToastsAndNotifies()
        {
            // The saved login belongs to a user that the server does not know, so the full sync at
            // start fails.
            _h.SaveLogin("gone", "gone1", Guid.NewGuid());

            _h.StartHome();

            Assert.True(_h.RunUntilSynced(0));
            // Awaiting the first answered sync, the failure shows both as a toast carrying the
            // server's "401 Unknown user" and as one notification with the ic_cloud icon.
            Assert.Equal(string.Format(Text(Resource.String.sync_fail_message), "401 Unknown user"), _d.LastToast);
            var note = _d.Notifications.Single();
            Assert.Equal(Text(Resource.String.sync_failed_title), note.Title);
            Assert.Equal(Text(Resource.String.sync_failed_text), note.Text);
            Assert.Equal(Resource.Drawable.ic_cloud, note.SmallIcon);
        }

        [Fact]
        public void StartAfterAFailedCategoryDownloadWarnsAndClosesHome()
        {
            // The first start, with the unknown user, fails its sync; the saved login is then
            // cleared and the app restarted.
            _h.SaveLogin("gone", "gone1", Guid.NewGuid());
            _h.StartHome();
            Assert.True(_h.RunUntilSynced(0));
            _h.SaveLogin(string.Empty, string.Empty, Guid.Empty);
            _h.Restart();

            // The second start shows the invalid-category-list alert, and its button closes Home,
            // leaving no activity.
            _h.StartHome();
            Assert.Equal(Text(Resource.String.category_list_invalid_alert), _d.DialogMessage());
            _d.PressDialogButton(Text(Resource.String.category_list_invalid_button));

            Assert.Empty(_d.Activities);
        }

        [Fact]
        public void TappingAnInspectionOpensTheCategoriesScreen()
        {
            _h.LoginAs();

            // OpenInspection returns the categories screen, which is on top, with the tapped
            // inspection set in RWContext.
            var nav = _h.OpenInspection(1002);

            Assert.Equal(1002, _h.App.RWContext.Inspection.InspectionID);
            Assert.Same(nav, _d.TopActivity);
        }
    }
}
