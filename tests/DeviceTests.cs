/*
 * Tests for the device shells that sit between a model device and the host. The receiver test
 * follows the order a host relies on. Link publishes the model's callbacks as entity commands and
 * its values as entity properties. Invoked commands reach the model's callbacks, a later Update
 * republishes changed state, and Dispose removes the entity again. The interlock test checks that
 * only the latest mode is kept.
 */
using System;
using System.Collections.Generic;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using SOLNOTEC.BaseClass;
using SOLNOTEC.BaseClass.EntityModel;
using SOLNOTEC.BaseClass.EntityModel.AV;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.EntityModel.AV;
using SOLNOTEC.SDK.Host;

public class DeviceTests
{
    /// <summary>
    /// Shared by every owner built here, so an entity linked by a shell can be looked up through
    /// resources.Entities by the id given to owner.
    /// </summary>
    private readonly DriverImplementationResources resources = new DriverImplementationResources(null);

    /// <summary>
    /// The id given here is the name the linked entity is found under, as with "receiver1" below.
    /// </summary>
    private CPLLCSDKExtension owner(string id)
    {
        return new CPLLCSDKExtension(new DriverControllerCreationArgs(id), resources, null, new CPLLCSDKDeviceSettings() { coverType = 3 }, "owner");
    }

    [Fact]
    public void ShellLinksHostCommandsToTheModelAndUnlinks()
    {
        var calls = new List<string>();
        var exceptions = new List<string>();
        var model = new CPLLCAVReceiverDevice() { Name = "Receiver", isAvailable = true };
        model.Capabilities.devicePower.onOn = () => calls.Add("on");
        model.Capabilities.audioLevel = new SOLNOTECAudioLevel() { relative = 0.5 };
        model.Capabilities.audioLevel.onRaise = type => calls.Add("raise " + type);
        var shell = new CPLLCSDKDeviceAVReceiver(owner("receiver1"), model) { onException = (text, ex) => exceptions.Add(text) };

        shell.Link();
        var entity = resources.Entities.Find("receiver1");
        // Only the two callbacks assigned above are expected as commands, in this order.
        Assert.Equal(new[] { "devicePower.on", "audioLevel.raise" }, entity.Commands.Keys);
        Assert.Equal("0.5", entity.Properties["audioLevel.relative"].ToString());
        // The shell reports unlicensed until licenseStateChanged(true) is called.
        Assert.Equal("False", entity.Properties["isLicensed"].ToString());

        entity.Commands["devicePower.on"](null);
        // Lower-case "high" is expected to reach the callback as High, and a null value as Pulse;
        // "Bogus" never reaches it and is reported once through onException under the command's
        // name.
        entity.Commands["audioLevel.raise"](new DriverEntityValue("high"));
        entity.Commands["audioLevel.raise"](null);
        entity.Commands["audioLevel.raise"](new DriverEntityValue("Bogus"));
        Assert.Equal(new[] { "on", "raise High", "raise Pulse" }, calls);
        Assert.Equal(new[] { "audioLevel.raise" }, exceptions);

        // The entity still shows the old power state until Update republishes the model.
        model.Capabilities.devicePower.state = SOLNOTECDevicePowerState.On;
        shell.licenseStateChanged(true);
        shell.Update();
        Assert.Equal("On", entity.Properties["devicePower.state"].ToString());
        Assert.Equal("True", entity.Properties["isLicensed"].ToString());

        // After Dispose the entity is no longer registered.
        shell.Dispose();
        Assert.Null(resources.Entities.Find("receiver1"));
    }

    [Fact]
    public void InterlockKeepsOnlyTheLastMode()
    {
        var list = new CPLLCSDKDeviceListInterlock(owner("modes1"), new SOLNOTECListButtonsDevice() { Name = "Modes" }, "mode");
        // Current is empty before any setMode call.
        Assert.Equal(string.Empty, list.Current);
        list.setMode("movie");
        list.setMode("music");
        Assert.Equal("music", list.Current);
    }
}
