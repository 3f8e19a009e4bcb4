/*
 * Renders the shared CustomRadioButton as a native Android RadioButton and keeps the two in step.
 * OnElementChanged builds the native control, copies every bindable property onto it and attaches
 * a click listener. After that, each property change on the Forms element goes to
 * RadioButtonPropertyChanged, which updates only the matching native attribute. Clicks flow the
 * other way: the listener flips the element's IsChecked, and the resulting property change sets
 * the native Checked state.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using System.ComponentModel;
using SelteFen.CustomControls;
using SelteFen.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static Android.Resource;

[assembly: ExportRenderer(typeof(CustomRadioButton), typeof(RadioButtonRenderer))]
namespace SelteFen.Droid.CustomRenderers
{
    public class RadioButtonRenderer : ViewRenderer<CustomRadioButton, Android.Widget.RadioButton>
    {
        private Android.Widget.RadioButton radioButton;
        protected override void OnElementChanged(ElementChangedEventArgs<CustomRadioButton> e)
        {
            base.OnElementChanged(e);
            var model = e.NewElement;

            radioButton = new Android.Widget.RadioButton(Context);
            radioButton.Tag = this;

            // A null property name makes every branch run, so the new control starts with the
            // element's checked state, colour and text.
            RadioButtonPropertyChanged(model, null);
            radioButton.SetOnClickListener(new ClickListener(model));

            SetNativeControl(radioButton);

        }


        void RadioButtonPropertyChanged(CustomRadioButton model, string propertyName)
        {
            if (propertyName == null || propertyName == CustomRadioButton.IsCheckedProperty.PropertyName)
            {
                radioButton.Checked = model.IsChecked;
            }
            if (propertyName == null || propertyName == CustomRadioButton.ColorProperty.PropertyName)
            {
                int[][] states = new int[][]
                { new int[] { Android.Resource.Attribute.StateEnabled },
                new int[] {Android.Resource.Attribute.StateEnabled},
                new int[] {Android.Resource.Attribute.StateChecked },
                new int[] { Android.Resource.Attribute.StatePressed }
                 };


                var _foregroundColor = model.Color.ToAndroid().ToArgb();

                int[] colors = new int[]
                { _foregroundColor,
                _foregroundColor,
                _foregroundColor,
                _foregroundColor

                 };
                // All four state entries map to the same colour, so the button tint looks the same
                // whether enabled, checked or pressed.
                ColorStateList colorStateList = new ColorStateList(states, colors);
                radioButton.ButtonTintList = colorStateList;
            }
            if (propertyName == null || propertyName == CustomRadioButton.TextProperty.PropertyName)
            {
                radioButton.Text = model.Text;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes that arrive before the native control exists are dropped, including the base
            // handling.
            if (this.radioButton != null)
            {
                base.OnElementPropertyChanged(sender, e);
                RadioButtonPropertyChanged((CustomRadioButton)sender, e.PropertyName);

            }
        }

        private class ClickListener : Java.Lang.Object, Android.Views.View.IOnClickListener
        {
            private CustomRadioButton _myRadioButton;
            public ClickListener(CustomRadioButton myRadioButton)
            {
                _myRadioButton = myRadioButton;

            }

            public void OnClick(Android.Views.View v)
            {
                // Only the Forms element is toggled here; the native Checked value follows through
                // OnElementPropertyChanged. Clicking a checked button unchecks it.
                _myRadioButton.IsChecked = !_myRadioButton.IsChecked;
            }
        }
    }
}
