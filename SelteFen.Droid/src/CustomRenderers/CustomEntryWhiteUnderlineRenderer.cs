/*
 * Sets up a CustomEntryWhiteUnderline's keyboard action key, underline tint and hint colour. It
 * can also move the caret to the end on focus. OnElementChanged picks the IME action from
 * ReturnType. It also hooks EditorAction so that pressing the key raises Completed and unfocuses
 * the entry unless the type is Next. OnElementPropertyChanged watches IsFocused and uses FocusFlag
 * only once.
 */
using System.ComponentModel;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using SelteFen.CustomControls;
using SelteFen.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ReturnType = SelteFen.CustomControls.ReturnType;

[assembly: ExportRenderer(typeof(CustomEntryWhiteUnderline), typeof(CustomEntryWhiteUnderlineRenderer))]

namespace SelteFen.Droid.CustomRenderers
{
    public class CustomEntryWhiteUnderlineRenderer : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // With no native control or no new element, nothing is set, the colours included.
            if (Control == null || e.NewElement == null)
                return;

            // If the element is not this subtype, only the colours below are applied and the
            // action key is left alone.
            var entryExt = e.NewElement as CustomEntryWhiteUnderline;

            if (entryExt != null)
            {
                SetReturnType(entryExt);

                Control.EditorAction += (sender, args) =>
                {
                    // With Next the entry keeps focus. Every other type unfocuses before Completed
                    // is raised.
                    if (entryExt.ReturnType != ReturnType.Next)
                        entryExt.Unfocus();
                    entryExt.InvokeCompleted();
                };
            }

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                Control.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.Black);
            }
            else
            {
                // Below Lollipop the background is filtered white, while from Lollipop on it is
                // tinted black.
                Control.Background.SetColorFilter(Android.Graphics.Color.White, PorterDuff.Mode.SrcAtop);
            }
            Control.SetHintTextColor(Android.Graphics.Color.Black);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            var entry = sender as CustomEntryWhiteUnderline;
            // IsFocused changes both on gaining and on losing focus. The caret moves only while
            // FocusFlag is set and the text is not empty, so text "abc" puts it at position 3.
            if (entry != null && entry.FocusFlag && e.PropertyName == "IsFocused"
                && entry.Text != null && entry.Text.Length > 0)
            {
                Control.SetSelection(entry.Text.Length);
                // Clearing the flag limits this to the first focus change after the flag was set.
                entry.FocusFlag = false;
            }
        }

        private void SetReturnType(CustomEntryWhiteUnderline entry)
        {
            // The label is the text shown on the keyboard's action key. Done is used for any value
            // not listed.
            switch (entry.ReturnType)
            {
                case ReturnType.Go:
                    Control.ImeOptions = ImeAction.Go;
                    Control.SetImeActionLabel("Go", ImeAction.Go);
                    break;
                case ReturnType.Next:
                    Control.ImeOptions = ImeAction.Next;
                    Control.SetImeActionLabel("Next", ImeAction.Next);
                    break;
                case ReturnType.Send:
                    Control.ImeOptions = ImeAction.Send;
                    Control.SetImeActionLabel("Send", ImeAction.Send);
                    break;
                case ReturnType.Search:
                    Control.ImeOptions = ImeAction.Search;
                    Control.SetImeActionLabel("Search", ImeAction.Search);
                    break;
                default:
                    Control.ImeOptions = ImeAction.Done;
                    Control.SetImeActionLabel("Done", ImeAction.Done);
                    break;
            }
        }
    }
}
