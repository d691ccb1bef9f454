/*
 * Plain data holder for one row of an item list, with its ID, display text, note, photo count,
 * selection and ownership flags, optional client Guid and a sort order value. It has no behavior.
 */
using System;
using ModelsMobileCore;

namespace ModelsMobileCore
{
	public class ItemForList
	{
	    public Int32 ID { get; set; }
	    public bool IsMyItem { get; set; }
        public String DisplayText { get; set; }
	    public Int32 PhotoCount { get; set; }
	    public String Note { get; set; }
        public Boolean Selected { get; set; }
	    public Guid? ClientID { get; set; }
        public Int32 NativeSortOrder { get; set; }
    }

}
