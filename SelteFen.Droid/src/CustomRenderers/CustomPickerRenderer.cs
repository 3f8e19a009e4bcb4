/*
 * Restyles a CustomPicker's native control on every property change. It sets the EV_Stepper_Box
 * background, centres the text horizontally, and uses a text size of 10 on phones or 18 on any
 * other idiom.
 */
using SelteFen.CustomControls;
using SelteFen.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomPicker), typeof(CustomPickerRenderer))]
namespace SelteFen.Droid.CustomRenderers
{
    public class CustomPickerRenderer : PickerRenderer
    {
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control != null)
            {
                Control.Background = Resources.GetDrawable(Resource.Drawable.EV_Stepper_Box);
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    // Setting TextSize uses scaled pixels, so the size also follows the user's
                    // font scale.
                    Control.TextSize = 10f;
                }
                else
                {
                    Control.TextSize = 18f;
                }
                Control.Gravity = Android.Views.GravityFlags.CenterHorizontal;
            }
        }
    }
}
