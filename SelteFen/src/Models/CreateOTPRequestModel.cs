/*
 * Defines a one-time-password request, which adds a subscriber number to the base fields.
 */
namespace SelteFen.Models
{
    public class CreateOTPRequestModel : BaseRequestModel
    {
        public string Msisdn { get; set; }
    }
}
