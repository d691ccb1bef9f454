using System;
using System.Collections.Generic;

namespace ModelsMobileCore
{
    /// <summary>
    /// The inspection list as kept in the disk cache.
    /// </summary>
    [Serializable]
    public class InspectionsForListPackage
    {
        public List<InspectionForList> InspectionsForList { get; set; }
    }
}
