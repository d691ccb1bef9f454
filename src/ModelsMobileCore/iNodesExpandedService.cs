/*
 * Requests a user's expanded-node data; the call returns void.
 */
using System;

namespace ModelsMobileCore
{
    public interface INodesExpandedService
    {
        void GetNodesExpandedForUser(Guid userID);
    }
}
