namespace SOLNOTEC.BaseClass.EntityModel
{
    /// <summary>
    /// The model of a device: what it is, whether it is available, and what it can do.
    /// </summary>
    public class SOLNOTECDevice
    {
        public string Name { get; set; }

        public string Manufacturer { get; set; }

        public string Model { get; set; }

        public string URL { get; set; }

        public bool isAvailable { get; set; }

        public SOLNOTECCapabilities Capabilities { get; } = new SOLNOTECCapabilities();
    }

    /// <summary>
    /// Power and media routing come with every device; the content context and the audio level
    /// are null until the device sets them.
    /// </summary>
    public class SOLNOTECCapabilities
    {
        public SOLNOTECDevicePower devicePower { get; } = new SOLNOTECDevicePower();

        public SOLNOTECMediaDevice mediaDevice { get; } = new SOLNOTECMediaDevice();

        public SOLNOTECMediaContentContext mediaContentContext { get; set; }

        public SOLNOTECAudioLevel audioLevel { get; set; }
    }
}
