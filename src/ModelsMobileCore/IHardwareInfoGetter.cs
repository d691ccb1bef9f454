/*
 * Reports the device's operating system, model and manufacturer, and stamps device info onto a
 * sync package, returning that package.
 */
using ModelsMobileCoreProtobuf;

namespace ModelsMobileCore
{
    public interface IHardwareInfoGetter
    {
        string GetOperatingSystem();
        string GetModel();
        string GetManufacturer();
        string GetAllConsolidatedInfo();
        JSONSyncPackage AssignDeviceInfoToSyncPackage(JSONSyncPackage package);
    }
}
