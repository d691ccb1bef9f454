/*
 * Writes the nodes-expanded package to disk and reads it back.
 */
namespace ModelsMobileCore
{
    public interface INodesExpandedDataCacheWriter
    {
        void WriteToDisk(NodesExpandedPackage cache);
        NodesExpandedPackage GetFromDisk();
    }
}
