/*
 * Tests the add-in's connection life cycle against the device service: COM automation, the startup
 * handshake, the tool context sent when the selection changes, reconnection after the service
 * restarts, and retrying activation after an INVALID_ARG reply. The checks read the fixture's log
 * lines counted from a mark. AssertActivated checks the handshake order both at load and after a
 * reconnect.
 */
using System;
using System.Linq;
using System.Threading;
using Microsoft.Office.Interop.PowerPoint;
using WebSocketSharp;
using Xunit;
using Device = DeviceService.DeviceService;

namespace IxvoLio.Tests
{
    [Collection("add-in")]
    public class StartTests
    {
        private readonly AddInFixture host;

        public StartTests(AddInFixture host) { this.host = host; }

        [Fact]
        public void ComAutomationObjectRotatesTheSelectedPicture()
        {
            var picture = host.Add("picture");
            host.Select(PpSelectionType.ppSelectionShapes, picture);
            // The automation object is cast to IPowerPointFeatures. Two steps on a new picture
            // rotate it to 10 degrees, so each step is 5 degrees.
            var features = (IPowerPointFeatures)host.AddIn.RequestComAddInAutomationService();
            features.RotateSelectedShape(2);
            Assert.Equal(10f, picture.Rotation);
        }

        [Fact]
        public void LoadActivatesRegistersSubscribesAndReportsCell()
        {
            // Only the first six lines logged since startup are checked, which is the whole
            // activation handshake.
            AssertActivated(host.Since(0).Take(6).ToArray());
        }

        /// <summary>
        /// Asserts the order the add-in guarantees: the ACTION and EVENTS replies are handled on the
        /// socket's thread, so each registration follows its own activation, in either interleaving.
        /// </summary>
        private static void AssertActivated(string[] lines)
        {
            // A line that never appears has index -1, so before is false if either line is missing
            // and the assertion fails.
            Func<string, string, bool> before = (first, then) => Array.IndexOf(lines, first) >= 0 && Array.IndexOf(lines, first) < Array.IndexOf(lines, then);
            const string action = "activate: ACTION garlanix_ms_powerpoint_plugin", events = "activate: EVENTS garlanix_ms_powerpoint_plugin";
            // The joined lines become the failure message, so a wrong ordering shows the whole
            // handshake.
            Assert.True(before(action, "register actions") && before(action, "subscribe actions") && before(events, "register events") && before("register events", "tool: cell"), string.Join("\n", lines));
        }

        [Fact]
        public void SelectionChangesSendTheToolContextOncePerChange()
        {
            var text = host.Add("text words");
            var table = host.Add("table");
            var chart = host.Add("chart");
            var picture = host.Add("picture");
            int mark = host.Mark();
            host.Select(PpSelectionType.ppSelectionSlides);
            host.Select(PpSelectionType.ppSelectionText, text);
            // Selecting the same text twice must not send a second tool line.
            host.Select(PpSelectionType.ppSelectionText, text);
            host.Select(PpSelectionType.ppSelectionShapes, table);
            host.Select(PpSelectionType.ppSelectionShapes, chart);
            host.Select(PpSelectionType.ppSelectionShapes, picture);
            host.Select(PpSelectionType.ppSelectionSlides);
            host.Select(PpSelectionType.ppSelectionShapes, picture);
            host.Select(PpSelectionType.ppSelectionNone);
            // The first selection prints "tool: nothing" unless that was the context already.
            Func<string[]> sent = () => host.Since(mark).SkipWhile(line => line == "tool: nothing").ToArray();
            // The result is not asserted here. If the wait times out, the Equal below shows what
            // actually arrived.
            AddInFixture.Until(() => sent().Length == 7);
            // Nine selections give seven lines: slides and none map to nothing, a picture maps to
            // image, and the repeated text selection adds nothing.
            Assert.Equal(new[] { "tool: text", "tool: table", "tool: chart", "tool: image", "tool: nothing", "tool: image", "tool: nothing" }, sent());
        }

        [Fact]
        public void TheKeepAliveCheckReconnectsToARestartedService()
        {
            host.Device.Stop();
            // The new service reuses the same port and log, so the add-in must reconnect to it
            // without being told about the change.
            host.Device = new Device(host.Port, host.DeviceLog);
            host.Device.Start();
            int mark = host.Mark();
            MyWebSocket.KeepAliveAndReconnect();
            // "tool: cell" comes last in the handshake, so once it appears all six lines are there
            // to check.
            Assert.True(host.WaitFor(mark, "tool: cell"));
            AssertActivated(host.Since(mark).Take(6).ToArray());
        }

        [Fact]
        public void AnInvalidArgReplyToAnActivationSendsBothActivationsAgainAfterFiveSeconds()
        {
            string reply = null;
            // A separate client with the json subprotocol obtains a real INVALID_ARG reply to pass
            // to the add-in.
            using (var client = new WebSocket("ws://localhost:" + host.Port, "json"))
            {
                client.OnMessage += (sender, e) => reply = e.Data;
                client.Connect();
                client.Send("{\"verb\":\"SET\",\"path\":\"/api/v1/integration/activate\",\"payload\":{\"sdkType\":\"NONE\",\"integrationName\":\"test\"}}");
                // The reply is set on the socket's thread and is polled for here.
                Assert.True(AddInFixture.Until(() => reply != null));
            }
            Assert.Contains("INVALID_ARG", reply);
            int mark = host.Mark();
            MyWebSocket.wrapperUpdateUI(reply);
            // After four seconds the ACTION activation must not have been sent yet. The EVENTS
            // activation is awaited first, and ACTION must have followed by then.
            Thread.Sleep(4000);
            Assert.DoesNotContain("activate: ACTION garlanix_ms_powerpoint_plugin", host.Since(mark));
            Assert.True(host.WaitFor(mark, "activate: EVENTS garlanix_ms_powerpoint_plugin"));
            Assert.Contains("activate: ACTION garlanix_ms_powerpoint_plugin", host.Since(mark));
        }
    }
}
