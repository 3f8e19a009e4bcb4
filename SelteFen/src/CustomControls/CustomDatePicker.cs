/*
 * Empty DatePicker subclass; it adds no members or behavior of its own.
 */
using Xamarin.Forms;

namespace SelteFen.CustomControls
{
    public class CustomDatePicker : DatePicker
    {
        public CustomDatePicker() { }
    }
}
