/*
 * Declares an empty class with no fields, properties or methods, so an instance carries no data.
 */
namespace ModelsMobileCore
{
    public class UserInfo
    {
    }
}
