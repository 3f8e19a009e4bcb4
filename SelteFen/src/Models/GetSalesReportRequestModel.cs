namespace SelteFen.Models
{
    /// <summary>
    /// Dates are sent as yyyy-MM-dd.
    /// </summary>
    public class GetSalesReportRequestModel : BaseRequestModel
    {
        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public string OwnerDealerCode { get; set; }
    }
}
