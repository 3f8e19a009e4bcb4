/*
 * Styles a CustomEditor with a white underline tint and, when the app language is Arabic,
 * start-aligned text. From Lollipop on, the tint uses BackgroundTintList; below that it uses a
 * colour filter on the background drawable. Property changes re-apply start gravity when the
 * language is Arabic and the editor's HorizontalTextAlignment flag is set.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Java.Lang;
using Java.Lang.Reflect;
using SelteFen.CustomControls;
using SelteFen.Droid.CustomRenderers;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using EditText = Android.Widget.EditText;


[assembly: ExportRenderer(typeof(CustomEditor), typeof(CustomEditorRenderer))]
namespace SelteFen.Droid.CustomRenderers
{
	public class CustomEditorRenderer : EditorRenderer
	{
		protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);
			var editor = (CustomEditor)sender;
			// Runs on every property change, so start gravity is restored after any change while
			// both conditions hold.
			if (Constraints.Language == "Arabic" && editor.HorizontalTextAlignment)
			{
				Control.Gravity = GravityFlags.Start;
			}
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
		{

			base.OnElementChanged(e);
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			{
				Control.BackgroundTintList = ColorStateList.ValueOf(Android.Graphics.Color.White);
			}
			else
			{
				Control.Background.SetColorFilter(Android.Graphics.Color.White, PorterDuff.Mode.SrcAtop);
			}
			if (Constraints.Language == "Arabic")
			{
				// Start is relative to layout direction, so in a right-to-left layout the text
				// sits on the right.
				Control.Gravity = GravityFlags.Start;
				Control.TextAlignment = Android.Views.TextAlignment.TextStart;
			}
		}
	}
}
