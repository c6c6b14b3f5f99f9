/*
 * Drives PowerPoint formatting from ratchet deltas: it cycles the selected table's style through a
 * grid of style ids, rotates and scales selected shapes, and steps paragraph alignment. setColor
 * copies the eleven lists in allColor into the 11×7 colorList grid, with one row per list and one
 * column per position. getCurrent then maps a table's Style.Id to its (row, column), and the two
 * table methods move along a row or a column before applying colorList[x, y]. Each handler reads
 * the active window's selection through Globals.ThisAddIn, changes it, and reports through
 * MyWebSocket.ReportToolOptionDataValueChange. The table methods depend on setColor having run
 * first, because until then every cell of the grid is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.PowerPoint;
using System.Windows.Forms;
using Microsoft.Office.Core;
using System.Diagnostics;
using System.Runtime.InteropServices;
using GarlanixOffice;

namespace IxvoLio
{
    /// <summary>
    /// Exposed to COM only through IPowerPointFeatures, because ClassInterfaceType.None suppresses
    /// an automatic class interface. Deriving from StandardOleMarshalObject makes calls from other
    /// apartments go through the standard OLE marshaler.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    public class PowerPointFeatures : StandardOleMarshalObject, IPowerPointFeatures
    {
        #region Color
        //create list of all possible colors
        public static string[,] colorList = new string[11, 7];
        /// <summary>
        /// Each list holds style ids in the order they occupy one row of colorList, and a list's
        /// position in allColor is its row number, so this one is row 0. Reordering a list or
        /// allColor changes which style every ratchet step lands on.
        /// </summary>
        public static List<string> travaTableThemedStyle1List = new List<string>() {
                "{2D5ABB26-0587-4C30-8999-92F81FD0307C}", 
                "{3C2FFA5D-87B4-456A-9821-1D502468CF0F}", 
                "{284E427A-3D55-4303-BF80-6455036E1DE7}", 
                "{69C7853C-536D-4A76-A0AE-DD22124D55A5}", 
                "{775DCB02-9BB8-47FD-8907-85C794F793BA}",
                "{35758FB7-9AC5-4552-8A53-C91805E547FA}",
                "{08FB837D-C827-4EFA-A057-4D05807E0F7C}"
        };

        public static List<string> travaTableThemedStyle2List = new List<string>() {
                    "{5940675A-B579-460E-94D1-54222C63F5DA}", 
                    "{D113A9D2-9D6B-4929-AA2D-F23B5EE8CBE7}", 
                    "{18603FDC-E32A-4AB5-989C-0864C3EAD2B8}", 
                    "{306799F8-075E-4A3A-A7F6-7FBC6576F1A4}", 
                    "{E269D01E-BC32-4049-B463-5C60D7B0CCD2}",
                    "{327F97BB-C833-4FB7-BDE5-3F7075034690}",
                    "{638B1855-1B75-4FBE-930C-398BA8C253C6}"
        };

        public static List<string> travaTableLightStyle1List = new List<string>() { 
                    "{9D7B26C5-4107-4FEC-AEDC-1716B250A1EF}", 
                    "{3B4B98B0-60AC-42C2-AFA5-B58CD77FA1E5}", 
                    "{0E3FDE45-AF77-4B5C-9715-49D594BDF05E}", 
                    "{C083E6E3-FA7D-4D7B-A595-EF9225AFEA82}", 
                    "{D27102A9-8310-4765-A935-A1911B00CA55}",
                    "{5FD0F851-EC5A-4D38-B0AD-8093EC10F338}",
                    "{68D230F3-CF80-4859-8CE7-A43EE81993B5}"
        };

        public static List<string> travaTableLightStyle2List = new List<string>() {
                    "{7E9639D4-E3E2-4D34-9284-5A2195B3D0D7}",
                    "{69012ECD-51FC-41F1-AA8D-1B2483CD663E}",
                    "{72833802-FEF1-4C79-8D5D-14CF1EAF98D9}",
                    "{F2DE63D5-997A-4646-A377-4702673A728D}",
                    "{17292A2E-F333-43FB-9621-5CBBE7FDCDCB}",
                    "{5A111915-BE36-4E01-A7E5-04B1672EAD32}",
                    "{912C8C85-51F0-491E-9774-3900AFEF0FD7}"
        };

        public static List<string> travaTableLightStyle3List = new List<string>() {
                    "{616DA210-FB5B-4158-B5E0-FEB733F419BA}",
                    "{BC89EF96-8CEA-46FF-86C4-4CE0E7609802}", 
                    "{5DA37D80-6434-44D0-A028-1B22A696006F}",
                    "{8799B23B-EC83-4686-B30A-512413B5E67A}",
                    "{ED083AE6-46FA-4A59-8FB0-9F97EB10719F}",
                    "{BDBED569-4797-4DF1-A0F4-6AAB3CD982D8}",
                    "{E8B1032C-EA38-4F05-BA0D-38AFFFC7BED3}"
        };

        public static List<string> travaTableMediumStyle1List = new List<string>() {
                    "{793D81CF-94F2-401A-BA57-92F5A7B2D0C5}",
                    "{B301B821-A1FF-4177-AEE7-76D212191A09}",
                    "{9DCAF9ED-07DC-4A11-8D7F-57B35C25682E}",
                    "{1FECB4D8-DB02-4DC6-A0A2-4F2EBAE1DC90}",
                    "{1E171933-4619-4E11-9A3F-F7608DF75F80}",
                    "{FABFCF23-3B69-468F-B69F-88F6DE6A72F2}", 
                    "{10A1B5D5-9B99-4C35-A422-299274C87663}"
        };

        public static List<string> travaTableMediumStyle2List = new List<string>() {
                    "{073A0DAA-6AF3-43AB-8588-CEC1D06C72B9}", 
                    "{5C22544A-7EE6-4342-B048-85BDC9FD1C3A}", 
                    "{21E4AEA4-8DFA-4A89-87EB-49C32662AFE0}", 
                    "{F5AB1C69-6EDB-4FF4-983F-18BD219EF322}", 
                    "{00A15C55-8517-42AA-B614-E9B94910E393}", 
                    "{7DF18680-E054-41AD-8BC1-D1AEF772440D}",
                    "{93296810-A885-4BE3-A3E7-6D5BEEA58F35}"
        };

        public static List<string> travaTableMediumStyle3List = new List<string>() {
                    "{8EC20E35-A176-4012-BC5E-935CFFF8708E}",
                    "{6E25E649-3F16-4E02-A733-19D2CDBF48F0}", 
                    "{85BE263C-DBD7-4A20-BB59-AAB30ACAA65A}", 
                    "{EB344D84-9AFB-497E-A393-DC336BA19D2E}", 
                    "{EB9631B5-78F2-41C9-869B-9F39066F8104}", 
                    "{74C1A8A3-306A-4EB7-A6B1-4F7E0EB9C5D6}",
                    "{2A488322-F2BA-4B5B-9748-0D474271808F}"
        };

        public static List<string> travaTableMediumStyle4List = new List<string>() {
                    "{D7AC3CCA-C797-4891-BE02-D94E43425B78}", 
                    "{69CF1AB2-1976-4502-BF36-3FF5EA218861}", 
                    "{8A107856-5554-42FB-B03E-39F5DBC370BA}", 
                    "{0505E3EF-67EA-436B-97B2-0124C06EBD24}", 
                    "{C4B1156A-380E-4F78-BDF5-A606A8083BF9}",
                    "{22838BEF-8BB2-4498-84A7-C5851F593DF1}", 
                    "{16D9F66E-5EB9-4882-86FB-DCBF35E3C3E4}"
        };

        /// <summary>
        /// This is row 9 of the grid. Its columns 2, 4 and 6 are special-cased in
        /// UpdateGroupedTableLayout to jump into row 10.
        /// </summary>
        public static List<string> travaTableDarkStyle1List = new List<string>()
        {
            "{E8034E78-7F5D-4C2E-B375-FC64B27BC917}", 
            "{125E5076-3810-47DD-B79F-674D7AD40C01}", 
            "{37CE84F3-28C3-443E-9E96-99CF82512B78}", 
            "{D03447BB-5D67-496B-8E87-E561075AD55C}", 
            "{E929F9F4-4A8F-4326-A1B4-22849713DDAB}", 
            "{8FD4443E-F989-4FC4-A0C8-D5A2AF1F390B}", 
            "{AF606853-7671-496A-8E4F-DF71F8EC918B}"
        };

        /// <summary>
        /// Row 10 gets only four ids, so colorList[10, 4] through [10, 6] stay null after setColor.
        /// UpdateChildTableLayout wraps the columns of this row over 0..3 for that reason.
        /// </summary>
        public static List<string> travaTableDarkStyle2List = new List<string>()
        {
            "{5202B0CA-FC54-4496-8BCA-5EF66A818D29}", 
            "{0660B408-B3CF-4A94-85FC-2B1E0A45F4A2}", 
            "{91EBBBCC-DAD2-459C-BE2E-F6DE35CF9A28}", 
            "{46F890A9-2807-4EBB-B81D-B2AA78EC7F39}"
        };

        /// <summary>
        /// Holds the first id of each of the eleven lists, with the two themed lists last. It is
        /// not part of allColor, so setColor never copies it into colorList.
        /// </summary>
        public static List<string> travaTableStyleList = new List<string>() {
                "{9D7B26C5-4107-4FEC-AEDC-1716B250A1EF}", 
                "{7E9639D4-E3E2-4D34-9284-5A2195B3D0D7}", 
                "{616DA210-FB5B-4158-B5E0-FEB733F419BA}", 
                "{793D81CF-94F2-401A-BA57-92F5A7B2D0C5}", 
                "{073A0DAA-6AF3-43AB-8588-CEC1D06C72B9}", 
                "{8EC20E35-A176-4012-BC5E-935CFFF8708E}", 
                "{D7AC3CCA-C797-4891-BE02-D94E43425B78}", 
                "{E8034E78-7F5D-4C2E-B375-FC64B27BC917}", 
                "{5202B0CA-FC54-4496-8BCA-5EF66A818D29}", 
                "{2D5ABB26-0587-4C30-8999-92F81FD0307C}", 
                "{5940675A-B579-460E-94D1-54222C63F5DA}"
        };

        //nested style color list
        public static List<List<string>> allColor = new List<List<string>>()
        {
            travaTableThemedStyle1List,   travaTableThemedStyle2List,
            travaTableLightStyle1List,    travaTableLightStyle2List,    travaTableLightStyle3List,
            travaTableMediumStyle1List,   travaTableMediumStyle2List,   travaTableMediumStyle3List,  travaTableMediumStyle4List,
            travaTableDarkStyle1List,  travaTableDarkStyle2List
        };

        //Set color
        public static void setColor()
        {
            // indexI counts rows, one per list in allColor, and indexJ counts columns within the
            // current list, so a list of n ids fills columns 0..n-1 of its row. Eleven lists of at
            // most seven ids fit the 11×7 array; a twelfth list or an eighth id would throw
            // IndexOutOfRangeException.
            int indexI = 0;
            int indexJ;
            foreach (List<string> list in allColor)
            {
                // Reset for each list so that every row starts filling at column 0.
                indexJ = 0;
                foreach (String element in list)
                {
                    colorList[indexI, indexJ] = element;
                    indexJ++;
                }
                indexI++;
            }
        }

        //Debugging getColor
        public static void getColor()
        {
            // Walks the full 11×7 grid without reading or writing any cell, so calling it has no
            // effect.
            for (int x = 0; x < 11; x++)
            {
                for (int y = 0; y < 7; y++)
                {

                }
            }
        }

        /// <summary>
        /// Scans the grid row by row and returns the first (row, column) whose stored id equals
        /// col, ignoring case. When no cell matches, for example before setColor has run, it
        /// returns (0, 0), and callers then step from the first cell.
        /// </summary>
        public static Tuple<int, int> getCurrent(string col)
        {
            int x = 0, y = 0;
            bool found = false;
            // The !found test ends the outer loop after the inner break, so the first match in
            // row-major order wins.
            for (int i = 0; i < 11 && !found; i++)
            {
                for (int j = 0; j < 7; j++)
                {
                    if (String.Equals(col, colorList[i, j], StringComparison.OrdinalIgnoreCase))
                    {
                        x = i;
                        y = j;
                        found = true;
                        break;
                    }
                }
            }
            return new Tuple<int, int>(x, y);
        }

        //Get item in 2D array
        public static string getColorString(int x, int y)
        {
            // Has no bounds check: x outside 0..10 or y outside 0..6 throws
            // IndexOutOfRangeException, and [10, 4] through [10, 6] return null.
            return colorList[x, y];
        }

        /// <summary>
        /// The body is empty, so calling it changes nothing.
        /// </summary>
        public static void getNext()
        {
        }
        #endregion Color

        /// <summary>
        /// Moves the selected table's style to the neighbouring row of colorList while keeping its
        /// column, applies that style and sets the slide background to preset 2. A positive
        /// ratchetDelta moves down one row; zero or negative moves up. Six cells in rows 9, 10 and
        /// 0 link to each other outside the plain wrap. Every other step is x ± 1, wrapped as
        /// below. Exceptions from the selection, the lookup or the apply are caught, reported as
        /// "null" and traced.
        /// </summary>
        public void UpdateGroupedTableLayout(string currentToolOption, int ratchetDelta)
        {
            ShapeRange currentSelectedShapes = Globals.ThisAddIn.Application.ActiveWindow.Selection.ShapeRange;
            try
            {
                // Looks up the table's current style id in the grid; an id that is not there gives
                // (0, 0).
                Tuple<int, int> curr = getCurrent(currentSelectedShapes.Table.Style.Id);
                int x = curr.Item1;
                int y = curr.Item2;

                string newStyle;
                // Forward chain: row 9 columns 2, 4 and 6 go to row 10 columns 1, 2 and 3, and
                // those go on to row 0 columns 2, 4 and 6. Each jump applies the style and returns
                // before the "0" report at the end of the try block, so no report is sent for it.
                if (ratchetDelta > 0)
                {
                    if (x == 9 && y == 2)
                    {
                        x = 10;
                        y = 1;
                        newStyle = colorList[x, y];
                        currentSelectedShapes.Table.ApplyStyle(newStyle, true);
                        Globals.ThisAddIn.Application.ActiveWindow.View.Slide.BackgroundStyle = MsoBackgroundStyleIndex.msoBackgroundStylePreset2;
                        return;
                    }

                    else if (x == 10 && y == 1)
                    {
                        x = 0;
                        y = 2;
                        newStyle = colorList[x, y];
                        currentSelectedShapes.Table.ApplyStyle(newStyle, true);
                        Globals.ThisAddIn.Application.ActiveWindow.View.Slide.BackgroundStyle = MsoBackgroundStyleIndex.msoBackgroundStylePreset2;
                        return;
                    }

                    else if (x == 9 && y == 4)
                    {
                        x = 10;
                        y = 2;
                        newStyle = colorList[x, y];
                        currentSelectedShapes.Table.ApplyStyle(newStyle, true);
                        Globals.ThisAddIn.Application.ActiveWindow.View.Slide.BackgroundStyle = MsoBackgroundStyleIndex.msoBackgroundStylePreset2;
                        return;
                    }

                    else if (x == 10 && y == 2)
                    {
                        x = 0;
                        y = 4;
                        newStyle = colorList[x, y];
                        currentSelectedShapes.Table.ApplyStyle(newStyle, true);
                        Globals.ThisAddIn.Application.ActiveWindow.View.Slide.BackgroundStyle = MsoBackgroundStyleIndex.msoBackgroundStylePreset2;
                        return;
                    }

                    else if (x == 9 && y == 6)
                    {
                        x = 10;
                        y = 3;
                        newStyle = colorList[x, y];
                        currentSelectedShapes.Table.ApplyStyle(newStyle, true);
                        Globals.ThisAddIn.Application.ActiveWindow.View.Slide.BackgroundStyle = MsoBackgroundStyleIndex.msoBackgroundStylePreset2;
                        return;
                    }
                    else if (x == 10 && y == 3)
                    {
                        x = 0;
                        y = 6;
                        newStyle = colorList[x, y];
                        currentSelectedShapes.Table.ApplyStyle(newStyle, true);
                        Globals.ThisAddIn.Application.ActiveWindow.View.Slide.BackgroundStyle = MsoBackgroundStyleIndex.msoBackgroundStylePreset2;
                        return;
                    }
                }
                else
                {
                    // Going backwards in order of the list
                    if (x == 10 && y == 1)
                    {
                        // The backward chain mirrors the forward one. Row 0 columns 2, 4 and 6 go
                        // to row 10 columns 1, 2 and 3, and those go back to row 9 columns 2, 4
                        // and 6.
                        x = 9;
                        y = 2;
                        newStyle = colorList[x, y];
                        currentSelectedShapes.Table.ApplyStyle(newStyle, true);
                        Globals.ThisAddIn.Application.ActiveWindow.View.Slide.BackgroundStyle = MsoBackgroundStyleIndex.msoBackgroundStylePreset2;
                        return;
                    }
                    else if (x == 0 && y == 2)
                    {
                        x = 10;
                        y = 1;
                        newStyle = colorList[x, y];
                        currentSelectedShapes.Table.ApplyStyle(newStyle, true);
                        Globals.ThisAddIn.Application.ActiveWindow.View.Slide.BackgroundStyle = MsoBackgroundStyleIndex.msoBackgroundStylePreset2;
                        return;
                    }
                    else if (x == 10 && y == 2)
                    {
                        x = 9;
                        y = 4;
                        newStyle = colorList[x, y];
                        currentSelectedShapes.Table.ApplyStyle(newStyle, true);
                        Globals.ThisAddIn.Application.ActiveWindow.View.Slide.BackgroundStyle = MsoBackgroundStyleIndex.msoBackgroundStylePreset2;
                        return;
                    }

                    else if (x == 0 && y == 4)
                    {
                        x = 10;
                        y = 2;
                        newStyle = colorList[x, y];
                        currentSelectedShapes.Table.ApplyStyle(newStyle, true);
                        Globals.ThisAddIn.Application.ActiveWindow.View.Slide.BackgroundStyle = MsoBackgroundStyleIndex.msoBackgroundStylePreset2;
                        return;
                    }

                    else if (x == 10 && y == 3)
                    {
                        x = 9;
                        y = 6;
                        newStyle = colorList[x, y];
                        currentSelectedShapes.Table.ApplyStyle(newStyle, true);
                        Globals.ThisAddIn.Application.ActiveWindow.View.Slide.BackgroundStyle = MsoBackgroundStyleIndex.msoBackgroundStylePreset2;
                        return;
                    }
                    else if (x == 0 && y == 6)
                    {
                        x = 10;
                        y = 3;
                        newStyle = colorList[x, y];
                        currentSelectedShapes.Table.ApplyStyle(newStyle, true);
                        Globals.ThisAddIn.Application.ActiveWindow.View.Slide.BackgroundStyle = MsoBackgroundStyleIndex.msoBackgroundStylePreset2;
                        return;
                    }

                }

                // For every other cell the row moves by one. A ratchetDelta of zero counts as a
                // backward step.
                if (ratchetDelta > 0)
                {
                    x++;
                }
                else
                {
                    x--;
                }

                // Odd columns 1, 3 and 5 wrap over rows 0..9 only, so row 10 is not reached
                // through them. For example, x = 9, y = 1 forward gives 10 % 10 = 0, and x = 0, y
                // = 5 backward gives -1 % 10 + 10 = 9. Because x changed by one, it lies between
                // -1 and 11 here, so a single modulo is enough.
                if (y == 1 || y == 3 || y == 5)
                {
                    if (x > 9)
                    {
                        x %= 10;
                    }
                    if (x < 0)
                    {
                        x = x % 10 + 10;
                    }
                }
                else
                {
                    // Columns 0, 2, 4 and 6 wrap over all eleven rows. For example, x = 0, y = 0
                    // backward gives -1 % 11 + 11 = 10, and x = 10, y = 0 forward gives 11 % 11 =
                    // 0. For columns 2, 4 and 6, the special cases above have already handled the
                    // steps out of row 9 forward and out of row 0 backward.
                    if (x > 10)
                    {
                        x %= 11;
                    }
                    if (x < 0)
                    {
                        x = x % 11 + 11;
                    }
                }

                // Applies the chosen id with ApplyStyle's second argument set to true, then sets
                // the slide background. "0" is reported only after both of these succeed.
                newStyle = colorList[x, y];
                currentSelectedShapes.Table.ApplyStyle(newStyle, true);
                Globals.ThisAddIn.Application.ActiveWindow.View.Slide.BackgroundStyle = MsoBackgroundStyleIndex.msoBackgroundStylePreset2;

                MyWebSocket.ReportToolOptionDataValueChange("table", currentToolOption, "0");
            }
            catch (Exception e)
            {
                // "null" tells the listener that the step failed; the exception is traced together
                // with the method name.
                MyWebSocket.ReportToolOptionDataValueChange("table", currentToolOption, "null");
                Trace.TraceError("PowerPointFeatures.UpdateGroupedTableLayout - Exception {0}", e);
            }
        }

        /// <summary>
        /// Moves the selected table's style to the neighbouring column within its current row of
        /// colorList, wrapping at the ends of the row. A positive ratchetDelta moves right; zero or
        /// negative moves left. It then applies the style, sets the slide background to preset 2
        /// and reports "0", or reports "null" and traces the exception on failure.
        /// </summary>
        public void UpdateChildTableLayout(string currentToolOption, int ratchetDelta)
        {
            ShapeRange currentSelectedShapes = Globals.ThisAddIn.Application.ActiveWindow.Selection.ShapeRange;
            try
            {
                Tuple<int, int> curr = getCurrent(currentSelectedShapes.Table.Style.Id);
                int x = curr.Item1;
                int y = curr.Item2;

                if (ratchetDelta > 0)
                {
                    y++;
                }
                else
                {
                    y--;
                }

                // Row 10 holds four ids, so its columns wrap over 0..3. For example, y = 3 forward
                // gives 4 % 4 = 0, and y = 0 backward gives -1 % 4 + 4 = 3.
                if (x == 10)
                {
                    if (y > 3)
                    {
                        y %= 4;
                    }
                    if (y < 0)
                    {
                        y = y % 4 + 4;
                    }
                }
                else
                {
                    // Seven-column rows wrap over 0..6. For example, y = 6 forward gives 7 % 7 =
                    // 0, and y = 0 backward gives -1 % 7 + 7 = 6.
                    if (y > 6)
                    {
                        y %= 7;
                    }
                    if (y < 0)
                    {
                        y = y % 7 + 7;
                    }
                }


                // A style id that was not found in the grid starts from (0, 0), so one forward
                // step applies colorList[0, 1].
                string newStyle = colorList[x, y];
                currentSelectedShapes.Table.ApplyStyle(newStyle, true);
                Globals.ThisAddIn.Application.ActiveWindow.View.Slide.BackgroundStyle = MsoBackgroundStyleIndex.msoBackgroundStylePreset2;

                MyWebSocket.ReportToolOptionDataValueChange("table", currentToolOption, "0");
            }
            catch (Exception e)
            {
                MyWebSocket.ReportToolOptionDataValueChange("table", currentToolOption, "null");
                Trace.TraceError("PowerPointFeatures.UpdateChildTableLayout - Exception {0}", e);
            }
        }

        /// <summary>
        /// Adds five degrees per unit of angle to the selection's Rotation; for example, angle -3
        /// turns it back by 15 degrees. It reports the resulting rotation as a whole number, or
        /// "null" on failure.
        /// </summary>
        public void RotateSelectedShape(float angle)
        {
            DocumentWindow activeWindow = Globals.ThisAddIn.Application.ActiveWindow;
            try
            {
                ShapeRange shapeRange = activeWindow.Selection.ShapeRange;
                shapeRange.Rotation = shapeRange.Rotation + 5.0f * angle;
                // Math.Round on the float-to-double value rounds halves to even by default, so a
                // rotation of 12.5 is reported as "12".
                MyWebSocket.ReportToolOptionDataValueChange("image", "rotate", Convert.ToString(Math.Round(shapeRange.Rotation)));
            }
            catch (Exception e)
            {
                MyWebSocket.ReportToolOptionDataValueChange("image", "rotate", "null");
                Trace.TraceError("PowerPointFeatures.RotateSelectedShape - Exception {0}", e);
            }
        }

        /// <summary>
        /// Cycles the selected text's paragraph alignment through ThisAddIn.paragraphAlignmentList.
        /// A positive delta moves to the next entry and a negative one to the previous entry, both
        /// wrapping at the ends. A zero delta, or a current alignment that is not in the list, sets
        /// the list's first entry. "0" is reported before the change and again after it succeeds,
        /// and an exception inside the try block reports "null".
        /// </summary>
        public void UpdateParagraphAlignment(int ratchet_delta)
        {
            MyWebSocket.ReportToolOptionDataValueChange("text", "alignment", "0");
            TextRange textRange = Globals.ThisAddIn.Application.ActiveWindow.Selection.TextRange;
            PpParagraphAlignment alignment = textRange.ParagraphFormat.Alignment;
            textRange.Select();

            try
            {
                // newIndex stays -1 when ratchet_delta is zero. That leaves currAlign false and
                // sends control to the first-entry fallback below.
                int newIndex = -1;
                bool currAlign = false;
                int len = ThisAddIn.paragraphAlignmentList.Count;
                for (int i = 0; i < ThisAddIn.paragraphAlignmentList.Count; i++)
                {
                    if (ThisAddIn.paragraphAlignmentList[i] == alignment)
                    {
                        if (ratchet_delta > 0)
                        {
                            // With three entries and the current one at index 2, a forward step
                            // gives 3, which wraps to 0.
                            newIndex = i + 1;
                            if (newIndex >= len)
                                newIndex = 0;
                        }
                        else if (ratchet_delta < 0)
                        {
                            // A backward step from index 0 wraps to len - 1, the last entry.
                            newIndex = i - 1;
                            if (newIndex < 0)
                                newIndex = len - 1;
                        }

                        if (newIndex >= 0 && newIndex < len)
                        {
                            textRange.ParagraphFormat.Alignment = ThisAddIn.paragraphAlignmentList[newIndex];
                            alignment = ThisAddIn.paragraphAlignmentList[newIndex];
                            currAlign = true;
                        }
                        // Stops at the first matching entry, so if the list holds an alignment
                        // twice, only its first position is used.
                        break;
                    }
                }

                // Runs when no entry matched or when the delta was zero. It relies on the list
                // holding at least one entry.
                if (!currAlign)
                {
                    textRange.ParagraphFormat.Alignment = ThisAddIn.paragraphAlignmentList[0];
                    alignment = ThisAddIn.paragraphAlignmentList[0];
                }

                MyWebSocket.ReportToolOptionDataValueChange("text", "alignment", "0");
            }
            catch (Exception e)
            {
                MyWebSocket.ReportToolOptionDataValueChange("text", "alignment", "null");
                Trace.TraceError("PowerPointFeatures.UpdateParagraphAlignment - Exception {0}", e);
            }


        }
        /// <summary>
        /// Multiplies the selection's width and height by 1 + factor / 50, relative to the current
        /// size and about its centre. For example, factor 5 gives 1.1 and factor -10 gives 0.8.
        /// Repeated calls compound, because each one scales the current size. It reports "0" on
        /// success.
        /// </summary>
        public void ScaleSelectedShape(int factor)
        {
            // Dividing by 50.0f keeps the value in floating point, so small factors are not
            // truncated to zero. Factor -50 gives 0, and anything below that gives a negative
            // factor.
            float fact = factor / 50.0f;
            fact += 1;
            DocumentWindow activeWindow = Globals.ThisAddIn.Application.ActiveWindow;
            try
            {
                ShapeRange shapeRange = activeWindow.Selection.ShapeRange;
                // msoFalse makes ScaleWidth and ScaleHeight scale relative to the current size
                // rather than the original size. msoScaleFromMiddle keeps the centre of the
                // selection fixed.
                MsoTriState res = MsoTriState.msoFalse;
                MsoScaleFrom scaleFrom = MsoScaleFrom.msoScaleFromMiddle;
                shapeRange.ScaleWidth(fact, res, scaleFrom);
                shapeRange.ScaleHeight(fact, res, scaleFrom);
                MyWebSocket.ReportToolOptionDataValueChange("image", "size", "0");
            }
            catch (Exception)
            {
                // Returns without reporting or tracing, so after a failure the listener receives
                // neither "0" nor "null".
                return;
            }
        }
    }
}
