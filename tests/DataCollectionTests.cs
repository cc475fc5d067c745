using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace ZendeLia.Tests
{
    /// <summary>
    /// A lower-case temp root with a Pervasive stand-in root (ALLMAXHISTORIAN, whose tables frmMain
    /// makes, and the Operator10 database PLANT1) and a historian store with server pisrv; the
    /// window on an OSI PI historian (that stand-in passes uncertain values on, the Wonderware one
    /// keeps good ones only) logging in to pisrv without a dialog; frmMain shown with three links:
    /// 0 Flow hourly average, 1 Flow daily average, 2 Mix raw hourly (auto collect from 08:00).
    /// </summary>
    public sealed class CollectionFixture : IDisposable
    {
        public static readonly DateTime D = new DateTime(2024, 1, 1); // local day of the data
        readonly string _root = Path.Combine(Path.GetTempPath(), "dc" + Path.GetRandomFileName().Replace(".", ""));
        static RegistryKey Key() => Registry.CurrentUser.CreateSubKey(string.Format(StaticMembers.regkeyHistorianOptions, HistorianTypeEnum.OSIPI));
        readonly object _oldServer;
        public readonly frmMain Form;

        public CollectionFixture()
        {
            Directory.CreateDirectory(Path.Combine(_root, "psql", "allmaxhistorian"));
            Directory.CreateDirectory(Path.Combine(_root, "psql", "plant1"));
            Directory.CreateDirectory(Path.Combine(_root, "hist", "pisrv"));
            Environment.SetEnvironmentVariable("PSQL_STANDIN_DIR", Path.Combine(_root, "psql"));
            Environment.SetEnvironmentVariable("HISTORIAN_STANDIN_DIR", Path.Combine(_root, "hist"));
            File.WriteAllLines(Path.Combine(_root, "hist", "pisrv", "tags.csv"), new[] { "TagName,Description,DataType,EngineeringUnit", "Flow,,Float64,", "Mix,,Float64," });
            // Flow: a ramp, value = hours since D (+ offset), every 15 minutes over two days.
            WriteFlow(0);
            // Mix: good, uncertain, bad, good but not a number, good.
            WriteTag("Mix", (6, "1", 192), (7, "2", 64), (8, "3", 0), (9, "x", 192), (10, "5", 192));
            Exec("PLANT1", "CREATE TABLE data_wwt_Data (Type SMALLINT, LocName VARCHAR(20), ParName VARCHAR(20), DateTime VARCHAR(12), Value DOUBLE)",
                "CREATE TABLE data_wwt_Note (DateTime VARCHAR(12), UserName VARCHAR(40), Notes VARCHAR(255))",
                "CREATE TABLE DataNotes (FacDir VARCHAR(8), LocName VARCHAR(20), ParName VARCHAR(20), DataDateTime VARCHAR(12), UserName VARCHAR(40), NoteText VARCHAR(255))",
                "CREATE TABLE Options (OptionName VARCHAR(64), Value VARCHAR(255))", "INSERT INTO Options VALUES ('DbVersion', '23')");

            using (RegistryKey key = Key())
            {
                _oldServer = key.GetValue(StaticMembers.regvalLastServer);
                key.SetValue(StaticMembers.regvalLastServer, "pisrv");
            }
            Form = new frmMain();
            // The settings say Wonderware and cannot be changed here: the window gets a PI historian.
            Field("_historian").SetValue(Form, new OSIPIHistorian());
            Form.AutoLogin = true;
            Link("Flow", "Flow", true, Resolution.Hourly, SummaryType.Avg, false);
            Link("Flow", "FlowDay", false, Resolution.Daily, SummaryType.Avg, false);
            Link("Mix", "Level", true, Resolution.Hourly, SummaryType.None, true, "202401010800");
            Form.Show();
            Assert.True(Form.Historian.IsConnected());
        }

        /// <summary>A private field of frmMain.</summary>
        public static FieldInfo Field(string name) => typeof(frmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);

        public string TagFile(string tag) => Path.Combine(_root, "hist", "pisrv", tag + ".csv");

        public void WriteFlow(double offset) => WriteTag("Flow", Enumerable.Range(0, 193).Select(i => (i / 4.0, (i / 4.0 + offset).ToString(CultureInfo.InvariantCulture), 192)).ToArray());

        void WriteTag(string tag, params (double hour, string value, int quality)[] rows) => File.WriteAllLines(TagFile(tag),
            new[] { "UtcTimestamp,Value,OpcQuality" }.Concat(rows.Select(r => $"{D.AddHours(r.hour).ToUniversalTime():yyyy-MM-ddTHH:mm:ss.fffZ},{r.value},{r.quality}")));

        void Link(string tag, string par, bool hourly, Resolution res, SummaryType sum, bool auto, string last = null) => Exec("ALLMAXHISTORIAN",
            "INSERT INTO Links (HistorianType, HistorianServer, HistorianTag, DatabaseServer, DatabaseName, FacDir, FacName, LocName, ParName, FLPIsHourly, Resolution, SummaryType, AutoCollect, LastDataDate) " +
            "VALUES (1, 'pisrv', @tag, 'localhost', 'PLANT1', 'data_wwt', 'Plant', 'Loc', @par, @hourly, @res, @sum, @auto, @last)",
            new SqlParams(new ZendeLiaSqlParam("@tag", tag, DbType.String), new ZendeLiaSqlParam("@par", par, DbType.String), new ZendeLiaSqlParam("@hourly", hourly, DbType.Boolean),
                new ZendeLiaSqlParam("@res", (int)res, DbType.Int32), new ZendeLiaSqlParam("@sum", (int)sum, DbType.Int32), new ZendeLiaSqlParam("@auto", auto, DbType.Boolean), new ZendeLiaSqlParam("@last", last, DbType.String)));

        public static void Exec(string db, string statement, SqlParams p)
        {
            using (var sql = new Sql(DBProviderType.Pervasive, "localhost", db, false))
                Assert.True(sql.Execute(statement, p), statement + ": " + sql.LastError);
        }

        public static void Exec(string db, params string[] statements)
        {
            foreach (string s in statements)
                Exec(db, s, new SqlParams());
        }

        /// <summary>The rows of a query, each as its fields joined by '|'.</summary>
        public static string[] Rows(string db, string query, SqlParams p = null)
        {
            using (var sql = new Sql(DBProviderType.Pervasive, "localhost", db, false))
                return sql.ReadDataTable(query, p ?? new SqlParams()).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
        }

        public void Dispose()
        {
            Form.Close();
            using (RegistryKey key = Key())
                if (_oldServer == null) key.DeleteValue(StaticMembers.regvalLastServer, false); else key.SetValue(StaticMembers.regvalLastServer, _oldServer);
            Environment.SetEnvironmentVariable("PSQL_STANDIN_DIR", null);
            Environment.SetEnvironmentVariable("HISTORIAN_STANDIN_DIR", null);
            Directory.Delete(_root, true);
        }
    }

    // Collect (H8) and Auto Collect (H9): frmMain's buttons starting DataCollectionEngine on the
    // stand-ins, as the program joins them.
    public class DataCollectionTests : IDisposable
    {
        readonly CollectionFixture _fx = new CollectionFixture();
        frmMain F => _fx.Form;
        static readonly string Day = CollectionFixture.D.ToString("yyyyMMdd");

        public void Dispose() => _fx.Dispose();

        T Get<T>(string name) => (T)CollectionFixture.Field(name).GetValue(F);

        // Clicks a tool button and pumps messages until the engine's RunWorkerCompleted ran.
        void Run(string button, Action<DataCollectionEngine> started = null)
        {
            ToolStripButton b = Get<ToolStripButton>(button);
            Assert.True(b.Enabled);
            b.PerformClick();
            DataCollectionEngine engine = Get<DataCollectionEngine>("_engine");
            Assert.NotNull(engine);
            // The engine waits on the window (UpdateProgressText) before its first link, so a
            // handler added here is in time.
            started?.Invoke(engine);
            for (DateTime until = DateTime.Now.AddSeconds(30); Get<DataCollectionEngine>("_engine") != null; Thread.Sleep(5))
            {
                Assert.True(DateTime.Now < until, "collection did not end");
                Application.DoEvents();
            }
        }

        // Selects the rows, clicks Collect and answers the date range dialog with the day D.
        void Collect(params int[] rows) => Collect(null, rows);

        void Collect(Action<DataCollectionEngine> started, params int[] rows)
        {
            var grid = Get<DataGridView>("dgvLinks");
            grid.ClearSelection();
            foreach (int r in rows)
                grid.Rows[r].Selected = true;
            bool answered = false;
            int ticks = 0;
            using (var answer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                answer.Tick += (s, e) =>
                {
                    Calendar cal = Application.OpenForms.OfType<Calendar>().FirstOrDefault(c => c.Visible);
                    if (cal == null) return;
                    if (ticks++ == 0)
                        try
                        {
                            UiTests.Find(cal, "cmbDate").Text = UiTests.Text(CollectionFixture.D);
                            UiTests.Find(cal, "cmbDate2").Text = UiTests.Text(CollectionFixture.D);
                            UiTests.ClickButton(cal, "btnOk");
                            answered = true;
                        }
                        catch { }
                    // Still open 5 s on (the answer failed or was refused): cancel it.
                    else if (ticks > 100) { answered = false; cal.DialogResult = DialogResult.Cancel; cal.Close(); }
                };
                answer.Start();
                Run("tsbtnCollect", started);
            }
            Assert.True(answered);
        }

        static string[] Data(string par) => CollectionFixture.Rows("PLANT1", "SELECT Type, DateTime, Value FROM data_wwt_Data WHERE ParName = @par ORDER BY DateTime", new SqlParams("@par", par, DbType.String));
        static string[] LastDates() => CollectionFixture.Rows("ALLMAXHISTORIAN", "SELECT LastDataDate FROM Links ORDER BY LinkID");

        [Fact]
        public void CollectStoresOneRowPerValueUnderTheEngineKeyAndUpdatesOnTheNextRun()
        {
            foreach (double offset in new[] { 0, 100 })
            {
                _fx.WriteFlow(offset);
                Collect(0, 1);
                // Hourly: interval averages stamped at the interval end, midnight as 2400 of the day.
                Assert.Equal(Enumerable.Range(1, 24).Select(h => $"0|{Day}{h:00}00|{h - 0.5 + offset}"), Data("Flow"));
                // Daily: one value keyed on midnight.
                Assert.Equal(new[] { $"0|{Day}0000|{12 + offset}" }, Data("FlowDay"));
            }
            Assert.Equal("Data collection complete", Get<ToolStripStatusLabel>("tsslStatus").Text);
            // A plain Collect leaves LastDataDate as it was.
            Assert.Equal(new[] { "", "", "202401010800" }, LastDates());
        }

        [Fact]
        public void UncertainValuesFollowTheOptionsNotesTheDbVersionBadValuesAreNotStoredAndTheLogGetsEachValue()
        {
            string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ZendeLia", "Historian", "OSIPI", "Historian.log");
            long length = File.Exists(log) ? new FileInfo(log).Length : 0;
            F.LogAllStoredData = true;
            Collect(2);
            // Only good values; the bad one and the one that is no number are not stored. (A
            // non-numeric value, stored through ToAlphaCode with Type 3, cannot come from the
            // historian stand-ins: their store holds numbers only.)
            Assert.Equal(new[] { $"0|{Day}0600|1", $"0|{Day}1000|5" }, Data("Level"));
            string[] logged;
            using (var r = new StreamReader(log))
            {
                r.BaseStream.Seek(length, SeekOrigin.Begin);
                logged = r.ReadToEnd().Split('\n').Where(l => l.Contains("(DAT)")).Select(l => l.Substring(l.IndexOf("(DAT)") + 6)).ToArray();
            }
            string flp = new FLP("data_wwt", "Loc", "Level").ToString();
            Assert.Equal(new[] { $"pisrv\tMix\tPLANT1\t{flp}\t{Day}0600\t1\tSuccess", $"pisrv\tMix\tPLANT1\t{flp}\t{D(7)}\t2\tBad value (Data Quality = Uncertain)",
                $"pisrv\tMix\tPLANT1\t{flp}\t{D(9)}\tNaN\tBad value (Data Quality = Good)", $"pisrv\tMix\tPLANT1\t{flp}\t{Day}1000\t5\tSuccess" }, logged);

            F.StoreUncertainValues = true;
            F.UncertainNoteText = "uncertain";
            Collect(2);
            Assert.Equal(new[] { $"0|{Day}0600|1", $"0|{Day}0700|2", $"0|{Day}1000|5" }, Data("Level"));
            Assert.Empty(CollectionFixture.Rows("PLANT1", "SELECT * FROM DataNotes"));

            F.StoreNoteForUncertainValues = true;
            Collect(2);
            string user = frmMain.WindowsUser;
            Assert.Equal(new[] { $"data_wwt|Loc|Level|{Day}0700|{user}|uncertain" }, CollectionFixture.Rows("PLANT1", "SELECT * FROM DataNotes"));
            Assert.Empty(CollectionFixture.Rows("PLANT1", "SELECT * FROM data_wwt_Note"));

            CollectionFixture.Exec("PLANT1", "UPDATE Options SET Value = '22' WHERE OptionName = 'DbVersion'");
            Collect(2);
            Assert.Equal(new[] { $"{Day}0700|{user}|uncertain" }, CollectionFixture.Rows("PLANT1", "SELECT * FROM data_wwt_Note"));
        }

        static string D(int hour) => CollectionFixture.D.AddHours(hour).ToString(StaticMembers.dateTimeFormat);

        [Fact]
        public void AutoCollectTakesTheAutoLinksFromTheirLastDataDateAndUpdatesIt()
        {
            Run("tsbtnAutoCollect");
            Assert.Contains($"0|{Day}1000|5", Data("Level"));
            Assert.DoesNotContain(Data("Level"), r => r.Contains($"{Day}0600"));
            Assert.Empty(Data("Flow"));
            Assert.Equal(new[] { "", "", $"{Day}1000" }, LastDates());
        }

        [Fact]
        public void AFailedHistorianReadIsReportedAndTheNextLinksAreStillCollected()
        {
            // A sample the historian cannot read makes the read of Flow fail.
            File.AppendAllLines(_fx.TagFile("Flow"), new[] { "not a time,1,192" });
            Collect(0, 2);
            Assert.Empty(Data("Flow"));
            Assert.Equal(2, Data("Level").Length);
            Assert.StartsWith("Data collection error: ", Get<ToolStripStatusLabel>("tsslStatus").Text);
        }

        [Fact]
        public void CancelStopsTheRunBeforeTheNextLinkAndTheNextRunCollectsAgain()
        {
            // Cancel as the first link's progress step reaches the window.
            Collect(e => e.StepProgress += (s, a) => F.Invoke(new Action(() => Get<ToolStripButton>("tsbtnCancel").PerformClick())), 0, 2);
            Assert.Equal("Data collection cancelled", Get<ToolStripStatusLabel>("tsslStatus").Text);
            Assert.Equal(24, Data("Flow").Length);
            Assert.Empty(Data("Level"));
            Collect(2);
            Assert.Equal(2, Data("Level").Length);
        }
    }
}
