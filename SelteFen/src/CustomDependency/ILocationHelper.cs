/*
 * Contract for platform services that check and open GPS settings.
 */
namespace SelteFen.CustomDependency
{
    public interface ILocationHelper
    {
        bool IsGPSEnable();

        void OpenGPS();
    }
}
