// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init and FormsAppCompatActivity, the platform half of Xamarin.Forms on the stand-in phone.
using System;
using System.Reflection;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static partial class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            foreach (var name in activity.GetType().Assembly.GetReferencedAssemblies())
                Assembly.Load(name);
            Device.PlatformServices = new AndroidPlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.Info = new AndroidDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute), typeof(ExportCellAttribute), typeof(ExportImageSourceHandlerAttribute) });
            Platform.Android.Platform.ShowAlerts();
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed partial class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed partial class ExportCellAttribute : HandlerAttribute
    {
        public ExportCellAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed partial class ExportImageSourceHandlerAttribute : HandlerAttribute
    {
        public ExportImageSourceHandlerAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public partial class FormsAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity
    {
        Platform platform;

        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        /// <summary>
        /// A null application is not rejected up front here. Xamarin.Forms throws an
        /// ArgumentNullException for it.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            Application.SetCurrentApplication(application);
            platform = new Platform(application);
            // Start is sent at once in this stub. Xamarin.Forms sends it when the activity reaches
            // its start step.
            application.SendStart();
            platform.Refresh();
        }

        // Xamarin.Forms has the first say; what it leaves finishes the activity.
        public override void OnBackPressed()
        {
            if (platform?.SendBackButtonPressed() != true)
                base.OnBackPressed();
        }
    }
}
