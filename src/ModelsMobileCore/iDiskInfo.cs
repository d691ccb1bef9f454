/*
 * Reports free disk space in kilobytes, as a long.
 */
namespace ModelsMobileCore
{
    public interface IDiskInfo
    {
        long GetFreeDiskSpaceInKiloBytes();
    }
}
