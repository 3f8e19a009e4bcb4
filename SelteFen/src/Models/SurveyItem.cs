/*
 * One operator's answer on a survey page: whether it is available, and its price.
 */
namespace SelteFen.Models
{
    public class SurveyItem
    {
        public bool Availability { get; set; }

        public string Price { get; set; }
    }
}
