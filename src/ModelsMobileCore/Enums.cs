/*
 * Holds the Classification enum, whose only member is Photos, with value 3.
 */
namespace ModelsMobileCore
{
    public class Enums
    {
        public enum Classification
        {
            Photos = 3
        }
    }
}
