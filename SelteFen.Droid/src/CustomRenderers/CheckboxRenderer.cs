/*
 * Shows a shared Checkbox control as a native Android CheckBox and keeps its checked state and
 * tint in step with the model. OnElementChanged builds the native box and applies every property
 * once by passing a null property name. It then attaches a click listener and hands the box to the
 * base renderer. Later, OnElementPropertyChanged re-applies only the property that changed. A
 * click flips the model's IsChecked, and that model change comes back through
 * OnElementPropertyChanged to set the native box.
 */
using System;
using System.ComponentModel;
using Android.Content.Res;
using Android.Widget;
using SelteFen.CustomControls;
using SelteFen.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.OS;
using Android.Views;
[assembly: ExportRenderer(typeof(Checkbox), typeof(CheckboxRenderer))]

namespace SelteFen.Droid.CustomRenderers
{
    public class CheckboxRenderer : ViewRenderer<Checkbox, Android.Widget.CheckBox>
    {
        private Android.Widget.CheckBox checkBox;

        protected override void OnElementChanged(ElementChangedEventArgs<Checkbox> e)
        {

            base.OnElementChanged(e);


            var model = e.NewElement;
            // A new native box is created each time the element changes, and the field is pointed
            // at it before CheckboxPropertyChanged reads it.
            checkBox = new Android.Widget.CheckBox(Context);
            checkBox.Tag = this;
            // A null property name makes CheckboxPropertyChanged apply both IsChecked and Color.
            CheckboxPropertyChanged(model, null);
            checkBox.SetOnClickListener(new ClickListener(model));
            SetNativeControl(checkBox);
        }
        private void CheckboxPropertyChanged(Checkbox model, string propertyName)
        {
            // Null stands for "all properties", so each branch also runs on the first pass.
            if (propertyName == null || propertyName == Checkbox.IsCheckedProperty.PropertyName)
            {
                checkBox.Checked = model.IsChecked;
            }
            if (propertyName == null || propertyName == Checkbox.ColorProperty.PropertyName)
            {
                // All four rows get the same colour, so the tint follows only Color, whatever the
                // state; the rows match the four entries of colors one to one.
                var states = new[]{
                    new[] { Android.Resource.Attribute.StateEnabled },
                    new[] { Android.Resource.Attribute.StateEnabled },
                    new[] { Android.Resource.Attribute.StateChecked },
                    new[] { Android.Resource.Attribute.StatePressed }
                };
                var color = model.Color.ToAndroid();
                var colors = new int[] { color, color, color, color };
                var accentColorStateList = new ColorStateList(states, colors);

                // Takes the major version from the release string, so "8.1.0" gives 8.
                // ButtonTintList is only set from Android 5 on.
                if (Convert.ToInt32(Build.VERSION.Release.Split('.')[0])>=5)
                {
                    checkBox.ButtonTintList = accentColorStateList;
                }
            }

        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The field stays null until OnElementChanged has built the box, so earlier changes
            // are ignored, the base call included.
            if (checkBox != null)
            {
                base.OnElementPropertyChanged(sender, e);
                var model = (Checkbox)sender;
                CheckboxPropertyChanged(model, e.PropertyName);
            }
        }
        
        /// <summary>
        /// Derives from Java.Lang.Object so Android can call it as a native click listener. It
        /// holds the model, not the native box.
        /// </summary>
        public class ClickListener : Java.Lang.Object, Android.Views.View.IOnClickListener
        {
            private Checkbox _myCheckbox;
            public ClickListener(Checkbox myCheckbox)
            {
                this._myCheckbox = myCheckbox;
            }

            public void OnClick(Android.Views.View v)
            {
                // Only the model is toggled here. The native box is updated when the model's
                // IsChecked change arrives through OnElementPropertyChanged.
                _myCheckbox.IsChecked = !(_myCheckbox.IsChecked);
            }
        }
    }
}
