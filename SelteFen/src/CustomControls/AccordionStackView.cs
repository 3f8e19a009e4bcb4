using System;
using System.Linq;
using Xamarin.Forms;
using SelteFen.Models;
using SelteFen.Resources;
using SelteFen.Utility;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using ZXing.Net.Mobile.Forms;

namespace SelteFen.CustomControls
{
    /// <summary>
    /// The accordion of the sale and consign pages; its sections carry the stock item's ProductId.
    /// </summary>
    public class AccordionStackView : AccordionView
    {
        public AccordionStackView(DataTemplate template) : base(template) { }
    }

    /// <summary>
    /// A stock item's section of the sale page. Its body holds the item's radio row (From - To or
    /// One By One), the serial entries of the mode chosen, a scan and an add button, and the serials
    /// added so far. Each add puts a SaleOrderDetails into Constraints.SaleOrderModel; each mistake
    /// goes to SaleOrderPage as a message, as BasketView sends its own.
    /// </summary>
    public class AccordionStackSectionView : AccordionSectionView
    {
        public static readonly BindableProperty ProductIdProperty =
            BindableProperty.Create(nameof(ProductId), typeof(string), typeof(AccordionStackSectionView), null);

        public string ProductId
        {
            get { return (string)GetValue(ProductIdProperty); }
            set { SetValue(ProductIdProperty, value); }
        }

        private ContentView radioRow = new ContentView();
        private StackLayout rangeRow = new StackLayout { Orientation = StackOrientation.Horizontal };
        private CustomEntry entryFrom = new CustomEntry { Placeholder = AppResources.lblFrom, Keyboard = Keyboard.Numeric, HorizontalOptions = LayoutOptions.FillAndExpand };
        private CustomEntry entryTo = new CustomEntry { Placeholder = AppResources.lblTo, Keyboard = Keyboard.Numeric, HorizontalOptions = LayoutOptions.FillAndExpand };
        private CustomEntry entrySerial = new CustomEntry { Placeholder = AppResources.lblSerialNumber, Keyboard = Keyboard.Numeric, IsVisible = false };
        private StackLayout added = new StackLayout();
        private CustomRadioButton fromTo;
        private CustomRadioButton oneByOne;

        public AccordionStackSectionView()
        {
            rangeRow.Children.Add(entryFrom);
            rangeRow.Children.Add(entryTo);

            Image imgScan = new Image { Source = "camera.png" };
            var scanTapped = new TapGestureRecognizer();
            scanTapped.Tapped += (s, e) => OnScanTapped();
            imgScan.GestureRecognizers.Add(scanTapped);

            Image imgAdd = new Image { Source = "addtobasket.png" };
            var addTapped = new TapGestureRecognizer();
            addTapped.Tapped += (s, e) => OnAddTapped();
            imgAdd.GestureRecognizers.Add(addTapped);

            var buttons = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Center, Children = { imgScan, imgAdd } };
            var form = new StackLayout
            {
                Children = { new Label { Text = AppResources.lblSerialType, TextColor = Color.Black }, radioRow, rangeRow, entrySerial, buttons, added }
            };
            base.ShowItems(form);
        }

        /// <summary>
        /// The item's radio row goes above the entries; its two buttons choose the entry mode.
        /// </summary>
        protected override void ShowItems(View items)
        {
            radioRow.Content = items;
            var radios = ((Layout<View>)items).Children.OfType<CustomRadioButton>().ToList();
            fromTo = radios[0];
            oneByOne = radios[1];
            fromTo.PropertyChanged += OnRadioChanged;
            oneByOne.PropertyChanged += OnRadioChanged;
        }

        /// <summary>
        /// Keeps one of the two checked: checking one clears the other, and the checked one stays
        /// checked when tapped again. The entries follow the checked mode.
        /// </summary>
        void OnRadioChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != CustomRadioButton.IsCheckedProperty.PropertyName)
                return;
            CustomRadioButton radio = (CustomRadioButton)sender;
            CustomRadioButton other = radio == fromTo ? oneByOne : fromTo;
            if (radio.IsChecked)
                other.IsChecked = false;
            else if (!other.IsChecked)
                radio.IsChecked = true;
            rangeRow.IsVisible = fromTo.IsChecked;
            entrySerial.IsVisible = oneByOne.IsChecked;
        }

        void OnAddTapped()
        {
            bool single = oneByOne.IsChecked;
            string first = (single ? entrySerial.Text : entryFrom.Text)?.Trim();
            string last = (single ? entrySerial.Text : entryTo.Text)?.Trim();
            if (string.IsNullOrEmpty(first) || string.IsNullOrEmpty(last))
            {
                Send("EmptyField");
                return;
            }
            long quantity = 1;
            if (!single)
            {
                long from, to;
                // A range is counted as numbers, e.g. 101000000001 to 101000000003 is 3 serials.
                if (!long.TryParse(first, out from) || !long.TryParse(last, out to) || from > to)
                {
                    Send("FromTo<");
                    return;
                }
                quantity = to - from + 1;
            }
            if (Constraints.SaleOrderModel.Any(detail => Overlaps(detail, first, last)))
            {
                Send("SerialAvailable");
                return;
            }
            int stock;
            int.TryParse(TitleThird, out stock);
            long taken = Constraints.SaleOrderModel.Where(detail => detail.ProductId == ProductId).Sum(detail => Convert.ToInt64(detail.Quantity));
            if (taken + quantity > stock)
            {
                Send("OutofStock");
                return;
            }
            Constraints.SaleOrderModel.Add(new SaleOrderDetails
            {
                ProductId = ProductId,
                StartSerialNumber = first,
                EndSerialNumber = last,
                Quantity = quantity.ToString(),
                SerialType = single ? SerialSequenceType.OneByOne : SerialSequenceType.NumericOnly
            });
            added.Children.Add(new Label { Text = (single ? first : first + " - " + last) + " (" + quantity + ")", TextColor = Color.Black });
            entryFrom.Text = "";
            entryTo.Text = "";
            entrySerial.Text = "";
        }

        /// <summary>
        /// True when the serials first..last share one with the detail: numerically when all are
        /// numbers, else by the serial itself.
        /// </summary>
        static bool Overlaps(SaleOrderDetails detail, string first, string last)
        {
            long start, end, from, to;
            if (long.TryParse(detail.StartSerialNumber, out start) && long.TryParse(detail.EndSerialNumber, out end)
                && long.TryParse(first, out from) && long.TryParse(last, out to))
                return from <= end && to >= start;
            return detail.StartSerialNumber == first || detail.EndSerialNumber == last;
        }

        /// <summary>
        /// With the camera allowed the scanner opens; what it reads fills the serial entry of the
        /// mode chosen (From, then To, when both are shown).
        /// </summary>
        async void OnScanTapped()
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
            if (status != PermissionStatus.Granted)
            {
                Send("CameraPermission");
                return;
            }
            var scanPage = new ZXingScannerPage();
            scanPage.OnScanResult += (result) =>
            {
                scanPage.IsScanning = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsync();
                    if (result != null && !string.IsNullOrEmpty(result.ToString()))
                    {
                        CustomEntry entry = oneByOne.IsChecked ? entrySerial : string.IsNullOrEmpty(entryFrom.Text) ? entryFrom : entryTo;
                        entry.Text = result.ToString();
                    }
                });
            };
            await Navigation.PushAsync(scanPage);
        }

        /// <summary>
        /// SaleOrderPage shows a message's alert only while PageFlag is false; the sender is a
        /// throw-away page, whose set-up is skipped while the flag is false.
        /// </summary>
        static void Send(string message)
        {
            Constraints.PageFlag = false;
            MessagingCenter.Send(new Pages.SaleOrderPage(null), message);
        }
    }

    /// <summary>
    /// The section view the sale and consign pages' template creates.
    /// </summary>
    public class DefaultStackTemplate : AccordionStackSectionView
    {
    }
}
