/*
 * Shows, as a list, the nodes for the category and classification held in RWContext; no item click
 * handler is attached. In OnCreate, right after the layout is set, the list from
 * GetAllNameReconciledNodesForList is handed to a NodeListItemAdapter.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using ModelsMobileCore;

namespace HorizonForAndroid
{
    [Activity(Label = "Horizon Mobile", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden, Theme = "@style/Theme.AppCompat", MainLauncher = false )]
    public class RWNavItemsActivity : RWBaseActivity
    {
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.RWNavItemList);
            var itemListItems = FindViewById<ListView>(Resource.Id.itemListItems);
            itemListItems.FastScrollEnabled = true;
            BindAdapterToListView(this, itemListItems);
        }

        private void BindAdapterToListView(Activity context, ListView listView)
        {
            try
            {
                var adapter = new NodeListItemAdapter(context);
                // Both IDs must already be set in RWContext when this activity starts, since they
                // are read only once here and the list is not rebuilt later.
                adapter.Items = this._app.Categories.GetAllNameReconciledNodesForList(_app.RWContext.CategoryID, _app.RWContext.ClassificationID);
                listView.Adapter = adapter;
            }
            catch (Exception e)
            {
                // A failure here leaves the list empty and is logged.
                _app.ConstructErrorLogger().LogException("Error in BindAdapterToListView", e.Message, e.StackTrace);
            }
        }
    }
}
