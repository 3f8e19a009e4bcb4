/*
 * Builds a stock report page from serial tracking reports. The constructor fills four model labels
 * with product name, amount, order id and network, and sizes the header and model rows as four
 * equal columns. For Arabic the label order is reversed and the main stack is mirrored. Finally
 * the loading indicator is cleared.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelteFen.Localization;
using SelteFen.Models;
using SelteFen.Utility;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StockReportPage : ContentPage
    {
        protected async override void OnAppearing()
        {
            base.OnAppearing();
        }
        public StockReportPage(IList<SerialTrackingReport> result)
        {
            // With a device width of 450, each column gets (450 - 50) / 4 = 100, and each row gets
            // a tenth of the device height.
            double width = (Constraints.DeviceWidth - 50) / 4;
            double height = Constraints.DeviceHeight / 10;
            InitializeComponent();

            foreach (var item in result)
            {
                // Arabic fills the same four labels in reverse column order.
                if (Constraints.Language == "Arabic") {
                    lblModelFirst.Text = item.Network;
                    lblModelSecond.Text = item.OrderId.ToString();
                    // In both branches the amount is divided by 1000 before currency formatting.
                    lblModelThird.Text = Functions.CurrencyFormat((item.Amount / 1000).ToString());
                    lblModelFourth.Text = item.ProductName;
                }
                else
                {
                    lblModelFirst.Text = item.ProductName;
                    lblModelSecond.Text = Functions.CurrencyFormat((item.Amount / 1000).ToString());
                    lblModelThird.Text = item.OrderId.ToString();
                    lblModelFourth.Text = item.Network;
                }
            }
            stkHeader.HeightRequest = height;
            lblFirst.WidthRequest = width;
            lblSecond.WidthRequest = width;
            lblThird.WidthRequest = width;
            lblFourth.WidthRequest = width;

            stkModel.HeightRequest = height;
            lblModelFirst.WidthRequest = width;
            lblModelSecond.WidthRequest = width;
            lblModelThird.WidthRequest = width;
            lblModelFourth.WidthRequest = width;
            if (Constraints.Language == "Arabic")
            {
                // A zero duration applies the Y-axis mirror at once rather than animating it.
                stkMain.RotateYTo(-180, 0);
            }
            UIHelper.SetLoading(false, "");
        }
    }
}
