// Stand-in for the PowerPoint program: opens a new presentation of one slide, loads the add-in
// as PowerPoint does, then takes commands on its input that add shapes, select and print.
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace PowerPointHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: PowerPoint.exe <path of the add-in's dll>");
                return 2;
            }
            var app = new Application();
            var addIn = Load(args[0], app);
            Console.WriteLine("PowerPoint stand-in: add-in loaded; commands: text <words>, picture, chart, table, select <n>|text <n>|slide|none, show, quit");
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try { Run(app, line, Console.Out); }
                catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            }
            addIn.OnShutdown();
            return 0;
        }

        /// <summary>Constructs the add-in's [StartupObject] class and runs its lifecycle to Startup.</summary>
        public static IEntryPoint Load(string path, Application app)
        {
            var services = new ServiceContainer();
            services.AddService(typeof(Application), app);
            // The add-in's dll comes from the command line here, and its [StartupObject] class is
            // found by reflection; PowerPoint instead finds a VSTO add-in through its registration
            // and has the VSTO runtime load it.
            var type = Assembly.LoadFrom(path).GetTypes().Single(t => t.IsDefined(typeof(StartupObjectAttribute), false));
            var addIn = (IEntryPoint)Activator.CreateInstance(type, new Factory(), services);
            addIn.Initialize();
            addIn.InitializeDataBindings();
            addIn.FinishInitialization();
            return addIn;
        }

        public static void Run(Application app, string command, TextWriter output)
        {
            var words = command.Trim().Split(new[] { ' ' }, 2);
            var rest = words.Length > 1 ? words[1].Trim() : "";
            var slide = app.ActiveWindow.View.Slide;
            switch (words[0])
            {
                case "text":
                    var box = slide.Shapes.Add(new Shape(slide, "TextBox " + (slide.Shapes.Count + 1)) { HasTextFrame = MsoTriState.msoTrue });
                    box.TextFrame.TextRange.Text = rest;
                    break;
                case "picture":
                    slide.Shapes.Add(new Shape(slide, "Picture " + (slide.Shapes.Count + 1)));
                    break;
                case "chart":
                    slide.Shapes.Add(new Shape(slide, "Chart " + (slide.Shapes.Count + 1)) { HasChart = MsoTriState.msoTrue });
                    break;
                case "table":
                    slide.Shapes.AddTable(3, 3, 0f, 0f, 300f, 120f);
                    break;
                case "select":
                    // A selection is made here by handing the Application a new Selection object;
                    // PowerPoint's Application has no Select method, and there a shape or its text
                    // is selected by calling Select on the shape, a shape range or a text range.
                    if (rest == "none") app.Select(new Selection(PpSelectionType.ppSelectionNone));
                    else if (rest == "slide") app.Select(new Selection(PpSelectionType.ppSelectionSlides));
                    else if (rest.StartsWith("text ")) app.Select(new Selection(PpSelectionType.ppSelectionText, slide.Shapes[int.Parse(rest.Substring(5))]));
                    else app.Select(new Selection(PpSelectionType.ppSelectionShapes, slide.Shapes[int.Parse(rest)]));
                    break;
                case "show":
                    Show(app, output);
                    break;
                default:
                    output.WriteLine("unknown command: " + command);
                    break;
            }
        }

        private static string FileName(string path) => path == null ? "none" : path.Split('\\', '/').Last();

        private static void Show(Application app, TextWriter output)
        {
            var presentation = app.ActivePresentation;
            output.WriteLine("theme {0}, zoom {1}, saved {2}", FileName(presentation.Theme), app.ActiveWindow.View.Zoom, presentation.Saved);
            foreach (Slide slide in presentation.Slides)
            {
                output.WriteLine("slide {0}{1}: layout {2}, colours {3}", slide.SlideIndex, slide == app.ActiveWindow.View.Slide ? " (shown)" : "", slide.Layout, FileName(slide.ColorScheme));
                foreach (Shape shape in slide.Shapes)
                {
                    var text = shape.TextFrame.TextRange;
                    output.WriteLine("  {0}: text \"{1}\", font {2} {3} bold {4}, {5}, rotation {6}, size {7}x{8} at {9},{10}{11}",
                        shape.Name, text.Text, text.Font.Name, text.Font.Size, text.Font.Bold == MsoTriState.msoTrue, text.ParagraphFormat.Alignment,
                        shape.Rotation, shape.Width, shape.Height, shape.Left, shape.Top, shape.Table == null ? "" : ", table style " + shape.Table.Style.Id);
                }
            }
        }
    }
}
