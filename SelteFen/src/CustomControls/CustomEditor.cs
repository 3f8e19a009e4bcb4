/*
 * Editor subclass adding a plain, non-bindable bool named HorizontalTextAlignment.
 */
using Xamarin.Forms;

namespace SelteFen.CustomControls
{
    public class CustomEditor : Editor 
    {
        public bool HorizontalTextAlignment { set; get; }
        public CustomEditor() { }
    }
}
