using System;
using System.Collections.Generic;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using SOLNOTEC.BaseClass.EntityModel;
using SOLNOTEC.SDK.Device;

namespace SOLNOTEC.SDK.Host
{
    /// <summary>
    /// The base of an extension driver: it owns the device shells, logs to the host, builds the
    /// configuration items and hands the host a controller that applies them.
    /// </summary>
    public class CPLLCSDKExtension : ICPLLCOwner, IDisposable
    {
        #region Variables
        /// <summary>
        /// Writes to the host's log unless replaced.
        /// </summary>
        public Action<string> onConsole;

        private readonly DriverImplementationResources xResources;
        private readonly string xName;
        #endregion Variables

        #region Constructor / destructor / license
        public CPLLCSDKExtension(DriverControllerCreationArgs args, DriverImplementationResources resources, SOLNOTECDevice device, CPLLCSDKDeviceSettings settings, string name)
        {
            xResources = resources;
            xName = name;
            onConsole = resources.Log;
            Device = device;
            Settings = settings;
            ControllerId = args.ControllerId;
            Transport = settings.isSerial ? resources.Transport : null;
        }

        public virtual void licenseStateChanged(bool state)
        {
        }

        /// <summary>
        /// The host's poll.
        /// </summary>
        public virtual void onUpdate()
        {
        }

        public virtual void Dispose()
        {
        }
        #endregion Constructor / destructor / license

        #region Properties
        public bool isTesting => false;

        public SOLNOTECDevice Device { get; }

        public string ControllerId { get; }

        public CPLLCSDKDeviceSettings Settings { get; }

        /// <summary>
        /// The host's serial transport, null unless the settings say serial.
        /// </summary>
        public SerialTransport Transport { get; }

        /// <summary>
        /// The configuration items, from beginExtension on.
        /// </summary>
        public CPLLCSDKExtensionDefinition nd { get; private set; }

        /// <summary>
        /// What the host applies the configuration through, from endExtension on.
        /// </summary>
        public DataDrivenConfigurationController ConfigurationController { get; private set; }

        /// <summary>
        /// Item id -> error of the last apply.
        /// </summary>
        protected ConfigurationItemErrors eDict { get; private set; } = new ConfigurationItemErrors();
        #endregion Properties

        #region Console / owner
        public void toConsole(string text)
        {
            onConsole?.Invoke(text);
        }

        public void onException(string text, Exception ex)
        {
            onConsole?.Invoke(string.Format("{0} - exception: {1}", text, ex.Message));
        }

        public void registerEntity(DriverEntity entity)
        {
            xResources.Entities.Register(entity);
        }

        public void unregisterEntity(string id)
        {
            xResources.Entities.Unregister(id);
        }
        #endregion Console / owner

        #region Configure Extension
        /// <summary>
        /// Starts a new definition with the one step stepConfigurationGroup; the flags change
        /// nothing here.
        /// </summary>
        protected void beginExtension(bool hasSteps, bool hasItems)
        {
            nd = new CPLLCSDKExtensionDefinition("stepConfigurationGroup");
        }

        /// <summary>
        /// A serial extension asks for its transport channel id, xId.
        /// </summary>
        protected void standardPromptsExtension()
        {
            if (Settings.isSerial)
            {
                nd.addString("xId", "Transport ID", "Transport Channel ID", "The serial channel the device is connected to.", true, false);
            }
        }

        protected void endExtension(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
        {
            ConfigurationController = new DelegateDataDrivenConfigurationController(func);
        }

        /// <summary>
        /// Stores the values of known items and records an error for each required item left
        /// empty.
        /// </summary>
        protected virtual ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            eDict = new ConfigurationItemErrors();
            foreach (var wValue in values)
            {
                if (nd.Items.TryGetValue(wValue.Key, out CPLLCSDKExtensionItem wItem))
                {
                    wItem.Value = wValue.Value?.ToString();
                }
            }
            foreach (var wItem in nd.Items.Values)
            {
                if (wItem.Required && string.IsNullOrWhiteSpace(wItem.Value))
                {
                    eDict[wItem.Id] = wItem.Label + " is required";
                }
            }
            return handleApplyConfigurationItemsReturn();
        }

        protected ConfigurationItemErrors handleApplyConfigurationItemsReturn()
        {
            return eDict.Count == 0 ? null : eDict;
        }

        protected void RaiseDefinitionChangedEvent()
        {
            ConfigurationController?.RaiseDefinitionChangedEvent();
        }

        protected void onEnd()
        {
            onConsole?.Invoke(string.Format("`{0}` configuration complete", xName));
        }
        #endregion Configure Extension
    }
}
