using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using SOLNOTEC.BaseClass.EntityModel;
using SOLNOTEC.SDK.Host;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// Joins a device model to the host: Link registers a host entity whose commands reach the
    /// model's callbacks, and Update publishes the model's state on it.
    /// </summary>
    public class CPLLCSDKDeviceModel : IDisposable
    {
        #region Variables
        public Action<string> onConsole;

        public Action<string, Exception> onException;

        private readonly ICPLLCOwner _owner;
        private readonly SOLNOTECDevice _device;
        private DriverEntity _entity;
        private bool _licensed;
        #endregion Variables

        #region Constructor / destructor / license
        public CPLLCSDKDeviceModel(ICPLLCOwner owner, SOLNOTECDevice device)
        {
            _owner = owner;
            _device = device;
        }

        /// <summary>
        /// Removes the host entity; its commands no longer reach the model.
        /// </summary>
        public void Dispose()
        {
            onConsole?.Invoke("Unlink called: " + _device.Name);
            if (_entity != null)
            {
                _owner.unregisterEntity(_entity.Id);
                _entity = null;
            }
        }

        /// <summary>
        /// Kept for the next Update.
        /// </summary>
        public void licenseStateChanged(bool state)
        {
            _licensed = state;
        }
        #endregion Constructor / destructor / license

        #region Link / Update
        /// <summary>
        /// Builds the host entity with one command for each callback the model has when it is
        /// linked, registers it and publishes the model.
        /// </summary>
        public void Link()
        {
            onConsole?.Invoke("Link called: " + _device.Name);
            _entity = new DriverEntity(_owner.ControllerId);

            var wPower = _device.Capabilities.devicePower;
            addCommand("devicePower.on", wPower.onOn, value => wPower.onOn());
            addCommand("devicePower.off", wPower.onOff, value => wPower.onOff());
            addCommand("devicePower.toggle", wPower.onToggle, value => wPower.onToggle());

            var wLevel = _device.Capabilities.audioLevel;
            if (wLevel != null)
            {
                addCommand("audioLevel.raise", wLevel.onRaise, value => wLevel.onRaise(getFunction(value)));
                addCommand("audioLevel.lower", wLevel.onLower, value => wLevel.onLower(getFunction(value)));
                addCommand("audioLevel.mute", wLevel.onMute, value => wLevel.onMute());
                addCommand("audioLevel.unmute", wLevel.onUnmute, value => wLevel.onUnmute());
                addCommand("audioLevel.toggleMute", wLevel.onToggleMute, value => wLevel.onToggleMute());
            }

            var wMedia = _device.Capabilities.mediaDevice;
            addCommand("mediaDevice.route", wMedia.onRoute, value => wMedia.onRoute(getRoute(value)));

            _owner.registerEntity(_entity);
            Update();
        }

        /// <summary>
        /// Publishes the model's state on the host entity; routes as sink=video.
        /// </summary>
        public void Update()
        {
            var wEntity = _entity;
            if (wEntity == null)
            {
                return;
            }
            var wCaps = _device.Capabilities;
            wEntity.Properties["isAvailable"] = new DriverEntityValue(_device.isAvailable);
            wEntity.Properties["isLicensed"] = new DriverEntityValue(_licensed);
            wEntity.Properties["devicePower.state"] = new DriverEntityValue(wCaps.devicePower.state.ToString());
            if (wCaps.audioLevel != null)
            {
                wEntity.Properties["audioLevel.relative"] = new DriverEntityValue(wCaps.audioLevel.relative);
                wEntity.Properties["audioLevel.isMuted"] = new DriverEntityValue(wCaps.audioLevel.isMuted);
            }
            var wRoutes = wCaps.mediaDevice.activeRoutes;
            if (wRoutes != null)
            {
                wEntity.Properties["mediaDevice.activeRoutes"] = new DriverEntityValue(string.Join(",", wRoutes.Select(r => r.Key + "=" + r.Value?.Video)));
            }
        }

        private void addCommand(string name, Delegate callback, Action<DriverEntityValue?> command)
        {
            if (callback == null)
            {
                return;
            }
            _entity.Commands[name] = value =>
            {
                try
                {
                    command(value);
                }
                catch (Exception ex)
                {
                    onException?.Invoke(name, ex);
                }
            };
        }

        /// <summary>
        /// A command function by name; no value is a Pulse.
        /// </summary>
        private static SOLNOTECCommandFunction getFunction(DriverEntityValue? value)
        {
            return (SOLNOTECCommandFunction)Enum.Parse(typeof(SOLNOTECCommandFunction), value?.ToString() ?? nameof(SOLNOTECCommandFunction.Pulse), true);
        }

        /// <summary>
        /// "sink=source" routes both video and audio of the sink to the source.
        /// </summary>
        private static Dictionary<string, SOLNOTECMediaDeviceActiveRoute> getRoute(DriverEntityValue? value)
        {
            string[] wParts = value.ToString().Split('=');
            return new Dictionary<string, SOLNOTECMediaDeviceActiveRoute>()
            {
                { wParts[0], new SOLNOTECMediaDeviceActiveRoute() { Video = wParts[1], Audio = wParts[1] } }
            };
        }
        #endregion Link / Update

        #region Owner access
        protected SOLNOTECDevice reg()
        {
            return _device;
        }

        protected ICPLLCOwner open()
        {
            return _owner;
        }

        protected CPLLCSDKDeviceSettings config()
        {
            return _owner.Settings;
        }
        #endregion Owner access
    }
}
