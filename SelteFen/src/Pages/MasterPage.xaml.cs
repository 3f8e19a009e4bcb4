/*
 * Wraps the given page in a navigation stack as the detail pane beside a Menu master, and in
 * Arabic mirrors the whole view unless it shows a survey page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static SelteFen.Utility.Constraints;

namespace SelteFen.Pages
{
    public class MasterPage : MasterDetailPage
    {
        /// <summary>
        /// The argument must be a Page at run time, or the cast throws InvalidCastException.
        /// </summary>
        public MasterPage(object page)
        {               
            Detail = new NavigationPage((Page)page);
            Master = new Menu();
            this.MasterBehavior = MasterBehavior.SplitOnLandscape;
            if (Language == "Arabic")
            {
                // The ToString text is checked against seven survey page names; a match leaves the
                // view unmirrored.
                if (((Page)page).ToString() != "SelteFen.Pages.SurveyPage1" && ((Page)page).ToString() != "SelteFen.Pages.SurveyPage2" && ((Page)page).ToString() != "SelteFen.Pages.SurveyPage3" && ((Page)page).ToString() != "SelteFen.Pages.SurveyPage4" && ((Page)page).ToString() != "SelteFen.Pages.SurveyPage5" && ((Page)page).ToString() != "SelteFen.Pages.SurveyPage6" && ((Page)page).ToString() != "SelteFen.Pages.SurveyPage7")
                    this.RotateYTo(180);
            }              
        }
    }
}
