// Stand-in for Syncfusion.SfCalendar.XForms (Syncfusion's SfCalendar): holds the selected date, which must lie between MinDate and MaxDate.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public class SfCalendar : View
    {
        public static readonly BindableProperty SelectedDateProperty = BindableProperty.Create(nameof(SelectedDate), typeof(DateTime), typeof(SfCalendar), DateTime.Today, BindingMode.TwoWay,
            (bindable, value) => ((DateTime)value).Date >= ((SfCalendar)bindable).MinDate.Date && ((DateTime)value).Date <= ((SfCalendar)bindable).MaxDate.Date);

        public DateTime SelectedDate
        {
            get { return (DateTime)GetValue(SelectedDateProperty); }
            set { SetValue(SelectedDateProperty, value); }
        }

        public DateTime MinDate { get; set; } = DateTime.MinValue;

        public DateTime MaxDate { get; set; } = DateTime.MaxValue;

        public CultureInfo Locale { get; set; } = CultureInfo.CurrentCulture;
    }
}
