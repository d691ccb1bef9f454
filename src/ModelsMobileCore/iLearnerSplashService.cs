/*
 * Downloads the learner splash photo's bytes, with a flag choosing the portrait version, and
 * exposes basic-auth credentials.
 */
using System.Threading.Tasks;

namespace ModelsMobileCore
{
    public interface ILearnerSplashService
    {
        Task<byte[]> DownloadSplashPhoto(bool isPortrait);

        string UsernameForBasicAuth { get; set; }
        string PasswordForBasicAuth { get; set; }
    }
}
