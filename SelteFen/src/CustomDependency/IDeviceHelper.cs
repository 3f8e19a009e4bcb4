/*
 * Contract for platform services that report carrier, IMEI, MAC and device details.
 */
using SelteFen.Utility;

namespace SelteFen.CustomDependency
{
    public interface IDeviceHelper
    {
        //Device
        string GetServiceProvider();
        string GetImei();
        string GetMac();
        DeviceHelper GetDevice();

    }
}
