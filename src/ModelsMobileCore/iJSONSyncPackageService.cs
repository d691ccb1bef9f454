/*
 * Asynchronously syncs a package to the remote server in quick or full mode.
 */
using System.Threading.Tasks;
using ModelsMobileCoreProtobuf;

namespace ModelsMobileCore
{
    public interface IJSONSyncPackageService
    {
        Task SyncToRemoteServer(JSONSyncPackage package, SyncMode syncMode);
    }
}
