/*
 * Contract for a platform service that reports the app's version string.
 */
namespace SelteFen.CustomDependency
{
    public interface IApplicationHelper
    {
        string GetAppVersion();
    }
}
