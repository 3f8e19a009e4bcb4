/*
 * The serial tracking reply adds the rows found for the serial looked up to the common response
 * fields, each with its network, order id, amount and product name.
 */
using System.Collections.Generic;

namespace SelteFen.Models
{
    public class GetSerialTrackingReportResponseModel : BaseResponseModel
    {
        public List<SerialTrackingReport> SerialTrackingReport { get; set; }
    }

    /// <summary>
    /// Amount is shown divided by 1000.
    /// </summary>
    public class SerialTrackingReport
    {
        public string Network { get; set; }

        public long OrderId { get; set; }

        public double Amount { get; set; }

        public string ProductName { get; set; }
    }
}
