/*
 * Entry subclass adding a bindable ReturnType property that defaults to Done, a FocusFlag bool,
 * and its own Completed event. That event hides the base Entry.Completed, so handlers attached
 * through this type run only when InvokeCompleted is called.
 */
using System;

using Xamarin.Forms;

namespace SelteFen.CustomControls
{
    public class CustomEntryWhiteUnderline : Entry
    {
        public static readonly BindableProperty ReturnTypeProperty =
            BindableProperty.Create(
                "ReturnType",
                typeof(ReturnType),
                typeof(CustomEntryWhiteUnderline),
                ReturnType.Done);
        
        public ReturnType ReturnType
        {
            get { return (ReturnType)GetValue(ReturnTypeProperty); }
            set { SetValue(ReturnTypeProperty, value); }
        }

        public event EventHandler Completed;

        /// <summary>
        /// Raises Completed with null event args, and does nothing when no handler is attached.
        /// </summary>
        public void InvokeCompleted()
        {
            if (Completed != null)
                Completed.Invoke(this, null);
        }
        public bool FocusFlag { set; get; }

        public CustomEntryWhiteUnderline() { }
    }
}
