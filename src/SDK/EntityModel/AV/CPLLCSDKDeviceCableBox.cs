using SOLNOTEC.BaseClass.EntityModel;
using SOLNOTEC.BaseClass.EntityModel.AV;
using SOLNOTEC.SDK.Device;

namespace SOLNOTEC.SDK.EntityModel.AV
{
    /// <summary>
    /// SOLNOTEC.SDK Cable Box Class
    /// </summary>
    public class CPLLCSDKDeviceCableBox : CPLLCSDKDeviceModel
    {
        #region SDK 1.7.12 Constructor

        /// <summary>
        /// SOLNOTEC.SDK Cable Box Constructor
        /// </summary>
        /// <param name="owner">The owner of this device.</param>
        /// <param name="device">The model for this device object.</param>
        public CPLLCSDKDeviceCableBox(ICPLLCOwner owner, SOLNOTECCableBoxDevice device) : base(owner, device)
        {
        }
        #endregion
    }
}
