/*
 * Wraps one Outlook inspector together with a custom task pane and the AttendeesUC control. The
 * constructor reads the AttendeesUC property to subscribe to the control's first-navigation event,
 * so creating a wrapper creates its control immediately. That builds the browser form and starts
 * WebView2 environment creation.
 */
using Outlook = Microsoft.Office.Interop.Outlook;
using EIOBoardLibrary;
using Microsoft.Office.Tools;

namespace VelbeNia
{
    public partial class InspectorWrapper
    {
        #region Members
        /// <summary>
        /// The wrapped Outlook inspector
        /// </summary>
        private Outlook.Inspector inspector;
        /// <summary>
        /// taskpane used to embed a user control
        /// </summary>
        private CustomTaskPane taskPane;
        /// <summary>
        /// Main control of EvtaRio plugin
        /// </summary>
        private AttendeesUC attendeesUC;
        #endregion

        #region Events
        public delegate void AttendeesUCAddedDelegate();
        public event AttendeesUCAddedDelegate AttendeesUCAdded;
        #endregion
        #region Public Properties
        /// <summary>
        /// taskpane used to embed a user control
        /// </summary>
        public CustomTaskPane CustomTaskPane
        {
            get
            {
                return taskPane;
            }
        }
        /// <summary>
        /// Main control of EvtaRio plugin
        /// </summary>
        public AttendeesUC AttendeesUC
        {
            get
            {
                if (attendeesUC == null)
                {
                    // NewObject gives each wrapper its own control and also makes it the shared
                    // CurrentObject, so CurrentObject returns the control of the most recently
                    // created wrapper.
                    attendeesUC = AttendeesUC.NewObject;
                }
                return attendeesUC;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The contructor
        /// </summary>
        public InspectorWrapper(Outlook.Inspector Inspector)
        {
            inspector = Inspector;
            // This is the first read of the property, so the control is created here in the
            // constructor, before any navigation can complete.
            AttendeesUC.WebviewNavigated += AttendeesUC_WebviewNavigated;
            ((Outlook.InspectorEvents_10_Event)inspector).Close += Inspector_Close;
        }

        /// <summary>
        /// Puts the attendees control on the inspector once its page has loaded
        /// </summary>
        private void AttendeesUC_WebviewNavigated()
        {
            taskPane = Globals.ThisAddIn.CustomTaskPanes.Add(AttendeesUC, "Attendees", inspector);
            AttendeesUCAdded?.Invoke();
        }

        /// <summary>
        /// Removes the task pane and this wrapper when the inspector closes
        /// </summary>
        private void Inspector_Close()
        {
            ((Outlook.InspectorEvents_10_Event)inspector).Close -= Inspector_Close;
            if (taskPane != null)
            {
                Globals.ThisAddIn.CustomTaskPanes.Remove(taskPane);
                taskPane = null;
            }
            Globals.ThisAddIn.InspectorWrappers.Remove(inspector);
        }
        #endregion
    }
}
