/*
 * Holds the JSON messages exchanged with the dial device's service. The response types are plain
 * property bags whose property names are the keys on the wire. Each request type fixes one path
 * and an anonymous payload through its constructor. Activation comes first, because it yields the
 * integration and instance GUIDs that the register, subscribe, schemes and update requests carry.
 */
using System.Collections.Generic;

// The messages exchanged with the dial device's service.
namespace GarlanixOffice
{
    /// <summary>
    /// One named value for the device's overlay; DeviceService prints only the first entry of
    /// tool_options.
    /// </summary>
    public class ToolOption
    {
        public string name { get; set; }
        public string value { get; set; }
    }

    /// <summary>
    /// An overlay update; DeviceService tells it apart from requests by message_type "tool_update",
    /// which it checks before looking at any path.
    /// </summary>
    public class ToolUpdateRootObject
    {
        public string tool_id { get; set; }
        public string message_type { get; set; }
        public string session_id { get; set; }
        public string show_overlay { get; set; }
        public List<ToolOption> tool_options { get; set; }
    }

    public class TaskOptions
    {
        public string current_tool { get; set; }
        public string current_tool_option { get; set; }
    }

    public class TravaCrownRootObject
    {
        public string message_type { get; set; }
        public string task_id { get; set; }
        public string state { get; set; }
        public int delta { get; set; }
        public int ratchet_delta { get; set; }
        public TaskOptions task_options { get; set; }
        public int device_id { get; set; }
        public int unit_id { get; set; }
        public int feature_id { get; set; }
        public int time_stamp { get; set; }
    }

    public class KirosResult
    {
        public string code { get; set; }
    }

    /// <summary>
    /// Every parameter is a string because DeviceService sends each key=value word as text, so
    /// numeric values such as delta and ratchetDelta still arrive unparsed, and a delta such as
    /// "one" gets through.
    /// </summary>
    public class KirosParameters
    {
        public string taskId { get; set; }
        public string state { get; set; }
        public string delta { get; set; }
        public string ratchetDelta { get; set; }
        public string currentTool { get; set; }
        public string currentToolOption { get; set; }
    }

    public class KirosPayload
    {
        public string sdkType { get; set; }
        public string integrationGuid { get; set; }
        public string instanceGuid { get; set; }
        public string actionId { get; set; }
        public KirosParameters parameters { get; set; }
    }

    /// <summary>
    /// Binds both replies, which carry a result code such as SUCCESS or INVALID_ARG, and
    /// broadcasts, whose verb is BROADCAST and which carry no result.
    /// </summary>
    public class KirosResponseBaseObject
    {
        public string verb { get; set; }
        public string path { get; set; }
        public KirosResult result { get; set; }
        public KirosPayload payload { get; set; }
    }

    /// <summary>A request to the service: {"verb":"SET","path":..,"payload":{..}}.</summary>
    public class KirosRequestBaseObject
    {
        /// <summary>
        /// Protected, so a request is only built through a derived type that fixes its path.
        /// </summary>
        protected KirosRequestBaseObject(string path, object payload)
        {
            this.path = path;
            this.payload = payload;
        }

        public string verb { get; } = "SET";
        public string path { get; }
        public object payload { get; }
    }

    public class KirosActivateSdkObject : KirosRequestBaseObject
    {
        /// <summary>
        /// DeviceService accepts only sdkType ACTION or EVENTS with a non-empty name, and answers
        /// with the integrationGuid and instanceGuid that later requests need.
        /// </summary>
        public KirosActivateSdkObject(string sdkType, string integrationName)
            : base("/api/v1/integration/activate", new { sdkType, integrationName }) { }
    }

    public class KirosRegisterActionsObject : KirosRequestBaseObject
    {
        public KirosRegisterActionsObject(string integrationGuid, string instanceGuid)
            : base("/api/v1/actions/register", new { integrationGuid, instanceGuid }) { }
    }

    public class KirosSubscribeActionObject : KirosRequestBaseObject
    {
        /// <summary>
        /// DeviceService subscribes only an instanceGuid activated as ACTION; device actions then
        /// arrive as broadcasts.
        /// </summary>
        public KirosSubscribeActionObject(string instanceGuid)
            : base("/api/v1/actions/subscribe", new { instanceGuid }) { }
    }

    public class KirosRegisterEventsObject : KirosRequestBaseObject
    {
        public KirosRegisterEventsObject(string integrationGuid, string instanceGuid)
            : base("/api/v1/events/schemes", new { integrationGuid, instanceGuid }) { }
    }

    public class KirosToolChangeObject : KirosRequestBaseObject
    {
        public KirosToolChangeObject(string contextName, string integrationGuid, string instanceGuid)
            : base("/api/v1/events/update", new { integrationGuid, instanceGuid, context = contextName }) { }
    }
}
