/*
 * Requests all categories for a user; the call returns void, not a task.
 */
using System;

namespace ModelsMobileCore
{
    public interface ICategoryGetter
    {
        void GetAllCategoriesForUserIDAsync(Guid userID);
    }
}
