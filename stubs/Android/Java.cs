// Stand-in for Android (Mono.Android): Java.Lang, Java.IO and Android.Runtime types, used to run the app on this machine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed partial class GeneratedEnumAttribute : Attribute { }

}

namespace Java.Lang
{
    /// <summary>Base of every Java-side object. Dispose only marks the object; it stays usable.</summary>
    public partial class Object : Android.Runtime.IJavaObject
    {
        bool disposed;

        public Object() { }
        /// <summary>
        /// This stub ignores the handle and the ownership and wraps nothing, where Mono.Android
        /// binds the new object to the given JNI reference.
        /// </summary>
        protected Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

        /// <summary>
        /// This is always 1 here while the object is undisposed, not a real JNI reference as in
        /// Mono.Android; it is zero after Dispose in both.
        /// </summary>
        public IntPtr Handle => disposed ? IntPtr.Zero : new IntPtr(1);
        internal bool IsDisposed => disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { disposed = true; }

        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static explicit operator int(Object value)
        {
            if (value is Integer i) return i.IntValue();
            throw new InvalidCastException("Java object is not a java.lang.Integer: " + value);
        }

        public static explicit operator string(Object value) => value?.ToString();
    }

    public partial interface ICharSequence : Android.Runtime.IJavaObject, IEnumerable<char>
    {
        char CharAt(int index);
        int Length();
        ICharSequence SubSequenceFormatted(int start, int end);
        string ToString();
    }

    public sealed partial class String : Object, ICharSequence
    {
        readonly string value;
        public String(string value) { this.value = value ?? string.Empty; }
        public char CharAt(int index) => value[index];
        public int Length() => value.Length;
        public ICharSequence SubSequenceFormatted(int start, int end) => new String(value.Substring(start, end - start));
        public override string ToString() => value;
        public override bool Equals(object obj) => obj is String s && s.value == value;
        public override int GetHashCode() => value.GetHashCode();
        public IEnumerator<char> GetEnumerator() => value.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => value.GetEnumerator();
    }

    public sealed partial class Integer : Object
    {
        readonly int value;
        public Integer(int value) { this.value = value; }
        public int IntValue() => value;
        public override string ToString() => value.ToString();
        public override bool Equals(object obj) => obj is Integer i && i.value == value;
        public override int GetHashCode() => value;
    }

    /// <summary>Holds a .NET value handed to Java (e.g. an adapter item).</summary>
    internal sealed class ValueHolder : Object
    {
        public readonly object Value;
        public ValueHolder(object value) { Value = value; }
        public override string ToString() => Value?.ToString() ?? "null";
        public override bool Equals(object obj) => obj is ValueHolder h && Equals(h.Value, Value);
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
    }

    public sealed partial class Character : Object
    {
        public static bool IsLetterOrDigit(char ch) => char.IsLetterOrDigit(ch);
        public static bool IsDigit(char ch) => char.IsDigit(ch);
        public static string ToString(char ch) => ch.ToString();
    }

    public partial class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }
    public partial class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }
    public partial class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }
    public partial class NullPointerException : RuntimeException
    {
        public NullPointerException() { }
        public NullPointerException(string message) : base(message) { }
    }
    public partial class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message) { }
    }
    public partial class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public partial class File : Java.Lang.Object
    {
        readonly string path;
        public File(string pathname) { path = pathname ?? throw new Java.Lang.NullPointerException(); }
        /// <summary>
        /// Path.Combine throws on a null parent and keeps only the child when the child is
        /// absolute, while java.io.File treats a null parent as absent and resolves even an
        /// absolute child against the parent.
        /// </summary>
        public File(string parent, string child) { path = System.IO.Path.Combine(parent, child); }
        public File(File parent, string child) : this(parent.path, child) { }

        public string Path => path;
        /// <summary>
        /// GetFullPath also removes . and .. segments, which Java's getAbsolutePath keeps.
        /// </summary>
        public string AbsolutePath => System.IO.Path.GetFullPath(path);
        public string Name => System.IO.Path.GetFileName(path);
        public bool Exists() => System.IO.File.Exists(path) || System.IO.Directory.Exists(path);

        public bool Delete()
        {
            if (System.IO.File.Exists(path)) { System.IO.File.Delete(path); return true; }
            if (System.IO.Directory.Exists(path) && System.IO.Directory.GetFileSystemEntries(path).Length == 0) { System.IO.Directory.Delete(path); return true; }
            return false;
        }

        public override string ToString() => path;
        public override bool Equals(object obj) => obj is File f && f.path == path;
        public override int GetHashCode() => path.GetHashCode();
    }
}
