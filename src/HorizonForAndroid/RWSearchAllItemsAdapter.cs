/*
 * Backs a list of searchable items that narrows as the user types. FilterItemsDelayed waits 200 ms
 * on a Handler, dropping any earlier pending request, and then calls FilterItems. FilterItems
 * rebuilds the shown list from the full list, copying each match, refreshes the view and puts the
 * match count in the host activity's title. GetView draws each row and, while a non-blank filter
 * is active, highlights the matched text and tags selected items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using ModelsMobileCore;

namespace HorizonForAndroid
{
    public class RWSearchAllItemsAdapter : BaseAdapter
    {
        Activity _context;
        /// <summary>
        /// Full unfiltered list; FilterItems always starts from this, so it must be set before the
        /// first filter runs.
        /// </summary>
        private List<SearchItemForList> _originalItems;
        /// <summary>
        /// Rows currently shown; Count, GetItemId and GetView all index into this list.
        /// </summary>
        private List<SearchItemForList> _items;
        private HorizonForAndroidApp _app;

        /// <summary>
        /// Lower-cased terms of the last filter, kept so GetView can highlight them.
        /// </summary>
        private string[] _currentFilter = null;
        private Handler _messageHandler = new Handler();
        

        protected override void Dispose(bool disposing)
        {
            // Pending delayed filters are dropped first so none runs after the fields below are
            // nulled.
            _messageHandler.RemoveCallbacksAndMessages(null);
            _messageHandler.Dispose();
            _messageHandler = null;
            
            _items = null;
            _context = null;
            _originalItems = null;
            _app = null;

            base.Dispose(disposing);
        }

        public List<SearchItemForList> OriginalItems
        {
            get { return _originalItems; }
            set
            {
                _originalItems = value;
            }
        }

        public List<SearchItemForList> Items
        {
            get { return _items; }
            // A null value becomes an empty list, so Count never reads a null list.
            set { _items = value == null ? new List<SearchItemForList>() : value; }
        }

        public RWSearchAllItemsAdapter(Activity context)
        {
            _context = context;
            _app = (HorizonForAndroidApp)_context.ApplicationContext;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override long GetItemId(int position)
        {
            // The row id is the item's own Index, not its position in the filtered list.
            return _items[position].Index;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {

            var item = Items[position];
            string is_selected_word = " [selected]";

            // A new row is inflated on every call; convertView is never reused.
            View view = _context.LayoutInflater.Inflate(Resource.Layout.RWSearchAllItemsListItem, parent, false);
            using (var txtDisplay = view.FindViewById<TextView>(Resource.Id.RWSearchAllItemsListItem_Display))
            {
                // Highlighting only applies when the first filter term is non-blank; otherwise the
                // plain text is shown.
                if (_currentFilter != null && _currentFilter.Length > 0 && _currentFilter[0].Trim() != string.Empty)
                {
                    string selected_word = string.Empty;
                    if (item.IsSelected)
                    {
                        selected_word = is_selected_word;
                    }

                    var str = new SpannableStringBuilder(item.DisplayText + selected_word);
                    // Matches are searched in DisplayText only, so the ranges never reach into the
                    // appended marker.
                    List<MatchedStringRange> ranges = item.DisplayText.GetAllMatchedStringIndexRangesInString(_currentFilter.ToList());
                    foreach (var r in ranges)
                    {
                        // Each match gets a semi-transparent yellow background and white text.
                        str.SetSpan(new BackgroundColorSpan(new Color(255, 255, 0, 155)), r.Start, r.EndOrLen, SpanTypes.ExclusiveExclusive);
                        str.SetSpan(new ForegroundColorSpan(new Color(255, 255, 255, 255)), r.Start, r.EndOrLen, SpanTypes.ExclusiveExclusive);
                    }

                    if(item.IsSelected)
                    {
                        // The marker is eleven characters with a leading space, so this skips the
                        // space. For "Door" the text is 15 long, giving start 5 and end 15, which
                        // covers "[selected]".
                        int startstring = str.ToString().Length - (is_selected_word.Length - 1);
                        int endstring = startstring + is_selected_word.Length - 1;
                        Android.Util.DisplayMetrics metrics = new Android.Util.DisplayMetrics();
                        _context.WindowManager.DefaultDisplay.GetMetrics(metrics);
                        // Bold text at 13 times the scaled density, the pixel size matching 13sp.
                        TextAppearanceSpan selectedWordAppearance = new TextAppearanceSpan("sans-serif", Android.Graphics.TypefaceStyle.Bold, (int)(13 * metrics.ScaledDensity), null, null);
                        str.SetSpan(selectedWordAppearance, startstring, endstring, SpanTypes.ExclusiveExclusive);
                        str.SetSpan(new BackgroundColorSpan(new Color(255, 255, 255, 160)), startstring, endstring, SpanTypes.ExclusiveExclusive);
                        str.SetSpan(new ForegroundColorSpan(new Color(0, 0, 0, 222)), startstring, endstring, SpanTypes.ExclusiveExclusive);
                    }

                    txtDisplay.TextFormatted = str;
                }
                else
                {
                    txtDisplay.Text = item.DisplayText;
                }
            }

            return view;
        }

        public void FilterItemsDelayed(string filter)
        {
            // Clearing the queue makes rapid typing run only the last filter, 200 ms after the
            // final keystroke.
            _messageHandler.RemoveCallbacksAndMessages(null);

            Action r = (() =>
            {
                this.FilterItems((filter ?? string.Empty));
            });

            _messageHandler.PostDelayed(r, 200);
        }

        public void FilterItems(string filter)
        {
            // A static flag, shared by all instances, that ignores calls made while a filter is
            // running.
            if (_filtering) { return; }
            _filtering = true;

            // Terms are split on single spaces. "Roof leak" gives "roof" and "leak". An item
            // qualifies when every term appears in its DisplayText or its Keywords, so display
            // "Roof" with keyword "leak" matches. An empty term from a double space matches every
            // item.
            string[] filterElementsAsArray = filter.Trim().ToLower().Split(' ');
            _currentFilter = filterElementsAsArray;
            _items = (from f in _originalItems
                      where (
                      (from s in filterElementsAsArray
                       where (f.DisplayText ?? string.Empty).ToLower().Contains(s)
                       || (f.Keywords ?? string.Empty).ToLower().Contains(s)
                       select s).Count() == filterElementsAsArray.Count())
                      select f into temp
                      orderby (temp.DisplayText ?? string.Empty)
                      select new SearchItemForList()
                      {
                          DisplayText = temp.DisplayText ?? string.Empty,
                          NodeDropDownItemID = temp.NodeDropDownItemID,
                          Index = temp.Index,
                          NodeID = temp.NodeID,
                          CategoryID = temp.CategoryID,
                          ClassificationID = temp.ClassificationID,
                          IsMyItem = temp.IsMyItem,
                          IsSelected = temp.IsSelected,
                          Keywords = temp.Keywords ?? string.Empty
                      
                    
                      }).ToList();


            NotifyDataSetChanged();
            _filtering = false;

            RWSearchAllItemsListActivity _searchItemsListActivity = (RWSearchAllItemsListActivity)_context;
            // The host must be RWSearchAllItemsListActivity; the title string takes the match
            // count.
            _searchItemsListActivity.Title = string.Format(_context.GetString(Resource.String.SearchItemsListTitle), _items.Count.ToString());

        }

        static int _filterfired = 0;
        static bool _filtering = false;
    }
}
