/*
 * Connects to a local WebSocket service, activates with it, and turns the device input it
 * broadcasts into edits of the active PowerPoint window. init starts two repeating timers and then
 * calls connectWithManager, which opens the socket and, only for the console session, sends the
 * ACTION and EVENTS activation requests; the SET replies store guids in ThisAddIn and trigger the
 * register, subscribe and tool-change messages. Incoming BROADCAST messages are turned into
 * TravaCrownRootObject entries by kirosMessageProcess and convertKirosToOptionsMessage, and
 * wrapperUpdateUI filters them into crownObjectList from the socket's message handler. Every 70 ms
 * uiRefreshTimer_Elapsed takes the head of that queue, merges it with the following entries of the
 * same kind, and hands one combined event to updateUIWithDeserializedData, which calls
 * PowerPointFeatures, ThisAddIn or processTasks. A 30 second timer rebuilds the socket when it is
 * no longer alive.
 */
using System;
using System.Collections.Generic;
using WebSocketSharp;
using Microsoft.Office.Interop.PowerPoint;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using GarlanixOffice;
using System.Timers;
using System.Runtime.CompilerServices;

namespace IxvoLio
{
    class MyWebSocket
    {

        /// <summary>
        /// Queue of converted device events waiting to be applied. wrapperUpdateUI appends to the
        /// tail from the socket's message handler and uiRefreshTimer_Elapsed consumes from the
        /// head. Both are Synchronized static methods, so they share the one lock on this type;
        /// code touching the public list directly does not take that lock.
        /// </summary>
        public static List<TravaCrownRootObject> crownObjectList = new List<TravaCrownRootObject>();

        // Set string to correct port
        public static string host = "ws://localhost:19010";

        // Init
        static WebSocket client;

        [DllImport("kernel32.dll")]
        public static extern bool ProcessIdToSessionId(uint dwProcessID, int pSessionID);

        /// <summary>
        /// Returns the session id attached to the physical console; connectWithManager compares it
        /// with the session of the current process before sending activation.
        /// </summary>
        [DllImport("Kernel32.dll")]
        public static extern int WTSGetActiveConsoleSessionId();

        /// <summary>
        /// Sends a tool_update message saying that one option of a tool now has a new value, with
        /// the overlay flag set. It is called after the text size changes so the device shows the
        /// resulting size. There is no try block here, so a failed serialization or send reaches
        /// the caller; the text size caller swallows it.
        /// </summary>
        public static void ReportToolOptionDataValueChange(string tool, string toolOption, string value)
        {
            ToolUpdateRootObject tm = new ToolUpdateRootObject()
            {
                tool_id = tool,
                message_type = "tool_update",
                session_id = ThisAddIn.sessionId,
                show_overlay = "true",
                tool_options = new List<ToolOption>()
                {
                    new ToolOption()
                    {
                        // Exactly one option goes in each message, and its value is the string the
                        // caller already formatted.
                        name = toolOption,
                        value = value
                    }
                }
            };

            String e = JsonConvert.SerializeObject(tm);
            // Uses the current static client, so this must run after connectWithManager has
            // created it.
            client.Send(e);

            Trace.TraceInformation("MyWebSocket.ReportToolOptionDataValueChange - Tool:{0}, Tool option:{1}, Value:{2} ", tool, toolOption, value);
        }

        /// <summary>
        /// Tells the service which tool context is active, addressed with the guids stored from the
        /// activation replies. kirosMessageProcess calls it with "cell" or "unsupported" on each
        /// successful schemes reply. Exceptions from serialization or sending are traced and not
        /// rethrown.
        /// </summary>
        public static void toolChange(string contextName)
        {
            try
            {

                Trace.TraceInformation("MyWebSocket.toolChange(): contextName = {0}", contextName);

                // instanceGuidEvents is set only by a successful EVENTS activation reply; while it
                // is empty no context message can be addressed, so the call is dropped with an
                // error trace.
                if (ThisAddIn.instanceGuidEvents == "")
                {
                    Trace.TraceError("ASSERT: MyWebSocket.toolChange instanceGuidEvents is empty. not ready to come here", contextName);
                    return;
                }
                KirosToolChangeObject ktc = new KirosToolChangeObject(contextName, ThisAddIn.integrationGuid, ThisAddIn.instanceGuidEvents);
                String e = JsonConvert.SerializeObject(ktc);
                client.Send(e);

            }
            catch (Exception ex)
            {
                Trace.TraceError("ERROR: MyWebSocket.toolChange - Exception {0}", ex.Message);
            }
        }

        // Function for sending register action for Kros specific actions
        public static void sendRegisterActions()
        {
            try
            {
                Trace.TraceInformation("sendRegisterActions()");
                // Runs after a successful ACTION activation reply, which has just stored
                // integrationGuid and instanceGuidAction; kirosMessageProcess calls it before
                // sendSubscribeAction.
                KirosRegisterActionsObject kraObj = new KirosRegisterActionsObject(ThisAddIn.integrationGuid, ThisAddIn.instanceGuidAction);
                string jsonStr = JsonConvert.SerializeObject(kraObj);
                Trace.TraceInformation("sendRegisterActions() jsonStr = " + jsonStr);
                client.Send(jsonStr);
            }
            catch (Exception e)
            {
                Trace.TraceError("ERROR: sendRegisterActions(): {0}", e.Message);
            }
        }

        // Function for sending subscribe action for Kros specific actions
        public static void sendSubscribeAction()
        {
            try
            {
                Trace.TraceInformation("sendSubscribeAction()");
                // Only the action instance guid is needed; it is already stored because
                // kirosMessageProcess calls this right after sendRegisterActions in the ACTION
                // reply branch.
                KirosSubscribeActionObject ksaObj = new KirosSubscribeActionObject(ThisAddIn.instanceGuidAction);
                string jsonStr = JsonConvert.SerializeObject(ksaObj);
                Trace.TraceInformation("sendSubscribeAction() jsonStr = " + jsonStr);
                client.Send(jsonStr);
            }
            catch (Exception e)
            {
                Trace.TraceError("ERROR: sendSubscribeAction(): {0}", e.Message);
            }
        }

        // Function for sending register action for Kros specific events
        public static void sendRegisterEvents()
        {
            try
            {
                Trace.TraceInformation("sendRegisterEvents()");

                // Called from the EVENTS branch of the activation reply, after integrationGuid and
                // instanceGuidEvents were set from that reply. integrationGuid is shared with the
                // ACTION branch, so whichever reply arrives last leaves its value there.
                KirosRegisterEventsObject kreObj = new KirosRegisterEventsObject(ThisAddIn.integrationGuid, ThisAddIn.instanceGuidEvents);
                string jsonStr = JsonConvert.SerializeObject(kreObj);
                Trace.TraceInformation("sendRegisterEvents() jsonStr = " + jsonStr);
                client.Send(jsonStr);

            }
            catch (Exception e)
            {
                Trace.TraceError("ERROR: sendRegisterEvents(): {0}", e.Message);
            }
        }

        public static void closePowerPoint()
        {
            Trace.TraceInformation("MyWebSocket.closePowerPoint");
        }

        /// <summary>
        /// Called from the socket's OnError handler; it only writes the message to the trace.
        /// </summary>
        public static void displayError(string msg)
        {
            Trace.TraceInformation("MyWebSocket.displayError - message: {0}", msg);
        }

        /// <summary>
        /// Called from the socket's OnOpen handler with a connected-to text; it only traces it.
        /// </summary>
        public static void openUI(string msg)
        {
            Trace.TraceInformation("MyWebSocket.openUI - message: {0}", msg);
        }


        // Function for updating UI on the basis of the crown object received for Kros
        public static void updateUIWithDeserializedData(TravaCrownRootObject crownRootObject)
        {
            // Deactivate plugin message should result in no further action - done for Review Mode
            if (crownRootObject.message_type == "deactivate_plugin")
            {
                return;
            }
            // A fresh PowerPointFeatures is made for each event, and this class keeps no reference
            // to it between calls.
            PowerPointFeatures powerPointFeatures = new PowerPointFeatures();

            try
            {


                // A click reaches here with delta 0 after the merge step, so it is applied as one
                // positive step: a click on task "zoom" gives processTasks("zoom", 1), which
                // rounds 1/30 up to 1 and calls UpdateZoom(1).
                if (crownRootObject.message_type == "controlid_click_event")
                {
                    string taskId = crownRootObject.task_id;
                    int delta = 1;
                    processTasks(taskId, delta);
                }


                // The thumbwheel delta is the sum of the merged run, so several small turns queued
                // within one tick become a single processTasks call.
                if (crownRootObject.message_type == "thumbwheel_turn_event")
                {
                    string taskId = crownRootObject.task_id;
                    int delta = crownRootObject.delta;
                    processTasks(taskId, delta);
                }

                // Crown turns are routed by current_tool and then current_tool_option; any
                // combination not listed below is ignored without a trace.
                if (crownRootObject.message_type == "crown_turn_event")
                {

                    if (crownRootObject.task_options.current_tool == "text")
                    {
                        // textSize uses the raw summed delta, not ratchet_delta: size 18 with a
                        // merged delta of 2 becomes 20, and the new size is reported back through
                        // ReportToolOptionDataValueChange.
                        if (crownRootObject.task_options.current_tool_option == "textSize")
                        {
                            // Reading Selection.TextRange sits outside the inner try, so if it
                            // throws, the outer catch traces the exception.
                            var sel = Globals.ThisAddIn.Application.ActiveWindow.Selection.TextRange;
                            sel.Select();

                            // Any failure while setting the size or reporting it is swallowed here
                            // with no trace, unlike failures caught by the outer catch.
                            try
                            {
                                sel.Font.Size = sel.Font.Size + crownRootObject.delta;
                                ReportToolOptionDataValueChange("text", "textSize", sel.Font.Size.ToString());
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else if (crownRootObject.task_options.current_tool_option == "alignment")
                        {
                            // Alignment, rotation, scaling, table and theme steps act only on
                            // whole ratchet steps; a merged batch with ratchet_delta 0 does
                            // nothing. The return ends the whole method, which has no further work
                            // after this dispatch.
                            if (crownRootObject.ratchet_delta == 0)
                                return;
                            powerPointFeatures.UpdateParagraphAlignment(crownRootObject.ratchet_delta);
                        }
                        else if (crownRootObject.task_options.current_tool_option == "fontWeight")
                        {
                            var sel = Globals.ThisAddIn.Application.ActiveWindow.Selection.TextRange;
                            sel.Select();
                            // Only the sign of the summed delta matters: delta -3 gives msoFalse
                            // and clears bold, while delta 0 or any positive value gives msoTrue.
                            sel.Font.Bold = crownRootObject.delta < 0 ? Microsoft.Office.Core.MsoTriState.msoFalse : Microsoft.Office.Core.MsoTriState.msoTrue;
                        }
                    }
                    else if (crownRootObject.task_options.current_tool == "image")
                    {
                        if (crownRootObject.task_options.current_tool_option == "rotate")
                        {
                            if (crownRootObject.ratchet_delta == 0)
                                return;
                            // Rotates by the number of ratchet steps; the amount per step is
                            // decided inside PowerPointFeatures.
                            powerPointFeatures.RotateSelectedShape(crownRootObject.ratchet_delta);
                        }
                        else if (crownRootObject.task_options.current_tool_option == "size")
                        {
                            if (crownRootObject.ratchet_delta == 0)
                                return;
                            powerPointFeatures.ScaleSelectedShape(crownRootObject.ratchet_delta);

                        }
                    }
                    else if (crownRootObject.task_options.current_tool == "chart")
                    {
                        if (crownRootObject.task_options.current_tool_option == "size")
                        {
                            if (crownRootObject.ratchet_delta == 0)
                                return;
                            // Chart size uses the same ScaleSelectedShape call as image size.
                            powerPointFeatures.ScaleSelectedShape(crownRootObject.ratchet_delta);
                        }
                    }
                    else if (crownRootObject.task_options.current_tool == "table")
                    {
                        if (crownRootObject.task_options.current_tool_option == "tableStyle")
                        {
                            if (crownRootObject.ratchet_delta == 0)
                                return;
                            // The option name is passed along with the steps; tableStyle goes to
                            // the grouped layout call and tableColor to the child layout call.
                            powerPointFeatures.UpdateGroupedTableLayout(crownRootObject.task_options.current_tool_option, crownRootObject.ratchet_delta);
                        }
                        else if (crownRootObject.task_options.current_tool_option == "tableColor")
                        {
                            if (crownRootObject.ratchet_delta == 0)
                                return;
                            powerPointFeatures.UpdateChildTableLayout(crownRootObject.task_options.current_tool_option, crownRootObject.ratchet_delta);
                        }
                    }
                    else if (crownRootObject.task_options.current_tool == "nothing")
                    {
                        // With the tool "nothing", the crown steps through presentation-wide
                        // settings in ThisAddIn, again only on a nonzero ratchet_delta.
                        if (crownRootObject.task_options.current_tool_option == "theme")
                        {
                            if (crownRootObject.ratchet_delta == 0)
                                return;
                            ThisAddIn.UpdateTheme(crownRootObject.ratchet_delta);
                        }
                        else if (crownRootObject.task_options.current_tool_option == "colour")
                        {
                            if (crownRootObject.ratchet_delta == 0)
                                return;
                            ThisAddIn.UpdateThemeColor(crownRootObject.ratchet_delta);
                        }
                        else if (crownRootObject.task_options.current_tool_option == "layout")
                        {
                            if (crownRootObject.ratchet_delta == 0)
                                return;
                            ThisAddIn.UpdateLayout(crownRootObject.ratchet_delta);
                        }
                        else if (crownRootObject.task_options.current_tool_option == "font")
                        {
                            if (crownRootObject.ratchet_delta == 0)
                                return;
                            ThisAddIn.UpdateThemeFont(crownRootObject.ratchet_delta);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions from the PowerPoint calls are traced with full details. The event has
                // already been removed from the queue, so it is not retried.
                Trace.TraceError("MyWebSocket.updateUIWithDeserializedData - Exception {0}", e);
            }
        }

        /// <summary>
        /// Applies a task id from a click or a thumbwheel turn. Only zoom and zOrder look at delta;
        /// the fixed commands ignore it, and an unknown id does nothing.
        /// </summary>
        public static void processTasks(string task, int delta)
        {

            try
            {
                int ratchet_delta = delta;
                switch (task)
                {
                    case "zoom":
                        if (delta == 0)
                            return;
                        // Zoom turns thumbwheel units into zoom steps of 30 units, rounded away
                        // from zero so any movement gives at least one step: delta 45 gives 1.5
                        // and ceiling 2, delta -45 gives floor -2, delta 10 gives 1. The threshold
                        // is a double, so the division keeps its fraction.
                        double threshold = 30;
                        if (delta < 0)
                        {
                            ratchet_delta = (int)Math.Floor(delta / threshold);
                        }
                        else if (delta > 0)
                        {
                            ratchet_delta = (int)Math.Ceiling(delta / threshold);
                        }
                        if (ratchet_delta == 0)
                            return;
                        ThisAddIn.UpdateZoom(ratchet_delta);
                        break;
                    case "zOrder":
                        // zOrder moves one layer per call whatever the size of the turn: any
                        // negative delta sends backward once, any positive delta brings forward
                        // once, and 0 does nothing.
                        if (delta < 0)
                        {
                            ThisAddIn.SendBackward();
                        }
                        else if (delta > 0)
                        {
                            ThisAddIn.BringForward();
                        }
                        break;
                    case "bringToFront":
                        ThisAddIn.BringToFront();
                        break;
                    case "sendToBack":
                        ThisAddIn.SendToBack();
                        break;
                    case "bringForward":
                        ThisAddIn.BringForward();
                        break;
                    case "sendBackward":
                        ThisAddIn.SendBackward();
                        break;
                    case "zoomIn":
                        ThisAddIn.UpdateZoom(1);
                        break;
                    case "zoomOut":
                        ThisAddIn.UpdateZoom(-1);
                        break;

                    // save ignores delta and saves through ThisAddIn.
                    case "save":
                        ThisAddIn.saveDocument();
                        break;


                    default: break;

                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("MyWebSocket.processTasks - Exception {0}", ex);
            }

        }
        // Function for setting a refresh timer for the messages of Kros
        public static void SetupUIRefreshTimer()
        {
            // Refresh/Re-connect setup
            System.Timers.Timer uiRefreshTimer = new System.Timers.Timer(70);
            // Each tick applies at most one merged batch, so a long queue drains over several
            // ticks. The timer repeats because AutoReset is left at its default.
            uiRefreshTimer.Elapsed += uiRefreshTimer_Elapsed;
            uiRefreshTimer.Enabled = true;
            uiRefreshTimer.Start();


            // Every 30 seconds the connection is checked and rebuilt if dead. init starts this
            // before the first connect, so a failed first connect is retried on a later check.
            System.Timers.Timer keepAliveTimer = new System.Timers.Timer(30000);
            keepAliveTimer.Elapsed += keepAliveTimer_Elapsed;
            keepAliveTimer.Enabled = true;
            keepAliveTimer.Start();
        }

        // Function to keed alive and reconnecting if connection is broken.
        public static void KeepAliveAndReconnect()
        {
            // In websocket-sharp, IsAlive sends a ping when the socket is open, so this check can
            // wait on the network.
            if (!client.IsAlive)
            {
                Trace.TraceInformation("KeepAliveAndReconnect() - connection is dead - trying to reconnect");
                // The old socket is closed, so its handlers stop, and discarded before a new one is
                // built. Setting sendContextChange makes the next events/schemes success report the
                // tool as "cell" again.
                client.Close();
                client = null;
                ThisAddIn.sendContextChange = true;
                // The new socket sends activation again when the process is in the console
                // session, and the guids in ThisAddIn are replaced as the new replies arrive.
                connectWithManager();
            }
            else
            {
                Trace.TraceInformation("KeepAliveAndReconnect() - connection is alive");
            }

        }

        // Timer elapsed function
        public static void keepAliveTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            KeepAliveAndReconnect();
        }

        // Timer/Function for Kros
        public static void invalidConnectionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Fires once, 5 s after the service rejected an activation with INVALID_ARG, and sends
            // both activation requests again. Another rejection schedules another timer, so
            // retries repeat every 5 s until no INVALID_ARG comes back.
            sendSessionActivationMessages();
        }

        // Timer/Function for Options. Synchronized with wrapperUpdateUI, so the socket's thread
        // and overlapping ticks never change the queue at the same time.
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void uiRefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {

                // These locals collect the sums of the merged run; for click events both stay 0.
                int delta = 0;
                int ratchet_delta = 0;
                // An empty queue, the usual case between device events, ends the tick.
                if (MyWebSocket.crownObjectList == null || MyWebSocket.crownObjectList.Count == 0)
                    return;
                // The head entry carries the merged sums onward even after it is removed from the
                // list below.
                var crownRootObject = MyWebSocket.crownObjectList[0];
                string currentoption = MyWebSocket.crownObjectList[0].message_type;
                string currentid = MyWebSocket.crownObjectList[0].task_id;

                switch (currentoption)
                {
                    case "crown_turn_event":
                        // combine similar Options tasks crown turns
                        string currenttooloption = MyWebSocket.crownObjectList[0].task_options.current_tool_option;
                        // Each merged entry is removed at index i, which shifts the next entry into
                        // that slot, so i stays put and one pass consumes the contiguous run at the
                        // head of the queue.
                        for (int i = 0; i < MyWebSocket.crownObjectList.Count;)
                        {
                            if (MyWebSocket.crownObjectList[i].message_type == "crown_turn_event")
                            {
                                // Entries merge only while current_tool_option matches the head's;
                                // current_tool is not compared. The head always matches itself, so
                                // each tick removes at least one entry. Example: head textSize
                                // delta 2, then textSize delta 3, then alignment gives one
                                // textSize event with delta 5, and the alignment entry waits for
                                // the next tick.
                                if (currenttooloption != MyWebSocket.crownObjectList[i].task_options.current_tool_option)
                                    break;
                                delta += MyWebSocket.crownObjectList[i].delta;
                                ratchet_delta += MyWebSocket.crownObjectList[i].ratchet_delta;
                                MyWebSocket.crownObjectList.RemoveAt(i);
                            }
                            else break;

                        }
                        break;
                    // Clicks are never merged. Each queued click is applied on its own tick, so a
                    // held button that sends repeat messages gives one action per message.
                    case "controlid_click_event":
                        // same as ZOOM+
                        MyWebSocket.crownObjectList.RemoveAt(0);
                        break;
                    case "thumbwheel_turn_event":
                        // combine similar Kros tasks thumbwheel turns
                        for (int i = 0; i < MyWebSocket.crownObjectList.Count;)
                        {
                            if (MyWebSocket.crownObjectList[i].message_type == "thumbwheel_turn_event")
                            {
                                // Thumbwheel turns merge only while the task id matches the
                                // head's; ratchet_delta is not summed and stays 0 for them.
                                if (currentid != MyWebSocket.crownObjectList[i].task_id)
                                    break;
                                delta += MyWebSocket.crownObjectList[i].delta;
                                MyWebSocket.crownObjectList.RemoveAt(i);
                            }
                            else break;

                        }
                        break;
                    default:
                        // An unrecognised head type discards the whole queue, including later
                        // recognised entries, and the head is still passed on below.
                        MyWebSocket.crownObjectList.Clear();
                        break;

                }


                // Overwrites the head's own values with the sums; when the head is the only entry
                // of its run, this gives back its own numbers.
                crownRootObject.delta = delta;
                crownRootObject.ratchet_delta = ratchet_delta;

                // The PowerPoint work runs while this method still holds the lock, so a
                // wrapperUpdateUI call from the socket's thread waits until it returns.
                updateUIWithDeserializedData(crownRootObject);

            }
            catch (Exception ex)
            {
                Trace.TraceError("MyWebSocket.uiRefreshTimer_Elapsed - Exception {0}", ex);
                Trace.TraceError("Exception caught when processing", ex);
            }

        }

        // Wrapper function for UI refresh for Kros
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void wrapperUpdateUI(string msg)
        {
            // trim msg, parse it, keep count of it and put it in a global variable
            TravaCrownRootObject crownRootObject = kirosMessageProcess(msg);
            // kirosMessageProcess returns null for every frame that is not a supported device
            // broadcast, including activation and registration replies it has already acted on.
            if (crownRootObject == null)
            {
                return;
            }

            // Only three kinds are queued: crown turns whose tool option is not the empty string,
            // clicks in state down or repeat, and thumbwheel turns in state start or continue.
            // Everything else, such as activate_plugin, deactivate_plugin or any other thumbwheel
            // state, is dropped here. && binds tighter than ||, so each type is paired with its
            // own state test.
            if (crownRootObject.message_type == "crown_turn_event" && crownRootObject.task_options.current_tool_option != "" // if crown_turn_event, remove deactivate_plugin as well

                // remove events that you dont care about
                || crownRootObject.message_type == "controlid_click_event" && (crownRootObject.state == "down" || crownRootObject.state == "repeat")
                || crownRootObject.message_type == "thumbwheel_turn_event" && (crownRootObject.state == "start" || crownRootObject.state == "continue"))
            {
                crownObjectList.Add(crownRootObject);
            }


        }


        /// <summary>
        /// Parses one text frame from the service and acts on it by its verb and path. SET replies
        /// drive the activation handshake and produce no result; a BROADCAST from an SDK path with
        /// a supported action id is converted and returned. Every other case is traced and returns
        /// null. An exception is caught here and traced, and the method then returns whatever
        /// result had been built before it, which is null unless the conversion had already
        /// finished.
        /// </summary>
        public static TravaCrownRootObject kirosMessageProcess(string msgJson)
        {
            TravaCrownRootObject crownRootObject = null;
            try
            {

                Trace.TraceInformation("kirosMessageProcess() msgJson = " + msgJson);
                // Deserializes only into the shared base shape. verb, path, result and payload are
                // then read without null checks, so a frame lacking one of them ends in the catch.
                KirosResponseBaseObject msgObj = JsonConvert.DeserializeObject<KirosResponseBaseObject>(msgJson);

                Trace.TraceInformation("kirosMessageProcess() msgJson = " + msgJson);
                Trace.TraceInformation("kirosMessageProcess() msgObj.verb = " + msgObj.verb);
                Trace.TraceInformation("kirosMessageProcess() msgObj.path = " + msgObj.path);

                switch (msgObj.verb)
                {
                    case "OPTIONS":
                        {

                            Trace.TraceInformation("kirosMessageProcess() verb=OPTIONS: msgJson = " + msgJson);
                            break;
                        }
                    case "SET":
                        {
                            Trace.TraceInformation("kirosMessageProcess() verb=SET: msgJson = " + msgJson);
                            // Any code other than SUCCESS stops here; only an INVALID_ARG answer
                            // to activate gets a retry.
                            if (msgObj.result.code != "SUCCESS")
                            {
                                Trace.TraceError("kirosMessageProcess() ERROR case: msgObj.result.code = " + msgObj.result.code);
                                Trace.TraceError("kirosMessageProcess() ERROR case: msgJson = " + msgJson);

                                // Handle return from /api/v1/integration/activate
                                if (msgObj.path == "/api/v1/integration/activate" &&
                                    msgObj.result.code == "INVALID_ARG")
                                {
                                    Trace.TraceInformation("kirosMessageProcess() - INVALID_ARG" + msgObj.ToString());
                                    // A new one-shot timer is made for each rejection; AutoReset
                                    // false makes it fire once, 5 s later, through
                                    // invalidConnectionTimer_Elapsed.
                                    System.Timers.Timer invalidConnectionTimer = new System.Timers.Timer(5000);
                                    invalidConnectionTimer.Elapsed += invalidConnectionTimer_Elapsed;
                                    invalidConnectionTimer.AutoReset = false;
                                    invalidConnectionTimer.Enabled = true;
                                    invalidConnectionTimer.Start();
                                }
                                break;
                            }
                            else
                            {
                                switch (msgObj.path)
                                {
                                    case "/api/v1/events/schemes":
                                        ThisAddIn.lastcontext = "";
                                        if (ThisAddIn.sendContextChange)
                                        {
                                            ThisAddIn.sendContextChange = false;
                                            // first message after activation on powerpoint will set tool as Cell
                                            toolChange("cell");
                                        }
                                        else
                                        {
                                            // Later schemes replies, and the first one when
                                            // sendContextChange was not set, report "unsupported".
                                            toolChange("unsupported");
                                        }
                                        break;
                                    case "/api/v1/integration/activate":
                                        // The reply's sdkType tells which of the two activation
                                        // requests it answers. Each branch stores its instance
                                        // guid in a separate field and then sends that side's
                                        // registration.
                                        switch (msgObj.payload.sdkType)
                                        {
                                            case "ACTION":
                                                ThisAddIn.integrationGuid = msgObj.payload.integrationGuid;
                                                ThisAddIn.instanceGuidAction = msgObj.payload.instanceGuid;



                                                // For the action side, registration is sent before
                                                // the subscription, in this order.
                                                sendRegisterActions();

                                                sendSubscribeAction();
                                                break;
                                            case "EVENTS":
                                                ThisAddIn.integrationGuid = msgObj.payload.integrationGuid;
                                                ThisAddIn.instanceGuidEvents = msgObj.payload.instanceGuid;

                                                sendRegisterEvents();
                                                break;
                                            default:
                                                Trace.TraceError("ASSERT: kirosMessageProcess() unexpected default case: msgObj.payload.sdkType = " + msgObj.payload.sdkType);
                                                Trace.TraceError("ASSERT: kirosMessageProcess() unexpected default case: msgJson = " + msgJson);
                                                break;
                                        }
                                        break;
                                    case "/api/v1/events/update":
                                        // An update reply is only traced.
                                        Trace.TraceInformation("ASSERT: kirosMessageProcess() unexpected default case: msgObj.payload.sdkType = " + msgObj.payload.sdkType);
                                        break;
                                    default:
                                        Trace.TraceError("ASSERT: kirosMessageProcess() unexpected default case: msgObj.path = " + msgObj.path);
                                        Trace.TraceError("ASSERT: kirosMessageProcess() unexpected default case: msgJson = " + msgJson);
                                        break;
                                }
                            }
                            break;
                        }
                    case "BROADCAST":
                        {
                            Trace.TraceInformation("kirosMessageProcess() verb=BROADCAST: msgJson = " + msgJson);
                            // Only SDK paths carry device actions; a BROADCAST on any other path
                            // is traced and ignored.
                            if (msgObj.path.StartsWith("/api/v1/integration/sdk/"))
                            {
                                Trace.TraceInformation("kirosMessageProcess() msgObj.payload.actionId = " + msgObj.payload.actionId);
                                switch (msgObj.payload.actionId)
                                {
                                    // Recived action id's that we're interested in
                                    //    activate_plugin  : wave in/hand over (when tracking) to region where Kros can observe : only for "cells/grid" plugin
                                    //    deactivate_plugin: significant movement sideways away from Kros (will stop tracking)    : only for "cells/grid" plugin
                                    //    crown_touch_event: finger touch on Crown
                                    //    crown_turn_action: rotate of Crown
                                    //    controlid_click_action: Buttons down clicks from Kros(ZOOM+, ZOOM-)
                                    //    thumbwheel_turn_action: rotate of thumbwheel
                                    case "activate_plugin":
                                    case "deactivate_plugin":
                                    case "crown_touch_event":
                                    case "crown_turn_action":
                                    case "controlid_click_action":
                                    case "thumbwheel_turn_action":
                                    case "crown_touch_action":

                                        // These ids are converted, but
                                        // convertKirosToOptionsMessage keeps activate_plugin,
                                        // deactivate_plugin and crown_touch_event unchanged, and
                                        // wrapperUpdateUI later keeps only turn and click types.
                                        Trace.TraceInformation("Convert to Options compatible object");
                                        crownRootObject = convertKirosToOptionsMessage(msgObj);
                                        break;
                                    // Recived action id's that we're NOT interested in (ignore)
                                    //    crown_press_event = long press of Crown
                                    //    crown_start_turn: fast rotate of Crown, start work on tool
                                    //    crown_end_turn: end fast rotate of Crown, end work on tool
                                    case "crown_press_event":
                                    case "crown_start_turn":
                                    case "crown_end_turn":

                                        Trace.TraceError("ASSERT: kirosMessageProcess() unsupported case: msgObj.payload.actionId = " + msgObj.payload.actionId);
                                        Trace.TraceError("ASSERT: kirosMessageProcess() unexpected default case: msgJson = " + msgJson);
                                        break;
                                    // Received action Id's that we're NOT supporting
                                    //    test_task - button with UI "Task" (diacritics on "A" top left corner)
                                    //    test_tool- button UI "TOOL >" (means current tool we are editing) at center of action ring
                                    //    test_text  - text area in center of action ring
                                    //    test_end - button in top right corner of action ring (upper case N)
                                    case "test_task":
                                    case "test_tool":
                                    case "test_text":
                                    case "test_end":

                                        Trace.TraceError("ASSERT: kirosMessageProcess() unsupported case: msgObj.payload.actionId = " + msgObj.payload.actionId);
                                        Trace.TraceError("ASSERT: kirosMessageProcess() unexpected default case: msgJson = " + msgJson);
                                        break;
                                    // Received action id that are Ignored (since Zoom only supports "down" and "repeat")
                                    //  controlid_gesture_event: zoom getsture up/dow
                                    //  thumbwheel_status_event: thumbwheel touch event
                                    case "controlid_gesture_event":
                                    case "thumbwheel_status_event":

                                        Trace.TraceError("ASSERT: kirosMessageProcess() unsupported case: msgObj.payload.actionId = " + msgObj.payload.actionId);
                                        Trace.TraceError("ASSERT: kirosMessageProcess() unexpected default case: msgJson = " + msgJson);
                                        break;
                                    // Received action id that are NOT documented by Kros - JUST IN CASE
                                    default:

                                        Trace.TraceError("ASSERT: kirosMessageProcess() unexpected default case: msgObj.payload.actionId = " + msgObj.payload.actionId);
                                        Trace.TraceError("ASSERT: kirosMessageProcess() unexpected default case: msgJson = " + msgJson);
                                        break;
                                }

                            }
                            else
                            {
                                Trace.TraceError("ASSERT: kirosMessageProcess() unexpected path case: msgJson = " + msgJson);
                            }
                            break;
                        }
                    default:
                        {
                            Trace.TraceError("ASSERT: kirosMessageProcess() unexpected default case: msgJson = " + msgJson);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("EXCEPTION: kirosMessageProcess(): errMsg = " + ex.Message);
            }

            // Null unless the BROADCAST branch converted a message.
            return crownRootObject;
        }



        /// <summary>
        /// Builds the queue's message shape from a device broadcast. It copies the action id, task
        /// id and state, plus the numeric strings and tool fields where present, then renames the
        /// action ids to the matching event ids. If parsing a number fails, the exception is traced
        /// and the partly filled object is still returned.
        /// </summary>
        public static TravaCrownRootObject convertKirosToOptionsMessage(KirosResponseBaseObject msgObj)
        {
            TravaCrownRootObject toCrownRootObject = null;

            try
            {

                // Deserializing this small JSON text gives an object whose task_options is already
                // an empty instance, so the tool fields below can be set without a null check;
                // Json.NET accepts the unquoted property name.
                toCrownRootObject = JsonConvert.DeserializeObject<TravaCrownRootObject>("{task_options:{}}");

                toCrownRootObject.message_type = msgObj.payload.actionId;
                toCrownRootObject.task_id = msgObj.payload.parameters.taskId;
                toCrownRootObject.state = msgObj.payload.parameters.state;
                // delta and ratchetDelta arrive as strings and are parsed only when present:
                // "delta":"-4" becomes -4, and a missing ratchetDelta leaves ratchet_delta as the
                // empty object was created.
                if (msgObj.payload.parameters.delta != null)
                {
                    toCrownRootObject.delta = Int32.Parse(msgObj.payload.parameters.delta);
                }
                if (msgObj.payload.parameters.ratchetDelta != null)
                {
                    toCrownRootObject.ratchet_delta = Int32.Parse(msgObj.payload.parameters.ratchetDelta);

                }
                if (msgObj.payload.parameters.currentTool != null)
                {
                    toCrownRootObject.task_options.current_tool = msgObj.payload.parameters.currentTool;

                }
                if (msgObj.payload.parameters.currentToolOption != null)
                {
                    toCrownRootObject.task_options.current_tool_option = msgObj.payload.parameters.currentToolOption;

                }

                //
                // Options needs messages in this format, so convert it to this form
                //

                if (toCrownRootObject.message_type.Equals("controlid_click_action"))
                {
                    // These renames give the names that wrapperUpdateUI and
                    // updateUIWithDeserializedData test for; a null action id makes Equals throw
                    // into the catch.
                    toCrownRootObject.message_type = "controlid_click_event";

                }

                if (toCrownRootObject.message_type.Equals("thumbwheel_turn_action"))
                {
                    toCrownRootObject.message_type = "thumbwheel_turn_event";

                }

                if (toCrownRootObject.message_type.Equals("crown_touch_action"))
                {
                    toCrownRootObject.message_type = "crown_touch_event";

                }

                if (toCrownRootObject.message_type.Equals("crown_turn_action"))
                {
                    toCrownRootObject.message_type = "crown_turn_event";

                }

                // Options-only parameters, required for embeded device_id's: 
                //   "device_id"
                //   "unit_id" (for MX Creative Console it identifies numeric name of device serial num)
                //   "feature_id"
                //   "time_stamp"
                toCrownRootObject.device_id = 11111;
                toCrownRootObject.unit_id = 22222;
                toCrownRootObject.feature_id = 33333;
                toCrownRootObject.time_stamp = 44444;
            }
            catch (Exception ex)
            {
                Trace.TraceError("EXCEPTION: convertKirosToOptionsMessage(): errMsg = " + ex.Message);
            }

            return toCrownRootObject;
        }



        // Connection with Kros
        public static void connectWithManager()
        {
            try
            {
                // The socket asks for the json subprotocol. The new socket replaces the static
                // client before any handler is attached, so every send method uses it from here
                // on.
                string[] subprotocols = { "json" };
                client = new WebSocket(host, subprotocols);

                // OnOpen and OnError only trace through openUI and displayError; OnMessage feeds
                // every text frame into wrapperUpdateUI on websocket-sharp's receiving thread.
                client.OnOpen += (ss, ee) =>
                    MyWebSocket.openUI(String.Format("Connected to {0} successfully",
                   host));
                client.OnError += (ss, ee) =>
                {
                    MyWebSocket.displayError("Error: " + ee.Message);
                };
                client.OnMessage += (ss, ee) =>
                {
                    wrapperUpdateUI(ee.Data);
                };
                // Connect is the synchronous websocket-sharp call, so activation below is
                // attempted only after the handshake has finished or failed.
                client.Connect();

                //CHECK IF ACTIVE SESSION
                int consoleSessionId = WTSGetActiveConsoleSessionId();

                // Activation is sent only when this process runs in the console session. Otherwise
                // the socket stays open but is not activated, and because KeepAliveAndReconnect
                // reacts only to a dead socket, it is not activated later either.
                if (Process.GetCurrentProcess().SessionId == consoleSessionId)
                {
                    // We are running in the active user session on the local machine, where the call was made.
                    // This is no check for services running in session 0 - window manager can launch on session 1-N
                    sendSessionActivationMessages();
                }
                else
                {
                    // No operation on a not the active user session...
                    Trace.TraceInformation("Inactive user session. Skipping connect");
                }

            }
            catch (Exception e)
            {
                // Failures while creating, connecting or sending are traced. client may then hold
                // a socket that is not open, which the keep-alive check finds on its next tick.
                Trace.TraceError("EXCEPTION: connectWithManager(): " + e.Message);
            }
        }

        // Activation function
        public static void sendSessionActivationMessages()
        {
            Trace.TraceInformation("sendSessionActivationMessages() - start");

            // Two activation requests go out with the same plugin name, ACTION first and then
            // EVENTS; kirosMessageProcess matches the replies by sdkType, not by order.
            KirosActivateSdkObject actionObj = new KirosActivateSdkObject("ACTION", "garlanix_ms_powerpoint_plugin");
            string actionStr = JsonConvert.SerializeObject(actionObj);
            Trace.TraceInformation("sendSessionActivationMessages() actionStr = " + actionStr);
            // These sends are not wrapped in a try, so a failure reaches the caller:
            // connectWithManager's catch, or the timer callback when a retry is running.
            client.Send(actionStr);

            // Device UP/Down - KrosEvents object request
            KirosActivateSdkObject eventsObj = new KirosActivateSdkObject("EVENTS", "garlanix_ms_powerpoint_plugin");
            string eventsStr = JsonConvert.SerializeObject(eventsObj);
            Trace.TraceInformation("sendSessionActivationMessages() eventsStr = " + eventsStr);
            client.Send(eventsStr);

        }

        // Initialise the function
        public static void init()
        {
            try
            {
                // The timers start before the first connect, so the 70 ms ticks find an empty
                // queue until events arrive, and the keep-alive can retry a failed first connect.
                // Exceptions are discarded here without a trace.
                SetupUIRefreshTimer();
                connectWithManager();
            }
            catch (Exception)
            {
            }
        }

    }
}
