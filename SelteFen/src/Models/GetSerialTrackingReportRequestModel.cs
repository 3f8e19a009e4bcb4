namespace SelteFen.Models
{
    /// <summary>
    /// Looks up one serial number.
    /// </summary>
    public class GetSerialTrackingReportRequestModel : BaseRequestModel
    {
        public string SerialNumber { get; set; }
    }
}
