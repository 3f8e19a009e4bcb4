/*
 * Gives every ViewCell in the app the listSelectorColor drawable as its row background, because
 * the renderer is exported for the base ViewCell type itself.
 */
using SelteFen.Droid.CustomRenderers;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using SelteFen.Droid;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.ViewCell), typeof(ViewCellItemSelectedCustomRenderer))]
namespace SelteFen.Droid.CustomRenderers
{
    class ViewCellItemSelectedCustomRenderer : Xamarin.Forms.Platform.Android.ViewCellRenderer
    {
        protected override Android.Views.View GetCellCore(Xamarin.Forms.Cell item, Android.Views.View convertView, Android.Views.ViewGroup parent, Android.Content.Context context)
        {
            Android.Views.View cell = base.GetCellCore(item, convertView, parent, context);
            // Set after the base builds or reuses the view, so it replaces whatever background the
            // base applied.
            cell.SetBackgroundResource(Resource.Drawable.listSelectorColor); 

            return cell;
        }
    }
}
