/*
 * The sales report reply adds one row per product to the common response fields, each row with its
 * quantity, amount, product and category names and merchant.
 */
using System.Collections.Generic;

namespace SelteFen.Models
{
    public class GetSalesReportResponseModel : BaseResponseModel
    {
        public List<SalesReport> SalesReport { get; set; }
    }

    /// <summary>
    /// TotalAmount is shown divided by 1000.
    /// </summary>
    public class SalesReport
    {
        public int Quantity { get; set; }

        public double TotalAmount { get; set; }

        public string ProductName { get; set; }

        public string Merchant { get; set; }

        public string ProductCategoryName { get; set; }
    }
}
