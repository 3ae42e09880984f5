namespace VelbeNia
{
    public sealed partial class ThisAddIn
    {
        internal Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes;

        internal Microsoft.Office.Interop.Outlook.Application Application;

        private System.Collections.Generic.Dictionary<Microsoft.Office.Interop.Outlook.Inspector, VelbeNia.InspectorWrapper> inspectorWrappersValue;

        private object missing;
    }
}
