/*
 * Defines the dealer stock reply: a list of product ids, each paired with a quantity.
 * TotalStockPage matches each Id to a cached Product.Id.
 */
using System.Collections.Generic;

namespace SelteFen.Models
{
    public class GetPhysicalStockResponseModel : BaseResponseModel
    {
        public List<DealerProductStock> DealerProductStocks { get; set; }
    }

    public class DealerProductStock
    {
        public int Id { get; set; }

        public int Quantity { get; set; }
    }
}
