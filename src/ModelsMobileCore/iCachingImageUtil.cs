/*
 * Caches image bytes by string ID, with asynchronous save and clear and synchronous check and
 * load.
 */
using System.Threading.Tasks;

namespace ModelsMobileCore
{
    public interface iCachingImageUtil
    {
        Task<bool> SaveToCache(byte[] data, string id);

        bool EduPhotoIsCached(string id);

        byte[] LoadFromCache(string id);

        Task DeleteEntireCache();
    }
}
