/*
 * Wraps an ArchestrA HistorianAccess session to serve the IHistorian calls for a Wonderware
 * historian. It opens a connection and polls it, reads live and historical values, writes
 * timestamped values, and queries tag names and tag metadata. Connect creates the access object
 * and waits for its status to settle. Every other method works through that same object and
 * through the shared _status field, which each GetStatus call overwrites. RequestCancel sets a
 * flag that the loops in GetValues and WriteValues poll; ResetCancelFlag clears it. Most public
 * calls reset _lastError on entry, and each library call overwrites it, so LastError reports the
 * latest outcome.
 */
using ArchestrA;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Security;
using System.Text;

namespace ZendeLia
{
    /// <summary>
    /// Holds one server connection at a time. Calling Connect with a different server name closes
    /// the current connection before opening the new one.
    /// </summary>
    public class WonderwareHistorian : IHistorian
    {
        #region Constructor

        /// <summary>
        /// Does no work. The access object, server name and status are all set up by Connect.
        /// </summary>
        public WonderwareHistorian()
        {

        }

        #endregion

        #region Fields

        /// <summary>
        /// Created by Connect and disposed by Disconnect or by a failed open. Methods other than
        /// GetValues, WriteValues and TagExists use it without a null check.
        /// </summary>
        private HistorianAccess _histAccess;
        private string _loggedInUser = "";
        /// <summary>
        /// Set by RequestCancel and read only by GetValues and WriteValues, which clear it through
        /// ResetCancelFlag when they stop early.
        /// </summary>
        private bool _requestCancel = false;
        /// <summary>
        /// The name passed to the latest Connect. It stays set after Disconnect. It is used in log
        /// messages and stamped onto each TagInfo that GetTagInfo returns.
        /// </summary>
        private string _server;
        /// <summary>
        /// Filled by a successful Connect, GetServerVersion or GetServerVersionString. Once set,
        /// the two getters return it without asking the server again.
        /// </summary>
        private HistorianVersion _serverVersion;
        /// <summary>
        /// Each library call that has an out error parameter replaces this object rather than
        /// adding to it. After a method returns, it holds the result of that method's last library
        /// call, which may be a successful EndQuery that follows a failed read.
        /// </summary>
        private HistorianAccessError _lastError = new HistorianAccessError();
        /// <summary>
        /// Refreshed by GetStatus and normally read right after. Connect sets it to null before
        /// returning, so code that reads it without first calling GetStatus must handle null, as
        /// GetValues and WriteValues do.
        /// </summary>
        private HistorianConnectionStatus _status;

        #endregion

        #region Properties and Indexers

        /// <summary>
        /// Constant for this class; every log entry written here is tagged with it.
        /// </summary>
        public HistorianTypeEnum HistorianType
        {
            get
            {
                return HistorianTypeEnum.Wonderware;
            }
        }

        public string Server
        {
            get
            {
                return _server;
            }
        }

        public string LoggedInUser
        {
            get
            {
                return _loggedInUser;
            }
        }

        public HistorianVersion ServerVersion
        {
            get
            {
                return _serverVersion;
            }
        }

        /// <summary>
        /// Each read calls GetStatus, so it asks the library and replaces _status. The checks are
        /// ranked: connected wins over an error, and an error wins over pending. An empty string
        /// means none of the three flags is set.
        /// </summary>
        public string Status
        {
            get
            {
                GetStatus();
                if (_status.ConnectedToServer)
                {
                    return "Connected to server";
                }
                else
                {
                    if (_status.ErrorOccurred)
                    {
                        return _status.Error.ErrorDescription;
                    }
                    else
                    {
                        if (_status.Pending)
                        {
                            return "Connection pending";
                        }
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Shows the description of whatever error object the last method left in _lastError.
        /// </summary>
        public string LastError
        {
            get
            {
                return _lastError.ErrorDescription;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Passes no credentials, so the overload below turns on integrated security.
        /// </summary>
        public bool Connect(string Server)
        {
            return Connect(Server, null, null);
        }

        /// <summary>
        /// Returns true at once if already connected to the same server. Otherwise it builds a new
        /// access object, opens it, and polls the status until it stops pending or the wait runs
        /// out. It then fetches the server version. The result is whether _lastError ends with the
        /// NoError type.
        /// </summary>
        public bool Connect(string Server, SecureString Username, SecureString Password)
        {
            // Reset here so that an error left by an earlier call cannot decide the return value
            // at the end.
            _lastError = new HistorianAccessError();

            // The name check ignores case, so asking for "ServerA" while connected to "servera"
            // reuses the open connection.
            if (IsConnected() && _server.Equals(Server, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // A connection to another server is closed before its access object is replaced.
            if (IsConnected())
            {
                Disconnect();
            }

            _server = Server;

            _histAccess = new HistorianAccess();

            HistorianConnectionArgs connectionArgs = new HistorianConnectionArgs();

            connectionArgs.ServerName = Server;
            // A null user name or password becomes an empty string before it goes into the
            // connection arguments.
            connectionArgs.UserName = (Username == null) ? "" : Username.Decrypt();
            connectionArgs.Password = (Password == null) ? "" : Password.Decrypt();

            // A user name that is null, empty or only whitespace turns on integrated security. Any
            // other name is sent with the given password.
            connectionArgs.IntegratedSecurity = string.IsNullOrWhiteSpace(connectionArgs.UserName);

            connectionArgs.ConnectionType = HistorianConnectionType.Process;
            // The connection is opened for writing as well as reading, which WriteValues relies on
            // when it sends values.
            connectionArgs.ReadOnly = false;
            connectionArgs.PacketTimeout = 1000;
            connectionArgs.UseArchestrAUser = false;

            // Only the server and user name are logged, never the password.
            string logMessage = string.Format("Attempting connection to '{0}' for user '{1}'.", Server, connectionArgs.UserName);
            HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Information);

            // A true result here only starts the connection. The loop below waits until the status
            // is no longer pending.
            if (_histAccess.OpenConnection(connectionArgs, out _lastError))
            {
                TimeSpan connectionTimeout = new TimeSpan();
                // Polls once per second. The counter starts at 0 and gains 1000 ms after each
                // pending poll, and the loop runs while it is at most 10 s. Polls therefore happen
                // at 0, 1, …, 10 s. If the 11th poll is still pending, the counter reaches 11 s,
                // the loop exits, and the timeout branch below runs.
                do
                {
                    GetStatus();

                    if (_status.Pending == false)
                    {
                        break;
                    }

                    System.Threading.Thread.Sleep(1000);
                    connectionTimeout = connectionTimeout.Add(new TimeSpan(0, 0, 0, 0, 1000));
                } while (connectionTimeout.TotalSeconds <= 10);

                // On timeout, _lastError is replaced with a TimedOut client-interface error.
                // Disconnect then closes and disposes the access object, and the method returns
                // false.
                if (connectionTimeout.TotalSeconds > 10)
                {
                    _lastError = new HistorianAccessError(Server, HistorianAccessError.ErrorTypeValue.ClientInterfaces, HistorianAccessError.ErrorValue.TimedOut);
                    _status = null;
                    Disconnect();

                    logMessage = string.Format("Timed out attempting open connection to server '{0}':  {1} ({2})", Server, _lastError.ErrorDescription, _lastError.ErrorCode);
                    HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);

                    return false;
                }

                // An error reported in the status becomes _lastError, so it is both logged and
                // what LastError shows. The connection is then closed.
                if (_status.ErrorOccurred)
                {
                    _lastError = _status.Error;

                    logMessage = string.Format("Error occurred while connecting to server '{0}':  {1} ({2})", Server, _lastError.ErrorDescription, _lastError.ErrorCode);
                    HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);

                    Disconnect();

                    return false;
                }

                // Fetches the version into local variables, so a failure here is only logged. It
                // leaves _lastError untouched, and Connect still returns true.
                if (_status.ConnectedToServer && !_status.ErrorOccurred)
                {
                    HistorianAccessError lastError;
                    HistorianInfo historianInfo;

                    if (_histAccess.GetHistorianInfo(out historianInfo, out lastError))
                    {
                        _serverVersion = historianInfo.ServerVersion;
                    }
                    else
                    {
                        logMessage = "Failed request for server version:  " + lastError.ErrorDescription;
                        HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
                    }
                }

            }
            else
            {
                // The open failed, so the new access object is disposed. _lastError still holds
                // the error from OpenConnection, which makes the method return false.
                _histAccess.Dispose();

                logMessage = string.Format("Failed to open connection to server '{0}':  {1} ({2})", Server, _lastError.ErrorDescription, _lastError.ErrorCode);
                HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
            }

            // Cleared on every path that reaches here. The next status read must go through
            // GetStatus.
            _status = null;

            return _lastError.ErrorType == HistorianAccessError.ErrorTypeValue.NoError;
        }

        public bool Disconnect()
        {
            // Disconnect keeps its own error, so it never changes what LastError reports. The return
            // value reflects only CloseConnection and the status check.
            HistorianAccessError closeError = new HistorianAccessError();

            try
            {
                // With no access object there is nothing to close or dispose.
                if (_histAccess != null)
                {
                    _histAccess.CloseConnection(out closeError);

                    // Status is read after the close. If it still shows a connection, the failure
                    // is logged, but the object is disposed anyway.
                    GetStatus();

                    if (_status.ConnectedToServer)
                    {
                        string logMessage = "";
                        if (_status.ErrorOccurred)
                        {
                            logMessage = string.Format("Failed to disconnect from server '{0}':  {1} ({2})", _server, _status.Error.ErrorDescription, _status.Error.ErrorCode);
                        }
                        else
                        {
                            logMessage = string.Format("Failed to disconnect from server '{0}'", _server);
                        }
                        HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
                    }

                    _histAccess.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Any exception from closing, the status check or disposal is logged and turned
                // into a false result.
                string logMessage = string.Format("Error occurred in Disconnect():\n{0}", ex);
                HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
                return false;
            }

            return closeError.ErrorType == HistorianAccessError.ErrorTypeValue.NoError;
        }

        /// <summary>
        /// Each call queries the library through GetStatus and overwrites _status, so any field
        /// read after it sees fresh status.
        /// </summary>
        public bool IsConnected()
        {
            GetStatus();
            return _status.ConnectedToServer;
        }

        /// <summary>
        /// Returns the newest valid live value of a tag by running SQL against the Live table. It
        /// returns an empty HistorianData when not connected, when the query fails, or when no row
        /// parses into valid data.
        /// </summary>
        public HistorianData GetSnapshot(string TagName)
        {
            if (IsConnected())
            {
                _lastError = new HistorianAccessError();
                bool result = false;
                int recordsAffected = int.MinValue;
                DataTable dataTable = null;

                // The date is converted with SQL Server style 21, which keeps milliseconds in the
                // text. Quotes in the tag name are doubled, so A'B is sent as 'A''B', and a null
                // name becomes an empty string.
                string strSql = "SELECT TagName, DateTime = convert(nvarchar, DateTime, 21), vValue, OPCQuality FROM Live " +
                    string.Format("WHERE TagName = '{0}'", (TagName ?? "").Replace("'", "''"));

                try
                {
                    result = _histAccess.ExecuteSqlCommand(strSql, HistorianSqlExecuteOption.None, ref recordsAffected, ref dataTable, out _lastError);
                }
                catch (Exception ex)
                {
                    string logMessage = string.Format("Error occurred in call to ExecuteSqlCommand() in GetSnapshot():\n{0}", ex);
                    HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
                    result = false;
                }

                // Both the returned flag and a Success error code are required before the table is
                // read.
                var resultOk = result && _lastError.ErrorCode == HistorianAccessError.ErrorValue.Success;

                if (resultOk)
                {
                    var records = dataTable.Rows;

                    // Rows are walked from last to first, so the last row the query returned is
                    // tried first. Earlier rows are used only when later ones fail to parse or are
                    // invalid.
                    for (int i = records.Count - 1; i >= 0; i--)
                    {
                        DataRow rec = records[i];

                        DateTime recordedDateTime;
                        // A column value that is not a string gives null through "as", TryParse
                        // then fails, and the row is skipped.
                        if (DateTime.TryParse(rec["DateTime"] as string, out recordedDateTime))
                        {
                            object value = rec["vValue"];
                            // The column holds a boxed int. It must be unboxed as int before it is
                            // narrowed to ushort and cast to OPCQuality, because unboxing straight
                            // to ushort would throw.
                            HistorianData.DataQuality quality = StaticMembers.OPCQualityToDataQuality((OPCQuality)(ushort)(int)rec["OPCQuality"]);

                            HistorianData data = new HistorianData(recordedDateTime, value, quality);

                            if (data.IsValid())
                            {
                                return data;
                            }
                        }
                    }
                }
                else
                {
                    string logMessage = string.Format("Call to GetSnapshot() failed:  {0} ({1})", _lastError.ErrorDescription, _lastError.ErrorCode);
                    HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
                }
            }
            else
            {
                // When disconnected, _lastError is not reset, so LastError keeps the previous
                // call's error.
                string logMessage = string.Format("Call to GetSnapshot() cannot succeed, connection to '{0}' has been lost.", _server);
                HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Warning);
            }

            return new HistorianData();
        }

        /// <summary>
        /// Reads history for one tag. With SummaryType None, it runs one raw Delta query per
        /// Resolution-sized window; otherwise it runs a single analog summary query over the whole
        /// range. It returns an empty list on cancel, on a missing connection or tag, or for
        /// array-typed tags. Windows whose query fails are skipped, so the list can have gaps.
        /// </summary>
        public List<HistorianData> GetValues(string TagName, DateTime StartDate, DateTime EndDate, Resolution Resolution, SummaryType SummaryType, bool ReturnBadQuality = false)
        {
            _lastError = new HistorianAccessError();
            List<HistorianData> retValue = new List<HistorianData>();

            // Refreshes _status first, because Connect leaves it null.
            GetStatus();

            // A cancel pending on entry ends the call with an empty list. The reset at the end then
            // clears the flag, so the next call runs normally.
            if (_requestCancel)
            {
                string logMessage = "Call to GetValues() cancelled by user.";
                HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Information);
            }
            else if (_status == null || !_status.ConnectedToServer)
            {
                string logMessage = "Call to GetValues() cannot succeed, no connection to server.";
                HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Warning);
            }
            else if (_histAccess == null)
            {
                string logMessage = "Call to GetValues() cannot succeed, HistorianAccess object is null.";
                HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Information);
            }
            else
            {
                HistorianTag tagInfo;

                // The lookup also confirms that the tag exists. On failure, the lookup's error
                // stays in _lastError and the empty list is returned.
                if (!_histAccess.GetTagInfoByName(TagName, true, out tagInfo, out _lastError))
                {
                    string logMessage = string.Format("Call to GetValues() cannot succeed, failed to get TagInfo for '{0}':  {1} ({2})", TagName, _lastError.ErrorDescription, _lastError.ErrorCode);
                    HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Information);
                }
                else
                {
                    if (tagInfo.TagDataType == HistorianDataType.DiscreteArrayType ||
                        tagInfo.TagDataType == HistorianDataType.UnicodeStringArrayType)
                    {
                        string logMessage = string.Format("Call to GetValues() cannot succeed, tag is type {0}...skipping tag.", tagInfo.TagDataType.GetDescription());
                        HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Warning);

                        // This early return skips the reset at the end, so the flag is cleared
                        // here.
                        ResetCancelFlag();

                        return new List<HistorianData>();
                    }

                    if (SummaryType == SummaryType.None)
                    {
                        // Query times are sent as UTC. DateTime values of Unspecified kind are
                        // treated as local by ToUniversalTime.
                        DateTime start = StartDate.ToUniversalTime();
                        DateTime end = EndDate.ToUniversalTime();

                        // Resolution, cast to int, counts minutes per window. For example, with a
                        // value of 60, a start of 08:00 and an end of 10:00 give three windows
                        // starting at 08:00, 09:00 and 10:00, because the test is <= end. The last
                        // window runs past the requested end.
                        for (DateTime dt = start; dt <= end; dt = dt.AddMinutes((int)Resolution))
                        {
                            if (_requestCancel)
                            {
                                ResetCancelFlag();
                                string logMessage = "Call to GetValues() cancelled by user.";
                                HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Information);
                                return new List<HistorianData>();
                            }

                            using (HistoryQuery query = _histAccess.CreateHistoryQuery())
                            {
                                HistoryQueryArgs historyQueryArgs = new HistoryQueryArgs();
                                historyQueryArgs.TagNames.Add(TagName);
                                historyQueryArgs.StartDateTime = dt;
                                // Each window ends one millisecond before the next begins. For 60
                                // minutes, a window starting at 08:00 ends at 08:59:59.999, so no
                                // sample falls in two windows.
                                historyQueryArgs.EndDateTime = dt.AddMinutes((int)Resolution - 1).AddSeconds(59).AddMilliseconds(999);
                                historyQueryArgs.RetrievalMode = HistorianRetrievalMode.Delta;
                                historyQueryArgs.DataVersion = HistorianVersionType.Latest;
                                historyQueryArgs.QualityRule = HistorianQualityRule.Good;
                                historyQueryArgs.InterpolationType = HistorianInterpolationType.NoInterpolation;
                                // Delta retrieval with zero time and value deadbands and no
                                // interpolation asks for the stored samples as recorded, using
                                // server timestamps and the latest data version.
                                historyQueryArgs.TimeStampRule = HistorianTimestampRule.Server;
                                historyQueryArgs.TimeDeadband = 0;
                                historyQueryArgs.ValueDeadband = 0;

                                if (query.StartQuery(historyQueryArgs, out _lastError))
                                {
                                    while (query.MoveNext(out _lastError))
                                    {
                                        if (_requestCancel)
                                        {
                                            ResetCancelFlag();
                                            string logMessage = "Call to GetValues() cancelled by user.";
                                            HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Information);
                                            return new List<HistorianData>();
                                        }

                                        // Rows that fail the quality check are dropped unless
                                        // ReturnBadQuality is set.
                                        if (ReturnBadQuality || query.QueryResult.DataIsAcceptable())
                                        {
                                            HistorianData data = new HistorianData();
                                            // Daily rows are stamped with the interval start and
                                            // all others with the interval end, converted back to
                                            // local time.
                                            data.Date = (Resolution == Resolution.Daily) ? query.QueryResult.StartDateTime.ToLocalTime() : query.QueryResult.EndDateTime.ToLocalTime();

                                            // Moves a stamp that lands on .000 or .999 of a second
                                            // onto .001. For example, 08:59:59.999 becomes
                                            // 09:00:00.001, and 09:00:00.000 also becomes
                                            // 09:00:00.001.
                                            if (Resolution != Resolution.Daily)
                                            {
                                                if (data.Date.Millisecond == 0)
                                                {
                                                    data.Date = data.Date.AddMilliseconds(1);
                                                }
                                                else if (data.Date.Millisecond == 999)
                                                {
                                                    data.Date = data.Date.AddMilliseconds(2);
                                                }
                                            }

                                            data.Quality = StaticMembers.OPCQualityToDataQuality((OPCQuality)query.QueryResult.OpcQuality);
                                            data.Value = query.QueryResult.Value;

                                            retValue.Add(data);
                                        }
                                    }

                                    // A failed release is only logged. The rows already read stay
                                    // in the list, and the loop moves on to the next window.
                                    if (!query.EndQuery(out _lastError))
                                    {
                                        string logMessage = string.Format("Failed to release history query:  {0}", _lastError.ErrorDescription);
                                        HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
                                    }
                                }
                                else
                                {
                                    string logMessage = "Call to StartQuery() failed for summary 'None' in GetValues().";
                                    HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
                                }
                            }
                        }

                    }
                    else
                    {
                        // One summary query covers the whole range. The using block disposes it on
                        // every return, including the cancel returns inside.
                        using (AnalogSummaryQuery query = _histAccess.CreateAnalogSummaryQuery())
                        {
                            if (_requestCancel)
                            {
                                ResetCancelFlag();
                                string logMessage = "Call to GetValues() cancelled by user.";
                                HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Information);
                                return new List<HistorianData>();
                            }

                            AnalogSummaryQueryArgs analogSummaryQueryArgs = new AnalogSummaryQueryArgs();
                            analogSummaryQueryArgs.TagNames.Add(TagName);
                            analogSummaryQueryArgs.StartDateTime = StartDate.ToUniversalTime();
                            analogSummaryQueryArgs.EndDateTime = EndDate.ToUniversalTime();
                            analogSummaryQueryArgs.DataVersion = HistorianVersionType.Latest;
                            // The library takes the resolution in milliseconds. For example, a
                            // Resolution value of 15 minutes gives 60000 × 15 = 900000.
                            analogSummaryQueryArgs.Resolution = (ulong)(60000 * (int)Resolution);
                            analogSummaryQueryArgs.RetrievalMode = HistorianRetrievalMode.Full;

                            if (query.StartQuery(analogSummaryQueryArgs, out _lastError))
                            {
                                while (query.MoveNext(out _lastError))
                                {
                                    if (_requestCancel)
                                    {
                                        ResetCancelFlag();
                                        string logMessage = "Call to GetValues() cancelled by user.";
                                        HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Information);
                                        return new List<HistorianData>();
                                    }

                                    // The quality check takes the summary type into account. Rows
                                    // that fail it are dropped unless ReturnBadQuality is set.
                                    if (ReturnBadQuality || query.QueryResult.DataIsAcceptable(SummaryType))
                                    {
                                        HistorianData data = new HistorianData();
                                        // Uses the same timestamp rule and millisecond nudge as
                                        // the raw branch, so both branches stamp rows alike.
                                        data.Date = (Resolution == Resolution.Daily) ? query.QueryResult.StartDateTime.ToLocalTime() : query.QueryResult.EndDateTime.ToLocalTime();

                                        if (Resolution != Resolution.Daily)
                                        {
                                            if (data.Date.Millisecond == 0)
                                            {
                                                data.Date = data.Date.AddMilliseconds(1);
                                            }
                                            else if (data.Date.Millisecond == 999)
                                            {
                                                data.Date = data.Date.AddMilliseconds(2);
                                            }
                                        }

                                        data.Quality = StaticMembers.OPCQualityToDataQuality((OPCQuality)query.QueryResult.OpcQuality);

                                        // A SummaryType other than the four below still adds the
                                        // row, with Value left at the default of a new
                                        // HistorianData.
                                        switch (SummaryType)
                                        {
                                            case SummaryType.Avg:
                                                // An average over zero samples is skipped. This
                                                // continue targets the enclosing while, so the row
                                                // is never added.
                                                if (query.QueryResult.ValueCount == 0) continue;
                                                data.Value = query.QueryResult.Average;
                                                break;
                                            case SummaryType.Max:
                                                data.Value = query.QueryResult.Maximum;
                                                break;
                                            case SummaryType.Min:
                                                data.Value = query.QueryResult.Minimum;
                                                break;
                                            // Count rows carry the sample count of the interval as
                                            // a double, not a value of the tag.
                                            case SummaryType.Count:
                                                data.Value = Convert.ToDouble(query.QueryResult.ValueCount);
                                                break;
                                        }

                                        retValue.Add(data);
                                    }
                                }

                                if (!query.EndQuery(out _lastError))
                                {
                                    HistorianLogger.WriteToLog(HistorianType, "Failed to release summary query:  " + _lastError.ErrorDescription, HistorianLogEntryType.Error);
                                }

                            }
                            else
                            {
                                string logMessage = string.Format("Call to StartQuery() failed for summary '{0}' in GetValues().", SummaryType.GetDescription());
                                HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
                            }
                        }
                    }
                }
            }


            // Reached after every path that does not return early, including a cancel found on
            // entry, so the next call starts with a clear flag.
            ResetCancelFlag();

            return retValue;
        }

        /// <summary>
        /// Writes a set of timestamped values to one tag as history. Each value is converted to a
        /// double, the whole batch is sent at once, and sending is retried on some errors. Values
        /// whose type is not supported, or that do not parse as numbers, are skipped. Nothing is
        /// returned; results show only through the log and LastError.
        /// </summary>
        public void WriteValues(string TagName, Dictionary<DateTime, object> DatedValues)
        {
            _lastError = new HistorianAccessError();

            // This entry check returns without clearing the flag, so a pending cancel stays set
            // after the call.
            if (_requestCancel)
            {
                string logMessage = "Call to WriteValues() cancelled by user.";
                HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Information);
                return;
            }

            // The status is refreshed first, because Connect sets _status to null before it
            // returns.
            GetStatus();

            if (_status == null || !_status.ConnectedToServer)
            {
                string logMessage = "Call to WriteValues() cannot succeed, no connection to server.";
                HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Warning);
                return;
            }

            if (_histAccess == null)
            {
                string logMessage = "Call to WriteValues() cannot succeed, HistorianAccess object is null.";
                HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Information);
                return;
            }

            HistorianTag tagInfo;

            // The tag's key from this lookup goes into every value built below.
            if (!_histAccess.GetTagInfoByName(TagName, true, out tagInfo, out _lastError))
            {
                string logMessage = $"Call to WriteValues() cannot succeed, failed to get TagInfo for '{TagName}':  {_lastError.ErrorDescription} ({_lastError.ErrorCode})";
                HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Information);
                return;
            }


            // Values are collected into one History-category list, which is disposed when the
            // block ends on any path.
            using (HistorianDataValueList values = _histAccess.CreateHistorianDataValueList(ArchestrA.HistorianDataCategory.History))
            {
                foreach (KeyValuePair<DateTime, object> kvp in DatedValues)
                {
                    if (_requestCancel)
                    {
                        ResetCancelFlag();
                        string logMessage = "Call to WriteValues() cancelled by user.";
                        HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Information);
                        return;
                    }

                    // Values that are null or of an unsupported type, such as string or long, are
                    // logged and skipped.
                    HistorianDataType? dataType = ResolveDataType(kvp.Value);
                    if (dataType != null)
                    {
                        // Every value is sent as a double. A double is used as is; any other value
                        // goes through ToString and double.TryParse, so an int 42 becomes 42.0. A
                        // value that fails to parse is skipped without a log entry.
                        double doubleValue = double.MinValue;
                        if (kvp.Value is double)
                        {
                            doubleValue = (double)kvp.Value;
                        }
                        else if (!double.TryParse(kvp.Value.ToString(), out doubleValue))
                        {
                            continue;
                        }

                        // The declared data type follows the value's original CLR type, such as
                        // Int32 for an int, even though the stored value is the converted double.
                        HistorianDataValue value = new HistorianDataValue(tagInfo.TagKey, (HistorianDataType)dataType);
                        value.StartDateTime = kvp.Key.ToUniversalTime();
                        value.Value = doubleValue;

                        values.Add(value, out _lastError);
                    }
                    else
                    {
                        string logMessage = string.Format("Could not resolve data type for value '{0}' in WriteValues(), tag='{1}', date='{2}'.", kvp.Value, TagName, kvp.Key);
                        HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Warning);
                    }
                }

                int count = 0;
                // Sends the whole batch once, then retries on failure. A full server queue waits 1
                // s before the next try. TimeRangeOverlaps and ValueOutOfRange from the server are
                // retried at once. Any other error, or any client-interface error, logs and stops.
                // After 11 failed sends in a row the method logs and returns.
                while (!_histAccess.SendValues(values, out _lastError))
                {
                    if (_requestCancel)
                    {
                        ResetCancelFlag();
                        string logMessage = "Call to WriteValues() cancelled by user.";
                        HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Information);
                        return;
                    }

                    if (_lastError.ErrorCode == HistorianAccessError.ErrorValue.ServerQueueFull)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                    else if ((_lastError.ErrorType == HistorianAccessError.ErrorTypeValue.ClientInterfaces || (_lastError.ErrorCode != HistorianAccessError.ErrorValue.TimeRangeOverlaps && _lastError.ErrorCode != HistorianAccessError.ErrorValue.ValueOutOfRange)))
                    {
                        string logMessage = string.Format("Error occurred in WriteValues():  {0} ({1})", _lastError.ErrorDescription, _lastError.ErrorCode);
                        HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
                        return;
                    }

                    // The counter also rises after a queue-full wait, so waits and immediate
                    // retries share the same limit.
                    count++;

                    if (count > 10)
                    {
                        string logMessage = string.Format("WriteValues() gave up after {0} failed sends:  {1} ({2})", count, _lastError.ErrorDescription, _lastError.ErrorCode);
                        HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
                        return;
                    }
                }

                // After a successful send, records a Warning-severity message in the historian's
                // own log naming this call. Its error replaces _lastError.
                _histAccess.LogMessage(HistorianMessageSeverity.Warning, "ZendeLia Historian WriteValues()", out _lastError);
            }
        }

        /// <summary>
        /// Returns tag names from a tag query. An empty array means the query failed or threw; the
        /// reason is in the log and LastError.
        /// </summary>
        public string[] GetTagList()
        {
            _lastError = new HistorianAccessError();
            string[] retValue = new string[0];

            try
            {
                TagQuery query = _histAccess.CreateTagQuery();
                TagQueryArgs tagQueryArgs = new TagQueryArgs();
                // Asks the query not to cache tag details, because only names are read here.
                tagQueryArgs.CacheTagInfo = false;
                // Tags whose names start with Sys are left out of the list.
                tagQueryArgs.TagFilter = "not startswith(TagName, 'Sys')";

                uint taskId;
                // The task id returned here ties the GetTagNames call below to this query.
                if (!query.StartQuery(tagQueryArgs, out taskId, out _lastError))
                {
                    HistorianLogger.WriteToLog(HistorianType, "Failed to retrieve tag list:  " + _lastError.ErrorDescription, HistorianLogEntryType.Error);
                }
                else
                {
                    StringCollection tagNames;
                    if (!query.GetTagNames(0, taskId, out tagNames, out _lastError))
                    {
                        HistorianLogger.WriteToLog(HistorianType, "Failed to retrieve tag list:  " + _lastError.ErrorDescription, HistorianLogEntryType.Error);
                    }
                    else
                    {
                        // Copies the StringCollection into an array sized to its count.
                        retValue = new string[tagNames.Count];
                        tagNames.CopyTo(retValue, 0);
                    }

                    // The query is released only when it started, and after names were read or
                    // failed.
                    if (!query.EndQuery(out _lastError))
                    {
                        HistorianLogger.WriteToLog(HistorianType, "Failed to release tag query:  " + _lastError.ErrorDescription, HistorianLogEntryType.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                string logMessage = string.Format("Error occurred in GetTagList():\n{0}", ex);
                HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
            }

            return retValue;
        }

        /// <summary>
        /// On success, the ref argument is replaced with the tag name the server reports, so
        /// callers get the server's form of the name. Without an access object, the result is false
        /// and the reset error is logged.
        /// </summary>
        public bool TagExists(ref string TagName)
        {
            _lastError = new HistorianAccessError();

            HistorianTag tagInfo = null;
            bool result = _histAccess != null && _histAccess.GetTagInfoByName(TagName, true, out tagInfo, out _lastError);

            // Both the returned flag and a Success code are needed. Either one failing logs the
            // error and returns false.
            if (result && _lastError.ErrorCode == HistorianAccessError.ErrorValue.Success)
            {
                TagName = tagInfo.TagName;
            }
            else
            {
                string logMessage = string.Format("Call to TagExists() failed:  {0} ({1})", _lastError.ErrorDescription, _lastError.ErrorCode);
                HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);

                result = false;
            }

            return result;
        }

        /// <summary>
        /// Looks up description and data type for the given tags in one query and returns one
        /// TagInfo per non-null tag. An empty result means the query failed to start or read;
        /// failures are logged.
        /// </summary>
        public List<TagInfo> GetTagInfo(params string[] TagNames)
        {
            List<TagInfo> retValue = new List<TagInfo>();
            _lastError = new HistorianAccessError();

            TagQuery query = _histAccess.CreateTagQuery();
            uint queryTaskId = 0;
            bool success = true;

            TagQueryArgs queryArgs = new TagQueryArgs();

            // The names are joined into one filter. "A" and "B'C" give "TagName eq 'A' or TagName
            // eq 'B''C'". With no names, no filter is set and the query runs with default
            // arguments.
            if (TagNames.Length > 0)
            {
                StringBuilder tagSearch = new StringBuilder();

                foreach (var tagName in TagNames)
                {
                    if (tagSearch.Length > 0)
                    {
                        tagSearch.Append(" or ");
                    }

                    string escapedTag = tagName.Replace("'", "''");
                    tagSearch.Append(string.Format("TagName eq '{0}'", escapedTag));
                }

                queryArgs.TagFilter = tagSearch.ToString();
            }

            try
            {
                success = query.StartQuery(queryArgs, out queryTaskId, out _lastError);
            }
            catch (Exception ex)
            {
                success = false;
                // The message includes _lastError, which may still be the object reset at the top
                // if StartQuery threw before setting it.
                var logMessage = $"Error starting TagInfo query: {ex.Message} - {_lastError.ErrorDescription}";
                HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
            }

            if (success)
            {
                try
                {
                    HistorianTagList tagList;
                    if (query.GetTagInfo(0, queryTaskId, out tagList, out _lastError))
                    {
                        foreach (HistorianTag tag in tagList)
                        {
                            // Null entries in the returned list are skipped.
                            if (tag != null)
                            {
                                TagInfo info = new TagInfo();
                                info.Server = _server;
                                info.Name = tag.TagName;
                                info.Description = tag.TagDescription;
                                info.DataType = tag.TagDataType.GetDescription();
                                retValue.Add(info);
                            }
                        }
                    }
                    else
                    {
                        string logMessage = string.Format("Call to GetTagInfo returned false (LastError:  {0})", _lastError.ErrorDescription);
                        HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Warning);
                    }
                }
                catch (Exception ex)
                {
                    string logMessage = string.Format("Error reading TagInfo:  {0}\n{1}", _lastError.ErrorDescription, ex);
                    HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
                }

                // Released whenever the start succeeded, even if reading the tags threw.
                if (!query.EndQuery(out _lastError))
                {
                    string logMessage = string.Format("Failed to release tag query:  {0}", _lastError.ErrorDescription);
                    HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
                }
            }
            else
            {
                string logMessage = string.Format("Call to start TagInfo query returned false (LastError: {0})", _lastError.ErrorDescription);
                HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
            }

            return retValue;
        }

        /// <summary>
        /// Returns labelled settings for one tag as strings, 17 entries in all, read from the first
        /// tag the filter matches. The dictionary is empty when the query fails, matches nothing,
        /// or throws.
        /// </summary>
        public Dictionary<string, string> GetInfoItems(string TagName)
        {
            Dictionary<string, string> retvalue = new Dictionary<string, string>();
            _lastError = new HistorianAccessError();

            TagQuery query = _histAccess.CreateTagQuery();
            uint queryTaskId = 0;
            TagQueryArgs queryArgs = new TagQueryArgs
            {
                TagFilter = string.Format("TagName eq '{0}'", (TagName ?? "").Replace("'", "''"))
            };

            try
            {
                query.StartQuery(queryArgs, out queryTaskId, out _lastError);

                try
                {
                    HistorianTagList tagList;
                    // Needs both a true result and at least one tag. Otherwise a warning with the
                    // current error is logged.
                    if (query.GetTagInfo(0, queryTaskId, out tagList, out _lastError) && tagList.Count > 0)
                    {
                        HistorianTag tag = tagList.Item(0);

                        if (tag != null)
                        {
                            // Each label is used once, so Add cannot hit a duplicate key here.
                            // Enum-like fields are shown through GetDescription, and the others
                            // through ToString or as the raw string.
                            retvalue.Add("Analog Summary Tag", tag.AnalogSummaryTag.ToString());
                            retvalue.Add("Apply Scaling", tag.ApplyScaling.ToString());
                            retvalue.Add("Engineering Unit", tag.EngineeringUnit);
                            retvalue.Add("Message Off", tag.MessageOff);
                            retvalue.Add("Message On", tag.MessageOn);
                            retvalue.Add("Rollover Value", tag.RolloverValue.ToString());
                            retvalue.Add("State Summary Tag", tag.StateSummaryTag.ToString());
                            retvalue.Add("Storage Rate", tag.StorageRate.ToString());
                            retvalue.Add("Summary Tag", tag.SummaryTag.ToString());
                            retvalue.Add("Tag Channel Status", tag.TagChannelStatus.ToString());
                            retvalue.Add("Tag Data Type", tag.TagDataType.GetDescription());
                            retvalue.Add("Tag Deadband Type", tag.TagDeadbandType.GetDescription());
                            retvalue.Add("Tag Description", tag.TagDescription);
                            retvalue.Add("Tag Interpolation Type", tag.TagInterpolationType.GetDescription());
                            retvalue.Add("Tag Storage Type", tag.TagStorageType.GetDescription());
                            retvalue.Add("Time Deadband", tag.TimeDeadBand.ToString());
                            retvalue.Add("Value Deadband", tag.ValueDeadBand.ToString());
                        }
                    }
                    else
                    {
                        string logMessage = string.Format("Call to GetTagInfo returned false (LastError:  {0})", _lastError.ErrorDescription);
                        HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Warning);
                    }
                }
                catch (Exception ex)
                {
                    string logMessage = string.Format("Error reading TagInfo:  {0}\n{1}", _lastError.ErrorDescription, ex);
                    HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
                }

                if (!query.EndQuery(out _lastError))
                {
                    string logMessage = string.Format("Failed to release tag query:  {0}", _lastError.ErrorDescription);
                    HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
                }
            }
            catch (Exception ex)
            {
                string logMessage = string.Format("Error starting TagInfo query: {0} - {1}", ex.Message, _lastError.ErrorDescription);
                HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
            }

            return retvalue;
        }

        /// <summary>
        /// Returns the cached version when present; otherwise it asks the server once and caches
        /// the answer. Patch fills the third Version part and ServicePack the fourth. A failed
        /// request is logged and returns new Version(), which is 0.0.
        /// </summary>
        public Version GetServerVersion()
        {
            if (_serverVersion != null)
            {
                return new Version((int)_serverVersion.MajorVersion, (int)_serverVersion.MinorVersion, (int)_serverVersion.Patch, (int)_serverVersion.ServicePack);
            }

            _lastError = new HistorianAccessError();
            HistorianInfo historianInfo;

            if (_histAccess.GetHistorianInfo(out historianInfo, out _lastError))
            {
                _serverVersion = historianInfo.ServerVersion;
                return new Version((int)_serverVersion.MajorVersion, (int)_serverVersion.MinorVersion, (int)_serverVersion.Patch, (int)_serverVersion.ServicePack);
            }
            else
            {
                string logMessage = string.Format("Failed request for server version:  {0}", _lastError.ErrorDescription);
                HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
            }

            return new Version();
        }

        /// <summary>
        /// Uses the same cache as GetServerVersion, so either call fills it for both. It returns an
        /// empty string when the request fails.
        /// </summary>
        public string GetServerVersionString()
        {
            if (_serverVersion != null)
            {
                return _serverVersion.Version;
            }

            _lastError = new HistorianAccessError();
            HistorianInfo historianInfo;

            if (_histAccess.GetHistorianInfo(out historianInfo, out _lastError))
            {
                _serverVersion = historianInfo.ServerVersion;
                return _serverVersion.Version;
            }
            else
            {
                string logMessage = string.Format("Failed request for server version:  {0}", _lastError.ErrorDescription);
                HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
            }

            return "";
        }

        /// <summary>
        /// Only GetValues and WriteValues check the flag. Other calls run to the end regardless.
        /// </summary>
        public void RequestCancel()
        {
            HistorianLogger.WriteToLog(HistorianType, "User requested cancel.", HistorianLogEntryType.Information);
            _requestCancel = true;
        }

        /// <summary>
        /// Called by GetValues and WriteValues when they stop on a cancel. It is public so callers
        /// can clear a flag that is still set.
        /// </summary>
        public void ResetCancelFlag()
        {
            _requestCancel = false;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Replaces _status with a new object before asking the library. With no access object, or
        /// when the call throws, _status holds that fresh default object rather than the previous
        /// status.
        /// </summary>
        private void GetStatus()
        {
            _status = new HistorianConnectionStatus();
            if (_histAccess != null)
            {
                try
                {
                    _histAccess.GetConnectionStatus(ref _status);
                }
                catch (Exception ex)
                {
                    string logMessage = string.Format("Error occurred in call to GetConnectionStatus() in GetStatus():\n{0}", ex);
                    HistorianLogger.WriteToLog(HistorianType, logMessage, HistorianLogEntryType.Error);
                }
            }
        }

        /// <summary>
        /// Maps a value's exact CLR type to a historian data type, checking double first. Types not
        /// listed, such as long, decimal, sbyte, bool or string, and null give null, which
        /// WriteValues treats as unsupported.
        /// </summary>
        private HistorianDataType? ResolveDataType(object Value)
        {
            if (Value != null)
            {
                var type = Value.GetType();

                if (type == typeof(double))
                {
                    return HistorianDataType.Float64;
                }
                else if (type == typeof(float))
                {
                    return HistorianDataType.Float32;
                }
                else if (type == typeof(int))
                {
                    return HistorianDataType.Int32;
                }
                else if (type == typeof(short))
                {
                    return HistorianDataType.Int16;
                }
                else if (type == typeof(byte))
                {
                    return HistorianDataType.Int08;
                }
                else if (type == typeof(uint))
                {
                    return HistorianDataType.UInt32;
                }
                else if (type == typeof(ushort))
                {
                    return HistorianDataType.UInt16;
                }
            }

            return null;
        }

        #endregion
    }
}
