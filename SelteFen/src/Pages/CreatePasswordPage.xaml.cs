/*
 * Drives the password-reset screen shown after a one-time code request: the user enters the code
 * and a new password twice, and the page posts them to the ForgotPassword service. A countdown
 * started by TimerFunc through Device.StartTimer shares state through Constraints. Timer gates
 * every tick, and LastTime holds the seconds left so OnAppearing can resume. One minute before
 * expiry DisplayFunction(true) offers to stay or return to login, and at zero the entry fields
 * hide and DisplayFunction(false) shows the post-expiry controls. OnResendClicked requests a new
 * code, restores the entry fields and restarts the countdown at 180 seconds.
 */
using System;
using SelteFen.Models;
using SelteFen.Provider;
using SelteFen.Resources;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace SelteFen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CreatePasswordPage : ContentPage
	{
		/// <summary>
		/// One manager serves both the ForgotPassword and CreateOTP posts, so both replies are read
		/// as ForgotPasswordResponseModel.
		/// </summary>
		ServiceManager<ForgotPasswordResponseModel> manager = new ServiceManager<ForgotPasswordResponseModel>();
		string _userName = "";
		string _dealerCode = "";
		string _msisdn = "";
		/// <summary>
		/// Lets the one-minute warning fire once per countdown: TimerFunc clears it when warning
		/// and sets it again on expiry.
		/// </summary>
		bool warningFlag = true;

		protected override async void OnAppearing()
		{

			base.OnAppearing();

			// TimerFunc only registers the repeating timer, so this await ends almost at once. The
			// count starts from LastTime minus SleepSeconds, which the constructor sets to 180 and
			// 0.
			await System.Threading.Tasks.Task.Run(() => { TimerFunc(Constraints.LastTime - Constraints.SleepSeconds); });
			// Ticks do their work only while this flag is true, and the first tick comes a second
			// after registration.
			Constraints.Timer = true;

		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			// Clearing the flag makes the next tick return false, which ends the timer, while
			// LastTime keeps the remaining seconds for OnAppearing.
			Constraints.Timer = false;

		}
		/// <summary>
		/// With true, choosing decline on the timeout warning replaces the navigation stack with a
		/// fresh login page. With false, the bottom area switches to the post-expiry controls and
		/// the countdown label hides.
		/// </summary>
		public async void DisplayFunction(bool flag)
		{
			if (flag)
			{
				bool isOk = await DisplayAlert(AppResources.warningInfo, AppResources.warningTimeout, AppResources.warningAccept, AppResources.warningDecline);
				if (!isOk)
					Application.Current.MainPage = new NavigationPage(new LoginPage());
			}
			else
			{
				stkBottom.IsVisible = false;
				stkBottom1.IsVisible = true;
				stkLogin.IsVisible = true;
				lblTimer.IsVisible = false;

			}
		}

		public CreatePasswordPage(string UserName, string DealerCode, string Msisdn)
		{
			InitializeComponent();

			// Every new page starts a full three-minute countdown.
			Constraints.LastTime = 180;
			Constraints.SleepSeconds = 0;
			BackgroundImage = Constraints.LoginBackgroundImage;
			_userName = UserName;
			_dealerCode = DealerCode;
			_msisdn = Msisdn;
			// Padding of one sixth of the width on each side leaves content two thirds wide, and
			// each button is a third of the width and 1/15.5 of the height.
			stkMain.Padding = new Thickness((Constraints.DeviceWidth / 6), 0, (Constraints.DeviceWidth / 6), 0);

			imgReSend.HeightRequest = Constraints.DeviceHeight / 15.5;
			imgReSend.WidthRequest = Constraints.DeviceWidth / 3;
			imgOk.HeightRequest = Constraints.DeviceHeight / 15.5;
			imgOk.WidthRequest = Constraints.DeviceWidth / 3;
			imgLogin.HeightRequest = Constraints.DeviceHeight / 15.5;
			imgLogin.WidthRequest = Constraints.DeviceWidth / 3;

			// Only stkBottom shows at first, and the other two areas appear when the countdown
			// expires.
			stkBottom1.IsVisible = false;
			stkLogin.IsVisible = false;

			if (Constraints.Language == "Arabic")
			{
				entryVerificationCode.HorizontalTextAlignment = TextAlignment.End;
				entryPassword.HorizontalTextAlignment = TextAlignment.End;
				entryRePassword.HorizontalTextAlignment = TextAlignment.End;
				imgReSend.Source = "resendArabic.png";
				imgOk.Source = "submitArabic.png";
				imgLogin.Source = "loginpageArabic.png";
			}
			UIHelper.SetLoading(false, "");

		}
		private async void OnClicked(object sender, EventArgs args)
		{
			await UIHelper.SetLoading(true, "");
			try
			{
				// Checks run in order. All three filled with matching passwords sends the request,
				// and two filled but different passwords give the mismatch alert. Anything else is
				// a missing field. For example, passwords "a" and "a" with an empty code reach the
				// third branch and show warningForgotInvalidPassword.
				if (!string.IsNullOrEmpty(entryPassword.Text)
						&& !string.IsNullOrEmpty(entryRePassword.Text)
						&& !string.IsNullOrEmpty(entryVerificationCode.Text)
						&& entryPassword.Text == entryRePassword.Text)
				{
					ForgotPasswordRequestModel model = new ForgotPasswordRequestModel();
					model.DealerCode = _dealerCode;
					model.LanguageCode = Functions.LanguageCode();
					// Location, trace number and reserve info are sent as fixed zero or empty
					// values, while TrackId is new on every request.
					model.Latitude = 0;
					model.Longitude = 0;
					model.ReserveInfo = "";
					model.TraceNo = 0;
					model.TrackId = Guid.NewGuid();
					DateTime now = DateTime.Now;
					model.TransactionDateTime = Functions.DateTimeToStringConverter(now, false);
					model.Username = _userName;
					model.OneTimePassword = entryVerificationCode.Text;
					model.NewPassword = entryPassword.Text;

					ForgotPasswordResponseModel data = await manager.Post<ForgotPasswordRequestModel>("ForgotPassword", model, Constraints.BaseServiceEndpoint);

					// Status 0 means success, and any other reply is handled below by its
					// ResponseCode.
					if (data != null && data.Status == 0)
					{
						await DisplayAlert(AppResources.warningInfo, data.Message, AppResources.warningOk);

						// If login details were saved, their stored password and the session
						// password are replaced with the new one.
						string info = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("UserInfo", null);
						if (!string.IsNullOrEmpty(info))
						{
							LoginRequestModel userInfo = JsonConvert.DeserializeObject<LoginRequestModel>(info);
							userInfo.Password = entryPassword.Text;
							string json = JsonConvert.SerializeObject(userInfo);
							Constraints.Session.Password = entryPassword.Text;
							Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("UserInfo", json);
						}


						Application.Current.MainPage = new NavigationPage(new LoginPage());
					}
					else if (data != null)
					{
						await UIHelper.SetLoading(false, "");
						// USR0022 gets a localized invalid-code message instead of the server
						// text.
						if (data.ResponseCode == "USR0022")
						{
							await DisplayAlert(AppResources.warningInfo, AppResources.warningInvalidOTP, AppResources.warningOk);
						}
						else
						{
							await DisplayAlert(AppResources.warningInfo, data.Message, AppResources.warningOk);
						}

						// These codes send the user back to login, while other codes leave the
						// page open for another try.
						if (data.ResponseCode == "USR0001" || data.ResponseCode == "USR0006" || data.ResponseCode == "USR0021" || data.ResponseCode == "USR0008" || data.ResponseCode == "USR0009" || data.ResponseCode == "USR0010")
							Application.Current.MainPage = new NavigationPage(new LoginPage());
					}
					else
					{
						// A null reply is treated as a connection failure.
						await UIHelper.SetLoading(false, "");
						await DisplayAlert(AppResources.warningInfo, AppResources.warningServiceConnection, AppResources.warningOk);
					}
				}
				else if (!string.IsNullOrEmpty(entryPassword.Text)
						&& !string.IsNullOrEmpty(entryRePassword.Text)
						&& entryPassword.Text != entryRePassword.Text)
				{
					await UIHelper.SetLoading(false, "");
					await DisplayAlert(AppResources.warningInfo, AppResources.warningNoMatch, AppResources.warningOk);
				}
				else if (!string.IsNullOrEmpty(entryPassword.Text)
						&& !string.IsNullOrEmpty(entryRePassword.Text))
				{
					await UIHelper.SetLoading(false, "");
					await DisplayAlert(AppResources.warningInfo, AppResources.warningForgotInvalidPassword, AppResources.warningOk);
				}

				else
				{
					await UIHelper.SetLoading(false, "");
					await DisplayAlert(AppResources.warningInfo, AppResources.warningMissingField, AppResources.warningOk);

				}
			}
			catch (Exception e)
			{
				// Any exception from posting or storage clears the loading indicator and shows a
				// generic alert.
				await UIHelper.SetLoading(false, "");
				await DisplayAlert(AppResources.warningInfo, AppResources.warningWrong, AppResources.warningOk);
			}
		}

		private async void OnResendClicked(object sender, EventArgs args)
		{
			try
			{
				// send request
				await UIHelper.SetLoading(true, "");
				// Built like the reset request, but it adds the phone number given to the
				// constructor.
				CreateOTPRequestModel model = new CreateOTPRequestModel();
				model.DealerCode = _dealerCode;
				model.LanguageCode = Functions.LanguageCode();
				model.Latitude = 0;
				model.Longitude = 0;
				model.ReserveInfo = "";
				model.TraceNo = 0;
				model.TrackId = Guid.NewGuid();
				DateTime now = DateTime.Now;
				model.TransactionDateTime = Functions.DateTimeToStringConverter(now, false);
				model.Username = _userName;
				model.Msisdn = _msisdn;


				ForgotPasswordResponseModel data = await manager.Post<CreateOTPRequestModel>("CreateOTP", model, Constraints.BaseServiceEndpoint);


				if (data != null && data.Status == 0)
				{
					await UIHelper.SetLoading(false, "");
					await DisplayAlert(AppResources.warningInfo, AppResources.warningOTPSuccess, AppResources.warningOk);
					// Returns the page to its initial entry state with cleared fields. Timer is
					// set before the new 180-second count so its ticks run.
					stkBottom.IsVisible = true;
					stkBottom1.IsVisible = false;
					stkLogin.IsVisible = false;
					entryPassword.IsVisible = true;
					entryRePassword.IsVisible = true;
					entryVerificationCode.IsVisible = true;
					entryPassword.Text = "";
					entryRePassword.Text = "";
					entryVerificationCode.Text = "";
					Constraints.Timer = true;
					lblTimer.IsVisible = true;
					await System.Threading.Tasks.Task.Run(() => { TimerFunc(180); });


				}
				else if (data != null)
				{
					await UIHelper.SetLoading(false, "");
					await DisplayAlert(AppResources.warningInfo, data.Message, AppResources.warningOk);

					// Same login-returning codes as OnClicked, except USR0021.
					if (data.ResponseCode == "USR0001" || data.ResponseCode == "USR0006" || data.ResponseCode == "USR0008" || data.ResponseCode == "USR0009" || data.ResponseCode == "USR0010")
						Application.Current.MainPage = new NavigationPage(new LoginPage());
				}
				else
				{
					await UIHelper.SetLoading(false, "");
					await DisplayAlert(AppResources.warningInfo, AppResources.warningServiceConnection, AppResources.warningOk);
				}
			}
			catch (Exception e)
			{
				await UIHelper.SetLoading(false, "");
				await DisplayAlert(AppResources.warningInfo, AppResources.warningWrong, AppResources.warningOk);
			}
		}

		private void OnLoginClicked(object sender, EventArgs args)
		{
			// Clearing Timer ends the countdown at its next tick, so it stops updating this page
			// after leaving.
			Constraints.Timer = false;

			Application.Current.MainPage = new NavigationPage(new LoginPage());
		}
		private void OnPasswordChanged(object sender, TextChangedEventArgs e)
		{

		}
		private void OnRePasswordChanged(object sender, TextChangedEventArgs e)
		{

		}
		private void OnVerificationCodeChanged(object sender, TextChangedEventArgs e)
		{
			
		}
		/// <summary>
		/// Enter moves focus from the code to the password, and OnPasswordCompleted moves it on to
		/// the confirmation field.
		/// </summary>
		private void OnVerificationCodeCompleted(object sender, EventArgs e)
		{
			entryPassword.Focus();
		}
		private void OnPasswordCompleted(object sender, EventArgs e)
		{
			entryRePassword.Focus();
		}
		private void OnRePasswordCompleted(object sender, EventArgs e)
		{

		}
		/// <summary>
		/// The lambda captures time, so each call keeps its own count while sharing Timer, LastTime
		/// and warningFlag.
		/// </summary>
		public void TimerFunc(double time)
		{

			Device.StartTimer(TimeSpan.FromSeconds(1), () =>
			{
				if (Constraints.Timer)
				{

					time -= 1;
					TimeSpan t = TimeSpan.FromSeconds(time);
					// For example, 180 becomes 179 and shows 02:59, and 61 becomes 60, shows 01:00
					// and triggers the warning.
					lblTimer.Text = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);

					// Expiry is an else branch. If a tick reaches 0 while warningFlag is still
					// true, the warning shows first and expiry happens on the next tick at -1.
					if (time <= 60 && warningFlag)
					{
						warningFlag = false;
						if (Constraints.Timer)
						{
							DisplayFunction(true);
						}
					}
					else if (time <= 0)
					{
						warningFlag = true;
						if (Constraints.Timer)
						{
							entryPassword.IsVisible = false;
							entryRePassword.IsVisible = false;
							entryVerificationCode.IsVisible = false;
							DisplayFunction(false);
							lblTimer.Text = "";
							// Returning false stops the timer, and LastTime is not updated on this
							// tick.
							return false;
						}

					}
					// Saving the remaining seconds lets OnAppearing resume from here.
					Constraints.LastTime = time;
					return true;
				}
				else
				{
					return false;
				}
			});
		}


	}
}
