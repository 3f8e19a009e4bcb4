namespace SelteFen.Models
{
    /// <summary>
    /// Answers kept on the device while a merchant survey is filled in.
    /// </summary>
    public class Survey
    {
        public string SurveyMerchant { get; set; }

        public SurveyPage[] Pages { get; set; }

        public string Notes { get; set; }
    }
}
