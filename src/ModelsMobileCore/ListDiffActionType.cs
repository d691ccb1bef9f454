/*
 * Kind of change in a list difference: update, add or remove.
 */
namespace ModelsMobileCore
{
    public enum ListDiffActionType
    {
        Update = 0,
        Add = 1,
        Remove = 2
    }
}
