/*
 * Defines the merchant lookup reply, which holds a list of merchants. Each merchant entry carries
 * its address, dealer code, id and name, plus a terminal code and an external serial number.
 */
using System.Collections.Generic;

namespace SelteFen.Models
{
    public class GetMerchantResponseModel : BaseResponseModel
    {
        public List<Merchant> Merchants { get; set; }
    }

    public class Merchant
    {
        public string Address { get; set; }

        public string DealerCode { get; set; }

        public int DealerId { get; set; }

        public string DealerName { get; set; }

        public string ExternalSerialNumber { get; set; }

        public string TerminalCode { get; set; }
    }
}
