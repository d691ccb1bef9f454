/*
 * Numbers seven list kinds: three locations, task, time and two costs.
 */
namespace ModelsMobileCore
{
    public enum JSONTaskTimeLocCostListTypeID
    {
        Location1 = 1,
        Location2 = 2,
        Location3 = 3,
        Task = 4,
        Time = 5,
        Cost1 = 6,
        Cost2 = 7
    }
}
