/*
 * Defines a feedback request, which adds an owner dealer code and comment text.
 */
namespace SelteFen.Models
{
    public class FeedbackRequestModel : BaseRequestModel
    {
        public string OwnerDealerCode { get; set; }

        public string Comment { get; set; }
    }
}
