using Com.OneSignal;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using SelteFen.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SelteFen.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Menu : ContentPage
    {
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
        private StackLayout stkCustomerCare;
        private Label lblCustomerCare;
        private StackLayout stkFeedback;
        private Label lblFeedback;
        private StackLayout stkSurvey;
        private Label lblSurvey;
        private StackLayout stkLogout;
        private Label lblLogout;

        public Menu()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();

            // This must run after InitializeComponent, because it reads the stack layouts and
            // header image built there. It may also push a resume page and return before any tap
            // handler is registered.
            MenuTapGestureRecognizersSettings();
        }

        #region Layout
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
            AddToLayout(menuLayout, stkMenu, 0.07, 0.3);
            AddSeparator(menuLayout);

            stkConsignOrder = CreateMenuItem("lblConsignOrder", out lblConsignOrder);
            AddToLayout(menuLayout, stkConsignOrder, 0.07, 0.37);
            AddSeparator(menuLayout);

            stkSaleOrder = CreateMenuItem("lblSaleOrder", out lblSaleOrder);
            AddToLayout(menuLayout, stkSaleOrder, 0.07, 0.44);
            AddSeparator(menuLayout);

            stkReturnConsignOrder = CreateMenuItem("lblReturnConsignOrder", out lblReturnConsignOrder);
            AddToLayout(menuLayout, stkReturnConsignOrder, 0.07, 0.51);
            AddSeparator(menuLayout);

            stkSettings = CreateMenuItem("lblSettings", out lblSettings);
            AddToLayout(menuLayout, stkSettings, 0.07, 0.58);
            AddSeparator(menuLayout);

            stkReports = CreateMenuItem("lblReports", out lblReports);
            AddToLayout(menuLayout, stkReports, 0.07, 0.65);
            AddSeparator(menuLayout);

            stkCustomerCare = CreateMenuItem("lblCustomerCare", out lblCustomerCare);
            AddToLayout(menuLayout, stkCustomerCare, 0.07, 0.72);
            AddSeparator(menuLayout);

            stkFeedback = CreateMenuItem("lblFeedback", out lblFeedback);
            AddToLayout(menuLayout, stkFeedback, 0.07, 0.79);

            stkSurvey = CreateMenuItem("lblSurvey", out lblSurvey);
            AddToLayout(menuLayout, stkSurvey, 0.07, 0.86);
            AddSeparator(menuLayout);

            stkLogout = CreateMenuItem("lblLogout", out lblLogout);
            AddToLayout(menuLayout, stkLogout, 0.07, 0.93);

            Content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Children = { menuLayout }
            };
        }

        /// <summary>
        /// The label is returned through out so the page keeps a field for each item's text,
        /// separate from its tappable container.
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

        private static void AddToLayout(RelativeLayout layout, View view, double heightFactor, double yFactor)
        {
            // The view gets the full parent width, and its top and height scale with the parent
            // height. For example, with a parent 800 high, yFactor 0.37 and heightFactor 0.07, the
            // view sits at y = 296 and is 56 high.
            layout.Children.Add(view,
                Constraint.Constant(0),
                Constraint.RelativeToParent(parent => parent.Height * yFactor),
                Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height * heightFactor));
        }

        /// <summary>
        /// The separator is added without constraints, unlike the menu items placed through
        /// AddToLayout.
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

        private static string Translate(string key)
        {
            // No service provider is passed, so the text lookup has to resolve the key without
            // one.
            return (string)((IMarkupExtension)new Localization.TranslateExtension { Text = key }).ProvideValue(null);
        }
        #endregion

        #region GestureRecognizers
        private void MenuTapGestureRecognizersSettings()
        {
            // There are ten recognizers but only nine Index values. The sale order item and the
            // header image share Index 0 and both open the sale order page.
            MenuTapGestureRecognizer[] menuTaps = new MenuTapGestureRecognizer[10];

            // Tamamlanmamış sipariş ve talepin varsa yönlendirilir
            if (Helpers.Settings.Order != null && Helpers.Settings.Order.OrderDetails.Count > 0)
            {
                // These values are stored before the resume page is pushed, so that page finds the
                // order details and customer already in place.
                Helpers.Settings.OrderDetailViewModel = Helpers.Helper.SetOrderDetail(Helpers.Settings.Order);
                Helpers.Settings.CustomerFromOrder = Helpers.Settings.Order.CustomerName;

                // The consignment customer is set only for consignment orders. For other orders
                // any earlier value is left as it was.
                if (Helpers.Settings.Order.IsConsignOrder)
                    Helpers.Settings.ConsignOrderCustomer = Helpers.Settings.Order.CustomerName;

                switch (Helpers.Settings.Order.OrderType)
                {
                    case Helpers.Enums.OrderType.SaleOrder:
                        // A sale order that is also a consignment order resumes on the consignment
                        // page, not the sale page.
                        if (Helpers.Settings.Order.IsConsignOrder)
                        {
                            Navigation.PushAsync(new ConsignOrderDirectPage());
                            return;
                        }
                        else
                        {
                            Navigation.PushAsync(new SaleOrderDirectPage());
                            return;
                        }
                    case Helpers.Enums.OrderType.ReturnConsignOrder:
                        {
                            Navigation.PushAsync(new ConsignOrderDirectPage());
                            return;
                        }
                    case Helpers.Enums.OrderType.SaleOrderT:
                        {
                            Navigation.PushAsync(new SaleOrderDirectPage());
                            return;
                        }
                    case Helpers.Enums.OrderType.SaleReturnWaybill:
                        {
                            Navigation.PushAsync(new SaleOrderDirectPage());
                            return;
                        }
                    // Order types not listed here do not resume anything. The menu then goes on to
                    // register its tap handlers as usual.
                    default:
                        break;
                }
            }
            else if (Helpers.Settings.BannedProducts != null && Helpers.Settings.BannedProducts.Count > 0)
            {
               // Banned products resume only when the request type matches one of these two kinds.
               // Otherwise the menu loads normally, with the products still held in settings.
               if (Helpers.Settings.RequestType == Helpers.Enums.RequestTypeEnums.BannedProduct)
                {
                    Navigation.PushAsync(new BannedProductRequestDetail());
                     return;
                }
              else if (Helpers.Settings.RequestType == Helpers.Enums.RequestTypeEnums.BanishedProductFlaw)
                {
                    Navigation.PushAsync(new FlawRequestDetail());
                    return;
                }
            }


            #region SaleOrder
            menuTaps[0] = new MenuTapGestureRecognizer()
            {
                Index = 0,
                NumberOfTapsRequired = 1
            };
            menuTaps[0].Tapped += SaleOrder_Tapped;

            // The Count < 1 check keeps a second recognizer from being attached if this method
            // runs again on the same views.
            if (stkSaleOrder.GestureRecognizers.Count < 1)
                stkSaleOrder.GestureRecognizers.Add(menuTaps[0]);


            menuTaps[1] = new MenuTapGestureRecognizer()
            {
                Index = 0,
                NumberOfTapsRequired = 1
            };
            menuTaps[1].Tapped += SaleOrder_Tapped;

            if (imgMenuHeader.GestureRecognizers.Count < 1)
                imgMenuHeader.GestureRecognizers.Add(menuTaps[1]);
            #endregion

            #region ConsignOrder
            menuTaps[2] = new MenuTapGestureRecognizer()
            {
                Index = 1,
                NumberOfTapsRequired = 1
            };
            menuTaps[2].Tapped += ConsignOrder_Tapped;

            if (stkConsignOrder.GestureRecognizers.Count < 1)
                stkConsignOrder.GestureRecognizers.Add(menuTaps[2]);
            #endregion

            #region ReturnConsignOrder

            menuTaps[3] = new MenuTapGestureRecognizer()
            {
                Index = 2,
                NumberOfTapsRequired = 1
            };
            menuTaps[3].Tapped += ReturnConsignOrder_Tapped;

            if (stkReturnConsignOrder.GestureRecognizers.Count < 1)
                stkReturnConsignOrder.GestureRecognizers.Add(menuTaps[3]);
            #endregion

            #region Settings

            menuTaps[4] = new MenuTapGestureRecognizer()
            {
                Index = 3,
                NumberOfTapsRequired = 1
            };
            menuTaps[4].Tapped += Setting_Tapped;

            if (stkSettings.GestureRecognizers.Count < 1)
                stkSettings.GestureRecognizers.Add(menuTaps[4]);
            #endregion

            #region Reports

            menuTaps[5] = new MenuTapGestureRecognizer()
            {
                Index = 4,
                NumberOfTapsRequired = 1
            };
            menuTaps[5].Tapped += Reports_Tapped;

            if (stkReports.GestureRecognizers.Count < 1)
                stkReports.GestureRecognizers.Add(menuTaps[5]);
            #endregion

            #region CustomerCare
            menuTaps[6] = new MenuTapGestureRecognizer()
            {
                Index = 5,
                NumberOfTapsRequired = 1
            };
            menuTaps[6].Tapped += CustomerCare_Tapped;

            if (stkCustomerCare.GestureRecognizers.Count < 1)
                stkCustomerCare.GestureRecognizers.Add(menuTaps[6]);
            #endregion

            #region Feeedback
            menuTaps[7] = new MenuTapGestureRecognizer()
            {
                Index = 6,
                NumberOfTapsRequired = 1
            };
            menuTaps[7].Tapped += Feedback_Tapped;

            if (stkFeedback.GestureRecognizers.Count < 1)
                stkFeedback.GestureRecognizers.Add(menuTaps[7]);
            #endregion

            #region Survey
            menuTaps[8] = new MenuTapGestureRecognizer()
            {
                Index = 7,
                NumberOfTapsRequired = 1
            };
            menuTaps[8].Tapped += Survey_Tapped;

            if (stkSurvey.GestureRecognizers.Count < 1)
                stkSurvey.GestureRecognizers.Add(menuTaps[8]);
            #endregion

            #region Logout
            menuTaps[9] = new MenuTapGestureRecognizer()
            {
                Index = 8,
                NumberOfTapsRequired = 1
            };
            menuTaps[9].Tapped += Logout_Tapped;

            if (stkLogout.GestureRecognizers.Count < 1)
                stkLogout.GestureRecognizers.Add(menuTaps[9]);
            #endregion
        }
        #endregion

        #region Tap
        private void SaleOrder_Tapped(object sender, EventArgs e)
        {
            // The request type is set before navigation, so the sale order page opens as a sale
            // request.
            Helpers.Settings.RequestType = Helpers.Enums.RequestTypeEnums.SaleRequest;
            Navigation.PushAsync(new SaleOrder());
        }
        private void ConsignOrder_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new CustomersForConsignOrderPage());
        }
        private void ReturnConsignOrder_Tapped(object sender, EventArgs e)
        {
            // The request type is set before navigation, so the return flow opens as a sale return
            // request.
            Helpers.Settings.RequestType = Helpers.Enums.RequestTypeEnums.SaleReturnRequest;

            Navigation.PushAsync(new ReturnCustomersForConsignOrderPage());
        }
        private void Setting_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Settings());
        }
        private void Reports_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ReportsPage());
        }
        private void CustomerCare_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new CustomerCarePage());
        }
        private void Feedback_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new FeedbackPage());
        }
        private void Survey_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new SurveyPage());
        }
        private async void Logout_Tapped(object sender, EventArgs e)
        {
            // Logout goes ahead only when the unsent order check returns true. Otherwise the
            // session and cache stay as they are.
            if (await Helpers.Helper.CheckUnSentOrders(Color.White, 11))
            {
                // Clearing the token first ends the session before the cache and push tags are
                // cleared.
                Helpers.Settings.AccessToken = string.Empty;

                // Push tags are deleted only if they were sent earlier. The flag is reset either
                // way, so the next login sends them again.
                if (Helpers.Settings.TerminallyValuesSent)
                    OneSignal.Current.DeleteTags(new List<string> { "user_name", "terminal", "warehouse", "staffname", "email", "staff_id" });
                Helpers.Settings.TerminallyValuesSent = false;

                Helpers.Settings.TerminallyOrderPermission = false;

                Helpers.Helper.ClearAllCache();

                // If a Login page is already in the stack, the app goes back to the root instead
                // of pushing a second Login page.
                foreach (var item in Navigation.NavigationStack)
                {
                    if (item.GetType().Name == "Login")
                    {
                        await Navigation.PopToRootAsync();
                        return;
                    }
                }

                // A new Login page is pushed only when none was found in the stack, so the menu
                // stays beneath it.
                await Navigation.PushAsync(new Login());
            }
        }
        #endregion


    }
}
