/*
 * Lays out a list of items as sections, one under another. AccordionView turns each item of its
 * ItemsSource into a section by creating the DataTemplate's content and giving it the item as
 * BindingContext, so the template's bindings fill that section. A section's three title properties
 * copy their values into three header labels through their property-changed callbacks. Its
 * ItemsSource view goes through the virtual ShowItems into a body that a tap on the header shows
 * or hides. A subclass can override ShowItems to place the view elsewhere, as
 * AccordionStackSectionView does with its radio row.
 */
using System.Collections;
using Xamarin.Forms;

namespace SelteFen.CustomControls
{
    /// <summary>
    /// Sections one under another, one created from Template per item of ItemsSource with the
    /// item as its BindingContext. Replacing ItemsSource rebuilds them all.
    /// </summary>
    public class AccordionView : ContentView
    {
        /// <summary>
        /// Any new value, null included, runs BuildSections. Xamarin.Forms calls propertyChanged
        /// only when the value differs, so setting the same list again does not rebuild. Items
        /// added to that list later do not appear, because the collection is not watched.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(
                nameof(ItemsSource),
                typeof(IEnumerable),
                typeof(AccordionView),
                null,
                propertyChanged: (bindable, oldValue, newValue) => ((AccordionView)bindable).BuildSections());

        /// <summary>
        /// Holds the sections with no gap between them; BuildSections empties and refills it on
        /// every rebuild.
        /// </summary>
        private StackLayout sections = new StackLayout { Spacing = 0 };

        public AccordionView(DataTemplate template)
        {
            // BuildSections reads Template, and it has no setter. A null template is accepted here
            // and only throws when the first section is built.
            Template = template;
            Content = sections;
        }

        public DataTemplate Template { get; }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Each call discards every section along with its view state, such as the labels of
        /// serials added in a stack section. Anything a section put into shared state, such as
        /// Constraints.SaleOrderModel, stays there. A list of two items ends with two sections, in
        /// the list's order.
        /// </summary>
        private void BuildSections()
        {
            sections.Children.Clear();
            // A null list leaves the accordion empty instead of failing.
            if (ItemsSource == null)
                return;
            foreach (var item in ItemsSource)
            {
                // The template's bindings are applied by CreateContent and read from the item.
                var section = (View)Template.CreateContent();
                // The item also becomes the BindingContext of the section's children, through
                // inheritance, unless a child has its own; the cast above fails if the template's
                // root is not a View.
                section.BindingContext = item;
                sections.Children.Add(section);
            }
        }
    }

    /// <summary>
    /// One section: a header with the three titles, and below it the ItemsSource view, which a
    /// tap on the header shows and hides. It starts hidden.
    /// </summary>
    public class AccordionSectionView : ContentView
    {
        /// <summary>
        /// Each title property pushes its new value into the matching header label, so a null value
        /// leaves that label without text.
        /// </summary>
        public static readonly BindableProperty TitleFirstProperty =
            BindableProperty.Create(nameof(TitleFirst), typeof(string), typeof(AccordionSectionView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((AccordionSectionView)bindable).titleFirst.Text = (string)newValue);

        public static readonly BindableProperty TitleSecondProperty =
            BindableProperty.Create(nameof(TitleSecond), typeof(string), typeof(AccordionSectionView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((AccordionSectionView)bindable).titleSecond.Text = (string)newValue);

        public static readonly BindableProperty TitleThirdProperty =
            BindableProperty.Create(nameof(TitleThird), typeof(string), typeof(AccordionSectionView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((AccordionSectionView)bindable).titleThird.Text = (string)newValue);

        /// <summary>
        /// A new view replaces the old one through ShowItems; in this base class a null value
        /// simply empties the body.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(View), typeof(AccordionSectionView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((AccordionSectionView)bindable).ShowItems((View)newValue));

        private Label titleFirst = new Label { HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Center };
        private Label titleSecond = new Label { HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Center };
        private Label titleThird = new Label { HorizontalOptions = LayoutOptions.FillAndExpand, HorizontalTextAlignment = TextAlignment.Center };
        /// <summary>
        /// Starts hidden, so a new section shows only its header until it is tapped.
        /// </summary>
        private ContentView body = new ContentView { IsVisible = false };

        public AccordionSectionView()
        {
            var header = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { titleFirst, titleSecond, titleThird } };
            var headerTapped = new TapGestureRecognizer();
            // Each tap flips the body, so two taps restore it; each section opens and closes on
            // its own without closing the others.
            headerTapped.Tapped += (s, e) => body.IsVisible = !body.IsVisible;
            header.GestureRecognizers.Add(headerTapped);
            // No spacing, so the body sits directly under the header.
            Content = new StackLayout { Spacing = 0, Children = { header, body } };
        }

        public string TitleFirst
        {
            get { return (string)GetValue(TitleFirstProperty); }
            set { SetValue(TitleFirstProperty, value); }
        }

        public string TitleSecond
        {
            get { return (string)GetValue(TitleSecondProperty); }
            set { SetValue(TitleSecondProperty, value); }
        }

        public string TitleThird
        {
            get { return (string)GetValue(TitleThirdProperty); }
            set { SetValue(TitleThirdProperty, value); }
        }

        public View ItemsSource
        {
            get { return (View)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Puts the view into the body that the header shows and hides.
        /// </summary>
        protected virtual void ShowItems(View items)
        {
            // Replaces any earlier content and leaves the body's visibility as the header last set
            // it.
            body.Content = items;
        }
    }

    /// <summary>
    /// The section view the return page's template creates.
    /// </summary>
    public class DefaultTemplate : AccordionSectionView
    {
    }
}
