// Stand-in for the renderer classes of Xamarin.Forms.Platform.Android: each element's renderer over stand-in native views, kept in step with the element.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Internals;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;
using XButton = Xamarin.Forms.Button;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }

        AView View { get; }

        void SetElement(VisualElement element);
    }

    public partial class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public static partial class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) => AColor.Argb((int)(255 * self.A), (int)(255 * self.R), (int)(255 * self.G), (int)(255 * self.B));
    }

    public static partial class ContextExtensions
    {
        // Device-independent units to the display's pixels.
        public static float ToPixels(this Context self, double dp) => (float)Math.Round(dp * global::Android.StandIn.Phone.Density);
    }

    public partial class VisualElementRenderer<TElement> : ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer() : base(Forms.Context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        AView IVisualElementRenderer.View => this;

        /// <summary>
        /// Swaps the property-change subscription and then calls OnElementChanged. Unlike
        /// Xamarin.Forms, this stub makes no renderers for the element's children.
        /// </summary>
        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            Element = (TElement)element;
            if (Element != null)
                Element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
        }

        /// <summary>
        /// This is empty in this stub. Xamarin.Forms raises the renderer's ElementChanged event
        /// here.
        /// </summary>
        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        /// <summary>
        /// This is empty in this stub, so only the subclasses react to property changes. In
        /// Xamarin.Forms, the base also applies changes such as the background colour to the view.
        /// </summary>
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public partial class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
                RemoveView(Control);
            Control = control;
            AddView(control, 0);
        }
    }

    // Text typed into the native field goes to the element, and the element's text to the field.
    public partial class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            if (Control == null)
            {
                var editText = new EditText(Context);
                editText.TextChanged += (s, a) => ((IElementController)Element).SetValueFromRenderer(Entry.TextProperty, editText.Text);
                // In this stub, every editor action sends Completed, whatever its action code.
                // Xamarin.Forms checks the code first.
                editText.DefaultEditorAction = action => ((IEntryController)Element).SendCompleted();
                SetNativeControl(editText);
            }
            Control.Text = Element.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null && e.PropertyName == Entry.TextProperty.PropertyName)
                Control.Text = Element.Text;
        }
    }

    public partial class EditorRenderer : ViewRenderer<Editor, EditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            if (Control == null)
            {
                var editText = new EditText(Context);
                editText.TextChanged += (s, a) => ((IElementController)Element).SetValueFromRenderer(Editor.TextProperty, editText.Text);
                SetNativeControl(editText);
            }
            Control.Text = Element.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null && e.PropertyName == Editor.TextProperty.PropertyName)
                Control.Text = Element.Text;
        }
    }

    public partial class ButtonRenderer : ViewRenderer<XButton, global::Android.Widget.Button>, AView.IOnClickListener
    {
        protected override void OnElementChanged(ElementChangedEventArgs<XButton> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            if (Control == null)
            {
                var button = new global::Android.Widget.Button(Context);
                button.SetOnClickListener(this);
                SetNativeControl(button);
            }
            Control.Text = Element.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null && e.PropertyName == XButton.TextProperty.PropertyName)
                Control.Text = Element.Text;
        }

        void AView.IOnClickListener.OnClick(AView v)
        {
            ((IButtonController)Element).SendClicked();
        }
    }

    // The field shows the date in the picker's format.
    public partial class DatePickerRenderer : ViewRenderer<DatePicker, EditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            // No click listener is attached, so tapping the field opens no date dialog here.
            // Xamarin.Forms opens a DatePickerDialog on a click.
            if (Control == null)
                SetNativeControl(new EditText(Context));
            Control.Text = Element.Date.ToString(Element.Format);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null && (e.PropertyName == DatePicker.DateProperty.PropertyName || e.PropertyName == DatePicker.FormatProperty.PropertyName))
                Control.Text = Element.Date.ToString(Element.Format);
        }
    }

    // The field shows the selected item.
    public partial class PickerRenderer : ViewRenderer<Picker, EditText>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            if (Control == null)
                SetNativeControl(new EditText(Context));
            // An index at or past the item count throws here. Xamarin.Forms shows no text for such
            // an index, as it does for -1.
            Control.Text = Element.SelectedIndex < 0 ? null : Element.Items[Element.SelectedIndex];
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Control != null && e.PropertyName == Picker.SelectedIndexProperty.PropertyName)
                Control.Text = Element.SelectedIndex < 0 ? null : Element.Items[Element.SelectedIndex];
        }
    }

    public partial class CellRenderer : IRegisterable
    {
        public AView GetCell(Cell item, AView convertView, ViewGroup parent, Context context) => GetCellCore(item, convertView, parent, context);

        /// <summary>
        /// Returns the recycled view or a bare view group, with nothing built from the cell.
        /// Xamarin.Forms builds the row's view from the cell's content.
        /// </summary>
        protected virtual AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context) => convertView ?? new ViewGroup(context);
    }

    public partial class ViewCellRenderer : CellRenderer
    {
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public partial class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
    {
        global::AndroidX.AppCompat.Widget.Toolbar _toolbar;

        /// <summary>
        /// This stub builds only the toolbar, once, holding one empty menu view. Xamarin.Forms also
        /// shows the current page and follows pushes and pops.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null || _toolbar != null)
                return;
            _toolbar = new global::AndroidX.AppCompat.Widget.Toolbar(Context);
            // The toolbar's menu view, which holds the page's toolbar items.
            _toolbar.AddView(new ViewGroup(Context));
            AddView(_toolbar);
        }
    }
}
