namespace ModelsMobileCore
{
    /// <summary>
    /// A row of the learner's node list: a category heading or one of its nodes with its progress.
    /// </summary>
    public class LearnerNodeListItem
    {
        public int CategoryID { get; set; }
        public int NodeID { get; set; }
        public string DisplayText { get; set; }
        public bool IsCategory { get; set; }
        public int ProgressPctDone { get; set; }
    }
}
