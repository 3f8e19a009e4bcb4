// Stand-in for Android.Runtime (Mono.Android: GeneratedEnum, JNIEnv, ResourceIdManager) and the framework ids of Android.Resource.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed partial class GeneratedEnumAttribute : Attribute
    {
    }

    // Java classes and fields are numbered as they are asked for; field values set are kept per object.
    public static partial class JNIEnv
    {
        static readonly List<Type> classes = new List<Type>();
        static readonly List<string> fields = new List<string>();
        static readonly Dictionary<KeyValuePair<IntPtr, IntPtr>, int> values = new Dictionary<KeyValuePair<IntPtr, IntPtr>, int>();

        public static IntPtr FindClass(Type type)
        {
            if (!classes.Contains(type))
                classes.Add(type);
            return new IntPtr(classes.IndexOf(type) + 1);
        }

        public static IntPtr GetFieldID(IntPtr jclass, string name, string sig)
        {
            var field = jclass + " " + name + " " + sig;
            if (!fields.Contains(field))
                fields.Add(field);
            return new IntPtr(fields.IndexOf(field) + 1);
        }

        public static void SetField(IntPtr jobject, IntPtr jfieldID, int val)
        {
            values[new KeyValuePair<IntPtr, IntPtr>(jobject, jfieldID)] = val;
        }
    }

    public static partial class ResourceIdManager
    {
        // The ids in Resource.Designer.cs are final here: nothing to update.
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android
{
    public partial class Resource
    {
        public partial class Attribute
        {
            public const int StateEnabled = 16842910;
            public const int StateChecked = 16842912;
            public const int StatePressed = 16842919;
            public const int ColorActivatedHighlight = 16843664;
        }
    }
}
