using System;

namespace EIOBoardLibrary
{
    /// <summary>
    /// The program the library runs in; its value is the interface number given to EIOBoardData.Init.
    /// </summary>
    public enum EIOBoardApplicationType
    {
        Outlook = 1
    }

    /// <summary>
    /// Why the user is logged out.
    /// </summary>
    public enum LoggedOutMode
    {
        SystemShutdown
    }

    /// <summary>
    /// The parts of the board the manager thread refreshes.
    /// </summary>
    [Flags]
    public enum ThreadManagerItemChanged
    {
        Board = 1,
        AppointmentList = 2
    }

    /// <summary>
    /// Toolbar items the add-in knows; the library provides MyStatus, ShowBoard and ToggleFloatingPane.
    /// </summary>
    public enum ToolStripItemType
    {
        MyStatus,
        ShowBoard,
        ToggleFloatingPane,
        Notes,
        AddNotes,
        ViewNotes,
        Appointments,
        CreateNewClient,
        ViewExistingClient,
        Contacts,
        CreateNewContact,
        ViewExistingContact
    }
}
