/*
 * Separate learner and Horizon logins, each taking a username and password and asynchronously
 * yielding user info.
 */
using System.Threading.Tasks;

namespace ModelsMobileCore
{
    public interface IUserInfoService
    {
        Task<UserInfo> LoginLearnerUser(string username, string password);
        Task<UserInfo> LoginHorizonUser(string username, string password);
    }
}
