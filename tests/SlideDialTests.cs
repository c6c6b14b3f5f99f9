/*
 * End-to-end tests for the add-in's dial handling, run against a live presentation and device
 * service supplied by the shared fixture. Each test either sends an action through host.Device, or
 * calls the add-in's static helpers such as processTasks and UpdateTheme directly, then reads the
 * presentation through the interop objects. Most device tests assert on host.Turn's boolean result
 * before reading state, so the add-in's handling is checked before any assertion on the
 * presentation. Tests that seed the add-in's static last* fields rely on the list-stepping rule: a
 * cleared field starts at index 0, and the last entry wraps around to the first.
 */
using System.Linq;
using Microsoft.Office.Interop.PowerPoint;
using Xunit;

namespace IxvoLio.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, so they can share the single add-in
    /// host and its static state.
    /// </summary>
    [Collection("add-in")]
    public class SlideDialTests
    {
        private readonly AddInFixture host;

        public SlideDialTests(AddInFixture host)
        {
            this.host = host;
            // Clearing the selection here gives every test the same starting context, so its first
            // action resolves against no selected shape.
            host.Select(PpSelectionType.ppSelectionNone);
        }

        /// <summary>
        /// Builds a crown turn action with no tool selected, so the option string alone chooses
        /// theme, colour, layout or font.
        /// </summary>
        private static string Crown(string option, int ratchet) =>
            $"crown_turn_action currentTool=nothing currentToolOption={option} ratchetDelta={ratchet}";

        private Presentation Presentation => host.App.ActivePresentation;

        /// <summary>
        /// Read fresh on each use, so later steps see the slide the window shows at that moment.
        /// </summary>
        private Slide Shown => host.App.ActiveWindow.View.Slide;

        [Fact]
        public void ThemeAppliesThePlaceholderThemesInTurn()
        {
            // With the last theme cleared, the first step lands on index 0 of the list. Here it is
            // sent without waiting on the log and polled with Until; the second step then moves to
            // index 1.
            ThisAddIn.lastTheme = "";
            host.Device.SendAction(Crown("theme", 1));
            Assert.True(AddInFixture.Until(() => Presentation.Theme == ThisAddIn.travaThemeList[0]));
            Assert.True(host.Turn(Crown("theme", 1), "nothing theme = 0"));
            Assert.Equal(ThisAddIn.travaThemeList[1], Presentation.Theme);
        }

        [Fact]
        public void ColourAppliesTheColourSchemesToAllSlides()
        {
            ThisAddIn.lastThemeColor = "";
            Assert.True(host.Turn(Crown("colour", 1), "nothing colour = 0"));
            // Every slide is checked, not only the shown one, because the colour option is
            // expected to reach the whole presentation.
            Assert.All(Presentation.Slides.Cast<Slide>(), slide => Assert.Equal(ThisAddIn.travaThemeColorList[0], slide.ColorScheme));
        }

        [Fact]
        public void LayoutStepsTheShownSlideThroughTheLayoutList()
        {
            // Pinning the shown slide to entry 0 makes one step forward land exactly on entry 1.
            Shown.Layout = ThisAddIn.travaLayoutList[0];
            Assert.True(host.Turn(Crown("layout", 1), "nothing layout = 0"));
            Assert.Equal(ThisAddIn.travaLayoutList[1], Shown.Layout);
        }

        [Fact]
        public void FontSetsTheFirstFontThenTheNextOnEveryTextShape()
        {
            ThisAddIn.lastCustomThemeFont = "";
            // The font object stays live, so reading Name after each turn shows the font that turn
            // applied.
            var text = host.Add("text font").TextFrame.TextRange.Font;
            Assert.True(host.Turn(Crown("font", 1), "nothing font = 0"));
            Assert.Equal(ThisAddIn.travaCustomThemeFontList[0], text.Name);
            Assert.True(host.Turn(Crown("font", 1), "nothing font = 0"));
            Assert.Equal(ThisAddIn.travaCustomThemeFontList[1], text.Name);
        }

        [Fact]
        public void ThumbwheelAndButtonsZoom()
        {
            var view = host.App.ActiveWindow.View;
            view.Zoom = 100;
            // From 100, a thumbwheel start with delta 45 gives 102. A zoomIn press then adds 1,
            // and a zoomOut repeat takes 1 away.
            Assert.True(host.Turn("thumbwheel_turn_action taskId=zoom state=start delta=45", "nothing test05 = 0"));
            Assert.Equal(102, view.Zoom);
            Assert.True(host.Turn("controlid_click_action taskId=zoomIn state=down", "nothing test05 = 0"));
            Assert.Equal(103, view.Zoom);
            Assert.True(host.Turn("controlid_click_action taskId=zoomOut state=repeat", "nothing test05 = 0"));
            Assert.Equal(102, view.Zoom);
        }

        [Fact]
        public void ClicksAndThumbwheelTurnsInOtherStatesAreDropped()
        {
            var view = host.App.ActiveWindow.View;
            view.Zoom = 100;
            host.Device.SendAction("controlid_click_action taskId=zoomIn state=up");
            host.Device.SendAction("thumbwheel_turn_action taskId=zoom state=end delta=30");
            // Only the final zoomOut is awaited. The result, 99 from 100, shows that the up click
            // and the end thumbwheel turn before it changed nothing.
            Assert.True(host.Turn("controlid_click_action taskId=zoomOut state=down", "nothing test05 = 0"));
            Assert.Equal(99, view.Zoom);
        }

        [Fact]
        public void ZoomRoundsAwayFromZeroAndStaysWithinItsLimits()
        {
            var view = host.App.ActiveWindow.View;
            view.Zoom = 100;
            // Worked values: -45 from 100 gives 98, and +1 still moves a whole step, to 99, so
            // small deltas round away from zero. 399 + 45 stops at the upper limit of 400, and 11
            // - 45 stops at the lower limit of 10.
            MyWebSocket.processTasks("zoom", -45);
            Assert.Equal(98, view.Zoom);
            MyWebSocket.processTasks("zoom", 1);
            Assert.Equal(99, view.Zoom);
            view.Zoom = 399;
            MyWebSocket.processTasks("zoom", 45);
            Assert.Equal(400, view.Zoom);
            view.Zoom = 11;
            MyWebSocket.processTasks("zoom", -45);
            Assert.Equal(10, view.Zoom);
        }

        [Fact]
        public void TasksMoveTheSelectionInTheStackingOrder()
        {
            var shape = host.Add("picture");
            host.Add("picture");
            host.Select(PpSelectionType.ppSelectionShapes, shape);
            // A shape's position in the Shapes collection is its stacking order, with 0 at the
            // back.
            int Index() => Shown.Shapes.Cast<Shape>().ToList().IndexOf(shape);
            int start = Index();
            // A zOrder turn with delta 5 moves the shape one place forward. The click tasks then
            // send it to the back (0), forward (1), backward (0) and to the front (Count - 1).
            host.Device.SendAction("thumbwheel_turn_action taskId=zOrder state=start delta=5");
            Assert.True(AddInFixture.Until(() => Index() == start + 1));
            host.Device.SendAction("controlid_click_action taskId=sendToBack state=down");
            Assert.True(AddInFixture.Until(() => Index() == 0));
            host.Device.SendAction("controlid_click_action taskId=bringForward state=down");
            Assert.True(AddInFixture.Until(() => Index() == 1));
            host.Device.SendAction("controlid_click_action taskId=sendBackward state=down");
            Assert.True(AddInFixture.Until(() => Index() == 0));
            host.Device.SendAction("controlid_click_action taskId=bringToFront state=down");
            Assert.True(AddInFixture.Until(() => Index() == Shown.Shapes.Count - 1));
        }

        [Fact]
        public void SaveSavesThePresentation()
        {
            host.Device.SendAction("controlid_click_action taskId=save state=down");
            // Polled, because the save runs on the add-in's side after the click is handled.
            Assert.True(AddInFixture.Until(() => Presentation.Saved));
        }

        [Fact]
        public void ATickMergesOnlyTheRunOfTurnsAtTheHeadOfTheQueue()
        {
            var picture = host.Add("picture");
            host.Select(PpSelectionType.ppSelectionShapes, picture);
            string Turn(string option) =>
                "{\"verb\":\"BROADCAST\",\"path\":\"/api/v1/integration/sdk/action\",\"payload\":{\"actionId\":\"crown_turn_action\",\"parameters\":{\"currentTool\":\"image\",\"currentToolOption\":\"" + option + "\",\"delta\":\"1\",\"ratchetDelta\":\"1\"}}}";
            int mark = host.Mark();
            // The three turns go straight onto the crown queue, so one tick sees them together.
            // The two rotates are split by a size turn, so they are not merged, and each turn gets
            // its own overlay line. Rotation builds up to 5 and then 10, with size 0 between them.
            MyWebSocket.crownObjectList.AddRange(new[] { "rotate", "size", "rotate" }.Select(option => MyWebSocket.kirosMessageProcess(Turn(option))));
            Assert.True(host.WaitFor(mark, "overlay: image rotate = 10"));
            Assert.Equal(new[] { "overlay: image rotate = 5", "overlay: image size = 0", "overlay: image rotate = 10" }, host.Since(mark).Where(line => line.StartsWith("overlay:")));
        }

        [Fact]
        public void ThemeColourLayoutAndFontListsWrapInBothDirections()
        {
            // Each list is seeded at its last entry: a step of +1 wraps to index 0, and -1 wraps
            // back to the last entry.
            ThisAddIn.lastTheme = ThisAddIn.travaThemeList.Last();
            ThisAddIn.UpdateTheme(1);
            Assert.Equal(ThisAddIn.travaThemeList[0], Presentation.Theme);
            ThisAddIn.UpdateTheme(-1);
            Assert.Equal(ThisAddIn.travaThemeList.Last(), Presentation.Theme);

            ThisAddIn.lastThemeColor = ThisAddIn.travaThemeColorList.Last();
            ThisAddIn.UpdateThemeColor(1);
            // Unlike the colour test above, only the shown slide is read here.
            Assert.Equal(ThisAddIn.travaThemeColorList[0], Shown.ColorScheme);
            ThisAddIn.UpdateThemeColor(-1);
            Assert.Equal(ThisAddIn.travaThemeColorList.Last(), Shown.ColorScheme);

            Shown.Layout = ThisAddIn.travaLayoutList.Last();
            ThisAddIn.UpdateLayout(1);
            Assert.Equal(ThisAddIn.travaLayoutList[0], Shown.Layout);
            ThisAddIn.UpdateLayout(-1);
            Assert.Equal(ThisAddIn.travaLayoutList.Last(), Shown.Layout);

            var text = host.Add("text wrap").TextFrame.TextRange.Font;
            ThisAddIn.lastCustomThemeFont = ThisAddIn.travaCustomThemeFontList.Last();
            ThisAddIn.UpdateThemeFont(1);
            Assert.Equal(ThisAddIn.travaCustomThemeFontList[0], text.Name);
            ThisAddIn.UpdateThemeFont(-1);
            Assert.Equal(ThisAddIn.travaCustomThemeFontList.Last(), text.Name);
        }

        [Fact]
        public void SlideHelpersWorkAgainstThePresentation()
        {
            int count = Presentation.Slides.Count;
            ThisAddIn.NewSlide();
            Assert.Equal(count + 1, Presentation.Slides.Count);
            var added = Shown;
            ThisAddIn.DuplicateSlide();
            Assert.Equal(count + 2, Presentation.Slides.Count);
            // The duplicate is added directly after the slide it copies and becomes the shown
            // slide.
            Assert.Equal(added.SlideIndex + 1, Shown.SlideIndex);

            ThisAddIn.SlideShowStartFromCurrent();
            Assert.True(Presentation.SlideShowSettings.Running);

            ThisAddIn.CreateTable();
            // The new table is taken to be the last shape on the slide, and is selected so the
            // style helpers act on it.
            var table = Shown.Shapes[Shown.Shapes.Count];
            host.Select(PpSelectionType.ppSelectionShapes, table);
            // From a new table, one step forward gives LightStyle1Accent3.
            ThisAddIn.CycleTableStyle(1);
            Assert.Equal(ThisAddIn.travaTableStyles.LightStyle1Accent3, table.Table.Style.Id);
            // With the child layout cleared, the first step lands on the list's first style and
            // the next step on its second.
            ThisAddIn.lastChildTableLayout = null;
            ThisAddIn.UpdateChildTable(ThisAddIn.travaTableLightStyle1AccentList, "tableColor", 1);
            Assert.Equal(ThisAddIn.travaTableLightStyle1AccentList[0], table.Table.Style.Id);
            ThisAddIn.UpdateChildTable(ThisAddIn.travaTableLightStyle1AccentList, "tableColor", 1);
            Assert.Equal(ThisAddIn.travaTableLightStyle1AccentList[1], table.Table.Style.Id);

            var text = host.Add("text size").TextFrame.TextRange.Font;
            // From size index 11, one step up gives a 32-point font on the selected text.
            ThisAddIn.lastThemeFontSizeIndex = 11;
            ThisAddIn.UpdateThemeFontSize(1);
            Assert.Equal(32f, text.Size);
        }
    }
}
