/*
 * Lets the user type or scan a serial number, fetches that serial's tracking report from the
 * remote service and opens a report page with the results. The constructor sizes the controls from
 * the device dimensions and mirrors the search row for Arabic. A search builds a request from the
 * session credentials and posts it through the page's service manager, then branches on a null
 * reply, the status and whether the list is empty. A camera tap checks camera permission, opens a
 * ZXing scanner, and writes the cleaned scan back into the entry. Typed text goes through the same
 * ASCII letters-and-digits filter that scans do.
 */
using Newtonsoft.Json;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Text.RegularExpressions;
using SelteFen.CustomControls;
using SelteFen.Models;
using SelteFen.Provider;
using SelteFen.Utility;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelteFen.Resources;

namespace SelteFen.Pages {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StockTrackingPage : ContentPage {
		ZXing.Result resultiOS;
		/// <summary>
		/// One manager, typed to the report response, is reused for every search made from this
		/// page.
		/// </summary>
		ServiceManager<GetSerialTrackingReportResponseModel> manager = new
			ServiceManager<GetSerialTrackingReportResponseModel>();

		public StockTrackingPage() {
			InitializeComponent();

			// The entry takes two thirds of the width and the search image takes the remaining
			// third, so together they fill one row.
			entryTop.WidthRequest = ((Constraints.DeviceWidth) * (2.0 / 3.0));
			entryTop.BackgroundColor = Color.White;
			// On a 640×1120 device the camera icon comes out 50×50 (1120×0.5/11.2 and
			// 640×0.5/6.4).
			imgCamera.HeightRequest = (Constraints.DeviceHeight * 0.5 / 11.2);
			imgCamera.WidthRequest = (Constraints.DeviceWidth * 0.5 / 6.4);
			imageSearch.HeightRequest = Constraints.DeviceHeight / 15.5;
			imageSearch.WidthRequest = ((Constraints.DeviceWidth) * (1.0 / 3.0));
			// For Arabic the entry is mirrored and its text is aligned to the end, and a separate
			// search image asset is used.
			if (Constraints.Language == "Arabic") {
				entryTop.RotateYTo(180);
				imageSearch.RotateYTo(180);
				entryTop.HorizontalTextAlignment = TextAlignment.End;
				imageSearch.RotateYTo(180);
				imageSearch.Source = "searchArabic.png";
			}
			UIHelper.SetLoading(false, "");
		}

		protected override async void OnAppearing() {
			base.OnAppearing();
		}

		async void OnSearchTapped(object sender, EventArgs args) {
			// An empty entry only shows the missing-field alert and sends no request.
			if (!string.IsNullOrEmpty(entryTop.Text)) {
				await UIHelper.SetLoading(true, "");
				try {
					// Location and trace number are sent as zero, and each search gets a fresh
					// TrackId and the current local time.
					var request = new GetSerialTrackingReportRequestModel();
					request.Username = Constraints.Session.Username;
					request.Password = Constraints.Session.Password;
					request.DealerCode = Constraints.Session.DealerCode;
					request.TerminalCode = Constraints.Session.TerminalCode;
					request.TerminalSerialNumber = Constraints.Session.TerminalSerialNumber;
					request.LanguageCode = Functions.LanguageCode();
					request.DistributorCode = "";
					request.Latitude = (0);
					request.Longitude = (0);
					request.ReserveInfo = "";
					request.TraceNo = (0);
					request.TrackId = (Guid.NewGuid());
					request.TransactionDateTime = Functions.DateTimeToStringConverter(DateTime.Now, false);
					request.SerialNumber = entryTop.Text;
					// A null reply is treated as a connection failure, not as a service error.
					var reportResult = await manager.Post<GetSerialTrackingReportRequestModel>("GetSerialTrackingReport", request, Constraints.BaseServiceEndpoint);
					if (reportResult != null) {
						// Status 0 with at least one row opens the report page with that list; a
						// successful reply with no rows shows the same warning as a service error.
						if (reportResult.Status == 0) {
							if (reportResult.SerialTrackingReport != null && reportResult.SerialTrackingReport.Count > 0) {
								await this.Navigation.PushAsync(new StockReportPage(reportResult.SerialTrackingReport));
							}
							else {
								await this.DisplayAlert(AppResources.warningInfo, AppResources.warningStockReport, AppResources.warningOk);
								await UIHelper.SetLoading(false, "");
							}
						}
						else {
							await UIHelper.SetLoading(false, "");
							await this.DisplayAlert(AppResources.warningInfo, AppResources.warningStockReport, AppResources.warningOk);
							// These response codes replace the whole navigation stack with the
							// login page after the alert is dismissed.
							if ((reportResult.ResponseCode == "USR0001") || (reportResult.ResponseCode == "USR0006") || (reportResult.ResponseCode == "USR0008") || (reportResult.ResponseCode == "USR0009") || (reportResult.ResponseCode == "USR0010")) {
								Xamarin.Forms.Application.Current.MainPage = new NavigationPage(new LoginPage());
							}
						}
					}
					else {
						await UIHelper.SetLoading(false, "");
						await this.DisplayAlert(AppResources.warningInfo, AppResources.warningServiceConnection, AppResources.warningOk);
					}
				}
				catch (Exception e) {
					await UIHelper.SetLoading(false, "");
					await this.DisplayAlert(AppResources.warningInfo, AppResources.warningWrong, AppResources.warningOk);
				}
			}
			else {
				await this.DisplayAlert(AppResources.warningInfo, AppResources.warningMissingField, AppResources.warningOk);
			}

		}
		async void OnCameraTapped(object sender, EventArgs args) {
			try {
				var cameraStatus = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
				if (Device.RuntimePlatform == Device.iOS) {
					// Only iOS gets these scanning options; the other platforms use the scanner's
					// defaults.
					var options = new MobileBarcodeScanningOptions() {
						TryHarder = true,
						TryInverted = true,
						AutoRotate = false
					};
					var scanPage = new ZXingScannerPage(options);                    

					if (cameraStatus == PermissionStatus.Granted) {
						await this.Navigation.PushAsync(scanPage);
					} else {
						// If permission is still refused, accepting the prompt only asks again and
						// does not open the scanner in this call; declining returns before the
						// scan handler is attached.
						var result = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new Permission[] { Permission.Camera });
						PermissionStatus status = result[Permission.Camera];

						if(status == PermissionStatus.Granted) {
							await this.Navigation.PushAsync(scanPage);
						} else {
							var request = await this.DisplayAlert(AppResources.warningInfo, AppResources.warningCameraPermission, AppResources.warningAccept, AppResources.warningDecline);
							if(request) {
								await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new Permission[] { Permission.Camera });
							} else {
								return;
							}
							
						}
					}

					// Scanning is stopped at once so later frames do not report again; then, on
					// the main thread, the scanner is popped and any non-empty result is cleaned
					// into the entry.
					scanPage.OnScanResult += ((result) => {
						scanPage.IsScanning = false;
						Device.BeginInvokeOnMainThread(async () => {
							scanPage.IsScanning = false;
							await Navigation.PopAsync();
                            if(result != null && !string.IsNullOrEmpty(result.ToString()))
							    entryTop.Text = GetBarcode(result.ToString());

						});
					});
				} else {
					var scanPage = new ZXingScannerPage();

					if (cameraStatus == PermissionStatus.Granted) {
						await this.Navigation.PushAsync(scanPage);
					} else {
						var result = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new Permission[] { Permission.Camera });
						PermissionStatus status = result[Permission.Camera];

						if (status == PermissionStatus.Granted) {
							await this.Navigation.PushAsync(scanPage);
						} else {
							var request = await this.DisplayAlert(AppResources.warningInfo, AppResources.warningCameraPermission, AppResources.warningAccept, AppResources.warningDecline);
							if(request) {
								await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(new Permission[] { Permission.Camera });
							} else {
								return;
							}
						}
					}

					// This does the same as the iOS handler: it stops scanning, pops the scanner
					// and fills the entry.
					scanPage.OnScanResult += ((result) => {
						scanPage.IsScanning = false;
						Device.BeginInvokeOnMainThread(async () => {
							await Navigation.PopAsync();
                            if(result != null && !string.IsNullOrEmpty(result.ToString()))
							    entryTop.Text = GetBarcode(result.ToString());
						});
					});
				}
			}
			catch(Exception e) {
				
			}
		}
		/// <summary>
		/// An 18-character code starting with 89965 keeps the 12 characters after that prefix,
		/// dropping the last one: 89965ABCDEFGHIJKLX gives ABCDEFGHIJKL. Any other code is kept
		/// whole before filtering.
		/// </summary>
		string GetBarcode(string result) {
			string barcode = "";
			if (result.Length == 18 && result.Substring(0, 5) == "89965") {
				barcode = result.Substring(5, 12);
			} else {
				barcode= result;
			}

			// Runs of non-ASCII characters are removed first, then anything that is not an ASCII
			// letter or digit.
			barcode = Regex.Replace(barcode, @"[^\u0000-\u007F]+", string.Empty);
			if (!string.IsNullOrEmpty(barcode)) {
				barcode = Regex.Replace(barcode, @"[^a-zA-Z0-9]", string.Empty);

			}
			return barcode;
		}
		/// <summary>
		/// This applies the same filter as GetBarcode to typed text, so ab-12é becomes ab12. The
		/// filtered text passes the filter unchanged, so writing it back does not alter it again.
		/// </summary>
		void OnEntryChanged(object sender, TextChangedEventArgs e) {

			CustomEntry entry = sender as CustomEntry;
			if (!string.IsNullOrEmpty(entry.Text)) {
				var newtext = Regex.Replace(entry.Text, @"[^\u0000-\u007F]+", string.Empty);
				if (!string.IsNullOrEmpty(newtext)) {
					newtext = Regex.Replace(newtext, @"[^a-zA-Z0-9]", string.Empty);
				}
				entry.Text = newtext;
			}
		}
	}
}
