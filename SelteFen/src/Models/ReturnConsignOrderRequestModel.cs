using System.Collections.Generic;

namespace SelteFen.Models
{
    /// <summary>
    /// Return of consigned stock against a provision, sent as a list of product lines.
    /// </summary>
    public class ReturnConsignOrderRequestModel : BaseRequestModel
    {
        public string ProvisionId { get; set; }

        public List<ReturnOrderDetail> OrderDetails { get; set; }
    }

    /// <summary>
    /// Product Id and quantity are both sent as strings here.
    /// </summary>
    public class ReturnOrderDetail
    {
        public string ProductId { get; set; }

        public string Quantity { get; set; }
    }
}
