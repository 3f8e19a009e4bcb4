/*
 * Shows a modal calendar for picking a start date that can be no later than the given end date.
 * When the user taps OK, the chosen date is written as MM/dd/yyyy text into the caller's button
 * and the modal closes. Cancel closes it without changing the button. It mirrors the end-date page
 * but has no lower bound.
 */
using System;
using Xamarin.Forms;
using Syncfusion.SfCalendar.XForms;
using SelteFen.Utility;
using SelteFen.Models;
using SelteFen.Resources;
using System.Globalization;

namespace SelteFen.Views
{
    /// <summary>
    /// This class has no access modifier, so it is internal, while the matching end-date page is
    /// public.
    /// </summary>
    class StartDateView : ContentPage
    {


        Button startDateButton = new Button();
        SfCalendar startCalendar = new SfCalendar();


        public StartDateView(Button StartDateButton, DateTime startDateTime, DateTime endDateTime)
        {

            NavigationPage.SetBackButtonTitle(this, "");


            startDateButton = StartDateButton;
            // The calendar opens on the current start date. The endDateTime argument is used only
            // as the upper limit.
            startCalendar.SelectedDate = startDateTime;
            StackLayout startLayout = new StackLayout() { VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, Spacing = 0 };
            // The page is sized to three quarters of the device dimensions held in Constraints.
            WidthRequest = Constraints.DeviceWidth * 3 / 4;
            HeightRequest = Constraints.DeviceHeight * 3 / 4;

            if (Constraints.Language == "Arabic")
            {
                startCalendar.Locale = new System.Globalization.CultureInfo("ar-SA");
            }
            else
            {
                startCalendar.Locale = new System.Globalization.CultureInfo("en-US");

            }
            // Only an upper bound is set here, so any past date up to the end date can be chosen.
            startCalendar.MaxDate = endDateTime;
            StackLayout stkFooter = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End, Spacing = Constraints.DeviceWidth / 20 };
            Label btnOk = new Label
            {
                BackgroundColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = AppResources.warningAccept,
                TextColor = Color.Red,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            };

            Label btnCancel = new Label
            {
                BackgroundColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                Text = AppResources.warningDecline,
                TextColor = Color.Red,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            };

            var tapGestureRecognizerOk = new TapGestureRecognizer();
            tapGestureRecognizerOk.Tapped += (s, e) =>
            {
                OnOkClicked();
            };
            btnOk.GestureRecognizers.Add(tapGestureRecognizerOk);

            var tapGestureRecognizerCancel = new TapGestureRecognizer();
            tapGestureRecognizerCancel.Tapped += (s, e) =>
            {
                OnCancelClicked();
            };
            btnCancel.GestureRecognizers.Add(tapGestureRecognizerCancel);

            // Cancel is added first, so OK appears on the right.
            stkFooter.Children.Add(btnCancel);
            stkFooter.Children.Add(btnOk);


            startLayout.Children.Add(startCalendar);
            startLayout.Children.Add(stkFooter);

            Content = startLayout;
            startLayout.BackgroundColor = Color.White;
            stkFooter.BackgroundColor = Color.White;
            UIHelper.SetLoading(false);
        }

        async void OnCancelClicked()
        {
            await Navigation.PopModalAsync();
        }
        async void OnOkClicked()
        {
            // The date is zero-padded into MM/dd/yyyy, for example month 11 and day 4 give
            // "11/04/" followed by the year. The text goes into the caller's button before the
            // modal pops.
            startDateButton.Text = startCalendar.SelectedDate.Month.ToString().PadLeft(2, '0') + "/" + startCalendar.SelectedDate.Day.ToString().PadLeft(2, '0') + "/" + startCalendar.SelectedDate.Year.ToString();
            await Navigation.PopModalAsync();
        }

    }
}
