/*
 * Defines a forgot-password request, which carries a one-time password and the new password.
 */
namespace SelteFen.Models
{
    public class ForgotPasswordRequestModel : BaseRequestModel
    {
        public string OneTimePassword { get; set; }

        public string NewPassword { get; set; }
    }
}
