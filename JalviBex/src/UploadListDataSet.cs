/*
 * Typed DataSet with one Uploads table of ten columns. The table overrides the DataTable factory
 * methods, so each row it creates is an UploadsRow. That row's properties read and write the
 * columns by name.
 */
using System;
using System.Data;

namespace JalviBex
{
    /// <summary>
    /// Typed data set of uploads, one row an upload, as StateMachine keeps its Current, Paused
    /// and History lists and stores History as XML.
    /// </summary>
    public class UploadListDataSet : DataSet
    {
        private UploadsDataTable _Uploads;

        public UploadListDataSet()
        {
            DataSetName = "UploadListDataSet";
            _Uploads = new UploadsDataTable();
            Tables.Add(_Uploads);
        }

        public UploadsDataTable Uploads
        {
            get { return _Uploads; }
        }

        public class UploadsDataTable : DataTable
        {
            public UploadsDataTable() : base("Uploads")
            {
                Columns.Add("UploadID", typeof(string));
                Columns.Add("FileName", typeof(string));
                Columns.Add("ServerAddress", typeof(string));
                Columns.Add("Status", typeof(string));
                Columns.Add("Identifier", typeof(string));
                Columns.Add("CRCCheck", typeof(bool));
                Columns.Add("RetryCount", typeof(int));
                Columns.Add("FileSize", typeof(long));
                Columns.Add("CompletionTime", typeof(DateTime));
                Columns.Add("StartTime", typeof(DateTime));
            }

            public DataColumn UploadIDColumn
            {
                get { return Columns["UploadID"]; }
            }

            /// <summary>
            /// Values go to Rows.Add by position, so their order must match the column order set in
            /// the constructor. A value that can't convert to its column's type makes Add throw.
            /// </summary>
            public UploadsRow AddUploadsRow(string UploadID, string FileName, string ServerAddress, string Status, string Identifier,
                bool CRCCheck, int RetryCount, long FileSize, DateTime CompletionTime, DateTime StartTime)
            {
                return (UploadsRow)Rows.Add(UploadID, FileName, ServerAddress, Status, Identifier, CRCCheck, RetryCount, FileSize, CompletionTime, StartTime);
            }

            public void RemoveUploadsRow(UploadsRow row)
            {
                Rows.Remove(row);
            }

            protected override DataTable CreateInstance()
            {
                // Clone and Copy call this, so copies of the table stay UploadsDataTable instances
                // with the same columns.
                return new UploadsDataTable();
            }

            protected override Type GetRowType()
            {
                return typeof(UploadsRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                // Every new row is made here, so the cast in AddUploadsRow holds.
                return new UploadsRow(builder);
            }
        }

        public class UploadsRow : DataRow
        {
            internal UploadsRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// The getters cast the raw field, so a field holding DBNull throws
            /// InvalidCastException. Status and CompletionTime are the only properties with
            /// setters.
            /// </summary>
            public string UploadID { get { return (string)this["UploadID"]; } }
            public string FileName { get { return (string)this["FileName"]; } }
            public string ServerAddress { get { return (string)this["ServerAddress"]; } }
            public string Status { get { return (string)this["Status"]; } set { this["Status"] = value; } }
            public bool CRCCheck { get { return (bool)this["CRCCheck"]; } }
            public int RetryCount { get { return (int)this["RetryCount"]; } }
            public DateTime CompletionTime { get { return (DateTime)this["CompletionTime"]; } set { this["CompletionTime"] = value; } }
        }
    }
}
