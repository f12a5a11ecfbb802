using System;

namespace SOLNOTEC.BaseClass.EntityModel
{
    /// <summary>
    /// Pulse is one step, High is pressed and held, Low is released.
    /// </summary>
    public enum SOLNOTECCommandFunction
    {
        Pulse,
        High,
        Low,
    }

    public class SOLNOTECRange
    {
        public double min { get; set; }

        public double max { get; set; }

        public double step { get; set; }
    }

    /// <summary>
    /// The relative level and mute state of a device and the callbacks that the host's level
    /// commands reach.
    /// </summary>
    public class SOLNOTECAudioLevel
    {
        public double relative { get; set; }

        public SOLNOTECRange relativeRange { get; set; }

        public bool isMuted { get; set; }

        public bool hasDecibels { get; set; }

        public bool hasSetDecibels { get; set; }

        public bool hasSetRelative { get; set; }

        public bool hasMinIsNegativeInfinity { get; set; }

        public bool hasMode { get; set; }

        public bool hasSetMode { get; set; }

        public bool hasSetToDefault { get; set; }

        public Action<SOLNOTECCommandFunction> onRaise;

        public Action<SOLNOTECCommandFunction> onLower;

        public Action onMute;

        public Action onUnmute;

        public Action onToggleMute;
    }
}
