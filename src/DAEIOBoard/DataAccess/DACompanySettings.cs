/*
 * Reads the first companysettings row each time Settings is accessed, so every access costs one
 * query and sees current values. An empty table makes Rows[0] throw, and a NULL column makes its
 * bool cast throw.
 */
using System.Data;

namespace DAEIOBoard.DataAccess
{
    /// <summary>
    /// The companysettings row, read anew on each access of Settings.
    /// </summary>
    public class DACompanySettings
    {
        public static DACompanySettings Settings
        {
            get
            {
                // LIMIT 1 without ORDER BY takes an arbitrary row if several exist.
                DataRow row = DABoard.CurrentObject.Fill("SELECT disablecalendarsync, futurestatusdisabled, allowautofuturestatusupdate FROM companysettings LIMIT 1").Tables[0].Rows[0];
                return new DACompanySettings { DisableCalendarSync = (bool)row[0], FutureStatusDisabled = (bool)row[1], AllowAutoFutureStatusUpdate = (bool)row[2] };
            }
        }

        public bool DisableCalendarSync { get; private set; }
        public bool FutureStatusDisabled { get; private set; }
        public bool AllowAutoFutureStatusUpdate { get; private set; }
    }
}
