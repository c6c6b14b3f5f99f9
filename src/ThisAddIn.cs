using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Win32;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace IxvoLio
{
    [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObjectAttribute(0)]
    [System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class ThisAddIn : Microsoft.Office.Tools.AddInBase
    {
        /* initialize index of current tab  */
        public static int tabIndex = 1;
        public static int styleIndex = 1;
        public static int formulaIndex = 1;
        public static List<string> travaThemeList = new List<string>();
        public static List<string> travaThemeColorList = new List<string>();
        public static List<string> travaThemeFontList = new List<string>();
        public static List<string> travaCustomThemeFontList = new List<string>();
        public static List<float> travaCustomThemeFontSizeList = new List<float> { 8f, 9f, 10f, 10.5f, 11f, 12f, 14f, 16f, 18f, 20f, 24f, 28f, 32f, 36f, 40f, 44f, 48f, 54f, 60f, 66f, 72f, 80f, 88f, 96f };
        public static List<PpSlideLayout> travaLayoutList = new List<PpSlideLayout>();

        public static List<string> travaTableLightStyle1AccentList = new List<string> { travaTableStyles.LightStyle1Accent1, travaTableStyles.LightStyle1Accent2, travaTableStyles.LightStyle1Accent3, travaTableStyles.LightStyle1Accent4 };

        public static string appVersion;
        public static int applicationVersion;
        public static bool start_flag = true;
        public static bool style_flag = true;
        public static bool sendContextChange = true;

        public PowerPointFeatures powerPointFeatures;

        // static informations about currently selected power point object and values we can change
        public static string lastTheme = "";
        public static string lastThemeColor = "";
        public static string lastCustomThemeFont = "";
        public static string lastThemeFont = "";
        public static string lastParentTableLayout;
        public static string lastChildTableLayout;
        public static int lastThemeFontSizeIndex = 11;
        public static string integrationGuid = "";
        public static string instanceGuidAction = "";
        public static string instanceGuidEvents = "";
        public static string sessionId = "";
        public static string lastcontext = "";

        //text
        public static PpParagraphAlignment lastParagraphAlignment = PpParagraphAlignment.ppAlignLeft;
        public static PpSlideLayout lastLayout = PpSlideLayout.ppLayoutBlank;
        public static List<PpParagraphAlignment> paragraphAlignmentList = new List<PpParagraphAlignment>();

        public static class toolNames {            
            public static string nothing { get { return "nothing"; } }
            public static string text { get { return "text"; } }
            public static string image { get { return "image"; } }
            public static string table { get { return "table"; } }
            public static string chart { get { return "chart"; } }
        }

        public static class travaTableStyles
        {
            public static string LightStyle1Accent1 { get { return "{3B4B98B0-60AC-42C2-AFA5-B58CD77FA1E5}"; } }
            public static string LightStyle1Accent2 { get { return "{0E3FDE45-AF77-4B5C-9715-49D594BDF05E}"; }}
            public static string LightStyle1Accent3 { get { return "{C083E6E3-FA7D-4D7B-A595-EF9225AFEA82}"; }}
            public static string LightStyle1Accent4 { get { return "{D27102A9-8310-4765-A935-A1911B00CA55}"; }}
        }

        protected override object RequestComAddInAutomationService()
        {
            try
            {
                if (powerPointFeatures == null)
                {
                    powerPointFeatures = new PowerPointFeatures();
                }
                return powerPointFeatures;
            }
            catch (Exception)
            {
            }
            return powerPointFeatures;
        }

        public void startWebSocketClient()
        {
            MyWebSocket.init();
        }

        private static string ThemeColorPath
        {
            get
            {
                string appVersion = Globals.ThisAddIn.Application.Version;
                string regPath = string.Concat(@"Software\Microsoft\Office\" + appVersion + @"\PowerPoint\Security\Trusted Locations\Location3",
                    "\\", "Theme Colors");

                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(regPath))
                {
                    return (string)key.GetValue("ColorPath");
                }
            }
        }

        static string GetDefaultThemePathLocation()
        {
            switch (applicationVersion)
            {
                case 14:
                    return "Document Themes 14";
                case 15:
                    return "Document Themes 15";
                default:
                    return @"root\Document Themes 16";
            }
        }

        static string GetDefaultThemePath()
        {
            return Environment.ExpandEnvironmentVariables("%ProgramFiles%") + @"\Microsoft Office\" + GetDefaultThemePathLocation() + @"\";
        }

        private static string ThemePath
        {
            get
            {
                try
                {
                    string appVersion = Globals.ThisAddIn.Application.Version;
                    string regPath = @"Software\Microsoft\Office\" + appVersion + @"\PowerPoint\Security\Trusted Locations\Location3";

                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey(regPath))
                    {
                        string path = (string) key.GetValue("Path");
                        
                        if (Directory.Exists(path))
                        {
                            return path; }
                        return GetDefaultThemePath();
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceInformation("Error while reading ThemePath" + ex.Message);
                }
                return GetDefaultThemePath();   
            }
        }

        public void BuildLayoutList()
        {
            travaLayoutList.Add(PpSlideLayout.ppLayoutTitle);
            travaLayoutList.Add(PpSlideLayout.ppLayoutObject);
            travaLayoutList.Add(PpSlideLayout.ppLayoutSectionHeader);
            travaLayoutList.Add(PpSlideLayout.ppLayoutTwoObjects);
            travaLayoutList.Add(PpSlideLayout.ppLayoutComparison);
            travaLayoutList.Add(PpSlideLayout.ppLayoutTitleOnly);
            travaLayoutList.Add(PpSlideLayout.ppLayoutBlank);
            travaLayoutList.Add(PpSlideLayout.ppLayoutContentWithCaption);
            travaLayoutList.Add(PpSlideLayout.ppLayoutPictureWithCaption);
            travaLayoutList.Add(PpSlideLayout.ppLayoutChart);
            travaLayoutList.Add(PpSlideLayout.ppLayoutChartAndText);
            travaLayoutList.Add(PpSlideLayout.ppLayoutClipartAndText);
            travaLayoutList.Add(PpSlideLayout.ppLayoutClipArtAndVerticalText);
            travaLayoutList.Add(PpSlideLayout.ppLayoutFourObjects);
            travaLayoutList.Add(PpSlideLayout.ppLayoutLargeObject);
            travaLayoutList.Add(PpSlideLayout.ppLayoutMediaClipAndText);            
        }
        
        private void BuildThemeList()
        {
            string[] filePaths = Directory.GetFiles(ThemePath, "*.thmx", SearchOption.TopDirectoryOnly);
            travaThemeList.Clear();
            for (int i = 0; i < filePaths.Length; i++)
            {
                travaThemeList.Add(filePaths[i]);
            }
        }
        
        private void BuildColorList()
        {
            string[] filePaths = Directory.GetFiles(ThemePath + @"Theme Colors", "*.xml", SearchOption.TopDirectoryOnly);
            travaThemeColorList.Clear();
            for (int i = 0; i < filePaths.Length; i++)
            {
                travaThemeColorList.Add(filePaths[i]);
            }
        }

        public void BuildCustomThemeFontList()
        {
            travaCustomThemeFontList.Add("Calibri Light");
            travaCustomThemeFontList.Add("Cambria");
            travaCustomThemeFontList.Add("Calibri");
            travaCustomThemeFontList.Add("Arial");
            travaCustomThemeFontList.Add("Corbel");
            travaCustomThemeFontList.Add("Candara");
            travaCustomThemeFontList.Add("Franklin Gothic");
            travaCustomThemeFontList.Add("Century Gothic");
            travaCustomThemeFontList.Add("Georgia");
            travaCustomThemeFontList.Add("Garamond");            
        }

        public void BuildParagraphAlignmentList()
        {
            paragraphAlignmentList.Add(PpParagraphAlignment.ppAlignLeft);
            paragraphAlignmentList.Add(PpParagraphAlignment.ppAlignCenter);
            paragraphAlignmentList.Add(PpParagraphAlignment.ppAlignRight);
            paragraphAlignmentList.Add(PpParagraphAlignment.ppAlignJustify);
        }

        private void BuildThemeFontList()
        {
            string[] filePaths = Directory.GetFiles(ThemePath + @"Theme Fonts", "*.xml", SearchOption.TopDirectoryOnly);
            travaThemeFontList.Clear();
            foreach (var path in filePaths)
            {
                travaThemeFontList.Add(path);
            }
        }

        private static void UpdateToolChange(PpSelectionType selType, string contextname)
        {
            if (lastcontext != contextname)
            {
                MyWebSocket.toolChange(contextname);                
                lastcontext = contextname;
            }
        }

        void Application_WindowSelectionChangeEvent(Selection Sel)
        {
            if (Sel.Type == 0)
            {
                UpdateToolChange(Sel.Type, toolNames.nothing);
                return;
            }
            else if (Sel.Type == PpSelectionType.ppSelectionText)
            {
                if (Sel.ShapeRange != null)
                {                                     
                    if (Sel.ShapeRange.HasTable == MsoTriState.msoTrue)
                    {
                        UpdateToolChange(Sel.Type, toolNames.table);
                        Trace.TraceInformation("ThisAddIn.Application_WindowSelectionChangeEvent - Has table");                        
                        return;
                    }
                    if (Sel.TextRange.Text != "")
                    {
                        UpdateToolChange(Sel.Type, toolNames.text);
                        return;
                    }
                    {
                        UpdateToolChange(Sel.Type, toolNames.nothing);
                        return;
                    }
                }
            }
            else if (Sel.Type == PpSelectionType.ppSelectionShapes)
            {
                    if (Sel.ShapeRange.HasTable == MsoTriState.msoTrue)
                    {
                        UpdateToolChange(Sel.Type, toolNames.table);
                        Trace.TraceInformation("ThisAddIn.Application_WindowSelectionChangeEvent - Has table");
                        return;
                    }                                 
                    else if (Sel.ShapeRange.HasChart == MsoTriState.msoTrue)
                    {
                        UpdateToolChange(Sel.Type, toolNames.chart);
                        return;
                    }
                    else
                    {
                        UpdateToolChange(Sel.Type, toolNames.image);
                        return;
                    }
            }
            else if (Sel.Type == PpSelectionType.ppSelectionSlides)
            {
                UpdateToolChange(Sel.Type, toolNames.nothing);
                return;
            }
            else
            {
                UpdateToolChange(Sel.Type, toolNames.nothing);
            }
        }

        public static void modifyTravaText()
        {            
            
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            applicationVersion = int.Parse(Application.Version.Split('.')[0]);
            BuildLayoutList();
            BuildThemeList();
            BuildColorList();
            BuildCustomThemeFontList();
            BuildParagraphAlignmentList();
            BuildThemeFontList();
            PowerPointFeatures.setColor();
            Application.WindowSelectionChange += Application_WindowSelectionChangeEvent;
            startWebSocketClient();
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {

        }

        public static void UpdateTextContext()
        {
            PowerPoint.Application app = Globals.ThisAddIn.Application;

            if (app.ActivePresentation.Slides.Count > 0)
            {
                PowerPoint.Slide slide = (PowerPoint.Slide)app.ActiveWindow.View.Slide;
                foreach (PowerPoint.Shape sh in slide.Shapes)
                {
                    MessageBox.Show(sh.Name);
                    if (sh.HasTextFrame == MsoTriState.msoTrue)
                    {
                        if (sh.TextFrame.HasText == MsoTriState.msoTrue)
                        {
                            var textRange = sh.TextFrame.TextRange;
                            textRange.Font.Size = 100f;
                            textRange.IndentLevel = 2;
                        }
                    }
                }
            }
        }

        public static void CreateTable()
        {
            PowerPoint.Application app = Globals.ThisAddIn.Application;
            PowerPoint.Slide slide = (PowerPoint.Slide)app.ActiveWindow.View.Slide;
            slide.Shapes.AddTable(3, 3, 10f, 10f, 50f, 50f);
        }

        
        /** Next jumping layout
         */
        public static void UpdateLayout(int ratchet_delta)
        {
            PowerPoint.Application app = Globals.ThisAddIn.Application;

            PowerPoint.Slide slide = (PowerPoint.Slide)app.ActiveWindow.View.Slide;

            PowerPoint.PpSlideLayout currentLayout = slide.Layout;

            try
            {
                int max = travaLayoutList.Count;
                int newIdx = -1;
                bool found = false;
                for (int i = 0; i < travaLayoutList.Count; ++i)
                {
                    if (travaLayoutList[i] == currentLayout)
                    {
                        if (ratchet_delta > 0)
                        {
                            newIdx = i + 1;
                            if (newIdx >= max)
                            {
                                newIdx = 0;
                            }
                        }
                        else if (ratchet_delta < 0)
                        {
                            newIdx = i - 1;
                            if (newIdx < 0)
                            {
                                newIdx = max - 1;
                            }
                        }
                        if (newIdx < 0 || newIdx >= max)
                        {
                            break;
                        }
						
                        slide.Layout = travaLayoutList[newIdx];
						currentLayout = travaLayoutList[newIdx];
						found = true;
                        break;
                    }
                }
                if (found == false)
                {
                    travaLayoutList.Add(slide.Layout);
                    slide.Layout = travaLayoutList[0];
					currentLayout = travaLayoutList[0];
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("ThisAddIn.UpdateLayout - Exception {0}", ex);
                MyWebSocket.ReportToolOptionDataValueChange("nothing", "layout", "null");
                return;
            }
            MyWebSocket.ReportToolOptionDataValueChange("nothing", "layout", "0");
        }

        public static void UpdateCustomThemeFont(int ratchet_delta, string fontName)
        {
            try
            {
                // Font Name
                var presentation = Globals.ThisAddIn.Application.ActivePresentation;
                foreach (var slideObj in presentation.Slides)
                {
                    var slide = (PowerPoint.Slide)slideObj;
                    foreach (PowerPoint.Shape sh in slide.Shapes)
                    {
                        // check if it has TextFrame property
                        if (sh.HasTextFrame == MsoTriState.msoTrue)
                            sh.TextFrame.TextRange.Font.Name = fontName;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /**------------------------------------------------------------  CHANGE SLIDE FONT SIZE ------------------------------------------------------------**/
        public static void UpdateCustomThemeFontSize(int ratchet_delta, float fontSize)
        {
            try
            {
                // Font Size
                var presentation = Globals.ThisAddIn.Application.ActivePresentation;
                foreach (var slideObj in presentation.Slides)
                {
                    var slide = (PowerPoint.Slide)slideObj;
                    foreach (PowerPoint.Shape sh in slide.Shapes)
                    {
                        // check if it has TextFrame property
                        if (sh.HasTextFrame == MsoTriState.msoTrue)
                            sh.TextFrame.TextRange.Font.Size = fontSize;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

      

        public static void CycleTableStyle(int ratchet_delta)
        {            
            PowerPoint.DocumentWindow activeWindow = Globals.ThisAddIn.Application.ActiveWindow; 
            var shapeRange = activeWindow.Selection.ShapeRange;
            try
            {
                shapeRange.Table.ApplyStyle(travaTableStyles.LightStyle1Accent3, true);
            }
            catch(Exception) { } 
        }

        public static void UpdateChildTable(List<string> currentChildTableLayoutList, string currentToolOption, int ratchetDelta)
        {
            PowerPoint.ShapeRange shapeRange = Globals.ThisAddIn.Application.ActiveWindow.Selection.ShapeRange;

            try
            {
                if (lastChildTableLayout == "" || lastChildTableLayout == null)
                {
                    if (start_flag && style_flag)
                    {
                        shapeRange.Table.ApplyStyle(currentChildTableLayoutList[0], true);
                        lastChildTableLayout = currentChildTableLayoutList[0];
                        start_flag = false;
                    }
                    else if (ratchetDelta < 0)
                    {
                        int cnt = currentChildTableLayoutList.Count - 1;
                        shapeRange.Table.ApplyStyle(currentChildTableLayoutList[cnt], true);
                        lastChildTableLayout = currentChildTableLayoutList[cnt];
                    }
                    else
                    {
                        shapeRange.Table.ApplyStyle(currentChildTableLayoutList[1], true);
                        lastChildTableLayout = currentChildTableLayoutList[1];
                    }                                                    
                }
                else
                {
                    int cnt = currentChildTableLayoutList.Count - 1;
                    for (int i = cnt; i >= 0; i--)
                    {
                        if (currentChildTableLayoutList[i] == lastChildTableLayout)
                        {
                            if (ratchetDelta > 0)
                            {
                                i++;
                            }
                            else if (ratchetDelta < 0)
                            {
                                i--;
                            }

                            if (i<0)
                            {
                                i=cnt;
                            }
                            else if (i>cnt)
                            {
                                i=0;
                            }

                            shapeRange.Table.ApplyStyle(currentChildTableLayoutList[i], true);
                            lastChildTableLayout = currentChildTableLayoutList[i];
                            break;
                        }
                    }
                }

                MyWebSocket.ReportToolOptionDataValueChange("table", currentToolOption, "0" );
            }
            catch (Exception)
            {
                MyWebSocket.ReportToolOptionDataValueChange("table", currentToolOption, "null");
            }
        }

        public static void UpdateTheme(int ratchet_delta)
        {
            // Theme
            PowerPoint.Application app = Globals.ThisAddIn.Application;
            if (lastTheme == "")
            {                                
                app.ActivePresentation.ApplyTheme(travaThemeList[0]);
                lastTheme = travaThemeList[0];
                return;
            }
            
            int max = travaThemeList.Count;
            int newIdx = -1;
            
            for (int i = 0; i < travaThemeList.Count; ++i)
            {
                if (travaThemeList[i] == lastTheme)
                {
                    if (ratchet_delta > 0)
                    {
                        newIdx = i + 1;
                        if (newIdx >= max)
                        {
                            newIdx = 0;
                        }
                    }
                    else if (ratchet_delta < 0)
                    {
                        newIdx = i - 1;
                        if (newIdx < 0)
                        {
                            newIdx = max - 1;
                        }
                    }
                    if (newIdx < 0 || newIdx >= max)
                    {
                        break;
                    }                   
                   
                    app.ActivePresentation.ApplyTheme(travaThemeList[newIdx]);                    

                    MyWebSocket.ReportToolOptionDataValueChange("nothing", "theme", "0");                    
                    lastTheme = travaThemeList[newIdx];
                    return;
                }
            }
        }

        public static void UpdateThemeColor(int ratchet_delta)
        {
            // Theme Color
            PowerPoint.Application app = Globals.ThisAddIn.Application;
            if (lastThemeColor == "")
            {
                app.ActivePresentation.Slides.Range(Type.Missing).ApplyThemeColorScheme(travaThemeColorList[0]);
                lastThemeColor = travaThemeColorList[0];
                MyWebSocket.ReportToolOptionDataValueChange("nothing", "colour", "0");
                return;
            }

            int max = travaThemeColorList.Count;
            int newIdx = -1;

            for (int i = 0; i < travaThemeColorList.Count; ++i)
            {
                if (travaThemeColorList[i] == lastThemeColor)
                {
                    if (ratchet_delta > 0)
                    {
                        newIdx = i + 1;
                        if (newIdx >= max)
                        {
                            newIdx = 0;
                        }
                    }
                    else if (ratchet_delta < 0)
                    {
                        newIdx = i - 1;
                        if (newIdx < 0)
                        {
                            newIdx = max - 1;
                        }
                    }
                    if (newIdx < 0 || newIdx >= max)
                    {
                        break;
                    }

                    app.ActivePresentation.Slides.Range(Type.Missing).ApplyThemeColorScheme(travaThemeColorList[newIdx]);
                    lastThemeColor = travaThemeColorList[newIdx];
                    MyWebSocket.ReportToolOptionDataValueChange("nothing", "colour", "0");
                    return;
                }
            }
        }        

        /**------------------------------------------------------------  CHANGE SLIDE FONT ------------------------------------------------------------**/
        public static void UpdateThemeFont(int ratchet_delta)
        {
            if (lastCustomThemeFont == "")
            {
                UpdateCustomThemeFont(ratchet_delta, travaCustomThemeFontList[0]);
                lastCustomThemeFont = travaCustomThemeFontList[0];
                MyWebSocket.ReportToolOptionDataValueChange("nothing", "font", "0");
                return;
            }
            
            int max = travaCustomThemeFontList.Count;
            int newIdx = -1;

            for (int i = 0; i < travaCustomThemeFontList.Count; ++i)
            {
                if (travaCustomThemeFontList[i] == lastCustomThemeFont)
                {
                    if (ratchet_delta > 0)
                    {
                        newIdx = i + 1;
                        if (newIdx >= max)
                        {
                            newIdx = 0;
                        }
                    }
                    else if (ratchet_delta < 0)
                    {
                        newIdx = i - 1;
                        if (newIdx < 0)
                        {
                            newIdx = max - 1;
                        }
                    }
                    if (newIdx < 0 || newIdx >= max)
                    {
                        break;
                    }
                    UpdateCustomThemeFont(ratchet_delta, travaCustomThemeFontList[newIdx]);
                    lastCustomThemeFont = travaCustomThemeFontList[newIdx];
                    MyWebSocket.ReportToolOptionDataValueChange("nothing", "font", "0");
                    return;
                }
            }            
            
        }




        /**------------------------------------------------------------  CHANGE SLIDE FONT SIZE ------------------------------------------------------------**/
        public static void UpdateThemeFontSize(int ratchet_delta)
        {
            try
            {
                if (ratchet_delta != 0)
                {
                    
                    int fontSizeIndex = lastThemeFontSizeIndex;
                    int count = travaCustomThemeFontSizeList.Count;

                    if (ratchet_delta > 0)
                    {
                        fontSizeIndex++;
                        if (fontSizeIndex >= count)
                        {
                            fontSizeIndex = count - 1;
                        }                        
                    }
                    else if (ratchet_delta < 0)
                    {
                        fontSizeIndex--;
                        if (fontSizeIndex < 0)
                        {
                            fontSizeIndex = 0;
                        }
                    }

                    if (0 <= fontSizeIndex && fontSizeIndex < count)
                    {                        
                        UpdateCustomThemeFontSize(ratchet_delta, ThisAddIn.travaCustomThemeFontSizeList[fontSizeIndex]);
                        lastThemeFontSizeIndex = fontSizeIndex;
                        MyWebSocket.ReportToolOptionDataValueChange("nothing", "test04", "0");
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /**------------------------------------------------------------  CHANGE SLIDE ZOOM ------------------------------------------------------------**/
        public static void UpdateZoom(int ratchet_delta)
        {
            try
            {
                var app = Globals.ThisAddIn.Application;
                var activeWindow = app.ActiveWindow;
                int currentZoom = activeWindow.View.Zoom;
                if (ratchet_delta != 0)
                {
                    int newZoom = currentZoom + ratchet_delta;
                    if (newZoom < 10)
                        newZoom = 10;
                    if (400 < newZoom)
                        newZoom = 400;
                    activeWindow.View.Zoom = newZoom;
                    MyWebSocket.ReportToolOptionDataValueChange("nothing", "test05", "0");
                }
            }
            catch(Exception ex)
            {
                Trace.TraceError("ThisAddIn.UpdateZoom - Exception {0}", ex);
            }
        }

        
        public static void DuplicateSlide()
        {
            try
            {
                PowerPoint.Presentation appActivePresentation = Globals.ThisAddIn.Application.ActivePresentation;
                PowerPoint.Slide currentSlide = appActivePresentation.Windows[1].View.Slide;                
                currentSlide.Duplicate().Select();
            }
            catch (Exception)
            {
            }
        }

        public static void BringToFront()
        {
            SelectionZOrder(MsoZOrderCmd.msoBringToFront);
        }

        public static void SendToBack()
        {
            SelectionZOrder(MsoZOrderCmd.msoSendToBack);
        }

        public static void BringForward()
        {
            SelectionZOrder(MsoZOrderCmd.msoBringForward);
        }

        public static void SendBackward()
        {
            SelectionZOrder(MsoZOrderCmd.msoSendBackward);
        }

        /// <summary>
        /// It can take following values
        /// msoBringToFront
        /// msoBringForward
        /// msoSendBackward
        /// msoSendToBack
        /// </summary>
        /// <param name="param"></param>
        public static void SelectionZOrder(MsoZOrderCmd param)
        {
            try
            {
                PowerPoint.ShapeRange shapes = Globals.ThisAddIn.Application.ActivePresentation.Windows[1].Selection.ShapeRange;
                if (shapes.Count != 0)
                {
                    shapes.ZOrder(param);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("ThisAddIn.SelectionZOrder - Exception {0}", ex);
            }
        }

        public static void SlideShowStartFromCurrent()
        { 	        
            try        
            {
                var presentation = Globals.ThisAddIn.Application.ActivePresentation;
                int current = presentation.Windows[1].View.Slide.SlideIndex;
                presentation.SlideShowSettings.Run().View.GotoSlide(current);
            }
            catch(Exception)
            {
            }
        }

        public static void saveDocument()
        {
            try
            {
                var presentation = Globals.ThisAddIn.Application.ActivePresentation;
                presentation.Save();
            }
            catch (Exception ex)
            {
                Trace.TraceError("ThisAddIn.saveDocument - Exception {0}", ex);
            }
        }
        /**------------------- NEW SLIDE -------------------**/
        public static void NewSlide()
        {
            try
            {
                PowerPoint.Presentation appActivePresentation = Globals.ThisAddIn.Application.ActivePresentation;
                PowerPoint.Slide currentSlide = appActivePresentation.Windows[1].View.Slide;            
                int slideCount = currentSlide.SlideIndex;
                var customLayout = appActivePresentation.Slides[1].CustomLayout;
                appActivePresentation.Slides.AddSlide(slideCount + 1, customLayout).Select();
            }
            catch (Exception)
            {
            }
        }

        #region VSTO generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }
        
        #endregion

        #region VSTO designer generated code

        internal Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes;

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        internal PowerPoint.Application Application;

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        private object missing = System.Type.Missing;

        [System.Diagnostics.DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public ThisAddIn(Microsoft.Office.Tools.Factory factory, System.IServiceProvider serviceProvider)
            : base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            Globals.Factory = factory;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void Initialize()
        {
            base.Initialize();
            this.Application = this.GetHostItem<PowerPoint.Application>(typeof(PowerPoint.Application), "Application");
            Globals.ThisAddIn = this;
            System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void FinishInitialization()
        {
            this.InternalStartup();
            this.OnStartup();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void InitializeDataBindings()
        {
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeCachedData()
        {
            if (this.DataHost == null)
            {
                return;
            }
            if (this.DataHost.IsCacheInitialized)
            {
                this.DataHost.FillCachedData(this);
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeData()
        {
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void BindToData()
        {
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StartCaching(string MemberName)
        {
            this.DataHost.StartCaching(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StopCaching(string MemberName)
        {
            this.DataHost.StopCaching(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool IsCached(string MemberName)
        {
            return this.DataHost.IsCached(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void BeginInitialization()
        {
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void EndInitialization()
        {
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeControls()
        {
            this.CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeComponents()
        {
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool NeedsFill(string MemberName)
        {
            return this.DataHost.NeedsFill(this, MemberName);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void OnShutdown()
        {
            ((System.IDisposable)this.CustomTaskPanes).Dispose();
            base.OnShutdown();
        }

        #endregion
    }
}
