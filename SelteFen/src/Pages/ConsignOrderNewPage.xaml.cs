/*
 * A new consignment order is built here by picking a category, then a product, then a quantity.
 * The product catalogue is read from the "Products" setting on each appearance and fills the
 * category picker. Choosing a category fills the product picker, and the search bar narrows it by
 * prefix. A one-shot flag stops text changes made in code from filtering that list again. The add
 * button checks the selection and quantity, then builds a BasketView. Shared state lives in
 * Constraints: the basket layout, the separator, the order details and PageFlag, which decides
 * whether the constructor sets anything up and whether the product warning shows.
 */
using System;
using System.Collections.Generic;
using SelteFen.CustomControls;
using SelteFen.Models;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using Plugin.Settings;
using SelteFen.Resources;
using Newtonsoft.Json;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsignOrderNewPage : ContentPage
    {
        /// <summary>
        /// Holds the newest page that set up its subscriptions, so the next one can remove them
        /// before adding its own.
        /// </summary>
        static ConsignOrderNewPage subscriber;
        List<ConsignOrderDetail> ConsignList = new List<ConsignOrderDetail>();
        /// <summary>
        /// Catalogue of categories, each carrying its Products; replaced from settings on every
        /// appearance.
        /// </summary>
        List<ProductCategory> ProductCategory = new List<ProductCategory>();
        /// <summary>
        /// The catalogue is read from settings every time the page appears. A missing key reads as
        /// an empty string, which the deserializer turns into null, so this is handled by the same
        /// branch as an empty list.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            string data = CrossSettings.Current.GetValueOrDefault("Products", "");
            ProductCategory = JsonConvert.DeserializeObject<List<ProductCategory>>(data);
            if (ProductCategory == null || ProductCategory.Count == 0)
            {
                // Setting MainPage swaps the app root, so the whole navigation stack is dropped,
                // not just this page.
                await DisplayAlert(AppResources.warningInfo, AppResources.warningReLogin, AppResources.warningOk);
                Application.Current.MainPage = new MasterPage(new MainPage());
            }
            else if (pickerCategory.Items.Count == 0)
            {
                // Filled on the first appearance only; a return from the confirmation page keeps
                // the categories and the one chosen.
                foreach (var item in ProductCategory)
                {
                    pickerCategory.Items.Add(item.Description);
                }               
            }
        }
        
        /// <summary>
        /// All setup runs only while Constraints.PageFlag is true; otherwise the page keeps just
        /// its XAML layout.
        /// </summary>
        public ConsignOrderNewPage()
        {
            InitializeComponent();
            if (Constraints.PageFlag)
            {
                // Product picker and search bar stay untouchable until a category is chosen, when
                // OnCategoryChanged turns input back on.
                pickerProCat.InputTransparent = true;
                entrySearchBar.InputTransparent = true;
                Constraints.BoxSeperator = new BoxView();
                Constraints.BoxSeperator.IsVisible = false;

                // Fresh shared basket objects for this order; they are added to this page's layout
                // just below.
                Constraints.ConsignOrderDetail = new List<ConsignOrderDetail>();
                Constraints.StkBasket = new StackLayout();

                stkStart.Children.Add(Constraints.StkBasket);
                stkBox.Children.Add(Constraints.BoxSeperator);
                
                // Each half-width control gets half the width left after a 30-unit allowance, e.g.
                // a 360 width gives (360 - 30) / 2 = 165.
                lblCategory.WidthRequest = (Constraints.DeviceWidth - 30) / 2;
                pickerCategory.WidthRequest = (Constraints.DeviceWidth - 30) / 2;
                lblProduct.WidthRequest = (Constraints.DeviceWidth - 30) / 2;
                entrySearchBar.WidthRequest = (Constraints.DeviceWidth - 30) / 2;
                pickerProCat.WidthRequest = (Constraints.DeviceWidth - 30) / 2;
                entryQuantity.WidthRequest = (Constraints.DeviceWidth - 30) / 2;
                lblQuantity.WidthRequest = (Constraints.DeviceWidth - 30) / 2;
                // Scales with width on a 6.4 base: a 640 width gives a 30-unit left and top
                // margin.
                lblHeader.Margin = new Thickness(Constraints.DeviceWidth * 0.3 / 6.4, Constraints.DeviceWidth * 0.3 / 6.4, 0, 0);
                // With a 640 width the image is 280 wide; with a 1080 height it is 0.8 / 10.8 ×
                // 1080 = 80 high.
                imgAdd.WidthRequest = Constraints.DeviceWidth * 2.8  / 6.4;
                imgAdd.HeightRequest = Constraints.DeviceHeight * 0.8 / 10.8;

                if (Constraints.Language == "Arabic")
                {
                    // Mirroring each control on the Y axis flips the layout for right-to-left
                    // reading, and End alignment keeps the text on the reading side.
                    lblHeader.RotateYTo(180);
                    lblCategory.RotateYTo(180);
                    pickerCategory.RotateYTo(180);
                    lblProduct.RotateYTo(180);
                    entrySearchBar.RotateYTo(180);
                    pickerProCat.RotateYTo(180);
                    lblQuantity.RotateYTo(180);
                    entryQuantity.RotateYTo(180);
                    imgAdd.RotateYTo(180);
                    lblHeader.HorizontalTextAlignment = TextAlignment.End;
                    lblCategory.HorizontalTextAlignment = TextAlignment.End;
                    lblProduct.HorizontalTextAlignment = TextAlignment.End;
                    lblQuantity.HorizontalTextAlignment = TextAlignment.End;
                    imgAdd.Source = "addtobasketArabic.png";
                }

                // Only the newest page answers the basket's messages; the one before it is no
                // longer shown.
                if (subscriber != null)
                    foreach (var message in new[] { "Push Modal", "Product warning" })
                        MessagingCenter.Unsubscribe<ConsignOrderNewPage>(subscriber, message);
                subscriber = this;

                //Modal push message from ConsignOrderNewPage to ConsignOrderConfirmation
                MessagingCenter.Subscribe<ConsignOrderNewPage>(this, "Push Modal", (sender) => {
                    // Hands the shared order-detail list to the confirmation page and sets
                    // PageFlag again.
                    Navigation.PushAsync(new ConsignOrderConfirmationPage(Constraints.ConsignOrderDetail));
                    Constraints.PageFlag = true;
                });

                MessagingCenter.Subscribe<ConsignOrderNewPage>(this, "Product warning", (sender) => {
                    // The warning shows only while PageFlag is false, and it sets the flag
                    // straight away, so it appears once until the flag is cleared again.
                    if (!Constraints.PageFlag)
                    {
                        DisplayAlert(AppResources.warningInfo, AppResources.warningNoProduct, AppResources.warningOk);
                        Constraints.PageFlag = true;
                    }
                });

                UIHelper.SetLoading(false, "");
            }
        }

        void OnCategoryChanged(object sender, EventArgs e)
        {
            pickerProCat.InputTransparent = false;
            entrySearchBar.InputTransparent = false;
            // The flag must be set before the text is changed, because that change raises
            // OnSearchChanged, which consumes the flag and skips one pass. Text that is already
            // empty does not change, so the flag is not set then.
            ignoreNextSearchChange = entrySearchBar.Text != "";
            // Empty search text means OnSearchChanged, when it does run, goes down its branch that
            // lists the whole category.
            entrySearchBar.Text = "";
            var category = (string)pickerCategory.SelectedItem;
            // Categories are matched by Description, and the products of every match are flattened
            // into one picker list. The list is cleared only when a match exists.
            if (!String.IsNullOrEmpty(category))
            {
                var products = FindProductsOfCategory(category);
                if (products != null && products.Count > 0)
                {
                    pickerProCat.Items.Clear();
                    foreach (var item in products)
                    {
                        foreach (var pro in item.Products)
                        {
                            pickerProCat.Items.Add(pro.Description);
                        }
                    }
                }
            }
        }
        void OnProductCategoryChanged(object sender, EventArgs e)
        {
            var product = (string)pickerProCat.SelectedItem;
            if (!String.IsNullOrEmpty(product))
            {
                // Without the flag, this name of three or more letters would start a prefix search
                // that clears the picker and drops the selection just made.
                ignoreNextSearchChange = true;
                entrySearchBar.Text = product;
            }
        }
        /// <summary>
        /// One-shot: set just before code changes the search text, and cleared by the first
        /// OnSearchChanged it causes.
        /// </summary>
        bool ignoreNextSearchChange;
        void OnSearchChanged(object sender, TextChangedEventArgs e)
        {
            if (ignoreNextSearchChange)
            {
                ignoreNextSearchChange = false;
                return;
            }

            var txt = (CustomEntrySearchBar)sender;
            // Empty text, or fewer than three letters while the product picker is empty, brings
            // back the full category list. One or two letters over a filled picker change nothing.
            // For example, "ab" over a filled list leaves it as it is.
            if ((txt.Text.Length<3 && pickerProCat.Items.Count == 0) || txt.Text.Length == 0)
            {
                var category = (string)pickerCategory.SelectedItem;
                if (!String.IsNullOrEmpty(category))
                {
                    var products = FindProductsOfCategory(category);
                    if (products != null && products.Count > 0)
                    {
                        pickerProCat.Items.Clear();
                        foreach (var item in products)
                        {
                            foreach (var pro in item.Products)
                            {
                                pickerProCat.Items.Add(pro.Description);
                            }
                        }
                    }
                }
            }
            else if (txt.Text.Length >= 3 && !string.IsNullOrEmpty((string)pickerCategory.SelectedItem))
            {
                var products = FindRelevantProducts(txt.Text);
                if (products != null && products.Count > 0)
                {
                    pickerProCat.Items.Clear();
                    foreach (var item in products)
                    {
                        pickerProCat.Items.Add(item.Description);
                    }
                }
                else
                {
                    pickerProCat.Items.Clear();
                }
            }
        }

        void OnQuantityChanged(object sender, TextChangedEventArgs e)
        {

        }
        List<ProductCategory> FindProductsOfCategory(string category)
        {
            // Returns every catalogue entry whose Description equals the name, so duplicate names
            // all count; an empty catalogue or an exception gives an empty list.
            List<ProductCategory> outcome = new List<ProductCategory>();
            try
            {
                if (ProductCategory.Count > 0)
                {
                    outcome = ProductCategory.FindAll(x => x.Description == category);
                }
            }
            catch (Exception ex)
            {

            }
            return outcome;
        }

        List<Product> FindRelevantProducts(string searchText)
        {
            List<ProductCategory> categories = new List<ProductCategory>();
            List<Product> outcome = new List<Product>();
            try
            {
                if (ProductCategory.Count > 0)
                {
                    // Reads the category from the picker, not from a parameter, so it follows
                    // whatever is currently selected.
                    categories = ProductCategory.FindAll(x => x.Description == (string)pickerCategory.SelectedItem);
                }
            }
            catch (Exception ex)
            {

            }
            if (categories != null && categories.Count > 0)
            {
                // Compares both sides upper-cased, so "abc" matches "Abcd" and "ABC-1" alike.
                outcome = categories.Select(j => j.Products).SelectMany(r => r.Where(y => y.Description.ToUpper().StartsWith(searchText.ToUpper()))).ToList();
            }

            return outcome;
        }

        Product FindProductByName(string productName)
        {
            // Starts as a blank Product, which is returned as it is if the catalogue is empty.
            // Otherwise the result is the first match found, category by category, or null when no
            // category has it.
            Product outcome = new Product();
            try
            {
                if (ProductCategory.Count > 0)
                {
                    foreach (var item in ProductCategory)
                    {
                        outcome = item.Products.Find(x => x.Description == productName);

                        if (outcome != null)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return outcome;
        }

        async void OnAddTapped(object sender, EventArgs args)
        {
            // Blocks repeat taps while the alerts are awaited; every exit path, the catch
            // included, turns input back on.
            imgAdd.InputTransparent = true;
            try
            {
                if (pickerProCat.SelectedIndex == -1)
                {
                    await DisplayAlert(AppResources.warningInfo, AppResources.warningNoProduct, AppResources.warningOk);
                    imgAdd.InputTransparent = false;
                    return;
                }
                // An empty or non-numeric quantity counts as zero and gets the same warning.
                if (!int.TryParse(entryQuantity.Text, out int quantity) || quantity == 0)
                {
                    await DisplayAlert(AppResources.warningInfo, AppResources.warningNoProduct, AppResources.warningOk);
                    imgAdd.InputTransparent = false;
                    return;
                }
                var item = (string)pickerProCat.SelectedItem;
                if (!String.IsNullOrEmpty(item))
                {
                    var product = FindProductByName(item);
                    if (product != null)
                    {
                        // Basket area is set to 2/5 of the screen height, e.g. 400 on a height of
                        // 1000.
                        Constraints.StkBasket.HeightRequest = Constraints.DeviceHeight/2.5;
                        // The category and the raw quantity text are passed as shown, and the
                        // product comes from its catalogue entry.
                        BasketView view = new BasketView(pickerCategory.SelectedItem.ToString(),product, entryQuantity.Text);
                        Constraints.BoxSeperator.IsVisible = true;
                        // Clearing the search text without the ignore flag runs OnSearchChanged
                        // with empty text, which fills the product picker again with the whole
                        // category.
                        entrySearchBar.Text = "";
                        entryQuantity.Text = "";
                    }
                }
            }
            catch (Exception ex)
            {

            }
            imgAdd.InputTransparent = false;
        }
    }
}
