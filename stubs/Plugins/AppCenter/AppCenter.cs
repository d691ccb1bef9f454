// Stands for Microsoft.AppCenter (the SDK's entry point): Start records the services it turns on;
// nothing is sent anywhere and nothing is printed.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static readonly object _lock = new object();
        static readonly List<Type> _startedServices = new List<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
            lock (_lock)
            {
                foreach (var service in services)
                {
                    if (!_startedServices.Contains(service))
                        _startedServices.Add(service);
                }
            }
        }

        internal static bool IsStarted(Type service)
        {
            lock (_lock) return _startedServices.Contains(service);
        }
    }
}
