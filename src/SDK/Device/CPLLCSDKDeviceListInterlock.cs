/*
 * A button-list device whose list is an interlock UI list; it builds that list on request and
 * forwards selection reads and mode changes to it.
 */
namespace SOLNOTEC.SDK.Device {
    using SOLNOTEC.SDK.Extension;

    public class CPLLCSDKDeviceListInterlock : CPLLCSDKDeviceButtonList {

        public CPLLCSDKDeviceListInterlock(ICPLLCOwner owner, SOLNOTEC.BaseClass.SOLNOTECListButtonsDevice device, string item, int number = 10) : base(owner, device, item, number) {
        }

        protected override CPLLCSDKExtensionUIButtonList newList(string item, int number) {
            this.onConsole?.Invoke(string.Format(aa.ic(-2116759403), this.reg().Name, item, number));
            return new CPLLCSDKExtensionUIListInterlock(this.open(), this.config().coverType, 100, item, number);
        }

        /// <summary>
        /// Yields an empty string when the list is missing, not an interlock list, or has no
        /// current value.
        /// </summary>
        public string Current => (this._list as CPLLCSDKExtensionUIListInterlock)?.Current ?? string.Empty;

        /// <summary>
        /// Logs the request first; the mode change is skipped without error if the list is not an
        /// interlock list.
        /// </summary>
        public void setMode(string mode) {
            this.onConsole?.Invoke(aa.ic(-2116759380) + this.reg().Name + aa.ic(-2116759345) + mode);
            (this._list as CPLLCSDKExtensionUIListInterlock)?.setMode(mode);
        }
    }
}
