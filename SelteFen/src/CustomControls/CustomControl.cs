/*
 * Declares Xamarin.Forms control subclasses and two enums. Only CustomFrame adds state: four
 * bindable properties whose CLR wrappers read and write the BindableObject value store through
 * GetValue and SetValue, so bindings and direct assignment share one value. CustomTabbedPage,
 * CustomPicker and CustomViewCell add no members of their own.
 */
using Xamarin.Forms;

namespace SelteFen.CustomControls
{
    public enum ReturnType
    {
        Go,
        Next,
        Done,
        Send,
        Search
    }

    public class CustomTabbedPage : TabbedPage
    { }


    /// <summary>
    /// Value type of CustomFrame.BorderType, where it defaults to None.
    /// </summary>
    public enum BorderType
    {
        All,
        Top,
        None,
        Bottom,
        TopLeft,
        TopRight,
        BottomLeft,
        BottomRight
    }
    public class CustomFrame : Frame
    {
        public CustomFrame()
        {

        }

        /// <summary>
        /// Device.OnPlatform takes iOS, Android and Windows Phone values in that order, so the
        /// default radius is 10, 20 and 10. Bindings default to TwoWay.
        /// </summary>
        public static readonly BindableProperty BorderRadiusProperty = BindableProperty.Create(nameof(BorderRadius), typeof(int), typeof(int), Device.OnPlatform(10, 20, 10), BindingMode.TwoWay, null, null, null, null, null);

        /// <summary>
        /// Defaults to 1 on iOS, 3 on Android and 1 on Windows Phone. The wrapper casts the stored
        /// value straight to int.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(int), typeof(int), Device.OnPlatform(1, 3, 1), BindingMode.TwoWay, null, null, null, null, null);

        public static readonly BindableProperty BorderTypeProperty = BindableProperty.Create(nameof(BorderType), typeof(BorderType), typeof(BorderType), BorderType.None, BindingMode.TwoWay, null, null, null, null, null);

        /// <summary>
        /// Color.Default means no explicit colour is set.
        /// </summary>
        public static readonly BindableProperty OutlineColorProperty = BindableProperty.Create(nameof(OutlineColor), typeof(Color), typeof(Color), Color.Default, BindingMode.TwoWay, null, null, null, null, null);

        public int BorderRadius
        {
            get { return (int)GetValue(BorderRadiusProperty); }
            set { SetValue(BorderRadiusProperty, value); }
        }

        public int BorderWidth
        {
            get { return (int)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }
        public BorderType BorderType
        {
            get { return (BorderType)GetValue(BorderTypeProperty); }
            set { SetValue(BorderTypeProperty, value); }
        }

        public Color OutlineColor
        {
            get { return (Color)GetValue(OutlineColorProperty); }
            set { SetValue(OutlineColorProperty, value); }
        }


    }

    public class CustomPicker : Picker
    {
        public CustomPicker()
        {


        }
    }

    public class CustomViewCell : ViewCell
    {
        public CustomViewCell()
        {
        }


    }
}
