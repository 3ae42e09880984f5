using System;
using System.Drawing;
using HelperLibrary;

namespace EIOBoardLibrary
{
    /// <summary>
    /// A toolbar or menu control of the host that shows one ToolStripItemClass.
    /// </summary>
    public interface IToolStripControl : IDisposable
    {
        string Text { get; set; }
        string ToolTip { get; set; }
        object Tag { get; set; }
        object Control { get; }
        object DropDownControl { get; }
        object ParentControl { get; }
        bool Visible { get; set; }
        bool BeginSeparator { get; set; }
        bool Enabled { get; set; }
        bool Checked { get; set; }
        Image Image { get; set; }
        event EventHandler Click;
        ArrayList<IToolStripControl> Items { get; }
    }
}
