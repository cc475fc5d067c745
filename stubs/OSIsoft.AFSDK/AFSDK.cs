// Stand-in for the OSIsoft AF SDK (namespaces OSIsoft.AF, .PI, .Data, .Time, .Asset) and the PI
// server behind it. Only the members OSIPIHistorian calls. The server's data is the store
// described in stubs/HistorianStore/HistorianStore.cs: a server is a folder of
// $HISTORIAN_STANDIN_DIR (the known servers are those folders); tags.csv lists the points;
// <TagName>.csv holds the recorded values. Connecting never prompts: it connects as the current
// user.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using HistorianStandIn;
using OSIsoft.AF.Asset;
using OSIsoft.AF.Data;
using OSIsoft.AF.Time;

namespace OSIsoft.AF
{
    public enum AFConnectionPreference { RequirePrimary }

    public class PISystems
    {
        public string ApplicationIdentity { get; private set; }
        public void SetApplicationIdentity(string id) { ApplicationIdentity = id; }
    }
}

namespace OSIsoft.AF.PI
{
    public enum PIAuthenticationMode { WindowsAuthentication }
    public enum PIPointType { Null, Int16, Int32, Float32, Float64, Digital, Blob }

    /// <summary>The known servers: the server folders of the store; the default is the first by name.</summary>
    public class PIServers
    {
        readonly string[] _names = HistorianStore.Servers();

        public PIServer DefaultPIServer => _names.Length > 0 ? new PIServer(_names[0]) : null;
        public bool Contains(string name) => _names.Any(n => n.Equals(name, StringComparison.OrdinalIgnoreCase));
        public PIServer this[string name] => Contains(name) ? new PIServer(_names.First(n => n.Equals(name, StringComparison.OrdinalIgnoreCase))) : null;
    }

    public class PIConnectionInfo
    {
        public bool IsConnected { get; internal set; }
        public string Host { get; set; }
    }

    public class PIServer
    {
        internal PIServer(string name)
        {
            Name = name;
            ConnectionInfo = new PIConnectionInfo { Host = name };
        }

        public static PIServer FindPIServer(string name)
        {
            string found = HistorianStore.FindServer(name);
            return found == null ? null : new PIServer(found);
        }

        public string Name { get; }
        public PIConnectionInfo ConnectionInfo { get; }
        public string ServerVersion => typeof(PIServer).Assembly.GetName().Version.ToString();

        void Open()
        {
            if (HistorianStore.FindServer(ConnectionInfo.Host) == null)
                throw new InvalidOperationException(string.Format("Cannot connect to PI Server '{0}': no such server folder in $HISTORIAN_STANDIN_DIR", ConnectionInfo.Host));
            ConnectionInfo.IsConnected = true;
        }

        /// <summary>Any credential is accepted (the store keeps no accounts).</summary>
        public void Connect(NetworkCredential credential, AFConnectionPreference preference, PIAuthenticationMode mode) => Open();

        /// <summary>No login prompt here: connects as the current user, never canceled.</summary>
        public void Connect(bool allowPrompt, object owner, AFConnectionPreference preference, out bool canceled)
        {
            canceled = false;
            Open();
        }

        public void Disconnect() { ConnectionInfo.IsConnected = false; }
    }

    public class PIPointClass
    {
        public string Name { get; internal set; }
    }

    public class PIPoint
    {
        readonly StoreTag _tag;

        PIPoint(PIServer server, StoreTag tag)
        {
            _tag = tag;
            Server = server;
            PointType = HistorianStore.ParseType(tag.DataType, PIPointType.Float64);
        }

        public string Name => _tag.Name;
        public PIServer Server { get; }
        public PIPointType PointType { get; }
        public PIPointClass PointClass { get; } = new PIPointClass { Name = "classic" };
        public int ID => (int)_tag.Key;
        public bool Future => false;
        public bool IsResolved => true;
        public bool Step => PointType == PIPointType.Digital;

        static IEnumerable<PIPoint> All(PIServer server)
        {
            string found = server == null ? null : HistorianStore.FindServer(server.Name);
            return found == null ? new PIPoint[0] : HistorianStore.ReadTags(found).Select(t => new PIPoint(server, t));
        }

        /// <summary>The point, or null when the server has none of that name.</summary>
        public static PIPoint FindPIPoint(PIServer server, string name) => All(server).FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));

        public static bool TryFindPIPoint(PIServer server, string name, out PIPoint point) => (point = FindPIPoint(server, name)) != null;

        /// <summary>Points whose names match the mask ('*' any run, '?' one character).</summary>
        public static IEnumerable<PIPoint> FindPIPoints(PIServer server, string nameFilter, string sourceFilter)
        {
            var mask = new Regex("^" + Regex.Escape(nameFilter ?? "*").Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
            return All(server).Where(p => mask.IsMatch(p.Name)).ToList();
        }

        /// <summary>The points of the given names; unknown names are left out.</summary>
        public static IEnumerable<PIPoint> FindPIPoints(PIServer server, IEnumerable<string> names, IEnumerable<string> attributeNames)
        {
            return names.Select(n => FindPIPoint(server, n)).Where(p => p != null).ToList();
        }

        List<StoreSample> Samples() => HistorianStore.ReadSamples(HistorianStore.FindServer(Server.Name), _tag);

        static AFValue ToValue(StoreSample s) => new AFValue(s.Value, new AFTime(s.Utc), s.IsGood ? AFValueStatus.Good : s.IsUncertain ? AFValueStatus.Questionable : AFValueStatus.Bad);

        /// <summary>The newest recorded value, or null when there is none.</summary>
        public AFValue CurrentValue()
        {
            var samples = Samples();
            return samples.Count == 0 ? null : ToValue(samples[samples.Count - 1]);
        }

        string TypeLetter => PointType == PIPointType.Digital ? "D" : PointType.ToString().StartsWith("Float") ? "R" : PointType.ToString().StartsWith("Int") ? "I" : PointType.ToString().Substring(0, 1);

        static readonly Regex BadValClause = new Regex(@"^BadVal\('(?:[^']|'')*'\)\s*=\s*0$", RegexOptions.IgnoreCase);
        static readonly Regex TagTypeClause = new Regex(@"^TagType\('(?:[^']|'')*'\)\s*<>\s*""(\w)""$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Filter expression: clauses joined by "and"; BadVal('tag') = 0 drops bad values,
        /// TagType('tag') &lt;&gt; "X" drops every value of a point of that type letter (D digital, R float,
        /// I integer). Other clauses are refused.
        /// </summary>
        Func<StoreSample, bool> Filter(string expression)
        {
            Func<StoreSample, bool> keep = s => true;
            if (string.IsNullOrWhiteSpace(expression)) return keep;
            foreach (string clause in Regex.Split(expression.Trim(), @"\s+and\s+", RegexOptions.IgnoreCase))
            {
                Func<StoreSample, bool> before = keep;
                Match type = TagTypeClause.Match(clause);
                if (BadValClause.IsMatch(clause)) keep = s => before(s) && (s.IsGood || s.IsUncertain);
                else if (type.Success) keep = s => before(s) && !TypeLetter.Equals(type.Groups[1].Value, StringComparison.OrdinalIgnoreCase);
                else throw new ArgumentException("Unsupported filter expression: " + expression);
            }
            return keep;
        }

        /// <summary>Linear interpolation between the samples around t (a sample at t is taken as is); null without both.</summary>
        static double? Interpolate(List<StoreSample> samples, DateTime t)
        {
            int i = samples.FindIndex(s => s.Utc >= t);
            if (i < 0) return null;
            if (samples[i].Utc == t) return samples[i].Value;
            if (i == 0) return null;
            StoreSample a = samples[i - 1], b = samples[i];
            return a.Value + (b.Value - a.Value) * (t - a.Utc).Ticks / (b.Utc - a.Utc).Ticks;
        }

        /// <summary>
        /// The recorded values in [start, end] that pass the filter (filtered values are left out);
        /// Interpolated boundaries add a value at start and at end where none is recorded there,
        /// interpolated from the passing values around it.
        /// </summary>
        public AFValues RecordedValues(AFTimeRange timeRange, AFBoundaryType boundaryType, string filterExpression, bool includeFilteredValues)
        {
            DateTime start = timeRange.StartTime.UtcTime, end = timeRange.EndTime.UtcTime;
            var keep = Filter(filterExpression);
            var passing = Samples().Where(keep).ToList();
            var result = new AFValues();
            result.AddRange(passing.Where(s => s.Utc >= start && s.Utc <= end).Select(ToValue));
            if (boundaryType == AFBoundaryType.Interpolated)
            {
                var numeric = passing.Where(s => !double.IsNaN(s.Value)).ToList();
                if (!passing.Any(s => s.Utc == start) && Interpolate(numeric, start) is double a) result.Insert(0, new AFValue(a, new AFTime(start)));
                if (!passing.Any(s => s.Utc == end) && Interpolate(numeric, end) is double b) result.Add(new AFValue(b, new AFTime(end)));
            }
            return result;
        }

        /// <summary>
        /// One value per interval for the requested type, from the good, non-NaN values. Count: the
        /// values recorded in [start, end). Average/Minimum/Maximum (time-weighted): over the
        /// values in the interval plus the values interpolated at its bounds; the average is the
        /// trapezoid integral divided by the time covered. No value to use: status Bad, value null.
        /// Timestamp: interval start (EarliestTime) or end (MostRecentTime).
        /// </summary>
        public IDictionary<AFSummaryTypes, AFValues> Summaries(List<AFTimeIntervalDefinition> intervals, bool reverseTime, AFSummaryTypes summaryType, AFCalculationBasis calculationBasis, AFTimestampCalculation timeType)
        {
            var good = Samples().Where(s => s.IsGood && !double.IsNaN(s.Value)).ToList();
            var values = new AFValues();
            foreach (AFTimeIntervalDefinition interval in intervals)
            {
                DateTime a = interval.TimeRange.StartTime.UtcTime, b = interval.TimeRange.EndTime.UtcTime;
                var stamp = new AFTime(timeType == AFTimestampCalculation.EarliestTime ? a : b);
                var inside = good.Where(s => s.Utc >= a && s.Utc < b).ToList();
                if (summaryType == AFSummaryTypes.Count)
                {
                    values.Add(new AFValue((double)inside.Count, stamp));
                    continue;
                }
                var points = inside.Where(s => s.Utc > a).Select(s => new KeyValuePair<DateTime, double>(s.Utc, s.Value)).ToList();
                if (Interpolate(good, a) is double va) points.Insert(0, new KeyValuePair<DateTime, double>(a, va));
                if (Interpolate(good, b) is double vb) points.Add(new KeyValuePair<DateTime, double>(b, vb));
                if (points.Count == 0)
                {
                    values.Add(new AFValue(null, stamp, AFValueStatus.Bad));
                    continue;
                }
                double result;
                if (summaryType == AFSummaryTypes.Maximum) result = points.Max(p => p.Value);
                else if (summaryType == AFSummaryTypes.Minimum) result = points.Min(p => p.Value);
                else
                {
                    double area = 0, span = (points[points.Count - 1].Key - points[0].Key).TotalSeconds;
                    for (int i = 1; i < points.Count; i++)
                        area += (points[i].Value + points[i - 1].Value) / 2 * (points[i].Key - points[i - 1].Key).TotalSeconds;
                    result = span > 0 ? area / span : points[0].Value;
                }
                values.Add(new AFValue(result, stamp));
            }
            if (reverseTime) values.Reverse();
            return new Dictionary<AFSummaryTypes, AFValues> { { summaryType, values } };
        }

        /// <summary>Appends the values to the point's file (quality 192); existing values stay.</summary>
        public void UpdateValues(AFValues values, AFUpdateOption updateOption)
        {
            HistorianStore.Append(HistorianStore.FindServer(Server.Name), _tag,
                values.Select(v => new KeyValuePair<DateTime, double>(v.Timestamp.UtcTime, Convert.ToDouble(v.Value, CultureInfo.InvariantCulture))));
        }
    }
}

namespace OSIsoft.AF.Asset
{
    public enum AFValueStatus { Bad, Questionable, Good, SubstatusMask, LimitMask, UncertainSubstituteValue, BadSubstituteValue }

    public class AFValue
    {
        public AFValue(object value, AFTime timestamp) : this(value, timestamp, AFValueStatus.Good) { }

        internal AFValue(object value, AFTime timestamp, AFValueStatus status)
        {
            Value = value;
            Timestamp = timestamp;
            Status = status;
        }

        public object Value { get; }
        public AFTime Timestamp { get; }
        public AFValueStatus Status { get; }
        public bool IsGood => Status == AFValueStatus.Good;
    }

    public class AFValues : List<AFValue> { }
}

namespace OSIsoft.AF.Data
{
    public enum AFSummaryTypes { Count, Maximum, Minimum, Average }
    public enum AFBoundaryType { Interpolated }
    public enum AFCalculationBasis { TimeWeighted }
    public enum AFTimestampCalculation { EarliestTime, MostRecentTime }
    public enum AFUpdateOption { Insert }
}

namespace OSIsoft.AF.Time
{
    /// <summary>A point in time held in UTC; a DateTime of Local or Unspecified kind is read as local time.</summary>
    public struct AFTime
    {
        public AFTime(DateTime time) { UtcTime = time.ToUniversalTime(); }

        public DateTime UtcTime { get; }
        public DateTime LocalTime => UtcTime.ToLocalTime();

        public static implicit operator AFTime(DateTime time) => new AFTime(time);
        public static explicit operator DateTime(AFTime time) => time.UtcTime;
    }

    public class AFTimeRange
    {
        public AFTimeRange(AFTime startTime, AFTime endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        public AFTime StartTime { get; }
        public AFTime EndTime { get; }
    }

    public class AFTimeIntervalDefinition
    {
        public AFTimeIntervalDefinition(AFTimeRange timeRange, int intervals)
        {
            TimeRange = timeRange;
            Intervals = intervals;
        }

        public AFTimeRange TimeRange { get; }
        public int Intervals { get; }
    }
}
