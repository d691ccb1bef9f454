// Part of the plain Android stand-in (Mono.Android): small namespaces -- Android.Database (the adapters' observer),
// and Android.Hardware / Android.Provider, which the app names in its using lines only.
namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged()
        {
        }
    }
}

namespace Android.Hardware
{
    // Named by an alias in the app's using lines; the app uses the camera through Plugin.Media.
    public class Camera : Java.Lang.Object
    {
    }
}

namespace Android.Provider
{
    // Named in the app's using lines only.
    public sealed class MediaStore : Java.Lang.Object
    {
    }
}
