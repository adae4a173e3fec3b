/*
 * Tracks uploads in three in-memory lists, current, paused and history, plus a list of server
 * addresses. A row moves between lists by copying its ItemArray into the target table, removing
 * the source row and accepting changes on both. Initialize must run first: it fills the paused
 * list from per-upload registry subkeys and history from an XML file. ResumeUpload marks a current
 * row 'In Progress' only when none is, otherwise 'Queued'. History and server addresses are saved
 * as XML in the user's application data folder.
 */
using System;
using Microsoft.Win32;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace JalviBex
{
    class StateMachine
    {
        private static UploadListDataSet _CurrentDataSet;
        private static UploadListDataSet _PausedDataSet;
        private static UploadListDataSet _HistoryDataSet;
        private static ServerLocationsDataSet _ServerLocations;

        /// <summary>
        /// Both files live in Application.UserAppDataPath; only history and server locations are
        /// written to files here.
        /// </summary>
        static string _HistoryFileName = "HistoryDataSet.xml";
        static string _ServerLocationsFileName = "ServerLocations.xml";

        private StateMachine()
        {
        }

        #region Properties
        public static UploadListDataSet PausedDataSet
        {
            get{ return _PausedDataSet;}
        }

        public static UploadListDataSet CurrentDataSet
        {
            get { return _CurrentDataSet;}
        }

        /// <summary>
        /// True when no row other than this one is 'In Progress'; the given upload's own status is
        /// ignored.
        /// </summary>
        public static bool CanStartUpload(string UploadID)
        {
            DataView CurView = new DataView(_CurrentDataSet.Uploads); 
            CurView.RowFilter = "Status='In Progress' and UploadID <> '" + FilterValue(UploadID) + "'";
            if (CurView.Count == 0) return true;
            else return false;
        }

        public static bool AnyUploadsRemaining()
        {
            DataView CurView = new DataView(_CurrentDataSet.Uploads);
            CurView.RowFilter = "Status='In Progress' or Status='Queued'";
            if (CurView.Count > 0) return true;
            else return false; 
        }

        /// <summary>
        /// Moves each running or queued row to the paused list with status 'Paused'.
        /// </summary>
        public static void PauseAllUploads()
        {
            DataView CurView = new DataView(_CurrentDataSet.Uploads); 
            CurView.RowFilter = "Status='In Progress' or Status='Queued'";
            foreach (DataRowView TransferRow in CurView)
            {
                PauseUpload(((UploadListDataSet.UploadsRow)TransferRow.Row).UploadID, false);
                TransferRow.Row.Delete();
            }
            _CurrentDataSet.AcceptChanges(); 
        }

        public static UploadListDataSet HistoryDataSet
        {
            get
            {
                return _HistoryDataSet;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns false when the ID is already in the current list; the paused list is not
        /// checked. Otherwise it reads the upload's registry subkey and adds a 'Queued' row.
        /// </summary>
        public static bool NewUpload(string uploadID)
        {

            DataView CurView = new DataView(_CurrentDataSet.Uploads); 
            CurView.RowFilter = "[UploadID] = '" + FilterValue(uploadID) + "'";
            if (CurView.Count > 0)
            {
                return false; 
            }

            using (RegistryKey NewKey = Registry.CurrentUser.OpenSubKey(@"Software\Blade\TransferServices\" + uploadID))
            {
                // NumOfRetries must be stored as a DWORD, and CRCCheck and FileSize as strings
                // that parse; a missing subkey or value throws instead of returning false.
                string Filename = (string)NewKey.GetValue("Filename");
                string URL = (string)NewKey.GetValue("URL");

                string Identifier = (string)NewKey.GetValue("Identifier");
                int NumOfRetries = (int)NewKey.GetValue("NumOfRetries");
                bool CRCCheck = bool.Parse((string)NewKey.GetValue("CRCCheck"));
                long FileSize = long.Parse((string)NewKey.GetValue("FileSize"));

                _CurrentDataSet.Uploads.AddUploadsRow(uploadID, Filename, URL, "Queued", Identifier, CRCCheck, NumOfRetries, 
                    FileSize, DateTime.MinValue, DateTime.Now); 
            }
            return true; 
        }

        /// <summary>
        /// Throws when the ID is not in the current list. The row is copied into history as
        /// 'Completed' with the current time, removed from the current list, and the history file
        /// rewritten; no queued row is started here.
        /// </summary>
        public static void CompleteUpload(string UploadID)
        {
            DataView CurView = new DataView(_CurrentDataSet.Uploads); 
            CurView.RowFilter = "UploadID='" + FilterValue(UploadID) + "'";
            if (CurView.Count == 0) throw new ApplicationException("Unable to find current transfer with identifier:" + UploadID);

            UploadListDataSet.UploadsRow CurrentEntry = (UploadListDataSet.UploadsRow)CurView[0].Row;
            UploadListDataSet.UploadsRow HistoryRow = (UploadListDataSet.UploadsRow)_HistoryDataSet.Uploads.Rows.Add(CurrentEntry.ItemArray);
            HistoryRow.Status = "Completed";
            HistoryRow.CompletionTime = DateTime.Now;

            _CurrentDataSet.Uploads.RemoveUploadsRow(CurrentEntry);
            _CurrentDataSet.AcceptChanges();
            _HistoryDataSet.AcceptChanges();

            CommitDataSet(_HistoryDataSet, _HistoryFileName); 
        }

        /// <summary>
        /// An ID already in the paused list is a silent no-op; one found in neither list throws.
        /// The copy is marked 'Errored' or 'Paused' by the flag, and nothing in this class writes
        /// the paused list to a file.
        /// </summary>
        public static void PauseUpload(string UploadID, bool errored)
        {
            DataView CurView = new DataView(_CurrentDataSet.Uploads);
            CurView.RowFilter = "UploadID='" + FilterValue(UploadID) + "'";
            if (CurView.Count == 0)
            {
                //Check paused table - return. 
                CurView = new DataView(_PausedDataSet.Uploads); 
                CurView.RowFilter = "UploadID='" + FilterValue(UploadID) + "'"; 
                if (CurView.Count == 0)
                {
                    throw new ApplicationException("Unable to find current transfer with identifier:" + UploadID);                 
                }
                return; 
            }

            UploadListDataSet.UploadsRow CurrentEntry = (UploadListDataSet.UploadsRow)CurView[0].Row; 
            UploadListDataSet.UploadsRow PausedRow = (UploadListDataSet.UploadsRow)_PausedDataSet.Uploads.Rows.Add(CurrentEntry.ItemArray);
            if (errored == true) PausedRow.Status = "Errored";
            else PausedRow.Status = "Paused"; 

            _CurrentDataSet.Uploads.RemoveUploadsRow(CurrentEntry);
            _CurrentDataSet.AcceptChanges();
            _PausedDataSet.AcceptChanges(); 
        }

        /// <summary>
        /// Returns true when the upload was set to run. If the row is already in Current, it is
        /// reused in place. A running upload is 'In Progress', as the other methods look for it.
        /// </summary>
        public static bool ResumeUpload(string UploadID)
        {
            bool AlreadyCurrent = false; 

            // Paused is searched first, then current; a row found in current is reused, otherwise
            // its values are copied into current and the paused row removed.
            DataView CurView = new DataView(_PausedDataSet.Uploads); 
            CurView.RowFilter = "UploadID='" + FilterValue(UploadID) + "'"; 
            if (CurView.Count == 0)
            {
                CurView = new DataView(_CurrentDataSet.Uploads);
                CurView.RowFilter = "UploadID='" + FilterValue(UploadID) + "'";

                if (CurView.Count == 0)
                {
                    throw new ApplicationException("Unable to find paused transfer with identifier:" + UploadID);
                }
                AlreadyCurrent = true; 
            }

            UploadListDataSet.UploadsRow CurrentEntry; 

            if (AlreadyCurrent == false)
            {
                UploadListDataSet.UploadsRow CurrentEntryFromPausedTable = (UploadListDataSet.UploadsRow)CurView[0].Row;
                CurrentEntry = (UploadListDataSet.UploadsRow)_CurrentDataSet.Uploads.Rows.Add(CurrentEntryFromPausedTable.ItemArray);
                _PausedDataSet.Uploads.RemoveUploadsRow(CurrentEntryFromPausedTable);
            }
            else
            {
                CurrentEntry = (UploadListDataSet.UploadsRow)CurView[0].Row; 
            }

            //Check for any running transfers. 
            DataView RunningTransfers = new DataView(_CurrentDataSet.Uploads); 
            // Counted after the move; a row copied from the paused list still has its paused
            // status, so it does not count itself. Example: one other upload 'In Progress' gives a
            // count of 1, so this row becomes 'Queued' and false is returned.
            RunningTransfers.RowFilter = "[Status] = 'In Progress'";
            //check if no other uploads are running
            bool NoneRunning = (RunningTransfers.Count == 0);

            if (NoneRunning == true)
            {
                CurrentEntry.Status = "In Progress";
            }
            else
            {
                CurrentEntry.Status = "Queued";
            }
            _CurrentDataSet.AcceptChanges();
            _PausedDataSet.AcceptChanges(); 

            return NoneRunning; 
        }

        /// <summary>
        /// Returns the paused row, else a current row still 'Queued', else null; a current row that
        /// is 'In Progress' is not returned.
        /// </summary>
        public static UploadListDataSet.UploadsRow GetPausedUpload(string UploadID)
        {
            DataView CurView = new DataView(_PausedDataSet.Uploads); 
            CurView.RowFilter = "UploadID='" + FilterValue(UploadID) + "'"; 
            if (CurView.Count > 0)
            {
                return (UploadListDataSet.UploadsRow)CurView[0].Row;
            }

            CurView = new DataView(_CurrentDataSet.Uploads);
            CurView.RowFilter = "UploadID='" + FilterValue(UploadID) + "' and Status='Queued'";
            if (CurView.Count > 0)
            {
                return (UploadListDataSet.UploadsRow)CurView[0].Row;
            }
            return null; 
        }

        /// <summary>
        /// Returns the first queued row in the table's row order, or null.
        /// </summary>
        public static UploadListDataSet.UploadsRow GetNextQueuedUpload()
        {
            DataView CurView = new DataView(_CurrentDataSet.Uploads); 
            CurView.RowFilter = "Status='Queued'";
            if (CurView.Count > 0)
            {
                return (UploadListDataSet.UploadsRow)CurView[0].Row;
            }
            return null; 
        }

        /// <summary>
        /// Loads the file once on first use and caches the set; later changes reach the file only
        /// through AddServer and DeleteServer.
        /// </summary>
        public static ServerLocationsDataSet GetServerLocations()
        {
            if (_ServerLocations == null)
            {
                _ServerLocations = new ServerLocationsDataSet();
                LoadDataSet(_ServerLocations, _ServerLocationsFileName); 
            }
            return _ServerLocations; 
        }

        /// <summary>
        /// An address already listed is ignored and the file left unchanged; a new one is added and
        /// the file rewritten.
        /// </summary>
        public static void AddServer(string ServerAddress)
        {
            if (_ServerLocations == null) GetServerLocations();
            DataView CurView = new DataView(_ServerLocations.ServerAddresses);
            CurView.RowFilter = "Address='" + FilterValue(ServerAddress) + "'"; 
            if (CurView.Count == 0)
            {
                _ServerLocations.ServerAddresses.Rows.Add(new string[] { ServerAddress });
                CommitDataSet(_ServerLocations, _ServerLocationsFileName); 
            }
        }

        /// <summary>
        /// Deletes every row with that address and rewrites the file even when nothing matched.
        /// </summary>
        public static void DeleteServer(string ServerAddress)
        {
            if (_ServerLocations == null) GetServerLocations();
            DataView CurView = new DataView(_ServerLocations.ServerAddresses); 
            CurView.RowFilter = "Address='" + FilterValue(ServerAddress) + "'"; 
            foreach (DataRowView RowView in CurView)
            {
                RowView.Row.Delete(); 
            }
            _ServerLocations.AcceptChanges();
            CommitDataSet(_ServerLocations, _ServerLocationsFileName); 
        }

        /// <summary>
        /// Doubles single quotes so the value stays one string literal inside a RowFilter: it's
        /// becomes it''s. A null value yields null, which concatenates as empty, so the filter
        /// compares with ''.
        /// </summary>
        private static string FilterValue(string Value)
        {
            if (Value == null) return null;
            return Value.Replace("'", "''");
        }

        #endregion


        #region Initialization
        /// <summary>
        /// Must run before any member that uses the upload lists, which are null until then. The
        /// current list starts empty; paused rows come from the registry and history from its file.
        /// </summary>
        public static void Initialize()
        {
            _CurrentDataSet = new UploadListDataSet();
            _PausedDataSet = new UploadListDataSet();
            _HistoryDataSet = new UploadListDataSet();
            //Initialize the paused transfers
            LoadPausedUploads(_PausedDataSet);
            //Initialize the history
            LoadDataSet(_HistoryDataSet, _HistoryFileName);          
        }

        /// <summary>
        /// Writes only the history file; the current and paused lists are not saved.
        /// </summary>
        public static void CommitAll()
        {
            CommitDataSet(_HistoryDataSet, _HistoryFileName); 
        }

        /// <summary>
        /// FileMode.Create replaces any existing file with the whole data set.
        /// </summary>
        private static void CommitDataSet(DataSet ds, string FileName)
        {
            ds.AcceptChanges(); 
            FileStream Stream = new FileStream(Application.UserAppDataPath + @"\" + FileName, FileMode.Create);
            ds.WriteXml(Stream);
            Stream.Close(); 
        }

        /// <summary>
        /// Any failure, including a missing file on first run or unreadable XML, is swallowed and
        /// leaves the data set as it was or partly filled. DTDs are rejected and no external
        /// resources are resolved while reading.
        /// </summary>
        private static void LoadDataSet(DataSet ds, string FileName)
        {      
            try
            {
                FileStream Stream = new FileStream(Application.UserAppDataPath + @"\" + FileName, FileMode.Open);    

                XmlReaderSettings Settings = new XmlReaderSettings();
                Settings.DtdProcessing = DtdProcessing.Prohibit;
                Settings.XmlResolver = null;
                Settings.CloseInput = true; // the reader closes the file, also when ReadXml throws
                using (XmlReader Reader = XmlReader.Create(Stream, Settings))
                {
                    ds.ReadXml(Reader);
                }
                Stream.Close(); 
            }
            catch
            {
            }
        }

        /// <summary>
        /// Every subkey under TransferServices becomes a 'Paused' row keyed by the subkey name, the
        /// same subkeys NewUpload reads. Nothing here catches, so a subkey with a missing or
        /// unparsable value makes Initialize throw.
        /// </summary>
        private static void LoadPausedUploads(UploadListDataSet ds)
        {
            RegistryKey RoamingKey = Registry.CurrentUser.OpenSubKey(@"Software\Blade\TransferServices");
            if (RoamingKey == null) return; 
            string[] UploadKeys = RoamingKey.GetSubKeyNames();

            foreach (string UploadKey in UploadKeys)
            {
                //Find transfers that were not completed
                using (RegistryKey NewKey = RoamingKey.OpenSubKey(UploadKey))
                {

                    // StartTime must be a string that DateTime.Parse accepts.
                    ds.Uploads.AddUploadsRow(UploadKey, (string)NewKey.GetValue("Filename"), (string)NewKey.GetValue("URL"), "Paused",
                        (string)NewKey.GetValue("Identifier"), bool.Parse((string)NewKey.GetValue("CRCCheck")),
                        (int)NewKey.GetValue("NumOfRetries"), long.Parse((string)NewKey.GetValue("FileSize")), DateTime.MinValue, DateTime.Parse((string)NewKey.GetValue("StartTime")));
                }
            }
            RoamingKey.Close();
        }        
        #endregion

    }
}
