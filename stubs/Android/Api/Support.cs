// Stand-in for the support-library and AndroidX types the head names: the app-compat Toolbar and the namespaces its using lines name.
using Android.Content;
using Android.Views;

namespace AndroidX.AppCompat.Widget
{
    public partial class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }
    }
}

// Named only by the head's using lines.
namespace Android.Support.Design.Widget
{
    public partial class Snackbar : Java.Lang.Object
    {
    }
}

namespace Android.Support.V4.App
{
    public partial class ActivityCompat : Java.Lang.Object
    {
    }
}

namespace Android.Support.V4.Content
{
    public partial class ContextCompat : Java.Lang.Object
    {
    }
}

namespace Android.Support.V4.Widget
{
    public partial class TextViewCompat : Java.Lang.Object
    {
    }
}
