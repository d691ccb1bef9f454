// Stands for Microsoft.AppCenter.Analytics: TrackEvent records the event and its properties in memory,
// once AppCenter.Start has turned Analytics on (before that, events are dropped, as the SDK does).
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        static readonly List<TrackedEvent> _events = new List<TrackedEvent>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (!AppCenter.IsStarted(typeof(Analytics)))
                return;
            var copy = properties == null ? new Dictionary<string, string>() : new Dictionary<string, string>(properties);
            lock (_events)
                _events.Add(new TrackedEvent(name, copy));
        }

        /// <summary>The events recorded so far, oldest first.</summary>
        public static IReadOnlyList<TrackedEvent> TrackedEvents
        {
            get { lock (_events) return _events.ToArray(); }
        }
    }

    public class TrackedEvent
    {
        public TrackedEvent(string name, IReadOnlyDictionary<string, string> properties)
        {
            Name = name;
            Properties = properties;
        }

        public string Name { get; private set; }
        public IReadOnlyDictionary<string, string> Properties { get; private set; }
    }
}
