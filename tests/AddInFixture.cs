using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Xunit;
using Device = DeviceService.DeviceService;

namespace IxvoLio.Tests
{
    /// <summary>
    /// The add-in loaded once by the PowerPoint stand-in's host code, connected to the device
    /// service stand-in running in-process on a free port.
    /// </summary>
    public sealed class AddInFixture : IDisposable
    {
        public readonly Application App = new Application();
        public readonly StringWriter DeviceLog = new StringWriter();
        public readonly int Port;
        public readonly IEntryPoint AddIn;
        public Device Device;

        public AddInFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Device = new Device(Port, DeviceLog);
            Device.Start();
            MyWebSocket.host = "ws://localhost:" + Port;
            AddIn = PowerPointHost.Program.Load(typeof(ThisAddIn).Assembly.Location, App);
            Assert.True(WaitFor(0, "tool: cell"), string.Join("\n", Since(0)));
        }

        public string[] Since(int mark)
        {
            lock (DeviceLog) return DeviceLog.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Skip(mark).ToArray();
        }

        /// <summary>The number of lines the device has printed, once it has printed none for 200 ms.</summary>
        public int Mark()
        {
            int count;
            do
            {
                count = Since(0).Length;
                Thread.Sleep(200);
            }
            while (Since(0).Length != count);
            return count;
        }

        public bool WaitFor(int mark, string line) => Until(() => Since(mark).Contains(line));

        public static bool Until(Func<bool> condition, int seconds = 10)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Thread.Sleep(20);
            }
            return true;
        }

        /// <summary>Adds a shape with the host's command and returns it.</summary>
        public Shape Add(string command)
        {
            PowerPointHost.Program.Run(App, command, TextWriter.Null);
            var shapes = App.ActiveWindow.View.Slide.Shapes;
            return shapes[shapes.Count];
        }

        public void Select(PpSelectionType type, params Shape[] shapes) => App.Select(new Selection(type, shapes));

        /// <summary>Sends a device action and waits for the overlay line it makes the add-in report.</summary>
        public bool Turn(string action, string overlay)
        {
            int mark = Mark();
            Device.SendAction(action);
            return WaitFor(mark, "overlay: " + overlay);
        }

        public void Dispose()
        {
            AddIn.OnShutdown();
            Device.Stop();
        }
    }

    [CollectionDefinition("add-in")]
    public class AddInCollection : ICollectionFixture<AddInFixture>
    {
    }
}
