using SOLNOTEC.BaseClass.EntityModel;
using SOLNOTEC.BaseClass.EntityModel.AV;
using SOLNOTEC.SDK.Device;

namespace SOLNOTEC.SDK.EntityModel.AV
{
    /// <summary>
    /// SOLNOTEC.SDK Audio Amplifier Class
    /// </summary>
    public class CPLLCSDKDeviceAudioAmplifier : CPLLCSDKDeviceModel
    {
        #region SDK 1.7.12 Constructor

        /// <summary>
        /// SOLNOTEC.SDK Audio Amplifier Constructor
        /// </summary>
        /// <param name="owner">The owner of this device.</param>
        /// <param name="device">The model for this device object.</param>
        public CPLLCSDKDeviceAudioAmplifier(ICPLLCOwner owner, SOLNOTECAudioAmplifierDevice device) : base(owner, device)
        {
        }
        #endregion
    }
}
