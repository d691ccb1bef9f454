/*
 * Drives the recommendation wizard, speed write and search screens through the harness device,
 * checking both the in-memory cache and the cache read back from disk. Screens come up
 * asynchronously, so Run<T> and RunUntilLabels wait for the expected activity or label text and
 * report what was actually showing when the wait fails. OpenRoofNarratives and OpenSearch do the
 * login, inspection opening and navigation each test needs; Search types a filter and then waits
 * for the title's row count. Each test builds and disposes its own harness.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Host;
using Android.Text.Style;
using Android.Widget;
using HorizonForAndroid;
using HorizonMobile.Tests.Helpers;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;
using Xunit;

namespace HorizonMobile.Tests.App
{
    /// <summary>
    /// The recommendation wizard, speed write and search, driven as an inspector would on the
    /// stand-in device against the server replacement (inspector1: 1001 has no entries, 1002 has
    /// a synced "Curled shingles" and a synced roof narrative note).
    /// </summary>
    [Collection(ServerFixture.Collection)]
    public class WizardSpeedWriteSearchTests : IDisposable
    {
        /// <summary>
        /// Per-test harness owning the device and app, released in Dispose.
        /// </summary>
        readonly AppHarness _h;
        Device D { get { return _h.Device; } }

        public WizardSpeedWriteSearchTests(ServerFixture server)
        {
            _h = new AppHarness(server);
        }

        public void Dispose()
        {
            _h.Dispose();
        }

        JSONInspectionData Inspection(int id)
        {
            // Reads the in-memory cache; tests that must show persistence read GetFromDisk
            // instead.
            return _h.App.DataCache.InspectionData.GetInspectionDataForInspectionID(id);
        }

        void Run<T>()
        {
            // The message names the activity found on top, so a failed wait shows where navigation
            // ended.
            Assert.True(D.RunUntil(() => D.TopActivity is T), "expected " + typeof(T).Name + ", got " + D.TopActivity.GetType().Name);
            D.RunUntilIdle();
        }

        /// <summary>
        /// Roofing, narratives, the roof's General node: its item list (rows: the narrative
        /// note, "Roof narrative", "Blank Item").
        /// </summary>
        void OpenRoofNarratives(int inspectionID)
        {
            _h.LoginAs();
            _h.OpenInspection(inspectionID);
            // Row 0 is Roofing and position 3 is the narratives button.
            D.ClickRow("categoryListItems", 0);
            D.Tap("classButtonPosition3");
            Run<RWNavNodesActivity>();
            D.ClickRow("itemListItems", 0);
            Run<RWItemListActivity>();
        }

        string SpeedWriteLabels()
        {
            // Joins the missing count and current node path, e.g. "3 required items remaining /
            // ROOF\\Obs\\Shingles".
            return D.View<TextView>("RWSpeedWrite_MissingCountLbl").Text + " / " + D.View<TextView>("RWSpeedWrite_CurrentPositionLbl").Text;
        }

        void RunUntilLabels(string labels)
        {
            // Moving between nodes replaces the speed write activity, so a closing one is ignored
            // and its old labels cannot match; the assertion message shows the labels last seen.
            Assert.True(D.RunUntil(() => D.TopActivity is RWSpeedWriteActivity && !D.TopActivity.IsFinishing && SpeedWriteLabels() == labels), SpeedWriteLabels());
            D.RunUntilIdle();
        }

        void OpenSearch(int inspectionID, bool loggedIn = false)
        {
            // Tests that must log in as another user first pass true so the login is not repeated.
            if (!loggedIn)
                _h.LoginAs();
            _h.OpenInspection(inspectionID);
            D.ChooseOptionsMenuItem(Resource.Id.menu_item_search);
            Run<RWSearchAllItemsListActivity>();
            // The hint appearing marks the search screen as ready for typing.
            Assert.True(D.RunUntil(() => D.View<EditText>("searchText").Hint == "Type to filter items"));
        }

        List<string> SearchRows()
        {
            // TextFormatted is used so the row text includes any marked-up parts.
            return D.Rows("listView").Select(r => ((TextView)r.FindViewById(Resource.Id.RWSearchAllItemsListItem_Display)).TextFormatted.ToString()).ToList();
        }

        void Search(string text, int expectedRows)
        {
            D.Type("searchText", text);
            // The title reports the filtered count, e.g. "Search (4 items)", which is the signal
            // that filtering has finished.
            Assert.True(D.RunUntil(() => D.Title == "Search (" + expectedRows + " items)"), D.Title);
            D.RunUntilIdle();
        }

        [Fact]
        public void WizardSaveAndCloseWritesTheChoicesToTheEntry()
        {
            OpenRoofNarratives(1001);
            D.ClickRow("bgListView", 1);
            // The first tap adds an entry for the row and the second opens it in the wizard.
            D.ClickRow("bgListView", 1);
            Run<RWRecoWizardActivity>();
            var costs = D.View<Spinner>("recommendationTimeCost1").Adapter;
            Assert.Equal(new[] { "(none)", "Under $200", "$200 - $500", "$500 - $1000" }, Enumerable.Range(0, costs.Count).Select(i => costs.GetItem(i).ToString()));

            D.PickSpinnerRow("recommendationTimeLoc1", 1);
            // Location parts are picked separately and combined on save, giving "North Attic".
            D.PickSpinnerRow("recommendationTimeLoc3", 4);
            D.PickSpinnerRow("recommendationTimeTask", 1);
            D.PickSpinnerRow("recommendationTimeType", 3);
            D.PickSpinnerRow("recommendationTimeCost1", 3);
            D.Tap("recommendationSaveToBottomLineCheckbox");
            D.Tap("saveAndCloseButton");
            Run<RWItemListActivity>();

            Assert.DoesNotContain(D.Activities, a => a is RWRecoWizardActivity);
            Assert.Null(_h.App.RWContext.ClientSideNodeWithDataID);
            // The saved values are read from disk to show that Save and Close persisted them.
            var saved = _h.App.ConstructInspectionDataCacheWriter().GetFromDisk().InspectionData.GetInspectionDataForInspectionID(1001).NodesWithData.Single();
            Assert.Equal(new[] { "North Attic", "Repair", "Within 1 year", "$500 - $1000" }, new[] { saved.Location, saved.Task, saved.Timeframe, saved.Cost });
            Assert.True(saved.IsInBottomLine);
            Assert.False(saved.IsSynced);
        }

        [Fact]
        public void WizardNextOnASyncedNoteOpensTheEditorAndTheNoteAwaitsSync()
        {
            OpenRoofNarratives(1002);
            // The synced narrative note opens straight in the wizard with one tap.
            D.ClickRow("bgListView", 0);
            Run<RWRecoWizardActivity>();
            // Row 3 of the second cost spinner is saved as "Major".
            D.PickSpinnerRow("recommendationTimeCost2", 3);
            D.Tap("nextButton");
            Run<RWNoteEditActivity>();

            Assert.DoesNotContain(D.Activities, a => a is RWRecoWizardActivity);
            var note = Inspection(1002).CustomNotesWithData.Single();
            Assert.Equal("Major", note.Cost);
            Assert.Equal(string.Empty, note.FreeFormNote);
            // Editing a synced note marks it unsynced so it is sent again.
            Assert.False(note.IsSynced);
        }

        [Fact]
        public void WizardBackOnABlankItemSavesWithTheDefaultNote()
        {
            OpenRoofNarratives(1001);
            // Row 2 is "Blank Item"; Back from the wizard still saves, with "Recommendation" as
            // the default note text.
            D.ClickRow("bgListView", 2);
            Run<RWRecoWizardActivity>();
            D.PickSpinnerRow("recommendationTimeTask", 3);
            D.PressBack();
            Run<RWItemListActivity>();

            var note = Inspection(1001).CustomNotesWithData.Single();
            Assert.Equal(new[] { "Monitor", "Recommendation", "" }, new[] { note.Task, note.FreeFormNote, note.Cost });
            // Leaving the wizard clears the current custom note id from the context.
            Assert.Null(_h.App.RWContext.ClientSideCustomNotesWithDataID);
        }

        [Fact]
        public void SpeedWriteShowsTheMissingNodesAndATapMovesToTheNext()
        {
            _h.LoginAs();
            _h.OpenInspection(1001);
            D.ChooseOptionsMenuItem(Resource.Id.menu_item_speedwrite);
            RunUntilLabels("3 required items remaining / ROOF\\Obs\\Shingles");
            Assert.Equal(new[] { "*Asphalt shingles near the end of their service life.", "Curled shingles", "Missing shingles", "Moss on shingles" },
                D.Rows("RWSpeedWrite_SelectedItemsList").Select(r => ((TextView)r.FindViewById(Resource.Id.text1)).Text));

            // Selecting an item on a missing node adds the entry, writes it to disk and moves on
            // to the next missing node.
            D.ClickRow("RWSpeedWrite_SelectedItemsList", 1);
            RunUntilLabels("2 required items remaining / ROOF\\Lim\\Roof not walked");
            Assert.Equal(11021, _h.App.ConstructInspectionDataCacheWriter().GetFromDisk().InspectionData.GetInspectionDataForInspectionID(1001).NodesWithData.Single().FK_NodeDropDownItemID);
        }

        [Fact]
        public void SpeedWritePreviousAndNextWrapAround()
        {
            _h.LoginAs();
            _h.OpenInspection(1001);
            D.ChooseOptionsMenuItem(Resource.Id.menu_item_speedwrite);
            RunUntilLabels("3 required items remaining / ROOF\\Obs\\Shingles");
            // Previous from the first missing node wraps to the last one, and Next wraps back.
            D.Tap("RWSpeedWrite_PrevBtn");
            RunUntilLabels("3 required items remaining / EXT\\Obs\\Siding");
            D.Tap("RWSpeedWrite_NextBtn");
            RunUntilLabels("3 required items remaining / ROOF\\Obs\\Shingles");
            // Moving only replaces the speed write screen, so the stack holds one
            // RWSpeedWriteActivity.
            Assert.Equal(new[] { "Home", "RWNavActivity", "RWSpeedWriteActivity" }, D.Activities.Select(a => a.GetType().Name));
        }

        [Fact]
        public void SpeedWriteLongPressDeletesAndALaterTapAddsOneEntry()
        {
            _h.LoginAs();
            _h.OpenInspection(1001);
            D.ChooseOptionsMenuItem(Resource.Id.menu_item_speedwrite);
            RunUntilLabels("3 required items remaining / ROOF\\Obs\\Shingles");
            // After Continue, a tap adds an entry and the screen stays on the same node, so row 2
            // shows the checked indicator.
            D.Tap("RWSpeedWrite_ContinueBtn");
            D.ClickRow("RWSpeedWrite_SelectedItemsList", 2);
            Assert.Equal(11022, Inspection(1001).NodesWithData.Single().FK_NodeDropDownItemID);
            Assert.Equal("checkboxonbackground", D.ImageResourceName((ImageView)D.Rows("RWSpeedWrite_SelectedItemsList")[2].FindViewById(Resource.Id.imgItemSelectedIndicator)));

            // The entry was never synced, so a long press removes it at once while the four rows
            // stay listed.
            D.LongClickRow("RWSpeedWrite_SelectedItemsList", 2);
            Assert.Equal("Deleted", D.LastToast);
            Assert.Empty(Inspection(1001).NodesWithData);
            Assert.Equal(4, D.Rows("RWSpeedWrite_SelectedItemsList").Count);

            D.ClickRow("RWSpeedWrite_SelectedItemsList", 3);
            D.RunUntilIdle();
            Assert.Equal(11023, Inspection(1001).NodesWithData.Single().FK_NodeDropDownItemID);
        }

        [Fact]
        public void SpeedWriteMenuSaysAllItemsAreCompleteOnceNoneIsMissing()
        {
            _h.LoginAs();
            _h.OpenInspection(1001);
            D.ChooseOptionsMenuItem(Resource.Id.menu_item_speedwrite);
            RunUntilLabels("3 required items remaining / ROOF\\Obs\\Shingles");
            D.ClickRow("RWSpeedWrite_SelectedItemsList", 1);
            RunUntilLabels("2 required items remaining / ROOF\\Lim\\Roof not walked");
            D.ClickRow("RWSpeedWrite_SelectedItemsList", 1);
            // One remaining item is worded in the singular.
            RunUntilLabels("1 required item remaining / EXT\\Obs\\Siding");
            D.ClickRow("RWSpeedWrite_SelectedItemsList", 0);
            // With none missing, the position goes back to the first node.
            RunUntilLabels("0 required items remaining / ROOF\\Obs\\Shingles");
            D.PressBack();
            Run<RWNavActivity>();

            D.ChooseOptionsMenuItem(Resource.Id.menu_item_speedwrite);
            // Once nothing is missing, the menu shows an alert instead of opening speed write.
            Assert.True(D.RunUntil(() => D.Alert != null));
            Assert.Equal("All required items are complete.", D.DialogMessage());
            Assert.IsType<RWNavActivity>(D.TopActivity);
        }

        [Fact]
        public void SearchFiltersMarksMatchesAndOpensTheItemList()
        {
            OpenSearch(1002);
            // An empty filter lists nothing.
            Assert.Empty(D.Rows("listView"));
            Search("shingles", 4);
            Assert.Equal(new[] { "Roofing\\Obs\\Shingles\\Asphalt shingles near the end of their service life.", "Roofing\\Obs\\Shingles\\Curled shingles [selected]", "Roofing\\Obs\\Shingles\\Missing shingles", "Roofing\\Obs\\Shingles\\Moss on shingles" }, SearchRows());
            var row = ((TextView)D.Rows("listView")[1].FindViewById(Resource.Id.RWSearchAllItemsListItem_Display)).TextFormatted;
            // The spans are read through a non-public Spans property by reflection; each tuple
            // holds the span object and its start and end.
            var spans = (IEnumerable<Tuple<Java.Lang.Object, int, int, Android.Text.SpanTypes>>)row.GetType().GetProperty("Spans", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(row);
            // Distinct collapses repeated highlights; both capitalisations of the word and the
            // "[selected]" marker are highlighted.
            Assert.Equal(new[] { "Shingles", "shingles", "[selected]" }, spans.Where(s => s.Item1 is BackgroundColorSpan).Select(s => row.ToString().Substring(s.Item2, s.Item3 - s.Item2)).Distinct());

            // Tapping a result sets category, classification and node in RWContext and opens that
            // item list.
            D.ClickRow("listView", 2);
            Run<RWItemListActivity>();
            Assert.Equal(new[] { 1, 1, 1102 }, new[] { _h.App.RWContext.CategoryID, _h.App.RWContext.ClassificationID, _h.App.RWContext.NodeID });
        }

        [Fact]
        public void SearchVoiceAppendsTheSpokenPhraseAndClearEmptiesTheList()
        {
            OpenSearch(1001);
            Search("shingles", 4);
            // With no spoken phrase set, the voice button leaves the text as it was.
            D.Tap("searchTextVoiceImageViewButton");
            Assert.Equal("shingles", D.View<EditText>("searchText").Text);
            D.SpokenPhrase = "moss";
            D.Tap("searchTextVoiceImageViewButton");
            Assert.True(D.RunUntil(() => D.Title == "Search (1 items)"));
            // A spoken phrase is appended after a space, and the new filter needs both words.
            Assert.Equal("shingles moss", D.View<EditText>("searchText").Text);
            Assert.Equal(new[] { "Roofing\\Obs\\Shingles\\Moss on shingles" }, SearchRows());

            D.Tap("clearSearchButton");
            Assert.Equal(string.Empty, D.View<EditText>("searchText").Text);
            Assert.Empty(D.Rows("listView"));
        }

        [Fact]
        public void SearchMatchesEveryWordInTextOrKeywordsFromThreeCharacters()
        {
            OpenSearch(1001);
            // "cupped" matches through keywords and "roofing" through the text; every word must
            // match.
            Search("cupped roofing", 1);
            Assert.Equal(new[] { "Roofing\\Obs\\Shingles\\Curled shingles" }, SearchRows());
            // Under three characters no filter runs, so the previous result stays.
            D.Type("searchText", "ro");
            D.RunUntilIdle();
            Assert.Equal(new[] { "Roofing\\Obs\\Shingles\\Curled shingles" }, SearchRows());

            // The screen's adapter let go while a typed filter waits: that filter is dropped, later ones run.
            D.Type("searchText", "moss");
            D.RunOnMain(() => D.View<ListView>("listView").Adapter.Dispose());
            // Waits long enough for the pending filter to fire after the adapter is gone; the
            // search screen must still work when reopened.
            D.RunFor(300);
            D.PressBack();
            D.ChooseOptionsMenuItem(Resource.Id.menu_item_search);
            Run<RWSearchAllItemsListActivity>();
            Assert.True(D.RunUntil(() => D.View<EditText>("searchText").Hint == "Type to filter items"));
            Search("moss", 1);
        }

        [Fact]
        public void SearchLeavesOutTheFirstNineCategoriesWhenTheyAreHidden()
        {
            _h.LoginAs(ServerFixture.User2Name, ServerFixture.User2Password);
            Assert.True(D.RunUntil(() => _h.App.HideFirst9Tabs));
            // A free-form note whose category the user no longer has is listed under General.
            Inspection(2001).CustomNotesWithData.Add(new JSONCustomNoteWithData { ClientSideCustomNotesWithDataID = Guid.NewGuid(), FK_InspectionID = 2001, FK_CustomNoteID = 0, FK_CategoryID = 99, FK_ClassificationID = 1, FreeFormNote = "Loose item", Photos = new List<JSONPhoto>() });
            OpenSearch(2001, true);
            Search("item", 4);
            Assert.Equal("\\\\General\\Loose item [selected]", SearchRows()[0]);
            // Apart from the orphaned note, results come only from the visible Commercial
            // category.
            Assert.All(SearchRows().Skip(1), r => Assert.StartsWith("Commercial\\", r));
        }

        [Fact]
        public void SearchContextMenuAddsAnEntryInEachModeAndOpensTheEditor()
        {
            OpenSearch(1001);
            Search("shingles", 4);
            var modes = new[] { NewItemAddMode.Photo, NewItemAddMode.PhotoPlus, NewItemAddMode.Gallery, NewItemAddMode.GalleryPlus, NewItemAddMode.NormalEdit };
            for (int i = 0; i < modes.Length; i++)
            {
                // i % 2 picks row 0 for i = 0, 2, 4 and row 1 for i = 1, 3, which yields the three
                // custom notes and two node entries counted after the loop.
                D.LongClickRow("listView", i % 2);
                D.ChooseContextMenuItem((int)modes[i]);
                Run<RWNoteEditActivity>();
                // The chosen mode reaches the editor as the "addMode" intent extra.
                Assert.Equal((int)modes[i], D.TopActivity.Intent.GetIntExtra("addMode", -1));
                // Every mode adds exactly one entry, so the total rises by one each pass.
                Assert.Equal(i + 1, Inspection(1001).NodesWithData.Count + Inspection(1001).CustomNotesWithData.Count);
                D.PressBack();
                Run<RWSearchAllItemsListActivity>();
            }
            Assert.Equal(3, Inspection(1001).CustomNotesWithData.Count(n => n.FK_CustomNoteID == 11021));
            Assert.Equal(2, Inspection(1001).NodesWithData.Count(n => n.FK_NodeDropDownItemID == 11021));
        }
    }
}
