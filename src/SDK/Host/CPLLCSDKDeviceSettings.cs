namespace SOLNOTEC.SDK.Host
{
    /// <summary>
    /// What kind of driver an extension is and what the host offers it.
    /// </summary>
    public class CPLLCSDKDeviceSettings
    {
        public bool isExtension;
        public string licenseKey;
        public string licenseBundle;

        public bool isDevice;
        public bool hasActions;
        public bool hasEvents;
        public bool hasEnableDisable;
        public bool useSaveState;
        public bool promptPolling;
        public bool isSerial;

        public int coverType;
    }
}
