namespace SelteFen.Models
{
    /// <summary>
    /// A row of the sale report list.
    /// </summary>
    public class SaleReportModel
    {
        public string ItemFirst { get; set; }

        public string ItemSecond { get; set; }

        public string ItemThird { get; set; }

        public string ItemFourth { get; set; }

        public string ItemFifth { get; set; }

        public double ListItemHeight { get; set; }

        public double ListItemWidth { get; set; }
    }
}
