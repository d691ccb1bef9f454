/*
 * Declares an empty type with no members, so it carries no data.
 */
namespace ModelsMobileCore
{
    public class AutoCompleteUserNotesPackage
    {
    }
}
