/*
 * Edits the location, task, timeframe, cost and bottom-line flag of one item of the current
 * inspection. The item is either a node-with-data or a custom note, depending on which client-side
 * ID is set in the app's shared RWContext. OnCreate finds the inspection in the app's DataCache,
 * fills seven spinners from the app's list items, and sets the checkbox from the stored item. Save
 * reads the spinners and checkbox back into that item, marks it unsynced and writes the whole data
 * cache to disk. Next then opens RWNoteEditActivity, while save-and-close and Back clear both
 * RWContext IDs and open RWItemListActivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using ModelsMobileCore;
using ModelsMobileCoreProtobuf;

namespace HorizonForAndroid
{
    #region RWRecoWizardActivity

    /// <summary>
    /// Because keyboard, orientation and screen-size changes are listed here, Android does not
    /// recreate the activity for them, so the spinner choices survive rotation without any saved
    /// state.
    /// </summary>
    [Activity(Label = "Horizon Mobile", Theme = "@style/Theme.AppCompat", MainLauncher = false, ConfigurationChanges = ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class RWRecoWizardActivity : GlobalBaseActivity
    {
        /// <summary>
        /// Resolved once in OnCreate. Save edits objects inside this instance, so the edits reach
        /// disk only through _app.WriteDataCacheToDisk.
        /// </summary>
        private JSONInspectionData _currentInspection;
        /// <summary>
        /// Set in OnDestroy. The click handlers check it together with IsFinishing so that taps
        /// arriving after the activity starts closing do nothing.
        /// </summary>
        private bool _isBeingDestroyed = false;

        /// <summary>
        /// With the attribute above, the listed changes arrive here instead of restarting the
        /// activity, so the layout is not reloaded.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

             _app = (HorizonForAndroidApp)this.ApplicationContext;
            // RWContext.Inspection must be set before this screen opens. The inspection is located
            // by its ID within the cached list.
            _currentInspection = _app.DataCache.InspectionData[_app.DataCache.InspectionData.GetIndexForInspectionID(_app.RWContext.Inspection.InspectionID)];

            SetContentView(Resource.Layout.RecoWizardActivity);
            SetTitlebar();
            // The button is only needed to attach the handler, so its wrapper is disposed right
            // after subscribing.
            using (var saveAndCloseButton = FindViewById<Button>(Resource.Id.saveAndCloseButton))
            {
                saveAndCloseButton.Click += saveAndCloseButton_Click;
            }
            using (var nextButton = FindViewById<Button>(Resource.Id.nextButton))
            {
                nextButton.Click += nextButton_Click;
            }

            // The spinners always start at position 0, which reads back as "nothing chosen". Only
            // the bottom-line checkbox is restored from the stored item.
            PopulateSpinners();
            PopulateBottomLine();

        }

        /// <summary>
        /// Saves with saveAndClose false, so no default note is applied. Unlike the other two
        /// exits, it leaves the RWContext IDs in place.
        /// </summary>
        private void nextButton_Click(object sender, System.EventArgs e)
        {
            //Preventing multiple clicks.			
            if (_isBeingDestroyed || IsFinishing)
            {
                return;
            }

            //Allow multiple clicks until user goes to new activity
            Save(false);
            StartActivity(typeof(RWNoteEditActivity));

            this.Finish();
        }

        /// <summary>
        /// Position 0 counts as no selection and yields an empty string, so the first entry of a
        /// list is never stored. Choosing position 2 returns that entry's text.
        /// </summary>
        private string GetCurrentStringValueForSpinnerID(int id)
        {
            using (Spinner s = FindViewById<Spinner>(id))
            {
                if (s.SelectedItemPosition > 0)
                {
                    return s.SelectedItem.ToString();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Save still needs the RWContext IDs, so they are cleared only after it has run.
        /// </summary>
        public override void OnBackPressed()
        {
            base.OnBackPressed();
            Save(true);
            _app.RWContext.ClientSideCustomNotesWithDataID = null;
            _app.RWContext.ClientSideNodeWithDataID = null;
            StartActivity(typeof(RWItemListActivity));
        }

        protected override void OnDestroy()
        {
            _isBeingDestroyed = true;
            base.OnDestroy();
        }

        /// <summary>
        /// Same steps as Back, but Save(true) may also fill in the default note for a custom note.
        /// </summary>
        private void saveAndCloseButton_Click(object sender, System.EventArgs e)
        {
            //Preventing multiple clicks.			
            if (_isBeingDestroyed || IsFinishing)
            {
                return;
            }

            Save(true);
            _app.RWContext.ClientSideCustomNotesWithDataID = null;
            _app.RWContext.ClientSideNodeWithDataID = null;
            StartActivity(typeof(RWItemListActivity));

            this.Finish();
        }

        /// <summary>
        /// A set node ID takes precedence. Otherwise the flag comes from the custom note, and the
        /// lookup is given a freshly generated Guid if its ID is null.
        /// </summary>
        private void PopulateBottomLine()
        {
            bool isInBottomLine = false;
            if (_app.RWContext.ClientSideNodeWithDataID != null)
            {
                isInBottomLine = _currentInspection.NodesWithData.GetNodeWithDataForClientID(_app.RWContext.ClientSideNodeWithDataID ?? Guid.NewGuid()).IsInBottomLine;
            }
            else
            {
                isInBottomLine = _currentInspection.CustomNotesWithData.GetCustomNoteWithDataForClientID(_app.RWContext.ClientSideCustomNotesWithDataID ?? Guid.NewGuid()).IsInBottomLine;
            }

            using (CheckBox bottomLineCheckbox = FindViewById<CheckBox>(Resource.Id.recommendationSaveToBottomLineCheckbox))
            {
                bottomLineCheckbox.Checked = isInBottomLine;
            }
        }

        /// <summary>
        /// Dispatches to the node or custom-note save. When both IDs are set, the node wins. With
        /// no inspection, no context, or neither ID set, nothing is saved or written.
        /// </summary>
        private void Save(bool saveAndClose)
        {
            if (_currentInspection == null || _app.RWContext == null || (_app.RWContext.ClientSideNodeWithDataID == null && _app.RWContext.ClientSideCustomNotesWithDataID == null))
            {
                //Invalid state
                return;
            }

            if (_app.RWContext.ClientSideNodeWithDataID != null)
            {
                SaveNodeWithData();
            }
            else
            {
                string defaultNote = string.Empty;

                if (saveAndClose)
                {
                    // GetValueOrDefault turns a null FK_CustomNoteID into 0, so a missing key and
                    // 0 both count as no chosen note. The default is used only when FreeFormNote
                    // is also null or blank.
                    if (_currentInspection.CustomNotesWithData.GetCustomNoteWithDataForClientID(_app.RWContext.ClientSideCustomNotesWithDataID ?? Guid.NewGuid()).FK_CustomNoteID.GetValueOrDefault() == 0)
                    {
                        //Set a default note if none was already selected.

                        if ((_currentInspection.CustomNotesWithData.GetCustomNoteWithDataForClientID(_app.RWContext.ClientSideCustomNotesWithDataID ?? Guid.NewGuid()).FreeFormNote ?? string.Empty).Trim().Length == 0)
                        {
                            defaultNote = this.Resources.GetString(Resource.String.recommendationDefaultNote);
                        }
                    }
                }

                // An empty defaultNote leaves the existing FreeFormNote unchanged.
                SaveCustomNoteWithData(defaultNote);
            }
        }

        /// <summary>
        /// Writes the spinner and checkbox values into the custom note for the RWContext client ID.
        /// If no such note is found, nothing is changed and the cache is not written.
        /// </summary>
        private void SaveCustomNoteWithData(string defaultNote)
        {

            JSONCustomNoteWithData existingItem = _currentInspection.CustomNotesWithData.GetCustomNoteWithDataForClientID(_app.RWContext.ClientSideCustomNotesWithDataID ?? Guid.NewGuid());
            if (existingItem == null)
            {
                return;
            }

            // Only a non-blank default overwrites FreeFormNote.
            if (defaultNote.Trim().Length > 0)
            {
                existingItem.FreeFormNote = defaultNote;
            }
            // The three location parts are joined with single spaces, trimming after each step so
            // empty parts leave no stray spaces. For "A", "", "C" this gives "A", then "A", then
            // "A C". For "", "B", "" it gives "B".
            string location = GetCurrentStringValueForSpinnerID(Resource.Id.recommendationTimeLoc1);
            location = (location + " " + GetCurrentStringValueForSpinnerID(Resource.Id.recommendationTimeLoc2)).Trim();
            location = (location + " " + GetCurrentStringValueForSpinnerID(Resource.Id.recommendationTimeLoc3)).Trim();
            existingItem.Location = location;

            existingItem.Task = GetCurrentStringValueForSpinnerID(Resource.Id.recommendationTimeTask);
            existingItem.Timeframe = GetCurrentStringValueForSpinnerID(Resource.Id.recommendationTimeType);

            // A dash is added only when both cost parts are chosen. "100" and "500" become "100 -"
            // and then "100 - 500". "100" alone stays "100", and "500" alone becomes "500".
            string cost = string.Empty;
            cost = GetCurrentStringValueForSpinnerID(Resource.Id.recommendationTimeCost1);
            if (cost.Length > 0
                && GetCurrentStringValueForSpinnerID(Resource.Id.recommendationTimeCost2).Length > 0)
            {
                //Add a dash
                cost = cost + " -";
            }
            cost = (cost + " " + GetCurrentStringValueForSpinnerID(Resource.Id.recommendationTimeCost2)).Trim();
            existingItem.Cost = cost;

            using (CheckBox bottomLineCheckbox = FindViewById<CheckBox>(Resource.Id.recommendationSaveToBottomLineCheckbox))
            {
                existingItem.IsInBottomLine = bottomLineCheckbox.Checked;
            }

            // Marks the note as changed locally.
            existingItem.IsSynced = false;

            // Every save rewrites the whole data cache, not just this item.
            _app.WriteDataCacheToDisk();
        }

        /// <summary>
        /// Same field mapping as SaveCustomNoteWithData, but for the node-with-data, with no
        /// FreeFormNote handling. If the node is not found, nothing is written.
        /// </summary>
        private void SaveNodeWithData()
        {
            JSONNodeWithData existingItem = _currentInspection.NodesWithData.GetNodeWithDataForClientID(_app.RWContext.ClientSideNodeWithDataID ?? Guid.NewGuid());
            if (existingItem == null)
            {
                return;
            }

            // Joined the same way as in SaveCustomNoteWithData: "A", "", "C" becomes "A C".
            string location = GetCurrentStringValueForSpinnerID(Resource.Id.recommendationTimeLoc1);
            location = (location + " " + GetCurrentStringValueForSpinnerID(Resource.Id.recommendationTimeLoc2)).Trim();
            location = (location + " " + GetCurrentStringValueForSpinnerID(Resource.Id.recommendationTimeLoc3)).Trim();
            existingItem.Location = location;

            existingItem.Task = GetCurrentStringValueForSpinnerID(Resource.Id.recommendationTimeTask);
            existingItem.Timeframe = GetCurrentStringValueForSpinnerID(Resource.Id.recommendationTimeType);

            // Dash rule as above: both parts chosen gives "low - high", otherwise the single
            // chosen part.
            string cost = string.Empty;
            cost = GetCurrentStringValueForSpinnerID(Resource.Id.recommendationTimeCost1);
            if (cost.Length > 0
                && GetCurrentStringValueForSpinnerID(Resource.Id.recommendationTimeCost2).Length > 0)
            {
                //Add a dash
                cost = cost + " -";
            }
            cost = (cost + " " + GetCurrentStringValueForSpinnerID(Resource.Id.recommendationTimeCost2)).Trim();
            existingItem.Cost = cost;

            using (CheckBox bottomLineCheckbox = FindViewById<CheckBox>(Resource.Id.recommendationSaveToBottomLineCheckbox))
            {
                existingItem.IsInBottomLine = bottomLineCheckbox.Checked;
            }

            // Marks the node as changed locally before the cache is written.
            existingItem.IsSynced = false;

            _app.WriteDataCacheToDisk();
        }
        /// <summary>
        /// Each spinner gets the DisplayText values of the list items for its type ID, in the order
        /// GetAllListItemsForType returns them. The first entry lands at position 0, which
        /// GetCurrentStringValueForSpinnerID reads back as empty.
        /// </summary>
        private void PopulateSpinners()
        {
            using (Spinner spinner1 = FindViewById<Spinner>(Resource.Id.recommendationTimeLoc1))
            {
                var data = _app.TaskTimeLocCostItems.GetAllListItemsForType(JSONTaskTimeLocCostListTypeID.Location1).Select(t => t.DisplayText).ToArray();
                ArrayAdapter<String> adapter1 = new ArrayAdapter<String>(this, Android.Resource.Layout.SimpleSpinnerItem, data);
                adapter1.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spinner1.Adapter = adapter1;
            }
            using (Spinner spinner1 = FindViewById<Spinner>(Resource.Id.recommendationTimeLoc2))
            {
                var data = _app.TaskTimeLocCostItems.GetAllListItemsForType(JSONTaskTimeLocCostListTypeID.Location2).Select(t => t.DisplayText).ToArray();
                ArrayAdapter<String> adapter1 = new ArrayAdapter<String>(this, Android.Resource.Layout.SimpleSpinnerItem, data);
                adapter1.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spinner1.Adapter = adapter1;
            }
            using (Spinner spinner1 = FindViewById<Spinner>(Resource.Id.recommendationTimeLoc3))
            {
                var data = _app.TaskTimeLocCostItems.GetAllListItemsForType(JSONTaskTimeLocCostListTypeID.Location3).Select(t => t.DisplayText).ToArray();
                ArrayAdapter<String> adapter1 = new ArrayAdapter<String>(this, Android.Resource.Layout.SimpleSpinnerItem, data);
                adapter1.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spinner1.Adapter = adapter1;
            }
            using (Spinner spinner1 = FindViewById<Spinner>(Resource.Id.recommendationTimeTask))
            {
                var data = _app.TaskTimeLocCostItems.GetAllListItemsForType(JSONTaskTimeLocCostListTypeID.Task).Select(t => t.DisplayText).ToArray();
                ArrayAdapter<String> adapter1 = new ArrayAdapter<String>(this, Android.Resource.Layout.SimpleSpinnerItem, data);
                adapter1.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spinner1.Adapter = adapter1;
            }
            using (Spinner spinner1 = FindViewById<Spinner>(Resource.Id.recommendationTimeType))
            {
                // The Time list feeds the recommendationTimeType spinner, which Save stores as
                // Timeframe.
                var data = _app.TaskTimeLocCostItems.GetAllListItemsForType(JSONTaskTimeLocCostListTypeID.Time).Select(t => t.DisplayText).ToArray();
                ArrayAdapter<String> adapter1 = new ArrayAdapter<String>(this, Android.Resource.Layout.SimpleSpinnerItem, data);
                adapter1.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spinner1.Adapter = adapter1;
            }
            using (Spinner spinner1 = FindViewById<Spinner>(Resource.Id.recommendationTimeCost1))
            {
                // Cost1 and Cost2 fill the two cost spinners that Save joins with a dash.
                var data = _app.TaskTimeLocCostItems.GetAllListItemsForType(JSONTaskTimeLocCostListTypeID.Cost1).Select(t => t.DisplayText).ToArray();
                ArrayAdapter<String> adapter1 = new ArrayAdapter<String>(this, Android.Resource.Layout.SimpleSpinnerItem, data);
                adapter1.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spinner1.Adapter = adapter1;
            }
            using (Spinner spinner1 = FindViewById<Spinner>(Resource.Id.recommendationTimeCost2))
            {
                var data = _app.TaskTimeLocCostItems.GetAllListItemsForType(JSONTaskTimeLocCostListTypeID.Cost2).Select(t => t.DisplayText).ToArray();
                ArrayAdapter<String> adapter1 = new ArrayAdapter<String>(this, Android.Resource.Layout.SimpleSpinnerItem, data);
                adapter1.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
                spinner1.Adapter = adapter1;
            }
        }
    }
    #endregion
}
