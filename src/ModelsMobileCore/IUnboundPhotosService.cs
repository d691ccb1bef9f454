/*
 * Synchronizes one package of unbound photos and returns nothing.
 */
using ModelsMobileCoreProtobuf;

namespace ModelsMobileCore
{
    public interface IUnboundPhotosService
    {
        void SyncUnboundPhotos(UnboundPhotoSyncPackage unboundPhotos);
    }
}
