/*
 * Serializable record for one node: its id, display text, sort position and required flag, plus
 * its drop-down items and custom notes.
 */
using System;
using System.Collections.Generic;

namespace ModelsMobileCore
{
    [Serializable]
	public class JSONNode
	{
		public int PK_NodeID { get; set; }
		public string DisplayText{ get; set; }
		public int SortOrder { get; set; }
		public bool IsRequired { get; set; }

        public List<JSONNodeDropDownItem> NodeDropDownItems { get; set; }
        public List<JSONCustomNote> CustomNotes { get; set; }
    }
}
