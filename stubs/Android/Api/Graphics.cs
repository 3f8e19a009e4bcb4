// Stand-in for Android.Graphics and Android.Graphics.Drawables (Mono.Android): colours and the drawables views keep as backgrounds.
using System;
using System.Collections.Generic;
using Android.Graphics;

namespace Android.Graphics
{
    public partial struct Color
    {
        readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public static Color Black => new Color(unchecked((int)0xFF000000));

        public static Color Transparent => new Color(0);

        public static Color Gray => new Color(unchecked((int)0xFF808080));

        public static Color Argb(int alpha, int red, int green, int blue) => new Color((alpha & 0xFF) << 24 | (red & 0xFF) << 16 | (green & 0xFF) << 8 | (blue & 0xFF));

        public static Color Rgb(int red, int green, int blue) => Argb(0xFF, red, green, blue);

        // "#RRGGBB" or "#AARRGGBB".
        public static Color ParseColor(string colorString)
        {
            // Hex only. A colour name such as red, which Android accepts, fails to parse here, and
            // a length other than 7 or 9 is not rejected.
            var value = Convert.ToUInt32(colorString.Substring(1), 16);
            return new Color(unchecked((int)(colorString.Length == 7 ? value | 0xFF000000 : value)));
        }

        public int ToArgb() => argb;

        public static implicit operator int(Color color) => color.argb;
    }

    public partial class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            SrcAtop = 9
        }
    }
}

namespace Android.Graphics.Drawables
{
    public partial class Drawable : Java.Lang.Object
    {
        public Drawable()
        {
        }

        // A drawable from the app's resources keeps only its id.
        internal Drawable(int resourceId)
        {
            ResourceId = resourceId;
        }

        internal int ResourceId { get; }

        internal Color? ColorFilter { get; private set; }

        internal PorterDuff.Mode FilterMode { get; private set; }

        /// <summary>
        /// Only records the colour and the mode, and nothing is drawn, unlike Android, which
        /// applies the filter when drawing.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
            ColorFilter = color;
            FilterMode = mode;
        }
    }

    public partial class GradientDrawable : Drawable
    {
        internal int Color { get; private set; }

        internal float[] CornerRadii { get; private set; } = new float[8];

        internal int StrokeWidth { get; private set; }

        internal Graphics.Color StrokeColor { get; private set; }

        public void SetColor(int argb)
        {
            Color = argb;
        }

        public void SetCornerRadius(float radius)
        {
            CornerRadii = new[] { radius, radius, radius, radius, radius, radius, radius, radius };
        }

        public void SetCornerRadii(float[] radii)
        {
            CornerRadii = radii;
        }

        public void SetStroke(int width, Graphics.Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }
    }

    public partial class StateListDrawable : Drawable
    {
        internal List<KeyValuePair<int[], Drawable>> States { get; } = new List<KeyValuePair<int[], Drawable>>();

        public void AddState(int[] stateSet, Drawable drawable)
        {
            States.Add(new KeyValuePair<int[], Drawable>(stateSet, drawable));
        }
    }
}
