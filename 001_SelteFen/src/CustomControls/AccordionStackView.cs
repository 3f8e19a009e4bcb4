using Xamarin.Forms;

namespace SelteFen.CustomControls
{
    /// <summary>
    /// The accordion of the sale and consign pages; its sections carry the stock item's ProductId.
    /// </summary>
    public class AccordionStackView : AccordionView
    {
        public AccordionStackView(DataTemplate template) : base(template) { }
    }

    public class AccordionStackSectionView : AccordionSectionView
    {
        public static readonly BindableProperty ProductIdProperty =
            BindableProperty.Create(nameof(ProductId), typeof(string), typeof(AccordionStackSectionView), null);

        public string ProductId
        {
            get { return (string)GetValue(ProductIdProperty); }
            set { SetValue(ProductIdProperty, value); }
        }
    }

    /// <summary>
    /// The section view the sale and consign pages' template creates.
    /// </summary>
    public class DefaultStackTemplate : AccordionStackSectionView
    {
    }
}
