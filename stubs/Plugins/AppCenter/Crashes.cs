// Stands for Microsoft.AppCenter.Crashes: the crash-reporting service the app names in AppCenter.Start.
// The app calls nothing on it, so it is only the service's marker type.
namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
    }
}
