using System;

namespace SOLNOTEC.BaseClass.EntityModel
{
    public enum SOLNOTECDevicePowerState
    {
        Off,
        On,
    }

    /// <summary>
    /// The power state of a device and the callbacks that the host's power commands reach.
    /// </summary>
    public class SOLNOTECDevicePower
    {
        public SOLNOTECDevicePowerState state { get; set; }

        public Action onOn;

        public Action onOff;

        public Action onToggle;
    }
}
