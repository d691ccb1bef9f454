// Part of the plain Android stand-in (Mono.Android): the Java.Lang, Java.IO and Java.Util types the app calls.
// Java.Lang.Object is the base of every Android peer here; it holds no native handle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject, IDisposable
    {
        public Object()
        {
        }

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

        protected virtual void Dispose(bool disposing)
        {
        }

        public static implicit operator Object(int value) { return new Boxed(value); }
        public static implicit operator Object(long value) { return new Boxed(value); }
        public static implicit operator Object(bool value) { return new Boxed(value); }
        public static implicit operator Object(double value) { return new Boxed(value); }
        public static implicit operator Object(float value) { return new Boxed(value); }
        public static implicit operator Object(string value) { return value == null ? null : new String(value); }

        public static explicit operator int(Object value) { return Convert.ToInt32(((Boxed)value).Value); }
        public static explicit operator long(Object value) { return Convert.ToInt64(((Boxed)value).Value); }
        public static explicit operator bool(Object value) { return (bool)((Boxed)value).Value; }
        public static explicit operator string(Object value) { return value == null ? null : value.ToString(); }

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
        public string SimpleName { get { return Type.Name; } }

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
        int Length();
        char CharAt(int index);
        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string _value;

        public String(string value) { _value = value ?? string.Empty; }

        public int Length() { return _value.Length; }
        public char CharAt(int index) { return _value[index]; }
        public IEnumerator<char> GetEnumerator() { return _value.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public override string ToString() { return _value; }
        public override bool Equals(object obj) { var s = obj as String; return s != null && s._value == _value; }
        public override int GetHashCode() { return _value.GetHashCode(); }
    }

    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        readonly Action _action;
        public Runnable(Action handler) { _action = handler; }
        public void Run() { _action(); }
    }

    public class Throwable : System.Exception, IJavaObject
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception innerException) : base(message, innerException) { }
        public IntPtr Handle { get { return IntPtr.Zero; } }
        public void Dispose() { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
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

        public File(File parent, string child)
        {
            _path = parent == null ? child : System.IO.Path.Combine(parent._path, child);
        }

        public File(string parent, string child)
        {
            _path = parent == null ? child : System.IO.Path.Combine(parent, child);
        }

        public string Path { get { return _path; } }
        public string AbsolutePath { get { return System.IO.Path.GetFullPath(_path); } }
        public string CanonicalPath { get { return AbsolutePath; } }
        public string Name { get { return System.IO.Path.GetFileName(_path.TrimEnd('/')); } }
        public string Parent { get { return System.IO.Path.GetDirectoryName(AbsolutePath.TrimEnd('/')); } }
        public File ParentFile { get { var p = Parent; return p == null ? null : new File(p); } }
        public bool IsDirectory { get { return Directory.Exists(_path); } }
        public bool IsFile { get { return System.IO.File.Exists(_path); } }

        public bool Exists() { return System.IO.File.Exists(_path) || Directory.Exists(_path); }

        public long Length() { return System.IO.File.Exists(_path) ? new FileInfo(_path).Length : 0; }

        public bool Mkdir()
        {
            if (Exists() || !Directory.Exists(Parent))
                return false;
            Directory.CreateDirectory(_path);
            return true;
        }

        public bool Mkdirs()
        {
            if (Exists())
                return false;
            Directory.CreateDirectory(_path);
            return true;
        }

        public bool Delete()
        {
            if (System.IO.File.Exists(_path)) { System.IO.File.Delete(_path); return true; }
            if (Directory.Exists(_path) && !Directory.EnumerateFileSystemEntries(_path).Any()) { Directory.Delete(_path); return true; }
            return false;
        }

        public File[] ListFiles()
        {
            if (!Directory.Exists(_path))
                return null;
            return Directory.EnumerateFileSystemEntries(_path).Select(p => new File(p)).ToArray();
        }

        public string[] List()
        {
            if (!Directory.Exists(_path))
                return null;
            return Directory.EnumerateFileSystemEntries(_path).Select(System.IO.Path.GetFileName).ToArray();
        }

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
        public string Country { get { return _culture.Name.Contains("-") ? _culture.Name.Substring(_culture.Name.IndexOf('-') + 1) : string.Empty; } }

        public override string ToString() { return Country.Length == 0 ? Language : Language + "_" + Country; }
    }
}
