// Stand-in for Android.Content.Res (Mono.Android): resources, colour state lists and styled attributes.
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
    public partial class Resources : Java.Lang.Object
    {
        public static Resources System => new Resources();

        public DisplayMetrics DisplayMetrics => new DisplayMetrics();

        public Drawable GetDrawable(int id) => new Drawable(id);
    }

    public partial class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors)
        {
            States = states;
            Colors = colors;
        }

        internal int[][] States { get; }

        internal int[] Colors { get; }

        public static ColorStateList ValueOf(Color color) => new ColorStateList(new[] { new int[0] }, new int[] { color });
    }

    public partial class TypedArray : Java.Lang.Object
    {
        /// <summary>
        /// Always gives defValue, whereas Android gives the attribute's colour when the theme sets
        /// one.
        /// </summary>
        public Color GetColor(int index, int defValue) => new Color(defValue);

        public void Recycle()
        {
        }
    }
}
