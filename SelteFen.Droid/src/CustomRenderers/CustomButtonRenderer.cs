/*
 * Gives a CustomButton a rounded background that switches to the theme's highlight colour while
 * pressed. Control exists only after base.OnElementChanged. After that, a SizeChanged handler
 * rebuilds both drawables on each resize, because the radius depends on the current width and
 * height. The fields _normal and _pressed hold the most recent pair.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using SelteFen.CustomControls;
using SelteFen.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomButton), typeof(CustomButtonRenderer))]
namespace SelteFen.Droid.CustomRenderers
{
    public class CustomButtonRenderer : ButtonRenderer
    {
        GradientDrawable _normal;
        GradientDrawable _pressed;
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                var button = (CustomButton)e.NewElement;

                // The handler is added each time OnElementChanged runs with a control, and a new
                // StateListDrawable is built on every size change.
                button.SizeChanged += (s, args) =>
                {
                    // The radius is the shorter side in pixels, e.g. 120x40 gives 40 units, so the
                    // short ends come out fully round.
                    var radius = Context.ToPixels(Math.Min(button.Width, button.Height));

                    // make a background
                    _normal = new GradientDrawable();
						// The fallback dark colour is used only when R, G and B are all -1, which
						// is how Xamarin.Forms reports Color.Default. Any real colour is used as
						// it is.
						if (button.BackgroundColor.R == -1) {
							if (button.BackgroundColor.G == -1) {
								if (button.BackgroundColor.B == -1) { 
									_normal.SetColor(Android.Graphics.Color.ParseColor("#ff2c2e2f"));
								}
								else {
									_normal.SetColor(button.BackgroundColor.ToAndroid());
								}
							}
							else {
								_normal.SetColor(button.BackgroundColor.ToAndroid());
							}
						}
						else {
							_normal.SetColor(button.BackgroundColor.ToAndroid());
						}
                    _normal.SetCornerRadius(radius);

                    _pressed = new GradientDrawable();
                    var attr = new int[] { Android.Resource.Attribute.ColorActivatedHighlight };
                    // Reads ColorActivatedHighlight from the current theme and falls back to gray
                    // if it is not set. Recycle releases the TypedArray once the colour has been
                    // read.
                    var a = Context.ObtainStyledAttributes(attr);
                    var pressedColor = a.GetColor(0, Android.Graphics.Color.Gray);
                    a.Recycle();
                    _pressed.SetColor(pressedColor);
                    _pressed.SetCornerRadius(radius);

                    var sld = new StateListDrawable();
                    // The pressed state must be added first. The empty state set matches every
                    // state, so if it came first it would always win.
                    sld.AddState(new[] { Android.Resource.Attribute.StatePressed }, _pressed);
                    sld.AddState(new int[] { }, _normal);

                    Control.SetBackgroundDrawable(sld);
                };
            }
        }
    }
}
