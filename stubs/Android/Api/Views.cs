// Stand-in for Android.Views (Mono.Android): views and view groups that draw nothing but keep their state, the window, gravity and IME actions.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        CenterHorizontal = 1,
        Start = 8388611
    }

    public enum TextAlignment
    {
        TextStart = 2
    }

    public partial class View : Java.Lang.Object
    {
        IOnClickListener onClickListener;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Resources Resources => Context.Resources;

        public Drawable Background { get; set; }

        public ColorStateList BackgroundTintList { get; set; }

        public Java.Lang.Object Tag { get; set; }

        public float RotationY { get; set; }

        public TextAlignment TextAlignment { get; set; }

        public void SetBackgroundColor(Color color)
        {
            // This stub always makes a new GradientDrawable. Android sets a ColorDrawable, reusing
            // the current background when it already is one.
            var background = new GradientDrawable();
            background.SetColor(color);
            Background = background;
        }

        public void SetBackgroundDrawable(Drawable background)
        {
            Background = background;
        }

        public void SetBackgroundResource(int resid)
        {
            Background = Resources.GetDrawable(resid);
        }

        public void SetOnClickListener(IOnClickListener l)
        {
            onClickListener = l;
        }

        public virtual bool PerformClick()
        {
            onClickListener?.OnClick(this);
            return onClickListener != null;
        }

        public partial interface IOnClickListener
        {
            void OnClick(View v);
        }
    }

    public partial class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public void AddView(View child)
        {
            // A child added twice is listed twice here. Android throws an IllegalStateException
            // when the child already has a parent.
            children.Add(child);
        }

        public void AddView(View child, int index)
        {
            children.Insert(index, child);
        }

        public void RemoveView(View view)
        {
            children.Remove(view);
        }
    }

    public partial class Window : Java.Lang.Object
    {
        public Color StatusBarColor { get; private set; }

        public void SetStatusBarColor(Color color)
        {
            StatusBarColor = color;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction
    {
        ImeNull = 0,
        None = 1,
        Go = 2,
        Search = 3,
        Send = 4,
        Next = 5,
        Done = 6
    }
}
