/*
 * Drives a serially controlled flat panel display by turning entity model commands into
 * configurable strings sent over the transport. The constructor builds the model through
 * createModel, wires the power, route and level callbacks, creates four HDMI input nodes and the
 * display sink, registers the string settings and then links the shell. Command callbacks send
 * their configured string through sendString, change the model state and call shell.Update to
 * publish it. Sending needs a license, a configured string and a transport channel ID, which
 * ApplyConfigurationItems sets during configuration. Held raise or lower commands repeat through a
 * timer guarded by TimerLocker, and received data is only logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.SDK.Events;
using SOLNOTEC.BaseClass;
using SOLNOTEC.BaseClass.EntityModel;
using SOLNOTEC.BaseClass.EntityModel.AV;
using SOLNOTEC.SDK.EntityModel.AV;
using SOLNOTEC.SDK.Host;

namespace SOLNOTEC.SDK.SerialStrings.Display
{
    /// <summary>
    /// GetSettings makes this a serial extension rather than a device, with actions, events,
    /// enable/disable, saved state and polling prompts turned off.
    /// </summary>
    public class Extension : CPLLCSDKExtension
    {
        #region Variables
        /// <summary>
        /// Publishes the model; the code here calls shell.Update after each model change so the new
        /// state is pushed out.
        /// </summary>
        private CPLLCSDKDeviceFlatPanelDisplay shell;

        /// <summary>
        /// Typed views of Device and its capabilities, set in the constructor and read and written
        /// by every callback below.
        /// </summary>
        private SOLNOTECFlatPanelDisplayDevice model;
        private SOLNOTECDevicePower modelPower;
        private SOLNOTECMediaDevice modelMedia;
        private SOLNOTECAudioLevel modelLevel;

        /// <summary>
        /// Repeat timer for a held raise or lower. It is created, disposed and cleared only under
        /// TimerLocker, and it is null when no repeat is running; TimerCount counts its ticks.
        /// </summary>
        SOLNOTEC.Support.SOLNOTECTimer Timer;
        int TimerCount;

        /// <summary>
        /// Channel ID last passed to Transport.SetChannelId. It stays empty until configuration
        /// supplies one, and sendString refuses to send while it is empty.
        /// </summary>
        private string xTransportID = string.Empty;
        /// <summary>
        /// Starts true and follows licenseStateChanged. While false, sendString sends nothing, but
        /// the callbacks still change the model state.
        /// </summary>
        private bool xLicensed = true;

        private readonly object TimerLocker = new object();
        #endregion Variables

        #region Constructor / destructor / license
        /// <summary>
        /// createModel and GetSettings are static because they build the base constructor arguments
        /// before this instance exists.
        /// </summary>
        public Extension(DriverControllerCreationArgs args, DriverImplementationResources resources)
        : base(args, resources, createModel(), GetSettings(), DeviceType.ExtensionName)
        {
            // A failure here is reported through onException instead of being thrown, so the later
            // steps are skipped and any field assigned after the failure stays null.
            try
            {
                // create the model - can't use the standard as it is serial
                onConsole?.Invoke(string.Format("Create `{0}` with `{1}`", DeviceType.ExtensionName, isTesting));
                // The model comes from createModel(), so these casts assume its capability objects
                // are the SOLNOTEC types set up there.
                model = (SOLNOTECFlatPanelDisplayDevice)Device;
                modelPower = model.Capabilities.devicePower as SOLNOTECDevicePower;
                modelMedia = model.Capabilities.mediaDevice as SOLNOTECMediaDevice;
                modelLevel = model.Capabilities.audioLevel as SOLNOTECAudioLevel;
                // The toggle, on and off callbacks all end in onModelPower.
                modelPower.onOn = onModelOn;
                modelPower.onOff = onModelOff;
                modelPower.onToggle = onModelToggle;
                // note that routes are sent (optionally) in contracts that may not have the transport properly configured, but that is okay
                modelMedia.onRoute = onModelRoute;
                // Raise and lower pass the range step with the command type to onModelLevel; mute,
                // unmute and toggle set or flip isMuted.
                modelLevel.onRaise = onModelRaise;
                modelLevel.onLower = onModelLower;
                modelLevel.onMute = onModelMute;
                modelLevel.onUnmute = onModelUnmute;
                modelLevel.onToggleMute = onModelToggleMute;

                // create the shell with the model
                shell = new CPLLCSDKDeviceFlatPanelDisplay(this, model);
                // Shell console and exception output is routed through this extension's own
                // handlers.
                shell.onConsole = this.toConsole;
                shell.onException = this.onException;

                // create all of our nodes, connectors, routes, etc.
                createNodes();

                // create the json that contains the settings, API
                initExtension();

                // link with the shell
                shell.Link();

                // is transport available
                if (Transport != null)
                {
                    // Paired with the unsubscribe in Dispose.
                    Transport.DataReceived += onTransportDataReceived;
                }
            }
            catch (Exception ex)
            {
                onException("Failed to create Serial Strings Display Extension", ex);
            }

        }

        /// <summary>
        /// Unhooks the receive handler, then stops any repeat timer so no tick runs against a
        /// disposed shell, then disposes the shell before the base.
        /// </summary>
        public override void Dispose()
        {
            onConsole?.Invoke("Dispose");

            // release the read callback    
            if (Transport != null)
            {
                Transport.DataReceived -= onTransportDataReceived;
            }

            // stop the integrated timer
            stopTimer();

            // release the shell's dependencies
            shell?.Dispose();

            // release the extension
            base.Dispose();
        }

        /// <summary>
        /// Default model: power Off, relative level 0.3 on a 0 to 1 range with a step of 0.02, and
        /// every optional level feature turned off.
        /// </summary>
        private static SOLNOTECFlatPanelDisplayDevice createModel()
        {
            var wModel = new SOLNOTECFlatPanelDisplayDevice()
            {
                Name = "Serial Strings Display",
                Manufacturer = "SOLNOTEC, LLC of Illinois",
                Model = "SerialStrings",
                URL = "https://solnotec.example/contracts/serialstrings/display",

                isAvailable = true,

                // default set of capabilities 

                Capabilities = {
                    devicePower = {
                        state = SOLNOTECDevicePowerState.Off,
                    },
                    mediaDevice = {
                        hasNodeSubContainers = false,
                    },
                }

            };

            wModel.Capabilities.mediaContentContext = new SOLNOTECMediaContentContext()
            {
                hasMicrophone = false,
                hasVideoCamera = false,
                videoDisplay = SOLNOTECMediaContentContextSuitability.Primary,
                speaker = SOLNOTECMediaContentContextSuitability.Secondary,
            };

            // The 0.02 step is what one raise or lower adds or subtracts, so one raise from 0.3
            // gives 0.32, and 50 steps cover the whole range.
            var wModelLevel = new SOLNOTECAudioLevel();
            wModelLevel.relative = 0.3;
            wModelLevel.relativeRange = new SOLNOTECRange()
            {
                min = 0.0,
                max = 1.00,
                step = 0.02,
            };
            // These flags are off to match the constructor, which hooks only raise, lower, mute,
            // unmute and toggle-mute.
            wModelLevel.hasDecibels = false;
            wModelLevel.hasSetDecibels = false;
            wModelLevel.hasSetRelative = false;
            wModelLevel.hasMinIsNegativeInfinity = false;
            wModelLevel.hasMode = false;
            wModelLevel.hasSetMode = false;
            wModelLevel.hasSetToDefault = false;

            wModel.Capabilities.audioLevel = wModelLevel;

            return wModel;
        }

        private static CPLLCSDKDeviceSettings GetSettings()
        {
            return new CPLLCSDKDeviceSettings()
            {
                isExtension = true,
                licenseKey = "SerialStrings_Display",
                licenseBundle = "SerialStrings.Display",

                isDevice = false,
                hasActions = false,
                hasEvents = false,
                hasEnableDisable = false,
                useSaveState = false,
                promptPolling = false,
                isSerial = true,
            };
        }

        /// <summary>
        /// Mirrors the license into xLicensed, which gates sending, and into model.isAvailable,
        /// then passes it to the shell and publishes.
        /// </summary>
        public override void licenseStateChanged(bool state)
        {
            onConsole?.Invoke(string.Format("`{0}.licenseStateChanged({1}) called", DeviceType.ExtensionName, state));
            xLicensed = state;
            model.isAvailable = state;
            shell.licenseStateChanged(state);
            shell.Update();
        }
        #endregion Constructor / destructor / license

        #region Configure Extension
        /// <summary>
        /// Registers the string settings between beginExtension and endExtension. The labels given
        /// here are the keys sendString reads back with nd.getString, so renaming one means
        /// renaming it in the callbacks too. endExtension takes ApplyConfigurationItems as the
        /// apply callback.
        /// </summary>
        private void initExtension()
        {
            onConsole?.Invoke("initExtension called");
            beginExtension(true, true);
            // the standard prompts
            standardPromptsExtension();

            // room prompts
            addString("pwrOn", "Power: On", "Sent when the volume is turned on.");
            addString("pwrOff", "Power: Off", "Sent when the volume is turned off.");
            // The labels room1 to room4 come from getInputString, so they match the numbers
            // onModelRoute parses out of Node1 to Node4.
            for (int i = 1; i <= 4; i++)
            {
                addString(getInputString(i), string.Format("Room `{0:0}` - HDMI Input", i), string.Format("Sent when the volume has subject route to HDMI Input `{0:0}`.", i));
            }

            addString("volumeDown", "Volume Down", "Sent when the volume is decreased.");
            addString("volumeUp", "Volume Up", "Sent when the volume is increased.");
            addString("volumeMuteToggle", "Volume Mute Toggle", "Sent when the volume is mute is toggled.");
            addString("volumeMuteOn", "Volume Mute On", "Sent when the volume is muted.");
            addString("volumeMuteOff", "Volume Mute Off", "Sent when the volume is unmuted.");

            endExtension(new DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc(ApplyConfigurationItems));
        }

        /// <summary>
        /// The display text is reused as the setting's label with " ID String" added.
        /// </summary>
        private void addString(string label, string display, string prompt)
        {
            onConsole?.Invoke("addString called: " + label);
            nd.addString(label, display, display + " ID String", prompt, false, false);
        }

        /// <summary>
        /// For example, 3 gives room3.
        /// </summary>
        private static string getInputString(int x)
        {
            return string.Format("room{0:0}", x);
        }

        /// <summary>
        /// Sends the setting stored under label, or returns after logging the reason when the
        /// extension is unlicensed, the setting is blank or no transport channel is set.
        /// </summary>
        private void sendString(string label)
        {
            onConsole?.Invoke("sendString called: " + label);

            if (!xLicensed)
            {
                onConsole?.Invoke("Not licensed - abort");
                return;
            }

            // A missing setting counts as blank, so a command whose string was never configured
            // only produces a log line.
            string data = nd.getString(label) ?? string.Empty;
            if (data.Length == 0)
            {
                onConsole?.Invoke("sendString called: " + label + " is not configured - abort");
                return;
            }

            if (Transport == null || string.IsNullOrEmpty(xTransportID))
            {
                onConsole?.Invoke("sendString called: " + label + " no transport - abort");
                return;
            }

            // Turns \xHH escapes typed into the setting into raw characters before sending. For
            // example, PWR\x0D becomes PWR followed by character 13. The result is logged as hex.
            string wStr = SOLNOTEC.Support.SOLNOTECCopy.ToBinaryString(data);
            onConsole?.Invoke("sendString called: " + label + ":" + SOLNOTEC.Support.SOLNOTECDump.Hex(string.Empty, wStr));
            Transport.Send(wStr);
        }

        /// <summary>
        /// Replies are not parsed, so model state comes only from the commands this extension
        /// sends.
        /// </summary>
        private void onTransportDataReceived(object sender, GenericEventArgs<string> args)
        {
            onConsole?.Invoke("onTransportDataReceived - ignored: " + SOLNOTEC.Support.SOLNOTECDump.Hex(string.Empty, args?.Data ?? string.Empty));
        }

        /// <summary>
        /// Reads the trimmed xId setting. A blank value, or one equal to the current ID, leaves the
        /// channel as it is, so repeated configuration passes do not call SetChannelId again.
        /// </summary>
        private void setTransportID()
        {
            onConsole?.Invoke("setTransportID called");
            string wTemp = (nd.getString("xId") ?? string.Empty).Trim();
            if (Transport == null || string.IsNullOrEmpty(wTemp) || wTemp == xTransportID)
            {
                return;
            }
            Transport.SetChannelId(wTemp);
            xTransportID = wTemp;
            onConsole?.Invoke("setTransportID - value: " + wTemp);
        }
        #endregion Configure Extension

        #region Create a single Node (Display as Nodes)
        /// <summary>
        /// Gives Node1 to Node4; onModelRoute reads the number from index 4, so this prefix must
        /// stay four characters long.
        /// </summary>
        private static string getNodeName(int i)
        {
            return string.Format("Node{0:0}", i);
        }

        /// <summary>
        /// Builds four input nodes, Node1 to Node4, each with an HDMI connector, plus the DM sink
        /// node mapped to ControllerId. It then sets the sink's available and active routes. All
        /// nodes share one Video and Audio attribute list.
        /// </summary>
        private void createNodes()
        {
            onConsole?.Invoke("createNodes called");
            // the supported ContentAttributes
            List<SOLNOTECMediaDeviceContentAttribute> wAttribs = new List<SOLNOTECMediaDeviceContentAttribute>()
            {
                SOLNOTECMediaDeviceContentAttribute.Video,
                SOLNOTECMediaDeviceContentAttribute.Audio,
            };

            // create the nodes
            Dictionary<string, SOLNOTECMediaDeviceNode> wNodes = new Dictionary<string, SOLNOTECMediaDeviceNode>();
            Dictionary<string, SOLNOTECMediaDeviceConnector> wConnectors = new Dictionary<string, SOLNOTECMediaDeviceConnector>();
            List<string> nodeList = new List<string>();
            for (int i = 1; i <= 4; i++)
            {
                var wN = getNodeName(i);
                nodeList.Add(wN);
                // Input nodes have no entity; only the DM node maps to this device.
                wNodes[wN] = new SOLNOTECMediaDeviceNode()
                {
                    Entity = null,
                    Name = string.Format("HDMI Input {0:0}", i),
                    ContentAttributes = wAttribs,
                    SubContainerId = null,
                };
                wConnectors[wN] = new SOLNOTECMediaDeviceConnector()
                {
                    Name = string.Format("HDMI Input {0:0}", i),
                    Node = wN,
                    Group = null,
                    SlotLabel = string.Format("HDMI {0:0}", i),
                    Type = SOLNOTECMediaDeviceConnectorType.Hdmi,
                    ContentAttributes = wAttribs
                };
            }

            // finish the DM node and then assign the node, connector to the DM
            var wDMId = "DM";
            wNodes[wDMId] = new SOLNOTECMediaDeviceNode()
            {
                Entity = ControllerId, // map to the IMediaDevice
                Name = "Display",
                ContentAttributes = wAttribs,
                SubContainerId = null,
            };
            // In the routes below, DM can take video and audio from any of the four inputs, using
            // a separate list for audio. The active route starts at Node1 for both.
            modelMedia.nodes = wNodes;
            modelMedia.connectors = wConnectors;

            // ok, construct the routes, just one from the inputs to the DM device
            modelMedia.availableRoutes = new Dictionary<string, SOLNOTECMediaDeviceAvailableRoute>()
            {
                { wDMId, new SOLNOTECMediaDeviceAvailableRoute(){ VideoSources = nodeList, AudioSources = nodeList.ToList() } } // need an audio copy
            };

            // connect HDMI 1 as the node initially, simplest way to have a node assigned
            modelMedia.activeRoutes = new Dictionary<string, SOLNOTECMediaDeviceActiveRoute>()
            {
                { wDMId, new SOLNOTECMediaDeviceActiveRoute(){ Video = nodeList[0], Audio = nodeList[0] } }
            };
        }
        #endregion Create a single Node (Display as Nodes)

        #region routing, power on/off, volume control
        /// <summary>
        /// Only the DM entry is used. Video is preferred, and audio is the fallback when video is
        /// empty. The source must be a known node other than DM itself.
        /// </summary>
        private void onModelRoute(Dictionary<string, SOLNOTECMediaDeviceActiveRoute> routes)
        {
            onConsole?.Invoke(string.Format("`{0}.onModelRoute({1}) called", DeviceType.ExtensionName, routes?.Count ?? 0));
            if (routes == null || !routes.TryGetValue("DM", out SOLNOTECMediaDeviceActiveRoute wNode) || wNode == null)
            {
                return;
            }
            string video = !string.IsNullOrEmpty(wNode.Video) ? wNode.Video : wNode.Audio;
            if (string.IsNullOrEmpty(video) || !modelMedia.nodes.ContainsKey(video) || video == "DM")
            {
                return;
            }
            int wN;
            // Parses the digits after "Node", for example Node3 gives 3 and sends room3. If the
            // parse fails, no string is sent, but the active route below is still updated.
            if (int.TryParse(video.Substring(4), out wN))
            {
                sendString(getInputString(wN));
            }
            // the sink's active route is always just itself
            modelMedia.activeRoutes = new Dictionary<string, SOLNOTECMediaDeviceActiveRoute>()
            {
                { "DM", new SOLNOTECMediaDeviceActiveRoute(){ Video = video, Audio = video } }
            };
            shell.Update();
        }

        /// <summary>
        /// State changes even when sendString aborts, so the model follows the command without a
        /// transport.
        /// </summary>
        private void onModelPower(bool state)
        {
            onConsole?.Invoke(string.Format("`{0}.onModelPower({1}) called", DeviceType.ExtensionName, state));
            sendString(state ? "pwrOn" : "pwrOff");
            modelPower.state = state ? SOLNOTECDevicePowerState.On : SOLNOTECDevicePowerState.Off;
            shell.Update();
        }

        /// <summary>
        /// A new level command first cancels any running repeat. Low stops there without a step.
        /// Any other type steps once, and High also starts a repeat timer, created with 250, that
        /// keeps applying the same change through onTimer.
        /// </summary>
        private void onModelLevel(double change, SOLNOTECCommandFunction type)
        {
            onConsole?.Invoke(string.Format("`{0}.onModelLevel({1},{2}) called", DeviceType.ExtensionName, change, type));
            stopTimer();

            if (type == SOLNOTECCommandFunction.Low)
            {
                return;
            }
            else
            {
                onModelLevel(change);
            }

            if (type == SOLNOTECCommandFunction.High)
            {
                lock (TimerLocker)
                {
                    // Restarts the tick count for each new repeat.
                    TimerCount = 0;
                    Timer = new SOLNOTEC.Support.SOLNOTECTimer(delegate
                    {
                        onTimer(change);
                    }, 250, true, true);
                }
            }
        }

        /// <summary>
        /// Each tick checks under the lock that a repeat is still active, so a tick arriving after
        /// stopTimer does nothing. Tick 41 disposes the timer, so one High command gives at most 40
        /// repeated steps after the first. The step runs outside the lock so that sending and
        /// shell.Update do not hold TimerLocker.
        /// </summary>
        private void onTimer(double change)
        {
            onConsole?.Invoke(string.Format("`{0}.onTimer({1}) called Count: `{2}`", DeviceType.ExtensionName, change, TimerCount));

            lock (TimerLocker)
            {
                if (Timer == null)
                {
                    return;
                }
                if (++TimerCount > 40)
                {
                    Timer.Dispose();
                    Timer = null;
                    return;
                }
            }

            onModelLevel(change);
        }

        /// <summary>
        /// Called before a new level command, on Dispose, and safe when no timer exists.
        /// </summary>
        private void stopTimer()
        {
            onConsole?.Invoke("stopTimer() called");
            lock (TimerLocker)
            {
                Timer?.Dispose();
                Timer = null;
            }
        }

        /// <summary>
        /// A positive change sends volumeUp, and zero or a negative change sends volumeDown, even
        /// at the limits. The level is rounded to two places and clamped to 0 to 1; for example,
        /// 0.99 + 0.02 = 1.01 gives 1.0. Any step also clears mute.
        /// </summary>
        private void onModelLevel(double change)
        {
            onConsole?.Invoke(string.Format("`{0}.onModelLevel({1}) called", DeviceType.ExtensionName, change));

            sendString(change > 0 ? "volumeUp" : "volumeDown");
            modelLevel.relative = Math.Max(0.0, Math.Min(1.0, Math.Round(modelLevel.relative + change, 2)));
            modelLevel.isMuted = false;
            shell.Update();
        }

        private void onModelMute(bool state)
        {
            onConsole?.Invoke(string.Format("`{0}.onModelMute({1}) called", DeviceType.ExtensionName, state));
            sendString(state ? "volumeMuteOn" : "volumeMuteOff");
            modelLevel.isMuted = state;
            shell.Update();
        }

        /// <summary>
        /// Flips the local flag, since no device feedback is read.
        /// </summary>
        private void onModelToggleMute()
        {
            onConsole?.Invoke("onModelToggleMute() called");
            sendString("volumeMuteToggle");
            modelLevel.isMuted = !modelLevel.isMuted;
            shell.Update();
        }
        #endregion routing, power on/off, volume control

        #region Provider ApplyConfigurationItems
        /// <summary>
        /// Skips the end-of-extension step, runs the base handling, sets the transport channel on a
        /// commissioning pass once eDict is empty, and finishes by publishing.
        /// </summary>
        protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            try
            {
                onConsole?.Invoke(string.Format("`{0}.ApplyConfigurationItems: `{1}` : `{2}` called", DeviceType.ExtensionName, action, stepId));
                // have to ignore this event until we are configured
                if (stepId == "ndEndExtensionEvent")
                {
                    return null;
                }
                // COMMISSION - using our own procedure
                base.ApplyConfigurationItems(action, stepId, values);
                // should we process?
                bool wProc = (action == DataDrivenConfigurationController.ApplyConfigurationAction.Commission || action == DataDrivenConfigurationController.ApplyConfigurationAction.Change && stepId == "stepConfigurationGroup");
                // should we set the transport channel?
                if (eDict.Count == 0 && wProc)
                {
                    // Processing happens on Commission, or on Change only for
                    // stepConfigurationGroup, because && binds tighter than || in the condition
                    // above.
                    setTransportID();
                }
                // should we finish?
                if (eDict.Count == 0)
                {
                    // Once eDict is empty, the definition-changed event is raised, the shell is
                    // published and onEnd is called.
                    RaiseDefinitionChangedEvent();
                    shell.Update();
                    onEnd();
                    onConsole?.Invoke("ApplyConfigurationItems complete");
                }
            }
            catch (Exception ex)
            {
                // Even after an exception, the result still comes from
                // handleApplyConfigurationItemsReturn.
                onException("ApplyConfigurationItems", ex);
            }
            return handleApplyConfigurationItemsReturn();
        }
        #endregion Provider ApplyConfigurationItems

        #region Extension Poll Method
        /// <summary>
        /// The poll sends nothing to the display and only republishes the current model state.
        /// </summary>
        public override void onUpdate()
        {
            onConsole?.Invoke("onUpdate() Called");
            // update database with the latest state of the link
            shell.Update();
        }
        #endregion Extension Poll Method

        #region PowerDeviceContract.Provider
        private void onModelOn()
        {
            onModelPower(true);
        }

        private void onModelOff()
        {
            onModelPower(false);
        }

        /// <summary>
        /// Any state other than On turns the display on.
        /// </summary>
        private void onModelToggle()
        {
            onModelPower(modelPower.state != SOLNOTECDevicePowerState.On);
        }
        #endregion PowerDeviceContract.Provider

        #region AudioLevelContract.Provider
        /// <summary>
        /// Both directions use the range step, 0.02 here, with lower negating it.
        /// </summary>
        private void onModelRaise(SOLNOTECCommandFunction type)
        {
            onModelLevel(modelLevel.relativeRange.step, type);
        }

        private void onModelLower(SOLNOTECCommandFunction type)
        {
            onModelLevel(-modelLevel.relativeRange.step, type);
        }

        private void onModelMute()
        {
            onModelMute(true);
        }

        private void onModelUnmute()
        {
            onModelMute(false);
        }
        #endregion AudioLevelContract.Provider
    }
}
