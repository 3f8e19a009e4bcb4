/*
 * Builds a sales report query screen in code, with two date buttons that start at today and a
 * search image below them, mirrored for Arabic. Each date button opens a modal date view that is
 * given the button and both current dates, so the chosen range lives only in the buttons' text.
 * Tapping the image reads both dates back and posts a sales report request filled from the stored
 * session. It then opens the detail page with the returned rows or shows a warning, and for some
 * response codes it sends the user back to the login page.
 */
using Newtonsoft.Json;
using Plugin.Settings;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using SelteFen.Provider;
using SelteFen.Utility;
using SelteFen.Models;
using SelteFen.Resources;
using SelteFen.Views;

namespace SelteFen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SaleReportPage : ContentPage
	{
		protected override async void OnAppearing()
		{
			base.OnAppearing();
		}
		/// <summary>
		/// These are fields so the click handlers, the search and ButtonDate can all reach them;
		/// each is two thirds of the device width, e.g. 240 for a width of 360.
		/// </summary>
		Button StartDateButton = new Button()
		{
			WidthRequest = Constraints.DeviceWidth * 2 / 3,
			BorderWidth = 1,
			BorderRadius = 0,
			BorderColor = Color.Black,
			BackgroundColor = Color.White
		};

		Button EndDateButton = new Button()
		{
			WidthRequest = Constraints.DeviceWidth * 2 / 3,
			BorderWidth = 1,
			BorderRadius = 0,
			BorderColor = Color.Black,
			BackgroundColor = Color.White
		};

		public SaleReportPage()
		{
			InitializeComponent();

			StackLayout stk = new StackLayout();
			stk.HorizontalOptions = LayoutOptions.CenterAndExpand;
			stk.VerticalOptions = LayoutOptions.CenterAndExpand;

			StackLayout startLayout = new StackLayout();
			StackLayout endLayout = new StackLayout();

			startLayout.Padding = new Thickness(Constraints.DeviceWidth / 10, 20, Constraints.DeviceWidth / 10, 0);
			// The end block gets a gap above and below of one seventeenth of the device height,
			// which spaces it from the start block and the search image.
			endLayout.Padding = new Thickness(Constraints.DeviceWidth / 10, Constraints.DeviceHeight / 17, Constraints.DeviceWidth / 10, Constraints.DeviceHeight / 17);

			Label startLabel = new Label();
			startLabel.Text = AppResources.lblStartDate;
			startLabel.HorizontalTextAlignment = TextAlignment.Center;
			startLabel.FontSize = Device.GetNamedSize(NamedSize.Small, startLabel);
			// Both buttons start at today's date, written as MM/dd/yyyy with zero padding (month
			// 3, day 7 gives "03/07/" plus the year). The button text is the only place the chosen
			// dates are kept; ButtonDate reads it back later.
			StartDateButton.Text = DateTime.Now.Month.ToString().PadLeft(2, '0') + "/" + DateTime.Now.Day.ToString().PadLeft(2, '0') + "/" + DateTime.Now.Year.ToString();
			StartDateButton.Clicked += StartDateButton_Clicked;

			Label endLabel = new Label();
			endLabel.Text = AppResources.lblEndDate;
			endLabel.HorizontalTextAlignment = TextAlignment.Center;
			endLabel.FontSize = Device.GetNamedSize(NamedSize.Small, endLabel);
			EndDateButton.Text = DateTime.Now.Month.ToString().PadLeft(2, '0') + "/" + DateTime.Now.Day.ToString().PadLeft(2, '0') + "/" + DateTime.Now.Year.ToString();
			EndDateButton.Clicked += EndDateButton_Clicked;

			Image image = new Image();
			image.Source = "search.png";
			image.HeightRequest = Constraints.DeviceHeight / 15.5;
			image.WidthRequest = Constraints.DeviceWidth / 3;
			// The image acts as the search button, and its tap forwards to OnSearchTapped.
			var tap = new TapGestureRecognizer();
			tap.Tapped += (s, e) =>
			{
				OnSearchTapped();
			};
			image.GestureRecognizers.Add(tap);

			startLayout.Children.Add(startLabel);
			startLayout.Children.Add(StartDateButton);
			endLayout.Children.Add(endLabel);
			endLayout.Children.Add(EndDateButton);
			stk.Children.Add(startLayout);
			stk.Children.Add(endLayout);
			stk.Children.Add(image);
			Content = stk;

			// Arabic mode flips the whole stack around its vertical axis and swaps in a separate
			// search image.
			if (Constraints.Language == "Arabic")
			{
				stk.RotateYTo(-180);
				image.Source = "searchArabic.png";
			}
			UIHelper.SetLoading(false, "");
		}

		async void StartDateButton_Clicked(object sender, EventArgs e)
		{
			await UIHelper.SetLoading(true);
			// Both dates are parsed from the button text at click time, so the modal view gets the
			// range currently shown.
			await Navigation.PushModalAsync(new StartDateView(StartDateButton, ButtonDate(StartDateButton), ButtonDate(EndDateButton)));
		}

		async void EndDateButton_Clicked(object sender, EventArgs e)
		{
			await UIHelper.SetLoading(true);
			await Navigation.PushModalAsync(new EndDateView(EndDateButton, ButtonDate(StartDateButton), ButtonDate(EndDateButton)));
		}

		private async void OnSearchTapped()
		{
			await UIHelper.SetLoading(true);
			try
			{
				ServiceManager<GetSalesReportResponseModel> serviceManager = new ServiceManager<GetSalesReportResponseModel>();
				GetSalesReportRequestModel requestModel = new GetSalesReportRequestModel();

				// Credentials and terminal identity come from the shared session; location, trace
				// number and reserve fields are sent as zero or empty, and each request gets a
				// fresh tracking Guid.
				requestModel.DealerCode = Constraints.Session.DealerCode;
				requestModel.DistributorCode = Constraints.Session.DistributorCode;
				requestModel.EndDate = Functions.DateTimeToStringConverter(ButtonDate(EndDateButton), true);
				requestModel.LanguageCode = Functions.LanguageCode();
				requestModel.Latitude = 0;
				requestModel.Longitude = 0;
				requestModel.Password = Constraints.Session.Password;
				requestModel.ReserveInfo = "";
				requestModel.StartDate = Functions.DateTimeToStringConverter(ButtonDate(StartDateButton), true);
				requestModel.TerminalCode = Constraints.Session.TerminalCode;
				requestModel.TerminalSerialNumber = Constraints.Session.TerminalSerialNumber;
				requestModel.TraceNo = 0;
				requestModel.TrackId = Guid.NewGuid();
				requestModel.TransactionDateTime = Functions.DateTimeToStringConverter(DateTime.Now, false);
				requestModel.Username = Constraints.Session.Username;
				requestModel.OwnerDealerCode = "";
				GetSalesReportResponseModel result = await serviceManager.Post("GetSalesReport", requestModel, Constraints.BaseServiceEndpoint);

				// Branches are tried in order, so any response with an empty list shows the
				// no-product warning whatever its status; status 3 with zero rows lands there. Any
				// other response, such as status 0 with a null list or a non-zero status with
				// rows, shows the server's message, and no response at all shows the connection
				// warning.
				if (result != null && result.Status == 0 && result.SalesReport?.Count > 0)
				{
					await Navigation.PushAsync(new SaleReportDetailPage(result.SalesReport));
				}
				else if (result != null && result.SalesReport != null && result.SalesReport.Count == 0)
				{
					await UIHelper.SetLoading(false);
					await DisplayAlert(AppResources.warningInfo, AppResources.warningNoProduct, AppResources.warningOk);
				}
				else if (result != null)
				{
					await UIHelper.SetLoading(false);
					await DisplayAlert(AppResources.warningInfo, result.Message, AppResources.warningOk);
					// For these response codes the main page is replaced by a new login navigation
					// page, which drops the current navigation stack.
					if (result.ResponseCode == "USR0001" ||
									result.ResponseCode == "USR0006" ||
									result.ResponseCode == "USR0008" ||
									result.ResponseCode == "USR0009" ||
									result.ResponseCode == "USR0010")
					{
						Application.Current.MainPage = new NavigationPage(new LoginPage());
					}
				}
				else
				{
					await UIHelper.SetLoading(false);
					await DisplayAlert(AppResources.warningInfo, AppResources.warningServiceConnection, AppResources.warningOk);
				}
			}
			catch (Exception)
			{
				// Any exception hides the loading indicator and tells the user.
				await UIHelper.SetLoading(false);
				await DisplayAlert(AppResources.warningInfo, AppResources.warningWrong, AppResources.warningOk);
			}
		}

		/// <summary>
		/// Reads a date button's MM/dd/yyyy text back, whatever the current culture's date order
		/// and calendar.
		/// </summary>
		static DateTime ButtonDate(Button button)
		{
			return DateTime.ParseExact(button.Text, "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Looks up a dealer code by dealer name in the JSON merchant list stored under the
		/// Merchants setting. It returns null when nothing is stored, when the JSON yields a null
		/// list, or when no name matches, because Find then returns null and reading DealerCode
		/// throws into the catch.
		/// </summary>
		string FindMerchantId(string MerchantName)
		{
			string merchantId = "";
			string merchants = CrossSettings.Current.GetValueOrDefault("Merchants", default(string));

			if (!String.IsNullOrEmpty(merchants))
			{
				List<Merchant> merchantList = JsonConvert.DeserializeObject<List<Merchant>>(merchants);

				if (merchantList == null)
					return null;
				try
				{
					Merchant merchant = merchantList.Find(x => x.DealerName == MerchantName);
					merchantId = merchant.DealerCode;
				}
				catch (Exception)
				{
					merchantId = null;
				}
			}
			else
				merchantId = null;

			return merchantId;
		}
	}
}
