/*
 * Options dialog for a historian interface. It reads each setting from the owning main form, shows
 * it, and writes any change straight back to that form's properties from click, change and
 * validation handlers, so nothing waits for the dialog to close. The constructor needs the main
 * form. It fills in the server name and enables the uncertain-value and logging controls only
 * while the historian is connected. Load then fills in the remaining values and sets which
 * controls can be used. The server box is checked with a ping when it validates and when Enter is
 * pressed, and the name is stored in the current user's registry. Closing with failed validation
 * asks the user to confirm.
 */
using DevExpress.Images;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Windows.Forms;


namespace ZendeLia
{
  public class frmOptions : Form
  {
    #region Members

    /// <summary>
    /// Every handler reads or writes settings through this form, so it is set in the constructor
    /// before Load runs.
    /// </summary>
    private frmMain _mainForm;
    /// <summary>
    /// Created only outside design mode.
    /// </summary>
    private ZendeLiaHelp _help;

    private IContainer components;
    private ToolStrip toolStrip;
    private ToolStripLabel tslblInfo;
    private TableLayoutPanel tableLayoutPanel;
    private CheckBox chkbxLogAllStoredData;
    private Label lblLockoutTimer;
    private NumericUpDown nupdnLockoutTimer;
    private Label lblLockoutTimerMinutes;
    private CheckBox chkbxUncertainValues;
    private Label lblUncertainNote;
    private TextBox txtUncertainNote;
    private CheckBox chkbxStoreNoteForUncertainValues;
    private CheckBox chkbxAutoLogin;
    private CheckBox chkbxAutoMinimize;
    private Label lblServer;
    private ZendeLiaTextBox atbServer;
    private ErrorProvider errorProvider;

    #endregion // Members

    #region Properties

    /// <summary>
    /// Returns the text as typed, not the upper-cased name that validation writes to the registry.
    /// </summary>
    public string HistorianServer
    {
      get { return this.atbServer.Text; }
    }

    #endregion // Properties

    #region Constructors

    public frmOptions(frmMain MainForm)
    {
      if (MainForm == null)
      {
        throw new ArgumentNullException("MainForm", "Parameter 'MainForm' cannot be null.");
      }

      InitializeComponent();
      this.StartPosition = FormStartPosition.CenterParent;

      _mainForm = MainForm;

      if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
      {
        _help = new ZendeLiaHelp();
      }

      // Connection state is read once here and again in Load. It is not checked again while the
      // dialog stays open.
      bool connected = _mainForm.Historian.IsConnected();

      this.atbServer.Text = _mainForm.Historian.Server;
      this.chkbxUncertainValues.Enabled = connected;
      this.chkbxStoreNoteForUncertainValues.Enabled = connected;
      this.lblUncertainNote.Enabled = connected;
      this.txtUncertainNote.Enabled = connected;
      this.chkbxLogAllStoredData.Enabled = connected;

      // The designer texts hold a {0} placeholder, which is replaced here by the historian type's
      // description. A second format call would find no placeholder and change nothing.
      this.lblServer.Text = String.Format(this.lblServer.Text, _mainForm.Historian.HistorianType.GetDescription());
      this.chkbxAutoLogin.Text = String.Format(this.chkbxAutoLogin.Text, _mainForm.Historian.HistorianType.GetDescription());
    }

    #endregion //Constructors


    #region Event Processing

    private void frmOptions_Load(object sender, EventArgs e)
    {
      Bitmap windowsIcon = new Bitmap(ImageResourceCache.Default.GetImageById("properties", DevExpress.Utils.Design.ImageSize.Size16x16, DevExpress.Utils.Design.ImageType.Office2013));
      // The icon is copied, so the bitmap and the icon handle are released.
      IntPtr hIcon = windowsIcon.GetHicon();
      this.Icon = (Icon)Icon.FromHandle(hIcon).Clone();
      NativeMethods.DestroyIcon(hIcon);
      windowsIcon.Dispose();

      _help.SetHelpKeyword(this, "Historian_Options.htm");

      this.tslblInfo.Text = String.Format("{0} Interface Options", _mainForm.Historian.HistorianType.GetDescription());
      bool connected = _mainForm.Historian.IsConnected();

      // NumericUpDown rejects values outside the designer range of 1 to 60 with
      // ArgumentOutOfRangeException. Changing the value also raises ValueChanged, which writes it
      // back to the main form.
      nupdnLockoutTimer.Value = _mainForm.LockoutMinutes;

      chkbxUncertainValues.Checked = _mainForm.StoreUncertainValues;
      chkbxStoreNoteForUncertainValues.Checked = _mainForm.StoreNoteForUncertainValues;
      // The note checkbox needs a connection and the uncertain-values box checked. The note text
      // box also needs the note box checked. For example, connected with uncertain checked and
      // note unchecked leaves the text box disabled.
      chkbxStoreNoteForUncertainValues.Enabled = connected && chkbxUncertainValues.Checked;

      txtUncertainNote.Text = _mainForm.UncertainNoteText;
      lblUncertainNote.Enabled = connected;
      txtUncertainNote.Enabled = connected && chkbxUncertainValues.Checked && chkbxStoreNoteForUncertainValues.Checked;

      chkbxLogAllStoredData.Checked = _mainForm.LogAllStoredData;

      chkbxAutoLogin.Checked = _mainForm.AutoLogin;
      // Called directly because the handler ignores its arguments. This sets the lockout timer
      // controls to match the loaded AutoLogin, and it writes that same value back.
      chkbxAutoLogin_Click(null, null);
      chkbxAutoMinimize.Checked = _mainForm.AutoMinimize;

      // The handler is attached to the inner box so that Enter typed into the text reaches
      // atbServer_KeyUp.
      this.atbServer.InnerBox.KeyUp += this.atbServer_KeyUp;
    }

    private void frmOptions_FormClosing(object sender, FormClosingEventArgs e)
    {
      // ValidateChildren runs the ping again. The error text check also catches an error left over
      // from an earlier failed validation. Answering Yes lets the close go ahead, and No cancels
      // it.
      if (!this.ValidateChildren() || !String.IsNullOrWhiteSpace(this.errorProvider.GetError(this.atbServer)))
      {
        DialogResult dr = MessageBox.Show(this, "There are incomplete and/or invalid options.  Do you still want to close?", "Invalid Options", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);

        e.Cancel = !(dr == DialogResult.Yes);
      }
    }

    /// <summary>
    /// Escape goes through Close, so FormClosing still checks the options. Other keys go to the
    /// base class. An exception is logged and the key is reported as unhandled.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      try
      {
        switch (keyData)
        {
          case Keys.Escape:
            this.Close();
            break;
          default:
            return base.ProcessCmdKey(ref msg, keyData);
        }
      }
      catch (Exception ex)
      {
        HistorianLogger.WriteToLog(_mainForm.Historian.HistorianType, "Error processing a key in frmOptions:  " + ex.ToString(), HistorianLogEntryType.Error);
        return false;
      }
      return true; // This suppresses the windows ding
    }

    // Triggered when user clicks the button to select a server.
    private void atbServer_OnButtonClick(object sender, EventArgs e)
    {
      // The wait cursor stays on until the selection dialog is shown, when the Shown handler puts
      // back the default cursor.
      this.Cursor = Cursors.WaitCursor;
      using (frmServerSelect frm = new frmServerSelect(System.Environment.MachineName))
      {
        frm.Description = "Select a server";
        frm.Shown += (object s, EventArgs ea) => this.Cursor = Cursors.Default;

        if (frm.ShowDialog(this) == DialogResult.OK)
        {
          // The chosen name is saved right away, without a ping, in the form returned by
          // StandardizedServerName.
          this.atbServer.Text = Sql.StandardizedServerName(frm.Server);

          // The key path is formatted with the historian type, so each type keeps its own last
          // server. CreateSubKey opens the key if it already exists.
          string registryKey = String.Format(StaticMembers.regkeyHistorianOptions, _mainForm.Historian.HistorianType);
          using (RegistryKey rkHistorianOptions = Registry.CurrentUser.CreateSubKey(registryKey))
          {
            rkHistorianOptions.SetValue(StaticMembers.regvalLastServer, this.atbServer.Text, RegistryValueKind.String);
          }
        }
      }
    }

    private void atbServer_Validating(object sender, CancelEventArgs e)
    {
      // Check that the entered server is pingable before remembering it
      this.errorProvider.SetError(this.atbServer, null);
      // Ping is IDisposable, and it is disposed in the finally block on both success and failure.
      Ping pingServer = new Ping();
      try
      {
        // An exception, such as a host name that cannot be resolved, fails validation, and so
        // does a reply other than Success, such as the 3000 ms timeout.
        PingReply reply = pingServer.Send(this.atbServer.InnerBox.Text, 3000);
        if (reply.Status != IPStatus.Success)
          throw new PingException(reply.Status.ToString());
      }
      catch (Exception)
      {
        // Cancelling Validating keeps focus in the server box, and the error provider shows the
        // message next to it.
        e.Cancel = true;
        this.errorProvider.SetError(this.atbServer, "Cannot ping the server");

        return;
      }
      finally
      {
        pingServer.Dispose();
      }

      string registryKey = String.Format(StaticMembers.regkeyHistorianOptions, _mainForm.Historian.HistorianType);
      using (RegistryKey rkHistorianOptions = Registry.CurrentUser.CreateSubKey(registryKey))
      {
        // Reached only after a successful ping. The name is stored in upper case, so "srv01" is
        // saved as "SRV01".
        rkHistorianOptions.SetValue(StaticMembers.regvalLastServer, this.atbServer.Text.ToUpper(), RegistryValueKind.String);
      }
    }

    private void atbServer_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
      {
        // Validates only enabled controls, so the ping runs without the user leaving the box.
        this.ValidateChildren(ValidationConstraints.Enabled);
      }
    }

    private void chkbxUncertainValues_Click(object sender, EventArgs e)
    {
      // The change takes effect at once, and closing the dialog does not undo it.
      _mainForm.StoreUncertainValues = chkbxUncertainValues.Checked;
      chkbxStoreNoteForUncertainValues.Enabled = chkbxUncertainValues.Checked;
      txtUncertainNote.Enabled = chkbxStoreNoteForUncertainValues.Checked && chkbxUncertainValues.Checked;
    }

    private void chkbxUncertainValueNotes_Click(object sender, EventArgs e)
    {
      // Also saves the current note text, so text typed into the box is stored even if the box has
      // not yet raised Validated.
      _mainForm.StoreNoteForUncertainValues = chkbxStoreNoteForUncertainValues.Checked;
      _mainForm.UncertainNoteText = txtUncertainNote.Text;
      txtUncertainNote.Enabled = chkbxStoreNoteForUncertainValues.Checked;
    }

    /// <summary>
    /// Validated runs after focus leaves the box and validation passes.
    /// </summary>
    private void txtUncertainNote_Validated(object sender, EventArgs e)
    {
      _mainForm.UncertainNoteText = txtUncertainNote.Text;
    }

    private void chkbxLogAllCollectionEvents_Click(object sender, EventArgs e)
    {
      _mainForm.LogAllStoredData = chkbxLogAllStoredData.Checked;
    }

    private void chkbxAutoLogin_Click(object sender, EventArgs e)
    {
      _mainForm.AutoLogin = chkbxAutoLogin.Checked;
      // With automatic login checked, the lockout timer and its labels are disabled. Unchecking
      // enables them again.
      if (chkbxAutoLogin.Checked)
      {
        lblLockoutTimer.Enabled = false;
        nupdnLockoutTimer.Enabled = false;
        lblLockoutTimerMinutes.Enabled = false;
      }
      else
      {
        lblLockoutTimer.Enabled = true;
        nupdnLockoutTimer.Enabled = true;
        lblLockoutTimerMinutes.Enabled = true;
      }
    }

    private void chkbxAutoMinimize_Click(object sender, EventArgs e)
    {
      _mainForm.AutoMinimize = chkbxAutoMinimize.Checked;
    }

    private void nupdnMinsTillLockout_ValueChanged(object sender, EventArgs e)
    {
      try
      {
        // The range 1 to 60 always fits in Int32. If the conversion throws, the error is logged
        // and the stored setting stays as it was.
        _mainForm.LockoutMinutes = Convert.ToInt32(nupdnLockoutTimer.Value);
      }
      catch (Exception ex)
      {
        HistorianLogger.WriteToLog(_mainForm.Historian.HistorianType, "Error converting value to Int32 in frmOptions:  " + ex.ToString(), HistorianLogEntryType.Error);
      }
    }
    #endregion


    #region Designer Generated Code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      // components owns the error provider, so disposing it disposes the error provider too.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.toolStrip = new System.Windows.Forms.ToolStrip();
      this.tslblInfo = new System.Windows.Forms.ToolStripLabel();
      this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.chkbxLogAllStoredData = new System.Windows.Forms.CheckBox();
      this.chkbxUncertainValues = new System.Windows.Forms.CheckBox();
      this.lblUncertainNote = new System.Windows.Forms.Label();
      this.txtUncertainNote = new System.Windows.Forms.TextBox();
      this.chkbxStoreNoteForUncertainValues = new System.Windows.Forms.CheckBox();
      this.chkbxAutoLogin = new System.Windows.Forms.CheckBox();
      this.chkbxAutoMinimize = new System.Windows.Forms.CheckBox();
      this.lblLockoutTimer = new System.Windows.Forms.Label();
      this.nupdnLockoutTimer = new System.Windows.Forms.NumericUpDown();
      this.lblLockoutTimerMinutes = new System.Windows.Forms.Label();
      this.lblServer = new System.Windows.Forms.Label();
      this.atbServer = new ZendeLia.ZendeLiaTextBox();
      this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
      this.toolStrip.SuspendLayout();
      this.tableLayoutPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.nupdnLockoutTimer)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
      this.SuspendLayout();
      // 
      // toolStrip
      // 
      this.toolStrip.BackColor = System.Drawing.SystemColors.Info;
      this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tslblInfo});
      this.toolStrip.Location = new System.Drawing.Point(0, 0);
      this.toolStrip.Name = "toolStrip";
      this.toolStrip.Size = new System.Drawing.Size(384, 25);
      this.toolStrip.TabIndex = 0;
      this.toolStrip.Text = "toolStrip1";
      // 
      // tslblInfo
      // 
      this.tslblInfo.BackColor = System.Drawing.SystemColors.Control;
      this.tslblInfo.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
      this.tslblInfo.Margin = new System.Windows.Forms.Padding(3, 1, 0, 2);
      this.tslblInfo.Name = "tslblInfo";
      this.tslblInfo.Size = new System.Drawing.Size(50, 22);
      this.tslblInfo.Text = "Options";
      // 
      // tableLayoutPanel
      // 
      this.tableLayoutPanel.ColumnCount = 6;
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
      this.tableLayoutPanel.Controls.Add(this.chkbxLogAllStoredData, 1, 7);
      this.tableLayoutPanel.Controls.Add(this.chkbxUncertainValues, 1, 3);
      this.tableLayoutPanel.Controls.Add(this.lblUncertainNote, 1, 5);
      this.tableLayoutPanel.Controls.Add(this.txtUncertainNote, 2, 5);
      this.tableLayoutPanel.Controls.Add(this.chkbxStoreNoteForUncertainValues, 1, 4);
      this.tableLayoutPanel.Controls.Add(this.chkbxAutoLogin, 1, 9);
      this.tableLayoutPanel.Controls.Add(this.chkbxAutoMinimize, 1, 10);
      this.tableLayoutPanel.Controls.Add(this.lblLockoutTimer, 1, 12);
      this.tableLayoutPanel.Controls.Add(this.nupdnLockoutTimer, 2, 12);
      this.tableLayoutPanel.Controls.Add(this.lblLockoutTimerMinutes, 3, 12);
      this.tableLayoutPanel.Controls.Add(this.lblServer, 1, 1);
      this.tableLayoutPanel.Controls.Add(this.atbServer, 2, 1);
      this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel.Location = new System.Drawing.Point(0, 25);
      this.tableLayoutPanel.Name = "tableLayoutPanel";
      this.tableLayoutPanel.RowCount = 15;
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
      this.tableLayoutPanel.Size = new System.Drawing.Size(384, 279);
      this.tableLayoutPanel.TabIndex = 1;
      // 
      // chkbxLogAllStoredData
      // 
      this.chkbxLogAllStoredData.AutoSize = true;
      this.tableLayoutPanel.SetColumnSpan(this.chkbxLogAllStoredData, 3);
      this.chkbxLogAllStoredData.Dock = System.Windows.Forms.DockStyle.Fill;
      this.chkbxLogAllStoredData.Location = new System.Drawing.Point(16, 131);
      this.chkbxLogAllStoredData.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
      this.chkbxLogAllStoredData.Name = "chkbxLogAllStoredData";
      this.chkbxLogAllStoredData.Size = new System.Drawing.Size(345, 17);
      this.chkbxLogAllStoredData.TabIndex = 9;
      this.chkbxLogAllStoredData.Text = "Log All Stored Data";
      this.chkbxLogAllStoredData.UseVisualStyleBackColor = true;
      this.chkbxLogAllStoredData.Click += new System.EventHandler(this.chkbxLogAllCollectionEvents_Click);
      // 
      // chkbxUncertainValues
      // 
      this.chkbxUncertainValues.AutoSize = true;
      this.tableLayoutPanel.SetColumnSpan(this.chkbxUncertainValues, 3);
      this.chkbxUncertainValues.Dock = System.Windows.Forms.DockStyle.Fill;
      this.chkbxUncertainValues.Location = new System.Drawing.Point(16, 49);
      this.chkbxUncertainValues.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
      this.chkbxUncertainValues.Name = "chkbxUncertainValues";
      this.chkbxUncertainValues.Size = new System.Drawing.Size(345, 17);
      this.chkbxUncertainValues.TabIndex = 5;
      this.chkbxUncertainValues.Text = "Store values with Uncertain quality";
      this.chkbxUncertainValues.UseVisualStyleBackColor = true;
      this.chkbxUncertainValues.Click += new System.EventHandler(this.chkbxUncertainValues_Click);
      // 
      // lblUncertainNote
      // 
      this.lblUncertainNote.AutoSize = true;
      this.lblUncertainNote.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblUncertainNote.Location = new System.Drawing.Point(13, 92);
      this.lblUncertainNote.Name = "lblUncertainNote";
      this.lblUncertainNote.Size = new System.Drawing.Size(78, 26);
      this.lblUncertainNote.TabIndex = 7;
      this.lblUncertainNote.Text = "Note text:";
      this.lblUncertainNote.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // txtUncertainNote
      // 
      this.tableLayoutPanel.SetColumnSpan(this.txtUncertainNote, 2);
      this.txtUncertainNote.Dock = System.Windows.Forms.DockStyle.Fill;
      this.txtUncertainNote.Location = new System.Drawing.Point(97, 95);
      this.txtUncertainNote.Name = "txtUncertainNote";
      this.txtUncertainNote.Size = new System.Drawing.Size(264, 20);
      this.txtUncertainNote.TabIndex = 8;
      this.txtUncertainNote.Validated += new System.EventHandler(this.txtUncertainNote_Validated);
      // 
      // chkbxStoreNoteForUncertainValues
      // 
      this.chkbxStoreNoteForUncertainValues.AutoSize = true;
      this.tableLayoutPanel.SetColumnSpan(this.chkbxStoreNoteForUncertainValues, 3);
      this.chkbxStoreNoteForUncertainValues.Dock = System.Windows.Forms.DockStyle.Fill;
      this.chkbxStoreNoteForUncertainValues.Location = new System.Drawing.Point(16, 72);
      this.chkbxStoreNoteForUncertainValues.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
      this.chkbxStoreNoteForUncertainValues.Name = "chkbxStoreNoteForUncertainValues";
      this.chkbxStoreNoteForUncertainValues.Size = new System.Drawing.Size(345, 17);
      this.chkbxStoreNoteForUncertainValues.TabIndex = 6;
      this.chkbxStoreNoteForUncertainValues.Text = "Store a data note with Uncertain values:";
      this.chkbxStoreNoteForUncertainValues.UseVisualStyleBackColor = true;
      this.chkbxStoreNoteForUncertainValues.Click += new System.EventHandler(this.chkbxUncertainValueNotes_Click);
      // 
      // chkbxAutoLogin
      // 
      this.chkbxAutoLogin.AutoSize = true;
      this.tableLayoutPanel.SetColumnSpan(this.chkbxAutoLogin, 3);
      this.chkbxAutoLogin.Dock = System.Windows.Forms.DockStyle.Fill;
      this.chkbxAutoLogin.Location = new System.Drawing.Point(16, 164);
      this.chkbxAutoLogin.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
      this.chkbxAutoLogin.Name = "chkbxAutoLogin";
      this.chkbxAutoLogin.Size = new System.Drawing.Size(345, 17);
      this.chkbxAutoLogin.TabIndex = 10;
      this.chkbxAutoLogin.Text = "Automatic login using {0} integrated security";
      this.chkbxAutoLogin.UseVisualStyleBackColor = true;
      this.chkbxAutoLogin.Click += new System.EventHandler(this.chkbxAutoLogin_Click);
      // 
      // chkbxAutoMinimize
      // 
      this.chkbxAutoMinimize.AutoSize = true;
      this.tableLayoutPanel.SetColumnSpan(this.chkbxAutoMinimize, 3);
      this.chkbxAutoMinimize.Dock = System.Windows.Forms.DockStyle.Fill;
      this.chkbxAutoMinimize.Location = new System.Drawing.Point(16, 187);
      this.chkbxAutoMinimize.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
      this.chkbxAutoMinimize.Name = "chkbxAutoMinimize";
      this.chkbxAutoMinimize.Size = new System.Drawing.Size(345, 17);
      this.chkbxAutoMinimize.TabIndex = 11;
      this.chkbxAutoMinimize.Text = "Minimize after successful login";
      this.chkbxAutoMinimize.UseVisualStyleBackColor = true;
      this.chkbxAutoMinimize.Click += new System.EventHandler(this.chkbxAutoMinimize_Click);
      // 
      // lblLockoutTimer
      // 
      this.lblLockoutTimer.AutoSize = true;
      this.lblLockoutTimer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblLockoutTimer.Location = new System.Drawing.Point(13, 217);
      this.lblLockoutTimer.Name = "lblLockoutTimer";
      this.lblLockoutTimer.Size = new System.Drawing.Size(78, 26);
      this.lblLockoutTimer.TabIndex = 2;
      this.lblLockoutTimer.Text = "Lockout Timer:";
      this.lblLockoutTimer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // nupdnLockoutTimer
      // 
      this.nupdnLockoutTimer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.nupdnLockoutTimer.Location = new System.Drawing.Point(97, 220);
      this.nupdnLockoutTimer.Maximum = new decimal(new int[] {
            60,
            0,
            0,
            0});
      this.nupdnLockoutTimer.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.nupdnLockoutTimer.Name = "nupdnLockoutTimer";
      this.nupdnLockoutTimer.Size = new System.Drawing.Size(45, 20);
      this.nupdnLockoutTimer.TabIndex = 3;
      this.nupdnLockoutTimer.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      this.nupdnLockoutTimer.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
      this.nupdnLockoutTimer.ValueChanged += new System.EventHandler(this.nupdnMinsTillLockout_ValueChanged);
      // 
      // lblLockoutTimerMinutes
      // 
      this.lblLockoutTimerMinutes.AutoSize = true;
      this.lblLockoutTimerMinutes.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblLockoutTimerMinutes.Location = new System.Drawing.Point(148, 217);
      this.lblLockoutTimerMinutes.Name = "lblLockoutTimerMinutes";
      this.lblLockoutTimerMinutes.Size = new System.Drawing.Size(213, 26);
      this.lblLockoutTimerMinutes.TabIndex = 4;
      this.lblLockoutTimerMinutes.Text = "minutes";
      this.lblLockoutTimerMinutes.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // lblServer
      // 
      this.lblServer.AutoSize = true;
      this.lblServer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblServer.Location = new System.Drawing.Point(13, 10);
      this.lblServer.Name = "lblServer";
      this.lblServer.Size = new System.Drawing.Size(78, 26);
      this.lblServer.TabIndex = 12;
      this.lblServer.Text = "{0} Server:";
      this.lblServer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // atbServer
      // 
      this.atbServer.ZendeLia_Mode = ZendeLia.ZendeLiaTextBoxMode.Modal;
      this.atbServer.BackColor = System.Drawing.SystemColors.Window;
      this.tableLayoutPanel.SetColumnSpan(this.atbServer, 2);
      this.atbServer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.atbServer.Location = new System.Drawing.Point(97, 13);
      this.atbServer.Name = "atbServer";
      this.atbServer.Size = new System.Drawing.Size(264, 20);
      this.atbServer.TabIndex = 13;
      this.atbServer.OnButtonClick += new System.EventHandler(this.atbServer_OnButtonClick);
      this.atbServer.Validating += new System.ComponentModel.CancelEventHandler(this.atbServer_Validating);
      // 
      // errorProvider
      // 
      this.errorProvider.ContainerControl = this;
      // 
      // frmOptions
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(384, 304);
      this.Controls.Add(this.tableLayoutPanel);
      this.Controls.Add(this.toolStrip);
      this.KeyPreview = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(400, 317);
      this.Name = "frmOptions";
      this.Text = "Options";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmOptions_FormClosing);
      this.Load += new System.EventHandler(this.frmOptions_Load);
      this.toolStrip.ResumeLayout(false);
      this.toolStrip.PerformLayout();
      this.tableLayoutPanel.ResumeLayout(false);
      this.tableLayoutPanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.nupdnLockoutTimer)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
