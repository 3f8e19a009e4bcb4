// Stand-in for Syncfusion.XForms.Buttons.SfCheckBox (Syncfusion's check box): a checked state that may also be unset (null).
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfCheckBox : View
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(SfCheckBox), false, BindingMode.TwoWay);

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public Color CheckedColor { get; set; }

        public double CornerRadius { get; set; }
    }
}
