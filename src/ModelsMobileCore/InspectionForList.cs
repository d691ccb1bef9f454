using System;

namespace ModelsMobileCore
{
    /// <summary>
    /// One inspection assigned to the user, as the inspection list shows it.
    /// </summary>
    [Serializable]
    public class InspectionForList
    {
        public int InspectionID { get; set; }
        public string ReportNumber { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public DateTime StartTime { get; set; }
    }
}
