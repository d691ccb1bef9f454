using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using ModelsMobileCore;
using ModelsMobileCoreProtobuf;

namespace HorizonForAndroid
{
    /// <summary>
    /// Binds the category list of RWNavActivity: a row per category with what the current
    /// inspection holds in it, the current category (RWContext.CategoryID) in its title bar
    /// colour. Items must be assigned before the list asks for Count.
    /// </summary>
    public class CategoryListItemAdapter : BaseAdapter
    {
        Activity _context;
        JSONInspectionData _currentInspectionData;
        HorizonForAndroidApp _app;

        public List<JSONCategory> Items { get; set; }

        public CategoryListItemAdapter(Activity context)
        {
            _context = context;
            _app = (HorizonForAndroidApp)_context.ApplicationContext;
            // Counts are taken against the inspection data the cache holds when the screen opens.
            _currentInspectionData = _app.DataCache.InspectionData[_app.DataCache.InspectionData.GetIndexForInspectionID(_app.RWContext.Inspection.InspectionID)];
        }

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
            // Row ids are category ids; the click handler stores e.Id as RWContext.CategoryID.
            return Items[position].PK_CategoryID;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = Items[position];
            var view = convertView ?? _context.LayoutInflater.Inflate(Resource.Layout.category_list_row_item, parent, false);

            using (TextView textView = view.FindViewById<TextView>(Resource.Id.categoryDisplayText))
            {
                textView.SetText(item.Name, TextView.BufferType.Normal);
            }

            string subText = string.Empty;
            if (item.CategoryContainsDataItems(_app.DDItemsByCategoryLookupCache, _currentInspectionData))
            {
                subText = "(has items) ";
            }
            var requiredUndone = item.CountRequiredItemsUndone(_currentInspectionData);
            if (requiredUndone > 0)
            {
                subText += $"({requiredUndone.ToString()} required to do)";
            }
            using (TextView textView = view.FindViewById<TextView>(Resource.Id.categorySubText))
            {
                textView.SetText(subText.Trim(), TextView.BufferType.Normal);
            }

            // Recycled rows keep their background, so every row sets it: the current category
            // gets its colour, the others none.
            if (item.PK_CategoryID == _app.RWContext.CategoryID)
            {
                var ordinal = GlobalBaseActivity.GetZeroBasedOrdinalForColorSetDisplayForCategoryID(item.PK_CategoryID, _app.Categories);
                view.SetBackgroundColor(GlobalBaseActivity.HexToUIColor(GlobalBaseActivity.GetColorForZeroBasedLeftToRightOrdinalPosition(ordinal)));
            }
            else
            {
                view.SetBackgroundColor(new Android.Graphics.Color(0, 0, 0, 0));
            }

            return view;
        }
    }
}
