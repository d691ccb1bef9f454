/*
 * Lists the nodes for the category and classification picked on the category screen, and opens
 * RWItemListActivity for the tapped node. OnCreate writes the category and classification path
 * into the titlebar and binds the list. A row tap stores its id as RWContext.NodeID before
 * starting the next activity. It reuses the RWNavItemList layout and its itemListItems list.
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
    public class RWNavNodesActivity : RWBaseActivity
    {
        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }

        /// <summary>
        /// Set first in OnDestroy so that a row tap delivered during teardown starts no activity.
        /// </summary>
        private bool _isBeingDestroyed;

        protected override void OnResume()
        {
            base.OnResume();
            // Redraws the rows when coming back from the item list, since the data may have
            // changed there. There is no adapter when binding it failed.
            var itemListItems = FindViewById<ListView>(Resource.Id.itemListItems);
            var nodeListItemAdapter = (NodeListItemAdapter)itemListItems.Adapter;
            nodeListItemAdapter?.NotifyDataSetChanged();
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.RWNavItemList);
            var titlebarCatClass = FindViewById<TextView>(Resource.Id.titlebarCatClass);
            // The titlebar path is built only once, from the IDs in RWContext at creation, and
            // OnResume does not refresh it.
            titlebarCatClass.SetText(this._app.Categories.GetFullNamePathForCatAndClassID(this._app.RWContext.CategoryID, this._app.RWContext.ClassificationID), Android.Widget.TextView.BufferType.Normal); 

            using (var itemListItems = FindViewById<ListView>(Resource.Id.itemListItems))
            {
                itemListItems.FastScrollEnabled = true;
                BindAdapterToListView(this, itemListItems);
            }
        }

        private void BindAdapterToListView(Activity context, ListView listView)
        {
            try
            {
                var adapter = new NodeListItemAdapter(context);
                adapter.Items = this._app.Categories.GetAllNameReconciledNodesForList(_app.RWContext.CategoryID, _app.RWContext.ClassificationID);
                listView.Adapter = adapter;
                // The handler is attached only when the adapter was built without error, and
                // OnDestroy detaches it again.
                listView.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(listView_ItemClick);
            }
            catch (Exception e)
            {
                _app.ConstructErrorLogger().LogException("Error in BindAdapterToListView", e.Message, e.StackTrace);
            }
        }

        void listView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (_isBeingDestroyed == true)
                return;

            // The adapter's row id is taken as the node ID, while the category and classification
            // IDs stay as they were in RWContext.
            this._app.RWContext.NodeID = (int)e.Id;
            this.StartActivity(typeof(RWItemListActivity));
        }

        protected override void OnDestroy()
        {
            this._isBeingDestroyed = true;

            using (var itemListItems = FindViewById<ListView>(Resource.Id.itemListItems))
            {
                // Removing a new delegate instance works because C# delegates compare by target
                // and method, so this detaches the handler added in BindAdapterToListView.
                itemListItems.ItemClick -= new EventHandler<AdapterView.ItemClickEventArgs>(listView_ItemClick);
            }

            base.OnDestroy();
        }
    }
}
