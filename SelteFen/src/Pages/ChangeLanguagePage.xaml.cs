/*
 * Lets the user choose English or Arabic as the app language and shows whether GPS is on, with a
 * switch to change it. The constructor sizes controls from the device dimensions, loads the saved
 * language into the checkboxes (on iOS, into check images that replace them) and mirrors the
 * layout when Arabic is active. While the page is visible, a chain of timers polls the GPS state
 * and keeps the switch and label in step, stopped through the shared Constraints.GPSTimer flag.
 * Tapping Ok saves the choice, resets the resource culture and rebuilds the main page.
 */
using System;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelteFen.Resources;
using Plugin.Settings;
using SelteFen.CustomDependency;
using SelteFen.Localization;
using System.Threading.Tasks;

namespace SelteFen.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChangeLanguagePage : ContentPage
	{
		/// <summary>
		/// isInitialized makes the Android checkbox handlers ignore events raised before the
		/// constructor finishes; engFlag and arbFlag hold the iOS image selection that OnOkTapped
		/// reads.
		/// </summary>
		public bool isInitialized ,engFlag,arbFlag;

        protected async override void OnAppearing()
        {
			base.OnAppearing();
			// The flag must be true before the timer chain starts, or its first tick would stop
			// it.
			Constraints.GPSTimer = true;

			// Only starts the timer; Device.StartTimer runs its callback on the UI thread, so the
			// control updates inside TimerFunc do not run on this background task.
			Task.Run(() =>
			{
				TimerFunc(200);
				
			});
        }

        protected override void OnDisappearing()
        {
			base.OnDisappearing();

			// Any running timer chain sees this on its next tick and returns false, which ends GPS
			// polling while the page is hidden.
			Constraints.GPSTimer = false;
		}
         public bool gpsFlag = true;

        public ChangeLanguagePage()
		{
            InitializeComponent();
			// Sizes the check images as a fraction of the screen: a 1080 high, 640 wide device
			// gives 1080 * 0.5 / 10.8 = 50 by 640 * 0.5 / 6.4 = 50.
			imgEnglishCheck.HeightRequest = Constraints.DeviceHeight * 0.5 / 10.8;
			imgEnglishCheck.WidthRequest = Constraints.DeviceWidth * 0.5 / 6.4;
			imgArabicCheck.HeightRequest = Constraints.DeviceHeight * 0.5 / 10.8;
			imgArabicCheck.WidthRequest = Constraints.DeviceWidth * 0.5 / 6.4;
			// On iOS the native checkboxes are hidden and disabled, and the two check images take
			// their place; the tap handlers then track the choice in arbFlag and engFlag.
			if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
			{
				checkboxArabic.IsVisible = false;
				checkboxEnglish.IsVisible = false;
				checkboxArabic.IsEnabled = false;
				checkboxEnglish.IsEnabled = false;
				imgArabicCheck.IsVisible = true;
				imgEnglishCheck.IsVisible = true;
			}

			stkLanguage1.HeightRequest = Constraints.DeviceHeight / 15;
            stkLanguage2.HeightRequest = Constraints.DeviceHeight / 15;
            // CreateModel sets the initial checkbox states. isInitialized is set only afterwards, so the
            // Android handlers ignore the Checked events those assignments raise.
            CreateModel();
            isInitialized = true;
            imgOk.HeightRequest = Constraints.DeviceHeight / 17;
            imgOk.WidthRequest = Constraints.DeviceWidth / 3.5;
            // Setting IsToggled here can raise Toggled, but OnEnableToggled opens GPS settings
            // only when the switch and the real GPS state differ, which they do not here.
            var value = DependencyService.Get<ILocationHelper>().IsGPSEnable();
            if (value == true)
            {
                lblGps.Text = AppResources.lblEnabled;
                swtLocation.IsToggled = true;
            }
            else if (value == false)
            {
                lblGps.Text = AppResources.lblDisabled;
                swtLocation.IsToggled = false;
            }



            // Mirrors the page for right-to-left reading by rotating it 180 degrees about the Y
            // axis, rotates the listed children as well, and aligns their text to the end.
            if (Constraints.Language == "Arabic")
            {
                RotationY = 180;
                stkLanguage.RotationY = 180;
                stkLanguage1.RotationY = 180;
                stkLanguage2.RotationY = 180;
                stkLocation.RotationY = 180;
                stkLocationBase.RotationY = 180;
                stkDescription.RotationY = 180;
                lblLanguage.RotationY = 180;
                lblArabicLanguage.RotationY = 180;
                lblEnglishLanguage.RotationY = 180;
                lblLocationBasedService.RotationY = 180;
                lblGps.RotationY = 180;
                lblEnableDescription.RotationY = 180;
                checkboxArabic.RotationY = 180;
                checkboxEnglish.RotationY = 180;
                lblEnableDescription.HorizontalTextAlignment = TextAlignment.End;
                lblArabicLanguage.HorizontalTextAlignment = TextAlignment.End;
                lblEnglishLanguage.HorizontalTextAlignment = TextAlignment.End;
                lblLocationBasedService.HorizontalTextAlignment = TextAlignment.End;
                lblGps.HorizontalTextAlignment = TextAlignment.End;
                lblLanguage.HorizontalTextAlignment = TextAlignment.End;
                imgOk.Source = "okArabic.png";
            }
            // Turns the loading indicator off once the page is built.
            UIHelper.SetLoading(false, "");
        }
        /// <summary>
        /// Counts down time ticks of a 1 ms timer; with 200 the GPS state is read after the 200th
        /// tick, the switch and label are updated, and a fresh chain is started before this one
        /// returns false, so polling repeats until GPSTimer is cleared.
        /// </summary>
        public void TimerFunc(double time)
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(1), () =>          
            {
				if(Constraints.GPSTimer == false)
				{
					return false;
				}


				time--;
                if(time == 0)
                {
                      var value = DependencyService.Get<ILocationHelper>().IsGPSEnable();
                      if (value == false)
                      {
                          lblGps.Text = AppResources.lblDisabled;
                          swtLocation.IsToggled = false;
                      }
                      else if (value == true)
                      {
                          lblGps.Text = AppResources.lblEnabled;
                          swtLocation.IsToggled = true;
                      }
                      TimerFunc(200);
                      return false;
                }
                return true;
            });
        }

		/// <summary>
		/// The first Toggled event that leaves the switch off is ignored, and gpsFlag stays false
		/// after any event. Otherwise OpenGPS is called only when the switch and the actual GPS
		/// state disagree, so programmatic updates that match the real state do nothing.
		/// </summary>
		public void OnEnableToggled(object sender, ToggledEventArgs e)
		{
            

            if (gpsFlag && !swtLocation.IsToggled)
			{
				gpsFlag = false;
				return;
			}
			gpsFlag = false;
			if (swtLocation.IsToggled && !DependencyService.Get<ILocationHelper>().IsGPSEnable())
			{
				DependencyService.Get<ILocationHelper>().OpenGPS();

			}
			else if (!swtLocation.IsToggled && DependencyService.Get<ILocationHelper>().IsGPSEnable())
			{
				DependencyService.Get<ILocationHelper>().OpenGPS();
			}
        }
        /// <summary>
        /// Reads the saved "Language" setting. A null or empty value stores "English" and checks
        /// English; any stored value other than "Arabic" also counts as English. On iOS the
        /// checkboxes are disabled again and the images and flags set to match, except in the
        /// empty-setting branch, where both flags stay false and OnOkTapped therefore picks
        /// English.
        /// </summary>
        private void CreateModel()
        {
          
                if (!string.IsNullOrEmpty(CrossSettings.Current.GetValueOrDefault<string>("Language", null)))
                {
                    if (CrossSettings.Current.GetValueOrDefault<string>("Language", null) == "Arabic")
                    {
                        checkboxEnglish.IsChecked = false;
                        checkboxArabic.IsChecked = true;
                        if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                        {
                            imgArabicCheck.Source = ImageSource.FromFile("checkbox.png");
                            imgEnglishCheck.Source = ImageSource.FromFile("unCheckbox.png");
                            arbFlag = true;
                            engFlag = false;

                        checkboxArabic.IsEnabled = false;
                        checkboxEnglish.IsEnabled = false;

                    }
                    }
                    else
                    {
                        checkboxArabic.IsChecked = false;
                        checkboxEnglish.IsChecked = true;

                        if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                        {
                            imgArabicCheck.Source = ImageSource.FromFile("unCheckbox.png");
                            imgEnglishCheck.Source = ImageSource.FromFile("checkbox.png");
                            engFlag = true;
                            arbFlag = false;

                        checkboxArabic.IsEnabled = false;
                        checkboxEnglish.IsEnabled = false;

                    }
                }
                }
                else
                {
                    CrossSettings.Current.AddOrUpdateValue("Language", "English");
                    checkboxArabic.IsChecked = false;
                    checkboxEnglish.IsChecked = true;

                    if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                    {
                        imgArabicCheck.Source = ImageSource.FromFile("unCheckbox.png");
                        imgEnglishCheck.Source = ImageSource.FromFile("checkbox.png");
                    }
                
            }
        }

        /// <summary>
        /// On iOS only the images and flags change. On Android the two checkboxes act like radio
        /// buttons: unchecking Arabic while English is unchecked checks Arabic again, so one
        /// language always stays selected, and checking Arabic unchecks English. That uncheck
        /// raises onCheckedEnglish, which then finds only Arabic checked and does nothing.
        /// </summary>
        private void onCheckedArabic(object sender, EventArgs e)
        {
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                imgArabicCheck.Source = ImageSource.FromFile("checkbox.png");
                imgEnglishCheck.Source = ImageSource.FromFile("unCheckbox.png");
                arbFlag = true;
                engFlag = false;
            }
            else
            {
                if (!isInitialized)
                    return;
                if (!checkboxArabic.IsChecked && !checkboxEnglish.IsChecked)
                {
                    checkboxArabic.IsChecked = true;
                    return;
                }
                if ((checkboxEnglish.IsChecked && checkboxArabic.IsChecked))
                {
                    checkboxEnglish.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// Mirror of onCheckedArabic with the two languages swapped.
        /// </summary>
        private void onCheckedEnglish(object sender, EventArgs e)
        {
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                imgArabicCheck.Source = ImageSource.FromFile("unCheckbox.png");
                imgEnglishCheck.Source = ImageSource.FromFile("checkbox.png");
                engFlag = true;
                arbFlag = false;
            }
            else
            {
                if (!isInitialized)
                    return;
                if (!checkboxArabic.IsChecked && !checkboxEnglish.IsChecked)
                {
                    checkboxEnglish.IsChecked = true;
                    return;
                }
                if ((checkboxArabic.IsChecked && checkboxEnglish.IsChecked))
                {
                    checkboxArabic.IsChecked = false;
                    return;
                }
            }
        }
        /// <summary>
        /// Clears the selection right away, so a row can be tapped again without staying selected.
        /// </summary>
        private void onSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e == null)
                return;
            ((ListView)sender).SelectedItem = null;
        }
        /// <summary>
        /// iOS decides from arbFlag alone; Android decides from the Arabic checkbox, with arbFlag
        /// also counted. The choice goes both to persistent settings and to Constraints.Language,
        /// which other code here reads, such as the Arabic layout check in the constructor.
        /// </summary>
        private async void OnOkTapped(object sender, EventArgs args)
        {

            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                if (arbFlag)
                {
                    CrossSettings.Current.AddOrUpdateValue("Language", "Arabic");
                    Constraints.Language = "Arabic";
                }
                else
                {
                    CrossSettings.Current.AddOrUpdateValue("Language", "English");
                    Constraints.Language = "English";
                }
            }
            else
            {
                if (checkboxArabic.IsChecked || arbFlag)
                {
                    CrossSettings.Current.AddOrUpdateValue("Language", "Arabic");
                    Constraints.Language = "Arabic";
                }
                else
                {
                    CrossSettings.Current.AddOrUpdateValue("Language", "English");
                    Constraints.Language = "English";
                }
            }
            ILocalize localize = DependencyService.Get<ILocalize>();
            // AppResources.Culture is set before the new main page is created, so its resource
            // lookups use the new language.
            AppResources.Culture = localize.SetCurrentCultureInfo();
            localize.SetLocale(AppResources.Culture);

            await UIHelper.SetLoading(true, "");

            // Replacing MainPage rebuilds the navigation stack, so pages are created again under
            // the new culture and language setting.
            Application.Current.MainPage = new MasterPage(new MainPage());

        }
	}
}
