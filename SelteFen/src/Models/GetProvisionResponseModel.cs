namespace SelteFen.Models
{
    /// <summary>
    /// The provision id is read as a number and sent back with the order as a string.
    /// </summary>
    public class GetProvisionResponseModel : BaseResponseModel
    {
        public long ProvisionId { get; set; }
    }
}
