/*
 * Lists education photos and downloads one photo's bytes by ID. It also exposes username and
 * password properties for basic authentication.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ModelsMobileCore
{
    public interface IEduPhotoService
    {
        Task<List<EduPhoto>> GetAllEduPhotos();
        Task<byte[]> DownloadPhoto(int eduPhotoID);

        string UsernameForBasicAuth { get; set; }
        string PasswordForBasicAuth { get; set; }
    }
}
