using System;
using System.ComponentModel;
using System.Globalization;
using SelteFen.Droid;
using SelteFen.CustomControls;
using SelteFen.Droid.CustomRenderers;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DatePicker), typeof(CustomDatePickerRenderer))]
namespace SelteFen.Droid.CustomRenderers
{
	/// <summary>
	/// Replaces the background of every DatePicker. In Arabic it also rewrites the shown text as
	/// dd/MM/yyyy.
	/// </summary>
	public class CustomDatePickerRenderer : DatePickerRenderer
	{
		protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
		{
			base.OnElementChanged(e);

			if (Control != null)
			{
                Control.Background = Resources.GetDrawable(Resource.Drawable.editTextBackground);


                if (Constraints.Language == "Arabic")
                {
                    // Parses the shown text with the current culture and the picker's Format, as the
                    // base renderer wrote it, and writes it back as dd/MM/yyyy with the DateTime's
                    // Gregorian day, month and year.
                    DateTime ConvertedDate = Convert_From_Hijri_To_Gregorian(Control.Text);

                    Control.Text = ConvertedDate.Day.ToString().PadLeft(2, '0') + "/" + ConvertedDate.Month.ToString().PadLeft(2, '0') + "/" + ConvertedDate.Year;
                }
			}
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			if (Control != null)
			{
				Control.Background = Resources.GetDrawable(Resource.Drawable.editTextBackground);

				if (e.PropertyName == DatePicker.DateProperty.PropertyName)
				{
					if (Constraints.Language == "Arabic")
					{
                        DateTime ConvertedDate = Convert_From_Hijri_To_Gregorian(Control.Text);

						Control.Text = ConvertedDate.Day.ToString().PadLeft(2, '0') + "/" + ConvertedDate.Month.ToString().PadLeft(2, '0') + "/" + ConvertedDate.Year;
					}
				}
			}
		}

		private DateTime Convert_From_Hijri_To_Gregorian(string hijri)
		{
			// Uses the device's current culture and the picker's Format, which the base renderer
			// used to write the text, so the calendar and date order follow the device settings.
			return DateTime.ParseExact(hijri, Element.Format, CultureInfo.CurrentCulture.DateTimeFormat, DateTimeStyles.AllowInnerWhite);
		}
	}

}
