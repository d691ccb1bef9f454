/*
 * Requests a user's autocomplete notes; the call returns void, so it gives the caller no result.
 */
using System;

namespace ModelsMobileCore
{
    public interface IAutoCompleteUserNotesService
    {
        void GetAutoCompleteUserNotesForUser(Guid userID);
    }
}
