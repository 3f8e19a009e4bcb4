/*
 * Replaces a CustomEntrySearchBar's native background with the search_edittext drawable.
 */
using Java.Lang;
using Java.Lang.Reflect;
using SelteFen.CustomControls;
using SelteFen.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using EditText = Android.Widget.EditText;

[assembly: ExportRenderer(typeof(CustomEntrySearchBar), typeof(CustomEntrySearchBarRenderer))]
namespace SelteFen.Droid.CustomRenderers
{
    public class CustomEntrySearchBarRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Control is only set after base.OnElementChanged has created the native view, and it
            // can be null otherwise.
            if (Control != null)
            {
                Control.Background = Resources.GetDrawable(Resource.Drawable.search_edittext);
            }
        }
    }
}
