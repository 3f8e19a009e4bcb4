/*
 * Gives a CustomEntry a custom cursor drawable and a transparent background, which removes the
 * default underline.
 */
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Java.Lang;
using Java.Lang.Reflect;
using SelteFen.CustomControls;
using SelteFen.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(CustomEntryRenderer))]
namespace SelteFen.Droid.CustomRenderers
{
	public class CustomEntryRenderer : EntryRenderer
	{
		protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
		{
			base.OnElementChanged(e);

			if (Control != null)
			{
				// Android 10 hides TextView's private mCursorDrawableRes field and takes the
				// cursor drawable through SetTextCursorDrawable instead.
				if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
				{
					Control.SetTextCursorDrawable(Resource.Drawable.customCursor);
				}
				else
				{
					// Below Android 10, writes the drawable's resource id straight into TextView's
					// int field through JNI. "I" is the JNI signature for int.
					var nativeClass = JNIEnv.FindClass(typeof(Android.Widget.TextView));
					var setFieldId = JNIEnv.GetFieldID(nativeClass, "mCursorDrawableRes", "I");
					JNIEnv.SetField(Control.Handle, setFieldId, Resource.Drawable.customCursor);
				}

                // Applied on every Android version, after the cursor has been set.
                Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
			}
		}
	}
}
