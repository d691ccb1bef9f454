/*
 * Writes and reads the unbound-photos disk cache and exposes its file name, in the same way as the
 * inspection data cache writer.
 */
using ModelsMobileCoreProtobuf;

namespace ModelsMobileCore
{
    public interface IUnboundPhotosDataCacheWriter
    {
        void WriteToDisk(UnboundPhotoSyncPackage cache);
        UnboundPhotoSyncPackage GetFromDisk();
        string UNBOUNDPHOTOSDATACACHEFILENAME { get; }
    }
}
