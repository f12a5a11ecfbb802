using SOLNOTEC.BaseClass.EntityModel;
using SOLNOTEC.BaseClass.EntityModel.AV;
using SOLNOTEC.SDK.Device;

namespace SOLNOTEC.SDK.EntityModel.AV
{
    /// <summary>
    /// SOLNOTEC.SDK AV Receiver Class
    /// </summary>
    public class CPLLCSDKDeviceAVReceiver : CPLLCSDKDeviceModel
    {
        #region SDK 1.7.12 Constructor

        /// <summary>
        /// SOLNOTEC.SDK AV Receiver Constructor
        /// </summary>
        /// <param name="owner">The owner of this device.</param>
        /// <param name="device">The model for this device object.</param>
        public CPLLCSDKDeviceAVReceiver(ICPLLCOwner owner, CPLLCAVReceiverDevice device) : base(owner, device)
        {
        }
        #endregion
    }
}
