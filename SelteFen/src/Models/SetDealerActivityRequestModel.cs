namespace SelteFen.Models
{
    /// <summary>
    /// Records a visit to the merchant named by OwnerDealerCode.
    /// </summary>
    public class SetDealerActivityRequestModel : BaseRequestModel
    {
        public string OperationCode { get; set; }

        public string OwnerDealerCode { get; set; }
    }
}
