/*
 * Writes the inspections-for-list package to disk and reads it back.
 */
namespace ModelsMobileCore
{
    public interface IInspectionsForListCacheWriter
    {
        void WriteToDisk(InspectionsForListPackage inspectionsForListPackage);
        InspectionsForListPackage GetFromDisk();
    }
}
