using System;

namespace ModelsMobileCore
{
    /// <summary>
    /// Serializable dropdown entry listed under a node.
    /// </summary>
    [Serializable]
	public class JSONNodeDropDownItem
	{
		public int PK_NodeDropDownItemID { get; set; }
		public string DisplayText{ get; set; }
		public int SortOrder { get; set; }
        public string Keywords { get; set; } //for autocompletion
        public string DefaultTask { get; set; } //for autocompletion
        /// <summary>
        /// Time and cost defaults are held as text, not numbers.
        /// </summary>
        public string DefaultTime { get; set; } //for autocompletion
        public string DefaultCost { get; set; } //for autocompletion
        public string DefaultLocation { get; set; } //for autocompletion
        public bool DefaultIsInBottomLine { get; set; } //for autocompletion
        public string DefaultNotes { get; set; } //for autocompletion
    }
}
