/*
 * Builds the salesman app's slide-out navigation menu in code and routes each tapped entry to a
 * new detail page. The constructor first lays out a RelativeLayout of full-width rows placed at
 * fractions of the parent height. It then attaches one tap recognizer per row, and mirrors the
 * header and labels when the session language is Arabic. The navigation handlers await
 * UIHelper.SetLoading(true), replace the Detail of the parent MasterPage with a fresh
 * NavigationPage and clear IsPresented. The sale order entry first posts a GetPhysicalStock
 * request and passes the response to its page, while logout clears stored values and swaps the
 * application's main page.
 */
using System;
using System.Collections.Generic;
using SelteFen.Models;
using SelteFen.Provider;
using SelteFen.Resources;
using SelteFen.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Menu : ContentPage
    {
        /// <summary>
        /// Created in the constructor and used only by OnSaleOrderClicked to post the stock
        /// request.
        /// </summary>
        ServiceManager<GetPhysicalStockResponseModel> manager;
        /// <summary>
        /// The view fields are assigned inside InitializeComponent, so they stay null until it has
        /// run.
        /// </summary>
        private Image imgMenuHeader;
        private Label lblUserName;
        private StackLayout stkMenu;
        private Label lblGeneral;
        private StackLayout stkConsignOrder;
        private Label lblConsignOrder;
        private StackLayout stkSaleOrder;
        private Label lblSaleOrder;
        private StackLayout stkReturnConsignOrder;
        private Label lblReturnConsignOrder;
        private StackLayout stkSettings;
        private Label lblSettings;
        private StackLayout stkReports;
        private Label lblReports;
        private StackLayout stkProducts;
        private Label lblProducts;
        private StackLayout stkCustomerCare;
        private Label lblCustomerCare;
        private StackLayout stkFeedback;
        private Label lblFeedback;
        private StackLayout stkSurvey;
        private Label lblSurvey;
        private StackLayout stkLogout;
        private Label lblLogout;
        private StackLayout stkChangePassword;
        private Label lblChangePassword;

        protected override async void OnAppearing()
        {
            base.OnAppearing();
        }
        public Menu()
        {
            manager = new ServiceManager<GetPhysicalStockResponseModel>();
            // Must run before any line below, since they read lblUserName, the stk rows and the
            // labels, which are null until this call assigns them.
            InitializeComponent();

            Title = "SALESMAN";
            if (Device.RuntimePlatform == Device.iOS)
            {
                Icon = new FileImageSource { File = "menuicon@3x.png" };
            }
            lblUserName.Text = Constraints.Session.Username;
            // Each row gets its own recognizer that forwards to its handler; the sender and event
            // arguments are ignored.
            var menuGesture = new TapGestureRecognizer();
            menuGesture.Tapped += (s, e) => {
                OnMenuClicked();
            };
            stkMenu.GestureRecognizers.Add(menuGesture);

            var consignOrderGesture = new TapGestureRecognizer();
            consignOrderGesture.Tapped += (s, e) => {
                OnConsignOrderClicked();
            };
            stkConsignOrder.GestureRecognizers.Add(consignOrderGesture);

            var saleOrderGesture = new TapGestureRecognizer();
            saleOrderGesture.Tapped += (s, e) => {
                OnSaleOrderClicked();
            };
            stkSaleOrder.GestureRecognizers.Add(saleOrderGesture);

            var returnConsignOrderGesture = new TapGestureRecognizer();
            returnConsignOrderGesture.Tapped += (s, e) => {
                OnReturnConsignOrderClicked();
            };
            stkReturnConsignOrder.GestureRecognizers.Add(returnConsignOrderGesture);

            var settingsGesture = new TapGestureRecognizer();
            settingsGesture.Tapped += (s, e) => {
                OnSettingsClicked();
            };
            stkSettings.GestureRecognizers.Add(settingsGesture);

            var reportsGesture = new TapGestureRecognizer();
            reportsGesture.Tapped += (s, e) => {
                OnReportsClicked();
            };
            stkReports.GestureRecognizers.Add(reportsGesture);

            var productsGesture = new TapGestureRecognizer();
            productsGesture.Tapped += (s, e) => {
                OnProductsClicked();
            };
            stkProducts.GestureRecognizers.Add(productsGesture);

            var customerCareGesture = new TapGestureRecognizer();
            customerCareGesture.Tapped += (s, e) => {
                OnCustomerCareClicked();
            };
            stkCustomerCare.GestureRecognizers.Add(customerCareGesture);

            var feedbackGesture = new TapGestureRecognizer();
            feedbackGesture.Tapped += (s, e) => {
                OnFeedbackClicked();
            };
            stkFeedback.GestureRecognizers.Add(feedbackGesture);

            var surveyGesture = new TapGestureRecognizer();
            surveyGesture.Tapped += (s, e) => {
                OnSurveyClicked();
            };
            stkSurvey.GestureRecognizers.Add(surveyGesture);

            var logoutGesture = new TapGestureRecognizer();
            logoutGesture.Tapped += (s, e) => {
                OnLogoutClicked();
            };
            stkLogout.GestureRecognizers.Add(logoutGesture);

            var changePasswordGesture = new TapGestureRecognizer();
            changePasswordGesture.Tapped += (s, e) => {
                OnChangePasswordClicked();
            };
            stkChangePassword.GestureRecognizers.Add(changePasswordGesture);

            // Only the header image and the labels are rotated, not their row stacks. RotateYTo
            // returns a task that is not awaited, so the constructor finishes while each 180
            // degree turn about the vertical axis animates.
            if (Constraints.Language == "Arabic")
            {
                imgMenuHeader.RotateYTo(180);
                lblUserName.RotateYTo(180);
                lblGeneral.RotateYTo(180);
                lblConsignOrder.RotateYTo(180);
                lblSaleOrder.RotateYTo(180);
                lblReturnConsignOrder.RotateYTo(180);
                lblSettings.RotateYTo(180);
                lblReports.RotateYTo(180);
                lblProducts.RotateYTo(180);
                lblCustomerCare.RotateYTo(180);
                lblFeedback.RotateYTo(180);
                lblSurvey.RotateYTo(180);
                lblLogout.RotateYTo(180);
                lblChangePassword.RotateYTo(180);


            }
        }

        #region Layout
        /// <summary>
        /// Every row is full width with a y position and height given as factors of the parent
        /// height. The header takes 0 to 0.3, and the user name sits from 0.2 to 0.3, overlapping
        /// the bottom of the header. The menu rows are 0.058 tall and step by 0.058 from 0.3, so
        /// with a parent height of 1000 the consign order row sits at y 358 with height 58 and the
        /// logout row ends at 996.
        /// </summary>
        private void InitializeComponent()
        {
            var menuLayout = new RelativeLayout();

            imgMenuHeader = new Image
            {
                Source = "menuheader.png",
                Aspect = Aspect.Fill
            };
            AddToLayout(menuLayout, imgMenuHeader, 0.3, 0);

            lblUserName = new Label
            {
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            AddToLayout(menuLayout, lblUserName, 0.1, 0.2);

            stkMenu = CreateMenuItem("lblMainMenu", out lblGeneral);
            AddToLayout(menuLayout, stkMenu, 0.058, 0.3);
            AddSeparator(menuLayout);

            stkConsignOrder = CreateMenuItem("lblConsignOrder", out lblConsignOrder);
            AddToLayout(menuLayout, stkConsignOrder, 0.058, 0.358);
            AddSeparator(menuLayout);

            stkSaleOrder = CreateMenuItem("lblSaleOrder", out lblSaleOrder);
            AddToLayout(menuLayout, stkSaleOrder, 0.058, 0.416);
            AddSeparator(menuLayout);

            stkReturnConsignOrder = CreateMenuItem("lblReturnConsignOrder", out lblReturnConsignOrder);
            AddToLayout(menuLayout, stkReturnConsignOrder, 0.058, 0.474);
            AddSeparator(menuLayout);

            stkSettings = CreateMenuItem("lblSettings", out lblSettings);
            AddToLayout(menuLayout, stkSettings, 0.058, 0.532);
            AddSeparator(menuLayout);

            stkReports = CreateMenuItem("lblReports", out lblReports);
            AddToLayout(menuLayout, stkReports, 0.058, 0.59);
            AddSeparator(menuLayout);

            stkProducts = CreateMenuItem("lblProducts", out lblProducts);
            AddToLayout(menuLayout, stkProducts, 0.058, 0.648);
            AddSeparator(menuLayout);

            stkCustomerCare = CreateMenuItem("lblCustomerCare", out lblCustomerCare);
            AddToLayout(menuLayout, stkCustomerCare, 0.058, 0.706);
            AddSeparator(menuLayout);

            stkFeedback = CreateMenuItem("lblFeedback", out lblFeedback);
            AddToLayout(menuLayout, stkFeedback, 0.058, 0.764);

            stkSurvey = CreateMenuItem("lblSurvey", out lblSurvey);
            AddToLayout(menuLayout, stkSurvey, 0.058, 0.822);
            AddSeparator(menuLayout);

            stkChangePassword = CreateMenuItem("lblChangePassword", out lblChangePassword);
            AddToLayout(menuLayout, stkChangePassword, 0.058, 0.88);
            AddSeparator(menuLayout);

            stkLogout = CreateMenuItem("lblLogout", out lblLogout);
            AddToLayout(menuLayout, stkLogout, 0.058, 0.938);

            Content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { menuLayout }
            };
        }

        /// <summary>
        /// Returns the row and hands back its label through the out parameter, so the constructor
        /// can later rotate the label on its own. The label text is looked up by resource key, and
        /// the row indents it by 40 units on the left.
        /// </summary>
        private static StackLayout CreateMenuItem(string textKey, out Label label)
        {
            label = new Label
            {
                Text = Translate(textKey),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(40, 0, 0, 0),
                Children = { label }
            };
        }

        /// <summary>
        /// Only the y position and height scale with the parent height; x is fixed at 0 and the
        /// width always equals the parent width.
        /// </summary>
        private static void AddToLayout(RelativeLayout layout, View view, double heightFactor, double yFactor)
        {
            layout.Children.Add(view,
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Height * yFactor),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height * heightFactor));
        }

        /// <summary>
        /// The BoxView is added through the plain collection Add, with no constraints, unlike the
        /// rows placed by AddToLayout.
        /// </summary>
        private static void AddSeparator(RelativeLayout layout)
        {
            ((ICollection<View>)layout.Children).Add(new BoxView
            {
                BackgroundColor = Color.FromHex("#D9D9D9"),
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.FillAndExpand
            });
        }

        /// <summary>
        /// Uses the XAML translate markup extension directly from code by setting its key and
        /// calling ProvideValue with no service provider, then casts the result to string.
        /// </summary>
        private static string Translate(string key)
        {
            return (string)new Localization.TranslateExtension { Text = key }.ProvideValue(null);
        }
        #endregion

        async void OnMenuClicked()
        {
            await UIHelper.SetLoading(true);
            // The cast assumes the menu is hosted by a MasterPage. A fresh NavigationPage replaces
            // the whole detail stack rather than pushing onto it, and IsPresented is cleared only
            // after Detail has been replaced.
            var rootPage = (MasterPage)Parent;
            rootPage.Detail = new NavigationPage(new MainPage());
            ((MasterPage)Parent).IsPresented = false;
        }

        async void OnConsignOrderClicked()
        {
            await UIHelper.SetLoading(true);
            var rootPage = (MasterPage)Parent;
            rootPage.Detail = new NavigationPage(new ConsignOrderNewPage());
            ((MasterPage)Parent).IsPresented = false;
        }

        async void OnSaleOrderClicked()
        {
            // The only SetLoading(false) in this class is in the catch below, on the failure path.
            await UIHelper.SetLoading(true);
            try
            {
                // The request is filled from the session credentials and terminal data. A new
                // TrackId is generated on every tap, and the transaction time is the local time
                // converted by Functions.DateTimeToStringConverter.
                GetPhysicalStockRequestModel request = new GetPhysicalStockRequestModel();
                request.DealerCode = Constraints.Session.DealerCode;
                request.DistributorCode = Constraints.Session.DistributorCode;
                request.LanguageCode = Functions.LanguageCode();
                request.Latitude = 0;
                request.Longitude = 0;
                request.Password = Constraints.Session.Password;
                request.ReserveInfo = "";
                request.TerminalCode = Constraints.Session.TerminalCode;
                request.TerminalSerialNumber = Constraints.Session.TerminalSerialNumber;
                request.TraceNo = 0;
                request.TrackId = Guid.NewGuid();
                var dateNow = DateTime.Now;
                request.TransactionDateTime = Functions.DateTimeToStringConverter(dateNow);
                // Stock is fetched before SaleOrderPage is built, and the page receives the
                // response through its constructor. If Post throws, the page is not opened, the
                // menu stays as it is and the user is told.
                var result = await manager.Post("GetPhysicalStock", request, Constraints.BaseServiceEndpoint);
                var rootPage = (MasterPage)Parent;
                rootPage.Detail = new NavigationPage(new SaleOrderPage(result));
                ((MasterPage)Parent).IsPresented = false;
            }
            catch
            {
                // Loading is reset before the alert so the warning is shown on its own; texts come
                // from AppResources.
                await UIHelper.SetLoading(false);
                await DisplayAlert(AppResources.warningInfo, AppResources.warningWrong, AppResources.warningOk);
            }

        }

        async void OnReturnConsignOrderClicked()
        {
            await UIHelper.SetLoading(true);
            try
            {
                var rootPage = (MasterPage)Parent;
                rootPage.Detail = new NavigationPage(new ReturnConsignOrderPage());
                ((MasterPage)Parent).IsPresented = false;
            }
            catch
            {
            }

        }
        async void OnSettingsClicked()
        {
            await UIHelper.SetLoading(true);
            var rootPage = (MasterPage)Parent;
            rootPage.Detail = new NavigationPage(new ChangeLanguagePage());
            ((MasterPage)Parent).IsPresented = false;
        }

        async void OnReportsClicked()
        {
            await UIHelper.SetLoading(true);
            var rootPage = (MasterPage)Parent;
            rootPage.Detail = new NavigationPage(new ReportsPage());
            ((MasterPage)Parent).IsPresented = false;
        }

        async void OnProductsClicked()
        {
            await UIHelper.SetLoading(true);
            var rootPage = (MasterPage)Parent;
            rootPage.Detail = new NavigationPage(new ProductsPage());
            ((MasterPage)Parent).IsPresented = false;
        }

        async void OnCustomerCareClicked()
        {
            await UIHelper.SetLoading(true);
            var rootPage = (MasterPage)Parent;
            rootPage.Detail = new NavigationPage(new CustomerCarePage());
            ((MasterPage)Parent).IsPresented = false;
        }

        async void OnFeedbackClicked()
        {
            await UIHelper.SetLoading(true);
            var rootPage = (MasterPage)Parent;
            rootPage.Detail = new NavigationPage(new FeedbackPage());
            ((MasterPage)Parent).IsPresented = false;
        }

        async void OnSurveyClicked()
        {
            await UIHelper.SetLoading(true);
            var rootPage = (MasterPage)Parent;
            // The survey entry opens MerchantVisitPage.
            rootPage.Detail = new NavigationPage(new MerchantVisitPage());
            ((MasterPage)Parent).IsPresented = false;
        }

        async void OnChangePasswordClicked()
        {
            await UIHelper.SetLoading(true);
            var rootPage = (MasterPage)Parent;
            rootPage.Detail = new NavigationPage(new ChangePasswordPage());
            ((MasterPage)Parent).IsPresented = false;
        }

        /// <summary>
        /// Unlike the other handlers, this replaces Application.Current.MainPage, discarding the
        /// master page and this menu along with every detail stack.
        /// </summary>
        private async void OnLogoutClicked()
        {
            await UIHelper.SetLoading(true);
            // Returns null when no UserInfo value has been stored, and the block below is then
            // skipped.
            string userInfo = Plugin.Settings.CrossSettings.Current.GetValueOrDefault<string>("UserInfo", null);
            if (!string.IsNullOrEmpty(userInfo))
            {
                // The stored login is read back, and only its Password is blanked before it is
                // saved again, so the other saved login fields are kept for the next sign-in.
                LoginRequestModel login = Newtonsoft.Json.JsonConvert.DeserializeObject<LoginRequestModel>(userInfo);
                login.Password = "";
                Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("UserInfo", Newtonsoft.Json.JsonConvert.SerializeObject(login));
            }
            // Cached merchants and products are overwritten with empty strings rather than
            // removed.
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("Merchants", "");
            Plugin.Settings.CrossSettings.Current.AddOrUpdateValue("Products", "");
            Application.Current.MainPage = new NavigationPage(new LoginPage());
        }

    }
}
