/*
 * Drives the inspection screens through the harness device: it logs in, opens an inspection, sets
 * RWContext, starts activities, then checks row texts, background colours, toasts, the in-memory
 * data cache and the cache written to disk. Rows and ItemRows flatten each list row into one
 * string, so a whole list can be compared in a single assertion. OpenItems and StartItems put
 * category, classification and node into RWContext before starting RWItemListActivity, so the ids
 * must be set before the start. Each test gets a fresh harness from the constructor and disposes
 * it afterwards. Photo tests write black JPEGs as the camera and gallery results, then decode the
 * editor's bitmap with SkiaSharp to read pixel values.
 */
using System;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using HorizonForAndroid;
using HorizonMobile.Tests.Helpers;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;
using SkiaSharp;
using Xunit;

namespace HorizonMobile.Tests.App
{
    /// <summary>
    /// The inspection screens from the categories down to the photo editor, on inspection
    /// 1002 of inspector1 unless told: its seed holds "Curled shingles" (node 1102, synced) and the
    /// roof method note (classification 3, node 1301, empty recommendation fields).
    /// </summary>
    [Collection(ServerFixture.Collection)]
    public class InspectionScreensTests : IDisposable
    {
        /// <summary>
        /// Per-test harness that owns the device and the app; it is created in the constructor and
        /// released in Dispose.
        /// </summary>
        readonly AppHarness _h;

        public InspectionScreensTests(ServerFixture server)
        {
            _h = new AppHarness(server);
            // The editor's remembered pointer lives in statics; a new process starts with these.
            HorizonForAndroidApp.LastSelectedCircleColor = CircleColor.Red;
            HorizonForAndroidApp.LastSelectedCircleSize = CircleSize.Large;
        }

        public void Dispose()
        {
            _h.Dispose();
        }

        /// <summary>
        /// Shorthand for the harness device that every helper and test drives.
        /// </summary>
        Android.Host.Device D { get { return _h.Device; } }

        /// <summary>
        /// Reads the in-memory cache, not the disk copy; First throws when no inspection with that
        /// id is cached.
        /// </summary>
        JSONInspectionData Data(int id) { return _h.App.DataCache.InspectionData.First(x => x.InspectionID == id); }

        /// <summary>
        /// A missing view id gives a null cast and then a NullReferenceException, so each row
        /// layout must contain both ids.
        /// </summary>
        static string Text(View row, int id) { return ((TextView)row.FindViewById(id)).Text; }

        /// <summary>
        /// Joins main text and sub text with a space and trims, so a row with an empty sub text
        /// compares as its title alone, e.g. "Flashing".
        /// </summary>
        string[] Rows(string list, int id, int sub)
        {
            return D.Rows(list).Select(r => (Text(r, id) + " " + Text(r, sub)).Trim()).ToArray();
        }

        string[] ItemRows()
        {
            // A row starts with "+" when its indicator image resource is checkboxonbackground and
            // "-" otherwise, then has the title and the note/photo count text, e.g. "+Curled
            // shingles [Shingles are curling at the edge...]".
            return D.Rows("bgListView").Select(r => (D.ImageResourceName((ImageView)r.FindViewById(Resource.Id.imgItemSelectedIndicator)) == "checkboxonbackground" ? "+" : "-")
                + Text(r, Resource.Id.text1) + " " + Text(r, Resource.Id.itemNoteAndPhotoCountDisplay)).Select(s => s.Trim()).ToArray();
        }

        /// <summary>
        /// Colour as a string such as "#FF2E7D32", so tests can compare against hex literals.
        /// </summary>
        string Bg(View v) { return D.BackgroundColor(v).ToString(); }

        /// <summary>Logged in, inspection open, the item list of the node started as the node list does.</summary>
        void OpenItems(int category, int classification, int node)
        {
            _h.LoginAs();
            _h.OpenInspection(1002);
            // Category and classification go into RWContext first; StartItems then adds the node
            // and starts the screen.
            _h.App.RWContext.CategoryID = category;
            _h.App.RWContext.ClassificationID = classification;
            StartItems(node);
        }

        void StartItems(int node)
        {
            _h.App.RWContext.NodeID = node;
            // The intent is built from the current top activity; RunUntilIdle lets creation and
            // list filling finish before any assertion.
            D.StartActivity(new Intent(D.TopActivity, typeof(RWItemListActivity)));
            D.RunUntilIdle();
        }

        /// <summary>A black JPEG of the given size in the device's data folder.</summary>
        string Picture(string name, int width, int height)
        {
            var path = System.IO.Path.Combine(_h.DataFolder, name);
            using (var file = File.Create(path))
                Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888).Compress(Bitmap.CompressFormat.Jpeg, 90, file);
            return path;
        }

        static SKBitmap Decode(Bitmap bitmap)
        {
            var stream = new MemoryStream();
            // Re-encodes at quality 100 and decodes with SkiaSharp, so pixel reads go through a
            // JPEG round trip; tests therefore check ranges, not exact values.
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
            return SKBitmap.Decode(stream.ToArray());
        }

        void GrantCamera()
        {
            // Camera plus external storage read and write; a test that skips this call checks that
            // no photo is taken.
            D.GrantedPermissions.Add("android.permission.CAMERA");
            D.GrantedPermissions.Add("android.permission.WRITE_EXTERNAL_STORAGE");
            D.GrantedPermissions.Add("android.permission.READ_EXTERNAL_STORAGE");
        }

        void AddVia(int row, int mode)
        {
            // Long-pressing an unselected row opens the add-mode context menu; the mode is the
            // menu item index (0 to 3 are photo modes, 4 is plain edit).
            D.LongClickRow("bgListView", row);
            D.ChooseContextMenuItem(mode);
            Assert.True(D.RunUntil(() => D.TopActivity is RWNoteEditActivity || D.TopActivity is PhotoEditorActivity));
            WaitForPhoto();
        }

        /// <summary>The photo editor on top loads its picture off the main thread.</summary>
        void WaitForPhoto()
        {
            // Returns at once when the note editor is on top, so AddVia can call this for every
            // mode.
            D.RunUntil(() => !(D.TopActivity is PhotoEditorActivity) || D.View<ImageView>("imageViewPhoto").Drawable != null);
            D.RunUntilIdle();
        }

        [Fact]
        public void CategoriesShowEachCategoryAndTheColouredClassificationButtonsOpenTheNodeList()
        {
            _h.LoginAs();
            var classifications = _h.App.Categories.GetClassifications();
            // Classification names are changed before the inspection opens, so the buttons are
            // built from them.
            classifications[0].Name = "Observations made";
            classifications[1].Name = "Limitations found";
            // With a blank short name the button falls back to the full name cut to nine
            // characters plus "...": "Limitations found" becomes "Limitatio...".
            classifications[1].NameShort = " ";

            _h.OpenInspection(1002);

            var rows = Rows("categoryListItems", Resource.Id.categoryDisplayText, Resource.Id.categorySubText);
            Assert.Equal(10, rows.Length);
            // The first row's sub text reports that the category has entries and one required node
            // still open.
            Assert.Equal("Roofing (has items) (1 required to do)", rows[0]);
            Assert.Equal("Pool and Spa", rows[9]);
            Assert.Equal(new[] { "Obs", "Limitatio...", "Narratives" }, new[] { "classButtonPosition1", "classButtonPosition2", "classButtonPosition3" }.Select(b => D.View<Button>(b).Text));
            Assert.Equal("#FF1F5C99", Bg(D.View("classButtonPosition3")));

            // Selecting row 1 sets CategoryID 2, shows the hint toast and turns the first button
            // and the selected row green while row 0 stays transparent.
            D.ClickRow("categoryListItems", 1);

            Assert.Equal(2, _h.App.RWContext.CategoryID);
            Assert.Equal("Pick a category, then one of the buttons above.", D.LastToast);
            Assert.Equal("#FF2E7D32", Bg(D.View("classButtonPosition1")));
            Assert.Equal(new[] { "#00000000", "#FF2E7D32" }, D.Rows("categoryListItems").Take(2).Select(Bg));

            D.Tap("classButtonPosition2");
            D.RunUntilIdle();

            Assert.IsType<RWNavNodesActivity>(D.TopActivity);
            Assert.Equal(2, _h.App.RWContext.ClassificationID);
            // The title joins the category and classification short names with a backslash.
            Assert.Equal("EXT\\Lim", D.View<TextView>("titlebarCatClass").Text);

            // Without the inspection's data in the cache the node list opens with no rows.
            D.PressBack();
            // Removing the inspection from the cache leaves the node list nothing to count or
            // show.
            _h.App.DataCache.InspectionData.RemoveAll(i => i.InspectionID == 1002);
            D.Tap("classButtonPosition2");
            D.RunUntilIdle();
            Assert.IsType<RWNavNodesActivity>(D.TopActivity);
            Assert.Empty(D.Rows("itemListItems"));
        }

        [Fact]
        public void CategoriesOneToNineAreHiddenForAUserWhoHidesThemUnlessTheInspectionHasDataThere()
        {
            _h.LoginAs(ServerFixture.User2Name, ServerFixture.User2Password);
            Assert.True(D.RunUntil(() => _h.App.HideFirst9Tabs));   // the user's attributes, asked after the full sync
            // An entry in inspection 2002 gives it data inside the hidden categories, which is why
            // that inspection later shows all ten rows.
            Data(2002).NodesWithData.Add(new JSONNodeWithData { ClientSideNodeWithDataID = Guid.NewGuid(), FK_InspectionID = 2002, FK_NodeDropDownItemID = 21011, Notes = "", Photos = new System.Collections.Generic.List<JSONPhoto>() });

            _h.OpenInspection(2001);

            Assert.Equal(new[] { "Commercial" }, Rows("categoryListItems", Resource.Id.categoryDisplayText, Resource.Id.categorySubText));
            // With nine categories hidden, the only visible one becomes the current category.
            Assert.Equal(11, _h.App.RWContext.CategoryID);

            D.PressBack();
            _h.OpenInspection(2002);

            Assert.Equal(10, D.Rows("categoryListItems").Count);
        }

        [Fact]
        public void NodeListsShowCountsAndRequiredNodesAndATapOpensTheItemList()
        {
            _h.LoginAs();
            // An extra photo on the seed entry makes the Shingles row show "(1 photos)".
            Data(1002).NodesWithData[0].Photos.Add(new JSONPhoto { PK_InspectionImageID = Guid.NewGuid() });
            _h.OpenInspection(1002);
            D.Tap("classButtonPosition1");
            D.RunUntilIdle();

            Assert.Equal(new[] { "General", "Shingles (1 selected items) (1 photos) (*required)", "Flashing", "General", "Downspouts" },
                Rows("itemListItems", Resource.Id.nodeDisplayText, Resource.Id.nodeSubText));

            D.ClickRow("itemListItems", 1);
            D.RunUntilIdle();

            Assert.IsType<RWItemListActivity>(D.TopActivity);
            Assert.Equal("ROOF\\Obs\\Shingles", D.View<TextView>("txt_notedefheader").Text);

            // Row 3 is a second Shingles item; selecting it and going back shows the node list
            // recounted as 2 selected items.
            D.ClickRow("bgListView", 3);
            D.PressBack();
            D.RunUntilIdle();

            Assert.Equal("Shingles (2 selected items) (1 photos) (*required)", Rows("itemListItems", Resource.Id.nodeDisplayText, Resource.Id.nodeSubText)[1]);

            // RWNavItemsActivity started on its own shows the same counts as the node list.
            D.StartActivity(new Intent(D.TopActivity, typeof(RWNavItemsActivity)));
            D.RunUntilIdle();

            Assert.Equal("Shingles (2 selected items) (1 photos) (*required)", Rows("itemListItems", Resource.Id.nodeDisplayText, Resource.Id.nodeSubText)[1]);

            // A filtered list keeps each node's counts.
            D.RunOnMain(() => ((NodeListItemAdapter)D.View<ListView>("itemListItems").Adapter).FilterNodes("shingles"));
            Assert.Equal(new[] { "Shingles (2 selected items) (1 photos) (*required)" }, Rows("itemListItems", Resource.Id.nodeDisplayText, Resource.Id.nodeSubText));
        }

        [Fact]
        public void ATapAddsOneEntryWrittenToDiskAndALongPressDeletesASelectedOne()
        {
            OpenItems(1, 1, 1102);
            var seed = Data(1002).NodesWithData[0];
            // The "*" row comes first, the selected seed second, followed by the unselected items
            // and "Blank Item".
            Assert.Equal(new[] { "-*Asphalt shingles near the end of their service life.", "+Curled shingles [Shingles are curling at the edge...]", "-Curled shingles", "-Missing shingles", "-Moss on shingles", "-Blank Item" }, ItemRows());

            // The seed is synced, so deleting it only marks it PendingDelete and unsynced; it
            // stays in NodesWithData until a sync.
            D.LongClickRow("bgListView", 1);

            Assert.Equal("Deleted", D.LastToast);
            Assert.True(seed.PendingDelete && !seed.IsSynced);
            Assert.Equal(5, ItemRows().Length);

            // The rebuilt list must not answer a tap twice (add, then open the new entry).
            D.ClickRow("bgListView", 2);
            D.RunUntilIdle();

            Assert.IsType<RWItemListActivity>(D.TopActivity);
            // After the deletion, row 2 is "Missing shingles"; the tap inserts a selected copy
            // above the unselected template.
            Assert.Equal(new[] { "+Missing shingles", "-Missing shingles" }, ItemRows().Skip(2).Take(2));
            var added = Data(1002).NodesWithData.Single(n => !n.PendingDelete);
            Assert.Equal(11022, added.FK_NodeDropDownItemID);
            // The new entry is on disk already, with its Task filled as "Replace" when it was
            // added.
            Assert.Contains(_h.App.ConstructInspectionDataCacheWriter().GetFromDisk().InspectionData.First(x => x.InspectionID == 1002).NodesWithData,
                n => n.ClientSideNodeWithDataID == added.ClientSideNodeWithDataID && n.Task == "Replace");

            // Never synced: removed at once rather than left pending.
            D.LongClickRow("bgListView", 2);

            // The new entry is gone and only the pending-delete seed remains.
            Assert.Equal(new[] { seed }, Data(1002).NodesWithData);
        }

        [Fact]
        public void ASelectedRowOpensTheEditorOrForAnEmptyRecommendationTheWizard()
        {
            OpenItems(1, 1, 1102);
            D.ClickRow("bgListView", 1);
            D.RunUntilIdle();

            Assert.IsType<RWNoteEditActivity>(D.TopActivity);
            Assert.Equal("Shingles are curling at the edges.", D.View<EditText>("noteEditNote").Text);
            // Opening the editor from a selected row removes the item list from the activity
            // stack.
            Assert.DoesNotContain(D.Activities, a => a is RWItemListActivity);

            // Classification 3, node 1301: its note has empty recommendation fields, so a tap
            // opens the wizard instead of the editor.
            _h.App.RWContext.ClassificationID = 3;
            StartItems(1301);
            D.ClickRow("bgListView", 0);
            D.RunUntilIdle();

            Assert.IsType<RWRecoWizardActivity>(D.TopActivity);

            StartItems(1302);
            D.ClickRow("bgListView", 0);
            // The first tap adds an entry and the second opens it; its recommendation fields are
            // filled, so the editor opens with location "Attic".
            D.ClickRow("bgListView", 0);
            D.RunUntilIdle();

            Assert.IsType<RWNoteEditActivity>(D.TopActivity);
            Assert.Equal("Attic", D.View<EditText>("noteEditLocation").Text);
        }

        [Fact]
        public void ALongPressOnAnUnselectedRowOffersFiveAddModesEachReachingTheEditor()
        {
            GrantCamera();
            D.CameraPicturePath = Picture("camera.jpg", 800, 600);
            D.GalleryPicturePath = Picture("gallery.jpg", 300, 400);
            OpenItems(1, 1, 1103);

            D.LongClickRow("bgListView", 0);

            // The five menu titles follow the add-mode order used by AddVia.
            Assert.Equal(new[] { "Add and take a photo", "Add and take several photos", "Add and pick a photo from the gallery", "Add and pick several photos from the gallery", "Add and edit" },
                D.ContextMenuItems.Select(m => m.TitleFormatted.ToString()));
            D.PressBack();

            foreach (var mode in new[] { 0, 1, 2, 3, 4 })
            {
                // Each add inserts a selected row above the unselected template, so the template
                // sits at the row equal to the number of adds so far: after two adds it is row 2.
                StartItems(1103);
                AddVia(mode, mode);   // below the entries added so far

                Assert.IsType<RWNoteEditActivity>(D.Activities.Last(a => !(a is PhotoEditorActivity)));
                // Modes 0 to 3 stack the photo editor on top of the note editor; mode 4 stops at
                // the note editor.
                Assert.Equal(mode < 4, D.TopActivity is PhotoEditorActivity);
                if (mode < 4)
                    Assert.Equal(mode < 2 ? 800 : 300, D.View<ImageView>("imageViewPhoto").Drawable.IntrinsicWidth);
            }
            Assert.Equal(5, Data(1002).NodesWithData.Count(n => n.FK_NodeDropDownItemID == 11031));
        }

        [Fact]
        public void TheEditorSavesItsFieldsToTheEntry()
        {
            OpenItems(1, 3, 1302);
            AddVia(0, 4);
            Assert.Equal(new[] { "Attic", "Repair", "Immediately", "$500 - $1000" }, new[] { "noteEditLocation", "noteEditTask", "noteEditTime", "noteEditCost" }.Select(f => D.View<EditText>(f).Text));
            Assert.Equal(ViewStates.Gone, D.View("noteEditImplications").Visibility);

            D.Type("noteEditNote", "Stain on the ceiling");
            D.Type("noteEditCost", "Under $200");
            D.Tap("noteEditAddToBottomLine");
            D.Tap("noteEditSaveButton");
            D.RunUntilIdle();

            var entry = Data(1002).NodesWithData.Single(n => n.FK_NodeDropDownItemID == 13021);
            Assert.Equal(new[] { "Stain on the ceiling", "Under $200", "Attic" }, new[] { entry.Notes, entry.Cost, entry.Location });
            Assert.False(entry.IsInBottomLine || entry.IsSynced);
            Assert.IsType<RWItemListActivity>(D.TopActivity);
            Assert.Equal("+Active leak noted [Stain on the ceiling]", ItemRows()[0]);
        }

        [Fact]
        public void APhotoIsAnnotatedAndStoredAsJpegWithItsCircles()
        {
            GrantCamera();
            D.CameraPicturePath = Picture("camera.jpg", 800, 600);
            OpenItems(1, 1, 1103);
            AddVia(0, 0);
            // The pointer starts Red/Large because the constructor reset the statics.
            Assert.Equal(new[] { "Red", "Large" }, new[] { D.View<Button>("pointerButton").Text, D.View<Button>("pointerSizeButton").Text });

            // One tap on each button moves to the next colour and size; the second editor later
            // opens with White/Small, so the choice is remembered.
            D.Tap("pointerButton");
            D.Tap("pointerSizeButton");
            D.TouchImage("imageViewPhoto", 100, 100);
            Func<int> shown = () => Decode(((Android.Graphics.Drawables.BitmapDrawable)D.View<ImageView>("imageViewPhoto").Drawable).Bitmap).GetPixel(100, 100).Red;
            // A white circle filled at alpha 15 over black gives a red value of about 15 at the
            // touch point.
            Assert.InRange(shown(), 8, 30);
            var touched = D.View<ImageView>("imageViewPhoto").Drawable;
            // Clear replaces the drawable, so the test waits for a new one before reading pixels.
            D.Tap("clearButton");
            D.RunUntil(() => D.View<ImageView>("imageViewPhoto").Drawable != touched);
            Assert.InRange(shown(), 0, 4);
            D.TouchImage("imageViewPhoto", 400, 300);
            D.Tap("saveToDiskButton");
            D.RunUntil(() => D.TopActivity is RWNoteEditActivity);

            Assert.Equal("(1 photos)", D.View<TextView>("noteEditPhotoCount").Text);
            var photo = Data(1002).NodesWithData.Single(n => n.FK_NodeDropDownItemID == 11031).Photos.Single().Photo;
            // A stored JPEG begins with the start-of-image marker FF D8.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, photo.Take(2));
            using (var saved = SKBitmap.Decode(photo))
            {
                // The 800×600 picture is stored at 640×480, a 0.8 scale: the touch at (400, 300)
                // lands at (320, 240) and the cleared one at (100, 100) would land at (80, 80).
                Assert.Equal(new[] { 640, 480 }, new[] { saved.Width, saved.Height });
                Assert.InRange(saved.GetPixel(320, 240).Red, 8, 30);   // white circle filled at alpha 15
                Assert.InRange(saved.GetPixel(80, 80).Red, 0, 4);      // the cleared one is gone
            }

            D.GalleryPicturePath = Picture("gallery.jpg", 300, 400);
            D.Tap("noteEditGalleryButton");
            D.RunUntil(() => D.TopActivity is PhotoEditorActivity);
            WaitForPhoto();

            // The new editor takes the last pointer choice rather than the constructor's
            // Red/Large.
            Assert.Equal(new[] { "White", "Small" }, new[] { D.View<Button>("pointerButton").Text, D.View<Button>("pointerSizeButton").Text });
        }

        [Fact]
        public void NoPhotoIsStoredWithoutCameraPermissionOrWhenTheAnnotationIsLeftUnsaved()
        {
            D.CameraPicturePath = Picture("camera.jpg", 200, 200);
            OpenItems(1, 1, 1103);
            // Without camera permission the photo step is skipped and the note editor opens with
            // no photo.
            AddVia(0, 0);

            Assert.IsType<RWNoteEditActivity>(D.TopActivity);
            Assert.Equal("(0 photos)", D.View<TextView>("noteEditPhotoCount").Text);

            GrantCamera();
            D.Tap("noteEditPhotoButton");
            D.RunUntil(() => D.TopActivity is PhotoEditorActivity);
            WaitForPhoto();
            // Leaving the photo editor with Back, without saving, stores nothing.
            D.PressBack();
            D.RunUntilIdle();

            Assert.Equal("(0 photos)", D.View<TextView>("noteEditPhotoCount").Text);
        }

        [Fact]
        public void IntegratedCameraActivityOpensBlankTitledMyActivity()
        {
            var camera = D.StartActivity(new Intent(_h.App, typeof(IntegratedCameraActivity)));

            Assert.IsType<IntegratedCameraActivity>(camera);
            Assert.Equal("My Activity", D.Title);
            // The camera activity sets no content view, so its decor view has no children.
            Assert.Equal(0, ((ViewGroup)camera.Window.DecorView).ChildCount);
        }
    }
}
