// Stand-in for the Wonderware historian client SDK (namespace ArchestrA) and the historian server
// behind it. Only the members WonderwareHistorian, AnalogSummaryQueryEx and HistoryQueryResultEx
// call. The server's data is the store described in stubs/HistorianStore/HistorianStore.cs:
// a server is a folder of $HISTORIAN_STANDIN_DIR; tags.csv lists the tags; <TagName>.csv holds
// the samples. Queries, summaries, the Live query, tag queries and writes work on those files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using HistorianStandIn;

namespace ArchestrA
{
    public enum HistorianConnectionType { Process }
    public enum HistorianSqlExecuteOption { None }
    public enum HistorianRetrievalMode { Delta, Full }
    public enum HistorianVersionType { Latest }
    public enum HistorianQualityRule { Good }
    public enum HistorianInterpolationType { NoInterpolation }
    public enum HistorianTimestampRule { Server }
    public enum HistorianDataCategory { History }
    public enum HistorianMessageSeverity { Warning }
    public enum HistorianDataType { DiscreteArrayType, UnicodeStringArrayType, Float64, Float32, Int32, Int16, Int08, UInt32, UInt16 }
    public enum TagDeadbandType { None }
    public enum TagInterpolationType { SystemDefault }
    public enum TagStorageType { Delta }

    public class HistorianAccessError
    {
        public enum ErrorTypeValue { NoError, ClientInterfaces }
        // Failed: the stand-in's code for a request it cannot serve (unknown server, tag or query).
        public enum ErrorValue { Success, TimedOut, ServerQueueFull, TimeRangeOverlaps, ValueOutOfRange, Failed }

        public HistorianAccessError() { ErrorDescription = ""; }

        public HistorianAccessError(string server, ErrorTypeValue type, ErrorValue code)
        {
            ErrorType = type;
            ErrorCode = code;
            ErrorDescription = string.Format("{0} (server '{1}')", code, server);
        }

        internal HistorianAccessError(string description)
        {
            ErrorType = ErrorTypeValue.ClientInterfaces;
            ErrorCode = ErrorValue.Failed;
            ErrorDescription = description;
        }

        public string ErrorDescription { get; }
        public ErrorValue ErrorCode { get; }
        public ErrorTypeValue ErrorType { get; }
    }

    public class HistorianConnectionStatus
    {
        public bool ConnectedToServer, ErrorOccurred, Pending;
        public HistorianAccessError Error = new HistorianAccessError();
    }

    public class HistorianConnectionArgs
    {
        public string ServerName, UserName, Password;
        public bool IntegratedSecurity, ReadOnly, UseArchestrAUser;
        public HistorianConnectionType ConnectionType;
        public uint PacketTimeout;
    }

    public class HistorianVersion
    {
        public uint MajorVersion, MinorVersion, Patch, ServicePack;
        public string Version;
    }

    public class HistorianInfo
    {
        public HistorianVersion ServerVersion;
    }

    public class HistorianTag
    {
        public uint TagKey;
        public HistorianDataType TagDataType;
        public string TagName, TagDescription, EngineeringUnit, MessageOff, MessageOn;
        public bool AnalogSummaryTag, ApplyScaling, StateSummaryTag, SummaryTag;
        public double RolloverValue, ValueDeadBand;
        public uint StorageRate, TagChannelStatus, TimeDeadBand;
        public TagDeadbandType TagDeadbandType;
        public TagInterpolationType TagInterpolationType;
        public TagStorageType TagStorageType;

        internal static HistorianTag From(StoreTag t) => new HistorianTag
        {
            TagKey = t.Key,
            TagName = t.Name,
            TagDescription = t.Description,
            EngineeringUnit = t.EngineeringUnit,
            TagDataType = HistorianStore.ParseType(t.DataType, HistorianDataType.Float64)
        };
    }

    public class HistorianTagList : IEnumerable<HistorianTag>
    {
        readonly List<HistorianTag> _tags;
        internal HistorianTagList(List<HistorianTag> tags) { _tags = tags; }
        public int Count => _tags.Count;
        public HistorianTag Item(int index) => _tags[index];
        public IEnumerator<HistorianTag> GetEnumerator() => _tags.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _tags.GetEnumerator();
    }

    public class HistorianAccess : IDisposable
    {
        string _server;
        bool _connected;

        static readonly HistorianAccessError Ok = new HistorianAccessError();

        /// <summary>The server folder while connected, else null.</summary>
        internal string ConnectedServer => _connected ? _server : null;

        internal bool Fail(string description, out HistorianAccessError error)
        {
            error = new HistorianAccessError(description);
            return false;
        }

        internal bool Check(out HistorianAccessError error)
        {
            error = Ok;
            return ConnectedServer != null || Fail("Not connected to a historian server", out error);
        }

        /// <summary>
        /// Only ServerName is read here, and user name, password, integrated security, connection
        /// type and packet timeout are ignored, whereas the real SDK uses them to reach and log on
        /// to the historian server.
        /// </summary>
        public bool OpenConnection(HistorianConnectionArgs args, out HistorianAccessError error)
        {
            _server = HistorianStore.FindServer(args.ServerName);
            if (_server == null)
                return Fail(string.Format("Cannot connect to historian server '{0}': no such server folder in $HISTORIAN_STANDIN_DIR", args.ServerName), out error);
            _connected = true;
            error = Ok;
            return true;
        }

        public bool CloseConnection(out HistorianAccessError error)
        {
            _connected = false;
            error = Ok;
            return true;
        }

        public void GetConnectionStatus(ref HistorianConnectionStatus status)
        {
            // Only ConnectedToServer is set here, so ErrorOccurred, Pending and Error keep
            // whatever the caller passed in, whereas the real SDK fills them from the state of the
            // connection.
            status.ConnectedToServer = _connected;
        }

        public bool GetHistorianInfo(out HistorianInfo info, out HistorianAccessError error)
        {
            info = null;
            if (!Check(out error)) return false;
            // The version reported is that of the assembly holding this code, not the historian
            // server version that the real SDK returns.
            Version v = typeof(HistorianAccess).Assembly.GetName().Version;
            info = new HistorianInfo { ServerVersion = new HistorianVersion { MajorVersion = (uint)v.Major, MinorVersion = (uint)v.Minor, Patch = (uint)v.Build, ServicePack = (uint)v.Revision, Version = v.ToString() } };
            return true;
        }

        static readonly Regex LiveSql = new Regex(@"^\s*SELECT\s+TagName\s*,\s*DateTime\s*=\s*convert\(\s*nvarchar\s*,\s*DateTime\s*,\s*21\s*\)\s*,\s*vValue\s*,\s*OPCQuality\s+FROM\s+Live\s+WHERE\s+TagName\s*=\s*'((?:[^']|'')*)'\s*$", RegexOptions.IgnoreCase);

        /// <summary>Serves the Live query (the newest sample of a tag); other SQL fails.</summary>
        public bool ExecuteSqlCommand(string sql, HistorianSqlExecuteOption option, ref int recordsAffected, ref DataTable table, out HistorianAccessError error)
        {
            if (!Check(out error)) return false;
            Match m = LiveSql.Match(sql ?? "");
            if (!m.Success) return Fail("Unsupported SQL: " + sql, out error);
            table = new DataTable("Live");
            table.Columns.Add("TagName", typeof(string));
            table.Columns.Add("DateTime", typeof(string));
            table.Columns.Add("vValue", typeof(object));
            table.Columns.Add("OPCQuality", typeof(int));
            StoreTag tag = HistorianStore.FindTag(_server, m.Groups[1].Value.Replace("''", "'"));
            if (tag != null)
            {
                List<StoreSample> samples = HistorianStore.ReadSamples(_server, tag);
                if (samples.Count > 0)
                {
                    StoreSample s = samples[samples.Count - 1];
                    table.Rows.Add(tag.Name, s.Utc.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture), s.Value, s.Quality);
                }
            }
            recordsAffected = table.Rows.Count;
            return true;
        }

        public bool GetTagInfoByName(string tagName, bool cached, out HistorianTag tag, out HistorianAccessError error)
        {
            tag = null;
            if (!Check(out error)) return false;
            StoreTag t = HistorianStore.FindTag(_server, tagName);
            if (t == null) return Fail(string.Format("Tag '{0}' not found", tagName), out error);
            tag = HistorianTag.From(t);
            return true;
        }

        public HistoryQuery CreateHistoryQuery() => new HistoryQuery(this);
        public AnalogSummaryQuery CreateAnalogSummaryQuery() => new AnalogSummaryQuery(this);
        public TagQuery CreateTagQuery() => new TagQuery(this);
        public HistorianDataValueList CreateHistorianDataValueList(HistorianDataCategory category) => new HistorianDataValueList();

        /// <summary>Appends the values to their tags' files (quality 192).</summary>
        public bool SendValues(HistorianDataValueList values, out HistorianAccessError error)
        {
            if (!Check(out error)) return false;
            List<StoreTag> tags = HistorianStore.ReadTags(_server);
            foreach (var group in values.Values.GroupBy(v => v.TagKey))
            {
                StoreTag tag = tags.FirstOrDefault(t => t.Key == group.Key);
                if (tag == null) return Fail(string.Format("Unknown tag key {0}", group.Key), out error);
                HistorianStore.Append(_server, tag, group.Select(v => new KeyValuePair<DateTime, double>(DateTime.SpecifyKind(v.StartDateTime, DateTimeKind.Utc), v.Value)));
            }
            return true;
        }

        public bool LogMessage(HistorianMessageSeverity severity, string message, out HistorianAccessError error)
        {
            if (!Check(out error)) return false;
            HistorianStore.Log(_server, severity + " " + message);
            return true;
        }

        public void Dispose()
        {
            _connected = false;
        }
    }

    public class HistoryQueryArgs
    {
        public StringCollection TagNames = new StringCollection();
        public DateTime StartDateTime, EndDateTime;
        public HistorianRetrievalMode RetrievalMode;
        public HistorianVersionType DataVersion;
        public HistorianQualityRule QualityRule;
        public HistorianInterpolationType InterpolationType;
        public HistorianTimestampRule TimeStampRule;
        public uint TimeDeadband;
        public double ValueDeadband;
    }

    public class HistoryQueryResult
    {
        public string TagName;
        public int OpcQuality;
        public double Value;
        public DateTime StartDateTime, EndDateTime;
    }

    /// <summary>Common part of the two row queries: rows made by StartQuery, walked by MoveNext.</summary>
    public abstract class RowQuery<TResult> : IDisposable
    {
        internal readonly HistorianAccess Access;
        List<TResult> _rows;
        int _next;

        internal RowQuery(HistorianAccess access) { Access = access; }

        public TResult QueryResult { get; private set; }

        internal bool Start(StringCollection tagNames, out HistorianAccessError error, Func<string, StoreTag, IEnumerable<TResult>> rows)
        {
            _rows = null;
            if (!Access.Check(out error)) return false;
            var all = new List<TResult>();
            foreach (string name in tagNames)
            {
                StoreTag tag = HistorianStore.FindTag(Access.ConnectedServer, name);
                if (tag == null) return Access.Fail(string.Format("Tag '{0}' not found", name), out error);
                all.AddRange(rows(Access.ConnectedServer, tag));
            }
            _rows = all;
            _next = 0;
            return true;
        }

        public bool MoveNext(out HistorianAccessError error)
        {
            error = new HistorianAccessError();
            if (_rows == null || _next >= _rows.Count) return false;
            QueryResult = _rows[_next++];
            return true;
        }

        public bool EndQuery(out HistorianAccessError error)
        {
            _rows = null;
            error = new HistorianAccessError();
            return true;
        }

        public void Dispose() { _rows = null; }
    }

    /// <summary>Raw (delta) retrieval: each stored sample in [Start, End] (UTC), good ones only under QualityRule Good.</summary>
    public class HistoryQuery : RowQuery<HistoryQueryResult>
    {
        internal HistoryQuery(HistorianAccess access) : base(access) { }

        public bool StartQuery(HistoryQueryArgs args, out HistorianAccessError error)
        {
            return Start(args.TagNames, out error, (server, tag) => HistorianStore.ReadSamples(server, tag)
                .Where(s => s.Utc >= args.StartDateTime && s.Utc <= args.EndDateTime && (args.QualityRule != HistorianQualityRule.Good || s.IsGood))
                .Select(s => new HistoryQueryResult { TagName = tag.Name, OpcQuality = s.Quality, Value = s.Value, StartDateTime = DateTime.SpecifyKind(args.StartDateTime, DateTimeKind.Utc), EndDateTime = s.Utc }));
        }
    }

    public class AnalogSummaryQueryArgs
    {
        public StringCollection TagNames = new StringCollection();
        public DateTime StartDateTime, EndDateTime;
        public HistorianVersionType DataVersion;
        public ulong Resolution;
        public HistorianRetrievalMode RetrievalMode;
    }

    public class AnalogSummaryQueryResult
    {
        public string TagName;
        public int OpcQuality;
        public double Average, Maximum, Minimum;
        public uint ValueCount;
        public DateTime StartDateTime, EndDateTime;
    }

    /// <summary>
    /// One row per Resolution (ms) interval [s, s + Resolution) from Start while s &lt; End (UTC), from
    /// the good, non-NaN samples in it: mean, maximum, minimum and count. An interval without such
    /// samples has NaN figures, ValueCount 0 and OpcQuality 0 (bad); otherwise OpcQuality is 192.
    /// </summary>
    public class AnalogSummaryQuery : RowQuery<AnalogSummaryQueryResult>
    {
        internal AnalogSummaryQuery(HistorianAccess access) : base(access) { }

        public bool StartQuery(AnalogSummaryQueryArgs args, out HistorianAccessError error)
        {
            return Start(args.TagNames, out error, (server, tag) =>
            {
                var samples = HistorianStore.ReadSamples(server, tag).Where(s => s.IsGood && !double.IsNaN(s.Value)).ToList();
                var rows = new List<AnalogSummaryQueryResult>();
                DateTime start = DateTime.SpecifyKind(args.StartDateTime, DateTimeKind.Utc);
                TimeSpan step = args.Resolution > 0 ? TimeSpan.FromMilliseconds(args.Resolution) : args.EndDateTime - args.StartDateTime;
                for (DateTime s = start; s < args.EndDateTime; s += step)
                {
                    DateTime e = s + step;
                    double[] v = samples.Where(x => x.Utc >= s && x.Utc < e).Select(x => x.Value).ToArray();
                    rows.Add(new AnalogSummaryQueryResult
                    {
                        TagName = tag.Name,
                        StartDateTime = s,
                        EndDateTime = e,
                        ValueCount = (uint)v.Length,
                        OpcQuality = v.Length > 0 ? 192 : 0,
                        Average = v.Length > 0 ? v.Average() : double.NaN,
                        Maximum = v.Length > 0 ? v.Max() : double.NaN,
                        Minimum = v.Length > 0 ? v.Min() : double.NaN
                    });
                }
                return rows;
            });
        }
    }

    public class HistorianDataValue
    {
        public HistorianDataValue(uint tagKey, HistorianDataType dataType)
        {
            TagKey = tagKey;
            DataType = dataType;
        }

        public uint TagKey { get; }
        public HistorianDataType DataType { get; }
        public DateTime StartDateTime;
        public double Value;
    }

    public class HistorianDataValueList : IDisposable
    {
        internal readonly List<HistorianDataValue> Values = new List<HistorianDataValue>();

        public bool Add(HistorianDataValue value, out HistorianAccessError error)
        {
            Values.Add(value);
            error = new HistorianAccessError();
            return true;
        }

        public void Dispose() { Values.Clear(); }
    }

    public class TagQueryArgs
    {
        public bool CacheTagInfo;
        public string TagFilter;
    }

    /// <summary>
    /// Tag browsing. TagFilter: terms "TagName eq '...'" and "startswith(TagName, '...')", each
    /// optionally preceded by "not", joined by "and" (binding first) and "or"; '' inside a literal is
    /// a quote; names compare case-insensitively. No filter = every tag.
    /// </summary>
    public class TagQuery
    {
        readonly HistorianAccess _access;
        readonly Dictionary<uint, List<StoreTag>> _tasks = new Dictionary<uint, List<StoreTag>>();
        static uint _lastTask;

        internal TagQuery(HistorianAccess access) { _access = access; }

        static readonly Regex Term = new Regex(@"\G\s*(?:(and|or)\s+)?(not\s+)?(?:startswith\(\s*TagName\s*,\s*'((?:[^']|'')*)'\s*\)|TagName\s+eq\s+'((?:[^']|'')*)')\s*", RegexOptions.IgnoreCase);

        static bool Matches(string filter, string name)
        {
            bool any = false, all = true;
            int pos = 0;
            for (Match m = Term.Match(filter, 0); m.Success && m.Index == pos; m = m.NextMatch())
            {
                if (m.Groups[1].Value.Equals("or", StringComparison.OrdinalIgnoreCase)) { any |= all; all = true; }
                bool hit = m.Groups[3].Success
                    ? name.StartsWith(m.Groups[3].Value.Replace("''", "'"), StringComparison.OrdinalIgnoreCase)
                    : name.Equals(m.Groups[4].Value.Replace("''", "'"), StringComparison.OrdinalIgnoreCase);
                all &= hit != m.Groups[2].Success;
                pos += m.Length;
            }
            if (pos != filter.Length) throw new ArgumentException("Unsupported tag filter: " + filter);
            return any | all;
        }

        public bool StartQuery(TagQueryArgs args, out uint taskId, out HistorianAccessError error)
        {
            taskId = 0;
            if (!_access.Check(out error)) return false;
            List<StoreTag> tags;
            try
            {
                tags = HistorianStore.ReadTags(_access.ConnectedServer).Where(t => string.IsNullOrWhiteSpace(args.TagFilter) || Matches(args.TagFilter, t.Name)).ToList();
            }
            catch (ArgumentException ex)
            {
                return _access.Fail(ex.Message, out error);
            }
            taskId = ++_lastTask;
            _tasks[taskId] = tags;
            return true;
        }

        bool Task(uint taskId, out List<StoreTag> tags, out HistorianAccessError error)
        {
            error = new HistorianAccessError();
            return _tasks.TryGetValue(taskId, out tags) || _access.Fail("Unknown tag query task " + taskId, out error);
        }

        public bool GetTagNames(int startIndex, uint taskId, out StringCollection names, out HistorianAccessError error)
        {
            names = new StringCollection();
            if (!Task(taskId, out var tags, out error)) return false;
            names.AddRange(tags.Skip(startIndex).Select(t => t.Name).ToArray());
            return true;
        }

        public bool GetTagInfo(int startIndex, uint taskId, out HistorianTagList tagList, out HistorianAccessError error)
        {
            tagList = null;
            if (!Task(taskId, out var tags, out error)) return false;
            tagList = new HistorianTagList(tags.Skip(startIndex).Select(HistorianTag.From).ToList());
            return true;
        }

        public bool EndQuery(out HistorianAccessError error)
        {
            _tasks.Clear();
            error = new HistorianAccessError();
            return true;
        }
    }
}
