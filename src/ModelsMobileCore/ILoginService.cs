/*
 * Asynchronously checks a username and password against the remote login service.
 */
using System.Threading.Tasks;

namespace ModelsMobileCore
{
    public interface ILoginService
    {

        Task<HorizonLoginResult> LoginRemoteAsync(string username, string password);

    }
}
