/*
 * Defines a consignment order request: a provision id and a list of product lines. Each line's
 * quantity is held as a string, not a number.
 */
using System.Collections.Generic;

namespace SelteFen.Models
{
    public class ConsignOrderRequestModel : BaseRequestModel
    {
        public string ProvisionId { get; set; }

        public List<ConsignOrderDetail> OrderDetails { get; set; }
    }

    public class ConsignOrderDetail
    {
        public string ProductId { get; set; }

        public string Quantity { get; set; }
    }
}
