namespace SelteFen.Models
{
    /// <summary>
    /// Sends only the common request fields.
    /// </summary>
    public class GetProvisionRequestModel : BaseRequestModel
    {
    }
}
