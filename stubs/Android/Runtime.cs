// Part of the plain Android stand-in (Mono.Android): Android.Runtime, the bridge types of Xamarin.Android.
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0
    }

    public interface IJavaObject : IDisposable
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception e)
        {
            Exception = e;
        }

        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        /// <summary>Raised on the main thread for an exception app code did not catch there.</summary>
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>Gives the exception to the handlers; true when one of them marked it handled.</summary>
        internal static bool Raise(Exception e)
        {
            var handlers = UnhandledExceptionRaiser;
            if (handlers == null)
                return false;
            var args = new RaiseThrowableEventArgs(e);
            foreach (EventHandler<RaiseThrowableEventArgs> h in handlers.GetInvocationList())
            {
                h(null, args);
                if (args.Handled)
                    return true;
            }
            return false;
        }

        internal static void Reset()
        {
            UnhandledExceptionRaiser = null;
        }
    }

    /// <summary>The generated Resource class calls this; ids are already final in the stand-in.</summary>
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }

    public static class Extensions
    {
        /// <summary>A checked cast, as JavaCast is when the Java object already is of the asked type.</summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
        {
            if (instance == null)
                return null;
            var result = instance as TResult;
            if (result == null)
                throw new InvalidCastException(string.Format("Unable to convert instance of type '{0}' to type '{1}'.", instance.GetType().FullName, typeof(TResult).FullName));
            return result;
        }
    }
}
