/*
 * Hosts the Xamarin.Forms app in a portrait-locked Android activity. OnCreate sets the tab and
 * toolbar layouts, initializes Forms, dialogs, push notifications, barcode scanning and
 * current-activity tracking, then loads App. Permission results go to both permission handlers
 * before reaching the base class. OnBackPressed picks its behaviour from the current Forms page,
 * which it identifies by the page's ToString text. That behaviour is one of: go back, return home,
 * confirm exit or ignore the press. A shared flag in Utility.Constraints can switch it off.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Plugin.Permissions;
using ZXing.Net.Mobile.Android;
using Plugin.CurrentActivity;
using ZXing.Net.Mobile.Forms.Android;
using Acr.UserDialogs;
using Com.OneSignal;


namespace SelteFen.Droid
{
    /// <summary>
    /// Orientation and screen-size changes are declared as handled, so rotation does not recreate
    /// the activity and reload the Forms app.
    /// </summary>
    [Activity(Label = "Salesman", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {

          
            // The base class reads these layout resources during base.OnCreate, so they must be
            // set before that call.
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
	


            base.OnCreate(bundle);

            global::Xamarin.Forms.Forms.Init(this, bundle);   //Need to call this before LoadApplication

            // Gives the dialog library this activity to host its popups.
            UserDialogs.Init(this);  

			OneSignal.Current.StartInit("YOUR_ONESIGNAL_APP_ID").EndInit();

            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            // Lets plugins such as the permissions plugin reach the running activity.
            CrossCurrentActivity.Current.Init(this, bundle);

          
           
            Window.SetStatusBarColor(Android.Graphics.Color.Black);
			LoadApplication(new App());
        }


        /// <summary>
        /// Forwards the result to both ZXing's handler and the Permissions plugin, so a request
        /// pending in either one completes.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

        }



        public override void OnBackPressed()
        {
            
                // While the flag is false, the back press is swallowed and nothing happens.
                if (Utility.Constraints.BackPressFlag == false)
                {
                    return;
                }

                Xamarin.Forms.Page currentPage = Xamarin.Forms.Application.Current.MainPage;
                try
                {
                    // The root is matched by type name; the as casts below yield null on an
                    // unexpected shape, and the resulting exception is caught at the end.
                    if (currentPage.ToString() == "SelteFen.Pages.MasterPage")
                    {
                        var masterPage = currentPage as Xamarin.Forms.MasterDetailPage;
                        var detailNavigation = masterPage.Detail as Xamarin.Forms.NavigationPage;

                        // On any listed section page, back replaces the whole root with a new
                        // MasterPage showing MainPage instead of popping the stack, so back from
                        // ReportsPage lands on the home page.
                        if (detailNavigation.CurrentPage.ToString() == "SelteFen.Pages.ConsignOrderNewPage" || detailNavigation.CurrentPage.ToString() == "SelteFen.Pages.SaleOrderPage" || detailNavigation.CurrentPage.ToString() == "SelteFen.Pages.ReturnConsignOrderPage" || detailNavigation.CurrentPage.ToString() == "SelteFen.Pages.ChangeLanguagePage" || detailNavigation.CurrentPage.ToString() == "SelteFen.Pages.ReportsPage" || detailNavigation.CurrentPage.ToString() == "SelteFen.Pages.ProductsPage" || detailNavigation.CurrentPage.ToString() == "SelteFen.Pages.CustomerCarePage" || detailNavigation.CurrentPage.ToString() == "SelteFen.Pages.FeedbackPage" || detailNavigation.CurrentPage.ToString() == "SelteFen.Pages.MerchantVisitPage")

                        {
                            Xamarin.Forms.Application.Current.MainPage = new SelteFen.Pages.MasterPage(new SelteFen.Pages.MainPage());
                        }
                        else if (detailNavigation.CurrentPage.ToString() == "SelteFen.Pages.MainPage")
                        {

                            // On the home page, back asks first; the positive button keeps the app
                            // open, and only the negative button runs the default back action.
                            Android.App.AlertDialog.Builder dialog = new Android.App.AlertDialog.Builder(this);

                            // Any Language value other than "Arabic" gets the English text.
                            if (Utility.Constraints.Language == "Arabic")
                            {
                                dialog.SetTitle("معلومات");
                                dialog.SetMessage("سيتم إغلاق التطبيق. هل تود البقاء بالتطبيق");
                                dialog.SetPositiveButton("نعم", delegate { return; });
                                dialog.SetNegativeButton("لا", delegate
                                {
                                    base.OnBackPressed();
                                });
                            }
                            else
                            {
                                dialog.SetTitle("INFO");
                                dialog.SetMessage("The application will be closed. Do you want to stay signed in?");
                                dialog.SetPositiveButton("YES", delegate { return; });
                                dialog.SetNegativeButton("NO", delegate
                                {
                                    base.OnBackPressed();
                                });
                            }


                            dialog.Create().Show();
                        }
                        else
                        {
                            // Other detail pages use the default back behaviour.
                            base.OnBackPressed();

                        }
                    }
                    else if (currentPage.ToString() == "Xamarin.Forms.NavigationPage")
                    {
                        var navigationPage = currentPage as Xamarin.Forms.NavigationPage;

                        // Back is ignored on ForgotPasswordPage and handled normally on every
                        // other page of this stack.
                        if (navigationPage.CurrentPage.ToString() != "SelteFen.Pages.ForgotPasswordPage")
                        {
                            base.OnBackPressed();
                        }
                    }
                    else
                    {
                        base.OnBackPressed();

                    }
                }
                catch (Exception)
                {
                    // Any failure while inspecting pages falls back to the default back behaviour.
                    base.OnBackPressed();
                }

        }

    }
}
