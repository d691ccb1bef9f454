/*
 * Fetches node and drop-down item hit lists as integer IDs, and logs a single view through a void
 * call the caller cannot await. It also exposes basic-auth credentials.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ModelsMobileCore
{
    public interface ILearnerHitLoggingService
    {
        Task<List<int>> GetAllNodeDDItemHits();
        Task<List<int>> GetAllNodeHits();

        string UsernameForBasicAuth { get; set; }
        string PasswordForBasicAuth { get; set; }

        void FireAndForgetLogView(int id, LearnerHitLog.LearnerHitLogType type);
    }
}
