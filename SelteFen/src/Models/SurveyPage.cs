namespace SelteFen.Models
{
    /// <summary>
    /// One page of survey answers, one item per operator.
    /// </summary>
    public class SurveyPage
    {
        public SurveyItem[] Items { get; set; }
    }
}
