/*
 * One row of the statuses table as DAStatus.FilterList builds it. GetImage draws a new 16x16
 * bitmap of ColorCode on every call through DAStatus.GenerateImage.
 */
using System.Drawing;
using DAEIOBoard.DataAccess;

namespace DAEIOBoard.BasicData
{
    public class BDStatus
    {
        public int StatusSys { get; set; }
        /// <summary>The caption.</summary>
        public string Status { get; set; }
        public string Name { get; set; }
        public Color ColorCode { get; set; }
        public int SortOrder { get; set; }

        public Image GetImage(bool selected)
        {
            return DAStatus.GenerateImage(ColorCode, selected);
        }
    }
}
