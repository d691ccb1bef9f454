/*
 * Shows the categories of the current inspection plus three classification buttons, and keeps the
 * shared RWContext in step with what the user picks. OnCreate filters the categories first and
 * then binds that filtered list, so the adapter and the row selection both read
 * _hideFirst9TabAwareCategories. Tapping a row stores its id as RWContext.CategoryID and recolors
 * the buttons. Tapping a button stores a ClassificationID and opens RWNavNodesActivity. OnRestart
 * redraws the list and reselects the current category.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using ModelsMobileCore;

namespace HorizonForAndroid
{
    [Activity(Label = "Horizon Mobile", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden, Theme = "@style/Theme.AppCompat", MainLauncher = false )]
    public class RWNavActivity : RWBaseActivity
    {
        /// <summary>
        /// Holds the categories left after MakeInspectionContextCategoriesHideFirst9TabsAware
        /// filters them; it is the adapter's item list and the source for the row selection, so it
        /// must be filled before binding.
        /// </summary>
        private List<JSONCategory> _hideFirst9TabAwareCategories;

        /// <summary>
        /// Set at the start of OnDestroy so that a button click arriving during teardown does
        /// nothing.
        /// </summary>
        private bool _isBeingDestroyed;
        /// <summary>
        /// Kept so a help toast that is still showing can be cancelled when leaving through a
        /// button or when the activity is destroyed.
        /// </summary>
        private Toast _navigateHelpMessage;
        private bool _showedNavigateHelpMessageOnce = false;

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }

        protected override void OnDestroy()
        {
            _isBeingDestroyed = true;
            base.OnDestroy();
            if (_navigateHelpMessage != null)
                _navigateHelpMessage.Cancel();
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.RWNavList);
            using (var tblCategoryListItems = FindViewById<ListView>(Resource.Id.categoryListItems))
            {
                tblCategoryListItems.FastScrollEnabled = true;
                // Must run before binding, since BindAdapterToListView hands the filtered list to
                // the adapter and selects the possibly corrected current category.
                MakeInspectionContextCategoriesHideFirst9TabsAware();
                BindAdapterToListView(this, tblCategoryListItems);
            }
            SetTitlebar();
            SetupClassificationButtons();
            SetClassificationButtonColor();
        }

        protected void MakeInspectionContextCategoriesHideFirst9TabsAware()
        {
            // Categories whose PK_CategoryID is not above this value are dropped: with 0 every
            // positive ID stays, and with 9 the IDs 1 to 9 are hidden, so the list starts at 10.
            int zeroBasedHideOccurrance = 0;
            if (this._app.ConstructHideFirstNineTabsLogic().GetHideFirstNineTabsStatusForCurrentInspection(this._app) == true)
                zeroBasedHideOccurrance = 9;

            this._hideFirst9TabAwareCategories = this._app.Categories.GetAllCategories().Where((JSONCategory f) => f.PK_CategoryID > zeroBasedHideOccurrance).ToList();

            //If the current category ID does not exist fixup the RWContext
            bool containsCategoryID = (this._hideFirst9TabAwareCategories.Where((JSONCategory c) => c.PK_CategoryID == this._app.RWContext.CategoryID).Any() ); 
            // When the current category was filtered out, the visible category with the lowest
            // SortOrder becomes current; if no category is left, FirstOrDefault yields 0, which
            // SetClassificationButtonColor treats as no category.
            if (containsCategoryID == false)
            {
                this._app.RWContext.CategoryID = this._hideFirst9TabAwareCategories.OrderBy(c => c.SortOrder).Select(c => c.PK_CategoryID).FirstOrDefault();
            }
        }

        protected override void OnRestart()
        {
            base.OnRestart();

            using (var tblCategoryListItems = FindViewById<ListView>(Resource.Id.categoryListItems))
            {
                // Redraws the rows and moves the list to the current category when the user comes
                // back to this screen; the cast relies on the adapter set in OnCreate.
                var categoryListItemAdapter = (CategoryListItemAdapter)tblCategoryListItems.Adapter;
                categoryListItemAdapter.NotifyDataSetChanged();
                tblCategoryListItems.SetSelection(this._hideFirst9TabAwareCategories.GetReconciledIndexForCategoryID(_app.RWContext.CategoryID));
            }
        }

        private void SetupClassificationButtons()
        {
            var btnPosition1 = FindViewById<Button>(Resource.Id.classButtonPosition1);
            var btnPosition2 = FindViewById<Button>(Resource.Id.classButtonPosition2);
            var btnPosition3 = FindViewById<Button>(Resource.Id.classButtonPosition3);

            // Positions 0 to 2 are read, so at least three classifications must exist; the click
            // handlers pass the same indices to ClassButtonClick.
            var classifications = this._app.Categories.GetClassifications();
            btnPosition1.SetText(this.GetFixedClassificationName(classifications[0]), Android.Widget.TextView.BufferType.Normal);
            btnPosition2.SetText(this.GetFixedClassificationName(classifications[1]), Android.Widget.TextView.BufferType.Normal);
            btnPosition3.SetText(this.GetFixedClassificationName(classifications[2]), Android.Widget.TextView.BufferType.Normal);

            btnPosition1.Click += new EventHandler(classButtonPosition1_Click);
            btnPosition2.Click += new EventHandler(classButtonPosition2_Click);
            btnPosition3.Click += new EventHandler(classButtonPosition3_Click);
        }

        private void SetClassificationButtonColor()
        {
            // A category ID of 0 or less, as when no category is visible, leaves the buttons in
            // their current color.
            if (_app.RWContext.CategoryID <= 0)
                return;

            // All three buttons share one color, chosen from the current category's ordinal
            // through the base-class helpers.
            int zeroBasedOrdinal = GetZeroBasedOrdinalForColorSetDisplayForCategoryID(_app.RWContext.CategoryID, _app.Categories);
            Android.Graphics.Color buttonColor = HexToUIColor(GetColorForZeroBasedLeftToRightOrdinalPosition(zeroBasedOrdinal));

            var btnPosition1 = FindViewById<Button>(Resource.Id.classButtonPosition1);
            btnPosition1.SetBackgroundColor(buttonColor);

            var btnPosition2 = FindViewById<Button>(Resource.Id.classButtonPosition2);
            btnPosition2.SetBackgroundColor(buttonColor);

            var btnPosition3 = FindViewById<Button>(Resource.Id.classButtonPosition3);
            btnPosition3.SetBackgroundColor(buttonColor);
        }

        private string GetFixedClassificationName(JSONClassification classification)
        {
            // Names of up to 12 characters are shown whole. Longer names use NameShort when it is
            // not blank, and otherwise GetMaxCharsFromString(9) of the full name, as for a
            // 15-character name with a blank NameShort.
            if (classification.Name.Length <= 12) return classification.Name;
            if (classification.NameShort.Trim().Length > 0) return classification.NameShort;
            return classification.Name.GetMaxCharsFromString(9);
        }

        private void ClassButtonClick(int zeroBasedIndex)
        {
            // Clicks are ignored once OnDestroy has started, and the help toast is cancelled so it
            // does not linger over the next screen.
            if (this._isBeingDestroyed == true)
                return;

            if (this._navigateHelpMessage != null)
                this._navigateHelpMessage.Cancel();

            var classifications = this._app.Categories.GetClassifications();
            this._app.RWContext.ClassificationID = classifications[zeroBasedIndex].PK_ClassificationID; 

            this.StartActivity(typeof(RWNavNodesActivity));
        }

        void classButtonPosition3_Click(object sender, EventArgs e)
        {
            ClassButtonClick(2);
        }

        void classButtonPosition2_Click(object sender, EventArgs e)
        {
            ClassButtonClick(1);
        }

        void classButtonPosition1_Click(object sender, EventArgs e)
        {
            ClassButtonClick(0);
            
        }

        private void BindAdapterToListView(Activity context, ListView listView)
        {
            try
            {
                var adapter = new CategoryListItemAdapter(context);
                adapter.Items = this._hideFirst9TabAwareCategories;
                listView.Adapter = adapter;
                listView.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(listView_ItemClick);
                listView.SetSelection(this._hideFirst9TabAwareCategories.GetReconciledIndexForCategoryID(_app.RWContext.CategoryID)); 
            }
            catch (Exception e)
            {
                var test = e.Message;
            }
        }


        void listView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The adapter's row id is taken as the category ID, so the titlebar, the button color
            // and the row redraw below all follow the tapped category.
            this._app.RWContext.CategoryID = (int)e.Id;
            SetTitlebar();
            SetClassificationButtonColor();
            // The help toast appears on the first row tap only, because the flag is set after
            // every tap.
            if (this._showedNavigateHelpMessageOnce == false)
            {
                this._navigateHelpMessage = Toast.MakeText(this, Resource.String.navigateHelpMessage, ToastLength.Short);
                this._navigateHelpMessage.SetGravity(GravityFlags.Center, 0, 0);
                this._navigateHelpMessage.Show();
            }
            this._showedNavigateHelpMessageOnce = true;

            var tblCategoryListItems = FindViewById<ListView>(Resource.Id.categoryListItems);
            var categoryListItemAdapter = (CategoryListItemAdapter)tblCategoryListItems.Adapter;
            categoryListItemAdapter.NotifyDataSetChanged();
        }
    }
}
