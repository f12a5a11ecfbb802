using SOLNOTEC.BaseClass.EntityModel;
using SOLNOTEC.BaseClass.EntityModel.AV;
using SOLNOTEC.SDK.Device;

namespace SOLNOTEC.SDK.EntityModel.AV
{
    /// <summary>
    /// SOLNOTEC.SDK AV Switcher Class
    /// </summary>
    public class CPLLCSDKDeviceAVSwitcher : CPLLCSDKDeviceModel
    {
        #region SDK 1.7.12 Constructor

        /// <summary>
        /// SOLNOTEC.SDK AV Switcher Constructor
        /// </summary>
        /// <param name="owner">The owner of this device.</param>
        /// <param name="device">The model for this device object.</param>
        public CPLLCSDKDeviceAVSwitcher(ICPLLCOwner owner, CPLLCAVSwitcherDevice device) : base(owner, device)
        {
        }
        #endregion
    }
}
