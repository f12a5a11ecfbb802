// Stand-in for the host's SDK: a small working replacement written from this project's callers.
// An entity holds the values a driver publishes and the commands the host can call on it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;

namespace Crestron.DeviceDrivers.EntityModel.Data
{
    /// <summary>
    /// One value: text, number or flag.
    /// </summary>
    public struct DriverEntityValue
    {
        public DriverEntityValue(string text)
        {
            Value = text;
        }

        public DriverEntityValue(double number)
        {
            Value = number;
        }

        public DriverEntityValue(bool flag)
        {
            Value = flag;
        }

        public object Value { get; }

        public override string ToString()
        {
            return Convert.ToString(Value, CultureInfo.InvariantCulture) ?? string.Empty;
        }
    }
}

namespace Crestron.DeviceDrivers.EntityModel
{
    /// <summary>
    /// A driver's entity as the host sees it: published values and commands, both by name.
    /// </summary>
    public class DriverEntity
    {
        public DriverEntity(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public ConcurrentDictionary<string, DriverEntityValue> Properties { get; } = new ConcurrentDictionary<string, DriverEntityValue>();

        public Dictionary<string, Action<DriverEntityValue?>> Commands { get; } = new Dictionary<string, Action<DriverEntityValue?>>();
    }
}

namespace Crestron.DeviceDrivers.SDK.EntityModel
{
    /// <summary>
    /// The host's entities, by id.
    /// </summary>
    public class DriverEntityList
    {
        private readonly ConcurrentDictionary<string, DriverEntity> entities = new ConcurrentDictionary<string, DriverEntity>();

        public void Register(DriverEntity entity)
        {
            entities[entity.Id] = entity;
        }

        public void Unregister(string id)
        {
            entities.TryRemove(id, out _);
        }

        public DriverEntity Find(string id)
        {
            return entities.TryGetValue(id, out DriverEntity entity) ? entity : null;
        }
    }
}
