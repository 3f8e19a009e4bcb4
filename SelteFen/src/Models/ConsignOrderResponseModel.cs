/*
 * Defines the consignment order reply, which holds only the base result fields.
 */
namespace SelteFen.Models
{
    public class ConsignOrderResponseModel : BaseResponseModel
    {
    }
}
