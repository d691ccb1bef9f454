/*
 * Shows the entries that can be recorded for the current inspection node as a list, and turns taps
 * on them into saved records. OnCreate sets the header to the node's path and calls
 * BindAdapterToListView, which merges the node's drop-down items and custom notes with the
 * inspection's saved data into _items. A plain tap runs ItemClicked in NoNav mode. For an
 * unselected row this usually creates a record, marks the row selected and adds a fresh copy below
 * it; for a selected row it opens the edit screen. A long press deletes a selected row's record,
 * or remembers an unselected row in _longClickedItemPosition and opens a context menu whose
 * choices call ItemClicked with a navigating mode. LoadEditScreen decides between the wizard and
 * the note editor using the client ids that ItemClicked has just written into the shared
 * RWContext.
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
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Math = System.Math;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;
using HorizonForAndroid;

namespace HorizonForAndroid
{    
    /// <summary>
    /// Listing keyboard, orientation and screen size under ConfigurationChanges makes Android call
    /// OnConfigurationChanged instead of recreating the activity, so _items,
    /// _longClickedItemPosition and the help-toast flag survive a rotation.
    /// </summary>
    [Activity (Label = "Horizon Mobile", MainLauncher = false,Theme="@style/Theme.AppCompat", ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class RWItemListActivity : RWBaseActivity 
    {        
        #region Lifecycle
        /// <summary>
        /// Only forwards to the base class; the activity stays alive across the changes named in
        /// the attribute.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig) {
            base.OnConfigurationChanged (newConfig);
        }
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.list);
            var headerView = FindViewById<TextView>(Resource.Id.txt_notedefheader);
            // The header is the full name path of the node picked by CategoryID, ClassificationID
            // and NodeID in RWContext, so these must be set before this activity starts.
            headerView.SetText (_app.Categories.GetFullNamePathForNodeID(_app.RWContext.CategoryID, _app.RWContext.ClassificationID, _app.RWContext.NodeID),TextView.BufferType.Normal);                                    

            // The list is set up once here. The long-click listener returns true, which consumes
            // the long press, so the registered context menu appears only when LongListItemClicked
            // calls ShowContextMenu for an unselected row.
            using (var listView = FindViewById<ListView>(Resource.Id.bgListView)) {
                listView.FastScrollEnabled = true;
                BindAdapterToListView(this, listView);
                RegisterForContextMenu (listView);
                listView.OnItemLongClickListener = new ItemListLongClickListener(this);
            }
        }

        /// <summary>
        /// Rows in display order. The same list object is handed to the adapter as its Items, so
        /// list positions and adapter positions match and in-place edits made by ItemClicked show
        /// after NotifyDataSetChanged.
        /// </summary>
        private List<ItemForList> _items = new List<ItemForList>();
        public override void OnCreateContextMenu (IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
        {
            // Ids 0 to 4 are the values OnContextItemSelected switches on. The menu is the same
            // for every row; the row comes from _longClickedItemPosition.
            if (v.Id == Resource.Id.bgListView) {
                AdapterView.AdapterContextMenuInfo info = (AdapterView.AdapterContextMenuInfo) menuInfo;
                var newPhotoItem = menu.Add(0,0,0,Resource.String.contextmenu_addnewitemandtakephoto);
                var newPhotoPlus = menu.Add(0,1,1,Resource.String.contextmenu_addnewitemandfollowingphotos);
                var newGalleryItem = menu.Add(0,2,2,Resource.String.contextmenu_addnewitemandchoosetemplateandgallery1);
                var newGalleryPlus = menu.Add(0,3,3,Resource.String.contextmenu_addnewitemandchoosetemplateandgallery2);
                var newItemSubMenu = menu.Add (0,4,4,Resource.String.contextmenu_addnewitemandselectfields);
            }
        }        
        public override bool OnContextItemSelected (IMenuItem item)
        {            
            // Each menu id maps to one NewItemAddMode: 0 Photo, 1 PhotoPlus, 2 Gallery, 3
            // GalleryPlus, 4 NormalEdit. None of them is NoNav, so an unselected row gets a record
            // and the edit screen opens instead of a copy row being added. ItemClicked is started
            // with Task.Run and not awaited, so this method returns true before it finishes.
            switch (item.ItemId) {
                case 0:                    
                    Task.Run (async () => {
                        await ItemClicked (_longClickedItemPosition,_items [_longClickedItemPosition],NewItemAddMode.Photo);
                    });
                    break;                           
                case 1:                                        
                    Task.Run (async () => {
                        await ItemClicked (_longClickedItemPosition, _items [_longClickedItemPosition], NewItemAddMode.PhotoPlus);                        
                    });
                    break;
                case 2:                                        
                    Task.Run (async () => {
                        await ItemClicked (_longClickedItemPosition, _items [_longClickedItemPosition], NewItemAddMode.Gallery);
                    });
                    break;
                case 3:
                    
                    Task.Run (async () => {
                        await ItemClicked (_longClickedItemPosition, _items [_longClickedItemPosition], NewItemAddMode.GalleryPlus);
                    });                    
                    break;
                case 4:
                    
                    Task.Run (async () => {
                        await ItemClicked (_longClickedItemPosition, _items [_longClickedItemPosition],NewItemAddMode.NormalEdit);
                    });                    
                    break;
            }
            return true;
        }

        /// <summary>
        /// Builds a new adapter on every call and rebuilds _items from the cached inspection data.
        /// It runs at creation and again after each delete.
        /// </summary>
        private void BindAdapterToListView(Activity context, ListView listView) {
            try {
                var adapter = new ItemListAdapter(context);  
                // Position of the current inspection inside the cached inspection data, used below
                // to read its saved node and custom-note records.
                var inspIndex = _app.DataCache.InspectionData.GetIndexForInspectionID(_app.RWContext.Inspection.InspectionID);
                _items = new List<ItemForList>();
                
                if (listView.Adapter != null) {
                    var itemAdapter = listView.Adapter as ItemListAdapter;
                    itemAdapter.NotifyDataSetChanged();
                }
                // When the node is not found under the stored category and classification, every
                // category is searched for a node with that id. The first match rewrites
                // CategoryID, ClassificationID and SubCategoryID in RWContext. If nothing matches,
                // First throws and the catch below ends the method before the adapter is set.
                if (_app.Categories.GetNode(_app.RWContext.NodeID, _app.RWContext.CategoryID, _app.RWContext.ClassificationID) == null) {
                    var catId = (from cat in _app.Categories
                                 from classification in cat.Classifications
                                 from subcat in classification.SubCategories
                                 from node in subcat.Nodes
                                 where node.PK_NodeID == _app.RWContext.NodeID
                                 select new { cat = cat, classification = classification, subcat = subcat}).Select( a => new {
                                    CategoryID = a.cat.PK_CategoryID,
                                    ClassificationID = a.classification.PK_ClassificationID,
                                    SubCategoryID = a.subcat.PK_SubCategoryID
                                 }).First();

                    _app.RWContext.CategoryID = catId.CategoryID;
                    _app.RWContext.ClassificationID = catId.ClassificationID;
                    _app.RWContext.SubCategoryID = catId.SubCategoryID;
                }

                // The merge is fed the node's drop-down items and custom notes, each sorted by
                // SortOrder, together with the inspection's saved NodesWithData and
                // CustomNotesWithData. The node is looked up again with the possibly repaired
                // context ids.
                _items = _items.MergeExistingDataSelections(
                                            _app.RWContext.CategoryID,
                                            _app.RWContext.ClassificationID,
                                            _app.RWContext.NodeID,
                                            _app.Categories.GetNode(
                                                _app.RWContext.NodeID,
                                                _app.RWContext.CategoryID,
                                                _app.RWContext.ClassificationID).NodeDropDownItems.OrderBy(n => n.SortOrder).ToList(),
                                            _app.DataCache.InspectionData[inspIndex].NodesWithData,
                                            _app.Categories.GetNode(
                                                _app.RWContext.NodeID,
                                                _app.RWContext.CategoryID,
                                                _app.RWContext.ClassificationID).CustomNotes.OrderBy (c => c.SortOrder).ToList(),
                                            _app.DataCache.InspectionData[inspIndex].CustomNotesWithData);
                                            

         

                adapter.Items = _items;                
                listView.Adapter = adapter;

                // Removing before adding keeps exactly one ItemClick handler attached, even though
                // this method runs again after each delete.
                listView.ItemClick -= listView_ItemClick;
                listView.ItemClick += listView_ItemClick;
                    
                
            } catch (System.Exception ex) {
                var msg = ex.Message;
            }
        }

        /// <summary>
        /// Called by ItemListLongClickListener with the pressed row's position. The free disk space
        /// check comes before any change to the data.
        /// </summary>
        public void LongListItemClicked(int listPosition) {
            if (!RequiredMinimumDiskSpaceExists ()) {
                ShowNotEnoughDiskSpaceWarning ();
                return;
            }

            var currentArea = _app.DataCache.InspectionData.GetIndexForInspectionID(_app.RWContext.Inspection.InspectionID);
            var currInspData = _app.DataCache.InspectionData[currentArea];

            // A selected row already has a saved record. IsMyItem decides whether it is removed
            // from the custom-note records or the node records, matched by the row's ClientID.
            if (_items [listPosition].Selected) {
                if (_items [listPosition].IsMyItem) {
                    // A null ClientID is replaced by a new random id rather than passed as null.
                    if (_items [listPosition].Selected)
                        _app.DataCache.InspectionData [currentArea] = _app.DataCache.InspectionData [currentArea].DeleteCustomNoteWithDataItem (_items [listPosition].ClientID ?? Guid.NewGuid ());
                } else {
                    if (_items [listPosition].Selected)
                        _app.DataCache.InspectionData [currentArea] = _app.DataCache.InspectionData [currentArea].DeleteNodeWithDataItem (_items [listPosition].ClientID ?? Guid.NewGuid ());
                }

                // The cache is written to disk after the change, and the list is then rebuilt from
                // the updated in-memory data so the deleted row shows as unselected.
                _app.WriteDataCacheToDisk ();
                Toast.MakeText(this, "Deleted",ToastLength.Short).Show();
                
                using (var listView = FindViewById<ListView>(Resource.Id.bgListView)) {
                    BindAdapterToListView(this, listView);
                }

            } else {
                using (var listView = FindViewById<ListView>(Resource.Id.bgListView)) {
                    // The position must be stored before the menu opens because
                    // OnContextItemSelected reads it when a choice is made.
                    _longClickedItemPosition = listPosition;
                    listView.ShowContextMenu ();
                }
            }
        }
        #endregion
        /// <summary>
        /// The help toast is shown at most once per activity instance. The Toast is kept so
        /// ItemClicked and OnDestroy can cancel it.
        /// </summary>
        private bool _showedItemClickHelpMessageOnce;
        private Toast _itemClickHelpMessage;
        private void ShowItemClickHelpToastMsg() {
            if (_showedItemClickHelpMessageOnce) {
                return;
            } else {
                _showedItemClickHelpMessageOnce = true;
            }

            _itemClickHelpMessage = Toast.MakeText(this, Resource.String.toast_itemClickHelp,ToastLength.Short);
            _itemClickHelpMessage.Show();
        }
        private async Task ItemClicked(int indexOfItem, ItemForList item, NewItemAddMode addMode) {
            // Set in OnDestroy, so a tap or menu choice still pending after destruction does
            // nothing.
            if (_isBeingDestroyed) return;
            try {
                if (!RequiredMinimumDiskSpaceExists ()) {
                    ShowNotEnoughDiskSpaceWarning ();
                    return;
                }
                if (_itemClickHelpMessage != null)
                    _itemClickHelpMessage.Cancel ();

                // Client-side id for a record created in this call. It is written to the row and,
                // for navigating modes, into RWContext for the edit screen.
                var newItemID = System.Guid.NewGuid ();
                var currentArea = _app.DataCache.InspectionData.GetIndexForInspectionID (_app.RWContext.Inspection.InspectionID);
                var currInspData = _app.DataCache.InspectionData [currentArea];
                // Custom-note rows (IsMyItem) and drop-down rows follow parallel branches. Each
                // branch sets one of the two RWContext client ids and nulls the other, and
                // LoadEditScreen checks which one is set to decide what to load.
                if (_items [indexOfItem].IsMyItem) {
                    // An existing record is opened for editing and this list is closed with
                    // Finish.
                    if (_items [indexOfItem].Selected) {
                        _app.RWContext.ClientSideCustomNotesWithDataID = _items [indexOfItem].ClientID;
                        _app.RWContext.ClientSideNodeWithDataID = null;
                        LoadEditScreen (addMode);
                        Finish ();
                        return;
                    } else {
                        // A custom note whose ID is 0 gets its record and opens the edit screen in
                        // any mode, NoNav included, then closes this list.
                        if (_items [indexOfItem].ID == 0) {
                            _app.DataCache.InspectionData [currentArea] = _app.DataCache.InspectionData [currentArea].InsertCustomNoteWithDataItem (_app.Categories, _items [indexOfItem], _app.RWContext, newItemID);
                            _app.RWContext.ClientSideCustomNotesWithDataID = newItemID;
                            _app.RWContext.ClientSideNodeWithDataID = null;
                            _app.WriteDataCacheToDisk ();
                            LoadEditScreen (addMode);
                            Finish ();
                            return;
                        } else {
                            _app.DataCache.InspectionData [currentArea] = _app.DataCache.InspectionData [currentArea].InsertCustomNoteWithDataItem (_app.Categories, _items [indexOfItem], _app.RWContext, newItemID);
                            _items [indexOfItem].ClientID = newItemID;
                            _items [indexOfItem].Selected = true;
                            // Both callers pass _items[indexOfItem] as item, so item.ClientID is
                            // the newItemID just stored. Navigating modes open the editor without
                            // Finish, which keeps this list underneath it. In NoNav a fresh
                            // unselected copy with the same text and ID is inserted below, so the
                            // entry can be recorded again. For example, tapping row 3 selects it
                            // and adds an empty row 4.
                            if (addMode != NewItemAddMode.NoNav) {
                                _app.RWContext.ClientSideCustomNotesWithDataID = item.ClientID;
                                _app.RWContext.ClientSideNodeWithDataID = null;
                                _app.WriteDataCacheToDisk ();

                                LoadEditScreen (addMode);
                                return;
                            } else
                                _items.Insert (indexOfItem + 1, new ItemForList {
                                    DisplayText = _items [indexOfItem].DisplayText,
                                    Selected = false,
                                    ID = _items [indexOfItem].ID,
                                    IsMyItem = true,
                                    NativeSortOrder = 0,
                                    Note = string.Empty,
                                    PhotoCount = 0
                                });
                            
                        }
                    }                        
                } else {
                    if (_items [indexOfItem].Selected) {
                        _app.RWContext.ClientSideCustomNotesWithDataID = null;
                        _app.RWContext.ClientSideNodeWithDataID = _items [indexOfItem].ClientID;
                        LoadEditScreen (addMode);
                        Finish ();
                        return;
                    } else {
                        // Mirrors the custom-note branch, but stores the new item as node data.
                        _app.DataCache.InspectionData [currentArea] = _app.DataCache.InspectionData [currentArea].InsertNodeWithDataItem (_app.Categories, _items [indexOfItem], _app.RWContext, newItemID);
                        _items [indexOfItem].ClientID = newItemID;
                        _items [indexOfItem].Selected = true;
                        if (addMode != NewItemAddMode.NoNav) {
                            _app.RWContext.ClientSideCustomNotesWithDataID = null;
                            _app.RWContext.ClientSideNodeWithDataID = item.ClientID;
                            _app.WriteDataCacheToDisk ();

                            LoadEditScreen (addMode);
                            return;
                        } else 
                            _items.Insert (indexOfItem + 1, new ItemForList {
                                DisplayText = _items [indexOfItem].DisplayText,
                                Selected = false,
                                ID = _items [indexOfItem].ID,
                                IsMyItem = false,
                                NativeSortOrder = 0,
                                Note = string.Empty,
                                PhotoCount = 0
                            });
                    }
                }

                // Reached only by the NoNav paths that inserted a copy row. The cache is saved and
                // the creation is logged for the backup routine.
                _app.WriteDataCacheToDisk ();                
                _app.LogItemCreateForBackgroundEntryBackupRoutine ();
                
                var packageForSync = _app.DataCache.GetPackageWithItemsAwaitingSync ();
                // Auto-sync is considered only when more than MAX_ENTRIES_BEFORE_AUTOSYNC items
                // await sync. It then starts when _skippedAutoSyncs is 0 or a multiple of
                // MAX_SKIPS_BEFORE_RETRY. Otherwise the skip counter is incremented and no sync
                // runs.
                if (packageForSync.GetCountOfItemsAwaitingSync () > MAX_ENTRIES_BEFORE_AUTOSYNC) {
                    if (_skippedAutoSyncs == 0 || (_skippedAutoSyncs % MAX_SKIPS_BEFORE_RETRY) == 0) {
                        // StartNew with an async lambda yields a task that wraps a task, and
                        // Unwrap exposes AutoSync's own outcome to the continuation. OnlyOnFaulted
                        // means tsk.Exception is non-null when the continuation runs. Handle
                        // returning true marks every flattened inner exception as handled after
                        // writing it to the console.
                        Task.Factory.StartNew (async () => {                            
                            System.Console.Write ("starting autosync!!!");
                            var result = await AutoSync (packageForSync);
                        }).Unwrap ().ContinueWith (tsk => {
                            var flat = tsk.Exception.Flatten ();
                            flat.Handle (ex => { 
                                System.Console.WriteLine ("ItemClicked AutoSync error:" + ex.Message); 
                                return true; 
                            });
                        }, TaskContinuationOptions.OnlyOnFaulted);       
                           
                        
                    } else {
                        _skippedAutoSyncs++;
                    }
                }
                // Redraws from the shared _items, so the row now marked selected and any inserted
                // copy row become visible.
                var listView = FindViewById<ListView>(Resource.Id.bgListView);
                var itemAdapter = listView.Adapter as ItemListAdapter;
                itemAdapter.NotifyDataSetChanged();
            } catch (System.Exception ex) {
                _app.ConstructErrorLogger().LogException("Error in ItemClicked", ex.Message, ex.StackTrace);
            }
        }
        /// <summary>
        /// Every plain tap uses NoNav. The handler returns early after destruction, when sender or
        /// e is null, or when the row at that position is null.
        /// </summary>
        private async void listView_ItemClick (object sender, AdapterView.ItemClickEventArgs e)
        {
            if (_isBeingDestroyed)
                return;
            
            if (sender == null || e == null || (_items[e.Position] == null))
                return;

            await ItemClicked(e.Position,_items[e.Position],NewItemAddMode.NoNav);
        }

        /// <summary>
        /// Decides which screen opens for the record whose client id ItemClicked placed in
        /// RWContext.
        /// </summary>
        private void LoadEditScreen(NewItemAddMode addMode) {
            if (_app.RWContext == null)
                return;


            
            try {
                // Only when ClassificationID is 3 can the wizard replace the note editor. Every
                // other classification opens RWNoteEditActivity directly.
                if (_app.RWContext.ClassificationID == 3) {
                    var showGuide = false;
                    var inspData = _app.DataCache.InspectionData[_app.DataCache.InspectionData.GetIndexForInspectionID(_app.RWContext.Inspection.InspectionID)];
                    // The node record is used when its client id is set, otherwise the custom
                    // note. If the record is not found, nothing opens.
                    if (_app.RWContext.ClientSideNodeWithDataID != null) {
                        var node = inspData.NodesWithData.GetNodeWithDataForClientID(_app.RWContext.ClientSideNodeWithDataID ?? Guid.NewGuid());
                        if (node == null)
                            return;
                        // The guide is chosen when Cost, Task, Location and Timeframe are all null
                        // or empty. For example, Cost "" with the other three null gives a summed
                        // length of 0.
                        if ((node.Cost ?? string.Empty).Length + (node.Task ?? string.Empty).Length + (node.Location ?? string.Empty).Length + (node.Timeframe ?? string.Empty).Length == 0) {
                            showGuide = true;
                        }
                    }
                    else {
                        var note = inspData.CustomNotesWithData.GetCustomNoteWithDataForClientID(_app.RWContext.ClientSideCustomNotesWithDataID ?? Guid.NewGuid());
                        if (note == null)
                            return;

                        if ((note.Cost ?? string.Empty).Length + (note.Task ?? string.Empty).Length + (note.Location ?? string.Empty).Length + (note.Timeframe ?? string.Empty).Length == 0) {
                            showGuide = true;
                        }
                    }

                    if (showGuide) {
                        // The wizard opens only for NoNav or NormalEdit. Photo and gallery modes
                        // go to the editor even when the record is empty.
                        if (addMode == NewItemAddMode.NoNav || addMode == NewItemAddMode.NormalEdit) {
                            StartActivity (typeof(RWRecoWizardActivity));
                            return;
                        }
                    }

                    var intent = new Intent (this, typeof(RWNoteEditActivity));
                    // The editor receives the add mode as an int extra named "addMode".
                    intent.PutExtra ("addMode",(int)addMode);
                    StartActivity (intent);
                } else {
                    var intent = new Intent (this, typeof(RWNoteEditActivity));
                    intent.PutExtra ("addMode",(int)addMode);
                    StartActivity (intent);
                }
            } catch {
            }
        }    
        protected override void OnDestroy()
        {            
            // The flag is set before the base call so handlers and ItemClicked calls that are
            // still pending return without touching the data.
            _isBeingDestroyed = true;    
            base.OnDestroy();
            if (_itemClickHelpMessage != null)
                _itemClickHelpMessage.Cancel ();
        }
        /// <summary>
        /// Runs when the user returns from an edit screen that was opened without Finish. Rows are
        /// redrawn from the current _items without rebuilding them from the cache.
        /// </summary>
        protected override void OnRestart() {
            base.OnRestart ();
            
            using (var listView = FindViewById<ListView>(Resource.Id.bgListView)) {
                if (listView.Adapter != null) {
                    var itemAdapter = listView.Adapter as ItemListAdapter;
                    itemAdapter.NotifyDataSetChanged();
                }
            }
        }
        /// <summary>
        /// Written by LongListItemClicked and read by OnContextItemSelected to find the row the
        /// menu choice applies to.
        /// </summary>
        private int _longClickedItemPosition;
        private bool _isBeingDestroyed;        
    }
    /// <summary>
    /// Forwards each long press to the owning activity. Context must be an RWItemListActivity,
    /// otherwise the cast throws. Returning true consumes the press.
    /// </summary>
    public class ItemListLongClickListener : Java.Lang.Object, AdapterView.IOnItemLongClickListener {
        Android.Content.Context Context { get; set; }
        public ItemListLongClickListener(Android.Content.Context c) {
            Context = c;
        }
        public bool OnItemLongClick(AdapterView adapterView, View view, int position, long id) {
            ((RWItemListActivity)Context).LongListItemClicked(position);
            return true;
        }
    }
}
