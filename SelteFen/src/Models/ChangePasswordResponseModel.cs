/*
 * Defines the password-change reply, which carries a NewPassword value alongside the base result
 * fields.
 */
namespace SelteFen.Models
{
    public class ChangePasswordResponseModel : BaseResponseModel
    {
        public string NewPassword { get; set; }
    }
}
