// Stand-in for the dial device's service: a WebSocket server on the add-in's port, subprotocol json,
// that answers the add-in's requests, prints what it receives, and sends typed device actions
// to every subscribed connection. Not the device's software.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace DeviceService
{
    public class DeviceService
    {
        private readonly WebSocketServer server;
        private readonly TextWriter log;
        private readonly Dictionary<string, string> integrationGuids = new Dictionary<string, string>();
        private readonly Dictionary<string, string> instanceSdkTypes = new Dictionary<string, string>();
        private readonly HashSet<string> subscribed = new HashSet<string>();

        public DeviceService(int port, TextWriter log)
        {
            this.log = log;
            server = new WebSocketServer(port);
            server.AddWebSocketService<Connection>("/", connection => { connection.Protocol = "json"; connection.Service = this; });
        }

        public void Start() => server.Start();

        public void Stop() => server.Stop();

        private void Print(string line)
        {
            lock (log) log.WriteLine(line);
        }

        /// <summary>Sends "actionId key=value ..." as a BROADCAST to every subscribed connection.</summary>
        public void SendAction(string line)
        {
            var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            var parameters = new JObject();
            foreach (var pair in words.Skip(1).Select(word => word.Split(new[] { '=' }, 2)))
                parameters[pair[0]] = pair.Length > 1 ? pair[1] : "";
            var message = new JObject
            {
                ["verb"] = "BROADCAST",
                ["path"] = "/api/v1/integration/sdk/action",
                ["payload"] = new JObject { ["actionId"] = words[0], ["parameters"] = parameters }
            }.ToString(Newtonsoft.Json.Formatting.None);
            string[] ids;
            lock (subscribed) ids = subscribed.ToArray();
            foreach (var id in ids) server.WebSocketServices["/"].Sessions.SendTo(message, id);
        }

        internal void Receive(Connection connection, string json)
        {
            var request = JObject.Parse(json);
            if ((string)request["message_type"] == "tool_update")
            {
                var option = request["tool_options"][0];
                Print($"overlay: {request["tool_id"]} {option["name"]} = {option["value"]}");
                return;
            }
            var path = (string)request["path"];
            var payload = request["payload"] as JObject ?? new JObject();
            lock (subscribed)
            {
                instanceSdkTypes.TryGetValue((string)payload["instanceGuid"] ?? "", out var sdkType);
                switch (path)
                {
                    case "/api/v1/integration/activate":
                        var type = (string)payload["sdkType"];
                        var name = (string)payload["integrationName"];
                        if ((type != "ACTION" && type != "EVENTS") || string.IsNullOrEmpty(name))
                        {
                            Print($"activate refused: {type} {name}");
                            Reply(connection, path, "INVALID_ARG", new JObject());
                            break;
                        }
                        if (!integrationGuids.ContainsKey(name)) integrationGuids[name] = Guid.NewGuid().ToString();
                        var instanceGuid = Guid.NewGuid().ToString();
                        instanceSdkTypes[instanceGuid] = type;
                        Print($"activate: {type} {name}");
                        Reply(connection, path, "SUCCESS", new JObject { ["sdkType"] = type, ["integrationGuid"] = integrationGuids[name], ["instanceGuid"] = instanceGuid });
                        break;
                    case "/api/v1/actions/register":
                        Print("register actions");
                        break;
                    case "/api/v1/actions/subscribe":
                        if (sdkType != "ACTION")
                        {
                            Print("subscribe refused: no ACTION activation");
                            break;
                        }
                        subscribed.Add(connection.ID);
                        Print("subscribe actions");
                        break;
                    case "/api/v1/events/schemes":
                        Print(sdkType == "EVENTS" ? "register events" : "register events refused: no EVENTS activation");
                        Reply(connection, path, sdkType == "EVENTS" ? "SUCCESS" : "INVALID_ARG", new JObject());
                        break;
                    case "/api/v1/events/update":
                        Print($"tool: {payload["context"]}");
                        Reply(connection, path, "SUCCESS", new JObject { ["sdkType"] = "EVENTS" });
                        break;
                    default:
                        Print("unknown request: " + json);
                        break;
                }
            }
        }

        private static void Reply(Connection connection, string path, string code, JObject payload)
        {
            connection.Post(new JObject
            {
                ["verb"] = "SET",
                ["path"] = path,
                ["result"] = new JObject { ["code"] = code },
                ["payload"] = payload
            }.ToString(Newtonsoft.Json.Formatting.None));
        }

        internal void Closed(Connection connection)
        {
            lock (subscribed) subscribed.Remove(connection.ID);
        }

        public static int Main(string[] args)
        {
            var service = new DeviceService(args.Length > 0 ? int.Parse(args[0]) : 19010, Console.Out);
            service.Start();
            Console.WriteLine("device service stand-in: listening; type <actionId> key=value ... to send an action");
            string line;
            while ((line = Console.ReadLine()) != null) service.SendAction(line);
            service.Stop();
            return 0;
        }
    }

    public class Connection : WebSocketBehavior
    {
        internal DeviceService Service;

        internal void Post(string data) => Send(data);

        protected override void OnMessage(MessageEventArgs e) => Service.Receive(this, e.Data);

        protected override void OnClose(CloseEventArgs e) => Service.Closed(this);
    }
}
