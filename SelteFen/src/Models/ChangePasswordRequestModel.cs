/*
 * Defines the password-change request, which adds the new password to the base request fields.
 */
namespace SelteFen.Models
{
    public class ChangePasswordRequestModel : BaseRequestModel
    {
        public string NewPassword { get; set; }
    }
}
