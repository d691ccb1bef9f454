/*
 * Binds a list of inspections to Android list rows. Each row shows the address with its city, a
 * formatted start time, and a cloud icon that marks whether the app's cached data for that
 * inspection still has unsynced nodes or custom notes. Items must be set before the list asks for
 * Count or a row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;

namespace HorizonForAndroid
{
    public class HomeListItemAdapter : BaseAdapter
    {
        Activity _context;
        HorizonForAndroidApp _app;
        public List<InspectionForList> Items { get; set; }

        public HomeListItemAdapter(Activity context)
        {
            _context = context;
            _app = (HorizonForAndroidApp)_context.ApplicationContext;
        }

        /// <summary>
        /// Returns the row position itself, not the inspection at that position.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return Items.Count; }
        }

        public override long GetItemId(int position)
        {
            // Row ids are inspection ids, so they stay stable when the list is reordered.
            return Items[position].InspectionID;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = Items[position];
            // Reuses a recycled row when one is given and inflates a new one otherwise.
            var view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.list_item_home, parent, false);
            var houseAddress = string.Format("{0}, {1}", item.Address, item.City);
            var startTime = string.Format("{0}", item.StartTime.ToString("ddd, MMM d, yy h:mm tt"));
            var inspectionStatusCloudIcon = view.FindViewById<ImageView>(Resource.Id.iconInspectionCloud);
            var inspectionData = _app.DataCache.InspectionData.GetInspectionDataForInspectionID(item.InspectionID);
            // The default icon is set every time because a recycled row may still show the stacked
            // icon from an earlier item.
            inspectionStatusCloudIcon.SetImageResource(Resource.Drawable.cloud_up);
            // With no cached data, the row keeps the default icon.
            if (inspectionData != null &&
                (inspectionData.NodesWithData.Where(b => b.IsSynced == false).Select(i => i).Any()
                 || inspectionData.CustomNotesWithData.Where(b => b.IsSynced == false).Select(i => i).Any()))
            {
                inspectionStatusCloudIcon.SetImageResource(Resource.Drawable.cloud_stacked);
            }
            var inspectionDescriptionText = view.FindViewById<TextView>(Resource.Id.textInspectionDescription);
            inspectionDescriptionText.SetText(houseAddress, TextView.BufferType.Normal);

            var startTimeText = view.FindViewById<TextView>(Resource.Id.startTime);
            startTimeText.SetText(startTime, TextView.BufferType.Normal);

            return view;
        }
    }
}
