/*
 * Code-behind for a page that only loads its XAML layout.
 */
using Xamarin.Forms;

namespace SelteFen
{
    public partial class MainPage : ContentPage
    {
        public MainPage()
        {
            InitializeComponent();
        }

    }
}
