/*
 * Declares the message types sent through the TinyMessenger hub. Each type wraps one payload in
 * GenericTinyMessage, built from the sender and the content, and subscribers choose which messages
 * to receive by type.
 */
using ModelsMobileCoreProtobuf;
using TinyMessenger;

namespace ModelsMobileCore
{
    public class JSONUserAttributeMessage : GenericTinyMessage<JSONUserAttributes>
    {
        public JSONUserAttributeMessage(object sender, JSONUserAttributes content) : base(sender, content) { }
    }

    /// <summary>
    /// CategoryLogic publishes this after each category download; when the download fails, the
    /// package is empty.
    /// </summary>
    public class JSONSyncCategoryMessage : GenericTinyMessage<JSONCategoryPackage>
    {
        public JSONSyncCategoryMessage(object sender, JSONCategoryPackage content) : base(sender, content) { }
    }

    /// <summary>
    /// JSONSyncPackageService publishes this with the server's answer package, which can be null.
    /// </summary>
    public class JSONSyncPackageMessage : GenericTinyMessage<JSONSyncPackage>
    {
        public JSONSyncPackageMessage(object sender, JSONSyncPackage content) : base(sender, content) { }
    }

    /// <summary>
    /// Carries the reason the sync failed.
    /// </summary>
    public class SyncUploadFailedMessage : GenericTinyMessage<string>
    {
        public SyncUploadFailedMessage(object sender, string content) : base(sender, content) { }
    }

    public class JSONTemplateListMessage : GenericTinyMessage<JSONTemplatePackage>
    {
        public JSONTemplateListMessage(object sender, JSONTemplatePackage content) : base(sender, content) { }
    }
}
