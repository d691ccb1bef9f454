/*
 * Runs the library's login, inspection-list, category, attribute, sync, template, invoice, photo
 * and log calls against a local server fixture seeded with users and inspections. The collection
 * fixture is shared, and the constructor resets it before every test, so each test starts from the
 * seed. Calls that report through the TinyMessengerHub are awaited through
 * ServerFixture.NextMessage, which is taken before the call starts. A MemoryPlatform per test
 * serves as the settings store and connectivity source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using HorizonMobile.Tests.Helpers;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;
using TinyMessenger;
using Xunit;

namespace HorizonMobile.Tests.Server
{
    /// <summary>
    /// The library's server calls against the server replacement, each from the seed.
    /// </summary>
    [Collection(ServerFixture.Collection)]
    public class ServerCallTests
    {
        readonly ServerFixture _server;
        /// <summary>
        /// This is the hub on which the async logic classes publish their results. Each test
        /// instance has its own, so messages from one test never reach another.
        /// </summary>
        readonly TinyMessengerHub _hub = new TinyMessengerHub();
        readonly JSONHelper _serializer = new JSONHelper();
        /// <summary>
        /// This holds the saved settings and connection state that the login, category and log
        /// calls read and write.
        /// </summary>
        readonly MemoryPlatform _platform = new MemoryPlatform();
        static readonly Guid User1 = ServerFixture.User1ID, User2 = ServerFixture.User2ID;

        public ServerCallTests(ServerFixture server)
        {
            _server = server;
            // Resetting puts the shared fixture back to its seed, so changes such as applied
            // templates or paid invoices do not carry into the next test.
            server.Reset();
        }

        HorizonLoginService LoginService()
        {
            // A new service per call still sees earlier saves, because the saved settings are kept
            // in _platform.
            return new HorizonLoginService(_hub, _platform, new RESTUrls(), _serializer, null);
        }

        JSONSyncPackage EmptyPackage(Guid userID)
        {
            // This package carries no inspection data, so a full sync with it returns the user's
            // whole server state.
            return new JSONSyncPackage() { UserID = userID, ClientOS = "Android", InspectionData = new List<JSONInspectionData>() };
        }

        [Fact]
        public async Task Login_checks_the_password()
        {
            var good = await LoginService().LoginRemoteAsync(ServerFixture.User1Name, ServerFixture.User1Password);
            // User 2's password with user 1's name must fail, and a failed login reports the
            // default Guid instead of a user ID.
            var bad = await LoginService().LoginRemoteAsync(ServerFixture.User1Name, ServerFixture.User2Password);

            Assert.True(good.Success);
            Assert.Equal(User1, good.UserID);
            Assert.False(bad.Success);
            Assert.Equal(default(Guid), bad.UserID);
        }

        [Fact]
        public void Saved_login_reads_as_nothing_saved_then_round_trips()
        {
            // With no saved settings, the name reads as empty and the user ID as the default
            // Guid's string, not null.
            var nothing = LoginService().GetLocalHorizonLoginSettings();
            Assert.Equal(string.Empty, nothing.Username);
            Assert.Equal(default(Guid).ToString(), nothing.UserID);

            LoginService().SetLocalHorizonLoginSettings(ServerFixture.User2Name, ServerFixture.User2Password, User2.ToString());
            var saved = LoginService().GetLocalHorizonLoginSettings();

            Assert.Equal(ServerFixture.User2Name, saved.Username);
            Assert.Equal(ServerFixture.User2Password, saved.Password);
            // The user ID is checked in the raw settings store under SHAREDPREF_USERID, which
            // shows where it is persisted.
            Assert.Equal(User2.ToString(), _platform.Settings[ConfigKeys.SHAREDPREF_USERID]);
        }

        [Fact]
        public async Task Inspection_list_is_the_users()
        {
            var list = await new HorizonMobileInspectionListService(new RESTUrls(), _serializer).GetAllInspectionsForList(User2);

            // User 2 sees only its own two inspections, in this order.
            Assert.Equal(new[] { 2001, 2002 }, list.Select(i => i.InspectionID));
            Assert.Equal("R-2001", list[0].ReportNumber);
            // Start time is compared in UTC so the check does not depend on the machine's time
            // zone.
            Assert.Equal(new DateTime(2026, 12, 14, 16, 0, 0, DateTimeKind.Utc), list[0].StartTime.ToUniversalTime());
        }

        [Fact]
        public async Task Categories_download_to_the_cache_and_clear_the_incomplete_flag()
        {
            var logic = new CategoryLogic(_hub, new HttpUtil(), _serializer, new RESTUrls(), _platform, _platform);
            // The incomplete flag is preset so the test can see a successful download clear it to
            // an empty string.
            _platform.WriteConfigString(ConfigKeys.SHAREDPREF_CATGETINCOMPLETE, "true");
            // The message wait is taken before the call, so the category message published during
            // the call is the one awaited.
            var message = ServerFixture.NextMessage<JSONSyncCategoryMessage>(_hub);

            await logic.GetAllCategoriesForUserIDAsync(User2);
            var package = (await message).Content;

            Assert.Equal(string.Empty, _platform.ReadConfigString(ConfigKeys.SHAREDPREF_CATGETINCOMPLETE));
            // The nine standard categories and user 2's company category.
            Assert.Equal(Enumerable.Range(1, 9).Append(11), package.Categories.Select(c => c.PK_CategoryID));
            Assert.Equal(new[] { 1, 2, 3 }, package.Categories[0].Classifications.Select(c => c.PK_ClassificationID));
            // The list items span seven distinct list types.
            Assert.Equal(7, package.TaskTimeLocCostListItems.Select(i => i.ListTypeID).Distinct().Count());
            var cache = logic.GetLocalCategoriesCache();
            Assert.Equal(package.Categories.Count, cache.Categories.Count);
            // The company category arrives last in the cache and is flagged as such.
            Assert.True(cache.Categories.Last().IsCompanyCategory);
        }

        [Fact]
        public async Task User_attributes_arrive_through_UserAttributeLogic()
        {
            var message = ServerFixture.NextMessage<JSONUserAttributeMessage>(_hub);

            // This call is not awaited: its result arrives only as a hub message, so the test
            // awaits the message instead.
            new UserAttributeLogic(_hub, new HttpUtil(), _serializer, new RESTUrls()).GetUserAttributesAsync(User2);
            var attributes = (await message).Content;

            Assert.True(attributes.HideStdCats);
            Assert.Equal(10, attributes.DefaultCategory);

            // A failed request publishes no attributes.
            message = ServerFixture.NextMessage<JSONUserAttributeMessage>(_hub);
            // The same call with URLs that cannot be reached still publishes a message, but its
            // content is null.
            new UserAttributeLogic(_hub, new HttpUtil(), _serializer, ServerFixture.UnreachableRESTUrls()).GetUserAttributesAsync(User2);
            Assert.Null((await message).Content);
        }

        [Fact]
        public async Task Quick_sync_answers_the_uploaded_items_synced_and_full_sync_all_the_users_data()
        {
            // This is the client-side ID of the item the seed holds for inspection 1002.
            var seededItem = new Guid("a1000000-0000-0000-0000-000000001002");
            var newItem = new JSONNodeWithData() { ClientSideNodeWithDataID = Guid.NewGuid(), FK_InspectionID = 1003, FK_NodeDropDownItemID = 11022, Notes = "Two missing", Photos = new List<JSONPhoto>() };
            // The device's cache: the seeded item of 1002 is pending delete, 1003 has a new item.
            var cache = EmptyPackage(User1);
            cache.InspectionData.Add(new JSONInspectionData() { InspectionID = 1002, CustomNotesWithData = new List<JSONCustomNoteWithData>(),
                NodesWithData = new List<JSONNodeWithData>() { new JSONNodeWithData() { ClientSideNodeWithDataID = seededItem, FK_InspectionID = 1002, FK_NodeDropDownItemID = 11021, PendingDelete = true } } });
            cache.InspectionData.Add(new JSONInspectionData() { InspectionID = 1003, CustomNotesWithData = new List<JSONCustomNoteWithData>(), NodesWithData = new List<JSONNodeWithData>() { newItem } });
            // The upload is built from the cache's items awaiting sync: the pending delete in 1002
            // and the new item in 1003.
            var upload = cache.GetPackageWithItemsAwaitingSync();
            upload.UserID = User1;
            var service = new JSONSyncPackageService(_hub, new RESTUrls(), _serializer);

            var quick = ServerFixture.NextMessage<JSONSyncPackageMessage>(_hub);
            // Quick mode answers with just the uploaded inspections, 1002 and 1003, and every item
            // in the answer is marked synced.
            await service.SyncToRemoteServer(upload, SyncMode.Quick);
            var answer = (await quick).Content;

            Assert.Equal(new[] { 1002, 1003 }, answer.InspectionData.Select(d => d.InspectionID));
            Assert.All(answer.InspectionData.SelectMany(d => d.NodesWithData), n => Assert.True(n.IsSynced));
            // Merging the answer removes the deleted item from 1002's cache and marks 1003's new
            // item synced, with the server's primary key filled in.
            cache.MergeSyncResults(answer);
            Assert.Empty(cache.InspectionData[0].NodesWithData);
            Assert.True(cache.InspectionData[1].NodesWithData.Single().IsSynced);
            Assert.NotNull(cache.InspectionData[1].NodesWithData.Single().PK_NodeWithDataID);

            var full = ServerFixture.NextMessage<JSONSyncPackageMessage>(_hub);
            // A full sync with an empty package returns every inspection of user 1. In it, 1002
            // has lost its item but keeps a synced custom note, and 1003 holds the uploaded item
            // under the same client-side ID.
            await service.SyncToRemoteServer(EmptyPackage(User1), SyncMode.Full);
            var all = (await full).Content;

            Assert.Equal(new[] { 1001, 1002, 1003 }, all.InspectionData.Select(d => d.InspectionID));
            Assert.Empty(all.InspectionData[1].NodesWithData);
            Assert.True(all.InspectionData[1].CustomNotesWithData.Single().IsSynced);
            Assert.Equal(newItem.ClientSideNodeWithDataID, all.InspectionData[2].NodesWithData.Single().ClientSideNodeWithDataID);
        }

        [Fact]
        public async Task Unreachable_server_fails_the_sync_with_the_reason_and_leaves_categories_incomplete()
        {
            var urls = ServerFixture.UnreachableRESTUrls();
            // Both waits are taken before the calls, because the failures are reported only
            // through the hub.
            var failed = ServerFixture.NextMessage<SyncUploadFailedMessage>(_hub);
            var categories = ServerFixture.NextMessage<JSONSyncCategoryMessage>(_hub);

            await new JSONSyncPackageService(_hub, urls, _serializer).SyncToRemoteServer(EmptyPackage(User1), SyncMode.Quick);
            await new CategoryLogic(_hub, new HttpUtil(), _serializer, urls, _platform, _platform).GetAllCategoriesForUserIDAsync(User1);

            // The sync failure carries a non-blank reason, the categories come back as an empty
            // list, and the incomplete flag stays set.
            Assert.False(string.IsNullOrWhiteSpace((await failed).Content));
            Assert.Empty((await categories).Content.Categories);
            Assert.NotEqual(string.Empty, _platform.ReadConfigString(ConfigKeys.SHAREDPREF_CATGETINCOMPLETE));
        }

        [Fact]
        public async Task Templates_list_and_apply_adds_the_items_once()
        {
            var logic = new TemplateLogic(_hub, new HttpUtil(), _serializer, new RESTUrls());
            var list = ServerFixture.NextMessage<JSONTemplateListMessage>(_hub);

            // This call is not awaited; the template list is read from the message.
            logic.GetAllTemplatesUserIDAsync(User1);

            Assert.Equal(new[] { "Standard house", "Condominium" }, (await list).Content.Templates.Select(t => t.TemplateName));
            // The first apply adds four items to inspection 1001. Applying again adds none,
            // because the items are already there, and user 2 applying to 1001 fails with an
            // HttpRequestException.
            Assert.Equal(4, await logic.ApplyTemplateAsync(User1, 1001, 1));
            Assert.Equal(0, await logic.ApplyTemplateAsync(User1, 1001, 1));
            await Assert.ThrowsAsync<HttpRequestException>(() => logic.ApplyTemplateAsync(User2, 1001, 1));

            var full = ServerFixture.NextMessage<JSONSyncPackageMessage>(_hub);
            await new JSONSyncPackageService(_hub, new RESTUrls(), _serializer).SyncToRemoteServer(EmptyPackage(User1), SyncMode.Full);
            var inspection = (await full).Content.InspectionData.Single(d => d.InspectionID == 1001);
            // The four added items are these three drop-down items plus the one custom note.
            Assert.Equal(new[] { 11011, 12011, 21011 }, inspection.NodesWithData.Select(n => n.FK_NodeDropDownItemID));
            Assert.Equal(13011, inspection.CustomNotesWithData.Single().FK_CustomNoteID);
        }

        [Fact]
        public async Task Invoice_payment_is_declined_until_approval_is_on()
        {
            // Basic auth uses user 1's name, with the user ID as the password.
            var service = new HorizonMobileInvoicePaymentService(new RESTUrls(), _serializer) { UsernameForBasicAuth = ServerFixture.User1Name, PasswordForBasicAuth = User1.ToString() };

            var info = await service.GetInvoiceInfo(1001);
            Assert.Equal(450.0, info.InvoiceTotal);
            Assert.True(info.OnlinePaymentEnabled && !info.PaidInFull);
            // Until SetPaymentApproval(true) is called, the payment is declined and the invoice
            // stays unpaid.
            Assert.Contains("declined", await service.PayInvoice(1001, "4111111111111111", "1228", "Pat Doe", "Not captured", "L5B 1M2", "123"));
            Assert.False((await service.GetInvoiceInfo(1001)).PaidInFull);

            _server.SetPaymentApproval(true);
            // With approval on, the same card details are approved and the invoice reads as paid
            // in full.
            Assert.Contains("approved", await service.PayInvoice(1001, "4111111111111111", "1228", "Pat Doe", "Not captured", "L5B 1M2", "123"));
            Assert.True((await service.GetInvoiceInfo(1001)).PaidInFull);

            service.UsernameForBasicAuth = ServerFixture.User2Name;
            service.PasswordForBasicAuth = User2.ToString();
            // Another user's credentials get null instead of the invoice.
            Assert.Null(await service.GetInvoiceInfo(1001));
        }

        [Fact]
        public async Task Title_page_photo_is_stored_for_the_inspection()
        {
            var photo = new byte[] { 0xFF, 0xD8, 1, 2, 3, 0xFF, 0xD9 };
            var service = new TitlePagePhotoService(new RESTUrls(), _serializer);

            // The photo is stored byte for byte at the inspection's title page path, and an
            // unknown inspection ID returns false.
            Assert.True(await service.SetTitlePagePhoto(photo, 1002));
            Assert.Equal(photo, _server.GetBytes("api/inspections/1002/titlepagephoto"));
            Assert.False(await service.SetTitlePagePhoto(photo, 9999));
        }

        [Fact]
        public async Task Html_log_uploads_only_with_a_connection()
        {
            var service = new MobileEntryHtmlLoggingService(new RESTUrls(), new CompressionToMemoryUtil(), _platform);

            // The platform starts out connected, so the log is uploaded and its stored bytes
            // decode as UTF-8 to the same markup.
            Assert.True(await service.LogMobileEntriesAsHtmlToRemoteServer(1001, "<p>Roof: curled shingles</p>"));
            Assert.Equal("<p>Roof: curled shingles</p>", Encoding.UTF8.GetString(_server.GetBytes("api/inspections/1001/htmllog")));

            // Without a connection, the call returns false and nothing is stored for 1002.
            _platform.Connected = false;
            Assert.False(await service.LogMobileEntriesAsHtmlToRemoteServer(1002, "<p>Attic</p>"));
            Assert.Null(_server.GetBytes("api/inspections/1002/htmllog"));
        }
    }
}
