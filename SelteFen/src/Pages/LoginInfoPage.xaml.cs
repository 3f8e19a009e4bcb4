using System;
using System.Threading.Tasks;
using SelteFen.Localization;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginInfoPage : ContentPage
    {
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Waits 1.5 seconds with the page visible before leaving it, and the wait does not
            // block the UI thread.
            await Task.Delay(1500);
            // Replacing MainPage swaps the app's root page, so this page is dropped rather than
            // pushed onto a back stack.
            Application.Current.MainPage = new MasterPage(new MainPage());
        }
        public LoginInfoPage(string DealerCode)
        {
            InitializeComponent();
            // Shows the dealer code passed in by the caller.
            lblDealer.Text = DealerCode;
            this.BackgroundImage = Constraints.LoginBackgroundImage;
        }
    }
}
