using System;
using System.Drawing;

namespace VelbeNia
{
    public partial class EBRibbon : Microsoft.Office.Tools.Ribbon.RibbonBase
    {
        private void currentItem_Write(ref bool Cancel)
        {
            try
            {
                if (Globals.Ribbons.MainRibbon.EntryPoint != null)
                {

                    SaveEBRibbonData();

                    if (currentItem != null)
                    {
                        String location = currentItem.Location ?? String.Empty;
                        if (location.EndsWith(" "))
                        {
                            location = location.Trim();
                        }
                        else
                        {
                            location = location + " ";
                        }



                        currentItem.BillingInformation = currentItem.BillingInformation;

                        currentItem.Location = location;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(HelperLibrary.AdvMessageBox.PrintExceptionRec(ex));
            }
        }

        private void FindControl()
        {
            if (inspector != null)
            {
                foreach (Microsoft.Office.Core.CommandBar commandbar in inspector.CommandBars)
                {
                    foreach (Microsoft.Office.Core.CommandBarControl commandbarControl in commandbar.Controls)
                    {
                    }
                }

            }
        }
        private void bwLoader_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            try
            {
                grpEIOBoard.Label = "EIOBoard";

                if (e.Cancelled)
                {
                    return;
                }

                if (e.Error != null)
                {
                    if (HelperLibrary.PException.GetFirstOccurenceOfException<System.Runtime.InteropServices.COMException>(e.Error) != null)
                    {
                        grpEIOBoard.Visible = false;
                        System.Diagnostics.Trace.WriteLine(HelperLibrary.AdvMessageBox.PrintExceptionRec(e.Error));
                    }
                    else
                    {
                        HelperLibrary.AdvMessageBox.Show(e.Error);
                    }
                }
                else if (statusList != null)
                {
                    chkSync.Checked = IsSync;
                    Fill(this.Factory, ddStatus, statusList, RadioRibbonCollectionStatus, false);
                    foreach (Microsoft.Office.Tools.Ribbon.RibbonDropDownItem item in ddStatus.Items) RibbonItemsStatus.Add(item);

                    RadioRibbonCollectionStatus.RadionRibbonItems = RibbonItemsStatus;

                    Status = (Status > 0) ? Status : Globals.Ribbons.MainRibbon.EntryPoint.GetOutStatusSys();
                    foreach (Microsoft.Office.Tools.Ribbon.RibbonDropDownItem item in ddStatus.Items)
                    {
                        if (Convert.ToInt32(item.Tag) == Status)
                        {
                            ddStatus.SelectedItem = item;
                            RadioRibbonCollectionStatus.WhoIsChecked = Convert.ToInt32(item.Tag);
                            ddStatus.Image = RadioRibbonCollectionStatus.SelectedImage;
                            Status = Convert.ToInt32(item.Tag);
                        }
                    }

                    if (ddStatus.Items.Count > 0 && ddStatus.SelectedItem == null)
                    {
                        ddStatus.SelectedItemIndex = 0;
                    }

                    chkSync_Click(sender, null);

                    if (Globals.Ribbons.MainRibbon.EntryPoint.AllowAutoFutureStatusUpdate())
                    {
                        ddAutoReturnStatus.Visible = chkAutoReturn.Visible = true;

                        chkAutoReturn.Checked = IsAutoReturn;
                        Fill(this.Factory, ddAutoReturnStatus, statusList, RadioRibbonCollectionAutoRetStatus, true);
                        foreach (Microsoft.Office.Tools.Ribbon.RibbonDropDownItem item in ddAutoReturnStatus.Items) RibbonItemsAutoRetStatus.Add(item);

                        RadioRibbonCollectionAutoRetStatus.RadionRibbonItems = RibbonItemsAutoRetStatus;

                        ReturnStatus = (ReturnStatus >= 0) ? ReturnStatus : Globals.Ribbons.MainRibbon.EntryPoint.GetInStatusSys();
                        foreach (Microsoft.Office.Tools.Ribbon.RibbonDropDownItem item in ddAutoReturnStatus.Items)
                        {
                            if (Convert.ToInt32(item.Tag) == ReturnStatus)
                            {
                                ddAutoReturnStatus.SelectedItem = item;
                                RadioRibbonCollectionAutoRetStatus.WhoIsChecked = Convert.ToInt32(item.Tag);
                                ddAutoReturnStatus.Image = RadioRibbonCollectionAutoRetStatus.SelectedImage;
                                ReturnStatus = Convert.ToInt32(item.Tag);
                            }
                        }

                        if (ddAutoReturnStatus.Items.Count > 0 && ddAutoReturnStatus.SelectedItem == null)
                        {
                            ddAutoReturnStatus.SelectedItemIndex = 0;
                        }

                        chkAutoReturn_Click(sender, null);
                    }
                    else
                    {
                        ddAutoReturnStatus.Visible = chkAutoReturn.Visible = false;
                    }

                    SaveEBRibbonData();
                }
            }
            catch (Exception ex)
            {
                try
                {
                    this.HandleControls(false);
                }
                catch { }
                HelperLibrary.AdvMessageBox.Show(ex, "EIOBoard Error");
            }
            isLoaded = true;
        }


        private void bwLoader_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            //If thread is MTA, than we have to create an STA thread to access to the Outlook object
            if (System.Threading.Thread.CurrentThread.GetApartmentState() != System.Threading.ApartmentState.STA)
            {
                DAEIOBoard.ExecuteMethod.Run(System.Threading.ApartmentState.STA, new System.ComponentModel.DoWorkEventHandler(bwLoader_DoWork), sender, e);
                return;
            }

            if (Globals.Ribbons.MainRibbon.EntryPoint != null)
            {
                String entryId = (currentItem != null) ? currentItem.EntryID : null;
                int occurrence = (currentItem != null) ? (int)currentItem.RecurrenceState : (int)Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptNotRecurring;
                DateTime start = (currentItem != null) ? currentItem.Start : DateTime.Now;

                if (entryId == null) entryId = "";

                Globals.Ribbons.MainRibbon.EntryPoint.GetStatus(out statusList);
                Globals.Ribbons.MainRibbon.EntryPoint.GetEBRibbonData(entryId, occurrence, start, out IsSync, out IsAutoReturn, out Status, out ReturnStatus);
            }
        }

        private void HandleControls()
        {
            HandleControls(this.chkSync.Enabled);
        }

        private void HandleControls(Boolean enable)
        {
            if (enable)
            {
                if (chkSync == null) return;
                chkSync.Enabled = true;
                chkAutoReturn.Enabled = chkSync.Checked;
                ddStatus.Enabled = chkSync.Checked && chkSync.Enabled;
                this.ddAutoReturnStatus.Enabled = chkAutoReturn.Checked && chkAutoReturn.Enabled;
            }
            else
            {
                if (chkSync == null) return;
                chkSync.Enabled = false;
                chkAutoReturn.Enabled = false;
                ddAutoReturnStatus.Enabled = false;
                ddStatus.Enabled = false;
            }

            this.lblAdjustPositions.Visible = this.chkAutoReturn.Visible;
        }

        public static void Fill(Microsoft.Office.Tools.Ribbon.RibbonFactory factory,
                                    Microsoft.Office.Tools.Ribbon.RibbonDropDown cb,
                                    DAEIOBoard.BasicData.BDStatus[] statusList,
                                    EIOBoard_Outlook_Addin.RadioRibbonItemsCollection RadioRibbonCollection,
                                    Boolean addPrevStatus)
        {
            int seq = -1;

            if (cb == null) throw new NullReferenceException("Invalid RibbonComboBox");

            cb.Items.Clear();
            RadioRibbonCollection.RadionRibbonItemsColors.Clear();

            if (statusList != null)
            {
                if (addPrevStatus)
                {
                    Microsoft.Office.Tools.Ribbon.RibbonDropDownItem t = factory.CreateRibbonDropDownItem();
                    t.Label = "[Previous Status]";
                    t.ScreenTip = t.Label;
                    t.Tag = 0;
                    Color color = Color.White;
                    t.Image = DAEIOBoard.DataAccess.DAStatus.GenerateImage(color, Convert.ToInt32(t.Tag) == seq);

                    RadioRibbonCollection.RadionRibbonItemsColors.Add(color);
                    cb.Items.Add(t);
                }

                foreach (DAEIOBoard.BasicData.BDStatus row in statusList)
                {
                    Microsoft.Office.Tools.Ribbon.RibbonDropDownItem t = factory.CreateRibbonDropDownItem();
                    t.Label = row.Status;
                    t.ScreenTip = t.Label;
                    t.Tag = row.StatusSys;
                    Color color = row.ColorCode;
                    t.Image = DAEIOBoard.DataAccess.DAStatus.GenerateImage(color, Convert.ToInt32(t.Tag) == seq);

                    RadioRibbonCollection.RadionRibbonItemsColors.Add(color);
                    cb.Items.Add(t);
                }
            }
        }

        private void chkSync_Click(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            try
            {
                IsSync = chkSync.Checked;
                HandleControls();
                SaveEBRibbonData();
            }
            catch (Exception ex)
            {
                HelperLibrary.AdvMessageBox.Show(ex, "EIOBoard Error");

            }
        }

        private void chkAutoReturn_Click(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            try
            {
                IsAutoReturn = chkAutoReturn.Checked;
                HandleControls();
                SaveEBRibbonData();
            }
            catch (Exception ex)
            {
                HelperLibrary.AdvMessageBox.Show(ex, "EIOBoard Error");
            }
        }

        private void ddStatus_SelectionChanged(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            try
            {
                Status = Convert.ToInt32(ddStatus.SelectedItem.Tag);
                RadioRibbonCollectionStatus.WhoIsChecked = Convert.ToInt32(ddStatus.SelectedItem.Tag);
                ddStatus.Image = RadioRibbonCollectionStatus.SelectedImage;
                SaveEBRibbonData();
            }
            catch (Exception ex)
            {
                HelperLibrary.AdvMessageBox.Show(ex, "EIOBoard Error");
            }
        }

        private void ddAutoReturnStatus_SelectionChanged(object sender, Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs e)
        {
            try
            {
                ReturnStatus = Convert.ToInt32(ddAutoReturnStatus.SelectedItem.Tag);
                RadioRibbonCollectionAutoRetStatus.WhoIsChecked = Convert.ToInt32(ddAutoReturnStatus.SelectedItem.Tag);
                ddAutoReturnStatus.Image = RadioRibbonCollectionAutoRetStatus.SelectedImage;
                SaveEBRibbonData();
            }
            catch (Exception ex)
            {
                HelperLibrary.AdvMessageBox.Show(ex, "EIOBoard Error");
            }
        }

        private void SaveEBRibbonData()
        {
            SaveEBRibbonData(false);
        }
        private void SaveEBRibbonData(Boolean isClosing)
        {
            try
            {
                int occurrence = (int)Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptNotRecurring;
                DateTime start = DateTime.Now;

                if (Globals.Ribbons.MainRibbon.EntryPoint != null)
                {
                    try
                    {
                        EntryID = (currentItem != null) ? currentItem.EntryID : null;
                        occurrence = (currentItem != null) ? (int)currentItem.RecurrenceState : (int)Microsoft.Office.Interop.Outlook.OlRecurrenceState.olApptNotRecurring;
                        start = (currentItem != null) ? currentItem.Start : DateTime.Now;
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        System.Diagnostics.Trace.WriteLine(HelperLibrary.AdvMessageBox.PrintExceptionRec(ex));
                        IsSync = false;
                    }
                    if (EntryID == null) EntryID = "";
                    if (Globals.Ribbons.MainRibbon.EntryPoint.EnableAppointmentRibbon())
                    {
                        Globals.Ribbons.MainRibbon.EntryPoint.SetEBRibbonData(EntryID, occurrence, start, IsSync, Globals.Ribbons.MainRibbon.EntryPoint.AllowAutoFutureStatusUpdate() ? IsAutoReturn : false, Status, ReturnStatus);
                    }
                    else
                    {
                        Globals.Ribbons.MainRibbon.EntryPoint.SetEBRibbonData(EntryID, occurrence, start, false, IsAutoReturn, Status, ReturnStatus);
                    }
                    if (isLoaded && !isClosing && currentItem != null)
                    {
                        currentItem.BillingInformation = currentItem.BillingInformation;
                    }
                }
            }
            catch (System.AppDomainUnloadedException ex)
            {
                System.Diagnostics.Trace.WriteLine(HelperLibrary.AdvMessageBox.PrintExceptionRec(ex));
            }
        }

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Ribbon Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        public void InitializeComponent()
        {
            this.TabEB = this.Factory.CreateRibbonTab();
            this.grpEIOBoard = this.Factory.CreateRibbonGroup();
            this.chkSync = this.Factory.CreateRibbonCheckBox();
            this.chkAutoReturn = this.Factory.CreateRibbonCheckBox();
            this.lblAdjustPositions = this.Factory.CreateRibbonLabel();
            this.ddStatus = this.Factory.CreateRibbonDropDown();
            this.ddAutoReturnStatus = this.Factory.CreateRibbonDropDown();
            this.TabEB.SuspendLayout();
            this.grpEIOBoard.SuspendLayout();
            // 
            // TabEB
            // 
            this.TabEB.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
            this.TabEB.ControlId.OfficeId = "TabAppointment";
            this.TabEB.Groups.Add(this.grpEIOBoard);
            this.TabEB.Label = "TabAppointment";
            this.TabEB.Name = "TabEB";
            // 
            // grpEIOBoard
            // 
            this.grpEIOBoard.Items.Add(this.chkSync);
            this.grpEIOBoard.Items.Add(this.chkAutoReturn);
            this.grpEIOBoard.Items.Add(this.lblAdjustPositions);
            this.grpEIOBoard.Items.Add(this.ddStatus);
            this.grpEIOBoard.Items.Add(this.ddAutoReturnStatus);
            this.grpEIOBoard.Label = "EIOBoard";
            this.grpEIOBoard.Name = "grpEIOBoard";
            // 
            // chkSync
            // 
            this.chkSync.Label = "Synchronize";
            this.chkSync.Name = "chkSync";
            this.chkSync.ScreenTip = "Sync. will override previous values in the date range";
            this.chkSync.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.chkSync_Click);
            // 
            // chkAutoReturn
            // 
            this.chkAutoReturn.Label = "Auto Return";
            this.chkAutoReturn.Name = "chkAutoReturn";
            this.chkAutoReturn.ScreenTip = "Auto Return Status";
            this.chkAutoReturn.Visible = false;
            this.chkAutoReturn.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.chkAutoReturn_Click);
            // 
            // lblAdjustPositions
            // 
            this.lblAdjustPositions.Label = "    ";
            this.lblAdjustPositions.Name = "lblAdjustPositions";
            // 
            // ddStatus
            // 
            this.ddStatus.Label = "Status     ";
            this.ddStatus.Name = "ddStatus";
            this.ddStatus.ScreenTip = "Status";
            this.ddStatus.SelectionChanged += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ddStatus_SelectionChanged);
            // 
            // ddAutoReturnStatus
            // 
            this.ddAutoReturnStatus.Label = "R. Status ";
            this.ddAutoReturnStatus.Name = "ddAutoReturnStatus";
            this.ddAutoReturnStatus.ScreenTip = "Auto Return Status";
            this.ddAutoReturnStatus.Visible = false;
            this.ddAutoReturnStatus.SelectionChanged += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ddAutoReturnStatus_SelectionChanged);
            // 
            // EBRibbon
            // 
            this.Name = "EBRibbon";
            this.RibbonType = "Microsoft.Outlook.Appointment";
            this.Tabs.Add(this.TabEB);
            this.Close += new System.EventHandler(this.EBRibbon_Close);
            this.Load += new Microsoft.Office.Tools.Ribbon.RibbonUIEventHandler(this.EBRibbon_Load);
            this.TabEB.ResumeLayout(false);
            this.TabEB.PerformLayout();
            this.grpEIOBoard.ResumeLayout(false);
            this.grpEIOBoard.PerformLayout();

        }

        #endregion
    }
}
