/*
 * Walks the user through the inspection's missing required nodes one node at a time, recording a
 * data entry with each tap. OnCreate reads the target node from the "nodeID" extra, with 0 meaning
 * the first missing node. It works out the previous and next nodes with wrap-around, shows the
 * remaining count and the node's path, and binds the node's items to a list. A tap on an
 * unselected item writes a new entry into the cached inspection data and saves it to disk. It may
 * also start a background sync, and it moves to the next node while the continue toggle is on. A
 * long press deletes a recorded entry. Moving between nodes finishes this activity and starts a
 * new one. _retainCurrentSpeedWriteSession tells OnStop whether to keep the session's node
 * inclusions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;

namespace HorizonForAndroid
{
    /// <summary>
    /// Orientation and screen size changes go to OnConfigurationChanged rather than recreating the
    /// activity.
    /// </summary>
    [Activity(Label = "Horizon Mobile", Theme = "@style/Theme.AppCompat", MainLauncher = false, ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class RWSpeedWriteActivity : RWBaseActivity
    {
        #region Private Vars

        /// <summary>
        /// Rows bound to the list. Click and long-click positions index into this list, so it has
        /// to line up with the rows the adapter shows.
        /// </summary>
        private List<ItemForList> _items = new List<ItemForList>();
        /// <summary>
        /// Node IDs of the neighbours in the missing list. 0 means none, and then the matching
        /// button is hidden.
        /// </summary>
        private int _nextNodeID = 0;
        private int _prevNodeID = 0;
        private int _reconciledTargetNodeID = 0;
        private MobileRequiredNode _currentNode;
        /// <summary>
        /// Set just before moving to another node, so OnStop keeps SpeedWriteNodeIDInclusions.
        /// </summary>
        private bool _retainCurrentSpeedWriteSession = false;


        #endregion

        //==============================//
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            //Lock landscape change support.  This activity pops up the soft keyboard, which caused a layout refresh, thus the 
            //resources fail to refresh forcing an exception call at the end.
            base.OnConfigurationChanged(newConfig);
        }
        //==============================//
        protected override void OnCreate(Bundle bundle)
        {
            _reconciledTargetNodeID = Intent.GetIntExtra("nodeID", 0);
            _app = (HorizonForAndroidApp)ApplicationContext;

            // This fixed and sorted list drives navigation. The remaining-count label uses a
            // different query below.
            List<MobileRequiredNode> missingList = _app.ConstructSpeedWriteLogic().GetAllFixedAndSortedMissingRequiredNodes(_app, _app.RWContext.Inspection.InspectionID);
            bool anyMissing = missingList != null && missingList.Any();

            //First, determine the nodeID that we should store in here.
            if (_reconciledTargetNodeID == 0)
            {
                //We have no targetnode, thus we come from the mainscreen's speedwrite button.
                //Take the first missing item, and call this activity again with the nodeID
                _reconciledTargetNodeID = missingList[0].NodeID;
            }
            else
            {
                //This activity was called from another spot.                
                MobileRequiredNode requestedNode = missingList.Where(n => n.NodeID == _reconciledTargetNodeID).FirstOrDefault();
                // The requested node is no longer missing, for example after its data was just
                // entered, so the first missing node is shown instead.
                if (requestedNode == null)
                {
                    //This is the fall-back if no NodeID was given.
                    //But from the main screen, we opened a node, made some data changes, then pressed retain, which fails the miss above.  We need to open the object.
                    _reconciledTargetNodeID = missingList[0].NodeID;
                }
            }



            // Neighbours wrap around. For nodes [10, 20, 30], target 10 gives next 20 and previous
            // 30, and target 30 gives next 10 and previous 20. With a single missing node both
            // stay 0.
            int targetNodePos = missingList.FindIndex(n => n.NodeID == _reconciledTargetNodeID);
            if (missingList != null && missingList.Count() > 1)
            {
                if (missingList?.Count() > (targetNodePos + 1))
                {
                    _nextNodeID = missingList[targetNodePos + 1].NodeID;
                }
                else
                {
                    _nextNodeID = missingList[0].NodeID;
                }

                if (targetNodePos > 0)
                {
                    _prevNodeID = missingList[targetNodePos - 1].NodeID;
                }
                else
                {
                    _prevNodeID = missingList[(missingList != null ? missingList.Count() - 1 : 0)].NodeID; //if we are at 0, seek end of list;
                }

            }

            base.OnCreate(bundle);
            SetContentView(Resource.Layout.RWSpeedWrite);
            using (var _missingCountLbl = FindViewById<TextView>(Resource.Id.RWSpeedWrite_MissingCountLbl))
            {
                // The label counts all missing nodes and uses the singular string when exactly one
                // remains. A null result leaves the number blank.
                List<MobileRequiredNode> allMissing = _app.ConstructSpeedWriteLogic().GetAllMissingNodesForInspection(_app, _app.RWContext.Inspection.InspectionID);
                int? missingCount = allMissing?.ToList().Count();

                string topLbl = this.Resources.GetString(Resource.String.RWSpeedWrite_RemainingItemsLbl);
                if (missingCount == 1)
                {
                    topLbl = this.Resources.GetString(Resource.String.RWSpeedWrite_RemainingItemLbl);
                }
                _missingCountLbl.Text = string.Format(topLbl, (missingCount != null ? missingCount.ToString() : string.Empty));
            }
            using (var _btnContinue = FindViewById<ToggleButton>(Resource.Id.RWSpeedWrite_ContinueBtn))
            {
                // Continue mode starts switched on for every new instance.
                _btnContinue.Checked = true;
            }



            _currentNode = missingList.Where(i => (i.NodeID == _reconciledTargetNodeID)).FirstOrDefault();
            // The title bar colour comes from the node's category position.
            int topbarItemPosition = GlobalBaseActivity.GetZeroBasedOrdinalForColorSetDisplayForCategoryID(_currentNode.CategoryID, _app.Categories);
            this.SetTitlebar(topbarItemPosition);

            var _currentPositionLbl = FindViewById<TextView>(Resource.Id.RWSpeedWrite_CurrentPositionLbl);
            _currentPositionLbl.SetText(_app.Categories.GetFullNamePathForNodeID(_currentNode.CategoryID, _currentNode.ClassificationID, _reconciledTargetNodeID), TextView.BufferType.Normal);

            using (var _itemList = FindViewById<ListView>(Resource.Id.RWSpeedWrite_SelectedItemsList))
            {
                _itemList.FastScrollEnabled = true;
                // Long presses go to LongListItemClicked on this activity.
                _itemList.OnItemLongClickListener = new SpeedWriteListLongClickListener(this);

                BindAdapterToListView(this, _itemList, _reconciledTargetNodeID, _currentNode.CategoryID, _currentNode.ClassificationID);
            }
            using (var _nextBtn = FindViewById<Button>(Resource.Id.RWSpeedWrite_NextBtn))
            {
                if (_nextNodeID > 0)
                {
                    _nextBtn.Click += NextBtn_Click;
                }
                else
                {
                    _nextBtn.Visibility = ViewStates.Invisible;
                }
            }
            using (var _prevBtn = FindViewById<Button>(Resource.Id.RWSpeedWrite_PrevBtn))
            {
                if (_prevNodeID > 0)
                {
                    _prevBtn.Click += PrevBtn_Click;
                }
                else
                {
                    _prevBtn.Visibility = ViewStates.Invisible;
                }
            }
            using (var _continueBtn = FindViewById<ToggleButton>(Resource.Id.RWSpeedWrite_ContinueBtn))
            {
                // With no neighbours the continue toggle has nowhere to go, so it is hidden.
                if (_prevNodeID == 0 && _nextNodeID == 0)
                {
                    _continueBtn.Visibility = ViewStates.Invisible;
                }
            }
        }

        #region Lifecycle Overrides
        //==============================//
        public void LongListItemClicked(int listPosition)
        {
            // Stops before any write when free disk space is below the required minimum.
            if (!RequiredMinimumDiskSpaceExists())
            {
                ShowNotEnoughDiskSpaceWarning();
                return;
            }

            //get index for this inspection.
            int jsonInspectionDataIndex = _app.DataCache.InspectionData.GetIndexForInspectionID(_app.RWContext.Inspection.InspectionID);
            JSONInspectionData targetInspection = _app.DataCache.InspectionData[jsonInspectionDataIndex];

            // Only rows that already hold a recorded entry are deleted. A long press on an
            // unselected row does nothing.
            if (_items[listPosition].Selected)
            {
                if (_items[listPosition].IsMyItem)
                {
                    if (_items[listPosition].Selected)
                    {
                        // Custom notes and regular node entries live in separate collections, and
                        // each is located by the ClientID stamped on the row when it was recorded.
                        _app.DataCache.InspectionData[jsonInspectionDataIndex] = _app.DataCache.InspectionData[jsonInspectionDataIndex].DeleteCustomNoteWithDataItem(_items[listPosition].ClientID ?? Guid.NewGuid());
                    }
                }
                else
                {
                    if (_items[listPosition].Selected)
                    {
                        _app.DataCache.InspectionData[jsonInspectionDataIndex] = _app.DataCache.InspectionData[jsonInspectionDataIndex].DeleteNodeWithDataItem(_items[listPosition].ClientID ?? Guid.NewGuid());
                    }
                }

                // The cache is saved and the backup routine logged before the list is rebuilt from
                // the updated data.
                _app.WriteDataCacheToDisk();
                _app.LogItemCreateForBackgroundEntryBackupRoutine();

                Toast.MakeText(this, "Deleted", ToastLength.Short).Show();

                //Refresh List
                using (var _itemList = FindViewById<ListView>(Resource.Id.RWSpeedWrite_SelectedItemsList))
                {
                    BindAdapterToListView(this, _itemList, _currentNode.NodeID, _currentNode.CategoryID, _currentNode.ClassificationID);
                }
            }
        }
        //==============================//
        private void PrevBtn_Click(object sender, System.EventArgs e)
        {
            // The flag must be set before Finish so OnStop keeps the session's inclusions.
            _retainCurrentSpeedWriteSession = true;
            this.Finish();
            Intent intent = new Intent(this, typeof(RWSpeedWriteActivity));
            intent.PutExtra("nodeID", _prevNodeID);
            this.StartActivity(intent);
        }
        //==============================//
        private void NextBtn_Click(object sender, System.EventArgs e)
        {
            _retainCurrentSpeedWriteSession = true;
            this.Finish();
            Intent intent = new Intent(this, typeof(RWSpeedWriteActivity));
            intent.PutExtra("nodeID", _nextNodeID);
            this.StartActivity(intent);
        }
        //==============================//
        #endregion

        private void BindAdapterToListView(Activity context, ListView listView, int nodeID, int categoryID, int classificationID)
        {
            // The list is rebuilt from the catalogue and the stored inspection data each time, so
            // rows reflect what is already saved.
            try
            {
                ItemListAdapter itemListAdapter = new ItemListAdapter(context);

                int jsonInspectionDataIndex = _app.DataCache.InspectionData.GetIndexForInspectionID(_app.RWContext.Inspection.InspectionID);

                _items = new List<ItemForList>();


                if (listView.Adapter != null)
                {
                    ((ItemListAdapter)(listView.Adapter)).NotifyDataSetChanged();
                }

                // Merges the node's dropdown items and custom notes, each in SortOrder, with the
                // entries already recorded for this inspection, marking the ones that are
                // selected.
                _items = _items.MergeExistingDataSelections(categoryID, classificationID, nodeID, _app.Categories.GetNode(nodeID, categoryID, classificationID).NodeDropDownItems.OrderBy(n => n.SortOrder).ToList(), _app.DataCache.InspectionData[jsonInspectionDataIndex].NodesWithData, _app.Categories.GetNode(nodeID, categoryID, classificationID).CustomNotes.OrderBy(c => c.SortOrder).ToList(), _app.DataCache.InspectionData[jsonInspectionDataIndex].CustomNotesWithData);

                _items = _items.Where(i => i.ID > 0).ToList(); //REMOVE CUSTOM NODES

                itemListAdapter.Items = _items;

                listView.Adapter = itemListAdapter;
                listView.ItemClick -= async (sender, e) => await listView_ItemClick(sender, e);
                listView.ItemClick += async (sender, e) => await listView_ItemClick(sender, e);
            }
            catch (System.Exception ex)
            {
                // An exception here is caught so the activity still opens, and the list keeps
                // whatever adapter it had.
                string z = ex.Message;
            }
        }


        /// <summary>
        /// Records a tap as a new data entry unless the row is already recorded, which leaves it
        /// unchanged.
        /// </summary>
        private async System.Threading.Tasks.Task listView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {

            if (!RequiredMinimumDiskSpaceExists())
            {
                ShowNotEnoughDiskSpaceWarning();
                return;
            }

            // This id is stored with the new entry and on the row, and a later long press uses it
            // to delete that entry.
            Guid clientGuid = System.Guid.NewGuid();
            int jsonInspectionDataIndex = _app.DataCache.InspectionData.GetIndexForInspectionID(_app.RWContext.Inspection.InspectionID);

            JSONInspectionData targetInspection = _app.DataCache.InspectionData[jsonInspectionDataIndex];



            if (_items[e.Position].IsMyItem) //handle custom item
            {



                if (_items[e.Position].Selected)
                {
                    return;
                }
                else
                {
                    // Custom rows with ID 0 are not recorded.
                    if (_items[e.Position].ID == 0) //can't insert custom notes			
                    {


                    }
                    else
                    {
                        _app.DataCache.InspectionData[jsonInspectionDataIndex] = _app.DataCache.InspectionData[jsonInspectionDataIndex].InsertCustomNoteWithDataItem(_app.Categories, _items[e.Position], _currentNode.CategoryID, _currentNode.ClassificationID, _currentNode.SubCategoryID, _currentNode.NodeID, _app.RWContext.Inspection.InspectionID, clientGuid);

                        _items[e.Position].ClientID = clientGuid;
                        _items[e.Position].Selected = true;

                        // An unselected copy goes right below the recorded row so the same item
                        // can be added again. For [A, B], tapping A gives [A selected, A, B].
                        _items.Insert(e.Position + 1, new ItemForList() { DisplayText = _items[e.Position].DisplayText, Selected = false, ID = _items[e.Position].ID, IsMyItem = true, NativeSortOrder = 0, Note = string.Empty, PhotoCount = 0 });
                    }
                }
            }
            else //non-custom item
            {
                if (_items[e.Position].Selected)
                {
                    return;
                }
                else
                {

                    _app.DataCache.InspectionData[jsonInspectionDataIndex] = _app.DataCache.InspectionData[jsonInspectionDataIndex].InsertNodeWithDataItem(_app.Categories, _items[e.Position], _app.RWContext, clientGuid);

                    _items[e.Position].ClientID = clientGuid;
                    _items[e.Position].Selected = true;

                    _items.Insert(e.Position + 1, new ItemForList() { DisplayText = _items[e.Position].DisplayText, Selected = false, ID = _items[e.Position].ID, IsMyItem = false, NativeSortOrder = 0, Note = string.Empty, PhotoCount = 0 });
                }

            }



            //We have a choice here - default navigation always persists to next?
            ((ItemListAdapter)base.FindViewById<ListView>(Resource.Id.RWSpeedWrite_SelectedItemsList).Adapter).NotifyDataSetChanged();
            // The entry is saved to disk before any sync or navigation.
            _app.WriteDataCacheToDisk();
            _app.LogItemCreateForBackgroundEntryBackupRoutine();
            //do immediate sync if possible			

            JSONSyncPackage packageForSync = _app.DataCache.GetPackageWithItemsAwaitingSync();
            if (packageForSync.GetCountOfItemsAwaitingSync() > MAX_ENTRIES_BEFORE_AUTOSYNC)
            {
                // With more items awaiting sync than MAX_ENTRIES_BEFORE_AUTOSYNC, a sync starts
                // when the shared skip counter is 0 or a multiple of MAX_SKIPS_BEFORE_RETRY.
                // Otherwise the counter goes up. With a limit of 3 and a counter of 1, two taps
                // raise it to 3, and the next qualifying tap syncs.
                if (RWBaseActivity._skippedAutoSyncs == 0 || ((RWBaseActivity._skippedAutoSyncs % MAX_SKIPS_BEFORE_RETRY) == 0))
                {
                    // The sync runs in the background. The continuation runs only on failure, logs
                    // each inner exception and marks it handled so nothing is rethrown.
                    System.Threading.Tasks.Task.Factory.StartNew(async () => { await AutoSync(packageForSync); }).Unwrap().ContinueWith(tsk => { var ex = tsk.Exception.Flatten(); ex.Handle(errex => { Console.WriteLine("SpeedWrite ItemClicked AutoSync error:" + errex.Message); return true; }); }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
                }
                else
                {
                    RWBaseActivity._skippedAutoSyncs++;
                }
            }

            //After all this, we really need to consider force reconcile after the tally is full.  Check duplicated records.

            using (var _continueBtn = FindViewById<ToggleButton>(Resource.Id.RWSpeedWrite_ContinueBtn))
            {
                // With continue on, the activity closes, and it opens the next node only when
                // there is one.
                if (_continueBtn.Checked)
                {
                    //go to next missing node.
                    this.Finish();
                    if (_nextNodeID > 0)
                    {
                        _retainCurrentSpeedWriteSession = true;
                        Intent intent = new Intent(this, typeof(RWSpeedWriteActivity));
                        intent.PutExtra("nodeID", _nextNodeID);
                        this.StartActivity(intent);
                    }
                }
                else
                {
                    //We need to do a full refresh, since the displayed items may be reordered.
                    ((ItemListAdapter)base.FindViewById<ListView>(Resource.Id.RWSpeedWrite_SelectedItemsList).Adapter).NotifyDataSetChanged();
                }
            }
        }

        /// <summary>
        /// Back is handled by the base class. OnStop then clears the inclusions, because the retain
        /// flag is still false.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

        protected override void OnStop()
        {
            // Leaving other than by node navigation ends the session by dropping its node
            // inclusions.
            if (!_retainCurrentSpeedWriteSession)
            {
                _app.RWContext.SpeedWriteNodeIDInclusions = null;
            }
            // Finishing on every stop keeps this screen out of the back stack.
            this.Finish();
            base.OnStop();
        }

    }


    //==============================//
    public class SpeedWriteListLongClickListener : Java.Lang.Object, AdapterView.IOnItemLongClickListener
    {
        /// <summary>
        /// Must be an RWSpeedWriteActivity, because the long click casts it to one.
        /// </summary>
        private Context Context { get; set; }
        public SpeedWriteListLongClickListener(Context c)
        {
            Context = c;
        }
        public bool OnItemLongClick(AdapterView adapterView, View view, int position, long id)
        {
            ((RWSpeedWriteActivity)Context).LongListItemClicked(position);
            // Returning true consumes the long press, so it is not also handled as a regular item
            // click.
            return true;
        }
    }

}
