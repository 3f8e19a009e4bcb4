/*
 * Shows a read-only two-column list of product names and amounts: a localized header row, then one
 * row per product from the JSON catalogue stored in settings under "Products". The observable list
 * is filled before it becomes the binding context, and any selection is cleared at once so rows
 * only display.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Plugin.Settings;
using SelteFen.Models;
using SelteFen.Resources;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductsPage : ContentPage
    {
        readonly IList<ProductModel> model = new ObservableCollection<ProductModel>();
        public ProductsPage()
        {
            InitializeComponent();

            CreateProductList();
            BindingContext = model;

            if (Constraints.Language == "Arabic")
            {
                // Arabic mirrors the page by animating a 180-degree turn around the Y axis.
                this.RotateYTo(180);
            }

            UIHelper.SetLoading(false);
        }
        void CreateProductList()
        {
            TextAlignment listHorizontalTextAlignment = TextAlignment.Center;
            // The header row uses the localized column titles; each row is a fifteenth of the
            // device height and half its width.
            model.Add(new ProductModel { ListHorizontalTextAlignment = listHorizontalTextAlignment, ItemRight = AppResources.lblAmount, ItemLeft = AppResources.lblProductName, ListItemHeight = Constraints.DeviceHeight / 15, ListItemWidth = Constraints.DeviceWidth / 2 });
            // One row per product of the cached catalogue, with its price; none when nothing is cached.
            var categories = JsonConvert.DeserializeObject<List<ProductCategory>>(CrossSettings.Current.GetValueOrDefault<string>("Products", "")) ?? new List<ProductCategory>();
            // Each stored Amount is divided by 1000 before currency formatting.
            foreach (var category in categories)
                foreach (var product in category.Products)
                    model.Add(new ProductModel { ListHorizontalTextAlignment = listHorizontalTextAlignment, ItemRight = Functions.CurrencyFormat((product.Amount / 1000).ToString()), ItemLeft = product.Description, ListItemHeight = Constraints.DeviceHeight / 15, ListItemWidth = Constraints.DeviceWidth / 2 });
        }
        /// <summary>
        /// Resets the selection so no tapped row stays highlighted.
        /// </summary>
        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e == null)
                return;
            ((ListView)sender).SelectedItem = null;
        }
    }
}
