/*
 * Feeds a list of nodes to an Android list view, one row per node. Each row shows the node's
 * display text and a summary line with the selected item count, the photo count and a required
 * marker. The Items setter keeps the first list it receives as the original and builds a working
 * list of new node objects from it. FilterNodes rebuilds the working list from that original and
 * notifies the view. The counts in each row are computed against the current inspection, which is
 * looked up once through the application's data cache.
 */
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using System.Linq;
using ModelsMobileCore;
using Android.App;
using ModelsMobileCoreProtobuf;

namespace HorizonForAndroid
{
    public class NodeListItemAdapter : BaseAdapter
    {
        Activity _context;
        JSONInspectionData _currentInspectionData;
        List<JSONNode> _items;
        HorizonForAndroidApp _app;

        public List<JSONNode> Items
        {
            get { return _items; }
            set
            {
                // Only the first assignment takes effect: once _originalItems is set, later values
                // are dropped, so this adapter cannot be pointed at a different list. Items must
                // be set before the view asks for Count, because _items starts null.
                if (_originalItems == null)
                {
                    _originalItems = value;
                    _items = new List<JSONNode>();
                    for (int i = 0; i < value.Count; i++)
                    {
                        _items.Add(new JSONNode
                        {
                            PK_NodeID = value[i].PK_NodeID,
                            DisplayText = value[i].DisplayText,
                            IsRequired = value[i].IsRequired,
                            SortOrder = value[i].SortOrder,
                            NodeDropDownItems = value[i].NodeDropDownItems,
                            CustomNotes = value[i].CustomNotes
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Untouched source list that every FilterNodes call starts from, so narrowing and widening
        /// a filter never loses nodes.
        /// </summary>
        private List<JSONNode> _originalItems { get; set; }

        public NodeListItemAdapter(Activity context)
        {
            _context = context;
            _app = (HorizonForAndroidApp)_context.ApplicationContext;
            // Finds the inspection entry matching the application's current inspection ID once;
            // every row's selected-item and photo counts are read from this entry.
            _currentInspectionData = _app.DataCache.InspectionData[_app.DataCache.InspectionData.GetIndexForInspectionID(_app.RWContext.Inspection.InspectionID)];
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Returns the boxed position rather than the node; GetView reads the node from Items
            // directly.
            return position;
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override long GetItemId(int position)
        {
            // Row IDs are node primary keys, so a row keeps its ID when filtering moves it to a
            // different position.
            return _items[position].PK_NodeID;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = Items[position];
            View view = convertView;
            // A new row is inflated on every call, so convertView's earlier contents never carry
            // over into another row.
            view = _context.LayoutInflater.Inflate(Resource.Layout.node_list_row_item, parent, false);

            using (TextView textView = view.FindViewById<TextView>(Resource.Id.nodeDisplayText))
            {
                textView.SetText(item.DisplayText, TextView.BufferType.Normal);
            }

            var selectedItemsCount = item.CountTotalItems(_currentInspectionData, _app.RWContext.CategoryID, _app.RWContext.ClassificationID);
            string subText = string.Empty;
            // Example: with 3 selected items, 2 photos and IsRequired set, the line reads "(3
            // selected items) (2 photos) (*required)"; when all are absent it stays empty.
            if (selectedItemsCount > 0)
            {
                subText = $"({selectedItemsCount.ToString()} selected items) ";
            }

            var photoCount = item.CountTotalPhotos(_currentInspectionData, _app.RWContext.CategoryID, _app.RWContext.ClassificationID);
            if (photoCount > 0)
            {
                subText += $"({photoCount.ToString()} photos) ";
            }

            if (item.IsRequired)
            {
                subText += $"(*required)";
            }

            using (TextView textView = view.FindViewById<TextView>(Resource.Id.nodeSubText))
            {
                // Trim drops the trailing space left by the count fragments when no required
                // marker follows.
                textView.SetText(subText.Trim(), TextView.BufferType.Normal);
            }

            return view;
        }

        /// <summary>
        /// Matching is a lowercase substring test, and the result is sorted by SortOrder. An empty
        /// filter matches every node and so restores the full list in sort order. A null filter, or
        /// a node with a null DisplayText, throws.
        /// </summary>
        public void FilterNodes(string filter)
        {
            //Filter always takes place on Original items
            _items = _originalItems.Where(f => f.DisplayText.ToLower().Contains(filter.ToLower()))
                                     .OrderBy(f => f.SortOrder)
                                     .Select(f => new JSONNode
                                     {
                                         PK_NodeID = f.PK_NodeID,
                                         DisplayText = f.DisplayText,
                                         IsRequired = f.IsRequired,
                                         SortOrder = f.SortOrder,
                                         NodeDropDownItems = f.NodeDropDownItems,
                                         CustomNotes = f.CustomNotes
                                     }).ToList();

            // Makes the list view re-read Count and call GetView against the new working list.
            NotifyDataSetChanged();
        }
    }
}
