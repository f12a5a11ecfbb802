// The example host: it does the host's part for the display extension and no more. It holds no
// licence for the driver and tells it so.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using SOLNOTEC.SDK.SerialStrings.Display;

var resources = new DriverImplementationResources(text => Console.WriteLine("log: " + text));
var creationArgs = new DriverControllerCreationArgs("display1");
var display = new Extension(creationArgs, resources);
// Called once before the first line of input is read, so any state it sets is in place before the
// first command or poll.
display.licenseStateChanged(false);

// Values gathered by set until apply hands them over; setting the same id twice keeps the last
// value.
var staged = new Dictionary<string, DriverEntityValue?>();
// The text last printed for each property; clearing it with state makes the next pass print every
// property.
var shown = new Dictionary<string, string>();
string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    // Three parts at most, so the last keeps its spaces: "set name Living Room" gives set, name
    // and "Living Room".
    string[] words = line.Trim().Split(' ', 3);
    // Looked up on each pass, so an entity registered by an earlier apply shows up; it is null
    // until one with the controller id is registered.
    var entity = resources.Entities.Find(creationArgs.ControllerId);
    try
    {
        switch (words[0])
        {
            // Continue skips the property print as well.
            case "":
                continue;
            case "set":
                // A set with no value stages an empty string; one with no id throws and is caught
                // below.
                staged[words[1]] = new DriverEntityValue(words.Length > 2 ? words[2] : string.Empty);
                break;
            case "apply":
                // The action name is matched without case, so "apply commission" gives Commission.
                var action = Enum.Parse<DataDrivenConfigurationController.ApplyConfigurationAction>(words[1], true);
                var errors = display.ConfigurationController.ApplyConfigurationItems(action, words.Length > 2 ? words[2] : display.nd.stepId, staged);
                // Not reached if the apply throws, so those staged values stay.
                staged.Clear();
                // A null result means no item failed.
                Console.WriteLine(errors == null ? "applied" : string.Join(Environment.NewLine, errors.Select(e => "error " + e.Key + ": " + e.Value)));
                break;
            case "receive":
                // Takes the rest of the trimmed line, not the split words, so the data keeps all
                // its spaces.
                resources.Transport.Receive(line.Trim().Substring("receive".Length).TrimStart());
                break;
            case "poll":
                display.onUpdate();
                break;
            case "state":
                shown.Clear();
                break;
            case "wait":
                // Blocks this loop for the given milliseconds, while timer callbacks can still
                // run.
                Thread.Sleep(int.Parse(words[1]));
                break;
            default:
                if (entity == null || !entity.Commands.TryGetValue(words[0], out var command))
                {
                    Console.WriteLine("unknown command: " + words[0]);
                    continue;
                }
                // No argument passes null, which the level commands read as Pulse;
                // "audioLevel.raise High" passes High.
                command(words.Length > 1 ? new DriverEntityValue(string.Join(" ", words.Skip(1))) : null);
                break;
        }
    }
    catch (Exception ex)
    {
        // Any failure in a command is printed, and the property print still runs.
        Console.WriteLine("error: " + ex.Message);
    }

    // show what the entity publishes that changed since the last command
    foreach (var property in entity?.Properties.OrderBy(p => p.Key) ?? Enumerable.Empty<KeyValuePair<string, DriverEntityValue>>())
    {
        // Compared as text, so a property is printed when new or when its text changes.
        if (!shown.TryGetValue(property.Key, out string value) || value != property.Value.ToString())
        {
            shown[property.Key] = property.Value.ToString();
            Console.WriteLine("state: " + property.Key + " = " + shown[property.Key]);
        }
    }
}
display.Dispose();
