// The host's part: boots HorizonForAndroidApp on the plain Android stand-in with its launcher
// (SplashActivity), runs the looper and prints what the screen shows and what ended the run.
// The device's storage is the folder HORIZON_DEVICE_DATA, else "horizon-device" in the temp folder.
using System;
using System.IO;
using System.Linq;
using Android.Host;
using HorizonForAndroid;

namespace HorizonForAndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var device = new Device
            {
                DataFolder = Environment.GetEnvironmentVariable("HORIZON_DEVICE_DATA")
                             ?? Path.Combine(Path.GetTempPath(), "horizon-device")
            };
            Directory.CreateDirectory(device.DataFolder);
            try
            {
                device.Boot(typeof(HorizonForAndroidApp));
                device.Launch();
                device.RunUntilIdle();
            }
            catch (AppCrashedException)
            {
            }
            PrintScreen(device);
            if (device.FatalException != null)
            {
                Console.WriteLine("The run ended with: {0}: {1}", device.FatalException.GetType().FullName, device.FatalException.Message);
                return 1;
            }
            Console.WriteLine("The run ended idle.");
            return 0;
        }

        static void PrintScreen(Device device)
        {
            Console.WriteLine("Activities: {0}", string.Join(" > ", device.Activities.Select(a => a.GetType().Name)));
            Console.WriteLine("Top activity: {0} \"{1}\"", device.TopActivity?.GetType().Name, device.Title);
            foreach (var toast in device.Toasts)
                Console.WriteLine("Toast: {0}", toast);
            if (device.Alert != null)
                Console.WriteLine("Dialog: {0}: {1}", device.DialogTitle(), device.DialogMessage());
        }
    }
}
