/*
 * Gives typed access to the add-in's two Outlook ribbons, either across the add-in or, through the
 * two indexers, for a single Inspector or Explorer window.
 */
namespace VelbeNia
{
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
    internal sealed class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonCollectionBase
    {
        
        /// <summary>
        /// Each read calls the base class's GetRibbon lookup; this class keeps no field for the
        /// result.
        /// </summary>
        internal VelbeNia.EBRibbon EBRibbon
        {
            get
            {
                return this.GetRibbon<VelbeNia.EBRibbon>();
            }
        }
        
        internal VelbeNia.MainRibbon MainRibbon
        {
            get
            {
                return this.GetRibbon<VelbeNia.MainRibbon>();
            }
        }
        
        /// <summary>
        /// The factory goes straight to the base class, which performs every ribbon lookup made
        /// below.
        /// </summary>
        internal ThisRibbonCollection(Microsoft.Office.Tools.Ribbon.RibbonFactory factory) : 
                base(factory)
        {
        }
        
        /// <summary>
        /// Returns a collection of this same type tied to the given inspector, so its EBRibbon and
        /// MainRibbon properties resolve that window's ribbons.
        /// </summary>
        internal VelbeNia.ThisRibbonCollection this[Microsoft.Office.Interop.Outlook.Inspector inspector]
        {
            get
            {
                return this.GetRibbonContextCollection<VelbeNia.ThisRibbonCollection>(inspector);
            }
        }
        
        /// <summary>
        /// The same as the inspector indexer, but keyed by an explorer window.
        /// </summary>
        internal VelbeNia.ThisRibbonCollection this[Microsoft.Office.Interop.Outlook.Explorer explorer]
        {
            get
            {
                return this.GetRibbonContextCollection<VelbeNia.ThisRibbonCollection>(explorer);
            }
        }
    }
}
