/*
 * Drives OSIPIHistorian against a historian store that xUnit builds fresh for each test and
 * disposes afterwards, serving server PISrv and five points. The historian takes and returns local
 * times, while T0 and the store's Ramp helper work in UTC, so every expected date passes through
 * L. Flow holds a linear ramp sampled every 15 minutes. Raw, interpolated and summary results can
 * therefore be checked against numbers computed from the same ramp.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZendeLia.Tests
{
    public class OSIPIHistorianTests : IDisposable
    {
        static readonly DateTime T0 = TestHistorianStore.T0;
        static DateTime L(DateTime utc) => utc.ToLocalTime();
        /// <summary>
        /// Each summary is run at both hourly and daily resolution in the nested loop below. Count
        /// is checked against the number of recorded samples rather than against a ramp value.
        /// </summary>
        static readonly SummaryType[] Summaries = { SummaryType.Avg, SummaryType.Max, SummaryType.Min, SummaryType.Count };

        /// <summary>
        /// Each string gives name, description, point type and unit, and the order fixes the IDs
        /// that GetInfoItems reports (Flow 1, Level 2). GetTagList returns only the Float64 and
        /// Float32 points, so the Digital, Blob and Null ones stay out of browsing.
        /// </summary>
        readonly TestHistorianStore _store = new TestHistorianStore("PISrv",
            "Flow,Plant flow,Float64,gpm", "Level,Tank level,Float32,ft", "Mode,Pump mode,Digital,", "Pic,Picture,Blob,", "Spare,Unused,Null,");
        readonly OSIPIHistorian _h = new OSIPIHistorian();

        public void Dispose() => _store.Dispose();

        [Fact]
        public void ConnectsToAKnownServerOnlyAndDisconnects()
        {
            // The unknown server shows a message box (the program's own); close it when it opens.
            var other = new OSIPIHistorian();
            // The message box runs its own modal loop, which still dispatches WinForms timer
            // ticks. Closing every open form each 100 ms therefore lets Connect return instead of
            // blocking the test.
            using (var closer = new Timer { Interval = 100 })
            {
                closer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Close(); };
                closer.Start();
                Assert.False(other.Connect("NoSuchServer"));
            }
            Assert.NotEmpty(other.LastError);
            Assert.False(other.IsConnected());

            // The server name matches regardless of case, while Server reports the store's own
            // spelling.
            Assert.True(_h.Connect("pisrv"));
            Assert.True(_h.IsConnected());
            Assert.Equal("Connected", _h.Status);
            Assert.Equal("PISrv", _h.Server);
            Assert.Equal(HistorianTypeEnum.OSIPI, _h.HistorianType);

            Assert.True(_h.Disconnect());
            Assert.False(_h.IsConnected());
            Assert.Equal("Not Connected", _h.Status);
        }

        [Fact]
        public void BrowsesPointsAndReadsTheSnapshot()
        {
            Assert.True(_h.Connect("PISrv"));
            Assert.Equal(new[] { "Flow", "Level" }, _h.GetTagList());

            // Point names also match regardless of case and come back in their stored spelling.
            var info = _h.GetTagInfo("flow", "Level");
            Assert.Equal(new[] { "Flow|Float64|PISrv", "Level|Float32|PISrv" }, info.Select(i => $"{i.Name}|{i.DataType}|{i.Server}"));

            var flow = _h.GetInfoItems("Flow");
            Assert.Equal(7, flow.Count);
            Assert.Equal(("Float64", "PISrv", "1"), (flow["Point Type"], flow["Server"], flow["ID"]));
            Assert.Equal(("Float32", "2"), (_h.GetInfoItems("level")["Point Type"], _h.GetInfoItems("level")["ID"]));

            string name = "Flow";
            Assert.True(_h.TagExists(ref name));
            name = "Pressure";
            Assert.False(_h.TagExists(ref name));

            var snap = _h.GetSnapshot("Flow");
            // The snapshot is the last sample, index 191, at 191 × 15 = 2865 minutes after T0,
            // carrying value 191.
            Assert.Equal((L(T0.AddMinutes(15 * 191)), 191.0), (snap.Date, (double)snap.Value));
        }

        [Fact]
        public void GetsRawAndSummaryValuesCancelsAndWrites()
        {
            Assert.True(_h.Connect("PISrv"));

            // Raw: recorded values without the bad one, plus values interpolated at both bounds.
            var raw = _h.GetValues("Flow", L(T0.AddMinutes(5)), L(T0.AddMinutes(50)), Resolution.Hourly, SummaryType.None, true);
            // From 5 to 50 minutes this gives 5/15 ≈ 0.333 interpolated at the start, the samples
            // at 15, 30 and 45 minutes, then 50/15 ≈ 3.333 at the end. The comparer allows 1e-6
            // for the divisions.
            Assert.Equal(new[] { 5 / 15.0, 1, 2, 3, 50 / 15.0 }, raw.Select(d => (double)d.Value), new RoundedComparer());
            Assert.Equal(L(T0.AddMinutes(15)), raw[1].Date);

            // Time-weighted over the ramp (value = minutes / 15): the average of each interval is the
            // mean of its first and last point, the bounds taking the samples on them.
            foreach (var (res, len) in new[] { (Resolution.Hourly, TimeSpan.FromHours(1)), (Resolution.Daily, TimeSpan.FromDays(1)) })
                foreach (SummaryType st in Summaries)
                {
                    var rows = _h.GetValues("Flow", L(T0), L(T0.AddTicks(2 * len.Ticks)), res, st);
                    Assert.Equal(2, rows.Count);
                    for (int k = 0; k < 2; k++)
                    {
                        DateTime a = T0.AddTicks(k * len.Ticks), b = a + len;
                        double[] p = TestHistorianStore.Ramp(a, b, true);
                        // For the first hourly interval the bounded ramp runs from 0 to 4, giving
                        // Avg 2, Max 4 and Min 0. The first daily interval runs from 0 to 96 (1440
                        // minutes / 15), so its Avg is 48.
                        double expected = st == SummaryType.Avg ? (p.First() + p.Last()) / 2 : st == SummaryType.Max ? p.Max() : st == SummaryType.Min ? p.Min()
                            : TestHistorianStore.Ramp(a, b).Length;
                        Assert.Equal(expected, (double)rows[k].Value, 6);
                        // Daily values carry the interval start, others the interval end.
                        Assert.Equal(L(res == Resolution.Daily ? a : b), rows[k].Date);
                    }
                }

            // An hour past the data has no good value: left out unless bad quality is asked for.
            Assert.Empty(_h.GetValues("Flow", L(T0.AddHours(48)), L(T0.AddHours(49)), Resolution.Hourly, SummaryType.Max));
            // With the bad-quality flag set, the same empty hour yields exactly one row, marked
            // Bad and with a null value.
            var bad = _h.GetValues("Flow", L(T0.AddHours(48)), L(T0.AddHours(49)), Resolution.Hourly, SummaryType.Max, true).Single();
            Assert.Equal(HistorianData.DataQuality.Bad, bad.Quality);
            Assert.Null(bad.Value);

            _h.RequestCancel();
            // A cancel request empties only the next read. The following call over the same hour
            // returns all five samples (0, 15, 30, 45 and 60 minutes), so the request is cleared
            // once honoured.
            Assert.Empty(_h.GetValues("Flow", L(T0), L(T0.AddHours(1)), Resolution.Hourly, SummaryType.None));
            Assert.Equal(5, _h.GetValues("Flow", L(T0), L(T0.AddHours(1)), Resolution.Hourly, SummaryType.None).Count);

            DateTime w = L(T0.AddDays(3));
            _h.WriteValues("Flow", new Dictionary<DateTime, object> { { w, 7.5 }, { w.AddMinutes(15), 8.25 } });
            // The read bounds sit exactly on the two written samples, so nothing is interpolated
            // and both values come back unchanged.
            Assert.Equal(new[] { 7.5, 8.25 }, _h.GetValues("Flow", w, w.AddMinutes(15), Resolution.Hourly, SummaryType.None).Select(d => (double)d.Value));
        }

        [Fact]
        public void AWriteTheServerRejectsIsReportedAndLogged()
        {
            string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ZendeLia", "Historian", "OSIPI", "Historian.log");
            // The log may already hold lines from earlier runs. Remembering its length lets the
            // reader below see only what this write appended.
            long length = File.Exists(log) ? new FileInfo(log).Length : 0;
            Assert.True(_h.Connect("PISrv"));

            // Text is no value for a Float64 point: the server refuses the update.
            _h.WriteValues("Flow", new Dictionary<DateTime, object> { { L(T0.AddDays(3)), "high" } });
            Assert.NotEmpty(_h.LastError);
            using (var r = new StreamReader(log))
            {
                r.BaseStream.Seek(length, SeekOrigin.Begin);
                Assert.Contains(r.ReadToEnd().Split('\n'), l => l.Contains("(ERR) Error in WriteValues()"));
            }
        }

        class RoundedComparer : IEqualityComparer<double>
        {
            public bool Equals(double x, double y) => Math.Abs(x - y) < 1e-6;
            /// <summary>
            /// One hash for every value keeps values within the 1e-6 tolerance in the same bucket,
            /// leaving the match to Equals alone.
            /// </summary>
            public int GetHashCode(double d) => 0;
        }
    }
}
