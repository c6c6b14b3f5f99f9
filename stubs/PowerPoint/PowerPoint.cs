// Stand-in for PowerPoint's object model (Microsoft.Office.Interop.PowerPoint): plain classes that
// hold the state the add-in reads and sets, with only the members it uses. Not PowerPoint.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSelectionType { ppSelectionNone = 0, ppSelectionSlides = 1, ppSelectionShapes = 2, ppSelectionText = 3 }

    public enum PpParagraphAlignment { ppAlignLeft = 1, ppAlignCenter = 2, ppAlignRight = 3, ppAlignJustify = 4 }

    public enum PpSlideLayout
    {
        ppLayoutTitle = 1, ppLayoutChartAndText = 6, ppLayoutChart = 8, ppLayoutClipartAndText = 10,
        ppLayoutTitleOnly = 11, ppLayoutBlank = 12, ppLayoutLargeObject = 15, ppLayoutObject = 16,
        ppLayoutMediaClipAndText = 18, ppLayoutFourObjects = 24, ppLayoutClipArtAndVerticalText = 26,
        ppLayoutTwoObjects = 29, ppLayoutSectionHeader = 33, ppLayoutComparison = 34,
        ppLayoutContentWithCaption = 35, ppLayoutPictureWithCaption = 36
    }

    public delegate void EApplication_WindowSelectionChangeEventHandler(Selection Sel);

    public class Application
    {
        /// <summary>
        /// A fixed value here; PowerPoint reports the version actually installed.
        /// </summary>
        public string Version => "16.0";
        public Presentation ActivePresentation { get; } = new Presentation();
        public DocumentWindow ActiveWindow => ActivePresentation.Windows[1];
        public event EApplication_WindowSelectionChangeEventHandler WindowSelectionChange;

        /// <summary>Sets the selection of the active window and raises WindowSelectionChange.</summary>
        public void Select(Selection selection)
        {
            ActiveWindow.Selection = selection;
            WindowSelectionChange?.Invoke(selection);
        }
    }

    public class Presentation
    {
        public Slides Slides { get; }
        public DocumentWindows Windows { get; }
        public SlideShowSettings SlideShowSettings { get; } = new SlideShowSettings();
        public string Theme { get; private set; }
        public bool Saved { get; private set; }

        public Presentation()
        {
            Slides = new Slides(this);
            Windows = new DocumentWindows(new DocumentWindow());
            Slides.AddSlide(1, new CustomLayout(PpSlideLayout.ppLayoutTitle)).Select();
        }

        /// <summary>
        /// Only records the file name for printing; PowerPoint reads the theme file and applies it
        /// to the slides.
        /// </summary>
        public void ApplyTheme(string FileName) => Theme = FileName;

        /// <summary>
        /// Only sets Saved; PowerPoint writes the presentation to its file.
        /// </summary>
        public void Save() => Saved = true;
    }

    public class SlideShowSettings
    {
        public bool Running { get; private set; }

        /// <summary>Starts the show on its first slide.</summary>
        public SlideShowWindow Run()
        {
            Running = true;
            return new SlideShowWindow();
        }
    }

    public class SlideShowWindow
    {
        public SlideShowView View { get; } = new SlideShowView();
    }

    public class SlideShowView
    {
        public int CurrentSlideIndex { get; private set; } = 1;

        public void GotoSlide(int Index) => CurrentSlideIndex = Index;
    }

    public class DocumentWindows
    {
        private readonly DocumentWindow window;

        public DocumentWindows(DocumentWindow window) { this.window = window; }

        public DocumentWindow this[int index] => index == 1 ? window : throw new ArgumentOutOfRangeException(nameof(index));
    }

    public class DocumentWindow
    {
        public Selection Selection { get; set; } = new Selection(PpSelectionType.ppSelectionNone);
        public View View { get; } = new View();
    }

    public class View
    {
        public int Zoom { get; set; } = 100;
        public Slide Slide { get; set; }
    }

    public class Selection
    {
        public PpSelectionType Type { get; }
        public ShapeRange ShapeRange { get; }

        public Selection(PpSelectionType type, params Shape[] shapes)
        {
            Type = type;
            ShapeRange = new ShapeRange(shapes);
        }

        public TextRange TextRange => Type == PpSelectionType.ppSelectionText
            ? ShapeRange[1].TextFrame.TextRange
            : throw new InvalidOperationException("The selection holds no text.");
    }

    public class CustomLayout
    {
        public PpSlideLayout Layout { get; }

        public CustomLayout(PpSlideLayout layout) { Layout = layout; }
    }

    /// <summary>A 1-based collection, as Office's are.</summary>
    public class Items<T> : IEnumerable
    {
        internal readonly List<T> list = new List<T>();

        public int Count => list.Count;

        public T this[int index] => list[index - 1];

        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class Slides : Items<Slide>
    {
        private readonly Presentation presentation;

        public Slides(Presentation presentation) { this.presentation = presentation; }

        /// <summary>
        /// Index is ignored and every slide is returned; PowerPoint returns only the slides that
        /// Index names.
        /// </summary>
        public SlideRange Range(object Index) => new SlideRange(list.ToArray());

        public Slide AddSlide(int Index, CustomLayout pCustomLayout)
        {
            var slide = new Slide(presentation) { Layout = pCustomLayout.Layout };
            list.Insert(Index - 1, slide);
            return slide;
        }
    }

    public class SlideRange
    {
        private readonly Slide[] slides;

        public SlideRange(params Slide[] slides) { this.slides = slides; }

        /// <summary>
        /// Only stores the file name on each slide; PowerPoint loads the colour scheme from the
        /// file.
        /// </summary>
        public void ApplyThemeColorScheme(string ThemeColorSchemeFileName)
        {
            foreach (var slide in slides) slide.ColorScheme = ThemeColorSchemeFileName;
        }

        /// <summary>
        /// Selects only the first slide; PowerPoint selects every slide in the range.
        /// </summary>
        public void Select() => slides[0].Select();
    }

    public class Slide
    {
        internal readonly Presentation presentation;

        public Slide(Presentation presentation) { this.presentation = presentation; Shapes = new Shapes(this); }

        public Shapes Shapes { get; }
        public PpSlideLayout Layout { get; set; }
        public MsoBackgroundStyleIndex BackgroundStyle { get; set; }
        public string ColorScheme { get; set; }
        public int SlideIndex => presentation.Slides.list.IndexOf(this) + 1;
        public CustomLayout CustomLayout => new CustomLayout(Layout);

        /// <summary>Inserts a copy of this slide after it, as PowerPoint does.</summary>
        public SlideRange Duplicate()
        {
            var copy = presentation.Slides.AddSlide(SlideIndex + 1, CustomLayout);
            copy.BackgroundStyle = BackgroundStyle;
            copy.ColorScheme = ColorScheme;
            foreach (Shape shape in Shapes) copy.Shapes.Add(shape.CopyTo(copy));
            return new SlideRange(copy);
        }

        /// <summary>Shows this slide and selects it.</summary>
        public void Select()
        {
            var window = presentation.Windows[1];
            window.View.Slide = this;
            window.Selection = new Selection(PpSelectionType.ppSelectionSlides);
        }
    }

    /// <summary>A slide's shapes in stacking order, back to front.</summary>
    public class Shapes : Items<Shape>
    {
        private readonly Slide slide;

        public Shapes(Slide slide) { this.slide = slide; }

        public Shape Add(Shape shape)
        {
            list.Add(shape);
            return shape;
        }

        /// <summary>
        /// NumRows and NumColumns are ignored and the table holds no cells; PowerPoint builds a
        /// table of that size.
        /// </summary>
        public Shape AddTable(int NumRows, int NumColumns, float Left, float Top, float Width, float Height)
        {
            return Add(new Shape(slide, "Table " + (Count + 1)) { Table = new Table(), Left = Left, Top = Top, Width = Width, Height = Height });
        }
    }

    public class Shape
    {
        internal Slide slide;

        public Shape(Slide slide, string name)
        {
            this.slide = slide;
            Name = name;
            TextFrame = new TextFrame(this);
        }

        public string Name { get; set; }
        public TextFrame TextFrame { get; private set; }
        public MsoTriState HasTextFrame { get; set; } = MsoTriState.msoFalse;
        public Table Table { get; set; }
        public MsoTriState HasTable => Table != null ? MsoTriState.msoTrue : MsoTriState.msoFalse;
        public MsoTriState HasChart { get; set; } = MsoTriState.msoFalse;
        public float Rotation { get; set; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; } = 100f;
        public float Height { get; set; } = 100f;

        internal Shape CopyTo(Slide target)
        {
            var copy = (Shape)MemberwiseClone();
            copy.TextFrame = new TextFrame(copy);
            copy.TextFrame.TextRange.CopyFrom(TextFrame.TextRange);
            if (Table != null) copy.Table = new Table { Style = { Id = Table.Style.Id } };
            copy.slide = target;
            return copy;
        }
    }

    public class TextFrame
    {
        public TextFrame(Shape shape) { TextRange = new TextRange(shape); }

        public TextRange TextRange { get; }
        public MsoTriState HasText => TextRange.Text != "" ? MsoTriState.msoTrue : MsoTriState.msoFalse;
    }

    public class TextRange
    {
        private readonly Shape shape;

        public TextRange(Shape shape) { this.shape = shape; }

        public string Text { get; set; } = "";
        public Font Font { get; } = new Font();
        public ParagraphFormat ParagraphFormat { get; } = new ParagraphFormat();
        public int IndentLevel { get; set; } = 1;

        /// <summary>Makes this text the selection, without raising WindowSelectionChange.</summary>
        public void Select()
        {
            shape.slide.presentation.Windows[1].Selection = new Selection(PpSelectionType.ppSelectionText, shape);
        }

        internal void CopyFrom(TextRange other)
        {
            Text = other.Text;
            IndentLevel = other.IndentLevel;
            Font.Name = other.Font.Name;
            Font.Size = other.Font.Size;
            Font.Bold = other.Font.Bold;
            ParagraphFormat.Alignment = other.ParagraphFormat.Alignment;
        }
    }

    public class Font
    {
        public string Name { get; set; } = "Calibri";
        public float Size { get; set; } = 18f;
        public MsoTriState Bold { get; set; } = MsoTriState.msoFalse;
    }

    public class ParagraphFormat
    {
        public PpParagraphAlignment Alignment { get; set; } = PpParagraphAlignment.ppAlignLeft;
    }

    public class TableStyle
    {
        public string Id { get; set; }
    }

    public class Table
    {
        /// <summary>PowerPoint's default style for a new table.</summary>
        public TableStyle Style { get; } = new TableStyle { Id = "{5C22544A-7EE6-4342-B048-85BDC9FD1C3A}" };

        /// <summary>
        /// SaveFormatting is ignored here; in PowerPoint it decides whether the table keeps its
        /// existing formatting.
        /// </summary>
        public void ApplyStyle(string StyleID, bool SaveFormatting)
        {
            if (string.IsNullOrEmpty(StyleID)) throw new ArgumentException("The style id is empty.", nameof(StyleID));
            Style.Id = StyleID;
        }
    }

    /// <summary>The selected shapes; a text selection holds the shape with the text.</summary>
    public class ShapeRange
    {
        private readonly Shape[] shapes;

        public ShapeRange(Shape[] shapes) { this.shapes = shapes; }

        public int Count => shapes.Length;
        public Shape this[int index] => shapes[index - 1];
        public MsoTriState HasTable => this[1].HasTable;
        public MsoTriState HasChart => this[1].HasChart;
        public Table Table => this[1].Table ?? throw new InvalidOperationException("The shape holds no table.");

        public float Rotation
        {
            get => this[1].Rotation;
            set { foreach (var shape in shapes) shape.Rotation = value; }
        }

        public void ZOrder(MsoZOrderCmd ZOrderCmd)
        {
            foreach (var shape in shapes)
            {
                var order = shape.slide.Shapes.list;
                int index = order.IndexOf(shape);
                order.RemoveAt(index);
                switch (ZOrderCmd)
                {
                    case MsoZOrderCmd.msoBringToFront: index = order.Count; break;
                    case MsoZOrderCmd.msoSendToBack: index = 0; break;
                    case MsoZOrderCmd.msoBringForward: index = Math.Min(index + 1, order.Count); break;
                    case MsoZOrderCmd.msoSendBackward: index = Math.Max(index - 1, 0); break;
                }
                order.Insert(index, shape);
            }
        }

        /// <summary>Scales each shape's width by Factor about the point that fScale names.</summary>
        public void ScaleWidth(float Factor, MsoTriState RelativeToOriginalSize, MsoScaleFrom fScale)
        {
            // RelativeToOriginalSize is ignored and the current width is always the base;
            // PowerPoint can scale a picture from its original size instead.
            foreach (var shape in shapes)
            {
                float width = shape.Width * Factor;
                shape.Left -= (width - shape.Width) * (int)fScale / 2f;
                shape.Width = width;
            }
        }

        /// <summary>
        /// Ignores RelativeToOriginalSize as ScaleWidth does.
        /// </summary>
        public void ScaleHeight(float Factor, MsoTriState RelativeToOriginalSize, MsoScaleFrom fScale)
        {
            foreach (var shape in shapes)
            {
                float height = shape.Height * Factor;
                shape.Top -= (height - shape.Height) * (int)fScale / 2f;
                shape.Height = height;
            }
        }
    }
}
