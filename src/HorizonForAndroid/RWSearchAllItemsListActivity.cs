/*
 * Runs a search screen over every item in the current inspection's category tree, from which the
 * user can open an item or add a new one. OnCreate binds an adapter with an empty list and then
 * builds the full search list in a started task from the category tree and the cached inspection
 * data. That list is stored on the app and given to the adapter as its original items, and typing
 * filters it. Voice input is added to the search box's text. Tapping a row sets the shared
 * RWContext's category, classification and node IDs and opens the item list. The long-press menu
 * instead inserts a new item into the cached inspection, writes the cache to disk, may start an
 * auto sync and opens the edit screen in the chosen add mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Java.Util;
using Microsoft.AppCenter.Analytics;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;
using Plugin.Media;
using Plugin.Media.Abstractions;
using AlertDialog = Android.App.AlertDialog;
using Application = Android.App.Application;
using Camera = Android.Hardware.Camera;
using Environment = Android.OS.Environment;

namespace HorizonForAndroid
{   
    /// <summary>
    /// The activity handles screen size, orientation and keyboard changes itself, so rotating the
    /// device or changing the keyboard does not recreate it or restart the list build begun in
    /// OnCreate.
    /// </summary>
    [Activity(Label = "Horizon Mobile",
              MainLauncher = false, LaunchMode = LaunchMode.SingleTop,
              Theme = "@style/Theme.AppCompat",
              ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.Keyboard)]
    public class RWSearchAllItemsListActivity : RWBaseActivity
    {
        /// <summary>
        /// Request code passed to StartActivityForResult for speech input; OnActivityResult acts
        /// only on results carrying this code.
        /// </summary>
        private const int VOICE = 10;
        /// <summary>
        /// Set to true at the start of OnDestroy. The click handlers and ContextMenuClicked check
        /// it and return early once teardown has begun.
        /// </summary>
        private bool _isBeingDestroyed = false;

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            //Do nothing when configuration changes, this should be basically be a "locked" orientation activity.
            base.OnConfigurationChanged(newConfig);
        }

        /// <summary>
        /// Redraws the rows of the adapter bound in OnCreate when the user comes back from the edit
        /// or item list screens; the cast assumes that adapter is still in place.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();

            //Refresh list, Updating items count.
            var adapter = (RWSearchAllItemsAdapter)FindViewById<ListView>(Resource.Id.listView).Adapter;
            adapter.NotifyDataSetChanged();
        }

        protected override void OnActivityResult(int requestCode, Result resultVal, Intent data)
        {
            // Results with any other request code, and cancelled speech input, leave the search
            // box unchanged.
            if (requestCode == VOICE)
            {
                if (resultVal == Result.Ok)
                {
                    var matches = data.GetStringArrayListExtra(Android.Speech.RecognizerIntent.ExtraResults);
                    // GetSearchTextByVoice asks for at most one result, so the first match is the
                    // recognized phrase.
                    var spokenText = matches[0].ToString();

                    //Get existing text in box.
                    using (var searchText = FindViewById<EditText>(Resource.Id.searchText))
                    {
                        // Example: the box holds "roof " and the speech gives "leak"; both are
                        // trimmed and joined with one space to give "roof leak".
                        if (searchText.Text.Length > 0)
                        {                            
                            spokenText = $"{searchText.Text.Trim()} {spokenText.Trim()}";
                        }
                    }

                    // Replacing the box text raises its TextChanged handler, so a result longer
                    // than two characters starts the delayed filter.
                    ProcessText(spokenText);
                }
            }
        }

        /// <summary>
        /// Logs the voice search event, then launches the system speech recognizer for a result
        /// under the VOICE code; the answer arrives in OnActivityResult.
        /// </summary>
        private void GetSearchTextByVoice()
        {
            _app.HorizonMobileLogEvent(AppLoggingConstants.HorizonMobileAppEvents.UseVoiceSearch);
            var voiceIntent = new Intent(Android.Speech.RecognizerIntent.ActionRecognizeSpeech);
            voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraLanguageModel, "free_form");
            voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraPrompt, Application.Context.GetString(Resource.String.SpeakYourSearch));
            // Input is treated as complete after 1500 ms of silence, and possibly complete after
            // the same 1500 ms.
            voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraSpeechInputCompleteSilenceLengthMillis, 1500);
            voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraSpeechInputPossiblyCompleteSilenceLengthMillis, 1500);
            // Asks for a minimum input length of 15000 ms and a single best result.
            voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraSpeechInputMinimumLengthMillis, 15000);
            voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraMaxResults, 1);
            voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraLanguage, Java.Util.Locale.Default);
            StartActivityForResult(voiceIntent, VOICE);
        }

        /// <summary>
        /// Writes into the search box, which raises the TextChanged handler registered in
        /// BindAdapterToListView.
        /// </summary>
        private void ProcessText(string text)
        {
            using (var textName = FindViewById<EditText>(Resource.Id.searchText))
            {
                textName.Text = text;
            }
        }
        
        /// <summary>
        /// Replaces the default back action: base is not called, and with ClearTop an existing
        /// RWNavActivity in the task is brought forward and the activities above it, this one
        /// included, are closed.
        /// </summary>
        public override void OnBackPressed()
        {
            //Clear stack, and open nav screen to avoid data sync activity.
            //These take a while and they'll be sent back thinking something in RW nav screen has changed (it hasn't).
            var intent = new Intent(this.BaseContext, new RWNavActivity().Class);
            intent.AddFlags(ActivityFlags.ClearTop);
            StartActivity(intent);
        }

        /// <summary>
        /// The layout must be set before any FindViewById. The adapter is bound and the list
        /// registered for the context menu before the button handlers are attached, and OnDestroy
        /// detaches these same handlers.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.SearchAllItems);

            using (var listView = FindViewById<ListView>(Resource.Id.listView))
            {
                listView.FastScrollEnabled = true;
                // BindAdapterToListView is async void and returns at its first await, so OnCreate
                // finishes while the search list is still being built.
                BindAdapterToListView(this, listView);

                // A long press on a row now opens the menu built in OnCreateContextMenu.
                RegisterForContextMenu(listView);
            }

            using (var btnVoice = FindViewById<ImageButton>(Resource.Id.searchTextVoiceImageViewButton))
            {
                btnVoice.Click += voiceSearchButton_Click;
                
            }

            using (var clearSearchButton = FindViewById<ImageButton>(Resource.Id.clearSearchButton))
            {
                clearSearchButton.Click += clearSearchButton_Click;
            }
        }

        /// <summary>
        /// Adds five entries, one per NewItemAddMode value, using that value as both item ID and
        /// order. OnContextItemSelected maps the ID back to the mode.
        /// </summary>
        public override void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            if (v.Id == Resource.Id.listView)
            {
                var info = (AdapterView.AdapterContextMenuInfo)menuInfo;
                var mPhoto = menu.Add(0, (int)NewItemAddMode.Photo, (int)NewItemAddMode.Photo, Resource.String.AddNewAndPhoto);
                menu.Add(0, (int)NewItemAddMode.PhotoPlus, (int)NewItemAddMode.PhotoPlus, Resource.String.AddNewAndPlus);
                menu.Add(0, (int)NewItemAddMode.Gallery, (int)NewItemAddMode.Gallery, Resource.String.AddNewAndGallery);
                menu.Add(0, (int)NewItemAddMode.GalleryPlus, (int)NewItemAddMode.GalleryPlus, Resource.String.AddNewAndGalleryPlus);
                menu.Add(0, (int)NewItemAddMode.NormalEdit, (int)NewItemAddMode.NormalEdit, Resource.String.AddNewAndNormalEdit);
            }
        }

        /// <summary>
        /// Maps the chosen menu ID to its add mode; any other ID keeps the Photo default.
        /// ContextMenuClicked is not awaited, so the method returns true straight away while the
        /// insert runs.
        /// </summary>
        public override bool OnContextItemSelected(IMenuItem item)
        {
            var info = (AdapterView.AdapterContextMenuInfo)item.MenuInfo;
            var addType = NewItemAddMode.Photo;
            switch (item.ItemId)
            {
                case (int)NewItemAddMode.Photo:
                    addType = NewItemAddMode.Photo;
                    break;
                case (int)NewItemAddMode.PhotoPlus:
                    addType = NewItemAddMode.PhotoPlus;
                    break;
                case (int)NewItemAddMode.Gallery:
                    addType = NewItemAddMode.Gallery;
                    break;
                case (int)NewItemAddMode.GalleryPlus:
                    addType = NewItemAddMode.GalleryPlus;
                    break;
                case (int)NewItemAddMode.NormalEdit:
                    addType = NewItemAddMode.NormalEdit;
                    break;
            }

            ContextMenuClicked(info.Position, addType);
            return true;
        }
        
        /// <summary>
        /// Returns false without changes during teardown or when disk space is short. Otherwise it
        /// inserts a copy of the long-pressed row's item into the cached inspection under a new
        /// Guid and records that Guid on RWContext. It then saves the cache, may start an auto
        /// sync, and opens the edit screen.
        /// </summary>
        private async Task<bool> ContextMenuClicked(int indexOfItem, NewItemAddMode addMode)
        {
            if (_isBeingDestroyed)
            {
                return false;
            }

            //Check device storage.
            var haveSpace = RequiredMinimumDiskSpaceExists();
            // The check comes before anything is written, so a full disk leaves the cache
            // untouched.
            if (!haveSpace)
            {
                ShowNotEnoughDiskSpaceWarning();
                return false;
            }

            using (var listView = FindViewById<ListView>(Resource.Id.listView))
            {                
                var searchAdapter = (RWSearchAllItemsAdapter)listView.Adapter;
                // The menu position indexes the adapter's current Items list, which is the
                // filtered list the user sees.
                var clickedItem = searchAdapter.Items[indexOfItem];
                
                // These shared context IDs feed the insert calls below and tell the edit screen
                // where the item belongs.
                _app.RWContext.CategoryID = (clickedItem.CategoryID);
                _app.RWContext.ClassificationID = (clickedItem.ClassificationID);
                _app.RWContext.NodeID = (clickedItem.NodeID);

                var newItemGuid = Guid.NewGuid();
                //append new custom note with Guid for ID.  When we get to this screen we'll match and assign.
                //note: it's not actually saved to disk until rwcontext object is changes with the binding action (.Save()) and app.WriteDataCacheToDisk(); 						

                var inspectionIndex = _app.DataCache.InspectionData.GetIndexForInspectionID(_app.RWContext.Inspection.InspectionID);

                // ID holds a custom note ID for my-items rows and a node drop-down item ID for
                // other rows, matching how GetAllItemsForGlobalSearchListAsync built them.
                var sItem = new ItemForList()
                {
                    IsMyItem = (clickedItem.IsMyItem),
                    ID = clickedItem.NodeDropDownItemID
                };

                // My-items rows with ID 0 are the free-form notes added at the end of the search
                // list, and nothing is inserted for them. In both cases the custom-note Guid is
                // set and the node Guid is cleared.
                if (clickedItem.IsMyItem)
                {
                    //Only add new items if the narrative was clicked.
                    if (clickedItem.NodeDropDownItemID > 0)
                    {
                        // The insert returns an inspection data object, which replaces the cached
                        // entry at the same index.
                        _app.DataCache.InspectionData[inspectionIndex] =
                            _app.DataCache.InspectionData[inspectionIndex].InsertCustomNoteWithDataItem(_app.Categories,
                                sItem, _app.RWContext, newItemGuid);
                    }

                    //Tell edit screen we're editing an existing item, and give it new guid to find and edit.
                    _app.RWContext.ClientSideCustomNotesWithDataID = newItemGuid;
                    _app.RWContext.ClientSideNodeWithDataID = null;
                }
                else
                {
                    // For a standard item, a node-with-data entry is inserted under the new Guid.
                    // Only ClientSideNodeWithDataID is set, so the edit screen looks for a node
                    // rather than a custom note.
                    _app.DataCache.InspectionData[inspectionIndex] = _app.DataCache.InspectionData[inspectionIndex].InsertNodeWithDataItem(_app.Categories, sItem, _app.RWContext, newItemGuid);
                    
                    _app.RWContext.ClientSideCustomNotesWithDataID = null;
                    _app.RWContext.ClientSideNodeWithDataID = newItemGuid;
                }
            }


            // The cache is saved after the insert and before the sync check and the screen change,
            // so the new item is written whatever happens next.
            _app.WriteDataCacheToDisk();
            _app.LogItemCreateForBackgroundEntryBackupRoutine();

            //Check to see if we should auto sync this inspection
            var packageForSync = _app.DataCache.GetPackageWithItemsAwaitingSync();
            // Auto sync is considered only when more than 5 items are waiting. A sync then starts
            // when the skip counter is 0 or a multiple of 10, for example 0, 10 or 20. A failed
            // auto sync moves the counter to 1 (or 11, 21), so the next nine calls skip; a
            // successful sync sets it back to 0.
            if (packageForSync.GetCountOfItemsAwaitingSync() > MAX_ENTRIES_BEFORE_AUTOSYNC)
            {
                //For some reason this didn't work right after inspection completed.
                //Basically, we want to wait until a better time.
                //Only try to sync every 10th time basically.
                if (_skippedAutoSyncs == 0 || _skippedAutoSyncs % MAX_SKIPS_BEFORE_RETRY == 0)
                {
#pragma warning disable 4014
                    // Fire-and-forget: StartNew with an async lambda returns a Task<Task>; Unwrap
                    // gives the inner task, so the continuation also sees faults after its first
                    // await.
                    Task.Factory.StartNew(async () => {
                            // The result of AutoSync is not used here; only a fault reaches the
                            // continuation below.
                            var res = await AutoSync(packageForSync);
                        }).Unwrap()
                        .ContinueWith(tsk =>
                        {
                            // Handle returns true for every inner exception, so a failed auto sync
                            // is only written to the console and nothing is rethrown.
                            tsk.Exception.Flatten().Handle(ex =>
                            {
                                Console.WriteLine(
                                      "Search ItemClicked AutoSync error:" + ex.Message);
                                return true;
                            });
                        }, TaskContinuationOptions.OnlyOnFaulted);
#pragma warning restore 4014
                }
                else
                {
                    // Only the skip path increments the counter; for example, 3 becomes 4, and a
                    // sync is next tried when it reaches 10.
                    _skippedAutoSyncs++;
                }
            }

            SetTitlebar();

            // Opens the edit screen last, after RWContext and the cache hold the new item.
            LoadEditScreen(addMode);

            return true;
        }

        /// <summary>
        /// RWNoteEditActivity receives the mode as an int extra under the "addMode" key.
        /// </summary>
        private void LoadEditScreen(NewItemAddMode addMode)
        {
            var intent = new Intent(this, typeof(RWNoteEditActivity));
            intent.PutExtra("addMode", (int) addMode);

            StartActivity(intent);
        }

        /// <summary>
        /// Clears the box, which does not filter because the length is 0, and empties the visible
        /// Items. OriginalItems is left as it is, so later typing filters the full list again.
        /// </summary>
        void clearSearchButton_Click(object sender, EventArgs e)
        {
            if (_isBeingDestroyed)
            {
                return;
            }

            ProcessText(string.Empty);
            using (var listView = FindViewById<ListView>(Resource.Id.listView))
            {
                var searchAdapter = (RWSearchAllItemsAdapter)listView.Adapter;
                searchAdapter.Items = new List<SearchItemForList>(); 
                searchAdapter.NotifyDataSetChanged();
                SetTitlebar();
            }
        }

        void voiceSearchButton_Click(object sender, EventArgs e)
        {
            if (_isBeingDestroyed)
            {
                return;
            }

            GetSearchTextByVoice();
        }
            

        /// <summary>
        /// Attaches an adapter holding an empty Items list at once, so the list and its clicks work
        /// before any data exists. The hint shows the loading text while the full list is built,
        /// then switches to the filter text. The result is kept on _app and set as the adapter's
        /// OriginalItems; Items stays empty until a filter runs. Any exception is logged and not
        /// rethrown.
        /// </summary>
        async void BindAdapterToListView(Activity context, ListView listView)
        {
            try
            {
                var adapter = new RWSearchAllItemsAdapter(context);
                var emptyItemList = new List<SearchItemForList>();
                adapter.Items = emptyItemList;
                listView.Adapter = adapter;
                listView.ItemClick += listView_ItemClick;

                var searchText = FindViewById<EditText>(Resource.Id.searchText);

                searchText.TextChanged += (sender, e) =>
                {
                    // Example: "ab" does nothing and "abc" filters; deleting back to two
                    // characters leaves the last results on screen.
                    if (e.Text.ToString().Length > 2) //3 is min search length
                    {
                        adapter.FilterItemsDelayed(e.Text.ToString()); //Will search after user has stopped typing for a bit. This means there's no search wait time after clicking.
                    }
                };

                searchText.Hint = GetString(Resource.String.InitiatingSearchText);
                
                _app.AllItemsForRWSearch = await GetAllItemsForGlobalSearchListAsync();

                searchText.Hint = GetString(Resource.String.FilterText);

                //Send new data to our adapter
                adapter.OriginalItems = _app.AllItemsForRWSearch;
            }
            catch (Exception ex)
            {
                _app.ConstructErrorLogger().LogException("Error in BindAdapterToListView", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Joins the path with single backslashes. Example: "Roof", 3, "Narr", "Cover", "Shingles",
        /// "Worn" gives Roof\Narr\Cover\Shingles\Worn; any other classification drops the
        /// subcategory and gives Roof\Narr\Shingles\Worn.
        /// </summary>
        string GetSearchListOutput(string category, int classificationID, string classification, string subCat, string nodeDisplayText, string nodeDDItemDisplayText)
        {
            //Classification 3 = narratives. Label these differently.
            if (classificationID == 3)
            {
                return category + "\\" + classification + "\\" + subCat + "\\" + nodeDisplayText + "\\" + nodeDDItemDisplayText;
            }

            return category + "\\" + classification + "\\" + nodeDisplayText + "\\" + nodeDDItemDisplayText;
        }


        /// <summary>
        /// My items match by custom note ID in CustomNotesWithData, and other items match by
        /// drop-down item ID in NodesWithData; any single match counts as selected.
        /// </summary>
        bool ItemIsSelectedSomewhereInReport(JSONInspectionData inspectionData, bool isMyItem, int sourceID)
        {
            if (isMyItem)
            {
                if (inspectionData.CustomNotesWithData.Any(c => c.FK_CustomNoteID == sourceID))
                {
                    return true;
                }
            }
            else
            {
                if (inspectionData.NodesWithData.Any(c => c.FK_NodeDropDownItemID ==  sourceID))
                {
                    return true;
                }
            }

            return false;
        }



        /// <summary>
        /// Builds the full search list. It contains a row for each drop-down item, then each custom
        /// note, then each free-form note of the current inspection, numbered by Index in that
        /// order. It returns an empty list when the current inspection is not in the cache.
        /// </summary>
        async Task<List<SearchItemForList>> GetAllItemsForGlobalSearchListAsync()
        {
            // Only categories with an ID above this value are searched: 0 keeps all positive IDs,
            // and 9 drops IDs 1 to 9.
            var hideCategories = 0;
            var logic = this._app.ConstructHideFirstNineTabsLogic();
            if (logic.GetHideFirstNineTabsStatusForCurrentInspection(this._app))
            {
                hideCategories = 9;
            }

            // The Where is lazy and runs again each time one of the queries below enumerates it.
            var hideFirst9TabAwareCategories = _app.Categories.GetAllCategories().Where(f => f.PK_CategoryID > hideCategories);

            var indexOfcurrentInspectionData = _app.DataCache.InspectionData.GetIndexForInspectionID(_app.RWContext.Inspection.InspectionID);

            // A missing inspection (index -1) or a null entry gives an empty list, so the adapter
            // has nothing to filter.
            if (indexOfcurrentInspectionData == -1)
            {
                return new List<SearchItemForList>();
            }

            var currentInspectionData = _app.DataCache.InspectionData[indexOfcurrentInspectionData];

            if (currentInspectionData == null)
            {
                return new List<SearchItemForList>();
            }


            // The queries run inside a task that is created cold, started explicitly and then
            // awaited.
            var task = new Task<List<SearchItemForList>>(() =>
            {//Get all potential items from initial hard coded values:
                // The tree is flattened from category down to drop-down item, giving one row for
                // each drop-down item; IsMyItem is false and the keywords come from the item.
                var RWSearchItemsFromNodeDropDownItems =
                     (from cat in hideFirst9TabAwareCategories
                      from classification in cat.Classifications
                      from subCat in classification.SubCategories
                      from node in subCat.Nodes
                      from nodeDDitem in node.NodeDropDownItems
                      select new SearchItemForList
                      {
                          CategoryID = cat.PK_CategoryID,
                          ClassificationID = classification.PK_ClassificationID,
                          NodeDropDownItemID = nodeDDitem.PK_NodeDropDownItemID,
                          NodeID = node.PK_NodeID,
                          DisplayText = GetSearchListOutput(cat.Name ?? "", classification.PK_ClassificationID, classification.NameShort ?? "", subCat.DisplayName ?? "", node.DisplayText ?? "", nodeDDitem.DisplayText ?? ""),
                          IsMyItem = false,
                          IsSelected = ItemIsSelectedSomewhereInReport(currentInspectionData, false, nodeDDitem.PK_NodeDropDownItemID),
                          Keywords = nodeDDitem.Keywords
                      });


                //Get all potential items from user typed "my items":
                var RWSearchItemsFromMyItems =
                     (from cat in hideFirst9TabAwareCategories
                      from classification in cat.Classifications
                      from subCat in classification.SubCategories
                      from node in subCat.Nodes
                      from customNote in node.CustomNotes
                      select new SearchItemForList
                      {
                          CategoryID = cat.PK_CategoryID,
                          ClassificationID = classification.PK_ClassificationID,
                          NodeDropDownItemID = customNote.PK_CustomNoteID,
                          NodeID = node.PK_NodeID,
                          DisplayText = GetSearchListOutput(cat.Name ?? "", classification.PK_ClassificationID, classification.NameShort ?? "", subCat.DisplayName ?? "", node.DisplayText ?? "", customNote.Note ?? ""),
                          IsMyItem = true,
                          IsSelected = ItemIsSelectedSomewhereInReport(currentInspectionData, true, customNote.PK_CustomNoteID),
                          Keywords = ""
                      });

                // Concat is lazy. The final projection numbers rows 0 upward in this order
                // (drop-down items, custom notes, then free-form notes), and listView_ItemClick
                // finds a row by that Index.
                var searchItems = RWSearchItemsFromNodeDropDownItems.Concat(RWSearchItemsFromMyItems);

                //Get any potential items copied from myItems or selected narratives from hard coded selections
                //These will be found like the way searched items are found.
                //Add item back into collection after converting the below query into enumerable format if any items exist in the above found chart
                if (currentInspectionData.CustomNotesWithData != null)
                {
                    // Free-form notes are those with no custom note ID (0) that are not pending
                    // delete.
                    var blankItems = currentInspectionData.CustomNotesWithData.Where(c => c.PendingDelete == false && c.FK_CustomNoteID == 0);

                    if (blankItems != null)
                    {
                        var blankSearchItems = new List<SearchItemForList>();
                        
                        // Collects names only for nodes that the free-form notes refer to. The
                        // query is lazy and is re-run by the lookup in each loop pass.
                        var nodeInfo =
                            (from cat in hideFirst9TabAwareCategories
                             from classification in cat.Classifications
                             from subCat in classification.SubCategories
                             from node in subCat.Nodes
                             where blankItems.Select(b => b.FK_NodeID).Contains(node.PK_NodeID)
                             select new
                             {
                                 NodeID = node.PK_NodeID,
                                 CatName = cat.Name ?? "",
                                 Classificationname = classification.NameShort ?? "",
                                 SubcatName = subCat.DisplayName ?? "",
                                 NodeName = node.DisplayText ?? ""
                             });

                        foreach (var item in blankItems)
                        {
                            // Takes the first node whose ID matches the note's node; null when
                            // that node is outside the searched categories.
                            var itemInfo = nodeInfo.Where(p => p.NodeID == item.FK_NodeID).FirstOrDefault();

                            // When the note's node is not in the visible categories, the row falls
                            // back to category and classification names and the node name
                            // "General"; names of a category or classification that is not
                            // there stay empty.
                            if (itemInfo == null)
                            {//Impossible situation really, but just in case.
                                itemInfo = new
                                {
                                    NodeID = 0,
                                    CatName = hideFirst9TabAwareCategories.Where(c => c.PK_CategoryID == item.FK_CategoryID).Select(n => n.Name).FirstOrDefault() ?? "",
                                    Classificationname = (hideFirst9TabAwareCategories.Where(c => c.PK_CategoryID == item.FK_CategoryID).FirstOrDefault())?.Classifications.Where(r => r.PK_ClassificationID == item.FK_ClassificationID).FirstOrDefault()?.NameShort,
                                    SubcatName = "",
                                    NodeName = "General",

                                };
                            }

                            // A free-form row always shows as selected, has ID 0 and ends its
                            // display path with the note's own text.
                            blankSearchItems.Add(new SearchItemForList
                            {
                                CategoryID = item.FK_CategoryID,
                                ClassificationID = item.FK_ClassificationID,
                                NodeDropDownItemID = 0,
                                NodeID = item.FK_NodeID,
                                DisplayText = GetSearchListOutput(itemInfo.CatName ?? "", item.FK_ClassificationID, itemInfo.Classificationname ?? "", itemInfo.SubcatName ?? "", itemInfo.NodeName ?? "", item.FreeFormNote ?? ""),
                                IsMyItem = true,
                                IsSelected = true,
                                Keywords = ""

                            });
                        }//foreach

                        // Free-form rows are appended only when there is at least one.
                        if (blankSearchItems.Any())
                        {
                            searchItems = searchItems.Concat(blankSearchItems);
                        }

                    }//if blankItems

                }//if CustomNotesWithData != null

                //Final list, put in single order:
                return searchItems.Select((t, index) => new SearchItemForList
                {
                    Index = index,
                    DisplayText = t.DisplayText ?? "",
                    NodeDropDownItemID = t.NodeDropDownItemID,
                    NodeID = t.NodeID,
                    CategoryID = t.CategoryID,
                    ClassificationID = t.ClassificationID,
                    IsMyItem = t.IsMyItem,
                    IsSelected = t.IsSelected,
                    Keywords = t.Keywords ?? ""
                }).ToList();
            });

            // Starting the task is required; awaiting a task that was never started would not
            // complete.
            task.Start();

            return await task;
        }

        /// <summary>
        /// Hides the soft keyboard now and keeps it hidden when the window regains focus.
        /// </summary>
        private void HideKeyboard()
        {
            Window.SetSoftInputMode(SoftInput.StateHidden);
            var inputManager = (InputMethodManager)GetSystemService(InputMethodService);
            inputManager.HideSoftInputFromWindow(FindViewById<EditText>(Resource.Id.searchText).ApplicationWindowToken, HideSoftInputFlags.None);
        }

        /// <summary>
        /// Matches the clicked row's ID against each item's Index and copies that item's category,
        /// classification and node into RWContext before opening the item list.
        /// </summary>
        void listView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {//This is the way to send you to item list in global search mode.
            if (_isBeingDestroyed)
            {
                return;
            }

            HideKeyboard();

            var adapter = (RWSearchAllItemsAdapter)(((ListView)e.Parent).Adapter);
            var selectedItem = adapter.Items.Where(f => f.Index == (int)e.Id).FirstOrDefault();
            _app.RWContext.CategoryID = (selectedItem.CategoryID);
            _app.RWContext.ClassificationID = (selectedItem.ClassificationID);
            _app.RWContext.NodeID = (selectedItem.NodeID);

            SetTitlebar();

            // The item list screen reads the context IDs set just above.
            StartActivity(typeof(RWItemListActivity));
        }

        /// <summary>
        /// The flag is set before the handlers are detached, so any handler still running returns
        /// early. Only the three handlers attached in OnCreate are removed here.
        /// </summary>
        protected override void OnDestroy()
        {
            _isBeingDestroyed = true;
            using (var listView = FindViewById<ListView>(Resource.Id.listView))
            {
                listView.ItemClick -= listView_ItemClick;
            }

            using (var btnVoice = FindViewById<ImageButton>(Resource.Id.searchTextVoiceImageViewButton))
            {
                btnVoice.Click -= voiceSearchButton_Click;
            }

            using (var clearSearchButton = FindViewById<ImageButton>(Resource.Id.clearSearchButton))
            {
                clearSearchButton.Click -= clearSearchButton_Click;
            }
            
            base.OnDestroy();
        }
    }
}
