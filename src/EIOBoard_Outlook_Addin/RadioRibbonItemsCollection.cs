/*
 * Drives a set of ribbon drop-down items as a radio group by keeping a color list parallel to the
 * item list. Setting WhoIsChecked regenerates every item's image, using the checked style only for
 * the item whose Tag converts to that number, and remembers that image as SelectedImage.
 */
using System;
using System.Collections.Concurrent;
using HelperLibrary;
using DAEIOBoard.DataAccess;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;
using Microsoft.Office.Core;
using EIOBoardLibrary;
using AppointmentClass = Microsoft.Office.Interop.Outlook.AppointmentItem;
using EIOBoardLibrary.Sync;
using DAEIOBoard;
using static HelperLibrary.AdvMessageBox;
using static EIOBoardLibrary.AdvMessageBoxExt;
using Microsoft.Office.Tools.Ribbon;
using System.Resources;
using System.Drawing;

namespace EIOBoard_Outlook_Addin
{
    public class RadioRibbonItemsCollection
    {
        /// <summary>
        /// RadionRibbonItemsColors is matched to RadionRibbonItems by index, so both lists must
        /// have the same order and at least as many colors as items.
        /// </summary>
        public ArrayList<RibbonDropDownItem> RadionRibbonItems;
        public ArrayList<Color> RadionRibbonItemsColors;
        int i;
        int whoIsChecked;
        Image selectedImage;

        public RadioRibbonItemsCollection()
        {
            RadionRibbonItems = new ArrayList<RibbonDropDownItem>();
            RadionRibbonItemsColors = new ArrayList<Color>();
        }

        /// <summary>
        /// Only the item list is set here; RadionRibbonItemsColors stays null until assigned, and
        /// WhoIsChecked indexes into it.
        /// </summary>
        public RadioRibbonItemsCollection(ArrayList<RibbonDropDownItem> RadionRibbonItems)
        {
            this.RadionRibbonItems = RadionRibbonItems;
        }

        public int WhoIsChecked
        {
            get { return whoIsChecked; }
            set
            {
                // whoIsChecked starts at 0, so assigning 0 first regenerates nothing. Example:
                // tags 0, 1, 2 and value 2 give the checked image to the third item only; a value
                // matching no tag leaves SelectedImage null.
                if (whoIsChecked != value)
                {
                    whoIsChecked = value;
                    i = 0;
                    selectedImage = null;
                    foreach (RibbonDropDownItem item in RadionRibbonItems)
                    {
                        if (Convert.ToInt32(item.Tag) == whoIsChecked) item.Image = selectedImage = DAStatus.GenerateImage(RadionRibbonItemsColors[i], true);
                        else item.Image = DAStatus.GenerateImage(RadionRibbonItemsColors[i], false);
                        i++;
                    }
                }
            }
        }

        public Image SelectedImage
        {
            get { return selectedImage; }
        }
    }
}
