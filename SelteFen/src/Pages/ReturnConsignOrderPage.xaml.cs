/*
 * Loads the dealer's physical stock from the service each time the page appears, turns each item
 * with a positive quantity into an accordion row, and on submit collects the typed return
 * quantities for a confirmation page. Each row's category and product text comes from a JSON
 * product catalogue cached in settings. The rows live in viewModel.List, which the accordion binds
 * to. Each row owns the entry whose text is read back when the submit image is tapped, so the
 * quantities a user types survive only until the next OnAppearing replaces the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using PropertyChanged;
using Syncfusion.SfAutoComplete.XForms;
using SelteFen.CustomControls;
using SelteFen.Models;
using SelteFen.Provider;
using SelteFen.Resources;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SelteFen.Utility.Constraints;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReturnConsignOrderPage : ContentPage
    {
        public class ShoppingCart
        {
            public string Nominal { get; set; }
            public string Count { get; set; }
        }

        /// <summary>
        /// Accordion built in the constructor; its rows come from viewModel.List through binding,
        /// not by direct assignment.
        /// </summary>
        private AccordionView view;

        ServiceManager<GetPhysicalStockResponseModel> stockManager = new ServiceManager<GetPhysicalStockResponseModel>();
        ServiceManager<ReturnConsignOrderResponseModel> returnOrderManager = new ServiceManager<ReturnConsignOrderResponseModel>();

        ViewModel viewModel = new ViewModel();

        /// <summary>
        /// Runs on every appearance, so the stock list is fetched again and any quantities typed
        /// earlier are discarded along with the old rows.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // The request carries the session's dealer, distributor and terminal credentials;
                // location and trace number are sent as zero, and TrackId is a fresh GUID on every
                // call.
                GetPhysicalStockRequestModel request = new GetPhysicalStockRequestModel();
                request.DealerCode = Session.DealerCode;
                request.DistributorCode = Session.DistributorCode;
                request.LanguageCode = Functions.LanguageCode();
                request.Latitude = 0;
                request.Longitude = 0;
                request.Password = Session.Password;
                request.ReserveInfo = "";
                request.TerminalCode = Session.TerminalCode;
                request.TerminalSerialNumber = Session.TerminalSerialNumber;
                request.TraceNo = 0;
                request.TrackId = Guid.NewGuid();
                request.TransactionDateTime = Functions.DateTimeToStringConverter(DateTime.Now, false);

                var resultProduct = await stockManager.Post("GetPhysicalStock", request, BaseServiceEndpoint);

                // Conditions are evaluated left to right, so a null response never reaches the
                // Count check; only status 0 with at least one stock row builds the list.
                if (resultProduct != null && resultProduct.Status == 0 && resultProduct.DealerProductStocks.Count > 0)
                {
                    List<Section> sectionList = new List<Section>();
                    foreach (var item in resultProduct.DealerProductStocks)
                    {
                        // Rows with zero or negative stock are left out, so only items that can
                        // actually be returned are offered.
                        if (item.Quantity > 0)
                        {
                            Section section = new Section();
                            section.TitleFirst = "";
                            section.TitleSecond = "";
                            section.TitleThird = item.Quantity.ToString();
                            // The stock Id is stored as a string because it is later copied
                            // unchanged into ReturnOrderDetail.ProductId.
                            section.Id = item.Id.ToString();
                            // Each row gets its own entry instance, which the template binds as
                            // ItemsSource; OnImageClicked later reads its Text as that row's
                            // return quantity.
                            section.Entry = new CustomEntry();

                            // FindProduct and FindCategory each deserialize the whole cached
                            // catalogue, so every listed item costs two parses.
                            Product product = FindProduct(item.Id);

                            if (product != null)
                            {
                                section.TitleFirst = FindCategory(item.Id);
                                section.TitleSecond = product.Description;
                            }
                            sectionList.Add(section);
                        }

                    }

                    // Assigning a new list, rather than filling the existing one, is what raises
                    // the property-changed notification that the accordion's binding listens for.
                    viewModel.List = sectionList;
                    await UIHelper.SetLoading(false, "");
                }

                else if (resultProduct != null && resultProduct.DealerProductStocks != null && resultProduct.DealerProductStocks.Count == 0)
                {
                    await UIHelper.SetLoading(false, "");
                    await DisplayAlert(AppResources.warningInfo, AppResources.warningNoProduct, AppResources.warningOk);
                    // These response codes are only checked when the stock list is empty;
                    // replacing MainPage with a login page also discards the current navigation
                    // stack.
                    if (resultProduct.ResponseCode=="USR0001" || resultProduct.ResponseCode == "USR0006" || resultProduct.ResponseCode == "USR0008" || resultProduct.ResponseCode == "USR0009" || resultProduct.ResponseCode == "USR0010")
                    {
                        Application.Current.MainPage = new NavigationPage(new LoginPage());
                    }
                }
                else if (resultProduct != null)
                {
                    await UIHelper.SetLoading(false, "");
                    await DisplayAlert(AppResources.warningInfo, resultProduct.Message, AppResources.warningOk);
                }
                else
                {
                    await UIHelper.SetLoading(false, "");
                    await DisplayAlert(AppResources.warningInfo, AppResources.warningServiceConnection, AppResources.warningOk);
                }
            }
            catch (Exception ex)
            {
                // A failure clears the loading indicator and tells the user.
                await UIHelper.SetLoading(false, "");
                await DisplayAlert(AppResources.warningInfo, AppResources.warningWrong, AppResources.warningOk);
            }
        }

        #region Product Category Thing
        /// <summary>
        /// Returns the first product with this Id across all cached categories. It returns null
        /// when there is no cached JSON, when the JSON deserializes to null, or when no category
        /// matches. An empty category array skips the loop and returns the initial blank Product,
        /// so the caller still takes its non-null branch.
        /// </summary>
        private Product FindProduct(int Id)
        {
            Product product = new Product();
            var productsJson = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("Products", null);
            if (!string.IsNullOrEmpty(productsJson))
            {
                List<ProductCategory> productList = JsonConvert.DeserializeObject<List<ProductCategory>>(productsJson);
                if (productList == null)
                {
                    return null;
                }

                foreach (var category in productList)
                {
                    try
                    {
                        // List.Find returns the first match or null. A category whose Products
                        // list is null throws here; that is caught and treated as no match, and
                        // the search moves on to the next category.
                        product = category.Products.Find(x => x.Id == Id);
                    }
                    catch (Exception ex)
                    {
                        product = null;
                    }
                    if (product != null)
                    {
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
        /// Returns the Description of the first category containing the product Id, or an empty
        /// string. A matching category with an empty Description does not stop the search. One with
        /// a null Description ends the loop, because null is not equal to the empty string, and
        /// null is returned.
        /// </summary>
        private string FindCategory(int Id)
        {
            string result = "";
            var productsJson = Plugin.Settings.CrossSettings.Current.GetValueOrDefault("Products", null);
            if (!string.IsNullOrEmpty(productsJson))
            {
                List<ProductCategory> productList = JsonConvert.DeserializeObject<List<ProductCategory>>(productsJson);
                if (productList == null)
                {
                    return "";
                }

                foreach (var category in productList)
                {
                    try
                    {
                        if (category.Products.Find(x => x.Id == Id) != null)
                        {
                            result = category.Description;
                        }
                    }
                    catch (Exception ex)
                    {
                        result = "";
                    }
                    if (result != "")
                    {
                        break;
                    }
                }
            }
            else
            {
                result = "";
            }
            return result;
        }
        #endregion

        /// <summary>
        /// One accordion row: TitleFirst is the category, TitleSecond the product description,
        /// TitleThird the stock quantity, and Entry the input for the quantity to return.
        /// </summary>
        public class Section
        {
            public string TitleFirst { get; set; }
            public string TitleSecond { get; set; }
            public string TitleThird { get; set; }
            public string Id { get; set; }
            public CustomEntry Entry { get; set; }
        }

        /// <summary>
        /// PropertyChanged.Fody weaves change notification into the setters, so replacing List
        /// updates the UI. Adding or removing items in the existing list raises nothing, since
        /// List&lt;T&gt; is not observable.
        /// </summary>
        [AddINotifyPropertyChangedInterface]
        public class ViewModel
        {
            public List<Section> List { get; set; } = new List<Section>();

        }

        /// <summary>
        /// The whole layout is built in code: a header row, the accordion, a spacer and the submit
        /// image, stacked vertically.
        /// </summary>
        public ReturnConsignOrderPage()
        {
            InitializeComponent();

            StackLayout main = new StackLayout { Orientation = StackOrientation.Vertical };



            AbsoluteLayout absolute = new AbsoluteLayout();

            StackLayout headerCell = new StackLayout { Orientation = StackOrientation.Horizontal };
            // Splits the usable width into three equal header columns; for example, a DeviceWidth
            // of 380 gives (380 - 20) / 3 = 120 per label.
            double width = (DeviceWidth - 20) / 3;
            Label catagory = new Label();
            Label product = new Label();
            Label quantity = new Label();
            catagory.VerticalOptions = LayoutOptions.FillAndExpand;
            product.VerticalOptions = LayoutOptions.FillAndExpand;
            quantity.VerticalOptions = LayoutOptions.FillAndExpand;
            catagory.Text = AppResources.lblCategory;
            product.Text = AppResources.lblProduct;
            quantity.Text = AppResources.lblQuantity;
            catagory.VerticalTextAlignment = TextAlignment.Center;
            product.VerticalTextAlignment = TextAlignment.Center;
            quantity.VerticalTextAlignment = TextAlignment.Center;
            catagory.HorizontalTextAlignment = TextAlignment.Center;
            product.HorizontalTextAlignment = TextAlignment.Center;
            quantity.HorizontalTextAlignment = TextAlignment.Center;
            catagory.TextColor = Color.Black;
            product.TextColor = Color.Black;
            quantity.TextColor = Color.Black;
            catagory.WidthRequest = width;
            product.WidthRequest = width;
            quantity.WidthRequest = width;
            catagory.HeightRequest = 40;
            product.HeightRequest = 40;
            quantity.HeightRequest = 40;

            // Tablets get taller header labels and a larger font; other idioms keep 40-unit labels
            // with the default font size.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                catagory.HeightRequest = 65;
                product.HeightRequest = 65;
                quantity.HeightRequest = 65;
                catagory.FontSize = 20;
                product.FontSize = 20;
                quantity.FontSize = 20;
            }

            headerCell.Children.Add(catagory);
            headerCell.Children.Add(product);
            headerCell.Children.Add(quantity);

            // With AbsoluteLayoutFlags.All every value is proportional: x 0 and y 1 anchor the
            // header to the bottom-left, at 90% width and full height.
            absolute.Children.Add(headerCell, new Rectangle(0, 1, .9, 1), AbsoluteLayoutFlags.All);

            var template = new DataTemplate(typeof(DefaultTemplate));

            view = new AccordionView(template);

            // Template bindings resolve against each Section, so the property names must match
            // Section's members exactly.
            view.Template.SetBinding(AccordionSectionView.TitleFirstProperty, "TitleFirst");
            view.Template.SetBinding(AccordionSectionView.TitleSecondProperty, "TitleSecond");
            view.Template.SetBinding(AccordionSectionView.TitleThirdProperty, "TitleThird");
            view.Template.SetBinding(AccordionSectionView.ItemsSourceProperty, "Entry");
            view.SetBinding(AccordionView.ItemsSourceProperty, "List");
            // The context is set on the accordion itself, so its List binding uses viewModel
            // regardless of the page's own BindingContext.
            view.BindingContext = viewModel;

            // This stack is left empty and acts as an expanding spacer that pushes the submit
            // image down, with 10 units of bottom padding.
            StackLayout nextPage = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(0, 0, 0, 10)
            };
            StackLayout nextPageImage = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };

            Image nextPageBtn = new Image()
            {
                Source = "submit.png",
                WidthRequest = DeviceWidth / 3
            };

            var nextPageTapped = new TapGestureRecognizer();
            // The tap handler calls OnImageClicked, an async void method, without awaiting it.
            nextPageTapped.Tapped += (s, e) =>
            {
                OnImageClicked();
            };
            nextPageBtn.GestureRecognizers.Add(nextPageTapped);

            nextPageImage.Children.Add(nextPageBtn);

            

            main.Children.Add(absolute);
            main.Children.Add(view);
            main.Children.Add(nextPage);
            main.Children.Add(nextPageImage);

            Content = main;
            // For Arabic the entire page is flipped horizontally by a 180° Y rotation, and a
            // separate submit image is used.
            if (Language == "Arabic")
            {
                this.RotateYTo(180);
                nextPageBtn.Source = "submitArabic.png";
            }

        }

        /// <summary>
        /// Turns the loading indicator on, gathers one ReturnOrderDetail per row with a usable
        /// quantity, then pushes the confirmation page with that list.
        /// </summary>
        async void OnImageClicked()
        {

            await UIHelper.SetLoading(true, "");
            List<ReturnOrderDetail> returnOrderDetails = new List<ReturnOrderDetail>();
            foreach (var section in viewModel.List)
            {
                // Only empty text and the exact string "0" are skipped, and the text is passed on
                // unparsed. For example, entries "", "0" and "3" yield a single detail with
                // quantity "3", while "00" would still be included.
                if (!string.IsNullOrEmpty(section.Entry.Text) && section.Entry.Text != "0")
                {
                    ReturnOrderDetail returnOrderDetail = new ReturnOrderDetail();
                    returnOrderDetail.ProductId = section.Id;
                    returnOrderDetail.Quantity = section.Entry.Text;
                    returnOrderDetails.Add(returnOrderDetail);
                }
            }

            // The confirmation page is pushed even when no row had a quantity, in which case it
            // receives an empty list.
            await Navigation.PushAsync(new ReturnConsignOrderConfirmationPage(returnOrderDetails));
        }
    }




}
