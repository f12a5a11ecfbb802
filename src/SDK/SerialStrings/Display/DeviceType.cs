/*
 * Holds the display extension's name as one shared constant.
 */
namespace SOLNOTEC.SDK.SerialStrings.Display
{
    public static class DeviceType
    {
        public const string ExtensionName = "SerialStrings.Display";
    }
}
