/*
 * Exercises the options menu of an opened inspection: search and navigation, the preview and
 * work-order reports, push sync and the HTML log upload, templates, invoice payment, the
 * title-page photo, refusals without a network, and auto-sync with its back-off after a failure.
 * The helpers log in and open an inspection, and add entries from the item list of the first
 * classification's first node. Waiting counts the items in DataCache that await sync, and
 * SkippedAutoSyncs reads RWBaseActivity's private static counter through reflection.
 * SyncServerUnreachable swaps the app's private sync service for one aimed at unreachable URLs, so
 * that later syncs are still answered but fail. Waits run the device through RunUntil and the
 * harness's RunUntilSynced.
 */
using System;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Host;
using Android.Widget;
using HorizonForAndroid;
using HorizonMobile.Tests.Helpers;
using ModelsMobileCore;
using SkiaSharp;
using Xunit;

namespace HorizonMobile.Tests.App
{
    [Collection(ServerFixture.Collection)]
    public class InspectionMenuTests : IDisposable
    {
        /// <summary>
        /// NoNetwork is the toast expected offline; HtmlLog is the server path of inspection 1001's
        /// HTML log.
        /// </summary>
        const string NoNetwork = "This requires an internet connection.", HtmlLog = "api/inspections/1001/htmllog";
        readonly AppHarness _h;
        readonly ServerFixture _server;

        public InspectionMenuTests(ServerFixture server)
        {
            _server = server;
            _h = new AppHarness(server);
        }

        public void Dispose()
        {
            _h.Dispose();
        }

        Device D { get { return _h.Device; } }

        /// <summary>
        /// Each entry added raises this count by one until a sync uploads it, so five new entries
        /// give 5.
        /// </summary>
        int Waiting { get { return _h.App.DataCache.GetPackageWithItemsAwaitingSync().GetCountOfItemsAwaitingSync(); } }

        /// <summary>
        /// The field is static, so it is read with a null target, and its value is shared by every
        /// harness in the process.
        /// </summary>
        static int SkippedAutoSyncs { get { return (int)typeof(RWBaseActivity).GetField("_skippedAutoSyncs", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null); } }

        void Open(int inspectionID, string user = ServerFixture.User1Name, string password = ServerFixture.User1Password)
        {
            _h.LoginAs(user, password);
            _h.OpenInspection(inspectionID);
        }

        // The first node of the first classification; each tap adds an entry on its first unselected row.
        void AddEntries(int n)
        {
            // The item list is opened only when it is not already on top, so repeated calls keep
            // adding to the same list.
            if (!(D.TopActivity is RWItemListActivity))
            {
                D.Tap("classButtonPosition1");
                D.ClickRow("itemListItems", 0);
                D.RunUntil(() => D.TopActivity is RWItemListActivity);
            }
            for (int i = 0; i < n; i++)
                D.ClickRow("bgListView", ((ItemListAdapter)D.View<ListView>("bgListView").Adapter).Items.FindIndex(r => !r.Selected));
        }

        void SyncServerUnreachable()
        {
            // The replacement service keeps the app's message hub and serializer, so its results
            // still reach the app as other syncs do.
            typeof(HorizonForAndroidApp).GetField("_jsonSyncPackageService", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(_h.App, new JSONSyncPackageService(_h.App.MessageHub, ServerFixture.UnreachableRESTUrls(), _h.App.ConstructSerializer()));
        }

        void Choose(int menuItemID)
        {
            D.ChooseOptionsMenuItem(menuItemID);
            // The menu items passed here answer either with a dialog or with the template list, so
            // Choose waits for whichever comes first.
            Assert.True(D.RunUntil(() => D.Alert != null || D.TopActivity is RWApplyTemplateListActivity));
        }

        string PayInvoiceAnswer()
        {
            // The positive button starts the payment; the answer is the dialog that follows with a
            // single button once the progress indicator is gone.
            D.PressDialogButton(DialogButtonType.Positive);
            Assert.True(D.RunUntil(() => D.Alert != null && D.DialogButtons().Count == 1 && !_h.ProgressShowing));
            return D.DialogMessage();
        }

        string Picture(int width, int height)
        {
            // Writes a blank JPEG of the given size at quality 90, named by its width;
            // Picture(2000, 1500) gives "2000.jpg".
            var path = System.IO.Path.Combine(_h.DataFolder, width + ".jpg");
            using (var bitmap = new SKBitmap(width, height))
            using (var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 90))
                System.IO.File.WriteAllBytes(path, data.ToArray());
            return path;
        }

        // The toast, and the size of the photo the server holds for the inspection.
        string SetTitlePagePhoto(string button)
        {
            // Counting the toasts first lets the wait below find the toast that answers this
            // attempt.
            var toasts = D.Toasts.Count;
            Choose(Resource.Id.menu_item_set_title_page_photo);
            D.PressDialogButton(button);
            Assert.True(D.RunUntil(() => D.Toasts.Count > toasts));
            // When the server holds a photo, its size is appended, as in "The title page photo was
            // set. 640x480"; when it holds none, only the toast text is returned.
            var photo = _server.GetBytes("api/inspections/1001/titlepagephoto");
            using (var bitmap = photo == null ? null : SKBitmap.Decode(photo))
                return D.LastToast + (bitmap == null ? "" : " " + bitmap.Width + "x" + bitmap.Height);
        }

        [Fact]
        public void SearchHidesItsOwnItemAndNavigationGoesBackToTheCategories()
        {
            Open(1001);
            D.ChooseOptionsMenuItem(Resource.Id.menu_item_search);
            Assert.True(D.RunUntil(() => D.TopActivity is RWSearchAllItemsListActivity));
            // On the search screen its own menu item is hidden.
            Assert.False(D.OptionsMenuItems().Single(i => i.ItemId == Resource.Id.menu_item_search).IsVisible);

            D.ChooseOptionsMenuItem(Resource.Id.menu_item_nav);
            Assert.True(D.RunUntil(() => D.TopActivity is RWNavActivity));
            // Navigation leaves only Home under RWNavActivity, so the search screen and the item
            // list are gone.
            Assert.Equal(new[] { "Home", "RWNavActivity" }, D.Activities.Select(a => a.GetType().Name));
        }

        [Fact]
        public void PreviewAndWorkOrderSyncFirstThenOpenTheReportInAViewer()
        {
            Open(1001);
            // Each report item first syncs, and the loop waits for that sync to be answered before
            // the next item.
            foreach (var item in new[] { Resource.Id.menu_item_previewpdf, Resource.Id.menu_item_downloadwo })
            {
                var answered = _h.SyncsAnswered;
                D.ChooseOptionsMenuItem(item);
                Assert.True(_h.RunUntilSynced(answered));
            }
            // Both reports open as view intents on the server's reports URL for inspection 1001
            // and user 1.
            Assert.Equal(new[] { "preview", "workorder" }.Select(r => Intent.ActionView + " " + _server.BaseUrl + "reports/1001/" + r + "?userID=" + ServerFixture.User1ID),
                D.ExternalIntents.Select(i => i.Action + " " + i.Data));
        }

        [Fact]
        public void PushSyncUploadsTheEntriesWhichComeBackSyncedAndAFailureIsToldOnce()
        {
            Open(1001);
            AddEntries(3);
            var answered = _h.SyncsAnswered;
            D.ChooseOptionsMenuItem(Resource.Id.menu_item_push_syncNow);
            Assert.True(_h.RunUntilSynced(answered));
            Assert.Equal(0, Waiting);
            // The three entries come back as synced custom notes in the cache file, and the push
            // also uploads the HTML log.
            Assert.Equal(3, _h.App.ConstructInspectionDataCacheWriter().GetFromDisk().InspectionData.GetInspectionDataForInspectionID(1001).CustomNotesWithData.Count(n => n.IsSynced));
            Assert.True(D.RunUntil(() => _server.GetBytes(HtmlLog) != null));

            // The second push is answered as a failure; after the device is idle exactly one new
            // toast tells it, and the auto-sync skip counter stays at 0.
            SyncServerUnreachable();
            var toasts = D.Toasts.Count;
            D.ChooseOptionsMenuItem(Resource.Id.menu_item_push_syncNow);
            Assert.True(_h.RunUntilSynced(answered + 1));
            D.RunUntilIdle();
            Assert.StartsWith("Sync failed: ", Assert.Single(D.Toasts.Skip(toasts)));
            Assert.Equal(0, SkippedAutoSyncs);
        }

        [Fact]
        public void TheHtmlLogOfASeededInspectionHoldsItsEntriesText()
        {
            // Inspection 1002's log holds the text of its seeded node along with the text checked
            // below.
            Open(1002);
            AddEntries(1);
            D.ChooseOptionsMenuItem(Resource.Id.menu_item_push_syncNow);
            Assert.True(D.RunUntil(() => _server.GetBytes("api/inspections/1002/htmllog") != null));
            var html = System.Text.Encoding.UTF8.GetString(_server.GetBytes("api/inspections/1002/htmllog"));
            Assert.Contains("Shingles are curling at the edges.", html);
            Assert.Contains("The roof was inspected from the ground", html);
        }

        [Fact]
        public void TemplatesAreListedAndAnAppliedOneBringsItsItemsOnce()
        {
            Open(1001);
            // The server offers two templates, listed by name in this order.
            Choose(Resource.Id.menu_item_get_templates);
            Assert.Equal(new[] { "Standard house", "Condominium" }, D.Rows("templateListView").Select(r => r.FindViewById<TextView>(Android.Resource.Id.Text1).Text));

            D.ClickRow("templateListView", 0);
            Assert.True(D.RunUntil(() => D.TopActivity is RWNavActivity && !_h.ProgressShowing));
            // The four items applied are three nodes and one custom note; the report of the
            // inspection then contains the checked text.
            Assert.Equal("4 template items applied.", D.LastToast);
            var data = _h.App.DataCache.InspectionData.GetInspectionDataForInspectionID(1001);
            Assert.Equal(new[] { 11011, 12011, 21011 }, data.NodesWithData.Select(n => n.FK_NodeDropDownItemID).OrderBy(i => i));
            Assert.Equal(13011, data.CustomNotesWithData.Single().FK_CustomNoteID);
            Assert.Contains("The roof was inspected from the ground", _h.App.ConstructHtmlReportBuilder().GetReportDataAsHtml(_h.App, true, _h.App.RWContext.Inspection, data));

            // Applying the same template again adds nothing, and the template list stays on top.
            Choose(Resource.Id.menu_item_get_templates);
            D.ClickRow("templateListView", 0);
            Assert.True(D.RunUntil(() => D.LastToast == "No template items were applied." && !_h.ProgressShowing));
            Assert.IsType<RWApplyTemplateListActivity>(D.TopActivity);
        }

        [Fact]
        public void WithoutTemplatesOrAnAmountDueTheMenuSaysSoAndNoProgressStays()
        {
            // User 2's inspection 2001 has no templates, and the wait ends only after the toast,
            // with no progress left showing.
            Open(2001, ServerFixture.User2Name, ServerFixture.User2Password);
            D.ChooseOptionsMenuItem(Resource.Id.menu_item_get_templates);
            Assert.True(D.RunUntil(() => D.LastToast == "No templates are available."));
            D.RunUntilIdle();
            Assert.False(_h.ProgressShowing);

            Choose(Resource.Id.menu_item_pay_invoice);
            Assert.Equal("There is nothing to pay on this invoice.", D.DialogMessage());
        }

        [Fact]
        public void PayInvoiceScansTheCardAndShowsTheProcessorsAnswer()
        {
            Open(1001);
            // The scanned card is what the payment dialog takes; the server declines the first
            // payment.
            D.ScannedCard = new ScannedCard { CardNumber = "4111111111111111", ExpiryMonth = 7, ExpiryYear = 2029, CardholderName = "Pat Doe", PostalCode = "M5V 2T6", Cvv = "123" };
            Choose(Resource.Id.menu_item_pay_invoice);
            Assert.Equal("Pay Invoice", D.DialogTitle());
            Assert.Contains("450.00", D.DialogMessage());
            Assert.Equal("Payment declined by the card processor.", PayInvoiceAnswer());

            // After the decline is dismissed, the server is set to approve, and the answer names
            // the amount and the last four digits of the card number, "1111".
            D.PressDialogButton(DialogButtonType.Positive);
            _server.SetPaymentApproval(true);
            Choose(Resource.Id.menu_item_pay_invoice);
            Assert.Equal("Payment approved: 450.00 charged to the card ending in 1111.", PayInvoiceAnswer());
        }

        [Fact]
        public void PayInvoiceSaysWhyItCannotPay()
        {
            // Inspection 1002 is paid in full; going back and opening 1003 gives an invoice
            // without online payment.
            Open(1002);
            Choose(Resource.Id.menu_item_pay_invoice);
            Assert.Equal("This invoice has been paid in full.", D.DialogMessage());
            D.PressDialogButton(DialogButtonType.Positive);
            D.PressBack();
            _h.OpenInspection(1003);
            Choose(Resource.Id.menu_item_pay_invoice);
            Assert.Equal("Online payment is not enabled for this invoice.", D.DialogMessage());
            D.PressDialogButton(DialogButtonType.Positive);

            _h.App.CurrentUsername = ServerFixture.User2Name; // the server refuses these credentials: no invoice info
            Choose(Resource.Id.menu_item_pay_invoice);
            Assert.Equal("No invoice is available for this inspection.", D.DialogMessage());
        }

        [Fact]
        public void TitlePagePhotoFromCameraOrGalleryIsScaledDownAndStoredOnTheServer()
        {
            Open(1001);
            D.CameraPicturePath = Picture(2000, 1500);
            // Without camera and storage permissions, the photo is not set and the server holds
            // none.
            Assert.Equal("The title page photo could not be set.", SetTitlePagePhoto("New Photo"));

            D.GrantedPermissions.UnionWith(new[] { "android.permission.CAMERA", "android.permission.READ_EXTERNAL_STORAGE", "android.permission.WRITE_EXTERNAL_STORAGE" });
            // A 2000x1500 camera picture is stored at 640x480; a 1500x1000 gallery picture is
            // stored at 640x427, as 1000 × 640 / 1500 = 426.67 rounds to 427.
            Assert.Equal("The title page photo was set. 640x480", SetTitlePagePhoto("New Photo"));
            D.GalleryPicturePath = Picture(1500, 1000);
            Assert.Equal("The title page photo was set. 640x427", SetTitlePagePhoto("Existing Photo"));

            // A picture that cannot be read ends in its error, told.
            D.GalleryPicturePath = System.IO.Path.Combine(_h.DataFolder, "notes.jpg");
            System.IO.File.WriteAllText(D.GalleryPicturePath, "not a picture");
            // The toast is the message of a NullReferenceException, and the server still holds the
            // earlier 640x427 photo.
            Assert.Equal("Object reference not set to an instance of an object. 640x427", SetTitlePagePhoto("Existing Photo"));
        }

        [Fact]
        public void WithoutANetworkEachItemThatNeedsOneSaysSo()
        {
            Open(1001);
            // The payment dialog opens while online; the network drops before the payment is sent,
            // so its answer is the NoNetwork text.
            Choose(Resource.Id.menu_item_pay_invoice);
            D.NetworkConnected = false;
            D.ScannedCard = new ScannedCard { CardNumber = "4111111111111111", ExpiryMonth = 7, ExpiryYear = 2029 };
            Assert.Equal(NoNetwork, PayInvoiceAnswer());
            D.PressDialogButton(DialogButtonType.Positive);

            foreach (var item in new[] { Resource.Id.menu_item_previewpdf, Resource.Id.menu_item_downloadwo, Resource.Id.menu_item_push_syncNow,
                Resource.Id.menu_item_get_templates, Resource.Id.menu_item_pay_invoice, Resource.Id.menu_item_set_title_page_photo })
            {
                var toasts = D.Toasts.Count;
                D.ChooseOptionsMenuItem(item);
                // Each item must add a toast, show NoNetwork and leave no progress indicator.
                Assert.True(D.RunUntil(() => D.Toasts.Count > toasts && D.LastToast == NoNetwork && !_h.ProgressShowing));
            }
            // No report viewer was opened while offline.
            Assert.Empty(D.ExternalIntents);
        }

        [Fact]
        public void AutoSyncStartsOnceMoreThanFiveEntriesWaitAndEveryTenthEntryIsLoggedAsHtmlWhileLoggingIsOn()
        {
            Open(1001);
            var config = _h.App.ConstructAppConfigStringReaderWriter();
            // HTML logging is off while the first entries go in, so only the sync is observed at
            // first.
            config.WriteConfigString("UseAutoHtmlMobileLogging", "FALSE");
            var answered = _h.SyncsAnswered;
            AddEntries(5);
            // Five waiting entries start nothing, and the sixth starts an auto-sync that clears
            // them all.
            Assert.Equal(5, Waiting);
            AddEntries(1);
            Assert.True(_h.RunUntilSynced(answered));
            Assert.Equal(0, Waiting);

            // With auto-sync off, entries go on waiting; four more are added before HTML logging
            // is turned on.
            config.WriteConfigString("UseAutoSync", "FALSE");
            AddEntries(4);
            config.WriteConfigString("UseAutoHtmlMobileLogging", "TRUE");
            AddEntries(9);
            // Nine entries with logging on upload no log, even after the device has run on.
            D.RunFor(300);
            Assert.Null(_server.GetBytes(HtmlLog));
            AddEntries(1);
            // The next entry, the twentieth of the test and the tenth since logging was turned on,
            // uploads the log.
            Assert.True(D.RunUntil(() => _server.GetBytes(HtmlLog) != null));
            var html = System.Text.Encoding.UTF8.GetString(_server.GetBytes(HtmlLog));
            Assert.Contains("Report R-1001, 12 Maple Street", html);
            // Splitting on the entry marker gives one piece more than the number of markers, so 21
            // pieces mean 20 entries, all those added in the test.
            Assert.Equal(20, html.Split("<div class='w'>").Length - 1);
        }

        [Fact]
        public void AFailedAutoSyncIsRetriedOnlyAfterTenSkips()
        {
            Open(1001);
            SyncServerUnreachable();
            var answered = _h.SyncsAnswered;
            AddEntries(6);
            // The sixth entry starts an auto-sync that fails, which sets the skip counter to 1 and
            // toasts the failure.
            Assert.True(_h.RunUntilSynced(answered));
            Assert.Equal(1, SkippedAutoSyncs);
            Assert.StartsWith("Sync failed: ", D.LastToast);

            AddEntries(9);
            // The nine following entries start no sync, since the answered count is unchanged, and
            // raise the counter to 10.
            Assert.Equal(answered + 1, _h.SyncsAnswered);
            Assert.Equal(10, SkippedAutoSyncs);
            AddEntries(1);
            // The next entry retries the sync and takes the counter to 11; as nothing was
            // uploaded, all 16 entries (6 + 9 + 1) still wait.
            Assert.True(_h.RunUntilSynced(answered + 1));
            Assert.Equal(11, SkippedAutoSyncs);
            Assert.Equal(16, Waiting);
        }
    }
}
