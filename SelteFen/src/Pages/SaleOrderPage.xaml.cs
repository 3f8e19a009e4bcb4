/*
 * Shows a dealer's stock for a sale order. The constructor sizes the page from the device, fills
 * the merchant picker from the stored merchant list and subscribes to warning messages.
 * OnAppearing then turns the stock response passed in into accordion sections, one per product
 * with quantity above zero. The main, header and button stacks stay hidden until a merchant is
 * first picked, and only after OnAppearing has found stock. The submit image looks up the picked
 * dealer's code and opens the confirmation page when Constraints.SaleOrderModel holds entries.
 * FindMerchantId and FindProduct read JSON lists kept in the app settings, and FindProduct also
 * sets the Category field that OnAppearing reads right after it.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelteFen.CustomControls;
using SelteFen.Models;
using SelteFen.Utility;
using SelteFen.Resources;
using Plugin.Settings;
using Plugin.Geolocator;
using System.Net.Http;
using Plugin.Geolocator.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Newtonsoft.Json;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaleOrderPage : ContentPage
    {
        /// <summary>
        /// Page that currently receives the section messages; it is static so that a new page can
        /// unsubscribe the one before it.
        /// </summary>
        static SaleOrderPage subscriber;
        /// <summary>
        /// Stock response handed to the constructor and read by OnAppearing; a null value is
        /// treated as a failed service connection.
        /// </summary>
        GetPhysicalStockResponseModel result = new GetPhysicalStockResponseModel();
        ViewModel viewModel = new ViewModel();
        /// <summary>
        /// Binding context for the accordion: its List property is the ItemsSource the view binds
        /// to.
        /// </summary>
        public class ViewModel
        {
            public List<Section> List { get; set; }
        }

        /// <summary>
        /// One accordion row. TitleFirst, TitleSecond and TitleThird carry the category, product
        /// description and quantity, Id carries the product id as text, and stkSection is the
        /// content shown when the row opens.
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
        /// Set by FindProduct to the description of the category where the product was found, and
        /// read straight after each call.
        /// </summary>
        string Category = "";
        public SaleOrderPage(GetPhysicalStockResponseModel Result)
        {
            // When Constraints.PageFlag is false the whole body is skipped, InitializeComponent
            // included.
            if (Constraints.PageFlag)
            {
                List<string> merchants = new List<string>();
                // Width of each of the three header columns: for a device width of 400, (360 - 30)
                // / 3 = 110.
                double SectionWidth = (Constraints.DeviceWidth * 9 / 10 - 30) / 3;
                InitializeComponent();
                // Starts a new, empty order list shared through Constraints; the submit button
                // needs at least one entry in it.
                Constraints.SaleOrderModel = new List<SaleOrderDetails>();
                result = Result;
                // The stored "Merchants" setting holds a JSON array of dealers; when it is absent
                // the list is empty.
                List<Merchant> DealerMerchant = JsonConvert.DeserializeObject<List<Merchant>>(CrossSettings.Current.GetValueOrDefault("Merchants", "")) ?? new List<Merchant>();
                foreach (Merchant m in DealerMerchant)
                {
                    merchants.Add(m.DealerName);
                }
                // The picker shows dealer names only; FindMerchantId maps the chosen name back to
                // a dealer code.
                picker.DataSource = merchants;
                picker.SuggestionMode = Syncfusion.SfAutoComplete.XForms.SuggestionMode.StartsWith;
                picker.ShowSuggestionsOnFocus = true;
                picker.TextSize = 12;
                picker.DropDownTextSize = 11;

                stkHeader.Padding = new Thickness(0, 10, Constraints.DeviceWidth / 10, 10);
                // Equal side padding of width * 1.7 / 9.5, about 71.6 on each side for a width of
                // 400.
                stkPicker.Padding = new Thickness((Constraints.DeviceWidth * 1.7 / 9.5), 10, (Constraints.DeviceWidth * 1.7 / 9.5), 10);


                // For a height of 800 and a width of 400, the frame gets 640 / 15, about 42.7
                // high, and 2000 / 6.7, about 298.5 wide.
                pickerFrame.HeightRequest = (Constraints.DeviceHeight * 0.8) / 15;
                pickerFrame.WidthRequest = (Constraints.DeviceWidth * 5) / 6.7;
                lblCategory.Text = AppResources.lblCategory;
                lblProduct.Text = AppResources.lblProduct;
                lblQuantity.Text = AppResources.lblQuantity;
                lblCategory.WidthRequest = SectionWidth;
                lblProduct.WidthRequest = SectionWidth;
                lblQuantity.WidthRequest = SectionWidth;
                lblCategory.HeightRequest = 40;
                lblProduct.HeightRequest = 40;
                lblQuantity.HeightRequest = 40;
                // With the same sizes the submit image is 175 wide and about 59.3 high.
                imgBtn.WidthRequest = (Constraints.DeviceWidth * 2.8 / 6.4);
                imgBtn.HeightRequest = (Constraints.DeviceHeight * 0.8) / 10.8;
                // Tablets get taller header labels and a larger font.
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    lblCategory.HeightRequest = 65;
                    lblProduct.HeightRequest = 65;
                    lblQuantity.HeightRequest = 65;
                    lblCategory.FontSize = 20;
                    lblProduct.FontSize = 20;
                    lblQuantity.FontSize = 20;
                }
                // The accordion is built in code. Each Section's properties are bound by name to
                // the matching section view properties, and the items come from the List of the
                // binding context set in OnAppearing.
                var template = new DataTemplate(typeof(DefaultStackTemplate));
                view = new AccordionStackView(template);

                view.SetBinding(AccordionStackView.ItemsSourceProperty, "List");
                view.Template.SetBinding(SelteFen.CustomControls.AccordionStackSectionView.TitleFirstProperty, "TitleFirst");
                view.Template.SetBinding(SelteFen.CustomControls.AccordionStackSectionView.TitleSecondProperty, "TitleSecond");
                view.Template.SetBinding(SelteFen.CustomControls.AccordionStackSectionView.TitleThirdProperty, "TitleThird");
                view.Template.SetBinding(SelteFen.CustomControls.AccordionStackSectionView.ProductIdProperty, "Id");
                view.Template.SetBinding(SelteFen.CustomControls.AccordionStackSectionView.ItemsSourceProperty, "stkSection");

                view.VerticalOptions = LayoutOptions.StartAndExpand;


                stkMain.Children.Add(view);
                // These stay hidden until OnPickerSelectedValue reveals them.
                stkMain.IsVisible = false;
                stkButton.IsVisible = false;
                stkHeader.IsVisible = false;
                // Each warning handler shows its alert only while Constraints.PageFlag is false,
                // then sets it back to true. So a sender must clear the flag before each message,
                // and at most one alert appears per clear.
                // Only the newest page answers the sections' messages; the one before it is no
                // longer shown.
                if (subscriber != null)
                    foreach (var message in new[] { "FromTo<", "EmptyField", "SerialAvailable", "OutofStock", "CameraPermission" })
                        MessagingCenter.Unsubscribe<SaleOrderPage>(subscriber, message);
                subscriber = this;
                MessagingCenter.Subscribe<SaleOrderPage>(this, "FromTo<", (sender) =>
                {
                    if (!Constraints.PageFlag)
                    {
                        DisplayAlert(AppResources.warningInfo, AppResources.warningInvalidSerial, AppResources.warningOk);
                        Constraints.PageFlag = true;
                    }
                });
                MessagingCenter.Subscribe<SaleOrderPage>(this, "EmptyField", (sender) =>
                {
                    if (!Constraints.PageFlag)
                    {
                        DisplayAlert(AppResources.warningInfo, AppResources.warningMissingField, AppResources.warningOk);
                        Constraints.PageFlag = true;
                    }
                });
                MessagingCenter.Subscribe<SaleOrderPage>(this, "SerialAvailable", (sender) =>
                {
                    if (!Constraints.PageFlag)
                    {
                        DisplayAlert(AppResources.warningInfo, AppResources.warningSerialAvailable, AppResources.warningOk);
                        Constraints.PageFlag = true;
                    }
                });
                MessagingCenter.Subscribe<SaleOrderPage>(this, "OutofStock", (sender) =>
                {
                    if (!Constraints.PageFlag)
                    {
                        DisplayAlert(AppResources.warningInfo, AppResources.warningOutofStock, AppResources.warningOk);
                        Constraints.PageFlag = true;
                    }
                });
                // Unlike the other handlers, this one waits for the user's answer. The flag is set
                // back only after that, and after the camera permission request if the user
                // accepts.
                MessagingCenter.Subscribe<SaleOrderPage>(this, "CameraPermission", async (sender) =>
                {
                    if (!Constraints.PageFlag)
                    {
                        var action = await DisplayAlert(AppResources.warningInfo, AppResources.warningCameraPermission, AppResources.warningAccept, AppResources.warningDecline);
                        if (action == true)
                        {
                            await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                        }
                        Constraints.PageFlag = true;
                    }

                });
                // For Arabic the page is turned 180 degrees about the Y axis to mirror it, and the
                // submit image is swapped for its Arabic version.
                if (Constraints.Language == "Arabic")
                {
                    this.RotateYTo(180);
                    imgBtn.Source = "submitArabic.png";
                }
                // Turns the loading indicator off once the page is built.
                UIHelper.SetLoading(false, "");
            }
        }

        /// <summary>
        /// Reveals the stacks on the first merchant selection after OnAppearing found stock.
        /// visibleFlag is then cleared, so later selections change nothing here.
        /// </summary>
        void OnPickerSelectedValue(object sender, Syncfusion.SfAutoComplete.XForms.SelectionChangedEventArgs args)
        {
            if (visibleFlag)
            {
                stkMain.IsVisible = true;
                stkButton.IsVisible = true;
                stkHeader.IsVisible = true;
                lblMerchant.IsVisible = false;
                visibleFlag = false;
            }
        }
        /// <summary>
        /// Returns the DealerCode of the first merchant whose DealerName equals the name. It
        /// returns null when the setting is missing or empty, parses to null, or has no such name.
        /// In that last case Find returns null and reading DealerCode throws, which the catch turns
        /// into null.
        /// </summary>
        private string FindMerchantId(string MerchantName)
        {
            string merchantId = "";
            string merchantsJson = CrossSettings.Current.GetValueOrDefault("Merchants", null);

            if (!String.IsNullOrEmpty(merchantsJson))
            {
                List<Merchant> merchants = JsonConvert.DeserializeObject<List<Merchant>>(merchantsJson);
                if (merchants == null)
                    return null;
                try
                {
                    merchantId = merchants.Find(x => x.DealerName == MerchantName).DealerCode;
                }
                catch (Exception e)
                {
                    merchantId = null;
                }

            }
            else
            {
                merchantId = null;
            }
            return merchantId;
        }
        /// <summary>
        /// Searches the stored product categories in order and returns the first product with the
        /// id, setting Category to that category's description. A category with a null product list
        /// throws inside the try and is skipped. When categories exist but none has the product,
        /// the last search leaves product null.
        /// </summary>
        private Product FindProduct(int Id)
        {
            Product product = new Product();

            string productsJson = CrossSettings.Current.GetValueOrDefault("Products", null);

            if (!String.IsNullOrEmpty(productsJson))
            {
                List<ProductCategory> categories = JsonConvert.DeserializeObject<List<ProductCategory>>(productsJson);
                if (categories == null)
                    return null;
                foreach (ProductCategory item in categories)
                {
                    try
                    {
                        product = item.Products.Find(x => x.Id == Id);
                    }
                    catch (Exception e)
                    {
                        product = null;
                    }

                    if (product != null)
                    {
                        Category = item.Description;
                        break;
                    }
                }
            }
            else
            {
                product = null;
            }
            return product;
        }
        /// <summary>
        /// Submit handler: shows the loading indicator, maps the picked name to a dealer code and
        /// opens SaleOrderConfirmationPage with a default Position and that code.
        /// </summary>
        async void OnImageClicked(object sender, EventArgs args)
        {
            try
            {
                await UIHelper.SetLoading(true, "");
                // If nothing is selected, SelectedValue is null and ToString throws. The catch
                // below clears the loading indicator and tells the user.
                string merchant = picker.SelectedValue.ToString();
                string merchantId = FindMerchantId(merchant);

                // Navigation needs both a dealer code and at least one order line. A missing code
                // asks the user to log in again, while an empty order shows the no-product
                // warning. Loading is cleared here only on those two paths.
                if (merchantId != null && Constraints.SaleOrderModel != null && Constraints.SaleOrderModel.Count > 0)
                {
                    await Navigation.PushAsync(new SaleOrderConfirmationPage(new Position(), merchantId));

                }
                else if (merchantId == null)
                {
                    await UIHelper.SetLoading(false, "");
                    await DisplayAlert(AppResources.warningInfo, AppResources.warningReLogin, AppResources.warningOk);
                }
                else
                {
                    await UIHelper.SetLoading(false, "");
                    await DisplayAlert(AppResources.warningInfo, AppResources.warningNoProduct, AppResources.warningOk);

                }
            }
            catch (System.Exception e)
            {
                await UIHelper.SetLoading(false, "");
                await DisplayAlert(AppResources.warningInfo, AppResources.warningWrong, AppResources.warningOk);
            }
        }
        /// <summary>
        /// Set by OnAppearing when the response has stock, so that the first merchant pick can
        /// reveal the page.
        /// </summary>
        bool visibleFlag = false;
        AccordionStackView view;
        /// <summary>
        /// Runs each time the page comes into view, so the sections are rebuilt from the same
        /// response and visibleFlag is set again.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {

                // Status 0 is treated as success.
                if (result != null && result.Status == 0)
                {
                    if (result.DealerProductStocks != null && result.DealerProductStocks.Count > 0)
                    {
                        visibleFlag = true;
                        var Sections = new List<Section>();
                        foreach (var item in result.DealerProductStocks)
                        {
                            // Items with zero or negative quantity get no section.
                            if (item.Quantity > 0)
                            {
                                StackLayout stkSection = new StackLayout();
                                stkSection.VerticalOptions = LayoutOptions.CenterAndExpand;
                                stkSection.Orientation = StackOrientation.Horizontal;
                                stkSection.HorizontalOptions = LayoutOptions.FillAndExpand;
                                // Each section holds two radio buttons, with the from-to one
                                // checked by default, spaced a third of the device width apart.
                                stkSection.Spacing = Constraints.DeviceWidth / 3;
                                var fromTo = new CustomRadioButton();
                                fromTo.Text = AppResources.lblFromTo;
                                fromTo.IsChecked = true;
                                var oneByOne = new CustomRadioButton();
                                oneByOne.Text = AppResources.lblOneByOne;
                                oneByOne.IsChecked = false;

                                stkSection.Children.Add(fromTo);
                                stkSection.Children.Add(oneByOne);
                                // FindProduct also sets Category, which the section below takes as
                                // its first title.
                                Product product = FindProduct(item.Id);
                                if (product != null)
                                {
                                    try
                                    {
                                        Sections.Add(new Section
                                        {
                                            TitleFirst = Category,
                                            TitleSecond = product.Description,
                                            TitleThird = (item.Quantity).ToString(),
                                            Id = item.Id.ToString(),
                                            stkSection = stkSection,
                                        });
                                    }
                                    catch (Exception e)
                                    {
                                        // If adding fails, the alert is shown and the method
                                        // returns before any sections are bound.
                                        await DisplayAlert(AppResources.warningInfo, AppResources.warningWrong, AppResources.warningOk);
                                        return;
                                    }

                                }
                                else
                                {
                                    // When no product matches, the category and product titles are
                                    // left blank and only the quantity and id are shown.
                                    Sections.Add(new Section
                                    {
                                        TitleFirst = "",
                                        TitleSecond = "",
                                        TitleThird = (item.Quantity).ToString(),
                                        Id = item.Id.ToString(),
                                        stkSection = stkSection,
                                    });
                                }

                            }
                        }
                        // Binding the view model fills the accordion. If every item had zero
                        // quantity, an empty list is bound while visibleFlag is already set.
                        viewModel.List = Sections;
                        view.BindingContext = viewModel;
                    }
                    else
                    {
                        // With no stock lines visibleFlag stays false, so picking a merchant never
                        // shows the order stacks.
                        await DisplayAlert(AppResources.warningInfo, AppResources.warningNoProduct, AppResources.warningOk);
                    }
                }
                else if (result != null)
                {
                    // Shows the server's message. The listed response codes also replace the whole
                    // navigation stack with a new login page.
                    await DisplayAlert(AppResources.warningInfo, result.Message, AppResources.warningOk);
                    if (result.ResponseCode == "USR0001" || result.ResponseCode == "USR0006" || result.ResponseCode == "USR0008" || result.ResponseCode == "USR0009" || result.ResponseCode == "USR0010")
                        Application.Current.MainPage = new NavigationPage(new LoginPage());
                }
                else
                {
                    // A null response means no data was received; disabling the picker keeps the
                    // order stacks hidden from then on.
                    await DisplayAlert(AppResources.warningInfo, AppResources.warningServiceConnection, AppResources.warningOk);
                    picker.IsEnabled = false;
                }
            }
            catch (Exception e)
            {

            }


        }
    }
}
