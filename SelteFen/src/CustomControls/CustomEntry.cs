/*
 * Entry subclass with an UnderlineFlag property that starts true; BasketView uses it for
 * quantities.
 */
using Xamarin.Forms;

namespace SelteFen.CustomControls
{
    public class CustomEntry : Entry
    {
        public bool UnderlineFlag { set; get; } = true;

        public CustomEntry() { }
    }
}
