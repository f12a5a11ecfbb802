using Crestron.DeviceDrivers.EntityModel;
using SOLNOTEC.SDK.Host;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// What a device shell needs from the extension that owns it.
    /// </summary>
    public interface ICPLLCOwner
    {
        string ControllerId { get; }

        CPLLCSDKDeviceSettings Settings { get; }

        void registerEntity(DriverEntity entity);

        void unregisterEntity(string id);
    }
}
