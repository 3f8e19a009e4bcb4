namespace SelteFen.Models
{
    /// <summary>
    /// Adds the device's push id to the common request fields. Also stored as JSON in the UserInfo
    /// setting.
    /// </summary>
    public class LoginRequestModel : BaseRequestModel
    {
        public string DevicePrimaryIdentityNumber { get; set; }
    }
}
