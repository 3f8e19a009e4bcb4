/*
 * Draws a CustomFrame's background as one GradientDrawable with its fill colour, a border stroke
 * and rounded corners chosen by BorderType. The drawable is built only when there is a new
 * element, and it is set before base.OnElementChanged runs.
 */
using Android.Graphics.Drawables;
using SelteFen.CustomControls;
using SelteFen.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomFrame), typeof(CustomFrameRenderer))]
namespace SelteFen.Droid.CustomRenderers
{
    public class CustomFrameRenderer : VisualElementRenderer<CustomFrame>
    {
        GradientDrawable _normal;
        protected override void OnElementChanged(ElementChangedEventArgs<CustomFrame> e)
        {
            var frame = e.NewElement;


            if (frame != null)
            {
                _normal = new GradientDrawable();
                _normal.SetColor(frame.BackgroundColor.ToAndroid());
                // BorderWidth is passed straight through as the stroke width in pixels, with no
                // conversion from device units.
                _normal.SetStroke(frame.BorderWidth, frame.OutlineColor.ToAndroid());

                // SetCornerRadii takes eight values: an x and y radius for each corner in the
                // order top-left, top-right, bottom-right, bottom-left. So Top rounds the first
                // two pairs and Bottom rounds the last two.
                switch (frame.BorderType)
                {
                    case BorderType.All:
                        _normal.SetCornerRadius((float)frame.BorderRadius);
                        break;
                    case BorderType.Top:
                        _normal.SetCornerRadii(new[] {
                            (float)frame.BorderRadius ,(float) frame.BorderRadius,
                            (float)frame.BorderRadius , (float) frame.BorderRadius,
                            0, 0, 0, 0
                        });
                        break;
                    // The corners stay square.
                    case BorderType.None:
                        break;
                    case BorderType.Bottom:
                        _normal.SetCornerRadii(new[] {
                            0, 0,
                            0, 0,
                            (float)frame.BorderRadius ,(float) frame.BorderRadius,
                            (float)frame.BorderRadius , (float) frame.BorderRadius,
                        });
                        break;
                    // Only the first pair, top-left, is rounded.
                    case BorderType.TopLeft:
                        _normal.SetCornerRadii(new[] {
                            (float)frame.BorderRadius , (float) frame.BorderRadius, //-> for top 1
                                0, 0,
                                0, 0,
                                0, 0,
                        });
                        break;
                    // Only the second pair, top-right, is rounded.
                    case BorderType.TopRight:
                        _normal.SetCornerRadii(new[] {
                                0, 0,
                                (float)frame.BorderRadius , (float) frame.BorderRadius, //top 2
                                0, 0,
                                0, 0,
                        });
                        break;
                    case BorderType.BottomLeft:
                        // Only the fourth pair, bottom-left, is rounded.
                        _normal.SetCornerRadii(new[] {
                                0, 0,
                                0, 0,
                                0, 0,
                                (float)frame.BorderRadius ,(float) frame.BorderRadius  //bottom 1
                        });
                        break;
                    case BorderType.BottomRight:
                        // Only the third pair, bottom-right, is rounded.
                        _normal.SetCornerRadii(new[] {
                                0, 0,
                                0, 0,
                                (float)frame.BorderRadius ,(float) frame.BorderRadius, //bottom 2
                                0, 0
                        });
                        break;
                    // Any other value rounds all four corners, the same as All.
                    default:
                        _normal.SetCornerRadius((float)frame.BorderRadius);
                        break;
                }

                SetBackgroundDrawable(_normal);
            }

            // The base renderer runs after the background has been set, and it also runs when
            // there is no new element.
            base.OnElementChanged(e);
        }
    }
}
