// Stand-in for Android.App (Mono.Android): activities, the application and the dialogs shown over them.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.StandIn;

namespace Android.App
{
    public partial class Activity : Context
    {
        public Android.Views.Window Window { get; } = new Android.Views.Window();

        internal void Create(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public void RunOnUiThread(Action action)
        {
            if (MainThread.Instance.IsCurrent)
                action();
            else
                MainThread.Instance.Post(action);
        }

        public void Finish()
        {
            Screen.Finish(this);
        }

        // The phone answers from its permission settings, after the call returns, as Android does.
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = permissions.Select(p => Phone.IsGranted(p) ? Permission.Granted : Permission.Denied).ToArray();
            MainThread.Instance.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }

    public partial class Application : Context
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public bool NoHistory { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public partial class Dialog : Java.Lang.Object
    {
        internal readonly List<KeyValuePair<string, Action>> Buttons = new List<KeyValuePair<string, Action>>();

        public Dialog(Context context)
        {
            Context = context;
        }

        internal Context Context { get; }

        internal string Title { get; set; }

        internal string Message { get; set; }

        public void Show()
        {
            if (!Screen.Dialogs.Contains(this))
                Screen.Dialogs.Add(this);
        }

        public void Dismiss()
        {
            Screen.Dialogs.Remove(this);
        }

        // A button press closes the dialog, then runs the button's handler.
        internal void AddButton(string text, Action onClick)
        {
            Buttons.Add(new KeyValuePair<string, Action>(text, () => { Dismiss(); onClick?.Invoke(); }));
        }
    }

    public partial class AlertDialog : Dialog
    {
        protected AlertDialog(Context context) : base(context)
        {
        }

        public void SetMessage(string message)
        {
            Message = message;
        }

        public partial class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;

            public Builder(Context context)
            {
                dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.AddButton(text, () => handler?.Invoke(dialog, new DialogClickEventArgs(-1)));
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.AddButton(text, () => handler?.Invoke(dialog, new DialogClickEventArgs(-2)));
                return this;
            }

            /// <summary>
            /// Every call returns the one dialog made with the builder, so later setter calls
            /// change it too. Android's create makes a new dialog each time.
            /// </summary>
            public AlertDialog Create() => dialog;
        }
    }

    public partial class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context)
        {
        }
    }
}
