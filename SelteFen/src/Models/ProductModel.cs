using Xamarin.Forms;

namespace SelteFen.Models
{
    /// <summary>
    /// A row of the stock and product lists.
    /// </summary>
    public class ProductModel
    {
        public string ItemLeft { get; set; }

        public string ItemMid { get; set; }

        public string ItemRight { get; set; }

        public double ListItemHeight { get; set; }

        public double ListItemWidth { get; set; }

        public TextAlignment ListHorizontalTextAlignment { get; set; }
    }
}
