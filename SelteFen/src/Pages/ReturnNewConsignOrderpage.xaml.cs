/*
 * Shows a dealer's physical stock as an accordion of sections, one per stocked product, for
 * returning a consignment order. The constructor sizes the header from the device dimensions and
 * wires an accordion view to a view model. OnAppearing then turns the stock response passed to the
 * constructor into sections. FindProduct looks up each product's name and category in a product
 * catalogue stored as JSON in settings. FindProduct leaves the category description in the
 * Category field, and OnAppearing reads it straight after each lookup.
 */
using System;
namespace SelteFen.Pages
{
    using Newtonsoft.Json;
    using Plugin.Settings;
    using System.Collections.Generic;
    using System.Linq;
    using SelteFen.CustomControls;
    using SelteFen.Models;
    using SelteFen.Resources;
    using SelteFen.Utility;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReturnNewConsignOrderpage : ContentPage
    {
        /// <summary>
        /// One accordion row: the three header texts, the product id and the body layout shown when
        /// the row expands.
        /// </summary>
        public class Section
        {
            public string TitleFirst { get; set; }
            public string TitleSecond { get; set; }
            public string TitleThird { get; set; }
            public string Id { get; set; }
            public StackLayout stkSection { get; set; }

        }
        /// <summary>
        /// Binding source for the accordion; its List property is read by the "List" path set in
        /// the constructor.
        /// </summary>
        public class ViewModel
        {
            public List<Section> List { get; set; }
        }

        AccordionStackView view;
        Models.GetPhysicalStockResponseModel result = new Models.GetPhysicalStockResponseModel();
        ViewModel viewModel = new ViewModel();
        Plugin.Geolocator.Abstractions.Position location = new Plugin.Geolocator.Abstractions.Position();
        /// <summary>
        /// Set as a side effect of FindProduct when a product is found; it holds the last matched
        /// product's category description.
        /// </summary>
        string Category = "";
        public ReturnNewConsignOrderpage(Models.GetPhysicalStockResponseModel Result)
        {
            // Splits 90% of the width, less 30 for margins, into three header columns; a 400-wide
            // device gives (360 - 30) / 3 = 110 per column.
            double cellWidth = (Constraints.DeviceWidth * 9 / 10 - 30) / 3;
            InitializeComponent();
            BackgroundColor = Color.White;
            // Replaces the shared return-detail list, so each new page starts with no return
            // lines.
            Constraints.ReturnOrderDetail = new List<Models.ReturnOrderDetail>();
            result = Result;
            // The right padding is a tenth of the device width, for example 40 on a 400-wide
            // device.
            stkHeader.Padding = new Thickness(0, 10, (Constraints.DeviceWidth / 10), 10);
            lblCategory.Text = AppResources.lblCategory;
            lblProduct.Text = AppResources.lblProduct;
            lblQuantity.Text = AppResources.lblQuantity;
            lblCategory.WidthRequest = cellWidth;
            lblProduct.WidthRequest = cellWidth;
            lblQuantity.WidthRequest = cellWidth;
            lblCategory.HeightRequest = 40;
            lblProduct.HeightRequest = 40;
            lblQuantity.HeightRequest = 40;
            // Sizes the image button as fractions of the screen: 2.8/6.4 of the width and 0.8/10.8
            // of the height.
            imgBtn.WidthRequest = Constraints.DeviceWidth * 2.8 / 6.4;
            imgBtn.HeightRequest = Constraints.DeviceHeight * 0.8 / 10.8;
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                lblCategory.HeightRequest = 65;
                lblProduct.HeightRequest = 65;
                lblQuantity.HeightRequest = 65;
                lblCategory.FontSize = 20;
                lblProduct.FontSize = 20;
                lblQuantity.FontSize = 20;
            }
            DataTemplate dataTemplate = new DataTemplate(typeof(DefaultStackTemplate));
            view = new AccordionStackView(dataTemplate);
            // These bindings resolve by string path against Section and ViewModel property names,
            // so renaming those properties breaks the binding without a compile error.
            view.SetBinding(AccordionStackView.ItemsSourceProperty, "List");
            view.Template.SetBinding(AccordionStackSectionView.TitleFirstProperty, "TitleFirst");
            view.Template.SetBinding(AccordionStackSectionView.TitleSecondProperty, "TitleSecond");
            view.Template.SetBinding(AccordionStackSectionView.TitleThirdProperty, "TitleThird");
            view.Template.SetBinding(AccordionStackSectionView.ProductIdProperty, "Id");
            view.Template.SetBinding(AccordionStackSectionView.ItemsSourceProperty, "stkSection");
            view.VerticalOptions = LayoutOptions.StartAndExpand;
            stkMain.Children.Add(view);
            if (Constraints.Language == "Arabic")
            {
                // Mirrors the whole page around its vertical axis for right-to-left layout.
                this.RotateYTo(180);
            }
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // A Status of 0 is the only case that builds the list. Any other non-null result
                // shows the server's message.
                if (result != null && result.Status == 0)
                {
                    if (result.DealerProductStocks != null && result.DealerProductStocks.Count > 0)
                    {
                        List<Section> list = new List<Section>();
                        foreach (DealerProductStock dealerProductStock in result.DealerProductStocks)
                        {
                            // Stock lines with zero or negative quantity get no section.
                            if (dealerProductStock.Quantity > 0)
                            {
                                StackLayout stkSection = new StackLayout();
                                stkSection.VerticalOptions = LayoutOptions.CenterAndExpand;
                                stkSection.Orientation = StackOrientation.Horizontal;
                                stkSection.HorizontalOptions = LayoutOptions.FillAndExpand;
                                // Spacing is a third of the device width, which pushes the two
                                // radio buttons toward opposite sides of the row.
                                stkSection.Spacing = Constraints.DeviceWidth / 3;
                                CustomRadioButton rdFromTo = new CustomRadioButton();
                                rdFromTo.Text = AppResources.lblFromTo;
                                rdFromTo.IsChecked = true;
                                CustomRadioButton rdOneByOne = new CustomRadioButton();
                                rdOneByOne.Text = AppResources.lblOneByOne;
                                rdOneByOne.IsChecked = false;
                                stkSection.Children.Add(rdFromTo);
                                stkSection.Children.Add(rdOneByOne);
                                // Must run before the Section is built, because TitleFirst reads
                                // the Category field that this call sets.
                                Product product = FindProduct(dealerProductStock.Id);
                                if (product != null)
                                {
                                    try
                                    {
                                        // Stock Id 5 with quantity 3 found in a category gives
                                        // TitleFirst set to that category's description,
                                        // TitleSecond set to the product description, TitleThird
                                        // "3" and Id "5".
                                        list.Add(new Section
                                        {
                                            TitleFirst = Category,
                                            TitleSecond = product.Description,
                                            TitleThird = dealerProductStock.Quantity.ToString(),
                                            Id = dealerProductStock.Id.ToString(),
                                            stkSection = stkSection
                                        });
                                    }
                                    catch (Exception ex)
                                    {
                                        await UIHelper.SetLoading(false);
                                        await DisplayAlert(AppResources.warningInfo, AppResources.warningWrong, AppResources.warningOk);
                                        // Returns before the view model is bound, so no sections
                                        // are shown after this failure.
                                        return;
                                    }
                                }
                                else
                                {
                                    // A product missing from the stored catalogue still gets a row
                                    // showing its quantity, with a blank category and name.
                                    list.Add(new Section
                                    {
                                        TitleFirst = "",
                                        TitleSecond = "",
                                        TitleThird = dealerProductStock.Quantity.ToString(),
                                        Id = dealerProductStock.Id.ToString(),
                                        stkSection = stkSection
                                    });
                                }
                            }
                        }
                        // ViewModel raises no change notifications, so List must be filled before
                        // BindingContext is assigned for the view to see it.
                        viewModel.List = list;
                        view.BindingContext = viewModel;
                        await UIHelper.SetLoading(false);
                    }
                    else
                    {
                        await UIHelper.SetLoading(false);
                        await DisplayAlert(AppResources.warningInfo, AppResources.warningNoProduct, AppResources.warningOk);
                    }

                }
                else if (result != null)
                {
                    await UIHelper.SetLoading(false);
                    await DisplayAlert(AppResources.warningInfo, result.Message, AppResources.warningOk);
                    // For these response codes the navigation stack is replaced with a fresh login
                    // page after the alert is closed.
                    if (result.ResponseCode == "USR0001" || result.ResponseCode == "USR0006" || result.ResponseCode == "USR0008" || result.ResponseCode == "USR0009" || result.ResponseCode == "USR0010")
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
            catch (Exception ex)
            {
                // Any exception only clears the loading indicator; no message is shown.
                await UIHelper.SetLoading(false);
            }
        }


        async void OnImageClicked(object sender, EventArgs args)
        {
            await UIHelper.SetLoading(true);
            try
            {
                        // The only case handled here is an empty or missing sale order list, which
                        // clears loading and shows the no-product warning.
                        if (Constraints.SaleOrderModel == null || Constraints.SaleOrderModel.Count <= 0)
                        {
                            await UIHelper.SetLoading(false);
                            await DisplayAlert(AppResources.warningInfo, AppResources.warningNoProduct, AppResources.warningOk);
                        }
            }
            catch (Exception ex)
            {
                await UIHelper.SetLoading(false);
            }
        }

        /// <summary>
        /// Scans the catalogue categories in order and stops at the first product whose Id matches.
        /// It returns null when the "Products" setting is absent or empty, or when it deserializes
        /// to null.
        /// </summary>
        Product FindProduct(int Id)
        {
            Product Returnedproduct = new Product();
            var productJSON = CrossSettings.Current.GetValueOrDefault("Products", null);
            if (!string.IsNullOrEmpty(productJSON))
            {
                // The catalogue is deserialized again on every call, once for each stocked product
                // shown.
                List<ProductCategory> categories = JsonConvert.DeserializeObject<List<Models.ProductCategory>>(productJSON);
                if (categories == null)
                    return null;
                else
                {
                    foreach (ProductCategory productCategory in categories)
                    {
                        try
                        {
                            // A category with a null Products list makes Find throw. The catch
                            // treats that as not found, and the loop moves on to the next
                            // category.
                            Returnedproduct = productCategory.Products.Find(x => x.Id == Id);
                        }
                        catch (Exception ex)
                        {
                            Returnedproduct = null;
                        }
                        if (Returnedproduct != null)
                        {
                            Category = productCategory.Description;
                            break;
                        }
                    }
                }
            }
            else
            {
                Returnedproduct = null;
            }
            return Returnedproduct;
        }
    }
}
