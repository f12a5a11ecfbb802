using SOLNOTEC.BaseClass.EntityModel;
using SOLNOTEC.BaseClass.EntityModel.AV;
using SOLNOTEC.SDK.Device;

namespace SOLNOTEC.SDK.EntityModel.AV
{
    /// <summary>
    /// SOLNOTEC.SDK Flat Panel Display Class
    /// </summary>
    public class CPLLCSDKDeviceFlatPanelDisplay : CPLLCSDKDeviceModel
    {
        #region SDK 1.7.12 Constructor

        /// <summary>
        /// SOLNOTEC.SDK Flat Panel Display Constructor
        /// </summary>
        /// <param name="owner">The owner of this device.</param>
        /// <param name="device">The model for this device object.</param>
        public CPLLCSDKDeviceFlatPanelDisplay(ICPLLCOwner owner, SOLNOTECFlatPanelDisplayDevice device) : base(owner, device)
        {
        }
        #endregion
    }
}
