/*
 * Gives every NavigationPage a white toolbar and mirrors parts of it for Arabic. It reads the base
 * renderer's private _toolbar field by reflection after base.OnElementChanged.
 */
using Android.Graphics;
using SelteFen.Droid.CustomRenderers;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(NavigationPage), typeof(CustomNavigationPageRenderer))]

namespace SelteFen.Droid.CustomRenderers
{
    internal class CustomNavigationPageRenderer : NavigationPageRenderer
    {
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);

            // If no field named _toolbar exists, GetField returns null and this line throws.
            var _toolbar = (AndroidX.AppCompat.Widget.Toolbar)typeof(NavigationPageRenderer)
                    .GetField("_toolbar", System.Reflection.BindingFlags.NonPublic |
                    System.Reflection.BindingFlags.Instance)
                    .GetValue(this);
            
            _toolbar.SetBackgroundColor(Android.Graphics.Color.White);

           
            // The whole toolbar is mirrored only when LoginRotateFlag is also set. If that is the
            // case, the first child is flipped again below, so that child reads normally but sits
            // at the mirrored side.
            if (Constraints.LoginRotateFlag&& Constraints.Language == "Arabic")
            {
                _toolbar.RotationY = 180;
            }
            if (Constraints.Language == "Arabic")
            {
                // Flips the toolbar's first child for Arabic whether or not the toolbar itself was
                // rotated.
                var primaryBar = _toolbar.GetChildAt(0);
                primaryBar.RotationY = 180;
            }
        }
    }
}
