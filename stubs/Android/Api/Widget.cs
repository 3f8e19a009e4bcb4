// Stand-in for Android.Widget (Mono.Android): text fields, buttons and check boxes that keep their text, state and listeners.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public partial class TextView : View
    {
        string text = "";

        public TextView(Context context) : base(context)
        {
        }

        // Raised when the text changes; the renderers pass it on to their element.
        internal event EventHandler TextChanged;

        // The renderer's own listener, which an EditorAction handler replaces as on Android.
        internal Action<ImeAction> DefaultEditorAction { get; set; }

        public string Text
        {
            get => text;
            set
            {
                // Setting equal text raises no TextChanged here, while Android's setText notifies
                // its listeners on every call.
                if ((value ?? "") == text)
                    return;
                text = value ?? "";
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public float TextSize { get; set; }

        public GravityFlags Gravity { get; set; }

        public ImeAction ImeOptions { get; set; }

        public string ImeActionLabel { get; private set; }

        public ImeAction ImeActionId { get; private set; }

        public Color HintTextColor { get; private set; }

        public int SelectionStart { get; protected set; }

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetImeActionLabel(string label, ImeAction actionId)
        {
            ImeActionLabel = label;
            ImeActionId = actionId;
        }

        public void SetHintTextColor(Color color)
        {
            HintTextColor = color;
        }

        public int TextCursorDrawable { get; private set; }

        public void SetTextCursorDrawable(int drawable)
        {
            TextCursorDrawable = drawable;
        }

        // The keyboard's action key was pressed.
        public virtual void OnEditorAction(ImeAction actionCode)
        {
            if (EditorAction != null)
                EditorAction(this, new EditorActionEventArgs(false, actionCode));
            else
                DefaultEditorAction?.Invoke(actionCode);
        }

        public partial class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId)
            {
                Handled = handled;
                ActionId = actionId;
            }

            public bool Handled { get; set; }

            public ImeAction ActionId { get; }
        }
    }

    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public void SetSelection(int index)
        {
            // Any index is kept here. Android throws an IndexOutOfBoundsException for an index
            // outside the text.
            SelectionStart = index;
        }
    }

    public partial class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public partial class CompoundButton : Button
    {
        public CompoundButton(Context context) : base(context)
        {
        }

        public bool Checked { get; set; }

        public ColorStateList ButtonTintList { get; set; }

        public virtual void Toggle()
        {
            Checked = !Checked;
        }

        // A click toggles the button, then calls its listener.
        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }
    }

    public partial class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }
    }

    public partial class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        // A checked radio button stays checked when clicked.
        public override void Toggle()
        {
            if (!Checked)
                base.Toggle();
        }
    }
}
