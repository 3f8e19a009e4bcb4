/*
 * Defines the result fields shared by all service replies. TotalStockPage treats Status 0 as
 * success and otherwise reads Message and ResponseCode.
 */
namespace SelteFen.Models
{
    public class BaseResponseModel
    {
        public string HostDateTime { get; set; }

        public string Message { get; set; }

        public string ResponseCode { get; set; }

        public int Status { get; set; }
    }
}
