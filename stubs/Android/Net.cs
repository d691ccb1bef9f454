// Part of the plain Android stand-in (Mono.Android): Android.Net -- Uri, and connectivity answering the device's
// NetworkConnected setting (no active network when it is off).
using System;
using Android.Host;

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        public static Uri Parse(string uriString)
        {
            return new StringUri(uriString);
        }

        public static Uri FromFile(Java.IO.File file)
        {
            return new StringUri("file://" + file.AbsolutePath);
        }

        public abstract string Scheme { get; }
        public abstract string Path { get; }
        public abstract string Host { get; }

        sealed class StringUri : Uri
        {
            readonly string _value;

            public StringUri(string value)
            {
                _value = value;
            }

            System.Uri Parsed { get { System.Uri u; return System.Uri.TryCreate(_value, UriKind.Absolute, out u) ? u : null; } }

            public override string Scheme { get { int i = _value.IndexOf(':'); return i > 0 ? _value.Substring(0, i) : null; } }
            public override string Path { get { var u = Parsed; return u == null ? _value : u.AbsolutePath; } }
            public override string Host { get { var u = Parsed; return u == null ? null : u.Host; } }
            public override string ToString() { return _value; }
            public override bool Equals(object obj) { var o = obj as StringUri; return o != null && o._value == _value; }
            public override int GetHashCode() { return _value.GetHashCode(); }
        }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo()
        {
        }

        /// <summary>
        /// Always true in this stub; in Android a NetworkInfo reports whether its network is
        /// actually connected.
        /// </summary>
        public bool IsConnected { get { return true; } }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        internal ConnectivityManager()
        {
        }

        /// <summary>A connected Wi-Fi network when the device setting says connected, else null.</summary>
        public NetworkInfo ActiveNetworkInfo { get { return Device.Require().NetworkConnected ? new NetworkInfo() : null; } }
    }
}
