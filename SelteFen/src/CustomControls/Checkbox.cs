/*
 * A bindable check box whose drawing is left to a platform renderer. IsChecked binds both ways by
 * default, so a change reaches a bound source, and its property-changed callback raises Checked.
 */
using System;
using Xamarin.Forms;

namespace SelteFen.CustomControls
{
    /// <summary>
    /// Check box drawn by the platform renderer. Checked is raised on every change of IsChecked,
    /// from a tap or from code.
    /// </summary>
    public class Checkbox : View
    {
        /// <summary>
        /// The callback runs only when the value actually changes, so setting true twice raises
        /// Checked once. The event carries no value, so handlers read IsChecked for the new state.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(
                nameof(IsChecked),
                typeof(bool),
                typeof(Checkbox),
                false,
                BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((Checkbox)bindable).Checked?.Invoke(bindable, EventArgs.Empty));

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(
                nameof(Color),
                typeof(Color),
                typeof(Checkbox),
                Color.Default);

        public event EventHandler Checked;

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
    }
}
