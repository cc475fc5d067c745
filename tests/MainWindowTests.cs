/*
 * UI tests that drive the main window and its link setup, options, picklist, database and calendar
 * dialogs as a user would, through reflection and Windows Forms timers. MainWindowSetup builds a
 * database folder named by PSQL_STANDIN_DIR, a historian tag store for localhost and the historian
 * options registry value, and its Dispose undoes all three. Its static Main opens and closes a
 * main window around a test body, Drive answers a modal dialog while the call that opened it is
 * still blocked, and Priv reaches non-public fields and methods. Each test makes its own setup
 * inside a using block; the environment variable and the registry value are shared by the whole
 * process and user, so Dispose must restore them.
 */
using Microsoft.Win32;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Xunit;
using ZendeLia.Properties;

namespace ZendeLia.Tests
{
    /// <summary>
    /// The main window tests' data: a lower-case Pervasive stand-in root with ALLMAXHISTORIAN (its
    /// tables made from the program's own schema text and AutoLogin stored on, unless tables is
    /// false) and the Operator10 database PLANT (its licence database holds no valid key), a
    /// historian store for server localhost (tags Flow and Level) and localhost as the registry's
    /// last server. Dispose puts the environment and the registry back.
    /// </summary>
    public sealed class MainWindowSetup : IDisposable
    {
        /// <summary>
        /// Database holding the Links and Options tables; Link and Links open it on localhost.
        /// </summary>
        public const string Db = "ALLMAXHISTORIAN";
        /// <summary>
        /// Matches the LP row made in PLANT and is what tests put where the F:L:P picklist would.
        /// </summary>
        public static readonly FLP Flow = new FLP { FacDir = "data_wwt", FacName = "Treatment Plant", LocName = "Influent", ParName = "Flow", IsHourly = true };
        /// <summary>
        /// Unique folder under the temp path; the random name's dot is removed.
        /// </summary>
        readonly string _root = Path.Combine(Path.GetTempPath(), "main" + Path.GetRandomFileName().Replace(".", ""));
        /// <summary>
        /// Tag store for server localhost with tags Flow and Level, each given as name,
        /// description, data type and unit; Dispose releases it.
        /// </summary>
        readonly TestHistorianStore _store = new TestHistorianStore("localhost", "Flow,Plant flow,Float64,gpm", "Level,Tank level,Float32,ft");
        /// <summary>
        /// Options key of HistorianTypeEnum.Wonderware, the type whose links the window lists.
        /// </summary>
        readonly string _key = string.Format(StaticMembers.regkeyHistorianOptions, HistorianTypeEnum.Wonderware);
        /// <summary>
        /// The LastServer value found before setup, or null when there was none, so Dispose can
        /// restore or delete it.
        /// </summary>
        readonly object _lastServer;

        /// <summary>
        /// With tables false, ALLMAXHISTORIAN is left with no tables so the start-up test can see
        /// the window make them.
        /// </summary>
        public MainWindowSetup(bool tables = true)
        {
            // Set before any Make, because Make reads it to place each database folder.
            Environment.SetEnvironmentVariable("PSQL_STANDIN_DIR", _root);
            // The folder is always made; the tables come from the program's own schema resources.
            Make(Db, tables ? new[] { Resources.CreateLinkTablePVSW, Resources.CreateOptionsTablePVSW } : new string[0]);
            // Stored only with tables, so those tests start logged in.
            if (tables)
                Sql.SetOption("localhost", Db, "AutoLogin", true);
            // PLANT holds one facility, one hourly LP row, the data and note tables and an Options
            // table with DbVersion 23 and LicenseNum.
            Make("PLANT", "CREATE TABLE Facility (Directory VARCHAR(8), FacName VARCHAR(40))",
                "INSERT INTO Facility VALUES ('data_wwt', 'Treatment Plant')",
                "CREATE TABLE LP (FacDir VARCHAR(8), LocName VARCHAR(20), ParName VARCHAR(20), ParDecimal INTEGER, Hourly BIT, LowerLimit DOUBLE, UpperLimit DOUBLE, Protected BIT)",
                "INSERT INTO LP VALUES ('data_wwt', 'Influent', 'Flow', 1, 1, 0, 1000, 0)",
                "CREATE TABLE data_wwt_Data (Type SMALLINT, LocName VARCHAR(20), ParName VARCHAR(20), DateTime VARCHAR(12), Value DOUBLE)",
                "CREATE TABLE data_wwt_Note (DateTime VARCHAR(12), UserName VARCHAR(40), Notes VARCHAR(255))",
                "CREATE TABLE DataNotes (FacDir VARCHAR(8), LocName VARCHAR(20), ParName VARCHAR(20), DataDateTime VARCHAR(12), UserName VARCHAR(40), NoteText VARCHAR(255))",
                "CREATE TABLE Options (OptionName VARCHAR(64), Value VARCHAR(255))",
                "INSERT INTO Options VALUES ('DbVersion', '23'), ('LicenseNum', '100001_WWT')");
            // A License table whose single key the add-link test expects to leave the F:L:P button
            // disabled.
            Make("WWT100001", "CREATE TABLE License (KeyCode VARCHAR(64))", "INSERT INTO License VALUES ('NO-VALID-KEY')");
            // Read before LastServer below overwrites it.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(_key))
                _lastServer = key.GetValue(StaticMembers.regvalLastServer);
            LastServer("localhost");
        }

        static void Make(string db, params string[] statements)
        {
            // Each database is a lower-cased folder under PSQL_STANDIN_DIR.
            Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("PSQL_STANDIN_DIR"), db.ToLower()));
            // Every statement must succeed; a failure reports the statement and LastError.
            using (var sql = new Sql(DBProviderType.Pervasive, "localhost", db, false))
                foreach (string s in statements)
                    Assert.True(sql.Execute(s), s + ": " + sql.LastError);
        }

        public void LastServer(string server)
        {
            // CreateSubKey opens the key or makes it when absent.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(_key))
                key.SetValue(StaticMembers.regvalLastServer, server);
        }

        /// <summary>A stored link of the given type from tag to PLANT's Flow F:L:P (hourly, no summary).</summary>
        public static void Link(HistorianTypeEnum type, string tag, string loc = "Influent")
        {
            var p = new SqlParams("@type", (int)type, DbType.Int32);
            p.Add("@tag", tag, DbType.String);
            p.Add("@loc", loc, DbType.String);
            // Server and database are fixed to localhost and PLANT; FLPIsHourly 1, Resolution 60,
            // SummaryType 0 and AutoCollect 0.
            using (var sql = new Sql(DBProviderType.Pervasive, "localhost", Db, false))
                Assert.True(sql.Execute("INSERT INTO Links (HistorianType, HistorianServer, HistorianTag, DatabaseServer, DatabaseName, FacDir, FacName, LocName, ParName, FLPIsHourly, Resolution, SummaryType, AutoCollect) " +
                    "VALUES (@type, 'localhost', @tag, 'localhost', 'PLANT', 'data_wwt', 'Treatment Plant', @loc, 'Flow', 1, 60, 0, 0)", p), "" + sql.LastError);
        }

        public static DataTable Links()
        {
            // Ordered by LinkID so row 0 is the first link stored.
            using (var sql = new Sql(DBProviderType.Pervasive, "localhost", Db, false))
                return sql.ReadDataTable("SELECT * FROM Links ORDER BY LinkID");
        }

        /// <summary>A main window as Program.Main makes it, shown, used, then closed as the user closes it.</summary>
        public static void Main(Action<frmMain> use)
        {
            using (var main = new frmMain())
            {
                main.Show();
                // Lets the shown window handle its pending messages before the test body uses it.
                Application.DoEvents();
                // Close runs even when the body throws, so no window stays open into the next
                // test.
                try { use(main); }
                finally { main.Close(); }
            }
        }

        /// <summary>A member reached by reflection: a field (set when a value is given) or a method (called).</summary>
        public static object Priv(object o, string name, params object[] args)
        {
            // DeclaredOnly with a walk up the base types, because a type's private members are not
            // returned when searching from a derived type.
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, all);
                // With a value given the field is set and its new value returned; a field is
                // looked for before a method at each level.
                if (f != null && args.Length > 0)
                    f.SetValue(o, args[0]);
                if (f != null)
                    return f.GetValue(o);
                // A method is matched on name and parameter count only, and the first such is
                // invoked.
                MethodInfo m = t.GetMethods(all).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                if (m != null)
                    return m.Invoke(o, args);
            }
            // Nothing of that name was found on the type or any base.
            throw new MissingMemberException(o.GetType().Name, name);
        }

        /// <summary>
        /// Runs open, which shows a modal dialog of type T and returns once it is closed, and drives
        /// that dialog once it is on screen (from a timer the dialog's message loop runs); a dialog
        /// still open after 10 s is closed, so no test hangs.
        /// </summary>
        public static void Drive<T>(Action open, Action<T> drive) where T : Form
        {
            // An exception in drive is kept here and thrown after open returns, since it happens
            // inside the dialog's message loop.
            Exception error = null;
            bool seen = false;
            // Forms already open are never driven; this keeps Drive<Form> from taking the main
            // window or an outer dialog.
            var before = Application.OpenForms.Cast<Form>().ToList();
            // A Windows Forms timer ticks on the UI thread, also inside ShowDialog's loop.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && !before.Contains(f));
                if (form == null)
                    return;
                // Stopped first so a later tick cannot drive the same form again while drive runs
                // and pumps messages, such as for a nested dialog.
                timer.Stop();
                seen = true;
                // Closes a form still open after 10 seconds; it is disposed when the form closes
                // so it never fires later.
                var watchdog = new Timer { Interval = 10000 };
                watchdog.Tick += (s2, e2) => { watchdog.Dispose(); form.Close(); };
                form.FormClosed += (s2, e2) => watchdog.Dispose();
                watchdog.Start();
                // On failure the form is closed so open can return.
                try { drive(form); }
                catch (Exception ex) { error = ex; form.Close(); }
            };
            timer.Start();
            // Blocks until the dialog is closed; the timer is disposed either way.
            try { open(); }
            finally { timer.Dispose(); }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
            // No new visible T appeared while open ran.
            Assert.True(seen, typeof(T).Name + " was not shown");
        }

        public void Dispose()
        {
            // Deleted when there was no value before, restored otherwise.
            if (_lastServer == null)
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(_key))
                    key.DeleteValue(StaticMembers.regvalLastServer, false);
            else
                LastServer((string)_lastServer);
            _store.Dispose();
            Environment.SetEnvironmentVariable("PSQL_STANDIN_DIR", null);
            // Environment variable cleared before the folder and its databases are deleted.
            Directory.Delete(_root, true);
        }
    }

    // The main window and the dialogs as the program joins them (jobs H1-H7, H10), under Xvfb.
    public class MainWindowTests
    {
        static object Priv(object o, string name, params object[] args) => MainWindowSetup.Priv(o, name, args);
        static void Drive<T>(Action open, Action<T> drive) where T : Form => MainWindowSetup.Drive(open, drive);
        static T Find<T>(Form f, string name) where T : Control => (T)UiTests.Find(f, name);
        static ToolStripItem Item(Form f, string name) => UiTests.Button(f, name);
        /// <summary>
        /// A user cannot click a disabled item, so enabled is asserted first.
        /// </summary>
        static void Click(Form f, string name) { Assert.True(Item(f, name).Enabled, name); Item(f, name).PerformClick(); }
        /// <summary>
        /// Tags in the grid's displayed row order.
        /// </summary>
        static string[] Tags(frmMain main) => Find<DataGridView>(main, "dgvLinks").Rows.Cast<DataGridViewRow>().Select(r => r.Cells["HistorianTag"].Value.ToString()).ToArray();

        // The user picks an item of a combo box.
        static void Pick(Form f, string combo, string item)
        {
            var c = Find<ComboBox>(f, combo);
            // FindStringExact gives -1 when the item is missing, which the assertion below
            // catches.
            c.SelectedIndex = c.FindStringExact(item);
            Assert.True(c.SelectedIndex >= 0, item);
            // Setting SelectedIndex in code does not raise SelectionChangeCommitted, so the
            // handler is raised by reflection as a user's pick would.
            Priv(c, "OnSelectionChangeCommitted", EventArgs.Empty);
        }

        // The user picks a date with the calendar button of a date box.
        static void PickDate(Form f, string box, DateTime date)
        {
            var b = Find<ZendeLiaTextBox>(f, box);
            // A left click five pixels inside the box's right edge opens the Calendar; it gets the
            // date in dateFormat and OK.
            Drive<Calendar>(() => Priv(b, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, b.Width - 5, 5, 0)),
                c => { UiTests.Find(c, "cmbDate").Text = date.ToString(StaticMembers.dateFormat); UiTests.ClickButton(c, "btnOk"); });
        }

        [Fact]
        public void StartCreatesTheMissingTablesAndLoadsTheStoredOptions()
        {
            using (new MainWindowSetup(tables: false))
            {
                MainWindowSetup.Main(main =>
                {
                    // The window made both tables at start.
                    using (var sql = new Sql(DBProviderType.Pervasive, "localhost", MainWindowSetup.Db, false))
                        Assert.True(sql.TableExists("Links") && sql.TableExists("Options"));
                    Assert.Empty(Tags(main));
                    // Nothing stored: the lockout takes the options dialog's default, no login.
                    Assert.Equal((10, false, false), (main.LockoutMinutes, main.AutoLogin, main.Historian.IsConnected()));
                });
                // Options stored between the two windows; the second must load them.
                foreach (string name in new[] { "StoreUncertainValues", "StoreNoteForUncertainValues", "LogAllStoredData", "AutoMinimize" })
                    Sql.SetOption("localhost", MainWindowSetup.Db, name, true);
                Sql.SetOption("localhost", MainWindowSetup.Db, "LockoutMinutes", 25);
                Sql.SetOption("localhost", MainWindowSetup.Db, "UncertainNoteText", "uncertain");
                // AutoLogin is false here since only the setup without tables ran, and it never
                // stored it.
                MainWindowSetup.Main(main => Assert.Equal((25, true, true, "uncertain", true, false, true),
                    (main.LockoutMinutes, main.StoreUncertainValues, main.StoreNoteForUncertainValues, main.UncertainNoteText, main.LogAllStoredData, main.AutoLogin, main.AutoMinimize)));
            }
        }

        [Fact]
        public void LoginLogoutAndLockout()
        {
            using (var setup = new MainWindowSetup())
                MainWindowSetup.Main(main =>
                {
                    // AutoLogin: logged in at start to the registry's last server.
                    Assert.True(main.Historian.IsConnected());
                    // The login button reads Logout while connected, and the same button logs out.
                    Assert.Equal(("localhost", "Connected to server", "Logout"), (main.Historian.Server, Item(main, "tsslStatus").Text, Item(main, "tsbtnLogin").Text));
                    Click(main, "tsbtnLogin");
                    Assert.False(main.Historian.IsConnected());
                    Assert.Equal("Login", Item(main, "tsbtnLogin").Text);

                    // A server with no store: the login fails and the window shows the error.
                    setup.LastServer("nostore");
                    // The server is read from the registry at click time, so the changed value is
                    // used.
                    Click(main, "tsbtnLogin");
                    Assert.False(main.Historian.IsConnected());
                    // The status text names the server that failed.
                    Assert.Contains("nostore", Item(main, "tsslStatus").Text);

                    // Lockout (AutoLogin off): not before the idle time, then logged out.
                    setup.LastServer("localhost");
                    Click(main, "tsbtnLogin");
                    // Lockout applies only with AutoLogin off.
                    main.AutoLogin = false;
                    // A tick just after input leaves the connection open.
                    Priv(main, "tmrLockout_Tick", null, EventArgs.Empty);
                    Assert.True(main.Historian.IsConnected());
                    // With the default 10 minutes this puts the last input 600000 ms back, so by
                    // the tick at least the full idle time has passed.
                    Priv(main, "_lastInput", Environment.TickCount - main.LockoutMinutes * 60000);
                    Priv(main, "tmrLockout_Tick", null, EventArgs.Empty);
                    Assert.False(main.Historian.IsConnected());
                    Assert.Equal("Login", Item(main, "tsbtnLogin").Text);
                });
        }

        [Fact]
        public void ListHoldsOnlyTheCurrentHistorianTypesLinks()
        {
            using (new MainWindowSetup())
            {
                // Two Wonderware links and one OSIPI link; only the Wonderware tags appear, in
                // LinkID order.
                MainWindowSetup.Link(HistorianTypeEnum.Wonderware, "Flow");
                MainWindowSetup.Link(HistorianTypeEnum.OSIPI, "PiFlow", "Basin");
                MainWindowSetup.Link(HistorianTypeEnum.Wonderware, "Level", "Basin");
                MainWindowSetup.Main(main => Assert.Equal(new[] { "Flow", "Level" }, Tags(main)));
            }
        }

        [Fact]
        public void AddLinkAsTheUserDrivesItAndRefuseASecondLinkToTheSameFLP()
        {
            using (new MainWindowSetup())
                MainWindowSetup.Main(main =>
                {
                    // Drive calls nest: each opens its own dialog and has its own timer, and the
                    // outer timer is already stopped.
                    Drive<frmLinkSetup>(() => Click(main, "tsbtnAdd"), f =>
                    {
                        Drive<frmPicklist>(() => Find<Button>(f, "btnHistorianTag").PerformClick(), p =>
                        {
                            // The row whose Tag Name cell is Level.
                            int r = p.flexGrid.Rows.Cast<C1.Win.C1FlexGrid.Row>().First(x => "Level".Equals(x["Tag Name"])).Index;
                            // The whole row is selected before OK.
                            p.flexGrid.Select(r, 0, r, p.flexGrid.Cols.Count - 1, true);
                            UiTests.ClickButton(p, "btnOk");
                        });
                        Assert.Equal("Level", Find<TextBox>(f, "txtHistorianTag").Text);

                        // A server that does not resolve cannot be pinged; then the user picks this machine.
                        var server = Find<ComboBox>(f, "cmbZendeLiaServer");
                        // The dialog's ErrorProvider is private and read by reflection.
                        var errors = (ErrorProvider)Priv(f, "errorProvider");
                        server.Text = "nosuchhost.invalid";
                        // Validated is raised by hand since no focus change happens in the test.
                        Priv(server, "OnValidated", EventArgs.Empty);
                        Assert.Equal("Cannot ping the server", errors.GetError(server));
                        Pick(f, "cmbZendeLiaServer", "localhost");

                        // The database through its picker; without a licence the F:L:P button stays off.
                        Drive<frmDBSelect>(() => Pick(f, "cmbZendeLiaDatabase", "<browse...>"), d =>
                        {
                            // Of the three databases in the folder, only PLANT is offered.
                            Assert.Equal(new[] { "PLANT" }, d.DatabaseList.Select(i => i.Name));
                            Find<ListBox>(d, "lstDatabases").SelectedItem = "PLANT";
                            Find<Button>(d, "btnOk").PerformClick();
                        });
                        Assert.Equal("PLANT", Find<ComboBox>(f, "cmbZendeLiaDatabase").Text);
                        Assert.False(Find<Button>(f, "btnZendeLiaFLP").Enabled);
                        // The test expects this licence data to disable the F:L:P button and
                        // report this error on the database box.
                        Assert.Equal("Unknown license database", errors.GetError(Find<ComboBox>(f, "cmbZendeLiaDatabase")));

                        // The F:L:P as the F:L:P picklist sets it, then resolution and summary.
                        Action setFLP = () =>
                        {
                            // Tag carries the FLP object and Text its string, both set as the
                            // picklist would.
                            Find<TextBox>(f, "txtZendeLiaFLP").Tag = MainWindowSetup.Flow;
                            Find<TextBox>(f, "txtZendeLiaFLP").Text = MainWindowSetup.Flow.ToString();
                            Pick(f, "cmbResolution", "Hourly");
                            Pick(f, "cmbSummaryType", "Average");
                        };
                        setFLP();
                        Click(f, "btnSave");
                        // Save is disabled again once the link is stored.
                        Assert.False(Item(f, "btnSave").Enabled);
                        DataRow row = MainWindowSetup.Links().Rows.Cast<DataRow>().Single();
                        // Hourly is stored as 60 and Average as 1.
                        Assert.Equal(((int)HistorianTypeEnum.Wonderware, "localhost", "Level", "localhost", "PLANT", "data_wwt", "Treatment Plant", "Influent", "Flow", true, 60, 1, true),
                            ((int)row["HistorianType"], row["HistorianServer"], row["HistorianTag"], row["DatabaseServer"], row["DatabaseName"], row["FacDir"], row["FacName"], row["LocName"], row["ParName"], (bool)row["FLPIsHourly"], (int)row["Resolution"], (int)row["SummaryType"], (bool)row["AutoCollect"]));

                        // The same F:L:P again is refused with a message, and nothing is stored.
                        setFLP();
                        string caption = null;
                        // Drive<Form> takes the first new visible form, the message box; its
                        // caption is kept and it is closed.
                        Drive<Form>(() => Click(f, "btnSave"), m => { caption = m.Text; m.Close(); });
                        Assert.Equal("Cannot Save Link", caption);
                        // The refused save added no row.
                        Assert.Single(MainWindowSetup.Links().Rows);
                        // Closing the setup dialog lets the outer Drive's open return.
                        f.Close();
                    });
                    // The list is refreshed with the new link.
                    Assert.Equal(new[] { "Level" }, Tags(main));
                });
        }

        // Opens the first listed link for edit as the user does.
        static void Edit(frmMain main, Action<frmLinkSetup> drive)
        {
            var grid = Find<DataGridView>(main, "dgvLinks");
            // The current cell decides which link Edit opens.
            grid.CurrentCell = grid.Rows[0].Cells["HistorianTag"];
            Drive(() => Click(main, "tsbtnEdit"), drive);
        }

        [Fact]
        public void EditLoadsAStoredLinkAndSavesAChange()
        {
            using (new MainWindowSetup())
            {
                MainWindowSetup.Link(HistorianTypeEnum.Wonderware, "Flow");
                MainWindowSetup.Main(main =>
                {
                    DialogResult result = DialogResult.None;
                    Edit(main, f =>
                    {
                        // The result is read when the dialog closes, for the assertion after Edit
                        // returns.
                        f.FormClosed += (s, e) => result = f.DialogResult;
                        // The stored SummaryType 0 shows as index 0 and AutoCollect as unchecked.
                        Assert.Equal(("Flow", "localhost", "PLANT", MainWindowSetup.Flow.ToString(), "Hourly", 0, false),
                            (Find<TextBox>(f, "txtHistorianTag").Text, Find<ComboBox>(f, "cmbZendeLiaServer").Text, Find<ComboBox>(f, "cmbZendeLiaDatabase").Text,
                             Find<TextBox>(f, "txtZendeLiaFLP").Text, Find<ComboBox>(f, "cmbResolution").Text, Find<ComboBox>(f, "cmbSummaryType").SelectedIndex, Find<CheckBox>(f, "chkbxAutoCollect").Checked));
                        Pick(f, "cmbSummaryType", "Maximum");
                        Find<CheckBox>(f, "chkbxAutoCollect").Checked = true;
                        Click(f, "btnSave");
                    });
                    // The saved edit reaches the caller as OK.
                    Assert.Equal(DialogResult.OK, result);
                    DataRow row = MainWindowSetup.Links().Rows.Cast<DataRow>().Single();
                    Assert.Equal(("Flow", "Influent", (int)SummaryType.Max, true), (row["HistorianTag"], row["LocName"], (int)row["SummaryType"], (bool)row["AutoCollect"]));
                    // The grid cell holds the summary type as an int.
                    Assert.Equal((int)SummaryType.Max, Find<DataGridView>(main, "dgvLinks").Rows[0].Cells["SummaryType"].Value);
                });
            }
        }

        [Fact]
        public void TestListsTheTagsValuesForADateRange()
        {
            using (new MainWindowSetup())
            {
                MainWindowSetup.Link(HistorianTypeEnum.Wonderware, "Flow");
                // A local midnight; Ramp is given its bounds in UTC.
                DateTime day = new DateTime(2024, 1, 1);
                MainWindowSetup.Main(main => Edit(main, f =>
                {
                    var list = Find<ListView>(f, "listView");
                    var end = Find<ZendeLiaTextBox>(f, "atbEndDate");
                    PickDate(f, "atbStartDate", day);
                    PickDate(f, "atbEndDate", day);
                    Click(f, "btnTest");
                    // The stored link is hourly with no summary: raw good values, one window per
                    // hour from the start through the hour that begins the day after the end.
                    Assert.Equal(TestHistorianStore.Ramp(day.ToUniversalTime(), day.AddDays(1).AddHours(1).ToUniversalTime()).Select(v => v.ToString()),
                        list.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));
                    // Guards against both sides being empty.
                    Assert.NotEmpty(list.Items);

                    // An end before the start clears the end, picked or typed (Test then also empties the list).
                    PickDate(f, "atbEndDate", day.AddDays(-1));
                    // A picked end before the start is cleared.
                    Assert.Equal("", end.Text);
                    // A typed end before the start is cleared only when Test runs.
                    end.Text = day.AddDays(-1).ToString(StaticMembers.dateFormat);
                    Click(f, "btnTest");
                    Assert.Equal("", end.Text);
                    Assert.Empty(list.Items);
                    f.Close();
                }));
            }
        }

        [Fact]
        public void OptionsReachTheMainWindowAndAreStoredAndAnUnknownServerCannotBePinged()
        {
            using (new MainWindowSetup())
            {
                MainWindowSetup.Main(main => Drive<frmOptions>(() => Click(main, "tsbtnOptions"), f =>
                {
                    // CheckBox.OnClick toggles the box as a user's click does.
                    Priv(Find<CheckBox>(f, "chkbxUncertainValues"), "OnClick", EventArgs.Empty);
                    Find<NumericUpDown>(f, "nupdnLockoutTimer").Value = 25;
                    // The main window takes both values while the dialog is still open.
                    Assert.Equal((true, 25), (main.StoreUncertainValues, main.LockoutMinutes));

                    var server = Find<ZendeLiaTextBox>(f, "atbServer");
                    var errors = (ErrorProvider)Priv(f, "errorProvider");
                    server.Text = "nosuchhost.invalid";
                    // The server that does not resolve makes validation fail.
                    Assert.False(f.ValidateChildren());
                    Assert.Equal("Cannot ping the server", errors.GetError(server));
                    server.Text = "localhost";
                    f.Close();
                    // After a valid server and closing, the error is gone.
                    Assert.Equal("", errors.GetError(server));
                }));
                // Both values were also stored in the options table.
                Assert.True(Sql.GetOptionBoolean("localhost", MainWindowSetup.Db, "StoreUncertainValues"));
                Assert.Equal(25, Sql.GetOptionInt32("localhost", MainWindowSetup.Db, "LockoutMinutes"));
                // A new window loads the stored values.
                MainWindowSetup.Main(main => Assert.Equal((true, 25), (main.StoreUncertainValues, main.LockoutMinutes)));
            }
        }

        [Fact]
        public void ViewLogCreatesTheHistoriansLogFile()
        {
            // Each historian type has its own log folder.
            string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ZendeLia", "Historian", "Wonderware", "Historian.log");
            using (new MainWindowSetup(tables: false))
                MainWindowSetup.Main(main =>
                {
                    // An existing log is moved aside so the click must create a new one; the
                    // finally block puts it back.
                    bool kept = File.Exists(log);
                    if (kept)
                        File.Move(log, log + ".keep");
                    try
                    {
                        Click(main, "tsbtnViewLog");
                        Assert.True(File.Exists(log));
                    }
                    finally
                    {
                        if (kept)
                        {
                            // The newly made log is deleted before the kept one returns.
                            File.Delete(log);
                            File.Move(log + ".keep", log);
                        }
                    }
                });
        }
    }
}
