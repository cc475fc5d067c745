/*
 * Adds a new row to the Links table, or edits an existing one, tying one historian tag to a
 * server, a database and an FLP entry, plus a resolution and a summary type. Load fills the combos
 * from the main form's shared server, database and FLP caches and, in edit mode, from the stored
 * row. Each Validated or SelectionChangeCommitted handler checks its entry, updates those caches
 * and error icons, then calls VerifyEntries, which enables Save and the test controls. Save runs
 * an UPDATE, or a duplicate check followed by an INSERT, and FormClosing turns the recorded
 * _dialogResult into the result the caller sees. The test strip fetches values for the chosen tag
 * and date range into the list view, which can be copied or saved as CSV.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ZendeLia
{
    public partial class frmLinkSetup : Form
    {
        private readonly frmMain _mainForm;
        /// <summary>
        /// Sentinel item kept as the last entry of both the server and database combos. Committing
        /// it opens a browse dialog instead of being used as a name, so every place that rebuilds
        /// those lists appends it again after the sorted names.
        /// </summary>
        private const string _browseText = "<browse...>";
        /// <summary>
        /// Stays New unless the three-argument constructor is given Edit. It chooses between UPDATE
        /// and duplicate check plus INSERT in Save, and decides whether a successful save closes
        /// the dialog.
        /// </summary>
        private LinkSetupMode _mode = LinkSetupMode.New;
        /// <summary>
        /// Last committed server and database. The SelectionChangeCommitted handlers compare
        /// against them so that recommitting the same item does nothing, and a cancelled server
        /// browse reselects _prevServer. Both go back to null when the selection is cleared.
        /// </summary>
        private string _prevServer = null;
        private string _prevDB = null;
        /// <summary>
        /// Null inside the designer, because the constructor creates it only at run time; Load uses
        /// it without a null check.
        /// </summary>
        private ZendeLiaHelp _help;
        /// <summary>
        /// Set to OK after a save. FormClosing applies it.
        /// </summary>
        private DialogResult _dialogResult;

        /// <summary>
        /// Shortcut for adding a new link. The -1 passed as the edit id is never stored, because
        /// _editID is only set in Edit mode.
        /// </summary>
        public frmLinkSetup(frmMain MainForm) : this(MainForm, LinkSetupMode.New, -1)
        {
        }
        /// <summary>
        /// LinkID of the row being edited. It stays -1 for a new link and is used only in the WHERE
        /// clauses of the load SELECT and of the UPDATE.
        /// </summary>
        private int _editID = -1;
        public frmLinkSetup(frmMain MainForm, LinkSetupMode Mode, int EditID)
        {
            if (MainForm == null)
                throw new ArgumentNullException("mainForm", "Parameter 'mainForm' is required and cannot be null.");
            // EditID is checked only in Edit mode, so New mode accepts any value. Both checks run
            // before InitializeComponent, so a bad call throws before any control exists.
            if (Mode == LinkSetupMode.Edit && EditID <= 0)
                throw new ArgumentOutOfRangeException("EditID", "Parameter 'EditID' must be greater than zero when specifying LinkSetupMode.Edit.");
            InitializeComponent();
            this.DialogResult = DialogResult.None;
            this.StartPosition = FormStartPosition.CenterParent;
            _mainForm = MainForm;
            _mode = Mode;
            if (_mode == LinkSetupMode.Edit)
                _editID = EditID;

            // ZendeLiaHelp is created only at run time, not inside the forms designer.
            if (System.ComponentModel.LicenseManager.UsageMode != System.ComponentModel.LicenseUsageMode.Designtime)
                _help = new ZendeLiaHelp();
            
            // The header text is built from the mode and the historian type. In edit mode it reads
            // "Edit link to " followed by the historian type and " historian data.".
            this.tslblInfo.Text = _mode == LinkSetupMode.New ? "Add " : "Edit ";
            this.tslblInfo.Text += string.Format("link to {0} historian data.", _mainForm.Historian.HistorianType);
            lblFetchTime.Visible = false;
        }

        /// <summary>
        /// Runs when the form first loads. The server combo gets the shared server names, sorted,
        /// then the browse item, with nothing selected. The resolution and summary combos are
        /// filled with descriptions in the order of Enum.GetValues. In edit mode the stored row
        /// then drives the selections, and VerifyEntries finally sets the buttons.
        /// </summary>
        private void frmLinkSetup_Load(object sender, EventArgs e)
        {
            System.Drawing.Bitmap windowIcon;
            if (_mode == LinkSetupMode.New)
                windowIcon = new System.Drawing.Bitmap(DevExpress.Images.ImageResourceCache.Default.GetImageById("add", DevExpress.Utils.Design.ImageSize.Size16x16, DevExpress.Utils.Design.ImageType.Office2013));
            else
                windowIcon = new System.Drawing.Bitmap(DevExpress.Images.ImageResourceCache.Default.GetImageById("edit", DevExpress.Utils.Design.ImageSize.Size16x16, DevExpress.Utils.Design.ImageType.DevAV));
            // The icon is copied, so the bitmap and the icon handle are released.
            IntPtr hIcon = windowIcon.GetHicon();
            this.Icon = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(hIcon).Clone();
            NativeMethods.DestroyIcon(hIcon);
            windowIcon.Dispose();

            _help.SetHelpKeyword(this, "Link_Setup.htm");
            btnSave.Image = DevExpress.Images.ImageResourceCache.Default.GetImageById("save", DevExpress.Utils.Design.ImageSize.Size16x16, DevExpress.Utils.Design.ImageType.Office2013);
            btnTest.Image = DevExpress.Images.ImageResourceCache.Default.GetImageById("convert", DevExpress.Utils.Design.ImageSize.Size16x16, DevExpress.Utils.Design.ImageType.Office2013);
            statusLabel.Image = Properties.Resources.GreenCheck_16x;
            if (_mainForm != null)
            {
                // ToList makes a new list, so sorting it leaves the order of
                // _mainForm.ZendeLiaServers unchanged.
                List<string> LocalServers = _mainForm.ZendeLiaServers.ToList();
                LocalServers.Sort();
                this.cmbZendeLiaServer.Items.AddRange(LocalServers.ToArray());
                this.cmbZendeLiaServer.Items.Add(_browseText);
                this.cmbZendeLiaServer.SelectedIndex = -1;
                // The items are descriptions, not enum values. Save and the resolution handlers
                // map the text back by comparing each value's description, while the summary type
                // is stored and read as the combo index.
                foreach (Enum item in Enum.GetValues(typeof(Resolution)))
                    this.cmbResolution.Items.Add(EnumEx.GetDescription(item));
                foreach (Enum item in Enum.GetValues(typeof(SummaryType)))
                    this.cmbSummaryType.Items.Add(EnumEx.GetDescription(item));

                // Opens the link store on the main form's database server only to read the edited
                // row. In New mode the connection is opened and disposed without a query.
                using (Sql sql = new Sql(StaticMembers.providerType, _mainForm.DatabaseServer, "ALLMAXHISTORIAN", true))
                {
                    if (_mode == LinkSetupMode.Edit && _editID > 0)
                    {
                        var data = sql.ReadDataTable("SELECT * FROM Links WHERE LinkID = @linkID", new SqlParams("@linkID", _editID, System.Data.DbType.Int32));
                        // When no row has this id, the form stays blank as in New mode, but Save
                        // still issues the UPDATE for _editID.
                        if (data.Rows.Count > 0)
                        {
                            var row = data.Rows[0];
                            // These direct casts need non-null AutoCollect, FLPIsHourly,
                            // Resolution and SummaryType columns. A DBNull in any of them throws
                            // an InvalidCastException out of Load.
                            chkbxAutoCollect.Checked = (bool)row["AutoCollect"];
                            txtHistorianTag.Text = row["HistorianTag"].ToString();
                            // FindString picks the first item that begins with the stored text,
                            // ignoring case. A server missing from the list is inserted at the top
                            // and selected, and its commit handler is called by hand, because
                            // setting SelectedIndex in code does not raise
                            // SelectionChangeCommitted.
                            cmbZendeLiaServer.SelectedIndex = cmbZendeLiaServer.FindString(row["DatabaseServer"].ToString());
                            if (cmbZendeLiaServer.SelectedIndex == -1)
                            {
                                cmbZendeLiaServer.Items.Insert(0, row["DatabaseServer"].ToString());
                                cmbZendeLiaServer.SelectedIndex = 0;
                                cmbZendeLiaServer_SelectionChangeCommitted(null, new EventArgs());
                            }
                            // A known server supplies its cached database names. Otherwise a cache
                            // entry is started holding only the stored database, so later lookups
                            // for this server find a list; in that case the combo stays empty and
                            // the name is inserted just below.
                            if (_mainForm.ZendeLiaDatabases.ContainsKey(row["DatabaseServer"].ToString()))
                            {
                                foreach (string db in _mainForm.ZendeLiaDatabases[row["DatabaseServer"].ToString()])
                                    cmbZendeLiaDatabase.Items.Add(db);
                            }
                            else
                            {
                                _mainForm.ZendeLiaDatabases.Add(row["DatabaseServer"].ToString(), new List<string>());
                                _mainForm.ZendeLiaDatabases[row["DatabaseServer"].ToString()].Add(row["DatabaseName"].ToString());
                            }
                            // Same prefix match as for the server. A missing name is inserted at
                            // index 0 and the database commit handler is called, so the license
                            // check and the FLP cache fill run as they would for a user choice.
                            cmbZendeLiaDatabase.SelectedIndex = cmbZendeLiaDatabase.FindString(row["DatabaseName"].ToString());
                            if (cmbZendeLiaDatabase.SelectedIndex == -1)
                            {
                                cmbZendeLiaDatabase.Items.Insert(0, row["DatabaseName"].ToString());
                                cmbZendeLiaDatabase.SelectedIndex = 0;
                                cmbZendeLiaDatabase_SelectionChangeCommitted(null, new EventArgs());
                            }

                            // The FLP is rebuilt from the stored columns into txtZendeLiaFLP.Tag,
                            // which is where Save reads it. The `as string` casts turn DBNull into
                            // null instead of throwing. Decimal, the limits and Protected are not
                            // stored in Links and are not set here.
                            FLP flp = new FLP();
                            flp.FacDir = row["FacDir"] as string;
                            flp.FacName = row["FacName"] as string;
                            flp.LocName = row["LocName"] as string;
                            flp.ParName = row["ParName"] as string;
                            flp.IsHourly = (bool)row["FLPIsHourly"];
                            txtZendeLiaFLP.Tag = flp;
                            txtZendeLiaFLP.Text = flp.ToString();
                            // The stored integer is cast to Resolution, turned into its
                            // description and matched exactly. cmbResolution.Tag gets the integer
                            // only when a matching item exists, and VerifyEntries compares hourly
                            // against daily only when that Tag is an int.
                            cmbResolution.SelectedIndex = cmbResolution.FindStringExact(EnumEx.GetDescription((Resolution)(int)row["Resolution"]));
                            if (cmbResolution.SelectedIndex >= 0)
                                cmbResolution.Tag = (int)row["Resolution"];
                            // Assigning the index directly assumes the SummaryType values run 0,
                            // 1, 2 and so on, in the same order the combo was filled. A stored
                            // value outside the item range throws.
                            cmbSummaryType.SelectedIndex = (int)row["SummaryType"];
                        }
                    }
                }
            }
            // Sets Save and the test controls from the restored entries; focus then goes to the
            // tag browse button.
            VerifyEntries();
            btnHistorianTag.Focus();
        }

        private void frmLinkSetup_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The result comes from _dialogResult, so the caller sees OK once any save has run
            // during the session. Any result other than OK is reported as Cancel.
            this.DialogResult = this._dialogResult;
            if (this.DialogResult != DialogResult.OK)
                this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Runs before the focused control sees the key, so Escape and Enter act at form level from
        /// anywhere in the dialog.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            try
            {
                if (keyData == Keys.Escape)
                {
                    // FormClosing overwrites this Cancel with _dialogResult, so after a save in
                    // New mode, closing with Escape still returns OK.
                    this.DialogResult = DialogResult.Cancel;
                    Close();
                }
                else if (keyData == Keys.Return || keyData == Keys.Enter) // allow Enter key to save if save button is enabled
                {
                    // Enter runs the test when a date box's inner text box or the result list has
                    // focus, since those belong to the test section. Anywhere else Enter saves,
                    // but only if VerifyEntries left Save enabled; with Save disabled the key is
                    // still swallowed.
                    if (atbStartDate.InnerBox.Focused || atbEndDate.InnerBox.Focused || listView.Focused) // date box or list focused
                        tsbtnTest_Click(btnTest, new EventArgs());
                    else
                        if (btnSave.Enabled)
                        tsbtnSave_Click(btnSave, new EventArgs());
                }
                else
                    return base.ProcessCmdKey(ref msg, keyData);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Escape and Enter are reported as handled so they do not reach the focused control.
            // Any exception while handling them is shown.
            return true;
        }

        /// <summary>
        /// Writes the current entries to Links. It relies on txtZendeLiaFLP.Tag holding the FLP
        /// that was chosen in the picker or loaded in edit mode. The resolution is looked up again
        /// from the combo text rather than taken from cmbResolution.Tag.
        /// </summary>
        private void tsbtnSave_Click(object sender, EventArgs e)
        {
            using (Sql sql = new Sql(StaticMembers.providerType, _mainForm.DatabaseServer, "ALLMAXHISTORIAN", true))
            {
                string query = "";
                SqlParams parms = null;
                FLP flp = txtZendeLiaFLP.Tag as FLP;
                // Stays -1 when the combo is empty or when no description matches its text, and -1
                // is then written as the resolution.
                int resolution = -1;
                if (!string.IsNullOrWhiteSpace(cmbResolution.Text))
                {
                    foreach (Enum item in Enum.GetValues(typeof(Resolution)))
                    {
                        if (EnumEx.GetDescription(item).Equals(cmbResolution.Text))
                        {
                            resolution = (int)(Resolution)item;
                            break;
                        }
                    }
                }

                if (_mode == LinkSetupMode.Edit)
                {
                    // Every column is overwritten from the form. This includes HistorianType and
                    // HistorianServer, which come from the main form's current historian rather
                    // than from the loaded row. SummaryType is the combo index.
                    query = "UPDATE Links SET HistorianType = @histType, HistorianServer = @histServer, HistorianTag = @histTag, DatabaseServer = @dbServer, DatabaseName = @dbName, FacDir = @facDir, FacName = @facName, LocName = @locName, ParName = @parName, FLPIsHourly = @isHourly, Resolution = @resolution, SummaryType = @summaryType, AutoCollect = @autoCollect WHERE LinkID = @linkID";
                    parms = new SqlParams(
                        new ZendeLiaSqlParam("@histType", (int)_mainForm.Historian.HistorianType, System.Data.DbType.Int32, false), 
                        new ZendeLiaSqlParam("@histServer", _mainForm.Historian.Server, System.Data.DbType.String, false), 
                        new ZendeLiaSqlParam("@histTag", txtHistorianTag.Text, System.Data.DbType.String, false), 
                        new ZendeLiaSqlParam("@dbServer", cmbZendeLiaServer.Text, System.Data.DbType.String, false), 
                        new ZendeLiaSqlParam("@dbName", cmbZendeLiaDatabase.Text, System.Data.DbType.String, false), 
                        new ZendeLiaSqlParam("@facDir", flp.FacDir, System.Data.DbType.String, false), 
                        new ZendeLiaSqlParam("@facName", flp.FacName, System.Data.DbType.String, false), 
                        new ZendeLiaSqlParam("@locName", flp.LocName, System.Data.DbType.String, false), 
                        new ZendeLiaSqlParam("@parName", flp.ParName, System.Data.DbType.String, false), 
                        new ZendeLiaSqlParam("@isHourly", flp.IsHourly, System.Data.DbType.Boolean, false), 
                        new ZendeLiaSqlParam("@resolution", resolution, System.Data.DbType.Int32, false), 
                        new ZendeLiaSqlParam("@summaryType", cmbSummaryType.SelectedIndex, System.Data.DbType.Int32, false), 
                        new ZendeLiaSqlParam("@autoCollect", chkbxAutoCollect.Checked, System.Data.DbType.Boolean, false), 
                        new ZendeLiaSqlParam("@linkID", _editID, System.Data.DbType.Int32, false));
                }
                else
                {
                    // Duplicate check for new links only. The key is server, database, FacDir,
                    // LocName and ParName, so a link that differs only in facility name, hourly
                    // flag, tag or historian type still counts as the same target. For example, an
                    // existing link to server S, database D, FacDir F, location L and parameter P
                    // blocks any new link to S/D/F/L/P, whatever its tag.
                    query = "SELECT COUNT(*) FROM Links WHERE DatabaseServer = @dbServer AND DatabaseName = @dbName AND FacDir = @facDir AND LocName = @locName AND ParName = @parName";
                    parms = new SqlParams(
                        new ZendeLiaSqlParam("@dbServer", cmbZendeLiaServer.Text, System.Data.DbType.String, false), 
                        new ZendeLiaSqlParam("@dbName", cmbZendeLiaDatabase.Text, System.Data.DbType.String, false), 
                        new ZendeLiaSqlParam("@facDir", flp.FacDir, System.Data.DbType.String, false), 
                        new ZendeLiaSqlParam("@locName", flp.LocName, System.Data.DbType.String, false),
                        new ZendeLiaSqlParam("@parName", flp.ParName, System.Data.DbType.String, false));
                    if (sql.ReadInt(query, parms) > 0)
                    {
                        using (new CenterWinDialog(this))
                            MessageBox.Show(string.Format("Cannot create link.  A link has already been saved that writes data to:\n\n{0}\n\n(The existing link could be defined in a different Historian Interface type and not be visable in the currently displayed link list.)", flp.ToString()), "Cannot Save Link", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        // Returning here keeps the dialog open with its entries unchanged, so
                        // another FLP can be picked.
                        return;
                    }

                    // Same values as the UPDATE, without the link id.
                    query = "INSERT INTO Links (HistorianType, HistorianServer, HistorianTag, DatabaseServer, DatabaseName, FacDir, FacName, LocName, ParName, FLPIsHourly, Resolution, SummaryType, AutoCollect) VALUES (@histType, @histServer, @histTag, @dbServer, @dbName, @facDir, @facName, @locName, @parName, @isHourly, @resolution, @summaryType, @autoCollect)";
                    parms = new SqlParams(
                        new ZendeLiaSqlParam("@histType", (int)_mainForm.Historian.HistorianType, System.Data.DbType.Int32, false), 
                        new ZendeLiaSqlParam("@histServer", _mainForm.Historian.Server, System.Data.DbType.String, false), 
                        new ZendeLiaSqlParam("@histTag", txtHistorianTag.Text, System.Data.DbType.String, false), 
                        new ZendeLiaSqlParam("@dbServer", cmbZendeLiaServer.Text, System.Data.DbType.String, false), 
                        new ZendeLiaSqlParam("@dbName", cmbZendeLiaDatabase.Text, System.Data.DbType.String, false), 
                        new ZendeLiaSqlParam("@facDir", flp.FacDir, System.Data.DbType.String, false), 
                        new ZendeLiaSqlParam("@facName", flp.FacName, System.Data.DbType.String, false), 
                        new ZendeLiaSqlParam("@locName", flp.LocName, System.Data.DbType.String, false), 
                        new ZendeLiaSqlParam("@parName", flp.ParName, System.Data.DbType.String, false), 
                        new ZendeLiaSqlParam("@isHourly", flp.IsHourly, System.Data.DbType.Boolean, false), 
                        new ZendeLiaSqlParam("@resolution", resolution, System.Data.DbType.Int32, false), 
                        new ZendeLiaSqlParam("@summaryType", cmbSummaryType.SelectedIndex, System.Data.DbType.Int32, false), 
                        new ZendeLiaSqlParam("@autoCollect", chkbxAutoCollect.Checked, System.Data.DbType.Boolean, false));
                }
                // A failed write shows an error here and leaves the dialog as it is.
                if (!sql.Execute(query, parms))
                {
                    MessageBox.Show("Failed to save Link record to database.", "Save Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            // Recorded for FormClosing. Edit mode closes at once, while New mode stays open for
            // more links. Clearing the FLP text makes VerifyEntries disable Save until another FLP
            // is chosen, and statusLabel is shown after VerifyEntries because VerifyEntries hides
            // it.
            _dialogResult = DialogResult.OK;
            if (_mode == LinkSetupMode.Edit)
                Close();
            else
            {
                this.txtZendeLiaFLP.Text = "";
                VerifyEntries();
                this.statusLabel.Visible = true;
            }
        }

        /// <summary>
        /// Runs after the tag box loses focus and validates. btnHistorianTag.Tag holds the last tag
        /// the historian confirmed, so unchanged text is not checked again. TagExists may rewrite
        /// the tag through ref, and the returned form replaces both the text and that cached value.
        /// A failed check puts an error on the browse button, which makes VerifyEntries disable
        /// Save and testing, and returns focus with the text selected.
        /// </summary>
        private void txtHistorianTag_Validated(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(txtHistorianTag.Text) && !txtHistorianTag.Text.Equals(btnHistorianTag.Tag))
            {
                string tag = txtHistorianTag.Text;
                if (_mainForm.Historian.TagExists(ref tag))
                {
                    this.txtHistorianTag.Text = tag;
                    this.btnHistorianTag.Tag = tag;
                    this.errorProvider.SetError(this.btnHistorianTag, null);
                }
                else
                {
                    this.errorProvider.SetError(this.btnHistorianTag, "Invalid Tag");
                    txtHistorianTag.Focus();
                    txtHistorianTag.SelectAll();
                }
            }
            VerifyEntries();
        }

        /// <summary>
        /// Opens a single-selection picklist of historian tags. Its toolbar buttons show details or
        /// the current value for the highlighted row. A chosen row's Tag Name replaces the text
        /// box, but that assignment does not raise Validated, so btnHistorianTag.Tag is not updated
        /// here; the error on the button is cleared whenever tags were found.
        /// </summary>
        private void btnHistorianTag_Click(object sender, EventArgs e)
        {
            using (frmPicklist frm = new frmPicklist(false))
            {
                frm.Text = "Historian Tag Selection";
                frm.InfoText = string.Format("Select a single {0} tag from the list", EnumEx.GetDescription(_mainForm.Historian.HistorianType));
                frm.Help.SetHelpKeyword(frm, "Link_Setup.htm");
                frm.AddColumn("Server",       typeof(string),   false);
                frm.AddColumn("Tag Name",     typeof(string));
                frm.AddColumn("Description",  typeof(string));
                frm.AddColumn("Data Type",    typeof(string));

                frm.tsButton1.ToolTipText = "View link information";
                frm.tsButton1.Image = DevExpress.Images.ImageResourceCache.Default.GetImageById("info", DevExpress.Utils.Design.ImageSize.Size16x16, DevExpress.Utils.Design.ImageType.Office2013);
                frm.tsButton1.Text = "Link Info";
                frm.tsButton1.Click += new EventHandler(
                    (s, ea) =>
                    {
                        // Selection.r1 is the first row of the grid selection. Nothing opens
                        // without a valid selection.
                        if (frm.flexGrid.Selection.IsValid)
                        {
                            var tag = frm.flexGrid.Rows[frm.flexGrid.Selection.r1]["Tag Name"] as string;
                            using (frmTagInfo ti = new frmTagInfo(tag, _mainForm.Historian.GetInfoItems(tag)))
                                FormEx.ShowDialog(ti, this, null);
                        }
                    });

                frm.tsButton2.ToolTipText = "Retrieve current value";
                frm.tsButton2.Image = DevExpress.Images.ImageResourceCache.Default.GetImageById("convert", DevExpress.Utils.Design.ImageSize.Size16x16, DevExpress.Utils.Design.ImageType.Office2013);
                frm.tsButton2.Text = "Current Value";
                frm.tsButton2.Click += new EventHandler(
                    (s, ea) =>
                    {
                        if (frm.flexGrid.Selection.IsValid)
                        {
                            var tag = frm.flexGrid.Rows[frm.flexGrid.Selection.r1]["Tag Name"] as string;
                            if (!string.IsNullOrWhiteSpace(tag))
                            {
                                string date       = "";
                                string qual       = "";
                                string rawData    = "";
                                // A null snapshot still opens the result window, with empty date,
                                // quality and raw text.
                                HistorianData hd  = _mainForm.Historian.GetSnapshot(tag);
                                
                                //Set values accordingly
                                if (hd != null)
                                {
                                    date      = hd.Date.ToString(StaticMembers.dateTimeFormat);
                                    qual      = EnumEx.GetDescription(hd.Quality);
                                    rawData   = hd.ToString();
                                }
                                
                                //Show it
                                using (frmTestResult tr = new frmTestResult(tag, date, qual, rawData))
                                    tr.ShowDialog(this);
                            }
                        }
                    });

                frm.Shown += new EventHandler(
                    (s, ea) =>
                    {
                        // Sorting runs on Shown, after the dialog has its rows, and orders them by
                        // Tag Name ascending.
                        frm.flexGrid.Cols["Tag Name"].Sort = C1.Win.C1FlexGrid.SortFlags.Ascending;
                        frm.flexGrid.Sort(C1.Win.C1FlexGrid.SortFlags.UseColSort, 0, 1);
                    });

                List<string> tags = new List<string>();
                // Tag names are cached per historian server in the main form. A cached but empty
                // list counts as missing: the entry is removed, reloaded from the historian,
                // sorted and stored, so the next open reuses it.
                if (_mainForm.HistorianTags.ContainsKey(_mainForm.Historian.Server) && _mainForm.HistorianTags[_mainForm.Historian.Server].Count > 0)
                    tags = _mainForm.HistorianTags[_mainForm.Historian.Server].ToList();
                else
                {
                    _mainForm.HistorianTags.Remove(_mainForm.Historian.Server);
                    tags.AddRange(_mainForm.Historian.GetTagList());
                    tags.Sort();
                    _mainForm.HistorianTags.Add(_mainForm.Historian.Server, tags);
                }

                if (tags.Count > 0)
                {
                    // Details are fetched for all cached names in one call, and rows that fail
                    // IsValid are left out of the picklist.
                    foreach (TagInfo ti in _mainForm.Historian.GetTagInfo(tags.ToArray()))
                    {
                        if (ti.IsValid())
                            frm.AddRow(ti.Server, ti.Name, ti.Description, ti.DataType);
                    }
                    // Preselects the row whose Tag Name exactly equals the current text; the first
                    // match found wins.
                    frm.GridConstructed += new EventHandler(
                        (s, ea) =>
                        {
                            if (!string.IsNullOrWhiteSpace(txtHistorianTag.Text))
                            {
                                foreach (C1.Win.C1FlexGrid.Row row in frm.flexGrid.Rows)
                                {
                                    if (row["Tag Name"].Equals(txtHistorianTag.Text))
                                    {
                                        frm.flexGrid.Select(row.Index, 0, row.Index, frm.flexGrid.Cols.Count - 1, true);
                                        break;
                                    }
                                }
                            }
                        });
                    // The dialog is shown only when tags exist. With none, the button gets a "No
                    // tags found" error, which also disables Save and testing through
                    // VerifyEntries.
                    if (frm.ShowDialog(this) == DialogResult.OK && frm.SelectedRows.Count > 0)
                        txtHistorianTag.Text = frm.SelectedRows[0]["Tag Name"].ToString();
                }
                errorProvider.SetError(btnHistorianTag, tags.Count == 0 ? "No tags found" : null);
            }
            VerifyEntries();
        }

        /// <summary>
        /// Handles a server committed from the list. The browse item opens a server selection
        /// dialog: a returned server is added to the shared list if new, the combo is rebuilt
        /// sorted with the browse item last, and this handler calls itself so the new server goes
        /// through the named-server branch. A named server adds its cached database names, then the
        /// browse item, to the database combo.
        /// </summary>
        private void cmbZendeLiaServer_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // -1 means the selection was cleared; the else branch then empties the database list
            // and forgets _prevServer.
            if (cmbZendeLiaServer.SelectedIndex >= 0) // user actually picked something
            {
                if (!cmbZendeLiaServer.SelectedItem.Equals(_prevServer))  // user selected a new server
                {
                    string server = cmbZendeLiaServer.Items[cmbZendeLiaServer.SelectedIndex].ToString();
                    if (server.Equals(_browseText))
                    {
                        // The browse item is deselected before the dialog opens so it is never
                        // left as the chosen server. The wait cursor is reset by the dialog's
                        // Shown event.
                        cmbZendeLiaServer.SelectedIndex = -1;
                        cmbZendeLiaServer.DroppedDown = false;
                        this.Cursor = Cursors.WaitCursor;
                        using (frmServerSelect frm = new frmServerSelect(_prevServer))
                        {
                            frm.Shown += new EventHandler((s, ea) => { this.Cursor = Cursors.Default; });
                            if (frm.ShowDialog(this) == DialogResult.OK)
                            {
                                if (_mainForm.ZendeLiaServers.Contains(frm.Server))
                                    cmbZendeLiaServer.SelectedItem = frm.Server;
                                else
                                {
                                    _mainForm.ZendeLiaServers.Add(frm.Server);
                                    cmbZendeLiaServer.Items.Clear();
                                    List<string> LocalServers = _mainForm.ZendeLiaServers.ToList();
                                    LocalServers.Sort();
                                    this.cmbZendeLiaServer.Items.AddRange(LocalServers.ToArray());
                                    this.cmbZendeLiaServer.Items.Add(_browseText);
                                    cmbZendeLiaServer.SelectedItem = frm.Server;
                                }
                                // The recursive call sees the returned server. Unless that equals
                                // _prevServer, it continues in the named-server branch and fills
                                // the database combo.
                                cmbZendeLiaServer_SelectionChangeCommitted(null, new EventArgs());
                            }
                            else  // didn't get a server back
                            {
                                // On cancel the previous server is reselected by prefix match, or
                                // nothing is selected when there was no previous server.
                                if (string.IsNullOrWhiteSpace(_prevServer))
                                    cmbZendeLiaServer.SelectedIndex = -1;
                                else
                                    cmbZendeLiaServer.SelectedIndex = cmbZendeLiaServer.FindString(_prevServer);
                            }
                        }
                    }
                    else
                    {
                        if (_mainForm.ZendeLiaDatabases.ContainsKey(server))
                        {
                            List<string> LocalDatabases = _mainForm.ZendeLiaDatabases[server].ToList();
                            LocalDatabases.Sort();
                            this.cmbZendeLiaDatabase.Items.AddRange(LocalDatabases.ToArray());
                        }
                        this.cmbZendeLiaDatabase.Items.Add(_browseText);
                    }
                    // _prevServer changes only while a real item remains selected after the
                    // branches above.
                    if (cmbZendeLiaServer.SelectedIndex >= 0)
                        _prevServer = cmbZendeLiaServer.Text;
                }
            }
            else
            {
                _prevServer = null;
                cmbZendeLiaDatabase.Items.Clear();
            }
            VerifyEntries();
        }

        /// <summary>
        /// Runs when focus leaves the server combo, and it rebuilds the database list. A typed name
        /// is upper-cased, pinged and tested for a SQL connection. On success it joins the shared
        /// server list, is selected, and gets a database cache entry if it had none, and the
        /// earlier database is reselected when still present. An empty server clears the database
        /// and FLP text. A failed ping returns early, so the browse item is not appended on that
        /// path.
        /// </summary>
        private void cmbZendeLiaServer_Validated(object sender, EventArgs e)
        {
            // Captured before Items.Clear, which drops the current selection.
            string prevDB = cmbZendeLiaDatabase.SelectedIndex >= 0 ? cmbZendeLiaDatabase.Text : "";
            cmbZendeLiaDatabase.Items.Clear();
            if (!string.IsNullOrWhiteSpace(cmbZendeLiaServer.Text))
            {
                // The shared list and the cache receive the upper-case name; typing "srv1" stores
                // "SRV1".
                string server = cmbZendeLiaServer.Text.ToUpper();
                try
                {
                    // The timeout is 3000 ms. Only a thrown exception stops here. A reply with
                    // a non-success status still goes on to the SQL connection test.
                    new System.Net.NetworkInformation.Ping().Send(server, 3000);
                }
                catch (System.Exception)  // couldn't ping the server
                {
                    this.cmbZendeLiaServer.Focus();
                    this.cmbZendeLiaServer.SelectAll();
                    errorProvider.SetError(this.cmbZendeLiaServer, "Cannot ping the server");
                    return;
                }
                // A failed connection test keeps focus on the combo with an error, yet still
                // continues below, leaving the database combo with only the browse item.
                if (!Sql.TestConnection(StaticMembers.providerType, server))  // database not available
                {
                    this.cmbZendeLiaServer.Focus();
                    this.cmbZendeLiaServer.SelectAll();
                    errorProvider.SetError(this.cmbZendeLiaServer, "Cannot connect to server");
                }
                else  // able to establish sql connection
                {
                    errorProvider.SetError(this.cmbZendeLiaServer, null);
                    if (!_mainForm.ZendeLiaServers.Contains(server))
                    {
                        _mainForm.ZendeLiaServers.Add(server);
                        List<string> LocalServers = _mainForm.ZendeLiaServers.ToList();
                        LocalServers.Sort();
                        cmbZendeLiaServer.Items.Clear();
                        this.cmbZendeLiaServer.Items.AddRange(LocalServers.ToArray());
                        this.cmbZendeLiaServer.Items.Add(_browseText);
                    }
                    // FindString picks the first item that begins with the name. With both SRV and
                    // SRV2 listed, the sorted order puts SRV first, so SRV is selected.
                    cmbZendeLiaServer.SelectedIndex = cmbZendeLiaServer.FindString(server);
                    if (_mainForm.ZendeLiaDatabases.ContainsKey(server))
                    {
                        List<string> LocalDatabases = _mainForm.ZendeLiaDatabases[server].ToList();
                        LocalDatabases.Sort();
                        this.cmbZendeLiaDatabase.Items.AddRange(LocalDatabases.ToArray());
                    }
                    else
                        _mainForm.ZendeLiaDatabases.Add(server, new List<string>());
                    if (!string.IsNullOrEmpty(prevDB))
                        cmbZendeLiaDatabase.SelectedIndex = cmbZendeLiaDatabase.FindString(prevDB);
                }
            }
            else
            {
                cmbZendeLiaDatabase.SelectedIndex = -1;
                cmbZendeLiaDatabase.Text = "";
                txtZendeLiaFLP.Text = "";
            }
            // _prevServer follows the combo text here, including an empty string when the box was
            // cleared.
            _prevServer = cmbZendeLiaServer.Text;
            cmbZendeLiaDatabase.Items.Add(_browseText);
            VerifyEntries();
        }

        /// <summary>
        /// Handles a database committed from the list, and needs a selected server as well. The
        /// browse item opens a database dialog that may also switch the server; its database list
        /// replaces that server's cache and the combo, the returned database is selected, and the
        /// handler calls itself. A named database is checked for a historian license. With a
        /// license, the FLP button is enabled and the server/database FLP list is loaded into the
        /// shared cache if it is missing or empty.
        /// </summary>
        private void cmbZendeLiaDatabase_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (cmbZendeLiaServer.SelectedIndex >= 0 && cmbZendeLiaDatabase.SelectedIndex >= 0) // user actually picked something
            {
                if (!cmbZendeLiaDatabase.SelectedItem.Equals(_prevDB))  // user selected a new database
                {
                    string server = cmbZendeLiaServer.Text;
                    string database = cmbZendeLiaDatabase.Items[cmbZendeLiaDatabase.SelectedIndex].ToString();
                    if (database.Equals(_browseText))
                    {
                        cmbZendeLiaDatabase.SelectedIndex = -1;
                        cmbZendeLiaDatabase.DroppedDown = false;
                        this.Cursor = Cursors.WaitCursor;
                        using (frmDBSelect frm = new frmDBSelect(_mainForm, server))
                        {
                            frm.Shown += new EventHandler((s, ea) => { this.Cursor = Cursors.Default; });
                            if (frm.ShowDialog(this) == DialogResult.OK)
                            {
                                // The dialog can return a different server. The comparison ignores
                                // case, so only a real change switches the server combo and runs
                                // its commit handler, which updates _prevServer and the database
                                // list.
                                if (!frm.Server.Equals(server, StringComparison.OrdinalIgnoreCase))
                                {
                                    server = frm.Server;
                                    if (!_mainForm.ZendeLiaServers.Contains(server))
                                    {
                                        _mainForm.ZendeLiaServers.Add(server);
                                        cmbZendeLiaServer.Items.Clear();
                                        List<string> LocalServers = _mainForm.ZendeLiaServers.ToList();
                                        LocalServers.Sort();
                                        this.cmbZendeLiaServer.Items.AddRange(LocalServers.ToArray());
                                        this.cmbZendeLiaServer.Items.Add(_browseText);
                                    }
                                    cmbZendeLiaServer.SelectedIndex = cmbZendeLiaServer.FindString(server);
                                    cmbZendeLiaServer_SelectionChangeCommitted(null, new EventArgs());
                                }
                                // The server's cached list is replaced, not merged, with the names
                                // listed in the dialog.
                                if (_mainForm.ZendeLiaDatabases.ContainsKey(server))
                                    _mainForm.ZendeLiaDatabases[server].Clear();
                                else
                                    _mainForm.ZendeLiaDatabases.Add(server, new List<string>());
                                foreach (DatabaseItem item in frm.DatabaseList)
                                    _mainForm.ZendeLiaDatabases[server].Add(item.Name);
                                cmbZendeLiaDatabase.Items.Clear();
                                List<string> LocalDatabases = _mainForm.ZendeLiaDatabases[server].ToList();
                                LocalDatabases.Sort();
                                this.cmbZendeLiaDatabase.Items.AddRange(LocalDatabases.ToArray());
                                this.cmbZendeLiaDatabase.Items.Add(_browseText);
                                cmbZendeLiaDatabase.SelectedItem = frm.Database;
                                cmbZendeLiaDatabase_SelectionChangeCommitted(null, new EventArgs());
                            }
                        }
                    }
                    else  // user selected to use database
                    {
                        // Disabled first so it stays off when the license check fails.
                        btnZendeLiaFLP.Enabled = false;
                        if (Sql.DBHasHistorianLicense(StaticMembers.providerType, server, database, _mainForm.Historian.HistorianType))
                        {
                            btnZendeLiaFLP.Enabled = true;
                            errorProvider.SetError(this.cmbZendeLiaDatabase, null);

                            // The FLP cache key is the exact server and database strings. Tuple
                            // equality compares strings case-sensitively, so "db" and "DB" are
                            // separate entries.
                            Tuple<string, string> key = new Tuple<string, string>(server, database);
                            // A cached but empty list is treated as missing and queried again, so
                            // a database without FLPs is read again on every commit.
                            if (_mainForm.ZendeLiaFLPs.ContainsKey(key) && _mainForm.ZendeLiaFLPs[key].Count > 0)
                            {
                                errorProvider.SetError(btnZendeLiaFLP, null);
                            }
                            else
                            {
                                _mainForm.ZendeLiaFLPs.Remove(key);
                                List<FLP> FLPs = new List<FLP>();
                                // Each LP row is joined to its Facility by directory. The casts
                                // below need non-null ParDecimal, Hourly, LowerLimit, UpperLimit
                                // and Protected values that unbox to int, bool and double; any
                                // other type throws an InvalidCastException.
                                string query = "SELECT t1.FacDir, t2.FacName, LocName, ParName, ParDecimal, Hourly, LowerLimit," +
                                               "       UpperLimit, Protected FROM LP AS t1 INNER JOIN Facility AS t2 ON t2.Directory = t1.FacDir";
                                using (Sql sql = new Sql(StaticMembers.providerType, server, database, true))
                                {
                                    foreach (System.Data.DataRow dr in sql.ReadDataTable(query).Rows)
                                    {
                                        FLP flp = new FLP();
                                        flp.FacDir = dr["FacDir"].ToString();
                                        flp.FacName = dr["FacName"].ToString();
                                        flp.LocName = dr["LocName"].ToString();
                                        flp.ParName = dr["ParName"].ToString();
                                        flp.Decimal = (int)dr["ParDecimal"];
                                        flp.IsHourly = (bool)dr["Hourly"];
                                        flp.LowerLimit = (double)dr["LowerLimit"];
                                        flp.UpperLimit = (double)dr["UpperLimit"];
                                        flp.Protected = (bool)dr["Protected"];
                                        FLPs.Add(flp);
                                    }
                                    // Sorted with FLP's own comparison before caching. An empty
                                    // result puts "No FLPs found" on the FLP button.
                                    FLPs.Sort();
                                    _mainForm.ZendeLiaFLPs.Add(key, FLPs);
                                    errorProvider.SetError(btnZendeLiaFLP, FLPs.Count == 0 ? "No FLPs found" : null);
                                }
                            }
                            // A current FLP that is not in this database's list has its text
                            // cleared, so VerifyEntries disables Save until a matching FLP is
                            // picked; the Tag itself is left in place.
                            if (!_mainForm.ZendeLiaFLPs[key].Contains(txtZendeLiaFLP.Tag))
                                txtZendeLiaFLP.Text = "";
                        }
                        else  // not a license database
                        {
                            errorProvider.SetError(this.cmbZendeLiaDatabase, "Unknown license database");
                        }
                    }
                    // _prevDB is updated only when a real database remains selected after the
                    // branches above.
                    if (cmbZendeLiaDatabase.SelectedIndex >= 0)
                        _prevDB = cmbZendeLiaDatabase.SelectedItem as string;
                }
            }
            else
            {
                // Without both a server and a database selected, the FLP text is set to null,
                // which the TextBox shows as empty.
                _prevDB = null;
                txtZendeLiaFLP.Text = null;
            }
            VerifyEntries();
        }

        /// <summary>
        /// Runs when focus leaves the database combo, and it handles typed names. The upper-cased
        /// name must appear in the server's database list; it is then added to the cache and the
        /// combo if new, and selected, and the same license check and FLP cache fill as in the
        /// commit handler follow. A database that is not listed keeps focus on the combo with an
        /// error, and an empty box clears the FLP text.
        /// </summary>
        private void cmbZendeLiaDatabase_Validated(object sender, EventArgs e)
        {
            if (cmbZendeLiaServer.SelectedIndex >= 0 && !string.IsNullOrWhiteSpace(cmbZendeLiaDatabase.Text))
            {
                string server = cmbZendeLiaServer.Text;
                string database = cmbZendeLiaDatabase.Text.ToUpper();

                if (!Sql.TestConnection(StaticMembers.providerType, server))  // database not available
                {
                    this.cmbZendeLiaServer.Focus();
                    this.cmbZendeLiaServer.SelectAll();
                    errorProvider.SetError(this.cmbZendeLiaServer, "Cannot connect to server");
                }
                else if (Sql.GetDatabaseNamesList(StaticMembers.providerType, server).Contains(database))  // able to establish sql connection
                {
                    errorProvider.SetError(this.cmbZendeLiaServer, null);
                    // The cache is indexed directly, so this server's entry must already exist.
                    // cmbZendeLiaServer_Validated adds an empty one when it is missing.
                    if (!_mainForm.ZendeLiaDatabases[server].Contains(database))
                    {
                        _mainForm.ZendeLiaDatabases[server].Add(database);
                        List<string> LocalDatabases = _mainForm.ZendeLiaDatabases[server].ToList();
                        LocalDatabases.Sort();
                        cmbZendeLiaDatabase.Items.Clear();
                        this.cmbZendeLiaDatabase.Items.AddRange(LocalDatabases.ToArray());
                        this.cmbZendeLiaDatabase.Items.Add(_browseText);
                    }
                    cmbZendeLiaDatabase.SelectedIndex = cmbZendeLiaDatabase.FindString(database);
                    btnZendeLiaFLP.Enabled = false;
                    // Without a license for the current historian type, the database gets an
                    // "Unknown license database" error and the FLP button stays disabled.
                    if (Sql.DBHasHistorianLicense(StaticMembers.providerType, server, database, _mainForm.Historian.HistorianType))
                    {
                        btnZendeLiaFLP.Enabled = true;
                        errorProvider.SetError(this.cmbZendeLiaDatabase, null);
                        Tuple<string, string> key = new Tuple<string, string>(server, database);
                        if (_mainForm.ZendeLiaFLPs.ContainsKey(key) && _mainForm.ZendeLiaFLPs[key].Count > 0)
                        {
                            errorProvider.SetError(btnZendeLiaFLP, null);
                        }
                        else
                        {
                            _mainForm.ZendeLiaFLPs.Remove(key);
                            List<FLP> FLPs = new List<FLP>();
                            string query = "SELECT t1.FacDir, t2.FacName, LocName, ParName, ParDecimal, Hourly, LowerLimit," +
                                           "       UpperLimit, Protected FROM LP AS t1 INNER JOIN Facility AS t2 ON t2.Directory = t1.FacDir";
                            using (Sql sql = new Sql(StaticMembers.providerType, server, database, true))
                            {
                                foreach (System.Data.DataRow dr in sql.ReadDataTable(query).Rows)
                                {
                                    FLP flp = new FLP();
                                    flp.FacDir = dr["FacDir"].ToString();
                                    flp.FacName = dr["FacName"].ToString();
                                    flp.LocName = dr["LocName"].ToString();
                                    flp.ParName = dr["ParName"].ToString();
                                    flp.Decimal = (int)dr["ParDecimal"];
                                    flp.IsHourly = (bool)dr["Hourly"];
                                    flp.LowerLimit = (double)dr["LowerLimit"];
                                    flp.UpperLimit = (double)dr["UpperLimit"];
                                    flp.Protected = (bool)dr["Protected"];
                                    FLPs.Add(flp);
                                }
                                FLPs.Sort();
                                _mainForm.ZendeLiaFLPs.Add(key, FLPs);
                                errorProvider.SetError(btnZendeLiaFLP, FLPs.Count == 0 ? "No FLPs found" : null);
                            }
                        }
                    }
                    else
                        errorProvider.SetError(this.cmbZendeLiaDatabase, "Unknown license database");
                }
                else  // unable to connect
                {
                    this.cmbZendeLiaDatabase.Focus();
                    this.cmbZendeLiaDatabase.SelectAll();
                    errorProvider.SetError(this.cmbZendeLiaDatabase, "Database does not exist");
                }
            }
            if (string.IsNullOrWhiteSpace(cmbZendeLiaDatabase.Text))
                txtZendeLiaFLP.Text = "";
            VerifyEntries();
        }

        /// <summary>
        /// Opens the FLP picklist for the selected server and database. It uses the cached list
        /// whenever the key exists, even when that list is empty, and otherwise queries the
        /// database and caches the result. A chosen row becomes the FLP in txtZendeLiaFLP.Tag, the
        /// resolution is set to Hourly or Daily to match the row's hourly flag, and the summary
        /// type is reset to Avg.
        /// </summary>
        private void btnZendeLiaFLP_Click(object sender, EventArgs e)
        {
            if (cmbZendeLiaServer.SelectedIndex >= 0 && cmbZendeLiaDatabase.SelectedIndex >= 0)
            {
                string server = cmbZendeLiaServer.Text;
                string database = cmbZendeLiaDatabase.Text;

                using (frmPicklist frm = new frmPicklist(false))
                {
                    frm.Text = "Facility/Location/Parameter Selection";
                    frm.InfoText = string.Format("Select a single F:L:P combination from the '{0}' database list", cmbZendeLiaDatabase.Text);
                    frm.Help.SetHelpKeyword(frm, "Link_Setup.htm");
                    frm.AddColumn("Directory",  typeof(string));
                    frm.AddColumn("Facility",   typeof(string));
                    frm.AddColumn("Location",   typeof(string));
                    frm.AddColumn("Parameter",  typeof(string));
                    frm.AddColumn("Hourly",     typeof(bool));

                    frm.tsButton1.ToolTipText = "Refresh records from database";
                    frm.tsButton1.Image = DevExpress.Images.ImageResourceCache.Default.GetImageById("reset", DevExpress.Utils.Design.ImageSize.Size16x16, DevExpress.Utils.Design.ImageType.Office2013);
                    frm.tsButton1.Text = "Refresh";
                    // Refresh replaces the cache entry and the grid rows. The local FLPs list
                    // captured here is not replaced, so the error set after the dialog reflects
                    // the list present when it opened.
                    frm.tsButton1.Click += new EventHandler(
                        (s, ea) =>
                        {
                            RefreshFLPPicklistFromDatabase(frm, server, database);
                        });
                    var FLPs = new List<FLP>();
                    var key = new Tuple<string, string>(server, database);
                    if (_mainForm.ZendeLiaFLPs.ContainsKey(key))
                        FLPs = _mainForm.ZendeLiaFLPs[key];
                    else
                    {
                        using (Sql sql = new Sql(StaticMembers.providerType, server, database, true))
                        {
                            string query = "SELECT t1.FacDir, t2.FacName, LocName, ParName, ParDecimal, Hourly, LowerLimit," +
                                           "       UpperLimit, Protected FROM LP AS t1 INNER JOIN Facility AS t2 ON t2.Directory = t1.FacDir";
                            foreach (System.Data.DataRow dr in sql.ReadDataTable(query).Rows)
                            {
                                FLP flp = new FLP();
                                flp.FacDir = dr["FacDir"].ToString();
                                flp.FacName = dr["FacName"].ToString();
                                flp.LocName = dr["LocName"].ToString();
                                flp.ParName = dr["ParName"].ToString();
                                flp.Decimal = (int)dr["ParDecimal"];
                                flp.IsHourly = (bool)dr["Hourly"];
                                flp.LowerLimit = (double)dr["LowerLimit"];
                                flp.UpperLimit = (double)dr["UpperLimit"];
                                flp.Protected = (bool)dr["Protected"];
                                FLPs.Add(flp);
                            }
                            FLPs.Sort();
                            _mainForm.ZendeLiaFLPs.Add(key, FLPs);
                        }
                    }
                    // An empty list skips the dialog entirely and leaves an error on the button.
                    if (FLPs.Count > 0)
                    {
                        foreach (FLP flp in FLPs)
                            frm.AddRow(flp.FacDir, flp.FacName, flp.LocName, flp.ParName, flp.IsHourly);
                        frm.GridConstructed += new EventHandler(
                            (s, ea) =>
                            {
                                if (!string.IsNullOrWhiteSpace(txtZendeLiaFLP.Text))
                                {
                                    // The current text is split on ':' and must give exactly three
                                    // parts. The first part is matched against the facility name
                                    // or the upper-cased directory, then location and parameter
                                    // must be equal, and the first matching row is selected. Any
                                    // other part count leaves nothing preselected.
                                    string[] data = txtZendeLiaFLP.Text.Split(new char[] { ':' });
                                    if (data.Length == 3)
                                    {
                                        foreach (C1.Win.C1FlexGrid.Row row in frm.flexGrid.Rows)
                                        {
                                            if (row["Facility"].Equals(data[0]) || row["Directory"].ToString().ToUpper().Equals(data[0]))
                                            {
                                                if (row["Location"].Equals(data[1]) && row["Parameter"].Equals(data[2]))
                                                {
                                                    frm.flexGrid.Select(row.Index, 0, row.Index, frm.flexGrid.Cols.Count - 1, true);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            });
                        if (frm.ShowDialog(this) == DialogResult.OK && frm.SelectedRows.Count > 0)
                        {
                            // Only the picker's five columns are copied, so Decimal, the limits
                            // and Protected are not set on this FLP.
                            var row = frm.SelectedRows[0];
                            FLP flp = new FLP();
                            flp.FacDir = row["Directory"].ToString();
                            flp.FacName = row["Facility"].ToString();
                            flp.LocName = row["Location"].ToString();
                            flp.ParName = row["Parameter"].ToString();
                            flp.IsHourly = (bool)row["Hourly"];
                            txtZendeLiaFLP.Text = flp.ToString();
                            txtZendeLiaFLP.Tag = flp;
                            // Reset first so that an unmatched resolution leaves no Tag. For an
                            // hourly row, the Hourly item is selected, the loop below finds that
                            // description again, reruns the resolution check and stores
                            // (int)Resolution.Hourly in the Tag.
                            cmbResolution.Tag = null;
                            if ((bool)row["Hourly"])
                            {
                                cmbResolution.SelectedIndex = cmbResolution.FindStringExact(EnumEx.GetDescription(Resolution.Hourly));
                                CheckLPResolutionError(flp, Resolution.Hourly);
                            }
                            else
                            {
                                cmbResolution.SelectedIndex = cmbResolution.FindStringExact(EnumEx.GetDescription(Resolution.Daily));
                                CheckLPResolutionError(flp, Resolution.Daily);
                            }
                            if (cmbResolution.SelectedIndex >= 0)
                            {
                                foreach (Enum item in Enum.GetValues(typeof(Resolution)))
                                {
                                    if (EnumEx.GetDescription(item).Equals(cmbResolution.Text))
                                    {
                                        if (txtZendeLiaFLP.Tag is FLP)
                                            CheckLPResolutionError((FLP)txtZendeLiaFLP.Tag, (Resolution)item);
                                        cmbResolution.Tag = (int)(Resolution)item;
                                        break;
                                    }
                                }
                            }
                            // Assigning by index relies on the summary combo following enum order,
                            // as in Load.
                            cmbSummaryType.SelectedIndex = (int)SummaryType.Avg;
                        }
                    }
                    errorProvider.SetError(btnZendeLiaFLP, FLPs.Count == 0 ? "No FLPs found" : null);
                }
            }
            VerifyEntries();
        }

        /// <summary>
        /// cmbResolution.Tag is cleared and then set again to the matching enum value, so
        /// VerifyEntries judges the current choice. With an FLP present, CheckLPResolutionError
        /// marks the combo when Daily is chosen for an hourly FLP, or a non-Daily value for a daily
        /// one.
        /// </summary>
        private void cmbResolution_SelectionChangeCommitted(object sender, EventArgs e)
        {
            cmbResolution.Tag = null;
            if (cmbResolution.SelectedIndex >= 0)
            {
                foreach (Enum item in Enum.GetValues(typeof(Resolution)))
                {
                    if (EnumEx.GetDescription(item).Equals(cmbResolution.Text))
                    {
                        if (txtZendeLiaFLP.Tag is FLP)
                            CheckLPResolutionError((FLP)txtZendeLiaFLP.Tag, (Resolution)item);
                        cmbResolution.Tag = (int)(Resolution)item;
                        break;
                    }
                }
            }
            VerifyEntries();
        }

        /// <summary>
        /// Only a warning: choosing SummaryType.None shows the message but keeps the choice.
        /// </summary>
        private void cmbSummaryType_SelectionChangeCommitted(object sender, EventArgs e)
        {
            string text = cmbSummaryType.SelectedItem as string;
            if (!string.IsNullOrWhiteSpace(text) && text.Equals(EnumEx.GetDescription(SummaryType.None)))
            {
                using (new CenterWinDialog(this))
                    MessageBox.Show("This option is intended to be used only for summary tags that produce a single value for each resolution period (daily or hourly).  If the selected tag produces more than one value per resolution period, you should select one of the other summary options.", "Important!", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            VerifyEntries();
        }

        /// <summary>
        /// A cancelled calendar returns default(DateTime) and changes nothing. A picked start is
        /// kept only when the end box parses to default(DateTime) or falls on or after it;
        /// otherwise the start box is emptied. For example, an end on day 10 with a start picked on
        /// day 12 leaves the start empty.
        /// </summary>
        private void atbStartDate_OnButtonClick(object sender, EventArgs e)
        {
            //Bring up calendar
            DateTime result = PromptForDate();

            //Do something with result
            if (result != default(DateTime))
            {
                DateTime endDate = StringEx.ToDateTime(atbEndDate.Text, false);
                if (endDate == default(DateTime) || endDate >= result)
                    atbStartDate.Text = result.ToString(StaticMembers.dateFormat);
                else
                    atbStartDate.Text = "";
            }
        }

        /// <summary>
        /// Mirror of the start check: the end is kept when it falls on or after the parsed start. A
        /// start that parses to default(DateTime) compares as the earliest value, so any end is
        /// accepted then.
        /// </summary>
        private void atbEndDate_OnButtonClick(object sender, EventArgs e)
        {
            //Bring up calendar
            DateTime result = PromptForDate();

            //Do something with result
            if (result != default(DateTime))
            {
                if (StringEx.ToDateTime(atbStartDate.Text, false) <= result)
                    atbEndDate.Text = result.ToString(StaticMembers.dateFormat);
                else
                    atbEndDate.Text = "";
            }
        }

        /// <summary>
        /// Fetches values for the current tag and date range into the list. Moving focus to the
        /// list first lets the previously focused control's Validated handler run before the fields
        /// are read. It returns without fetching unless the historian is connected, both dates are
        /// filled and parse, and server, database, resolution and summary type all have selections.
        /// </summary>
        private void tsbtnTest_Click(object sender, EventArgs e)
        {
            listView.Focus();  // remove the focus
            lblNumValues.Text = "";
            lblFetchTime.Text = "";

            if (!_mainForm.Historian.IsConnected())
            {
                MessageBox.Show("Connection to " + EnumEx.GetDescription(_mainForm.Historian.HistorianType) + " server has been lost.\nPlease reconnect using the login function.", "Connection Lost", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (!string.IsNullOrEmpty(atbStartDate.Text) && !string.IsNullOrEmpty(atbEndDate.Text) &&
                 cmbZendeLiaServer.SelectedIndex >= 0 && cmbZendeLiaDatabase.SelectedIndex >= 0 &&
                 cmbResolution.SelectedIndex >= 0 && cmbSummaryType.SelectedIndex >= 0)
            {
                DateTime startDate = StringEx.ToDateTime(atbStartDate.Text, false);
                DateTime endDate   = StringEx.ToDateTime(atbEndDate.Text, false);
                if (!startDate.Equals(default(DateTime)) && !endDate.Equals(default(DateTime)))
                {
                    listView.Items.Clear();
                    listView.Refresh();

                    // The list is already cleared; an end before the start empties the end box and
                    // stops.
                    if (endDate < startDate)
                    {
                        atbEndDate.Text = "";
                        return;
                    }
                    // Disabling the whole form blocks input during the synchronous fetch, and
                    // finally restores the cursor and the enabled state even after an error.
                    this.Enabled = false;
                    this.Cursor = Cursors.WaitCursor;
                    try
                    {
                        string tag        = txtHistorianTag.Text;
                        // The resolution comes from cmbResolution.Tag, the enum value the
                        // resolution handlers and Load store, not from the combo text.
                        Resolution resolution  = (Resolution)cmbResolution.Tag;
                        SummaryType summaryType = (SummaryType)cmbSummaryType.SelectedIndex;
                        DateTime sDate      = startDate.Date;
                        // The range covers whole days: it starts at midnight of the start date and
                        // ends at the midnight after the end date. With start and end both on day
                        // 5, it asks for day 5 00:00 to day 6 00:00.
                        DateTime eDate      = endDate.Date.AddDays(1); //Just adding the day

                        List<HistorianData> values = _mainForm.Historian.GetValues(tag, sDate, eDate, resolution, summaryType, true);
                        // Items are built into an array and added in one AddRange call rather than
                        // one at a time.
                        ListViewItem[] items = new ListViewItem[values.Count];
                        for (int i=0; i<values.Count; i++)
                        {
                            HistorianData data = values[i];
                            ListViewItem item = new ListViewItem(new string[]
                            {
                                data.Date.ToString(StaticMembers.dateTimeFormat),
                                data.Value == null ? "" : data.Value.ToString(),
                                data.Quality.ToString()
                            });
                            items[i] = item;
                        }
                        this.listView.Items.AddRange(items);
                        lblNumValues.Text = string.Format("# Values:  {0}", listView.Items.Count);

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("An error occurred while fetching data:\n\n" + ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    finally
                    {
                        this.Cursor = Cursors.Default;
                        this.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// On right-click, the row under the pointer becomes the only selection unless it is
        /// already selected, so right-clicking inside a multi-row selection keeps it. A fresh
        /// context menu is built each time so that Copy and Copy as CSV are enabled only when rows
        /// are selected.
        /// </summary>
        private void listView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right && listView.Enabled && listView.Items.Count > 0)
            {
                var item = listView.GetItemAt(e.Location.X, e.Location.Y);
                if (item != null && !item.Selected)
                {
                    listView.SelectedIndices.Clear();
                    item.Selected = true;
                    listView.Invalidate();
                }

                listView.ContextMenu                = new ContextMenu();
                MenuItem menuItem                   = new MenuItem("Copy", new EventHandler(listView_Copy));
                menuItem.Enabled                    = listView.SelectedIndices.Count > 0;
                listView.ContextMenu.MenuItems.Add(menuItem);
                
                menuItem                            = new MenuItem("Copy as CSV", new EventHandler(listView_CopyAsCSV));
                menuItem.Enabled                    = listView.SelectedIndices.Count > 0;
                listView.ContextMenu.MenuItems.Add(menuItem);

                menuItem                            = new MenuItem("Select All", new EventHandler(listView_SelectAll));
                menuItem.Enabled                    = listView.Items.Count > 0;
                listView.ContextMenu.MenuItems.Add(menuItem);
            }
        }

        /// <summary>
        /// Copies the selected rows, in index order, as comma-joined Date, Value and Quality, with
        /// rows joined by "\n". No header line is added and no field is quoted.
        /// </summary>
        private void listView_Copy(object sender, EventArgs e)
        {
            System.Text.StringBuilder data = new System.Text.StringBuilder();
            foreach (int index in this.listView.SelectedIndices)
            {
                if (data.Length > 0)
                    data.Append("\n");
                string lineItem = string.Format("{0},{1},{2}", listView.Items[index].SubItems[0].Text, listView.Items[index].SubItems[1].Text, listView.Items[index].SubItems[2].Text);
                data.Append(lineItem);
            }
            Clipboard.SetText(data.ToString(), TextDataFormat.Text);
        }

        /// <summary>
        /// Uses the same row format as Copy but puts a header line first and writes to a file the
        /// user chooses. Nothing is written when the save dialog is cancelled; StreamWriter
        /// replaces an existing file once the dialog's overwrite prompt is accepted.
        /// </summary>
        private void listView_CopyAsCSV(object sender, EventArgs e)
        {
            List<string> data = new List<string>();
            data.Add("Date,Value,Quality");
            foreach (int index in this.listView.SelectedIndices)
            {                
                string lineItem = string.Format("{0},{1},{2}", listView.Items[index].SubItems[0].Text, listView.Items[index].SubItems[1].Text, listView.Items[index].SubItems[2].Text);
                data.Add(lineItem);
            }

            using(SaveFileDialog dialog             = new SaveFileDialog())
            {
                dialog.AddExtension                 = true;
                dialog.DefaultExt                   = ".csv";
                dialog.FileName                     = "data.csv";
                dialog.Filter                       = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*";
                dialog.InitialDirectory             = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                dialog.OverwritePrompt              = true;
                dialog.ShowHelp                     = false;
                dialog.SupportMultiDottedExtensions = false;
                dialog.Title                        = "Save data as CSV file";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(dialog.FileName))
                    {
                        foreach (string line in data)
                        {
                            sw.WriteLine(line);                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Selects every row by index, then refreshes so the highlight shows at once.
        /// </summary>
        private void listView_SelectAll(object sender, EventArgs e)
        {
            this.listView.SelectedIndices.Clear();
            for (int i = 0; i < listView.Items.Count; i++)
                listView.SelectedIndices.Add(i);
            this.listView.Refresh();
        }

        /// <summary>
        /// Recomputes control states from the entries. valid needs a tag with no error on the tag
        /// button and gates the test controls. validF also needs server, database, FLP text,
        /// resolution and summary type, and gates Save. When both an FLP and an int resolution are
        /// present, the resolution must fit: Daily only with a daily FLP, any other resolution only
        /// with an hourly one, so an hourly FLP with Daily gives false. Hiding statusLabel clears
        /// the save confirmation on the next change.
        /// </summary>
        private void VerifyEntries()
        {
            this.statusLabel.Visible = false;
            bool valid = !string.IsNullOrWhiteSpace(txtHistorianTag.Text) && string.IsNullOrWhiteSpace(errorProvider.GetError(this.btnHistorianTag));
            bool validF = valid;
            validF = validF && cmbZendeLiaServer.SelectedIndex >= 0;  // something is selected
            validF = validF && cmbZendeLiaDatabase.SelectedIndex >= 0;
            validF = validF && !string.IsNullOrWhiteSpace(txtZendeLiaFLP.Text);
            validF = validF && cmbResolution.SelectedIndex >= 0;
            validF = validF && cmbSummaryType.SelectedIndex >= 0;
            if (txtZendeLiaFLP.Tag is FLP && cmbResolution.Tag is int)
            {
                var flp = (FLP)txtZendeLiaFLP.Tag;
                var res = (Resolution)(int)cmbResolution.Tag;
                validF = validF && ((res == Resolution.Daily && !flp.IsHourly) || (res != Resolution.Daily && flp.IsHourly));
            }
            this.btnSave.Enabled = validF;
            atbStartDate.Enabled = valid;
            atbEndDate.Enabled = valid;
            btnTest.Enabled = valid;
            listView.Enabled = valid;
        }

        /// <summary>
        /// Sets or clears the error on the resolution combo using the same hourly/daily rule that
        /// VerifyEntries applies to Save.
        /// </summary>
        private void CheckLPResolutionError(FLP flp, Resolution resolution)
        {
            if (resolution == Resolution.Daily && flp.IsHourly)
                this.errorProvider.SetError(cmbResolution, "Invalid selection - LP is hourly");
            else if (resolution != Resolution.Daily && !flp.IsHourly)
                this.errorProvider.SetError(cmbResolution, "Invalid selection - LP is daily");
            else
                this.errorProvider.SetError(cmbResolution, null);
        }

        /// <summary>
        /// Drops the cached FLP list for the key, queries it again, caches the sorted result and
        /// refills the picklist. ConstructGrid runs only when rows exist, so an empty result leaves
        /// the grid as it was cleared.
        /// </summary>
        private void RefreshFLPPicklistFromDatabase(frmPicklist Picklist, string Server, string Database)
        {
            Picklist.ClearRows();
            List<FLP> FLPs = new List<FLP>();
            Tuple<string, string> key = new Tuple<string, string>(Server, Database);
            if (_mainForm.ZendeLiaFLPs.ContainsKey(key))
                _mainForm.ZendeLiaFLPs.Remove(key);
            using (Sql sql = new Sql(StaticMembers.providerType, Server, Database, true))
            {
                string query = "SELECT t1.FacDir, t2.FacName, LocName, ParName, ParDecimal, Hourly, LowerLimit," +
                               "       UpperLimit, Protected FROM LP AS t1 INNER JOIN Facility AS t2 ON t2.Directory = t1.FacDir";
                foreach (System.Data.DataRow dr in sql.ReadDataTable(query).Rows)
                {
                    FLP flp = new FLP();
                    flp.FacDir = dr["FacDir"].ToString();
                    flp.FacName = dr["FacName"].ToString();
                    flp.LocName = dr["LocName"].ToString();
                    flp.ParName = dr["ParName"].ToString();
                    flp.Decimal = (int)dr["ParDecimal"];
                    flp.IsHourly = (bool)dr["Hourly"];
                    flp.LowerLimit = (double)dr["LowerLimit"];
                    flp.UpperLimit = (double)dr["UpperLimit"];
                    flp.Protected = (bool)dr["Protected"];
                    FLPs.Add(flp);
                }
                FLPs.Sort();
                _mainForm.ZendeLiaFLPs.Add(key, FLPs);
            }
            if (FLPs.Count > 0)
            {
                foreach (FLP flp in FLPs)
                    Picklist.AddRow(flp.FacDir, flp.FacName, flp.LocName, flp.ParName, flp.IsHourly);
                Picklist.ConstructGrid();
            }

        }

        /// <summary>
        /// Shows the calendar dialog. OK yields the chosen DateTime and any other result yields
        /// default(DateTime), which both date handlers treat as no date.
        /// </summary>
        private DateTime PromptForDate()
        {
            DateTime result;

            using (Calendar cal                     = new Calendar("Select Date", "Select or enter a date"))
            {


                if (FormEx.ShowDialog(cal, this, null) == DialogResult.OK)
                    result                          = cal.DateTime;
                else
                    result                          = default(DateTime);

            }

            return result;
        }
    }
}
