/*
 * Defines the designer half of an Outlook appointment-window ribbon: InitializeComponent builds an
 * "EIOBoard" group inside the built-in appointment tab and wires the group's checkboxes and
 * dropdowns to the class's event handlers. The control fields stay null until InitializeComponent
 * runs.
 */
namespace VelbeNia
{
    partial class EBRibbon
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false, managed cleanup is skipped, and a null container is skipped
            // too.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Runs in both cases so the base ribbon always releases its own resources.
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        public void InitializeComponent()
        {
            Microsoft.Office.Tools.Ribbon.RibbonDialogLauncher ribbonDialogLauncherImpl1 = this.Factory.CreateRibbonDialogLauncher();
            this.lblAdjustPositions = this.Factory.CreateRibbonLabel();
            this.TabEB = this.Factory.CreateRibbonTab();
            this.grpEIOBoard = this.Factory.CreateRibbonGroup();
            this.chkSync = this.Factory.CreateRibbonCheckBox();
            this.chkAutoReturn = this.Factory.CreateRibbonCheckBox();
            this.chkPreRegGuests = this.Factory.CreateRibbonCheckBox();
            this.ddStatus = this.Factory.CreateRibbonDropDown();
            this.ddAutoReturnStatus = this.Factory.CreateRibbonDropDown();
            this.TabEB.SuspendLayout();
            this.grpEIOBoard.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblAdjustPositions
            // 
            this.lblAdjustPositions.Label = "    ";
            this.lblAdjustPositions.Name = "lblAdjustPositions";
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
            ribbonDialogLauncherImpl1.ScreenTip = "Show/Hide Attendees task pane";
            ribbonDialogLauncherImpl1.Visible = false;
            this.grpEIOBoard.DialogLauncher = ribbonDialogLauncherImpl1;
            this.grpEIOBoard.Items.Add(this.chkSync);
            this.grpEIOBoard.Items.Add(this.chkAutoReturn);
            this.grpEIOBoard.Items.Add(this.chkPreRegGuests);
            this.grpEIOBoard.Items.Add(this.ddStatus);
            this.grpEIOBoard.Items.Add(this.ddAutoReturnStatus);
            this.grpEIOBoard.Label = "EIOBoard";
            this.grpEIOBoard.Name = "grpEIOBoard";
            this.grpEIOBoard.DialogLauncherClick += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.grpEIOBoard_DialogLauncherClick);
            // 
            // chkSync
            // 
            this.chkSync.Label = "Set My Status";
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
            // chkPreRegGuests
            // 
            this.chkPreRegGuests.Label = "Pre-register Guests";
            this.chkPreRegGuests.Name = "chkPreRegGuests";
            this.chkPreRegGuests.ScreenTip = "Pre-register guests will pre-register a batch of attendees.";
            this.chkPreRegGuests.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.chkPreRegGuests_Click);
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
            this.ResumeLayout(false);

        }

        #endregion
        /// <summary>
        /// Bound to the Office control id "TabAppointment", so the group is added to Outlook's
        /// existing appointment tab.
        /// </summary>
        private Microsoft.Office.Tools.Ribbon.RibbonTab TabEB;
        private Microsoft.Office.Tools.Ribbon.RibbonGroup grpEIOBoard;
        private Microsoft.Office.Tools.Ribbon.RibbonCheckBox chkSync;
        /// <summary>
        /// Starts hidden, as does ddAutoReturnStatus.
        /// </summary>
        private Microsoft.Office.Tools.Ribbon.RibbonCheckBox chkAutoReturn;
        private Microsoft.Office.Tools.Ribbon.RibbonCheckBox chkPreRegGuests;
        private Microsoft.Office.Tools.Ribbon.RibbonDropDown ddStatus;
        private Microsoft.Office.Tools.Ribbon.RibbonDropDown ddAutoReturnStatus;
        private Microsoft.Office.Tools.Ribbon.RibbonLabel lblAdjustPositions;
    }
}
