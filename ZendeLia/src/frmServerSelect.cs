/*
 * Fills a list from ServerEnumerator when the form loads and keeps the text box in step with the
 * list. Choosing an entry copies its name into the text box, while typed names are accepted as
 * they are. The OK button is enabled only while the trimmed text is not empty. The initial server
 * goes into the text box and, if the list holds a matching name, that entry is selected.
 * Double-clicking a selected entry closes the form with OK, and Server then returns the trimmed
 * text.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;


namespace ZendeLia
{
  /// <summary>
  /// Lists the servers ServerEnumerator finds (the network's and this machine) and takes a picked
  /// or typed server name.
  /// </summary>
  public class frmServerSelect : Form
  {
    #region Members

    /// <summary>
    /// May be null, which Load treats as an empty text box.
    /// </summary>
    private string _initialServer;

    private IContainer components;
    private ToolStrip toolStrip;
    private ToolStripLabel tslblInfo;
    private TableLayoutPanel tableLayoutPanel;
    private ListBox lstServers;
    private Label lblServer;
    private TextBox txtServer;
    private ZendeLiaToolStrip toolStripButtons;
    private ToolStripButton btnCancel;
    private ToolStripButton btnOk;

    #endregion // Members

    #region Properties

    public string Description
    {
      get { return this.tslblInfo.Text; }
      set { this.tslblInfo.Text = value; }
    }

    /// <summary>
    /// The picked or typed server name, trimmed.
    /// </summary>
    public string Server
    {
      get { return this.txtServer.Text.Trim(); }
    }

    #endregion // Properties

    #region Constructors

    public frmServerSelect(string InitialServer)
    {
      InitializeComponent();
      this.StartPosition = FormStartPosition.CenterParent;
      _initialServer = InitialServer;
    }

    #endregion //Constructors

    #region Event Processing

    private void frmServerSelect_Load(object sender, EventArgs e)
    {
      // Servers are enumerated every time the form loads, not in the constructor.
      foreach (string server in new ServerEnumerator())
        this.lstServers.Items.Add(server);

      this.txtServer.Text = _initialServer ?? "";
      // FindStringExact returns -1 when no entry matches, and a null or empty initial server skips
      // the search.
      int index = string.IsNullOrEmpty(_initialServer) ? -1 : this.lstServers.FindStringExact(_initialServer);
      // Setting the selection raises SelectedIndexChanged, which replaces the text with the list
      // entry; because the match ignores case, "srv1" may end up shown as "SRV1".
      if (index >= 0)
        this.lstServers.SelectedIndex = index;
      // Set here directly, because assigning an empty string to an already empty box does not
      // raise TextChanged.
      this.btnOk.Enabled = this.Server.Length > 0;
    }

    private void lstServers_SelectedIndexChanged(object sender, EventArgs e)
    {
      // When the selection is cleared (index -1), the typed text is kept.
      if (this.lstServers.SelectedIndex >= 0)
        this.txtServer.Text = this.lstServers.SelectedItem.ToString();
    }

    private void lstServers_DoubleClick(object sender, EventArgs e)
    {
      if (this.lstServers.SelectedIndex >= 0)
      {
        this.DialogResult = DialogResult.OK;
        this.Close();
      }
    }

    /// <summary>
    /// A text of only spaces trims to length 0, so OK stays disabled.
    /// </summary>
    private void txtServer_TextChanged(object sender, EventArgs e)
    {
      this.btnOk.Enabled = this.Server.Length > 0;
    }

    #endregion


    #region Designer Generated Code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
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
      this.lstServers = new System.Windows.Forms.ListBox();
      this.lblServer = new System.Windows.Forms.Label();
      this.txtServer = new System.Windows.Forms.TextBox();
      this.toolStripButtons = new ZendeLia.ZendeLiaToolStrip();
      this.btnCancel = new System.Windows.Forms.ToolStripButton();
      this.btnOk = new System.Windows.Forms.ToolStripButton();
      this.toolStrip.SuspendLayout();
      this.tableLayoutPanel.SuspendLayout();
      this.toolStripButtons.SuspendLayout();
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
      this.toolStrip.Size = new System.Drawing.Size(304, 25);
      this.toolStrip.TabIndex = 0;
      // 
      // tslblInfo
      // 
      this.tslblInfo.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
      this.tslblInfo.Margin = new System.Windows.Forms.Padding(3, 1, 0, 2);
      this.tslblInfo.Name = "tslblInfo";
      this.tslblInfo.Size = new System.Drawing.Size(50, 22);
      this.tslblInfo.Text = "Select a server";
      // 
      // tableLayoutPanel
      // 
      this.tableLayoutPanel.ColumnCount = 2;
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel.Controls.Add(this.lstServers, 0, 0);
      this.tableLayoutPanel.Controls.Add(this.lblServer, 0, 1);
      this.tableLayoutPanel.Controls.Add(this.txtServer, 1, 1);
      this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel.Location = new System.Drawing.Point(0, 25);
      this.tableLayoutPanel.Name = "tableLayoutPanel";
      this.tableLayoutPanel.RowCount = 2;
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.Size = new System.Drawing.Size(304, 251);
      this.tableLayoutPanel.TabIndex = 1;
      // 
      // lstServers
      // 
      this.tableLayoutPanel.SetColumnSpan(this.lstServers, 2);
      this.lstServers.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lstServers.Name = "lstServers";
      this.lstServers.TabIndex = 0;
      this.lstServers.SelectedIndexChanged += new System.EventHandler(this.lstServers_SelectedIndexChanged);
      this.lstServers.DoubleClick += new System.EventHandler(this.lstServers_DoubleClick);
      // 
      // lblServer
      // 
      this.lblServer.AutoSize = true;
      this.lblServer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblServer.Name = "lblServer";
      this.lblServer.TabIndex = 1;
      this.lblServer.Text = "Server:";
      this.lblServer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // txtServer
      // 
      this.txtServer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.txtServer.Name = "txtServer";
      this.txtServer.TabIndex = 2;
      this.txtServer.TextChanged += new System.EventHandler(this.txtServer_TextChanged);
      // 
      // toolStripButtons
      // 
      this.toolStripButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.toolStripButtons.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStripButtons.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnCancel,
            this.btnOk});
      this.toolStripButtons.Location = new System.Drawing.Point(0, 276);
      this.toolStripButtons.Name = "toolStripButtons";
      this.toolStripButtons.Size = new System.Drawing.Size(304, 25);
      this.toolStripButtons.TabIndex = 2;
      // 
      // btnCancel
      // 
      this.btnCancel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Text = "Cancel";
      // 
      // btnOk
      // 
      this.btnOk.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      this.btnOk.Name = "btnOk";
      this.btnOk.Text = "OK";
      // 
      // frmServerSelect
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(304, 301);
      this.Controls.Add(this.tableLayoutPanel);
      this.Controls.Add(this.toolStripButtons);
      this.Controls.Add(this.toolStrip);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(250, 250);
      this.Name = "frmServerSelect";
      this.ShowInTaskbar = false;
      this.Text = "Server Selection";
      this.Load += new System.EventHandler(this.frmServerSelect_Load);
      this.toolStrip.ResumeLayout(false);
      this.toolStrip.PerformLayout();
      this.tableLayoutPanel.ResumeLayout(false);
      this.tableLayoutPanel.PerformLayout();
      this.toolStripButtons.ResumeLayout(false);
      this.toolStripButtons.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
