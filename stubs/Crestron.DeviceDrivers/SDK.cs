// Stand-in for the host's SDK: a small working replacement written from this project's callers.
// It does the host's side (configuration, serial transport, log) and answers no licence question.
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.SDK.Events;

namespace Crestron.DeviceDrivers.SDK
{
    /// <summary>
    /// What the host tells a driver when it creates it.
    /// </summary>
    public class DriverControllerCreationArgs
    {
        public DriverControllerCreationArgs(string controllerId)
        {
            ControllerId = controllerId;
        }

        public string ControllerId { get; }
    }

    /// <summary>
    /// What the host lends a driver: its serial transport, its entity list and its log.
    /// </summary>
    public class DriverImplementationResources
    {
        public DriverImplementationResources(Action<string> log)
        {
            Log = log;
            Transport = new SerialTransport(log);
            Entities = new DriverEntityList();
        }

        public Action<string> Log { get; }

        public SerialTransport Transport { get; }

        public DriverEntityList Entities { get; }
    }

    /// <summary>
    /// The serial port the host drives for the driver: what is sent is written to the host's log
    /// as hex, and what the host feeds in is raised as DataReceived.
    /// </summary>
    public class SerialTransport
    {
        private readonly Action<string> log;

        public SerialTransport(Action<string> log)
        {
            this.log = log;
        }

        public event EventHandler<GenericEventArgs<string>> DataReceived;

        public string ChannelId { get; private set; }

        public void SetChannelId(string channelId)
        {
            ChannelId = channelId;
        }

        public void Send(string data)
        {
            log?.Invoke(string.Format("Serial `{0}` sent: {1}", ChannelId, string.Join(" ", data.Select(c => ((int)c).ToString("X2")))));
        }

        public void Receive(string data)
        {
            DataReceived?.Invoke(this, new GenericEventArgs<string>(data));
        }
    }

    /// <summary>
    /// Item id -> the error shown to the installer for it.
    /// </summary>
    public class ConfigurationItemErrors : Dictionary<string, string>
    {
    }

    /// <summary>
    /// The host applies the installer's values through this controller and listens for the
    /// driver's definition changes.
    /// </summary>
    public abstract class DataDrivenConfigurationController
    {
        public enum ApplyConfigurationAction
        {
            Commission,
            Change,
        }

        public event EventHandler DefinitionChanged;

        public abstract ConfigurationItemErrors ApplyConfigurationItems(ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values);

        public void RaiseDefinitionChangedEvent()
        {
            DefinitionChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A configuration controller that hands each apply to the driver's function.
    /// </summary>
    public class DelegateDataDrivenConfigurationController : DataDrivenConfigurationController
    {
        public delegate ConfigurationItemErrors ApplyConfigurationItemValuesFunc(ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values);

        private readonly ApplyConfigurationItemValuesFunc apply;

        public DelegateDataDrivenConfigurationController(ApplyConfigurationItemValuesFunc apply)
        {
            this.apply = apply;
        }

        public override ConfigurationItemErrors ApplyConfigurationItems(ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            return apply(action, stepId, values);
        }
    }
}

namespace Crestron.DeviceDrivers.SDK.Events
{
    public class GenericEventArgs<T> : EventArgs
    {
        public GenericEventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; }
    }
}
