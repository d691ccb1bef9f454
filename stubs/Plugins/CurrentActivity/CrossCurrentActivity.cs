// Stands for Plugin.CurrentActivity: CrossCurrentActivity.Current.Activity is the activity the app last
// reported (from its activity lifecycle callbacks); the other plug-in stand-ins start work from it.
using Android.App;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    class CurrentActivityImplementation : ICurrentActivity
    {
        public Activity Activity { get; set; }
    }
}
