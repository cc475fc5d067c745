using System;
using System.Collections.Generic;
using System.Data;

namespace ZendeLia
{
    /// <summary>
    /// Common information about a FLP link.
    /// </summary>
    public class LinkInfo
    {
        /// <summary>
        /// The direct casts throw if LinkID, FLPIsHourly, Resolution or SummaryType is DBNull or of
        /// another type, while the string columns become null on DBNull. Enum values are not
        /// range-checked. StartDate, EndDate and Status are not read from the row and stay default.
        /// </summary>
        public LinkInfo(DataRow Row)
        {
            LinkID = (int)Row["LinkID"];
            HistorianTag = Row["HistorianTag"] as string;
            DatabaseServer = Row["DatabaseServer"] as string;
            DatabaseName = Row["DatabaseName"] as string;
            FacDir = Row["FacDir"] as string;
            FacName = Row["FacName"] as string;
            LocName = Row["LocName"] as string;
            ParName = Row["ParName"] as string;
            IsHourly = (bool)Row["FLPIsHourly"];
            Resolution = (Resolution)(int)Row["Resolution"];
            SummaryType = (SummaryType)(int)Row["SummaryType"];
        }

        /// <summary>
        /// Converts a list of FLP links from a .NET DataTable (requires specific columns defined from database links table) to a generic List object.
        /// </summary>
        /// <param name="Table">Source DataTable.</param>
        public static List<LinkInfo> DataTableToInfoList(DataTable Table)
        {
            // Row order is kept, and an empty table gives an empty list.
            List<LinkInfo> newList = new List<LinkInfo>();

            foreach (DataRow Row in Table.Rows)
                newList.Add(new LinkInfo(Row));

            return newList;
        }

        public int LinkID;
        public string HistorianTag;
        public string DatabaseServer;
        public string DatabaseName;
        public string FacDir;
        public string FacName;
        public string LocName;
        public string ParName;
        public bool IsHourly;
        public Resolution Resolution;
        public SummaryType SummaryType;
        public DateTime StartDate;
        public DateTime EndDate;
        public LinkStatus Status;
    }
}
