/*
 * Binds templates to Android list rows. Each row shows TemplateName in the built-in single-text
 * layout, and TemplateID serves as the row id.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Widget;
using Android.Views;
using ModelsMobileCore;

namespace HorizonForAndroid
{
    public class TemplateListAdapter : BaseAdapter
    {
        /// <summary>
        /// Must be assigned before the adapter is used, because Count and GetView index it
        /// directly.
        /// </summary>
        public List<JSONTemplate> Items { get; set; }
        Activity _context;
        public TemplateListAdapter(Activity context) : base()
        {
            _context = context;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return position; //cant/wont support this
        }

        public override int Count
        {
            get { return Items.Count; }
        }

        public override long GetItemId(int position)
        {
            return Items[position].TemplateID;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = Items[position];
            // Reuses the recycled row when one is passed in; otherwise it inflates a fresh row
            // without attaching it to the parent.
            View view = convertView ?? _context.LayoutInflater.Inflate(Android.Resource.Layout
                .SimpleListItem1, parent, false);
            view.FindViewById<TextView>(Android.Resource.Id.Text1).Text = item.TemplateName;
            return view;
        }
    }
}
