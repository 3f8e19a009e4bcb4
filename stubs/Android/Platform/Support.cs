// Stand-in for Android.Support.V7.App.AppCompatActivity (Xamarin.Android.Support.v7.AppCompat).
namespace Android.Support.V7.App
{
    public partial class AppCompatActivity : Android.App.Activity
    {
    }
}
