// Stand-in for Plugin.Permissions: checks the phone's permissions and asks for them through the current activity.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.StandIn;
using Plugin.CurrentActivity;
using Plugin.Permissions.Abstractions;
using Granted = Android.Content.PM.Permission;

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// Only two members, where the plugin's enum names many more.
    /// </summary>
    public enum Permission
    {
        Camera,
        Location
    }

    /// <summary>
    /// Only two states, where the plugin also has Unknown, Restricted and Disabled.
    /// </summary>
    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current => PermissionsImplementation.Current;
    }

    public class PermissionsImplementation : IPermissions
    {
        readonly Dictionary<int, TaskCompletionSource<Dictionary<Permission, PermissionStatus>>> pending = new Dictionary<int, TaskCompletionSource<Dictionary<Permission, PermissionStatus>>>();
        int lastCode;

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        static string[] Names(Permission permission) => permission == Permission.Camera
            ? new[] { "android.permission.CAMERA" }
            : new[] { "android.permission.ACCESS_COARSE_LOCATION", "android.permission.ACCESS_FINE_LOCATION" };

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(Names(permission).All(Phone.IsGranted) ? PermissionStatus.Granted : PermissionStatus.Denied);
        }

        // Completes when the activity passes the answer to OnRequestPermissionsResult.
        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var done = new TaskCompletionSource<Dictionary<Permission, PermissionStatus>>();
            pending[++lastCode] = done;
            CrossCurrentActivity.Current.Activity.RequestPermissions(permissions.SelectMany(Names).ToArray(), lastCode);
            // Asks the activity even for permissions already granted, whereas the plugin answers
            // those at once without asking.
            return done.Task;
        }

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Granted[] grantResults)
        {
            if (!pending.TryGetValue(requestCode, out var done))
                return;
            pending.Remove(requestCode);
            var granted = permissions.Where((p, i) => grantResults[i] == Granted.Granted).ToList();
            var asked = new[] { Permission.Camera, Permission.Location }.Where(p => Names(p).Any(permissions.Contains));
            done.SetResult(asked.ToDictionary(p => p, p => Names(p).All(granted.Contains) ? PermissionStatus.Granted : PermissionStatus.Denied));
        }
    }
}
