/*
 * Static holder for the running add-in and the Office tools factory; never constructed.
 */
namespace IxvoLio
{
    internal sealed partial class Globals
    {
        private Globals()
        {
        }

        internal static ThisAddIn ThisAddIn { get; set; }

        internal static Microsoft.Office.Tools.Factory Factory { get; set; }
    }
}
