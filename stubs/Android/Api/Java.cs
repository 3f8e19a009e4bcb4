// Stand-in for Java.Lang.Object.Handle, Java.Util.Locale and the Java.Lang.Reflect namespace (Mono.Android).
using System;
using System.Threading;
using Android.StandIn;

namespace Java.Lang
{
    public partial class Object
    {
        static long lastHandle;
        IntPtr handle;

        public IntPtr Handle => handle != IntPtr.Zero ? handle : (handle = new IntPtr(Interlocked.Increment(ref lastHandle)));
    }
}

namespace Java.Lang.Reflect
{
    // Named only by the head's using lines.
    public partial class Field : Object
    {
    }
}

namespace Java.Util
{
    public partial class Locale : Lang.Object
    {
        readonly string name;

        Locale(string name)
        {
            this.name = name;
        }

        public static Locale Default => new Locale(Phone.Locale);

        public override string ToString() => name;
    }
}
