// Part of the plain Android stand-in (Mono.Android): the Java.Lang, Java.IO and Java.Util types the app calls.
// Java.Lang.Object is the base of every Android peer here; it holds no native handle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject, IDisposable
    {
        public Object()
        {
        }

        /// <summary>
        /// The transfer argument is ignored and the handle is only stored; in Mono.Android this
        /// constructor also takes over the JNI reference as transfer says.
        /// </summary>
        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; private set; }

        /// <summary>The Java class of this object (the .NET type it stands for).</summary>
        public Class Class { get { return Class.FromType(GetType()); } }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases nothing in this stub, since no native reference is held; in Mono.Android
        /// disposing frees the object's JNI reference.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Gives a Boxed wrapper here, where Mono.Android gives a Java.Lang.Integer.
        /// </summary>
        public static implicit operator Object(int value) { return new Boxed(value); }

        /// <summary>Wraps any .NET value as a Java object (what an adapter of T hands out as an item).</summary>
        internal static Object Wrap(object value)
        {
            if (value == null)
                return null;
            var o = value as Object;
            if (o != null)
                return o;
            var s = value as string;
            if (s != null)
                return new String(s);
            return new Boxed(value);
        }

        internal sealed class Boxed : Object
        {
            public Boxed(object value) { Value = value; }
            public readonly object Value;
            public override string ToString() { return Convert.ToString(Value, CultureInfo.InvariantCulture); }
            public override bool Equals(object obj) { var b = obj as Boxed; return b != null && Equals(Value, b.Value); }
            public override int GetHashCode() { return Value.GetHashCode(); }
        }
    }

    public sealed class Class : Object
    {
        Class(Type type) { Type = type; }

        internal Type Type { get; private set; }

        public static Class FromType(Type type) { return new Class(type); }

        public string Name { get { return JavaName(Type); } }

        /// <summary>The Java-style name of a .NET type: lower-case namespace, then the type name.</summary>
        internal static string JavaName(Type type)
        {
            return string.IsNullOrEmpty(type.Namespace) ? type.Name : type.Namespace.ToLowerInvariant() + "." + type.Name;
        }

        public override string ToString() { return "class " + Name; }
        public override bool Equals(object obj) { var c = obj as Class; return c != null && c.Type == Type; }
        public override int GetHashCode() { return Type.GetHashCode(); }
    }

    public interface ICharSequence : IJavaObject, IEnumerable<char>
    {
        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string _value;

        public String(string value) { _value = value ?? string.Empty; }

        public IEnumerator<char> GetEnumerator() { return _value.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public override string ToString() { return _value; }
        public override bool Equals(object obj) { var s = obj as String; return s != null && s._value == _value; }
        public override int GetHashCode() { return _value.GetHashCode(); }
    }

    public class Throwable : System.Exception, IJavaObject
    {
        public Throwable(string message) : base(message) { }
        public void Dispose() { }
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public interface ISerializable : IJavaObject
    {
    }

    /// <summary>A path on the device (a real path under the device's data folder).</summary>
    public class File : Java.Lang.Object, ISerializable
    {
        readonly string _path;

        public File(string pathname)
        {
            _path = pathname;
        }

        public string AbsolutePath { get { return System.IO.Path.GetFullPath(_path); } }

        public override string ToString() { return _path; }
        public override bool Equals(object obj) { var f = obj as File; return f != null && f._path == _path; }
        public override int GetHashCode() { return _path.GetHashCode(); }
    }
}

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object, Java.IO.ISerializable
    {
        readonly CultureInfo _culture;

        Locale(CultureInfo culture) { _culture = culture; }

        /// <summary>The host's current culture.</summary>
        public static Locale Default { get { return new Locale(CultureInfo.CurrentCulture); } }

        public string Language { get { return _culture.TwoLetterISOLanguageName; } }
        /// <summary>
        /// Takes everything after the culture name's first dash, so zh-Hans-CN gives Hans-CN; in
        /// Java the country is the region code alone, CN.
        /// </summary>
        public string Country { get { return _culture.Name.Contains("-") ? _culture.Name.Substring(_culture.Name.IndexOf('-') + 1) : string.Empty; } }

        public override string ToString() { return Country.Length == 0 ? Language : Language + "_" + Country; }
    }
}
