using Xamarin.Forms;

namespace SelteFen.Models
{
    /// <summary>
    /// A row of the reports and settings lists.
    /// </summary>
    public class ListReportModel
    {
        public string ImageName { get; set; }

        public string Text { get; set; }

        public double FrameHeight { get; set; }

        public Thickness FramePadding { get; set; }
    }
}
