/*
 * Shows a modal calendar for picking an end date that lies between a given start date and today.
 * When the user taps OK, the chosen date is written as MM/dd/yyyy text into the button the caller
 * passed in. Cancel leaves that button unchanged. Both handlers call PopModalAsync, so the page
 * has to be pushed modally.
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
    /// The caller's button is the only channel for the result. The page raises no event and returns
    /// no value.
    /// </summary>
    public class EndDateView : ContentPage
    {

        Button endDateButton = new Button();
        SfCalendar endCalendar = new SfCalendar();

        public EndDateView(Button EndDateButton, DateTime startDateTime, DateTime endDateTime)
        {

            NavigationPage.SetBackButtonTitle(this, "");

            endDateButton = EndDateButton;
            // The calendar opens on the current end, and MinDate below keeps the end from falling
            // before the start.
            endCalendar.SelectedDate = endDateTime;
            endCalendar.MinDate = startDateTime;
            // Dates after today cannot be selected, and MinDate stops the end from falling before
            // the start.
            endCalendar.MaxDate = DateTime.Now;
            StackLayout endLayout = new StackLayout() { VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand, Spacing = 0 };
            // The page takes three quarters of the device size stored in Constraints, so those
            // sizes must be set before the page is built.
            WidthRequest = Constraints.DeviceWidth * 3 / 4;
            HeightRequest = Constraints.DeviceHeight * 3 / 4;

            // The exact string "Arabic" switches the calendar to ar-SA, and any other language
            // uses en-US.
            if (Constraints.Language == "Arabic")
            {
                endCalendar.Locale = new System.Globalization.CultureInfo("ar-SA");
            }
            else
            {
                endCalendar.Locale = new System.Globalization.CultureInfo("en-US");

            }
            StackLayout stkFooter = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End, Spacing = Constraints.DeviceWidth / 20 };
            // A Label with a tap recognizer serves as a button here, so it is styled as text with
            // no button chrome.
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

            // Cancel is added first, so in this horizontal row OK ends up on the right.
            stkFooter.Children.Add(btnCancel);
            stkFooter.Children.Add(btnOk);



            endLayout.Children.Add(endCalendar);
            endLayout.Children.Add(stkFooter);

            Content = endLayout;
            endLayout.BackgroundColor = Color.White;
            stkFooter.BackgroundColor = Color.White;
            UIHelper.SetLoading(false);
        }

        async void OnCancelClicked()
        {
            await Navigation.PopModalAsync();
        }

        async void OnOkClicked()
        {
            // Month and day are zero-padded. For example, a selection of month 3 and day 7
            // produces "03/07/" followed by the year. The text is written to the caller's button
            // before the page is closed.
            endDateButton.Text = endCalendar.SelectedDate.Month.ToString().PadLeft(2, '0') + "/" + endCalendar.SelectedDate.Day.ToString().PadLeft(2, '0') + "/" + endCalendar.SelectedDate.Year.ToString();
            await Navigation.PopModalAsync();
        }

    }
}
