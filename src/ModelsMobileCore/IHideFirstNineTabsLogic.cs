/*
 * Works out, from app state, whether the current inspection hides its first nine tabs.
 */
namespace ModelsMobileCore
{
    public interface IHideFirstNineTabsLogic
    {
        bool GetHideFirstNineTabsStatusForCurrentInspection(iHorizonMobileApp app);
    }
}
