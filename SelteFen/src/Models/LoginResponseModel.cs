namespace SelteFen.Models
{
    /// <summary>
    /// DealerCode is the code shown after login, not the teller code sent in the request.
    /// </summary>
    public class LoginResponseModel : BaseResponseModel
    {
        public string DealerCode { get; set; }
    }
}
