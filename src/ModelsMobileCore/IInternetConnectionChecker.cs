/*
 * Asynchronously reports whether an internet connection is available.
 */
using System.Threading.Tasks;

namespace ModelsMobileCore
{
    public interface IInternetConnectionChecker
    {
        Task<bool> InternetConnectionExists();
    }
}
