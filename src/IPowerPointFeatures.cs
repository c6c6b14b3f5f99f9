using System.Runtime.InteropServices;

namespace IxvoLio
{
    /// <summary>
    /// What a COM caller of the add-in's automation object (RequestComAddInAutomationService) sees
    /// of PowerPointFeatures.
    /// </summary>
    [ComVisible(true)]
    public interface IPowerPointFeatures
    {
        void UpdateGroupedTableLayout(string currentToolOption, int ratchetDelta);
        void UpdateChildTableLayout(string currentToolOption, int ratchetDelta);
        void RotateSelectedShape(float angle);
        void UpdateParagraphAlignment(int ratchet_delta);
        void ScaleSelectedShape(int factor);
    }
}
