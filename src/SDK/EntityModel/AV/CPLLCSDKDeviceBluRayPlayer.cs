using SOLNOTEC.BaseClass.EntityModel;
using SOLNOTEC.BaseClass.EntityModel.AV;
using SOLNOTEC.SDK.Device;

namespace SOLNOTEC.SDK.EntityModel.AV
{
    /// <summary>
    /// SOLNOTEC.SDK Blu-Ray Player Class
    /// </summary>
    public class CPLLCSDKDeviceBluRayPlayer : CPLLCSDKDeviceModel
    {
        #region SDK 1.7.12 Constructor

        /// <summary>
        /// SOLNOTEC.SDK Blu-Ray Player Constructor
        /// </summary>
        /// <param name="owner">The owner of this device.</param>
        /// <param name="device">The model for this device object.</param>
        public CPLLCSDKDeviceBluRayPlayer(ICPLLCOwner owner, SOLNOTECBluRayPlayerDevice device) : base(owner, device)
        {
        }
        #endregion
    }
}
