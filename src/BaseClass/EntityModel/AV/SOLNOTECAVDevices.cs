namespace SOLNOTEC.BaseClass.EntityModel.AV
{
    /// <summary>
    /// The AV device models; each is a plain device model of its kind.
    /// </summary>
    public class SOLNOTECFlatPanelDisplayDevice : SOLNOTECDevice
    {
    }

    public class CPLLCAVReceiverDevice : SOLNOTECDevice
    {
    }

    public class CPLLCAVSwitcherDevice : SOLNOTECDevice
    {
    }

    public class SOLNOTECAudioAmplifierDevice : SOLNOTECDevice
    {
    }

    public class SOLNOTECBluRayPlayerDevice : SOLNOTECDevice
    {
    }

    public class SOLNOTECCableBoxDevice : SOLNOTECDevice
    {
    }

    public class SOLNOTECMicrophoneDevice : SOLNOTECDevice
    {
    }

    public class SOLNOTECVideoServerDevice : SOLNOTECDevice
    {
    }

    public class SOLNOTECVisualizerDevice : SOLNOTECDevice
    {
    }
}
