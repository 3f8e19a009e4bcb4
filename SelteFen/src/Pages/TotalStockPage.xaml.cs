/*
 * Shows the dealer's current stock as a list of rows bound to an observable collection. Each time
 * the page appears, it builds a GetPhysicalStock request from session values and posts it. On
 * success with stock present, it adds a header row and then one row per product in stock. Each row
 * takes its description and price from the product catalog cached as JSON in settings. Failures
 * show alerts, and some response codes send the user back to the login page. For Arabic, the
 * layout is mirrored and the column order is reversed.
 */
using System;
using System.Collections.Generic;
using SelteFen.Models;
using SelteFen.Provider;
using SelteFen.Resources;
using SelteFen.Utility;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Plugin.Settings;
using Newtonsoft.Json;
using SelteFen.CustomControls;
using Xamarin.Forms.Xaml;


namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TotalStockPage : ContentPage
    {
        /// <summary>
        /// One service manager per page instance, reused each time the page appears.
        /// </summary>
        private readonly ServiceManager<GetPhysicalStockResponseModel> manager = new ServiceManager<GetPhysicalStockResponseModel>();

        /// <summary>
        /// Serves as the BindingContext. CreateStockList adds rows only while it is empty, so rows
        /// are filled on the first successful load only.
        /// </summary>
        readonly IList<ProductModel> model = new ObservableCollection<ProductModel>();

        public TotalStockPage()
        {
            InitializeComponent();
			BindingContext = model;

			// A zero-duration rotation of -180 degrees on Y flips the main stack at once for
			// right-to-left display.
			if (Constraints.Language == "Arabic")
				stkMain.RotateYTo(-180, 0);
        }
		/// <summary>
		/// This lifecycle override is async void, so every failure is caught inside it and shown as
		/// an alert.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();

			try
			{
                GetPhysicalStockRequestModel req = new GetPhysicalStockRequestModel();
                req.DealerCode = Constraints.Session.DealerCode;
                req.DistributorCode = Constraints.Session.DistributorCode;
                req.LanguageCode = Functions.LanguageCode();
                // Location and trace number are always sent as zero from this page.
                req.Latitude = 0;
                req.Longitude = 0;
                req.Password = Constraints.Session.Password;
                req.ReserveInfo = "";
                req.TerminalCode = Constraints.Session.TerminalCode;
                req.TerminalSerialNumber = Constraints.Session.TerminalSerialNumber;
                req.TraceNo = 0;
                // Each request gets a fresh TrackId.
                req.TrackId = Guid.NewGuid();
                req.TransactionDateTime = Functions.DateTimeToStringConverter(DateTime.Now, false);

                GetPhysicalStockResponseModel result = await manager.Post<GetPhysicalStockRequestModel>("GetPhysicalStock", req, Constraints.BaseServiceEndpoint);
				// Status 0 means success. Any other status with a reply goes to the error branch
				// below.
				if ((result != null) && (result.Status == 0))
                {
                    if ((result.DealerProductStocks != null) && (result.DealerProductStocks.Count > 0))
                    {
                        CreateStockList(result.DealerProductStocks);
                    }
                    else
                    {
                        // A successful reply with no stock entries shows the server's message
                        // instead of rows.
                        await DisplayAlert(AppResources.warningInfo, result.Message, AppResources.warningOk);
                    }
                }
				else if (result!=null)
				{
					await DisplayAlert(AppResources.warningInfo, result.Message, AppResources.warningOk);

					// These codes replace MainPage with a new login navigation page, which
					// discards the current navigation stack.
					if ((result.ResponseCode == "USR0001") || 
						(result.ResponseCode == "USR0006") || 
						(result.ResponseCode == "USR0008") || 
						(result.ResponseCode == "USR0009") || 
						(result.ResponseCode == "USR0010"))
					{
						Application.Current.MainPage = new NavigationPage(new LoginPage());
					}
				}
				else
				{
					// A null reply is reported as a connection problem rather than a server error.
					await DisplayAlert(AppResources.warningInfo, AppResources.warningServiceConnection, AppResources.warningOk);
				}
			}
			catch (Exception)
			{
				// Any exception, including one thrown by Post, shows a generic warning.
				await DisplayAlert(AppResources.warningInfo, AppResources.warningWrong, AppResources.warningOk);
			}

			// This is reached on every path because exceptions are caught above, so the loading
			// indicator is always cleared.
			await UIHelper.SetLoading(false);
        }

		void CreateStockList(List<DealerProductStock> List)
		{
			// Three equal columns after a 20-unit margin; for example, width 380 gives (380-20)/3
			// = 120. Row height is one fifteenth of the device height.
			double width = (Constraints.DeviceWidth - 20) / 3;
			double height = Constraints.DeviceHeight / 15;

			if ((model != null) && (model.Count > 0))
				return;

			// The Arabic column order is quantity, product, amount; the other branch uses amount,
			// product, quantity.
			if (Constraints.Language == "Arabic")
			{
				model.Add(new ProductModel
				{
					ItemLeft = AppResources.lblQuantity,
					ItemMid = AppResources.lblProduct,
					ItemRight = AppResources.lblAmount,
					ListItemHeight = height,
					ListItemWidth = width
				});

				foreach (DealerProductStock stock in List)
				{
					// Entries with zero or negative quantity are not listed.
					if (stock.Quantity > 0)
					{
                        // FindItem re-reads and deserializes the cached catalog for every stock
                        // entry. Entries missing from the catalog are dropped.
                        Product item = FindItem(stock.Id);

                        try
						{
							if (item != null)
							{
                                model.Add(new ProductModel
                                {
                                    ItemLeft = stock.Quantity.ToString(),
                                    ItemMid = item.Description,
                                    ItemRight = Functions.CurrencyFormat((item.Amount / 1000).ToString()),
                                    ListItemHeight = height,
                                    ListItemWidth = width
                                });
							}
						}
						catch (Exception) { }
					}
				}
			}
			else
			{
				model.Add(new ProductModel
				{
					ItemLeft = AppResources.lblAmount,
					ItemMid = AppResources.lblProduct,
						ItemRight = AppResources.lblQuantity,
					ListItemHeight = height,
					ListItemWidth = width
				});

				foreach (DealerProductStock stock in List)
				{
					if (stock.Quantity > 0)
					{
                        Product item = FindItem(stock.Id);

                        try
						{
							if (item != null)
							{
                                model.Add(new ProductModel
                                {
                                    ItemLeft = Functions.CurrencyFormat((item.Amount / 1000).ToString()),
                                    ItemMid = item.Description,
                                    ItemRight = stock.Quantity.ToString(),
                                    ListItemHeight = height,
                                    ListItemWidth = width
                                });
							}
						}
						catch (Exception) { }
					}
				}
			}
		}

		/// <summary>
		/// Finds the product from the first cached category that contains the id. It returns null
		/// when the setting is missing or empty, when the JSON deserializes to null, or when no
		/// category matches.
		/// </summary>
		private Product FindItem(int Id)
		{
			string cache = CrossSettings.Current.GetValueOrDefault<string>("Products", null);
            Product foundItem = null;

            if (!string.IsNullOrEmpty(cache))
            {
                List<ProductCategory> categories = JsonConvert.DeserializeObject<List<ProductCategory>>(cache);

                if (categories == null)
                {
                    return null;
                }

                foreach (ProductCategory category in categories)
                {
                    try
                    {
                        // A category with a null Products list throws here. That exception is
                        // caught and the category is treated as having no match.
                        foundItem = category.Products.Find(x => x.Id == Id);
                    }
                    catch (Exception) { foundItem = null; }

                    if (foundItem != null)
                    {
                        break;
                    }

                }
            }
            else
            {
                foundItem = null;
            }

            return foundItem;

         }

	
		/// <summary>
		/// Clears the selection right away, so tapping a row leaves no highlight and triggers no
		/// action.
		/// </summary>
		void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (e == null)
				return;
			
			((ListView)sender).SelectedItem = null;
		}
	}
}
