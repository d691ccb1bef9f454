/*
 * Selects quick or full synchronization. Values start at 1, so a default of 0 matches no member.
 */
namespace ModelsMobileCore
{
    public enum SyncMode
    {
        Quick = 1,
        Full = 2
    }
}
