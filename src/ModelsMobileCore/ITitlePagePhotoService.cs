/*
 * Asynchronously sets photo bytes as an inspection's title-page photo and returns a boolean.
 */
using System.Threading.Tasks;

namespace ModelsMobileCore
{
    public interface ITitlePagePhotoService
    {
        Task<bool> SetTitlePagePhoto(byte[] photo, int inspectionID);
    }
}
