/*
 * Builds and maintains a product basket inside the shared Constraints.StkBasket layout, keeping
 * Constraints.ConsignOrderDetail in step with the rows shown. The first BasketView fills StkBasket
 * with three children in fixed order: a column header, a ScrollView holding the rows, and a strip
 * with trash and tick images. Later instances either add to a matching row's quantity or append a
 * row to that ScrollView. Edits, deletes and the tick handler locate data by child positions and
 * match rows to products by description through the catalog saved in settings, so layout order and
 * those indices must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using SelteFen.Utility;
using SelteFen.Resources;
using SelteFen.Models;
using Newtonsoft.Json;
using Plugin.Settings;

namespace SelteFen.CustomControls
{
    public class BasketView : StackLayout
    {
        bool flag; 

        /// <summary>
        /// Puts one product into the basket. On an empty StkBasket it builds the whole basket
        /// around the first row. Otherwise it tries a merge first and only then builds a cell,
        /// because CreateBasketCell also adds an order detail and must not run for a product that
        /// was merged.
        /// </summary>
        public BasketView(string Category, Product Product, string Quantity)
        {
            //Check if basket is blank 
            if (Constraints.StkBasket.Children.Count == 0)
            {
                // The ScrollView is a fifth of the device height tall, e.g. 160 for a height of
                // 800, and the rows scroll within that band.
                ScrollView scrollView = new ScrollView();
                scrollView.Padding = 0; 

                StackLayout Container = new StackLayout();
                Container.Padding = 0;
                
                //Set the height of scroll view
                scrollView.HeightRequest = Constraints.DeviceHeight / 5;

                //Create header
                AbsoluteLayout headerView = CreateHeader();
                // The header goes in first so that the ScrollView added below lands at
                // StkBasket.Children[1], the index every other method reads.
                Constraints.StkBasket.Children.Add(headerView);

                //Add contents in Cell 
                AbsoluteLayout BasketCellView = CreateBasketCell(Category, Product, Quantity);
                
                
                //Add content in an inner stack because stackView of page does not provide spacing
                StackLayout innerStack = new StackLayout();
                innerStack.Padding = 0;
                //Set the space between the stack and the boundry/stackview of page
                innerStack.Spacing = 10;
                // Each row sits in its own wrapper StackLayout; UpdateBasketIfNecessary and
                // OnImageDeleteClicked expect the wrapper's Children[0] to be the row's
                // AbsoluteLayout.
                innerStack.Children.Add(BasketCellView);

                Container.Children.Add(innerStack);

                //Create views for image preview and image cancel
                StackLayout imageView = CreateImageView();

                scrollView.Content = Container;
                Constraints.StkBasket.Children.Add(scrollView);

                // The button strip ends up as the third child, after the header and the
                // ScrollView.
                Constraints.StkBasket.Children.Add(imageView);
            }
            else
            {
                //Update Basket if the same product already exist 
                //Else add an entry
                
                if (!UpdateBasketIfNecessary(Category, Product, Quantity))
                {
                    AbsoluteLayout BasketCellView = CreateBasketCell(Category, Product, Quantity);
                    StackLayout outerStack = new StackLayout();
                    outerStack.Padding = 0;
                    outerStack.Spacing = 10;
                    // Children[1] is the ScrollView made for the first product; its container gets
                    // the new row, wrapped the same way as the first one.
                    StackLayout MainStack = (StackLayout)((ScrollView)Constraints.StkBasket.Children[1]).Content;
                    outerStack.Children.Add(BasketCellView);
                    MainStack.Children.Add(outerStack);
                }
                
            }
        }

         /// <summary>
         /// Looks for rows whose category and product description both match and adds the new
         /// quantity to each of them, returning true if any matched. The loop does not stop at the
         /// first match. Example: a row showing 3 plus Quantity "2" becomes 5. Setting entry.Text
         /// also fires Entry_TextChanged, which writes the same value into the order detail.
         /// </summary>
         bool UpdateBasketIfNecessary(string Category, Product Product, string Quantity)
        {
            bool merged = false;
            // Any cast failure or a missing detail is swallowed and the method returns false, so a
            // new row is appended instead.
            try
            {
                foreach(View child in ((StackLayout)((ScrollView)Constraints.StkBasket.Children[1]).Content).Children)
                {

                   // Path: wrapper StackLayout, then the row AbsoluteLayout, then its Children[1],
                   // the horizontal stack holding category label, product label and quantity entry
                   // in that order.
                   StackLayout innerStack = (StackLayout)((AbsoluteLayout)((StackLayout)child).Children[0]).Children[1];
                   Label lblCategory = (Label)(innerStack.Children[0]);
                   Label lblProduct = (Label)(innerStack.Children[1]);
                   CustomEntry entry = (CustomEntry)(innerStack.Children[2]);

                    if (lblCategory.Text == Category && lblProduct.Text == Product.Description)
                    {
                        // A cleared or unreadable quantity counts as 0, so the row takes the new
                        // quantity.
                        long.TryParse(entry.Text, out long oldQuantity);
                        entry.Text = (oldQuantity + Convert.ToInt64(Quantity)).ToString();
                        // The row keeps only text, so the product id is found again from the
                        // settings catalog by its description.
                        Product product = FindProduct(lblProduct.Text);
                        ConsignOrderDetail det = Constraints.ConsignOrderDetail.Find(x => x.ProductId == product.Id.ToString());
                        det.Quantity = entry.Text;
                        merged = true; 
                    }
                }
               
            }
            catch(Exception e)
            {

            }

            return merged;
        }


        //Create a stack layout view 
        AbsoluteLayout CreateHeader() 
        {
            AbsoluteLayout header = new AbsoluteLayout();
            header.Padding = 0;
            // Header height is a fifteenth of the device height, e.g. 50 for a height of 750.
            header.HeightRequest = Constraints.DeviceHeight / 15;

            // This is the same column width as in CreateBasketCell, so header titles sit above the
            // row columns. Example: width 400 gives 380 * 9 / 10 - 30 = 312, so each column is
            // 104. The 9/10 matches the 0.9 width share the stack gets in its AbsoluteLayout.
            double deviceWidthAfterMargin = (Constraints.DeviceWidth - 20) * 9 / 10 - 30; 
            double columnWidth = (deviceWidthAfterMargin) / 3;

            StackLayout HorizontalStack = new StackLayout();
            HorizontalStack.Orientation = StackOrientation.Horizontal;
            HorizontalStack.Padding = 0;
            //set the space between to 10 units of device 
            HorizontalStack.Spacing = 10; 

            Label lblCategory = new Label()
            {
                Text = AppResources.lblCategory,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            lblCategory.WidthRequest = columnWidth;

            Label lblProduct = new Label()
            {
                Text = AppResources.lblProduct,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            lblProduct.WidthRequest = columnWidth;

            Label lblQuantity = new Label()
            {
                Text = AppResources.lblQuantity,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            lblQuantity.WidthRequest = columnWidth;


            //add the contents to horizontal stack
            HorizontalStack.Children.Add(lblCategory);
            HorizontalStack.Children.Add(lblProduct);
            HorizontalStack.Children.Add(lblQuantity);


            // For Arabic each label is turned 180 degrees about its Y axis; the stack itself is
            // not rotated here.
            if (Constraints.Language == "Arabic")
            {
                //flip the horizontal stack
                lblCategory.RotateYTo(180);
                lblProduct.RotateYTo(180);
                lblQuantity.RotateYTo(180);
            }

            // Proportional bounds place the stack right-aligned, 90% wide and full height, leaving
            // the left 10% free, where rows carry their checkbox.
            header.Children.Add(HorizontalStack, new Rectangle(1, 1, 0.9, 1), AbsoluteLayoutFlags.All);
            return header;
        }

        //Create cell of basket depending on specific cell
        AbsoluteLayout CreateBasketCell(string Category, Product Product, string Quantity)
        {
            // Builds one row: a checkbox in the left 10%, and category, description and quantity
            // entry in the right 90%. It also records the product id and quantity in
            // ConsignOrderDetail, so every call adds one order entry.
            AbsoluteLayout absLayout = new AbsoluteLayout();
            absLayout.Padding = 0;

            StackLayout HorizontalStack = new StackLayout();
            HorizontalStack.Orientation = StackOrientation.Horizontal;
            HorizontalStack.Padding = 0;
            //set the space between to 10 units of device 
            HorizontalStack.Spacing = 10;

            double deviceWidthAfterMargin = (Constraints.DeviceWidth - 20) * 9 / 10 - 30; 
            double columnWidth = (deviceWidthAfterMargin) / 3;


            Label lblCategory = new Label()
            {
                Text = Category,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            lblCategory.WidthRequest = columnWidth;

            Label lblProduct = new Label()
            {
                Text = Product.Description,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            lblProduct.WidthRequest = columnWidth;

            CustomEntry entry = new CustomEntry()
            {
                Text = Quantity,
                TextColor = Color.Black,
                HorizontalTextAlignment = TextAlignment.Center
            };
            entry.WidthRequest = columnWidth;
            entry.Keyboard = Keyboard.Numeric;
            // The handler is attached after Text is set, so the initial quantity does not run it.
            entry.TextChanged += Entry_TextChanged;

            //create check box for purchase order / PIS
            Checkbox ConsignCheckbox = null; //Component for Android
            Syncfusion.XForms.Buttons.SfCheckBox CheckBox = null; //Component for iOS
            // iOS rows get a Syncfusion SfCheckBox and other platforms the Checkbox type.
            // OnImageDeleteClicked casts absolute.Children[0] using the same platform test, so the
            // two must agree.
            if(Device.RuntimePlatform == Device.iOS)
            {
                CheckBox = new Syncfusion.XForms.Buttons.SfCheckBox();
                CheckBox.CheckedColor = Color.Black;
                CheckBox.IsChecked = false;
                CheckBox.CornerRadius = 90;
            } else
            {
                ConsignCheckbox = new Checkbox();
                ConsignCheckbox.Color = Color.Black;
                ConsignCheckbox.IsChecked = false;
            }

            HorizontalStack.Children.Add(lblCategory);
            HorizontalStack.Children.Add(lblProduct);
            HorizontalStack.Children.Add(entry);


            //flip the horizontal stack
            if(Constraints.Language == "Arabic")
            {
                lblCategory.RotateYTo(180);
                lblProduct.RotateYTo(180);
                entry.RotateYTo(180);
                if (Device.RuntimePlatform == Device.Android)
                {
                    ConsignCheckbox.RotateYTo(180);
                }
                else
                {
                    CheckBox.RotateYTo(180);
                }
            }

            //place the checkbox
            if (Device.RuntimePlatform == Device.iOS)
            {
                absLayout.Children.Add(CheckBox, new Rectangle(0, 1, 0.1, 1), AbsoluteLayoutFlags.All);
            }
            else
            {
                absLayout.Children.Add(ConsignCheckbox, new Rectangle(0, 1, 0.1, 1), AbsoluteLayoutFlags.All);
            }
            absLayout.Children.Add(HorizontalStack, new Rectangle(1, 1, 0.9, 1), AbsoluteLayoutFlags.All);
            AddToConsignOrderList(Product.Id, Quantity);
            return absLayout;
        }

        /// <summary>
        /// Keeps only the first run of digits, e.g. "12a3" becomes "12", and text with no digits
        /// becomes empty. It then copies the result into the order detail of the product named by
        /// the description label at Children[1] of the entry's parent stack. Setting Text here
        /// raises the event once more, but that pass yields the same text, so it stops.
        /// </summary>
        void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            CustomEntry entry = (CustomEntry)sender;
            entry.Text = System.Text.RegularExpressions.Regex.Match(entry.Text, @"\d+").ToString();
            string Description = (((StackLayout)entry.Parent).Children[1] as Label).Text;
            
            Product productDetail = FindProduct(Description);

            ConsignOrderDetail det = Constraints.ConsignOrderDetail.Find(x => x.ProductId == productDetail.Id.ToString());
            det.Quantity = entry.Text;
        }
        //Create imageviews for cancel and okay button
        public StackLayout CreateImageView()
        {
            StackLayout Container = new StackLayout() { Orientation = StackOrientation.Horizontal };
            Container.Padding = 0;
            // EndAndExpand pushes the trash and tick images to the end of the strip.
            Container.HorizontalOptions = LayoutOptions.EndAndExpand;
            
            Image trashImage = new Image();
            trashImage.Source = "trash.png";

            var trashTapGestureRecognizer = new TapGestureRecognizer();
            // Trash removes the checked rows; tick validates and submits the order.
            trashTapGestureRecognizer.Tapped += (s, e) =>
            {
                OnImageDeleteClicked();
            };
            trashImage.GestureRecognizers.Add(trashTapGestureRecognizer);

            Image tickImage = new Image();
            tickImage.Source = "tick.png";

            var tickTapGestureRecognizer= new TapGestureRecognizer();
            tickTapGestureRecognizer.Tapped += (s, e) =>
            {
                OnImageOkClicked(s, e);
            };
            tickImage.GestureRecognizers.Add(tickTapGestureRecognizer);

            if (Constraints.Language == "Arabic")
            {
                trashImage.RotateYTo(180);
                tickImage.RotateYTo(180);
            }
            
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Sizes are set only on iOS. For example, a width of 400 gives 400 * 0.6 / 6.4 =
                // 37.5, and a height of 800 gives about 42.9.
                trashImage.WidthRequest = Constraints.DeviceWidth * 0.6 / 6.4;
                trashImage.HeightRequest = Constraints.DeviceHeight * 0.6 / 11.2;
                
                tickImage.WidthRequest = Constraints.DeviceWidth * 0.6 / 6.4;
                tickImage.HeightRequest = Constraints.DeviceHeight * 0.6 / 11.2;
            }

            
            Container.Children.Add(trashImage);
            Container.Children.Add(tickImage);
            return Container;
        }

        //Cancel selected images from the basket
        void OnImageDeleteClicked()
        {
            // Deletes the checked rows. Each row's checkbox is found by position within the
            // ScrollView's container, using the same platform test as CreateBasketCell.
            if (Constraints.StkBasket == null || Constraints.StkBasket.Children.Count == 0)
            {
                return;
            }
            try
            {
                StackLayout stackLayout = (StackLayout)((ScrollView)Constraints.StkBasket.Children[1]).Content;


                if (stackLayout == null || stackLayout.Children.Count == 0)
                    return;
                List<int> CheckedIndices = new List<int>();
                int counter = 0;

                //Create a list of selected checkbox indices 
                foreach(View child in stackLayout.Children)
                {
                    AbsoluteLayout absolute = ((StackLayout)child).Children[0] as AbsoluteLayout;
                    if(Device.RuntimePlatform == Device.iOS)
                    {
                        Syncfusion.XForms.Buttons.SfCheckBox CheckBox = (Syncfusion.XForms.Buttons.SfCheckBox)(absolute.Children[0]);
                        // SfCheckBox.IsChecked is a nullable bool, which is why .Value is read.
                        if (CheckBox.IsChecked.Value)
                        {
                            CheckedIndices.Add(counter);
                        }
                    } else
                    {
                        Checkbox CheckBox = (Checkbox)(absolute.Children[0]);
                        if (CheckBox.IsChecked)
                        {
                            CheckedIndices.Add(counter);
                        }
                    }

                    counter++;
                }

                if (CheckedIndices == null)
                    return;

                //Check if all items of stack are selected, if yes clear the basket

                if (CheckedIndices.Count == stackLayout.Children.Count)
                {
                    Constraints.StkBasket.Children.Clear();
                    Constraints.StkBasket.HeightRequest = 0;
                    Constraints.BoxSeperator.IsVisible = false;
                    Constraints.ConsignOrderDetail = new List<ConsignOrderDetail>();
                    return;
                }
                else
                {
                    //delete only selected items

                    foreach (int index in CheckedIndices.OrderByDescending(i => i))
                    {
                        string ProductName = ((((((StackLayout)stackLayout.Children[index]).Children[0] as AbsoluteLayout).Children[1] as
                                            StackLayout).Children[1]) as Label).Text;
                        DeleteFromConsignOrderList(ProductName);
                        stackLayout.Children.Remove(stackLayout.Children[index]);
                    }
                }
            }
            catch(Exception e)
            {
            }
        }

        /// <summary>
        /// Removes the first detail whose product id matches the described product; if the
        /// description no longer resolves to a product, nothing is removed.
        /// </summary>
        void DeleteFromConsignOrderList(string ProductName)
        {
            try
            {
                Product product = FindProduct(ProductName);
                if (product != null)
                {
                    ConsignOrderDetail ord = Constraints.ConsignOrderDetail.
                                        Find(x => x.ProductId == product.Id.ToString());
                    Constraints.ConsignOrderDetail.Remove(ord);
                }
            }
            catch(Exception e)
            {

            }
        }
        //Click ok and submit po order
        private async void OnImageOkClicked(object sender, EventArgs e)
        {
            //this code is to turn off tap gesture when it is consecutively clicked 
            Image img = (Image)sender;
            // InputTransparent stays true until the handler ends, including the awaited loading
            // call, so repeated taps are ignored in the meantime.
            img.InputTransparent = true;
            // Blank quantities become "0" first, so a cleared entry reads as zero in the check
            // below.
            foreach (ConsignOrderDetail ordDet in Constraints.ConsignOrderDetail.Where(x => x.Quantity == ""))
            {
                ordDet.Quantity = "0";
            }

            // Any zero quantity, or one too long to read, sends the warning instead of opening the
            // order page; an empty list also leads to the warning.
            ConsignOrderDetail flaggedDetail = Constraints.ConsignOrderDetail.Find(x => !long.TryParse(x.Quantity, out long quantity) || quantity == 0);


            // Both branches send a message from a new ConsignOrderNewPage, and the message name,
            // "Push Modal" or "Product warning", tells the subscriber which action to take. Only
            // the valid case shows the loading indicator first.
            if (Constraints.ConsignOrderDetail != null && Constraints.ConsignOrderDetail.Count() > 0 && flaggedDetail == null)
            {
                await UIHelper.SetLoading(true,"");
                Constraints.PageFlag = false;
                MessagingCenter.Send(new Pages.ConsignOrderNewPage(), "Push Modal");
            }
            else
            {
                Constraints.PageFlag = false;
                MessagingCenter.Send(new Pages.ConsignOrderNewPage(), "Product warning");
            }
            //this line is to turn off the tap gesture of ok button
            img.InputTransparent = false;
        }

        /// <summary>
        /// Called once per created row; merged quantities do not add entries here.
        /// </summary>
        private void AddToConsignOrderList(int Id, string Quantity)
        {
            ConsignOrderDetail detail = new ConsignOrderDetail();
            detail.Quantity = Quantity;
            detail.ProductId = Id.ToString();
            Constraints.ConsignOrderDetail.Add(detail);
        }

        /// <summary>
        /// Looks up a product by description in the category list stored as JSON under the
        /// "Products" setting, deserializing it on each call; the first match across categories
        /// wins. Returns null when the setting is missing or empty, the JSON yields null, or no
        /// category matches. With an empty category list the loop never runs, and the new blank
        /// Product is returned.
        /// </summary>
        private Product FindProduct(string Description)
        {
            Product Product = new Product();
            string POProductList = CrossSettings.Current.GetValueOrDefault<string>("Products", null);

            if (!string.IsNullOrEmpty(POProductList))
            {
                List<ProductCategory> ProductCategory = JsonConvert.DeserializeObject<List<ProductCategory>>(POProductList);
                if (ProductCategory == null)
                {
                    return null;
                }
                foreach (var productCategory in ProductCategory)
                {
                    // A category whose lookup throws, for example one with no product list, counts
                    // as no match, and the search goes on to the next category.
                    try
                    {
                        Product = productCategory.Products.Find(x => x.Description == Description);
                    }
                    catch (Exception e)
                    {
                        Product = null;
                    }

                    if (Product != null)
                        break;
                }
            } else
            {
                Product = null;
            }
            return Product;
        }
    }
}
