/*
 * Drives the loaded add-in end to end. Most tests add a shape through the host and select it. They
 * then send a crown turn as a device action and check two things: the overlay text, in the form
 * DeviceService prints a tool update, and the change to the shape. Others call PowerPointFeatures'
 * stepping methods directly to pin the wrap-around rules, or feed the socket handlers a hand-built
 * broadcast to check zero ratchets, bad deltas and concurrent turns.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Xunit;

namespace IxvoLio.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel with each other, so they take turns with
    /// the one host and its single window selection.
    /// </summary>
    [Collection("add-in")]
    public class SelectionDialTests
    {
        private readonly AddInFixture host;

        public SelectionDialTests(AddInFixture host) { this.host = host; }

        /// <summary>
        /// Builds a line in the form DeviceService.SendAction parses: the action id, then key=value
        /// words that arrive as string parameters.
        /// </summary>
        private static string Crown(string tool, string option, int ratchet, int delta = 1) =>
            $"crown_turn_action currentTool={tool} currentToolOption={option} delta={delta} ratchetDelta={ratchet}";

        private Shape Selected(string command, PpSelectionType type = PpSelectionType.ppSelectionShapes)
        {
            var shape = host.Add(command);
            host.Select(type, shape);
            return shape;
        }

        [Fact]
        public void TextSizeAddsTheDeltaInPointsAndReportsTheNewSize()
        {
            var font = Selected("text size", PpSelectionType.ppSelectionText).TextFrame.TextRange.Font;
            float size = font.Size;
            // Delta, not ratchet, drives the size: a delta of 4 over one step must add exactly 4
            // points, for example 18 to 22 from the stub's default font.
            Assert.True(host.Turn(Crown("text", "textSize", 1, 4), "text textSize = " + (size + 4)));
            Assert.Equal(size + 4, font.Size);
        }

        [Fact]
        public void AlignmentStepsToTheNextAlignment()
        {
            var paragraph = Selected("text align", PpSelectionType.ppSelectionText).TextFrame.TextRange.ParagraphFormat;
            // From the stub's default ppAlignLeft, one step must land on ppAlignCenter, while the
            // overlay reports 0.
            Assert.True(host.Turn(Crown("text", "alignment", 1), "text alignment = 0"));
            Assert.True(AddInFixture.Until(() => paragraph.Alignment == PpParagraphAlignment.ppAlignCenter));
        }

        [Fact]
        public void FontWeightMakesTheTextBold()
        {
            var font = Selected("text bold", PpSelectionType.ppSelectionText).TextFrame.TextRange.Font;
            host.Device.SendAction(Crown("text", "fontWeight", 1));
            Assert.True(AddInFixture.Until(() => font.Bold == MsoTriState.msoTrue));
        }

        [Fact]
        public void RotateTurnsAPictureFiveDegreesPerStep()
        {
            var picture = Selected("picture");
            // Two ratchet steps at five degrees each give 10 from the stub's rotation of 0.
            Assert.True(host.Turn(Crown("image", "rotate", 2), "image rotate = 10"));
            Assert.Equal(10f, picture.Rotation);
        }

        [Fact]
        public void SizeScalesAPictureAboutItsCentre()
        {
            var picture = Selected("picture");
            // From the stub's 100-point default size, five steps must give 110. The stub's
            // ScaleWidth moves Left by (110 - 100) * 1 / 2, so -5 shows scaling from the middle,
            // keeping the centre in place.
            Assert.True(host.Turn(Crown("image", "size", 5), "image size = 0"));
            Assert.Equal(new[] { 110f, 110f, -5f, -5f }, new[] { picture.Width, picture.Height, picture.Left, picture.Top });
        }

        [Fact]
        public void SizeScalesAChart()
        {
            var chart = Selected("chart");
            // Minus five steps shrink 100 to 90, and the chart is reported under the image tool's
            // overlay name.
            Assert.True(host.Turn(Crown("chart", "size", -5), "image size = 0"));
            Assert.Equal(new[] { 90f, 90f }, new[] { chart.Width, chart.Height });
        }

        [Fact]
        public void TableStyleMovesToTheSameShadeInTheNextFamily()
        {
            var table = Selected("table").Table;
            Assert.True(host.Turn(Crown("table", "tableStyle", 1), "table tableStyle = 0"));
            Assert.Equal(PowerPointFeatures.travaTableMediumStyle3List[1], table.Style.Id);
        }

        [Fact]
        public void TableColorMovesToTheNextShadeInTheFamily()
        {
            var table = Selected("table").Table;
            Assert.True(host.Turn(Crown("table", "tableColor", 1), "table tableColor = 0"));
            Assert.Equal(PowerPointFeatures.travaTableMediumStyle2List[2], table.Style.Id);
        }

        /// <summary>Applies shade y of family x to the selected table, steps, and returns where it lands.</summary>
        private Tuple<int, int> Step(Table table, Action<int> step, int x, int y, int ratchet)
        {
            table.ApplyStyle(PowerPointFeatures.getColorString(x, y), true);
            step(ratchet);
            return PowerPointFeatures.getCurrent(table.Style.Id);
        }

        [Fact]
        public void TableStyleStepsPairIntoAndOutOfTheFourShadeFamilyAndWrap()
        {
            var table = Selected("table").Table;
            Action<int> step = ratchet => new PowerPointFeatures().UpdateGroupedTableLayout("tableStyle", ratchet);
            // Family 10 holds only four shades, so steps into and out of it pair shades. Shade 2
            // of family 9 meets shade 1 of family 10, which meets shade 2 of family 0, each pair
            // both ways.
            Assert.Equal(Tuple.Create(10, 1), Step(table, step, 9, 2, 1));
            Assert.Equal(Tuple.Create(0, 2), Step(table, step, 10, 1, 1));
            Assert.Equal(Tuple.Create(9, 2), Step(table, step, 10, 1, -1));
            Assert.Equal(Tuple.Create(10, 1), Step(table, step, 0, 2, -1));
            // Shade 1 of family 9 passes over family 10 to family 0, while at shade 0 families
            // wrap straight from 10 to 0 and back.
            Assert.Equal(Tuple.Create(0, 1), Step(table, step, 9, 1, 1));
            Assert.Equal(Tuple.Create(9, 1), Step(table, step, 0, 1, -1));
            Assert.Equal(Tuple.Create(0, 0), Step(table, step, 10, 0, 1));
            Assert.Equal(Tuple.Create(10, 0), Step(table, step, 0, 0, -1));
        }

        [Fact]
        public void TableColorWrapsWithinTheFamily()
        {
            var table = Selected("table").Table;
            Action<int> step = ratchet => new PowerPointFeatures().UpdateChildTableLayout("tableColor", ratchet);
            // Family 10 wraps after shade 3 and family 0 after shade 6, in both directions.
            Assert.Equal(Tuple.Create(10, 0), Step(table, step, 10, 3, 1));
            Assert.Equal(Tuple.Create(10, 3), Step(table, step, 10, 0, -1));
            Assert.Equal(Tuple.Create(0, 0), Step(table, step, 0, 6, 1));
            Assert.Equal(Tuple.Create(0, 6), Step(table, step, 0, 0, -1));
        }

        [Fact]
        public void AlignmentWrapsAtBothEnds()
        {
            var paragraph = Selected("text wrap", PpSelectionType.ppSelectionText).TextFrame.TextRange.ParagraphFormat;
            // Justify is the last alignment, so stepping forward wraps to left and stepping back
            // from left returns to justify.
            paragraph.Alignment = PpParagraphAlignment.ppAlignJustify;
            new PowerPointFeatures().UpdateParagraphAlignment(1);
            Assert.Equal(PpParagraphAlignment.ppAlignLeft, paragraph.Alignment);
            new PowerPointFeatures().UpdateParagraphAlignment(-1);
            Assert.Equal(PpParagraphAlignment.ppAlignJustify, paragraph.Alignment);
        }

        private static string Broadcast(string parameters) =>
            "{\"verb\":\"BROADCAST\",\"path\":\"/api/v1/integration/sdk/action\",\"payload\":{\"actionId\":\"crown_turn_action\",\"parameters\":{" + parameters + "}}}";

        [Fact]
        public void ARatchetOfZeroChangesNothingAndADeltaThatIsNoNumberIsDropped()
        {
            var table = Selected("table").Table;
            string style = table.Style.Id;
            // Uses the same parse-then-apply pair as a socket message, but a ratchet of 0 must
            // leave the style as it was.
            MyWebSocket.updateUIWithDeserializedData(MyWebSocket.kirosMessageProcess(Broadcast("\"currentTool\":\"table\",\"currentToolOption\":\"tableStyle\",\"delta\":\"1\",\"ratchetDelta\":\"0\"")));
            Assert.Equal(style, table.Style.Id);
            var picture = Selected("picture");
            // A delta that is no number must be dropped without rotating; the real turn that
            // follows must give exactly 5, so nothing was applied and handling carried on.
            MyWebSocket.wrapperUpdateUI(Broadcast("\"currentTool\":\"image\",\"currentToolOption\":\"rotate\",\"delta\":\"one\",\"ratchetDelta\":\"1\""));
            Assert.True(host.Turn(Crown("image", "rotate", 1), "image rotate = 5"));
            Assert.Equal(5f, picture.Rotation);
        }

        [Fact]
        public void TurnsQueuedWhileTicksRunAreAllApplied()
        {
            var font = Selected("text queue", PpSelectionType.ppSelectionText).TextFrame.TextRange.Font;
            float size = font.Size;
            string turn = Broadcast("\"currentTool\":\"text\",\"currentToolOption\":\"textSize\",\"delta\":\"1\",\"ratchetDelta\":\"1\"");
            // Five thousand concurrent calls of one textSize step each must all land, raising the
            // size by exactly 5000, so no turn is lost while earlier ones run.
            Parallel.For(0, 5000, i => MyWebSocket.wrapperUpdateUI(turn));
            Assert.True(AddInFixture.Until(() => font.Size == size + 5000), "size " + font.Size);
        }

        [Fact]
        public void ATableStepWithoutATableReportsNull()
        {
            Selected("picture");
            // With only a picture selected, a table step must still report, with null in place of
            // a value.
            Assert.True(host.Turn(Crown("table", "tableStyle", 1), "table tableStyle = null"));
        }
    }
}
