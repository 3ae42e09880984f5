using System.Collections.Generic;
using System.Data;
using System.Drawing;
using DAEIOBoard.BasicData;

namespace DAEIOBoard.DataAccess
{
    public static class DAStatus
    {
        /// <summary>
        /// The statuses a user can choose, by SortOrder; null before DABoard is connected.
        /// </summary>
        public static List<BDStatus> FilterList()
        {
            if (!DABoard.CurrentObject.IsConnected)
                return null;
            List<BDStatus> list = new List<BDStatus>();
            foreach (DataRow row in DABoard.CurrentObject.Fill("SELECT statussys, status, name, colorcode, sortorder FROM statuses ORDER BY sortorder, statussys").Tables[0].Rows)
            {
                list.Add(new BDStatus
                {
                    StatusSys = (int)row[0],
                    Status = (string)row[1],
                    Name = (string)row[2],
                    ColorCode = Color.FromArgb((int)row[3]),
                    SortOrder = (int)row[4]
                });
            }
            return list;
        }

        /// <summary>
        /// A 16x16 square of the colour with a grey edge; the selected one has a black border and a dot.
        /// </summary>
        public static Image GenerateImage(Color color, bool selected)
        {
            Bitmap bmp = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(color);
                if (selected)
                {
                    g.DrawRectangle(Pens.Black, 0, 0, 15, 15);
                    g.DrawRectangle(Pens.Black, 1, 1, 13, 13);
                    g.FillEllipse(color.GetBrightness() > 0.5f ? Brushes.Black : Brushes.White, 5, 5, 6, 6);
                }
                else
                {
                    g.DrawRectangle(Pens.Gray, 0, 0, 15, 15);
                }
            }
            return bmp;
        }
    }
}
