/*
 * Builds a store page whose header, merchant label and OK image are sized from shared device
 * dimensions; clicking opens this app's store listing for the current platform.
 */
using System;
using Xamarin.Forms;

namespace SelteFen.Pages {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class StorePage : global::Xamarin.Forms.ContentPage {
        
        public StorePage() {
            this.InitializeComponent();
			this.BackgroundImage = Utility.Constraints.LoginBackgroundImage;
			// With a device height of 800, top padding is 100 and bottom about 53.
			this.stkHeader.Padding = new Thickness(0,Utility.Constraints.DeviceHeight/8, 0, Utility.Constraints.DeviceHeight/15);
			this.stkHeader.HeightRequest = (Utility.Constraints.DeviceHeight)/4;
			this.lblMerchant.FontSize = (Utility.Constraints.DeviceHeight/25);
			imgOk.HeightRequest = Utility.Constraints.DeviceHeight/15.5;
			imgOk.WidthRequest = Utility.Constraints.DeviceWidth/3;

			// Only an exact "Arabic" match swaps the image; otherwise the XAML default stays.
			if(Utility.Constraints.Language=="Arabic"){
				imgOk.Source = "submitArabic.png";
			}
        }

		private void OnClicked(object sender, EventArgs args)
		{
			string url = null;

			// Other platforms leave url null, so nothing opens.
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					url = "https://itunes.apple.com/ca/app/id000000000?mt=8";
					break;
				case Device.Android:
					url = "https://play.google.com/store/apps/details?id=com.example.salesman";
					break;
			}

			if (!String.IsNullOrEmpty(url))
			{
				Device.OpenUri(new Uri(url));
			}
		}
    }
}
