/*
 * Tests WonderwareHistorian against a file-based store built in a temporary folder.
 * TestHistorianStore writes tags.csv and Flow.csv under a server folder and points
 * HISTORIAN_STANDIN_DIR at its root. Its Dispose clears that variable and deletes the folder. Ramp
 * derives expected values from the same sample layout, so the assertions compute their numbers
 * rather than hard-code them. xUnit creates a WonderwareHistorianTests instance per test, so each
 * test gets a fresh store and historian, and a test's writes do not carry into another. Because
 * the environment variable is process-wide, the tests rely on test parallelization being disabled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace ZendeLia.Tests
{
    /// <summary>
    /// A historian store in a temp folder ($HISTORIAN_STANDIN_DIR) with one server: tags.csv and
    /// Flow.csv, a ramp of good samples every 15 minutes over two days (value = index) plus one
    /// bad sample (value 1000) at 00:10.
    /// </summary>
    public sealed class TestHistorianStore : IDisposable
    {
        public static readonly DateTime T0 = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Two days of quarter-hour samples: 2 × 96 = 192, with indexes 0 to 191.
        /// </summary>
        public const int Samples = 192;
        /// <summary>
        /// A random folder name per store, so separate instances never share files.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "hist-" + Path.GetRandomFileName());

        public TestHistorianStore(string server, params string[] tagRows)
        {
            string dir = Path.Combine(Root, server);
            Directory.CreateDirectory(dir);
            // Tag rows are written verbatim; the Flow description holds an unquoted comma, and
            // BrowsesTagsAndReadsTheSnapshot expects it back whole.
            File.WriteAllLines(Path.Combine(dir, "tags.csv"), new[] { "TagName,Description,DataType,EngineeringUnit" }.Concat(tagRows));
            // The bad sample (OPC quality 0) precedes the ramp, so the file is not in time order;
            // ramp samples carry OPC quality 192, which is good.
            File.WriteAllLines(Path.Combine(dir, "Flow.csv"), new[] { "UtcTimestamp,Value,OpcQuality", Row(T0.AddMinutes(10), 1000, 0) }
                .Concat(Enumerable.Range(0, Samples).Select(i => Row(T0.AddMinutes(15 * i), i, 192))));
            Environment.SetEnvironmentVariable("HISTORIAN_STANDIN_DIR", Root);
        }

        /// <summary>
        /// Invariant culture with millisecond precision and a Z suffix, matching the UTC timestamps
        /// passed in.
        /// </summary>
        static string Row(DateTime t, double v, int q) => string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-ddTHH:mm:ss.fffZ},{1},{2}", t, v, q);

        /// <summary>The good ramp values stamped in [from, to) (or [from, to] when inclusive).</summary>
        public static double[] Ramp(DateTime from, DateTime to, bool inclusive = false) => Enumerable.Range(0, Samples)
            .Where(i => T0.AddMinutes(15 * i) >= from && (T0.AddMinutes(15 * i) < to || inclusive && T0.AddMinutes(15 * i) == to)).Select(i => (double)i).ToArray();

        /// <summary>
        /// The historian calls take and return local times, while the store is in UTC.
        /// </summary>
        public static DateTime L(DateTime utc) => utc.ToLocalTime();

        public void Dispose()
        {
            // The variable is cleared before the folder is deleted.
            Environment.SetEnvironmentVariable("HISTORIAN_STANDIN_DIR", null);
            Directory.Delete(Root, true);
        }
    }

    public class WonderwareHistorianTests : IDisposable
    {
        static readonly DateTime T0 = TestHistorianStore.T0;
        static DateTime L(DateTime utc) => utc.ToLocalTime();
        /// <summary>
        /// The four summaries whose results are checked against Ramp.
        /// </summary>
        static readonly SummaryType[] Summaries = { SummaryType.Avg, SummaryType.Max, SummaryType.Min, SummaryType.Count };

        /// <summary>
        /// Only Flow has a data file; Level and SysTimeSec exist only in tags.csv.
        /// </summary>
        readonly TestHistorianStore _store = new TestHistorianStore("WWSrv",
            "Flow,Plant flow, main line,Float64,gpm", "Level,Tank level,Float32,ft", "SysTimeSec,System time,Int32,s");
        readonly WonderwareHistorian _h = new WonderwareHistorian();

        public void Dispose() => _store.Dispose();

        [Fact]
        public void ConnectsToAKnownServerOnlyAndDisconnects()
        {
            var other = new WonderwareHistorian();
            Assert.False(other.Connect("NoSuchServer"));
            // A failed connect must name the server in LastError.
            Assert.Contains("NoSuchServer", other.LastError);
            Assert.False(other.IsConnected());

            // Connecting as "wwsrv" to the folder "WWSrv" must succeed, and Server keeps the name
            // as given.
            Assert.True(_h.Connect("wwsrv"));
            Assert.Equal("", _h.LastError);
            Assert.True(_h.IsConnected());
            Assert.Equal("Connected to server", _h.Status);
            Assert.Equal("wwsrv", _h.Server);
            Assert.Equal(HistorianTypeEnum.Wonderware, _h.HistorianType);

            Assert.True(_h.Disconnect());
            Assert.False(_h.IsConnected());
            Assert.Equal("", _h.Status);
        }

        [Fact]
        public void BrowsesTagsAndReadsTheSnapshot()
        {
            Assert.True(_h.Connect("WWSrv"));
            // SysTimeSec, although listed in tags.csv, is expected to be absent.
            Assert.Equal(new[] { "Flow", "Level" }, _h.GetTagList());

            // Lookups ignore case, but results carry the stored tag name.
            var info = _h.GetTagInfo("flow", "Level");
            Assert.Equal(new[] { "Flow|Plant flow, main line|Float64|WWSrv", "Level|Tank level|Float32|WWSrv" },
                info.Select(i => $"{i.Name}|{i.Description}|{i.DataType}|{i.Server}"));

            var flow = _h.GetInfoItems("Flow");
            Assert.Equal(17, flow.Count);
            Assert.Equal(("gpm", "Plant flow, main line", "Float64"), (flow["Engineering Unit"], flow["Tag Description"], flow["Tag Data Type"]));
            var level = _h.GetInfoItems("level");
            Assert.Equal(("ft", "Float32"), (level["Engineering Unit"], level["Tag Data Type"]));

            string name = "FLOW";
            // TagExists rewrites the ref argument to the stored casing.
            Assert.True(_h.TagExists(ref name));
            Assert.Equal("Flow", name);
            name = "Pressure";
            Assert.False(_h.TagExists(ref name));

            var snap = _h.GetSnapshot("Flow");
            // The snapshot is the last ramp sample, index 191, stamped T0 + 47 h 45 min.
            Assert.Equal((L(T0.AddMinutes(15 * 191)), 191.0, HistorianData.DataQuality.Good), (snap.Date, (double)snap.Value, snap.Quality));
        }

        [Fact]
        public void GetsRawAndSummaryValuesCancelsAndWrites()
        {
            Assert.True(_h.Connect("WWSrv"));

            // Raw: one window per hour; good samples only, stamped 1 ms past their time.
            var raw = _h.GetValues("Flow", L(T0), L(T0.AddHours(1)), Resolution.Hourly, SummaryType.None);
            // The one-hour request returns the eight good samples of the first two hours (indexes
            // 0 to 7), skipping the bad one at 00:10.
            Assert.Equal(TestHistorianStore.Ramp(T0, T0.AddHours(2)), raw.Select(d => (double)d.Value));
            Assert.Equal(L(T0).AddMilliseconds(1), raw[0].Date);
            Assert.All(raw, d => Assert.Equal(HistorianData.DataQuality.Good, d.Quality));

            foreach (var (res, len) in new[] { (Resolution.Hourly, TimeSpan.FromHours(1)), (Resolution.Daily, TimeSpan.FromDays(1)) })
                foreach (SummaryType st in Summaries)
                {
                    // Two intervals over [T0, T0 + 2·len): for hourly, interval 0 holds indexes 0
                    // to 3 (avg 1.5, max 3, min 0, count 4); for daily, interval 1 holds 96 to 191
                    // (avg 143.5).
                    var rows = _h.GetValues("Flow", L(T0), L(T0 + len + len), res, st);
                    Assert.Equal(2, rows.Count);
                    for (int k = 0; k < 2; k++)
                    {
                        double[] v = TestHistorianStore.Ramp(T0.AddTicks(len.Ticks * k), T0.AddTicks(len.Ticks * (k + 1)));
                        double expected = st == SummaryType.Avg ? v.Average() : st == SummaryType.Max ? v.Max() : st == SummaryType.Min ? v.Min() : v.Length;
                        // Compared to six decimal places, which absorbs rounding in the average.
                        Assert.Equal(expected, (double)rows[k].Value, 6);
                        // Daily rows carry the interval start, others the interval end + 1 ms.
                        Assert.Equal(res == Resolution.Daily ? L(T0.AddTicks(len.Ticks * k)) : L(T0.AddTicks(len.Ticks * (k + 1))).AddMilliseconds(1), rows[k].Date);
                    }
                }

            // The hour after the last sample has no good data: left out unless bad quality is asked for.
            Assert.Single(_h.GetValues("Flow", L(T0.AddHours(47)), L(T0.AddHours(49)), Resolution.Hourly, SummaryType.Max));
            // Hour 47 holds indexes 188 to 191, and hour 48 has no samples, so it appears only as
            // a Bad row when bad quality is requested.
            var withBad = _h.GetValues("Flow", L(T0.AddHours(47)), L(T0.AddHours(49)), Resolution.Hourly, SummaryType.Max, true);
            Assert.Equal(2, withBad.Count);
            Assert.Equal(HistorianData.DataQuality.Bad, withBad[1].Quality);

            _h.RequestCancel();
            // The cancel request empties only the next call; the following call returns all eight
            // values again.
            Assert.Empty(_h.GetValues("Flow", L(T0), L(T0.AddHours(1)), Resolution.Hourly, SummaryType.None));
            Assert.Equal(8, _h.GetValues("Flow", L(T0), L(T0.AddHours(1)), Resolution.Hourly, SummaryType.None).Count);

            // Three days after T0 is past the ramp, so the read returns only the two written
            // values.
            DateTime w = L(T0.AddDays(3));
            _h.WriteValues("Flow", new Dictionary<DateTime, object> { { w, 7.5 }, { w.AddMinutes(15), 8.25 } });
            Assert.Equal(new[] { 7.5, 8.25 }, _h.GetValues("Flow", w, w.AddMinutes(15), Resolution.Hourly, SummaryType.None).Select(d => (double)d.Value));
        }

        [Fact]
        public void WritesRightAfterConnect()
        {
            Assert.True(_h.Connect("WWSrv"));
            DateTime w = L(T0.AddDays(3));
            _h.WriteValues("Flow", new Dictionary<DateTime, object> { { w, 7.5 } });
            // Writes with no earlier read, and a read whose start equals its end must still return
            // the sample stamped at that instant.
            Assert.Equal(new[] { 7.5 }, _h.GetValues("Flow", w, w, Resolution.Hourly, SummaryType.None).Select(d => (double)d.Value));
        }
    }
}
