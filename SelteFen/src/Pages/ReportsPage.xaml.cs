/*
 * Shows a three-row menu of stock and sales reports and opens the matching report page when a row
 * is tapped. The constructor fills an observable list of row models and binds the page to it. The
 * selection handler identifies rows by the same label strings that CreateModel writes, so the two
 * methods must stay in sync. When the language is Arabic, the layout is mirrored and the labels
 * are held in different fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelteFen.Models;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportsPage : ContentPage
    {
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            
        }

        /// <summary>
        /// Row models bound as the page's BindingContext; filled once in the constructor through
        /// CreateModel.
        /// </summary>
        readonly IList<ListReportModel> model = new ObservableCollection<ListReportModel>();

        public ReportsPage()
        {
            InitializeComponent();
            CreateModel();

            BindingContext = model;

            if (Constraints.Language == "Arabic")
            {
                // Mirrors the main stack around the Y axis with zero duration, so Arabic shows
                // right-to-left at once without a visible animation.
                stkMain.RotateYTo(-180, 0);
            }
            // Turns off the loading indicator that onSelected switches on before pushing a page.
            UIHelper.SetLoading(false, "");
        }

        private void CreateModel()
        {
            // Each row is a ninth of the screen height, so a device height of 900 gives 100.
            double height = Constraints.DeviceHeight / 9;
            // Side padding is a twentieth of the width on each side, so a width of 400 gives 20
            // left and right.
            Thickness padding = new Thickness(Constraints.DeviceWidth / 20, 0, Constraints.DeviceWidth / 20, 0);
            if( Constraints.Language == "Arabic" )
            {
                // In Arabic, ImageName carries the label and Text carries the arrow, the reverse
                // of the English rows; onSelected relies on this split.
                model.Add(new ListReportModel() { ImageName = "إجمالي تقرير الأسهم", Text = "<", FrameHeight = height, FramePadding = padding });
                model.Add(new ListReportModel() { ImageName = "بيع التقرير", Text = "<", FrameHeight = height, FramePadding = padding });
                model.Add(new ListReportModel() { ImageName = "تتبع الأسهم", Text = "<", FrameHeight = height, FramePadding = padding });
            }
            else
            {
                model.Add(new ListReportModel() { ImageName = ">", Text = "Total Stock Report", FrameHeight = height, FramePadding = padding });
                model.Add(new ListReportModel() { ImageName = ">", Text = "Sale Report", FrameHeight = height, FramePadding = padding });
                model.Add(new ListReportModel() { ImageName = ">", Text = "Stock Tracking", FrameHeight = height, FramePadding = padding });
            }

            
        }

        private async void onSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var listView = (ListView)sender;
            if (listView.SelectedItem!=null) {
                ListReportModel selected = (ListReportModel)e.SelectedItem;
                if (Constraints.Language == "Arabic")
                {
                    // Arabic rows are matched on ImageName because that field holds their label.
                    switch (selected.ImageName)
                    {
                        case "إجمالي تقرير الأسهم":
                            await UIHelper.SetLoading(true, "");
                            await Navigation.PushAsync(new TotalStockPage());
                            break;
                        case "بيع التقرير":
                            await UIHelper.SetLoading(true, "");
                            await Navigation.PushAsync(new SaleReportPage());
                            break;
                        case "تتبع الأسهم":
                            await UIHelper.SetLoading(true, "");
                            await Navigation.PushAsync(new StockTrackingPage());
                            break;
                    }
                }
                else
                {
                    // English rows are matched on Text; a label with no case here does nothing.
                    switch (selected.Text)
                    {
                        case "Total Stock Report":
                            await UIHelper.SetLoading(true, "");
                            await Navigation.PushAsync(new TotalStockPage());
                            break;
                        case "Sale Report":
                            await UIHelper.SetLoading(true, "");
                            await Navigation.PushAsync(new SaleReportPage());
                            break;
                        case "Stock Tracking":
                            await UIHelper.SetLoading(true, "");
                            await Navigation.PushAsync(new StockTrackingPage());
                            break;
                    }
                }
                
            }
            // Clearing the selection lets the same row be tapped again; it also raises this
            // handler with a null item, which the check above ignores.
            listView.SelectedItem = null;
        }
    }
}
