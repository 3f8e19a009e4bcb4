using System.Collections.Generic;

namespace SelteFen.Models
{
    /// <summary>
    /// Sale to the merchant named by OwnerDealerCode, against a provision.
    /// </summary>
    public class SaleOrderRequestModel : BaseRequestModel
    {
        public string ProvisionId { get; set; }

        public string OwnerDealerCode { get; set; }

        public List<SaleOrderDetails> OrderDetails { get; set; }
    }

    /// <summary>
    /// One serial range of a product; a single serial has the same start and end.
    /// </summary>
    public class SaleOrderDetails
    {
        public string ProductId { get; set; }

        public string StartSerialNumber { get; set; }

        public string EndSerialNumber { get; set; }

        public string Quantity { get; set; }

        public SerialSequenceType SerialType { get; set; }
    }
}
