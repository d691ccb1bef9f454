/*
 * Asynchronously fetches the required items as a list of integer IDs.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ModelsMobileCore
{
    public interface IRequiredItemsService
    {
        Task<List<int>> GetAllRequiredItems();
    }
}
