/*
 * Tests that drive the display extension through the same surfaces a host uses and then read back
 * the results. Commands go in through the published entity, configuration goes in through
 * ApplyConfigurationItems, and received bytes come in through the transport. The results are read
 * from entity properties and from lines in the host log. Because the extension is created
 * unlicensed, power and route commands still update state and write "sendString called" lines, and
 * the tests count these lines. Several volume tests depend on timing: a held step keeps changing
 * the level in the background, and the tests wait on it with SpinWait.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using SOLNOTEC.BaseClass.EntityModel.AV;
using SOLNOTEC.SDK.SerialStrings.Display;
using static Crestron.DeviceDrivers.SDK.DataDrivenConfigurationController;

/// <summary>
/// Each test does what the host does: creates the display, tells it it is unlicensed, and reads
/// what the entity publishes and what reached the host's log and transport.
/// </summary>
public class DisplayTests : IDisposable
{
    /// <summary>
    /// Collects every log line the extension writes through the callback given to the resources.
    /// logged counts these lines.
    /// </summary>
    private readonly ConcurrentQueue<string> log = new ConcurrentQueue<string>();
    private readonly DriverImplementationResources resources;
    private readonly Extension extension;

    public DisplayTests()
    {
        resources = new DriverImplementationResources(log.Enqueue);
        extension = new Extension(new DriverControllerCreationArgs("display1"), resources);
        // Every test starts unlicensed, and UnlicensedSendsNothingAndIsUnavailable depends on
        // this.
        extension.licenseStateChanged(false);
    }

    public void Dispose()
    {
        extension.Dispose();
    }

    /// <summary>
    /// The entity is looked up again on each access, so after Dispose it reads as null.
    /// </summary>
    private DriverEntity entity => resources.Entities.Find("display1");

    private string state(string name)
    {
        return entity.Properties[name].ToString();
    }

    private void run(string command, string value = null)
    {
        // Without a value the command receives a null DriverEntityValue rather than an empty one,
        // so the command's default case is exercised.
        entity.Commands[command](value == null ? (DriverEntityValue?)null : new DriverEntityValue(value));
    }

    /// <summary>
    /// idValues alternates id and value, so ("xId", "COM1", "pwrOn", "PWR") gives two entries. An
    /// odd count throws at idValues[i + 1]. The result is null when no item has an error.
    /// </summary>
    private ConfigurationItemErrors apply(ApplyConfigurationAction action, string stepId, params string[] idValues)
    {
        var values = new Dictionary<string, DriverEntityValue?>();
        for (int i = 0; i < idValues.Length; i += 2)
        {
            values[idValues[i]] = new DriverEntityValue(idValues[i + 1]);
        }
        return extension.ConfigurationController.ApplyConfigurationItems(action, stepId, values);
    }

    private int logged(string text)
    {
        // This is a substring match, so "sendString called: " counts every send of any string.
        return log.Count(line => line.Contains(text));
    }

    [Fact]
    public void CreatedWithNodesPromptsAndALinkedShell()
    {
        var media = ((SOLNOTECFlatPanelDisplayDevice)extension.Device).Capabilities.mediaDevice;
        // Four inputs plus the display's own node, which is bound to the display's entity.
        Assert.Equal(new[] { "Node1", "Node2", "Node3", "Node4", "DM" }, media.nodes.Keys);
        Assert.Equal("display1", media.nodes["DM"].Entity);
        Assert.True(extension.nd.Items["xId"].Required);
        Assert.Contains("room4", extension.nd.Items.Keys);
        Assert.Equal("DM=Node1", state("mediaDevice.activeRoutes"));
        Assert.Equal("Off", state("devicePower.state"));
        Assert.Equal("0.3", state("audioLevel.relative"));
    }

    [Fact]
    public void CommissioningSetsTheChannelOnceAndReportsAnEmptyId()
    {
        int changed = 0;
        extension.ConfigurationController.DefinitionChanged += (sender, args) => changed++;

        // A whitespace-only xId must come back with an error for xId and must not raise
        // DefinitionChanged.
        Assert.NotNull(apply(ApplyConfigurationAction.Commission, "stepConfigurationGroup", "xId", " ")?["xId"]);
        Assert.Equal(0, changed);

        // The padded "  COM1 " is expected to reach the transport as COM1, since exactly one
        // "setTransportID - value: COM1" line is logged over both applies.
        Assert.Null(apply(ApplyConfigurationAction.Commission, "stepConfigurationGroup", "xId", "  COM1 ", "pwrOn", "PWR"));
        resources.Transport.SetChannelId("set by host");
        // Re-applying the same COM1 must neither log setTransportID again nor overwrite the
        // channel id the host has set, but it still raises DefinitionChanged, which gives a total
        // of two.
        Assert.Null(apply(ApplyConfigurationAction.Change, "stepConfigurationGroup", "xId", "COM1"));
        Assert.Equal("set by host", resources.Transport.ChannelId);
        Assert.Equal(1, logged("setTransportID - value: COM1"));
        Assert.Equal(2, changed);

        // Applies from other steps never touch the transport. The otherStep value COM2 is stored,
        // the ndEndExtensionEvent value COM3 is not, and only one of the two raises
        // DefinitionChanged.
        Assert.Null(apply(ApplyConfigurationAction.Change, "otherStep", "xId", "COM2"));
        Assert.Null(apply(ApplyConfigurationAction.Change, "ndEndExtensionEvent", "xId", "COM3"));
        Assert.Equal(0, logged("setTransportID - value: COM2"));
        Assert.Equal("COM2", extension.nd.getString("xId"));
        Assert.Equal(3, changed);
    }

    [Fact]
    public void PowerOnOffAndToggle()
    {
        run("devicePower.on");
        Assert.Equal("On", state("devicePower.state"));
        run("devicePower.off");
        Assert.Equal("Off", state("devicePower.state"));
        // Toggling from Off turns the display on, so pwrOn is sent twice and pwrOff once.
        run("devicePower.toggle");
        Assert.Equal("On", state("devicePower.state"));
        Assert.Equal(2, logged("sendString called: pwrOn"));
        Assert.Equal(1, logged("sendString called: pwrOff"));
    }

    [Fact]
    public void RouteToKnownInputsOnly()
    {
        // Node3 maps to the room3 string.
        run("mediaDevice.route", "DM=Node3");
        Assert.Equal("DM=Node3", state("mediaDevice.activeRoutes"));
        Assert.Equal(1, logged("sendString called: room3"));
        // An unknown input and the display's own node are both rejected. The route stays DM=Node3,
        // and the single send counted below is the one for Node3.
        run("mediaDevice.route", "DM=Node9");
        run("mediaDevice.route", "DM=DM");
        Assert.Equal("DM=Node3", state("mediaDevice.activeRoutes"));
        Assert.Equal(1, logged("sendString called: "));
    }

    [Fact]
    public void VolumeStepsClampsAndRepeatsWhileHeld()
    {
        // Raising while muted unmutes. A Pulse moves the level by 0.02, from 0.3 to 0.32 and back.
        run("audioLevel.mute");
        run("audioLevel.raise", "Pulse");
        Assert.Equal("0.32", state("audioLevel.relative"));
        Assert.Equal("False", state("audioLevel.isMuted"));
        run("audioLevel.lower", "Pulse");
        Assert.Equal("0.3", state("audioLevel.relative"));

        ((SOLNOTECFlatPanelDisplayDevice)extension.Device).Capabilities.audioLevel.relative = 0.98;
        // The first raise lifts 0.98 to 1, and the second raise is clamped at 1.
        run("audioLevel.raise");
        run("audioLevel.raise");
        Assert.Equal("1", state("audioLevel.relative"));

        // High keeps lowering in the background until Low arrives. Three 0.02 steps take the level
        // from 1 to 0.94. After Low, the level must stay where it stopped for a full second.
        run("audioLevel.lower", "High");
        Assert.True(SpinWait.SpinUntil(() => state("audioLevel.relative") == "0.94", 5000));
        run("audioLevel.lower", "Low");
        string released = state("audioLevel.relative");
        Assert.False(SpinWait.SpinUntil(() => state("audioLevel.relative") != released, 1000));
    }

    [Fact]
    public void MuteOnOffAndToggle()
    {
        // Only the toggle sends volumeMuteToggle. Explicit mute and unmute do not produce that
        // line.
        run("audioLevel.mute");
        Assert.Equal("True", state("audioLevel.isMuted"));
        run("audioLevel.unmute");
        Assert.Equal("False", state("audioLevel.isMuted"));
        run("audioLevel.toggleMute");
        Assert.Equal("True", state("audioLevel.isMuted"));
        Assert.Equal(1, logged("sendString called: volumeMuteToggle"));
    }

    [Fact]
    public void UnlicensedSendsNothingAndIsUnavailable()
    {
        // Even with a port and a power string commissioned, an unlicensed send aborts once with
        // "Not licensed - abort". Nothing is written to COM1, and the entity reports itself
        // unavailable.
        apply(ApplyConfigurationAction.Commission, "stepConfigurationGroup", "xId", "COM1", "pwrOn", "PWR\\x0D");
        run("devicePower.on");
        Assert.Equal("False", state("isAvailable"));
        Assert.Equal(1, logged("Not licensed - abort"));
        Assert.Equal(0, logged("Serial `COM1` sent"));
    }

    [Fact]
    public void ReceivedDataIsLoggedPollRepublishesAndDisposeUnlinks()
    {
        // Received bytes are not parsed. They are logged as hex, so "OK\r" appears as 4F 4B 0D.
        resources.Transport.Receive("OK\r");
        Assert.Equal(1, logged("onTransportDataReceived - ignored: 4F 4B 0D"));

        var published = entity;
        // Clearing the properties proves that onUpdate republishes into the same entity object and
        // does not create a new one.
        published.Properties.Clear();
        extension.onUpdate();
        Assert.Equal("Off", published.Properties["devicePower.state"].ToString());

        var level = ((SOLNOTECFlatPanelDisplayDevice)extension.Device).Capabilities.audioLevel;
        // A held raise is started before Dispose, so the check below shows that Dispose stops the
        // repeat as well as unlinking the entity.
        run("audioLevel.raise", "High");
        extension.Dispose();
        Assert.Null(entity);
        double stopped = level.relative;
        Assert.False(SpinWait.SpinUntil(() => level.relative != stopped, 1000));
    }
}
