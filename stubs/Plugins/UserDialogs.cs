// Stand-in for Acr.UserDialogs: the loading overlay, shown as a ProgressDialog over the activity.
using Android.App;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black,
        Clear,
        Gradient,
        None
    }

    public interface IUserDialogs
    {
        void ShowLoading(string title = null, MaskType? maskType = null);

        void HideLoading();
    }

    public class UserDialogs : IUserDialogs
    {
        Activity activity;
        ProgressDialog loading;

        public static IUserDialogs Instance { get; private set; }

        public static void Init(Activity activity)
        {
            Instance = new UserDialogs { activity = activity };
        }

        /// <summary>
        /// maskType is ignored here; the plugin uses it for the backdrop.
        /// </summary>
        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            activity.RunOnUiThread(() =>
            {
                loading = loading ?? new ProgressDialog(activity);
                loading.SetMessage(title);
                loading.Show();
            });
        }

        public void HideLoading()
        {
            activity.RunOnUiThread(() => loading?.Dismiss());
        }
    }
}
