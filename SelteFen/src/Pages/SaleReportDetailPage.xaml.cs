/*
 * Builds a five-column sales report table from the passed sales records and shows it as the page's
 * binding context. The constructor fills the collection with a header row of localized labels
 * followed by one row per record, and only then binds it. For Arabic, every row lists its columns
 * in reverse order and the main stack is rotated. Tapping a row only clears the list's selection.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelteFen.Utility;
using SelteFen.Models;
using System.Collections.ObjectModel;
using SelteFen.CustomControls;
using Syncfusion.XForms.Buttons;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleReportDetailPage : ContentPage
    {
        /// <summary>
        /// Index 0 is always the header row and data rows follow. It is filled completely before it
        /// becomes the binding context.
        /// </summary>
        readonly IList<SaleReportModel> model = new ObservableCollection<SaleReportModel>();
        protected async override void OnAppearing()
        {
            base.OnAppearing();
        }
        public SaleReportDetailPage(List<SalesReport> salesReports)
        {
            // InitializeComponent must run first, because it assigns named elements such as
            // stkMain that are used below.
            this.InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            // The rows are created before the BindingContext is set, so the bound list already
            // holds every row when binding happens.
            CreateSaleReportList(salesReports);
            this.BindingContext = model;
            if (Constraints.Language == "Arabic")
            {
                // Turning the whole stack 180 degrees around the Y axis mirrors the horizontal
                // layout for Arabic, together with the reversed column order built in
                // CreateSaleReportList.
                stkMain.RotateYTo(-180);
            }
            // Clears the loading state once the table is built.
            UIHelper.SetLoading(false, "");
        }
        private void CreateSaleReportList(List<SalesReport> salesReports)
        {
            // The device width minus 20 is split evenly across the five columns; a width of 400
            // gives 76 per column.
            double width = ((Constraints.DeviceWidth) - 20) / 5;
            // Each row is one twentieth of the device height; a height of 800 gives rows of 40.
            double height = (Constraints.DeviceHeight / 20);
            if (Constraints.Language == "Arabic")
            {
                // The header uses the same column order as the data rows in this branch, Amount
                // first and Category last, which is the reverse of the other branch.
                model.Add(new SaleReportModel()
                {
                    ItemFirst = SelteFen.Resources.AppResources.lblAmount,
                    ItemSecond = SelteFen.Resources.AppResources.lblQuantity,
                    ItemThird = SelteFen.Resources.AppResources.lblProduct,
                    ItemFourth = SelteFen.Resources.AppResources.lblMerchantName,
                    ItemFifth = SelteFen.Resources.AppResources.lblCategory,
                    ListItemHeight = height,
                    ListItemWidth = width,
                });
                foreach (SalesReport item in salesReports)
                {
                    // Rows with zero or negative quantity are left out. The header is still added
                    // when the input list is empty or every record is filtered out.
                    if (item.Quantity > 0)
                    {
                        model.Add(new SaleReportModel()
                        {
                            ItemFirst = Functions.CurrencyFormat((item.TotalAmount / 1000).ToString()),
                            ItemSecond = item.Quantity.ToString(),
                            ItemThird = item.ProductName,
                            ItemFourth = item.Merchant,
                            ItemFifth = item.ProductCategoryName,
                            ListItemHeight = height,
                            ListItemWidth = width,
                        });
                    }
                }
            }
            else
            {
                model.Add(new SaleReportModel()
                {
                    ItemFirst = SelteFen.Resources.AppResources.lblCategory,
                    ItemSecond = SelteFen.Resources.AppResources.lblMerchantName,
                    ItemThird = SelteFen.Resources.AppResources.lblProduct,
                    ItemFourth = SelteFen.Resources.AppResources.lblQuantity,
                    ItemFifth = SelteFen.Resources.AppResources.lblAmount,
                    ListItemHeight = height,
                    ListItemWidth = width,
                });
                foreach (SalesReport item in salesReports)
                {
                    if (item.Quantity > 0)
                    {
                        model.Add(new SaleReportModel()
                        {
                            ItemFirst = item.ProductCategoryName,
                            ItemSecond = item.Merchant,
                            ItemThird = item.ProductName,
                            ItemFourth = item.Quantity.ToString(),
                            ItemFifth = Functions.CurrencyFormat((item.TotalAmount / 1000).ToString()),
                            ListItemHeight = height,
                            ListItemWidth = width,
                        });
                    }
                }
            }
        }
        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null removes the selection highlight, so the table acts as a
            // read-only display.
            if (e == null)
                return;
            ((ListView)sender).SelectedItem = null;
        }
    }
}
