/*
 * Pulls values for each configured link from the main form's historian and writes them into the
 * matching per-facility data table, on a BackgroundWorker thread. DoWork walks the link list in
 * order: it reads the tag's range, opens the link's database, and then for each value filters by
 * validity and quality, inserts or updates its row, rewrites its note and, in auto-collect mode,
 * advances the link's LastDataDate. Progress text and per-link steps are raised straight from the
 * worker thread, while per-value status objects go through ReportProgress and completion goes
 * through RunWorkerCompleted. CollectData blocks on an AutoResetEvent that the completion handler
 * sets; CollectDataAsync does not wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Diagnostics;
using System.ComponentModel;
using System.Threading;

namespace ZendeLia
{
    /// <summary>
    /// Each instance owns one BackgroundWorker wired in the constructor, so it runs one collection
    /// at a time; calling RunWorkerAsync again while a run is active throws
    /// InvalidOperationException.
    /// </summary>
    class DataCollectionEngine
    {
        /// <summary>
        /// Supplies the historian, the user's storage and logging options, the database server used
        /// for link bookkeeping, and the note text; all of these are read from the worker thread
        /// during a run.
        /// </summary>
        private frmMain _mainForm = null;
        /// <summary>
        /// Processed in list order; one StepProgress is raised per entry unless the run is
        /// cancelled first.
        /// </summary>
        private List<LinkInfo> _linkInfoList = null;
        private BackgroundWorker _bgWorker = null;
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<RunWorkerCompletedEventArgs> RunWorkerCompleted;
        public event EventHandler<UpdateProgressTextArgs> UpdateProgressText;
        public event EventHandler StepProgress;

        /// <summary>
        /// Starts unsignaled; set once per completed run by _bgWorker_RunWorkerCompleted and waited
        /// on only by CollectData.
        /// </summary>
        private AutoResetEvent _resetEvent = new AutoResetEvent(false);
        /// <summary>
        /// When true, every successfully stored value also writes its date to the link's
        /// LastDataDate row.
        /// </summary>
        private bool _isAutoCollect = false;

        /// <summary>
        /// The worker is created here with progress and cancellation enabled and its three handlers
        /// attached, so a run needs no other setup before CollectData or CollectDataAsync.
        /// </summary>
        public DataCollectionEngine(frmMain MainForm, List<LinkInfo> LinkInfoList, bool IsAutoCollect)
        {
            this._mainForm = MainForm;
            this._linkInfoList = LinkInfoList;
            this._isAutoCollect = IsAutoCollect;

            _bgWorker = new BackgroundWorker();
            _bgWorker.WorkerReportsProgress = true;
            _bgWorker.WorkerSupportsCancellation = true;
            _bgWorker.DoWork += new DoWorkEventHandler(_bgWorker_DoWork);
            _bgWorker.ProgressChanged += new ProgressChangedEventHandler(_bgWorker_ProgressChanged);
            _bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_bgWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Starts the run and blocks the caller until _bgWorker_RunWorkerCompleted has forwarded
        /// completion and set the reset event, so the result has been reported before this returns.
        /// </summary>
        public void CollectData()
        {
            if (_bgWorker != null)
            {
                _bgWorker.RunWorkerAsync();
                _resetEvent.WaitOne();
            }
        }
        /// <summary>
        /// Returns as soon as the worker is started; the caller learns of the outcome only through
        /// the RunWorkerCompleted event.
        /// </summary>
        public void CollectDataAsync()
        {
            if (_bgWorker != null)
            {
                _bgWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Only requests a stop; DoWork checks CancellationPending before each link, before and
        /// after opening the database, and after each value, so the statement in progress still
        /// finishes.
        /// </summary>
        public void CancelCollection()
        {
            _bgWorker.CancelAsync();
        }

        /// <summary>
        /// Runs on a thread-pool thread. It returns early on a disconnected historian or on
        /// cancellation, otherwise after the last link, and a remembered read error is rethrown at
        /// the end.
        /// </summary>
        private void _bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Only the cancellation returns below set this to true; the disconnected-historian
            // return finishes as a normal, uncancelled run with no error.
            e.Cancel = false;

            // When the historian isn't connected, nothing is read or stored and no StepProgress
            // fires; the early return only writes an information entry to the log.
            if (!_mainForm.Historian.IsConnected())
            {
                string msg = "DataCollectionEngine thread started, but historian was not connected.";
                HistorianLogger.WriteToLog(_mainForm.Historian.HistorianType, msg, HistorianLogEntryType.Information);
                return;
            }

            // UpdateProgressText is invoked directly on the worker thread, not marshaled, so its
            // handlers must switch to the UI thread themselves.
            if (UpdateProgressText != null)
            {
                UpdateProgressText(null, new UpdateProgressTextArgs(@"Compiling links to process..."));
            }

            string sqlStr = "";
            int iloop = 0;
            Exception readError = null;

            foreach (LinkInfo link in _linkInfoList)
            {
                if (_bgWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                int count = 0;
                int badValCount = 0;

                iloop++;

                if (UpdateProgressText != null)
                {
                    UpdateProgressText(null, new UpdateProgressTextArgs(@"Requesting data from " + _mainForm.Historian.HistorianType.GetDescription() + @" server...", link));
                }

                Stopwatch sw = Stopwatch.StartNew();

                List<HistorianData> dataList;
                try
                {
                    // A failed read leaves this link with no values; the remaining links are still
                    // collected, and the run then ends with the error.
                    dataList = _mainForm.Historian.GetValues(link.HistorianTag, link.StartDate, link.EndDate, link.Resolution, link.SummaryType);
                }
                catch (Exception ex)
                {
                    HistorianLogger.WriteToLog(_mainForm.Historian.HistorianType, "Error in GetValues():  " + ex.ToString(), HistorianLogEntryType.Error);
                    // Only the latest failing read is kept; if two links fail, the second one's
                    // exception is the one rethrown.
                    readError = ex;
                    // An empty list makes the check below skip the database entirely for this
                    // link.
                    dataList = new List<HistorianData>();
                }

                sw.Stop();
                TimeSpan ts = sw.Elapsed;

                sw.Restart();

                // A cancel requested during the read skips storing for this link; the check at the
                // top of the next pass then sets e.Cancel.
                if (dataList.Count > 0 && !_bgWorker.CancellationPending)
                {
                    // Each link opens its own connection from its DatabaseServer and DatabaseName,
                    // and it is disposed when that link's values are done.
                    using (Sql sqlCon = new Sql(StaticMembers.providerType, link.DatabaseServer, link.DatabaseName))
                    {
                        if (sqlCon.ConnectionOpen)
                        {
                            if (_bgWorker.CancellationPending)
                            {
                                e.Cancel = true;
                                return;
                            }

                            if (UpdateProgressText != null)
                            {
                                UpdateProgressText(null, new UpdateProgressTextArgs(@"Storing data to Operator10 database...", link));
                            }

                            // Picks the note schema. DbVersion text that parses to 23 or more
                            // selects the shared DataNotes table. Anything else, including text
                            // that fails to parse and so gives 0, selects the per-facility
                            // {FacDir}_Note table.
                            double dbVer = double.TryParse(sqlCon.ReadString("SELECT Value FROM \"Options\" WHERE OptionName = 'DbVersion'"), out dbVer) ? dbVer : 0;

                            foreach (HistorianData data in dataList)
                            {
                                // One event object per value: the report reaches its handler
                                // after the worker has moved on.
                                CollectionEvent ce = new CollectionEvent();
                                ce.histServer = _mainForm.Historian.Server;
                                ce.histTag = link.HistorianTag;
                                ce.dbServer = link.DatabaseServer;
                                ce.dbName = link.DatabaseName;
                                ce.flp.FacDir = link.FacDir;
                                ce.flp.LocName = link.LocName;
                                ce.flp.ParName = link.ParName;

                                try
                                {
                                    // A value is stored when IsValid passes and its quality is
                                    // Good, or when StoreUncertainValues is on and its quality is
                                    // Uncertain or Unknown; every other value goes to the
                                    // bad-value branch below.
                                    if (data.IsValid() && (data.Quality == HistorianData.DataQuality.Good ||
                                        (_mainForm.StoreUncertainValues && (data.Quality == HistorianData.DataQuality.Uncertain ||
                                        data.Quality == HistorianData.DataQuality.Unknown))))
                                    {
                                        bool success = true;
                                        string sqlWhich = "";
                                        string sqlEx = "";

                                        double value;
                                        bool isString = false;
                                        // Numbers are stored as they are, with Type 0; any other
                                        // value is stored as the double that ToAlphaCode returns
                                        // for its text, with Type 3.
                                        if (ObjectEx.IsNumber(data.Value))
                                        {
                                            value = Convert.ToDouble(data.Value);
                                        }
                                        else
                                        {
                                            isString = true;
                                            value = data.Value.ToString().ToAlphaCode();
                                        }

                                        // Infinite or NaN values are dropped without a status
                                        // event, without counting as bad, and without touching the
                                        // database.
                                        if (Double.IsInfinity(value) || (Double.IsNaN(value)))
                                        {
                                            continue;
                                        }

                                        // Daily links reduce the timestamp to midnight of its day,
                                        // so a 09:05 and a 14:37 reading on the same day address
                                        // one row, and the later one in the list overwrites it.
                                        string sqlDate = (link.IsHourly) ? data.Date.ToDateTimeHourly().ToYYYYMMDDHHMM() : data.Date.Date.ToYYYYMMDDHHMM();

                                        // The table name is built from link.FacDir by string
                                        // formatting because a table name can't be a parameter;
                                        // all other inputs are passed as parameters.
                                        sqlStr = string.Format("SELECT COUNT(*) FROM {0}_Data WHERE LocName = @locName AND " +
                                            "ParName = @parName AND DateTime = @date", link.FacDir);

                                        // One parameter set serves the count, the insert or
                                        // update, and the note statements for this value, so it
                                        // carries parameters that some statements don't use. It is
                                        // rebuilt for each value, which keeps the @noteText Add
                                        // below from repeating.
                                        SqlParams sqlPms = new SqlParams(new ZendeLiaSqlParam("@facDir", link.FacDir, DbType.String),
                                            new ZendeLiaSqlParam("@locName", link.LocName, DbType.String),
                                            new ZendeLiaSqlParam("@parName", link.ParName, DbType.String),
                                            new ZendeLiaSqlParam("@type", (isString) ? 3 : 0, DbType.Int16),
                                            new ZendeLiaSqlParam("@date", sqlDate, DbType.String),
                                            new ZendeLiaSqlParam("@value", value, DbType.Double),
                                            new ZendeLiaSqlParam("@userName", frmMain.WindowsUser, DbType.String));

                                        // The existence check on LocName, ParName and DateTime
                                        // turns the write into an upsert: a count of 0 inserts,
                                        // and any other count updates every matching row.
                                        if (sqlCon.ReadInt(sqlStr, sqlPms) == 0)
                                        {
                                            sqlStr = string.Format("INSERT INTO {0}_Data (Type, LocName, ParName, DateTime, Value) " +
                                                @"VALUES (@type, @locName, @parName, @date, @value)", link.FacDir);
                                            success = sqlCon.Execute(sqlStr, sqlPms);
                                            if (!success)
                                            {
                                                sqlWhich = "insert data";
                                                sqlEx = sqlCon.LastError.ToString();
                                            }
                                        }
                                        else
                                        {
                                            sqlStr = string.Format("UPDATE {0}_Data SET Type = @type, Value = @value WHERE " +
                                                "LocName = @locName AND ParName = @parName AND DateTime = @date", link.FacDir);
                                            success = sqlCon.Execute(sqlStr, sqlPms);
                                            if (!success)
                                            {
                                                sqlWhich = "update data";
                                                sqlEx = sqlCon.LastError.ToString();
                                            }
                                        }

                                        if (success)
                                        {
                                            count++;
                                        }

                                        // Notes are only rewritten after the value itself was
                                        // written.
                                        if (success)
                                        {
                                            string uncertainNoteText = _mainForm.UncertainNoteText;
                                            // Handle note for data value.
                                            if (dbVer >= 23)
                                            {
                                                // Existing notes for this point are cleared before
                                                // any new note is added, so a value whose quality is
                                                // now Good loses an earlier uncertain note.
                                                sqlStr = "DELETE FROM DataNotes WHERE FacDir = @facDir AND LocName = @locName AND " +
                                                    "ParName = @parName AND DataDateTime = @date";
                                                if (!sqlCon.Execute(sqlStr, sqlPms))
                                                {
                                                    // A failed note statement fills sqlWhich and sqlEx
                                                    // but leaves success true, so the value still counts
                                                    // as stored and its event says Success.
                                                    sqlWhich = string.Format("delete notes (v{0})", dbVer);
                                                    sqlEx = sqlCon.LastError.ToString();
                                                }
                                                else if (_mainForm.StoreNoteForUncertainValues && (data.Quality == HistorianData.DataQuality.Uncertain ||
                                                    data.Quality == HistorianData.DataQuality.Unknown) && !string.IsNullOrWhiteSpace(uncertainNoteText))
                                                {
                                                    sqlStr = "INSERT INTO DataNotes (FacDir, LocName, ParName, DataDateTime, UserName, NoteText) VALUES " +
                                                        "(@facDir, @locName, @parName, @date, @userName, @noteText)";
                                                    sqlPms.Add("@noteText", uncertainNoteText, DbType.String);
                                                    if (!sqlCon.Execute(sqlStr, sqlPms))
                                                    {
                                                        sqlWhich = string.Format("insert note (v{0})", dbVer);
                                                        sqlEx = sqlCon.LastError.ToString();
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // The older schema has no LocName or ParName filter
                                                // here, so the delete covers every note of this
                                                // facility table at that date written under the
                                                // current Windows user.
                                                sqlStr = string.Format("DELETE FROM {0}_Note WHERE DateTime = @date AND " +
                                                    "UserName = @userName", link.FacDir);
                                                if (!sqlCon.Execute(sqlStr, sqlPms))
                                                {
                                                    sqlWhich = string.Format("delete notes (v{0})", dbVer);
                                                    sqlEx = sqlCon.LastError.ToString();
                                                }
                                                else if (_mainForm.StoreNoteForUncertainValues)
                                                {
                                                    if (data.Quality == HistorianData.DataQuality.Uncertain || data.Quality == HistorianData.DataQuality.Unknown)
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(uncertainNoteText))
                                                        {
                                                            sqlStr = string.Format("INSERT INTO {0}_Note (DateTime, UserName, Notes) " +
                                                                @"VALUES (@date, @userName, @noteText)", link.FacDir);
                                                            sqlPms.Add("@noteText", uncertainNoteText, DbType.String);
                                                            if (!sqlCon.Execute(sqlStr, sqlPms))
                                                            {
                                                                sqlWhich = string.Format("insert note (v{0})", dbVer);
                                                                sqlEx = sqlCon.LastError.ToString();
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // Update Link's 'LastDataDate' field.
                                        if (success && _isAutoCollect)
                                        {
                                            // Opens a separate connection for each stored value to
                                            // a fixed database on the main form's server; because
                                            // values are written in list order, LastDataDate ends
                                            // at the date of the last value stored.
                                            using (Sql sqlConLoc = new Sql(StaticMembers.providerType, _mainForm.DatabaseServer, @"ALLMAXHISTORIAN", true))
                                            {
                                                sqlStr = @"UPDATE Links SET LastDataDate = @lastDate WHERE LinkID = @linkID";

                                                // Replaces the value's parameter set, which no later
                                                // statement for this value needs.
                                                sqlPms = new SqlParams(
                                                    new ZendeLiaSqlParam("@lastDate", sqlDate, DbType.String),
                                                    new ZendeLiaSqlParam("@linkID", link.LinkID, DbType.Int32));

                                                if (!sqlConLoc.Execute(sqlStr, sqlPms))
                                                {
                                                    FLP flp = new FLP(link.FacName, link.LocName, link.ParName);
                                                    string msg = string.Format("Failed to update link LastDataDate (FLP: '{0}', Date: '{1}')", flp.ToString(), sqlDate);
                                                    HistorianLogger.WriteToLog(_mainForm.Historian.HistorianType, msg, HistorianLogEntryType.Warning);
                                                }
                                            }
                                        }

                                        // Both branches set the same date and value; only the
                                        // status text differs, and on failure it names the failed
                                        // step and the provider's error.
                                        if (success)
                                        {
                                            ce.status = "Success";
                                            ce.eventDate = sqlDate;
                                            ce.value = data.ToString();
                                        }
                                        else
                                        {
                                            ce.status = string.Format("Failed to {0}:  {1}", sqlWhich, sqlEx);
                                            ce.eventDate = sqlDate;
                                            ce.value = data.ToString();
                                        }
                                    }
                                    else
                                    {
                                        // Filtered values are not written but still get an event;
                                        // its date is the historian timestamp in
                                        // StaticMembers.dateTimeFormat rather than the stored
                                        // format.
                                        badValCount++;
                                        ce.status = "Bad value (Data Quality = " + data.Quality.ToString() + ")";
                                        ce.eventDate = data.Date.ToString(StaticMembers.dateTimeFormat);
                                        ce.value = data.ToString();
                                    }

                                    // Events reach ProgressChanged only when LogAllStoredData is
                                    // on; the percent is always 0 and the CollectionEvent travels
                                    // in UserState.
                                    if (_mainForm.LogAllStoredData)
                                    {
                                        _bgWorker.ReportProgress(0, ce);
                                    }

                                    // Checked after each value, so a cancel takes effect within
                                    // one value's statements.
                                    if (_bgWorker.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        return;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An exception for one value is logged with its facility,
                                    // location, parameter and date, and the loop moves on to the
                                    // next value without reporting an event for this one.
                                    string msg = string.Format("Failed storing value:  FLP [{0}:{1}:{2}], Date [{3}], Ex [{4}]",
                                        link.FacName, link.LocName, link.ParName, data.Date, ex.ToString());
                                    HistorianLogger.WriteToLog(_mainForm.Historian.HistorianType, msg, HistorianLogEntryType.Error);
                                }
                            }
                        }
                        else
                        {
                            // A connection that fails to open is only logged; the link still steps
                            // progress and the run continues with the next link.
                            string msg = string.Format(@"{0}" + '\t' + "Failed to open SQL connection to database \'{1}\' on server \'{2}\'.",
                                DateTime.Now.ToString(StaticMembers.dateTimeFormat), link.DatabaseName, link.DatabaseServer);
                            HistorianLogger.WriteToLog(_mainForm.Historian.HistorianType, msg, HistorianLogEntryType.Error);
                        }
                    }
                }
                sw.Stop();
                ts = sw.Elapsed;

                // Raised on the worker thread once for each link after its work, including links
                // with no data, a failed read or a failed connection.
                if (StepProgress != null)
                {
                    StepProgress(null, new EventArgs());
                }
            }

            // RunWorkerCompleted receives it as Error.
            if (readError != null)
                throw readError;
        }

        /// <summary>
        /// BackgroundWorker raises this on the context that started the run, usually the UI thread,
        /// and it is forwarded with a null sender.
        /// </summary>
        private void _bgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(null, e);
            }
        }

        /// <summary>
        /// Forwards the result first (Cancelled, or Error holding the rethrown read error or any
        /// other exception that escaped DoWork) and then releases CollectData, so a waiting caller
        /// resumes only after the handlers have run.
        /// </summary>
        private void _bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (RunWorkerCompleted != null)
            {
                RunWorkerCompleted(null, e);
            }

            _resetEvent.Set();
        }
    }
}
