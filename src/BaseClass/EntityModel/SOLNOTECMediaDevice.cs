/*
 * Plain data types that describe a device's media side: its nodes and connectors, the sources each
 * sink can take, the active route for each sink, and how well it suits display and speaker roles.
 * The dictionaries in SOLNOTECMediaDevice are keyed by name and stay null until set. The device
 * model publishes activeRoutes as sink=video text and passes the route command to onRoute.
 */
using System;
using System.Collections.Generic;

namespace SOLNOTEC.BaseClass.EntityModel
{
    public enum SOLNOTECMediaDeviceContentAttribute
    {
        Video,
        Audio,
    }

    public enum SOLNOTECMediaDeviceConnectorType
    {
        Hdmi,
    }

    public enum SOLNOTECMediaContentContextSuitability
    {
        Primary,
        Secondary,
    }

    public class SOLNOTECMediaDeviceNode
    {
        public string Entity { get; set; }

        public string Name { get; set; }

        public List<SOLNOTECMediaDeviceContentAttribute> ContentAttributes { get; set; }

        public string SubContainerId { get; set; }
    }

    public class SOLNOTECMediaDeviceConnector
    {
        public string Name { get; set; }

        public string Node { get; set; }

        public string Group { get; set; }

        public string SlotLabel { get; set; }

        public SOLNOTECMediaDeviceConnectorType Type { get; set; }

        public List<SOLNOTECMediaDeviceContentAttribute> ContentAttributes { get; set; }
    }

    public class SOLNOTECMediaDeviceAvailableRoute
    {
        public List<string> VideoSources { get; set; }

        public List<string> AudioSources { get; set; }
    }

    public class SOLNOTECMediaDeviceActiveRoute
    {
        /// <summary>
        /// Only Video appears in the published activeRoutes text; Audio is not published.
        /// </summary>
        public string Video { get; set; }

        public string Audio { get; set; }
    }

    /// <summary>
    /// The nodes, connectors and routes of a device, by name, and the callback that the host's
    /// route command reaches.
    /// </summary>
    public class SOLNOTECMediaDevice
    {
        public bool hasNodeSubContainers { get; set; }

        public Dictionary<string, SOLNOTECMediaDeviceNode> nodes { get; set; }

        public Dictionary<string, SOLNOTECMediaDeviceConnector> connectors { get; set; }

        public Dictionary<string, SOLNOTECMediaDeviceAvailableRoute> availableRoutes { get; set; }

        /// <summary>
        /// Keyed by sink; a null route publishes as "sink=" because Update reads r.Value?.Video.
        /// </summary>
        public Dictionary<string, SOLNOTECMediaDeviceActiveRoute> activeRoutes { get; set; }

        /// <summary>
        /// Receives a one-entry map: "display=hdmi1" gives key display with Video and Audio both
        /// hdmi1.
        /// </summary>
        public Action<Dictionary<string, SOLNOTECMediaDeviceActiveRoute>> onRoute;
    }

    /// <summary>
    /// How well a device suits each part of a room's media.
    /// </summary>
    public class SOLNOTECMediaContentContext
    {
        public bool hasMicrophone { get; set; }

        public bool hasVideoCamera { get; set; }

        /// <summary>
        /// Primary unless set, as it is the enum's zero value.
        /// </summary>
        public SOLNOTECMediaContentContextSuitability videoDisplay { get; set; }

        public SOLNOTECMediaContentContextSuitability speaker { get; set; }
    }
}
