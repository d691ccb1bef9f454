/*
 * Writes the sync package cache to disk, reads it back and exposes its file name.
 */
using ModelsMobileCoreProtobuf;

namespace ModelsMobileCore
{
    public interface IInspectionDataCacheWriter
    {
        void WriteToDisk(JSONSyncPackage cache);
        JSONSyncPackage GetFromDisk();
        string INSPECTIONDATACACHEFILENAME { get; }
    }
}
