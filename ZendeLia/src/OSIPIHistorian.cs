/*
 * Adapts an OSIsoft PI Data Archive server to the IHistorian interface through the AF SDK, holding
 * at most one PIServer connection at a time. Connect chooses the server by default, by known name
 * or by lookup, then logs in with Windows credentials or through the SDK's own login prompt. Reads
 * such as GetSnapshot, GetValues and GetTagList check IsConnected first and return an empty result
 * when there is no connection. GetValues returns either recorded values or per-interval summaries,
 * with each archive status mapped to a quality by ResolveDataQuality. A cancel flag set by
 * RequestCancel is checked inside the read and write loops, which then clear it and stop.
 */
using OSIsoft.AF;
using OSIsoft.AF.Asset;
using OSIsoft.AF.Data;
using OSIsoft.AF.PI;
using OSIsoft.AF.Time;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Windows.Forms;

namespace ZendeLia {
  public class OSIPIHistorian : IHistorian {
    #region Constructor

    /// <summary>
    /// Opens no connection; the application identity is set once, when the object is created, ahead
    /// of any Connect call.
    /// </summary>
    public OSIPIHistorian() {
      // Assign the Guid based on the OSISoft Developers Program (https://techsupport.osisoft.com/Developers/Program/)
      PISystems afSystems = new PISystems();
      afSystems.SetApplicationIdentity("YOUR-APPLICATION-ID");
    }

    #endregion Constructor

    #region Fields

    /// <summary>
    /// The chosen server. It is null until Connect picks one and null again after Disconnect, and
    /// Server, Status and IsConnected all read it.
    /// </summary>
    PIServer _piServer;

    /// <summary>
    /// Set by RequestCancel. GetValues and WriteValues check it between steps and clear it through
    /// ResetCancelFlag when they act on it.
    /// </summary>
    bool _requestCancel;

    /// <summary>
    /// Connect clears this at the start of an attempt, and exceptions in Connect and WriteValues
    /// store their message here.
    /// </summary>
    string _lastError;

    /// <summary>
    /// Set only when a credential login succeeds and cleared by Disconnect; the prompted login
    /// leaves it unchanged.
    /// </summary>
    string _loggedInUser = "";

    #endregion Fields

    #region Properties

    public HistorianTypeEnum HistorianType => HistorianTypeEnum.OSIPI;

    public string Server => _piServer == null ? "" : _piServer.Name;

    public string LoggedInUser => _loggedInUser;

    public string Status => (_piServer != null && _piServer.ConnectionInfo.IsConnected) ? "Connected" : "Not Connected";

    public string LastError => _lastError;

    #endregion Properties

    #region Methods

    /// <summary>
    /// Null credentials send Connect down the prompted-login path.
    /// </summary>
    public bool Connect(string Server) => Connect(Server, null, null);

    public bool Connect(string Server, SecureString Username, SecureString Password) {
      // A repeat call for the server already connected returns at once. The name comparison
      // ignores case, so "Plant01" matches "PLANT01".
      if (IsConnected() && this.Server.Equals(Server, StringComparison.OrdinalIgnoreCase)) {
        return true;
      }

      // Disconnect returns false only if PIServer.Disconnect throws. In that case the old server
      // stays selected and no new lookup happens.
      if (!Disconnect()) {
        MessageBox.Show($"Failed to disconnect from '{this.Server}' before establishing new connection.",
                        "Failed to Disconnect", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        _lastError = "Failed to Disconnect";
        return false;
      }

      _lastError = "";
      PIServers piServers = new PIServers();
      // Lookup order: an empty name takes the default server, then the PIServers collection is
      // tried, then FindPIServer. On that last path the found server's Host is set to the given
      // name.
      if (string.IsNullOrEmpty(Server)) {
        _piServer = piServers.DefaultPIServer;
      }
      else if (piServers.Contains(Server)) {
        _piServer = piServers[Server];
      }
      else if (PIServer.FindPIServer(Server) != null) {
        _piServer = PIServer.FindPIServer(Server);
        _piServer.ConnectionInfo.Host = Server;
      }
      else {
        MessageBox.Show($"The requested PI Server '{Server}' was not found in the list of known servers.",
                        "Cannot Find Server", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        _lastError = "Invalid Server Name Provided";
        return false;

      }

      // Guards against the chosen lookup having produced no server, which falls through to return
      // false.
      if (_piServer != null) {
        if (Username != null) {
          if (Password != null) {
            string domain = "";
            string user = SecureStringEx.Decrypt(Username);
            string[] parts = user.Split('\\');
            if (parts.Length == 2) {
              domain = parts[0];
              user = parts[1];
            }
            // Call Connect using NetworkCredentials
            NetworkCredential credential = new NetworkCredential(user, Password, domain);
            try {
              // RequirePrimary insists on the primary server, and the credential is used for
              // Windows authentication.
              _piServer.Connect(credential, AFConnectionPreference.RequirePrimary, PIAuthenticationMode.WindowsAuthentication);
              // If Connect returns without throwing but the server is still not connected, control
              // reaches the final return false.
              if (_piServer.ConnectionInfo.IsConnected) {
                _loggedInUser = user;
                _lastError = "";
                return true;
              }
            }
            catch (Exception exc) {
              _lastError = exc.Message;
              HistorianLogger.WriteToLog(HistorianType, "Error in Connect():  " + exc, HistorianLogEntryType.Error);
            }
          }
          else {
            MessageBox.Show("When a Username is provided, the Password cannot be blank.", "No Password Provided",
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            _lastError = "No Password Provided";
          }
        }
        else {
          try {
            // loginCanceled reports whether the user dismissed the SDK's login prompt. A success
            // on this path returns the live connection state and does not record a user name.
            _piServer.Connect(true, null, AFConnectionPreference.RequirePrimary, out var loginCanceled);
            if (loginCanceled) {
              MessageBox.Show("The login attempt was canceled.", "Login Canceled", MessageBoxButtons.OK,
                              MessageBoxIcon.Asterisk);
              _lastError = "Login Canceled";
            }
            else {
              _lastError = "";
              return _piServer.ConnectionInfo.IsConnected;
            }
          }
          catch (Exception exc) {
            _lastError = exc.Message;
            HistorianLogger.WriteToLog(HistorianType, "Error in Connect():  " + exc, HistorianLogEntryType.Error);
          }
        }
      }

      return false;
    }

    public bool Disconnect() {
      try {
        // With no server selected there is nothing to close, and the method still reports success.
        if (_piServer != null) {
          _piServer.Disconnect();
          // The reference is cleared only after the SDK disconnect returns, so a throw leaves the
          // current server in place.
          _piServer = null;
          _loggedInUser = "";
        }
        return true;
      }
      catch {
        return false;
      }
    }

    public bool IsConnected() => _piServer == null ? false : _piServer.ConnectionInfo.IsConnected;

    public HistorianData GetSnapshot(string TagName) {
      // Yields an empty HistorianData when not connected, when the tag name is empty or unknown,
      // or when the snapshot is not good.
      if (IsConnected() && !string.IsNullOrEmpty(TagName)) {
        PIPoint tagObj = PIPoint.FindPIPoint(_piServer, TagName);
        if (tagObj != null) {
          AFValue snapshot = tagObj.CurrentValue();
          if (snapshot != null && snapshot.IsGood) {
            return new HistorianData(snapshot.Timestamp.LocalTime, snapshot.Value);
          }
        }
      }
      return new HistorianData();
    }

    /// <summary>
    /// Returns recorded values when SummaryType is None, otherwise one summary value per interval.
    /// Either way the timestamps are converted to local time.
    /// </summary>
    public List<HistorianData> GetValues(string TagName, DateTime StartDate, DateTime EndDate, Resolution Resolution, SummaryType SummaryType,
                                         bool ReturnBadQuality = false) {
      List<HistorianData> results = new List<HistorianData>();
      // A default DateTime for either bound counts as missing and yields an empty list.
      if (!string.IsNullOrEmpty(TagName) && StartDate != default(DateTime) && EndDate != default(DateTime) && IsConnected()) {
        // A cancel requested before the call is used up here, so the next call runs normally.
        if (_requestCancel) {
          ResetCancelFlag();
          return new List<HistorianData>();
        }
        if (PIPoint.TryFindPIPoint(_piServer, TagName, out var tagObj)) {
          AFTime afsTime = new AFTime(StartDate);
          AFTime afeTime = new AFTime(EndDate);
          if (SummaryType == SummaryType.None) {
            // Interpolated boundaries add values at the exact start and end times, and the filter
            // expression is evaluated on the server against the tag.
            foreach (AFValue dataVal in tagObj.RecordedValues(new AFTimeRange(afsTime, afeTime), AFBoundaryType.Interpolated,
                                                           $"TagType('{TagName}') <> \"D\" and BadVal('{TagName}') = 0", false)) {
              // Cancelling mid-read discards every value gathered so far.
              if (_requestCancel) {
                ResetCancelFlag();
                return new List<HistorianData>();
              }
              HistorianData data = new HistorianData();
              data.Date = dataVal.Timestamp.LocalTime;
              HistorianData.DataQuality quality = ResolveDataQuality(dataVal);
              // Bad-quality values are skipped unless ReturnBadQuality is set.
              if (quality != HistorianData.DataQuality.Bad || ReturnBadQuality) {
                data.Quality = quality;
                data.Value = dataVal.Value;
                results.Add(data);
              }
            }
          }
          else {
            AFSummaryTypes calc = ResolveSummaryType(SummaryType);
            AFTimeRange range = new AFTimeRange(afsTime, afeTime);
            List<AFTimeIntervalDefinition> timeIntervals = new List<AFTimeIntervalDefinition>();
            // Example: start 08:00, end 09:00, Resolution worth 15 gives 08:00–08:15 through
            // 08:45–09:00, four intervals. With end 09:10 a fifth interval, 09:00–09:15, runs past
            // the end. The do-while always makes at least one interval.
            DateTime interval_st = (DateTime)range.StartTime;
            DateTime interval_en;
            do {
              if (Resolution == Resolution.Daily) {
                interval_en = interval_st.AddDays(1);
              }
              else {
                // The Resolution value is taken as the interval length in minutes for every
                // setting except Daily.
                interval_en = interval_st.AddMinutes((int)Resolution);
              }
              AFTimeRange timeRange = new AFTimeRange(interval_st, interval_en);
              // Each definition asks for a single summary over its own range.
              timeIntervals.Add(new AFTimeIntervalDefinition(timeRange, 1));
              interval_st = interval_en;
            } while (interval_en < (DateTime)range.EndTime);

            foreach (KeyValuePair<AFSummaryTypes, AFValues> dataVals in tagObj.Summaries(timeIntervals, false, calc, AFCalculationBasis.TimeWeighted,
                                                                                          (Resolution == Resolution.Daily) ? AFTimestampCalculation.EarliestTime : AFTimestampCalculation.MostRecentTime)) {
              if (_requestCancel) {
                ResetCancelFlag();
                return new List<HistorianData>();
              }
              // Only the entry for the requested summary type is read.
              if (dataVals.Key == calc) {
                foreach (AFValue dataVal in dataVals.Value) {
                  HistorianData data = new HistorianData();
                  data.Date = dataVal.Timestamp.LocalTime;
                  HistorianData.DataQuality quality = ResolveDataQuality(dataVal);
                  if (quality != HistorianData.DataQuality.Bad || ReturnBadQuality) {
                    data.Quality = quality;
                    // A bad summary is kept only when ReturnBadQuality is set, and its value is
                    // replaced by null.
                    data.Value = (quality == HistorianData.DataQuality.Bad) ? null : dataVal.Value;
                    results.Add(data);
                  }
                }
              }
            }
          }
        }
      }
      return results;
    }

    public void WriteValues(string TagName, Dictionary<DateTime, object> DatedValues) {
      // These checks only write a log entry and do not return. The block below decides on its own
      // whether anything is written.
      if (_requestCancel) {
        string msg = "Call to WriteValues() cancelled by user.";
        HistorianLogger.WriteToLog(HistorianType, msg, HistorianLogEntryType.Information);
      }
      else if (!IsConnected()) {
        string msg = "Call to WriteValues() cannot succeed, no connection to server.";
        HistorianLogger.WriteToLog(HistorianType, msg, HistorianLogEntryType.Warning);
      }
      else if (GetTagInfo(TagName).Count == 0) {
        string msg = $"Call to WriteValues() cannot succeed, failed to get TagInfo for '{TagName}'.";
        HistorianLogger.WriteToLog(HistorianType, msg, HistorianLogEntryType.Information);
      }

      // Writing needs a non-empty tag name, at least one value and a live connection.
      if (!string.IsNullOrEmpty(TagName) && DatedValues.Count > 0 && IsConnected()) {
        if (_requestCancel) {
          ResetCancelFlag();
          string msg = "Call to WriteValues() cancelled by user.";
          HistorianLogger.WriteToLog(HistorianType, msg, HistorianLogEntryType.Information);
          return;
        }
        try {
          if (PIPoint.TryFindPIPoint(_piServer, TagName, out var tagObj)) {
            AFValues afVals = new AFValues();
            foreach (KeyValuePair<DateTime, object> dVal in DatedValues) {
              // Cancelling while values are being gathered returns before anything is sent, so
              // nothing is written.
              if (_requestCancel) {
                ResetCancelFlag();
                string msg = "Call to WriteValues() cancelled by user.";
                HistorianLogger.WriteToLog(HistorianType, msg, HistorianLogEntryType.Information);
                return;
              }
              // Keys are converted to UTC first. Local and unspecified DateTime kinds are both
              // treated as local by ToUniversalTime.
              AFTime afTime = new AFTime(dVal.Key.ToUniversalTime());
              AFValue afVal = new AFValue(dVal.Value, afTime);
              afVals.Add(afVal);
            }
            if (afVals.Count > 0) {
              // Insert adds the values without overwriting archive values that share a timestamp.
              tagObj.UpdateValues(afVals, AFUpdateOption.Insert);
            }
          }
        }
        catch (Exception exc) {
          _lastError = exc.Message;
          HistorianLogger.WriteToLog(HistorianType, "Error in WriteValues():  " + exc, HistorianLogEntryType.Error);
        }
      }
    }

    public string[] GetTagList() {
      List<string> retVal = new List<string>();
      if (IsConnected()) {
        try {
          // The "*" mask lists every point on the server. Blob, digital and null types are left
          // out.
          foreach (PIPoint tagObj in PIPoint.FindPIPoints(_piServer, "*", null)) {
            if (tagObj.PointType != PIPointType.Blob && tagObj.PointType != PIPointType.Digital && tagObj.PointType != PIPointType.Null) {
              retVal.Add(tagObj.Name);
            }
          }
        }
        catch {
          // Any failure yields an empty array rather than a partial list.
          retVal.Clear();
        }
      }
      return retVal.ToArray();
    }

    public bool TagExists(ref string TagName) {
      // This checks only that a server is selected, not that it is connected. TagName is passed by
      // ref but never changed.
      return _piServer != null && PIPoint.TryFindPIPoint(_piServer, TagName, out _);
    }

    /// <summary>
    /// Names that are not found are simply absent from the result, so WriteValues reads a count of
    /// zero as an unknown tag.
    /// </summary>
    public List<TagInfo> GetTagInfo(params string[] TagNames) {
      List<TagInfo> retVal = new List<TagInfo>();
      if (IsConnected()) {
        try {
          List<string> names = new List<string>();
          foreach (string name in TagNames) {
            names.Add(name);
          }
          var found = PIPoint.FindPIPoints(_piServer, names, null);
          foreach (PIPoint tagObj in found) {
            TagInfo ti = new TagInfo();
            ti.Server = tagObj.Server.Name;
            ti.Name = tagObj.Name;
            // The description field is filled with the tag name.
            ti.Description = tagObj.Name;
            ti.DataType = tagObj.PointType.GetDescription();
            retVal.Add(ti);
          }
        }
        catch {
          // Any failure discards all entries found so far.
          retVal.Clear();
        }
      }
      return retVal;
    }

    public Dictionary<string, string> GetInfoItems(string TagName) {
      Dictionary<string, string> retVal = new Dictionary<string, string>();
      if (IsConnected()) {
        try {
          // An unknown tag gives an empty dictionary. A failure partway leaves the entries added
          // before it, because the catch does not clear them.
          PIPoint tagObj = PIPoint.FindPIPoint(_piServer, TagName);
          if (tagObj != null) {
            retVal.Add("Future", tagObj.Future.ToString());
            retVal.Add("ID", tagObj.ID.ToString());
            retVal.Add("Is Resolved", tagObj.IsResolved.ToString());
            retVal.Add("Point Class", tagObj.PointClass.Name);
            retVal.Add("Point Type", tagObj.PointType.GetDescription());
            retVal.Add("Server", tagObj.Server.Name);
            retVal.Add("Step", tagObj.Step.ToString());
          }
        }
        catch {
        }
      }
      return retVal;
    }

    public Version GetServerVersion() {
      // Returns an empty Version, 0.0, when not connected or when the server's version text does
      // not parse.
      if (IsConnected() && Version.TryParse(_piServer.ServerVersion, out var retVal)) {
        return retVal;
      }
      return new Version();
    }

    /// <summary>
    /// Returns the raw version text. Unlike GetServerVersion, it relies on Connect having already
    /// chosen a server.
    /// </summary>
    public string GetServerVersionString() => _piServer.ServerVersion;

    /// <summary>
    /// Takes effect only at the next check inside GetValues or WriteValues; the flag stays set
    /// until one of them, or ResetCancelFlag, clears it.
    /// </summary>
    public void RequestCancel() => _requestCancel = true;

    public void ResetCancelFlag() => _requestCancel = false;

    /// <summary>
    /// Maps an archive status to a quality. A null value or an unlisted status gives Unknown.
    /// </summary>
    HistorianData.DataQuality ResolveDataQuality(AFValue Value) {
      if (Value != null) {
        switch (Value.Status) {
          case AFValueStatus.Bad:
          case AFValueStatus.SubstatusMask:
            return HistorianData.DataQuality.Bad;

          case AFValueStatus.LimitMask:
          case AFValueStatus.UncertainSubstituteValue:
          case AFValueStatus.Good:
            return HistorianData.DataQuality.Good;

          case AFValueStatus.BadSubstituteValue:
          case AFValueStatus.Questionable:
            return HistorianData.DataQuality.Uncertain;
        }
      }
      return HistorianData.DataQuality.Unknown;
    }

    /// <summary>
    /// Maps four summary types. Any other value, None included, throws NotSupportedException, and
    /// GetValues calls this only when SummaryType is not None.
    /// </summary>
    AFSummaryTypes ResolveSummaryType(SummaryType SummaryType) {
      switch (SummaryType) {
        case SummaryType.Count:
          return AFSummaryTypes.Count;

        case SummaryType.Max:
          return AFSummaryTypes.Maximum;

        case SummaryType.Min:
          return AFSummaryTypes.Minimum;

        case SummaryType.Avg:
          return AFSummaryTypes.Average;
      }
      throw new NotSupportedException($"Condense calc '{SummaryType.None}' cannot be resolved to ArchiveSummaryType.");
    }

    #endregion Methods
  }
}
