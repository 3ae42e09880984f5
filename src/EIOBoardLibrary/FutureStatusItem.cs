using System;
using System.Data;
using HelperLibrary;

namespace EIOBoardLibrary
{
    /// <summary>
    /// One future status row of the current user.
    /// </summary>
    public class FutureStatusItem
    {
        public DateTime StartDate { get; set; }
        public int StatusSys { get; set; }
        public bool AutoReturnStatus { get; set; }
        public int ReturnStatusSys { get; set; }

        /// <summary>
        /// The rows of the data set's first table, in their order.
        /// </summary>
        public static ArrayList<FutureStatusItem> Create(DataSet data)
        {
            ArrayList<FutureStatusItem> list = new ArrayList<FutureStatusItem>();
            foreach (DataRow row in data.Tables[0].Rows)
            {
                list.Add(new FutureStatusItem
                {
                    StartDate = Convert.ToDateTime(row["StartDate"]),
                    StatusSys = Convert.ToInt32(row["StatusSys"]),
                    AutoReturnStatus = row["AutoReturnStatus"] != DBNull.Value && Convert.ToBoolean(row["AutoReturnStatus"]),
                    ReturnStatusSys = row["ReturnStatusSys"] == DBNull.Value ? 0 : Convert.ToInt32(row["ReturnStatusSys"])
                });
            }
            return list;
        }
    }
}
