/*
 * A bindable radio button with a check state, a colour and a label text, all drawn by a platform
 * renderer. It keeps no group, so keeping a single choice among several is left to the code that
 * uses it, as AccordionStackSectionView's OnRadioChanged does.
 */
using Xamarin.Forms;

namespace SelteFen.CustomControls
{
    /// <summary>
    /// Radio button drawn by the platform renderer, with its label Text.
    /// </summary>
    public class CustomRadioButton : View
    {
        /// <summary>
        /// Binds both ways by default, so a change flows back to a bound source. Unlike Checkbox it
        /// raises no event of its own; listeners watch PropertyChanged for this property's name.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(
                nameof(IsChecked),
                typeof(bool),
                typeof(CustomRadioButton),
                false,
                BindingMode.TwoWay);

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(
                nameof(Color),
                typeof(Color),
                typeof(CustomRadioButton),
                Color.Default);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(
                nameof(Text),
                typeof(string),
                typeof(CustomRadioButton),
                null);

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
