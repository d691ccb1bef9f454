/*
 * Asynchronously fetches a user's inspections in list form.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ModelsMobileCore
{
    public interface IHorizonMobileInspectionListService
    {
        Task<List<InspectionForList>> GetAllInspectionsForList(Guid userID);
    }
}
