/*
 * Runs the main window: it lists the links of the configured historian type and starts data
 * collection for them. The constructor picks the historian class from the HistorianType app
 * setting, standardizes the DatabaseServer setting, creates the Links and Options tables in
 * ALLMAXHISTORIAN when missing and loads the options into fields; each option property writes a
 * new value straight back to the Options table. Load lists the links and logs in if AutoLogin is
 * set. Collect and Auto Collect hand rows to a DataCollectionEngine; while _engine is non-null the
 * form counts as busy. A message filter and a one-second timer log the user out after
 * LockoutMinutes without input.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using ZendeLia.Properties;

namespace ZendeLia
{
    /// <summary>
    /// The main window: owns the historian connection, the options and the caches the link setup
    /// dialog shares, lists the links of the current historian type and runs data collection.
    /// </summary>
    public class frmMain : Form, IMessageFilter
    {
        #region Members

        /// <summary>
        /// Every Sql call here, including each option read and write, uses this database on
        /// DatabaseServer.
        /// </summary>
        private const string _historianDb = "ALLMAXHISTORIAN";

        /// <summary>
        /// Chosen once in the constructor and never replaced, so the historian type stays fixed for
        /// the life of the form.
        /// </summary>
        private IHistorian _historian;
        private string _databaseServer;
        /// <summary>
        /// Non-null only while a collection runs: StartCollection sets it, the completion handler
        /// clears it, and UpdateStatus, the lockout timer and closing all test it.
        /// </summary>
        private DataCollectionEngine _engine;
        /// <summary>
        /// Tick count of the last keyboard or mouse input, for the lockout.
        /// </summary>
        private int _lastInput = Environment.TickCount;

        /// <summary>
        /// Loaded in the constructor; the properties below keep these fields and the Options table
        /// in step.
        /// </summary>
        private int _lockoutMinutes;
        private bool _storeUncertainValues;
        private bool _storeNoteForUncertainValues;
        private string _uncertainNoteText;
        private bool _logAllStoredData;
        private bool _autoLogin;
        private bool _autoMinimize;

        private IContainer components;
        private ToolStrip toolStrip;
        private ToolStripButton tsbtnLogin;
        private ToolStripButton tsbtnAdd;
        private ToolStripButton tsbtnEdit;
        private ToolStripButton tsbtnCollect;
        private ToolStripButton tsbtnAutoCollect;
        private ToolStripButton tsbtnCancel;
        private ToolStripButton tsbtnOptions;
        private ToolStripButton tsbtnViewLog;
        private DataGridView dgvLinks;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel tsslStatus;
        private ToolStripStatusLabel tsslUser;
        private ToolStripProgressBar tspbProgress;
        private Timer tmrLockout;

        #endregion // Members

        #region Properties

        public static string WindowsUser
        {
            get { return Environment.UserName; }
        }

        public IHistorian Historian
        {
            get { return _historian; }
        }

        /// <summary>
        /// The server holding database ALLMAXHISTORIAN with the Links and Options tables.
        /// </summary>
        public string DatabaseServer
        {
            get { return _databaseServer; }
        }

        /// <summary>
        /// Starts with the configured database server and gains each DatabaseServer named by a
        /// listed link; RefreshLinks adds without duplicates and nothing in this class removes
        /// entries.
        /// </summary>
        public List<string> ZendeLiaServers { get; } = new List<string>();
        public Dictionary<string, List<string>> ZendeLiaDatabases { get; } = new Dictionary<string, List<string>>();
        public Dictionary<Tuple<string, string>, List<FLP>> ZendeLiaFLPs { get; } = new Dictionary<Tuple<string, string>, List<FLP>>();
        public Dictionary<string, List<string>> HistorianTags { get; } = new Dictionary<string, List<string>>();

        public int LockoutMinutes
        {
            get { return _lockoutMinutes; }
            // Every setter below updates the field first and then writes the option row; no getter
            // reads the database.
            set { _lockoutMinutes = value; Sql.SetOption(DatabaseServer, _historianDb, "LockoutMinutes", value); }
        }

        public bool StoreUncertainValues
        {
            get { return _storeUncertainValues; }
            set { _storeUncertainValues = value; Sql.SetOption(DatabaseServer, _historianDb, "StoreUncertainValues", value); }
        }

        public bool StoreNoteForUncertainValues
        {
            get { return _storeNoteForUncertainValues; }
            set { _storeNoteForUncertainValues = value; Sql.SetOption(DatabaseServer, _historianDb, "StoreNoteForUncertainValues", value); }
        }

        public string UncertainNoteText
        {
            get { return _uncertainNoteText; }
            set { _uncertainNoteText = value; Sql.SetOption(DatabaseServer, _historianDb, "UncertainNoteText", value); }
        }

        public bool LogAllStoredData
        {
            get { return _logAllStoredData; }
            set { _logAllStoredData = value; Sql.SetOption(DatabaseServer, _historianDb, "LogAllStoredData", value); }
        }

        public bool AutoLogin
        {
            get { return _autoLogin; }
            set { _autoLogin = value; Sql.SetOption(DatabaseServer, _historianDb, "AutoLogin", value); }
        }

        public bool AutoMinimize
        {
            get { return _autoMinimize; }
            set { _autoMinimize = value; Sql.SetOption(DatabaseServer, _historianDb, "AutoMinimize", value); }
        }

        #endregion // Properties

        #region Constructors

        public frmMain()
        {
            InitializeComponent();

            // The historian type and the database server come from the application settings.
            switch ((HistorianTypeEnum)Enum.Parse(typeof(HistorianTypeEnum), ConfigurationManager.AppSettings["HistorianType"]))
            {
                case HistorianTypeEnum.OSIPI:
                    _historian = new OSIPIHistorian();
                    break;
                default:
                    _historian = new WonderwareHistorian();
                    break;
            }
            // The configured server is added first, so it always heads ZendeLiaServers.
            _databaseServer = Sql.StandardizedServerName(ConfigurationManager.AppSettings["DatabaseServer"]);
            ZendeLiaServers.Add(_databaseServer);
            this.Text = string.Format("{0} Interface", _historian.HistorianType.GetDescription());

            // The tables are created the first time the program meets this database.
            using (Sql sql = new Sql(DatabaseServer, _historianDb))
            {
                // Each table is checked on its own, so a database holding only one of them gets
                // just the other created.
                if (!sql.TableExists("Links"))
                    sql.ExecuteMultiple(Resources.CreateLinkTablePVSW);
                if (!sql.TableExists("Options"))
                    sql.ExecuteMultiple(Resources.CreateOptionsTablePVSW);
            }

            // A lockout time never stored takes the default of the options dialog.
            _lockoutMinutes = Sql.GetOptionInt32(DatabaseServer, _historianDb, "LockoutMinutes");
            // A stored 0 is read the same as an unset value, so the lockout can never be 0
            // minutes.
            if (_lockoutMinutes == 0)
                _lockoutMinutes = 10;
            _storeUncertainValues = Sql.GetOptionBoolean(DatabaseServer, _historianDb, "StoreUncertainValues");
            _storeNoteForUncertainValues = Sql.GetOptionBoolean(DatabaseServer, _historianDb, "StoreNoteForUncertainValues");
            _uncertainNoteText = Sql.GetOptionString(DatabaseServer, _historianDb, "UncertainNoteText");
            _logAllStoredData = Sql.GetOptionBoolean(DatabaseServer, _historianDb, "LogAllStoredData");
            _autoLogin = Sql.GetOptionBoolean(DatabaseServer, _historianDb, "AutoLogin");
            _autoMinimize = Sql.GetOptionBoolean(DatabaseServer, _historianDb, "AutoMinimize");

            // Every message of this thread's loop now passes through PreFilterMessage; FormClosing
            // removes the filter again.
            Application.AddMessageFilter(this);
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Connects the historian to the last server chosen in the options: with integrated
        /// security when AutoLogin is on, else with the user and password asked for.
        /// </summary>
        private void Login()
        {
            string server;
            // CreateSubKey opens or creates the key for this historian type, and a missing
            // last-server value falls back to this machine's name.
            using (RegistryKey rkHistorianOptions = Registry.CurrentUser.CreateSubKey(string.Format(StaticMembers.regkeyHistorianOptions, Historian.HistorianType)))
                server = rkHistorianOptions.GetValue(StaticMembers.regvalLastServer, Environment.MachineName) as string;

            bool connected;
            // With AutoLogin no dialog appears; the historian connects with the server alone.
            if (AutoLogin)
                connected = Historian.Connect(server);
            else
            {
                using (frmSecureLogin login = new frmSecureLogin(server))
                {
                    login.InfoText = string.Format("Log in to the {0} server {1}", Historian.HistorianType.GetDescription(), server);
                    // A cancelled dialog returns here, before the status update and without
                    // resetting the input time.
                    if (login.ShowDialog() != DialogResult.OK)
                        return;
                    connected = Historian.Connect(server, login.Username, login.Password);
                }
            }

            if (connected)
            {
                HistorianLogger.WriteToLog(Historian.HistorianType, string.Format("Logged in to {0} {1}", Historian.Server, Historian.LoggedInUser), HistorianLogEntryType.Information);
                if (AutoMinimize)
                    this.WindowState = FormWindowState.Minimized;
            }
            else
                HistorianLogger.WriteToLog(Historian.HistorianType, string.Format("Login to {0} failed: {1}", server, Historian.LastError), HistorianLogEntryType.Error);
            // The lockout period restarts from the login attempt, whether it succeeded or not.
            _lastInput = Environment.TickCount;
            UpdateStatus();
        }

        /// <summary>
        /// Used both by the Login button and by the lockout timer; reason becomes the information
        /// entry in the historian log.
        /// </summary>
        private void Logout(string reason)
        {
            Historian.Disconnect();
            HistorianLogger.WriteToLog(Historian.HistorianType, reason, HistorianLogEntryType.Information);
            UpdateStatus();
        }

        private void UpdateStatus()
        {
            bool connected = Historian.IsConnected();
            // While disconnected, the last error, if any, replaces the historian's status text.
            tsslStatus.Text = connected || string.IsNullOrEmpty(Historian.LastError) ? Historian.Status : Historian.LastError;
            tsslUser.Text = connected ? string.Format("{0} {1}", Historian.Server, Historian.LoggedInUser) : "";
            tsbtnLogin.Text = connected ? "Logout" : "Login";
            tsbtnLogin.Image = connected ? Resources.Connected_16x : Resources.Disconnected_16x;
            // No engine means idle: a running collection disables the Login button and enables
            // only Cancel.
            bool idle = _engine == null;
            tsbtnLogin.Enabled = idle;
            // Add, Edit and both collect buttons need a connection and no running collection;
            // Options and View Log are not touched here.
            tsbtnAdd.Enabled = tsbtnEdit.Enabled = tsbtnCollect.Enabled = tsbtnAutoCollect.Enabled = connected && idle;
            tsbtnCancel.Enabled = !idle;
        }

        /// <summary>
        /// Lists the links of the current historian type.
        /// </summary>
        private void RefreshLinks()
        {
            using (Sql sql = new Sql(DatabaseServer, _historianDb))
            {
                // Only links of the current historian type, in LinkID order; the enum is cast to
                // int to match the Int32 parameter.
                DataTable links = sql.ReadDataTable("SELECT * FROM Links WHERE HistorianType = @histType ORDER BY LinkID", new SqlParams("@histType", (int)Historian.HistorianType, DbType.Int32));
                foreach (DataRow row in links.Rows)
                    if (!ZendeLiaServers.Contains(row["DatabaseServer"].ToString()))
                        ZendeLiaServers.Add(row["DatabaseServer"].ToString());
                // The grid binds to this table, and SelectedLinks and Auto Collect read it back
                // through DataSource.
                dgvLinks.DataSource = links;
            }
        }

        private void StartCollection(DataTable Links, bool IsAutoCollect, Func<DataRow, DateTime> StartDate, DateTime EndDate)
        {
            List<LinkInfo> linkInfos = LinkInfo.DataTableToInfoList(Links);
            // An empty list returns before an engine exists, so the form stays idle and the
            // buttons are unchanged.
            if (linkInfos.Count == 0)
                return;
            // The list keeps the row order, so each link takes its dates from its own row.
            for (int i = 0; i < linkInfos.Count; i++)
            {
                linkInfos[i].StartDate = StartDate(Links.Rows[i]);
                // All links in one run share the same end date.
                linkInfos[i].EndDate = EndDate;
            }

            // One progress step per link: with 3 links the bar runs from 0 to 3, and each
            // StepProgress adds the bar's Step of 1.
            tspbProgress.Maximum = linkInfos.Count;
            tspbProgress.Value = 0;
            // Assigning _engine before UpdateStatus below is what marks the form busy.
            _engine = new DataCollectionEngine(this, linkInfos, IsAutoCollect);
            // These two are raised on the worker thread.
            _engine.UpdateProgressText += (s, e) => this.InvokeEx(f => tsslStatus.Text = e.LinkInfo == null ? e.ProgressText : string.Format("{0} ({1})", e.ProgressText, e.LinkInfo.HistorianTag));
            _engine.StepProgress += (s, e) => this.InvokeEx(f => tspbProgress.PerformStep());
            // Logs each collection event as one tab-separated line: historian server, tag,
            // database, flp, event date, value and status.
            _engine.ProgressChanged += (s, e) =>
            {
                CollectionEvent ce = (CollectionEvent)e.UserState;
                HistorianLogger.WriteToLog(Historian.HistorianType, string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}", ce.histServer, ce.histTag, ce.dbName, ce.flp, ce.eventDate, ce.value, ce.status), HistorianLogEntryType.DataCollectionEvent);
            };
            _engine.RunWorkerCompleted += (s, e) => this.InvokeEx(f =>
            {
                // Clearing _engine first lets UpdateStatus see the form as idle again.
                _engine = null;
                // A cancel the historian did not meet would empty the next run's first request.
                Historian.ResetCancelFlag();
                UpdateStatus();
                // Overwrites the status UpdateStatus just set; an error takes precedence over
                // cancellation.
                tsslStatus.Text = e.Error != null ? "Data collection error: " + e.Error.Message : e.Cancelled ? "Data collection cancelled" : "Data collection complete";
                // Reloading rebuilds the grid's table, so the next Auto Collect reads LastDataDate
                // from fresh rows.
                RefreshLinks();
            });
            UpdateStatus();
            // Starts the run in the background; this method returns at once.
            _engine.CollectDataAsync();
        }

        private DataTable SelectedLinks()
        {
            // Clone copies the columns without rows; the selected rows are then imported sorted by
            // grid index, not by the order they were selected, and StartCollection relies on that
            // row order.
            DataTable links = ((DataTable)dgvLinks.DataSource).Clone();
            foreach (DataGridViewRow row in dgvLinks.SelectedRows.Cast<DataGridViewRow>().OrderBy(r => r.Index))
                links.ImportRow(((DataRowView)row.DataBoundItem).Row);
            return links;
        }

        public bool PreFilterMessage(ref Message m)
        {
            // Keyboard (WM_KEYFIRST..WM_KEYLAST) and mouse (WM_MOUSEFIRST..WM_MOUSELAST) input.
            if ((m.Msg >= 0x100 && m.Msg <= 0x109) || (m.Msg >= 0x200 && m.Msg <= 0x20E))
                _lastInput = Environment.TickCount;
            // Returning false lets every message go on to its control; the filter only records the
            // time.
            return false;
        }

        #endregion // Methods

        #region Event Processing

        private void frmMain_Load(object sender, EventArgs e)
        {
            using (System.Drawing.Bitmap windowIcon = Resources.HistorianApp_16x)
            {
                // GetHicon creates an unmanaged icon handle; the clone becomes the form icon, so
                // the handle can be destroyed at once and the bitmap disposed.
                IntPtr hIcon = windowIcon.GetHicon();
                this.Icon = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(hIcon).Clone();
                NativeMethods.DestroyIcon(hIcon);
            }
            // Links are listed before any login, and UpdateStatus then sets the buttons for
            // whichever state results.
            RefreshLinks();
            if (AutoLogin)
                Login();
            UpdateStatus();
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A running collection is only asked to stop; closing is not held back while it
            // finishes.
            if (_engine != null)
                tsbtnCancel_Click(null, null);
            Application.RemoveMessageFilter(this);
            if (Historian.IsConnected())
                Historian.Disconnect();
        }

        private void tsbtnLogin_Click(object sender, EventArgs e)
        {
            if (Historian.IsConnected())
                Logout(string.Format("Logged out of {0}", Historian.Server));
            else
                Login();
        }

        private void tsbtnAdd_Click(object sender, EventArgs e)
        {
            using (frmLinkSetup frm = new frmLinkSetup(this))
                if (frm.ShowDialog(this) == DialogResult.OK)
                    RefreshLinks();
        }

        private void tsbtnEdit_Click(object sender, EventArgs e)
        {
            // A double click on a grid cell also lands here, so the enabled check stops editing
            // while disconnected or busy.
            if (dgvLinks.CurrentRow == null || !tsbtnEdit.Enabled)
                return;
            // Only the current row's LinkID is edited, even when several rows are selected.
            int linkID = (int)((DataRowView)dgvLinks.CurrentRow.DataBoundItem)["LinkID"];
            using (frmLinkSetup frm = new frmLinkSetup(this, LinkSetupMode.Edit, linkID))
                if (frm.ShowDialog(this) == DialogResult.OK)
                    RefreshLinks();
        }

        private void tsbtnCollect_Click(object sender, EventArgs e)
        {
            DataTable links = SelectedLinks();
            if (links.Rows.Count == 0)
                return;
            using (Calendar cal = new Calendar("Collect Data", "Select the dates to collect", true))
            {
                if (FormEx.ShowDialog(cal, this, null) != DialogResult.OK)
                    return;
                // The range runs from the start of the first day through the end of the last.
                DateTime start = cal.DateTime;
                // Picking the 3rd through the 5th starts at the 3rd and ends at the 6th, so the
                // last day is collected in full.
                StartCollection(links, false, row => start, cal.DateTimeThrough.AddDays(1));
            }
        }

        private void tsbtnAutoCollect_Click(object sender, EventArgs e)
        {
            // Only rows whose AutoCollect column is true are copied, in the table's order.
            DataTable links = ((DataTable)dgvLinks.DataSource).Clone();
            foreach (DataRow row in ((DataTable)dgvLinks.DataSource).Rows)
                if ((bool)row["AutoCollect"])
                    links.ImportRow(row);
            // Each link goes on from the last date it stored, or from the start of today.
            StartCollection(links, true, row => string.IsNullOrWhiteSpace(row["LastDataDate"] as string) ? DateTime.Today : ((string)row["LastDataDate"]).ToDateTime(), DateTime.Now);
        }

        private void tsbtnCancel_Click(object sender, EventArgs e)
        {
            // Both the engine and the historian are told to cancel, so a request already running
            // in the historian stops too; the completion handler resets the historian's flag.
            _engine.CancelCollection();
            Historian.RequestCancel();
        }

        private void tsbtnOptions_Click(object sender, EventArgs e)
        {
            using (frmOptions frm = new frmOptions(this))
                frm.ShowDialog(this);
            UpdateStatus();
        }

        private void tsbtnViewLog_Click(object sender, EventArgs e)
        {
            HistorianLogger.ViewLogFile(Historian.HistorianType);
        }

        private void tmrLockout_Tick(object sender, EventArgs e)
        {
            // Checked every second: with the default 10 minutes, logout comes once 600000 ms pass
            // without keyboard or mouse input. The unchecked subtraction still gives the elapsed
            // time after TickCount wraps. AutoLogin sessions and running collections are never
            // locked out.
            if (!AutoLogin && _engine == null && unchecked(Environment.TickCount - _lastInput) >= LockoutMinutes * 60000 && Historian.IsConnected())
                Logout(string.Format("Logged out of {0} after {1} minutes without input", Historian.Server, LockoutMinutes));
        }

        #endregion // Event Processing

        #region Designer Generated Code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The lockout timer starts enabled at 1000 ms, so its checks begin as soon as the form
        /// exists, and a double click on any grid cell runs Edit.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.tsbtnLogin = new System.Windows.Forms.ToolStripButton();
            this.tsbtnAdd = new System.Windows.Forms.ToolStripButton();
            this.tsbtnEdit = new System.Windows.Forms.ToolStripButton();
            this.tsbtnCollect = new System.Windows.Forms.ToolStripButton();
            this.tsbtnAutoCollect = new System.Windows.Forms.ToolStripButton();
            this.tsbtnCancel = new System.Windows.Forms.ToolStripButton();
            this.tsbtnOptions = new System.Windows.Forms.ToolStripButton();
            this.tsbtnViewLog = new System.Windows.Forms.ToolStripButton();
            this.dgvLinks = new System.Windows.Forms.DataGridView();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.tsslStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.tsslUser = new System.Windows.Forms.ToolStripStatusLabel();
            this.tspbProgress = new System.Windows.Forms.ToolStripProgressBar();
            this.tmrLockout = new System.Windows.Forms.Timer(this.components);
            this.toolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvLinks)).BeginInit();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbtnLogin,
            this.tsbtnAdd,
            this.tsbtnEdit,
            this.tsbtnCollect,
            this.tsbtnAutoCollect,
            this.tsbtnCancel,
            this.tsbtnOptions,
            this.tsbtnViewLog});
            this.toolStrip.Name = "toolStrip";
            this.tsbtnLogin.Name = "tsbtnLogin";
            this.tsbtnLogin.Text = "Login";
            this.tsbtnLogin.Click += new System.EventHandler(this.tsbtnLogin_Click);
            this.tsbtnAdd.Name = "tsbtnAdd";
            this.tsbtnAdd.Text = "Add";
            this.tsbtnAdd.Click += new System.EventHandler(this.tsbtnAdd_Click);
            this.tsbtnEdit.Name = "tsbtnEdit";
            this.tsbtnEdit.Text = "Edit";
            this.tsbtnEdit.Click += new System.EventHandler(this.tsbtnEdit_Click);
            this.tsbtnCollect.Name = "tsbtnCollect";
            this.tsbtnCollect.Text = "Collect";
            this.tsbtnCollect.Click += new System.EventHandler(this.tsbtnCollect_Click);
            this.tsbtnAutoCollect.Name = "tsbtnAutoCollect";
            this.tsbtnAutoCollect.Text = "Auto Collect";
            this.tsbtnAutoCollect.Click += new System.EventHandler(this.tsbtnAutoCollect_Click);
            this.tsbtnCancel.Name = "tsbtnCancel";
            this.tsbtnCancel.Text = "Cancel";
            this.tsbtnCancel.Click += new System.EventHandler(this.tsbtnCancel_Click);
            this.tsbtnOptions.Name = "tsbtnOptions";
            this.tsbtnOptions.Text = "Options";
            this.tsbtnOptions.Click += new System.EventHandler(this.tsbtnOptions_Click);
            this.tsbtnViewLog.Name = "tsbtnViewLog";
            this.tsbtnViewLog.Text = "View Log";
            this.tsbtnViewLog.Click += new System.EventHandler(this.tsbtnViewLog_Click);
            // 
            // dgvLinks
            // 
            this.dgvLinks.AllowUserToAddRows = false;
            this.dgvLinks.AllowUserToDeleteRows = false;
            this.dgvLinks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvLinks.Name = "dgvLinks";
            this.dgvLinks.ReadOnly = true;
            this.dgvLinks.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvLinks.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler((s, e) => this.tsbtnEdit_Click(s, e));
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslStatus,
            this.tsslUser,
            this.tspbProgress});
            this.statusStrip.Name = "statusStrip";
            this.tsslStatus.Name = "tsslStatus";
            this.tsslStatus.Spring = true;
            this.tsslStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tsslUser.Name = "tsslUser";
            this.tspbProgress.Name = "tspbProgress";
            this.tspbProgress.Step = 1;
            // 
            // tmrLockout
            // 
            this.tmrLockout.Enabled = true;
            this.tmrLockout.Interval = 1000;
            this.tmrLockout.Tick += new System.EventHandler(this.tmrLockout_Tick);
            // 
            // frmMain
            // 
            this.ClientSize = new System.Drawing.Size(900, 450);
            this.Controls.Add(this.dgvLinks);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.toolStrip);
            this.Font = StaticMembers.appFont;
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvLinks)).EndInit();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion // Designer Generated Code
    }
}
