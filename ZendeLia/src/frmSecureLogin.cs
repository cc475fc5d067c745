/*
 * Shows a dialog with user name and password boxes, titled with the server name passed to the
 * constructor. Both entries are handed out as read-only SecureString copies, and a new copy is
 * built from the current text box content on every property read.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Windows.Forms;


namespace ZendeLia
{
  /// <summary>
  /// Asks for a user name and password for a server; both are handed out as SecureString.
  /// </summary>
  public class frmSecureLogin : Form
  {
    #region Members

    private IContainer components;
    private ToolStrip toolStrip;
    private ToolStripLabel tslblInfo;
    private TableLayoutPanel tableLayoutPanel;
    private Label lblUsername;
    private TextBox txtUsername;
    private Label lblPassword;
    private TextBox txtPassword;
    private ZendeLiaToolStrip toolStripButtons;
    private ToolStripButton btnCancel;
    private ToolStripButton btnOk;

    #endregion // Members

    #region Properties

    public string InfoText
    {
      get { return this.tslblInfo.Text; }
      set { this.tslblInfo.Text = value; }
    }

    public SecureString Username
    {
      // Each read returns a new instance, so the caller owns and disposes what it receives.
      get { return ToSecureString(this.txtUsername.Text); }
    }

    public SecureString Password
    {
      get { return ToSecureString(this.txtPassword.Text); }
    }

    #endregion // Properties

    #region Constructors

    public frmSecureLogin(string ServerName)
    {
      InitializeComponent();
      this.StartPosition = FormStartPosition.CenterParent;
      // ServerName only affects the window title.
      this.Text = string.Format("Login to {0}", ServerName);
    }

    #endregion //Constructors

    /// <summary>
    /// Copies the text one character at a time; empty text gives a zero-length SecureString.
    /// </summary>
    private static SecureString ToSecureString(string Text)
    {
      SecureString secure = new SecureString();
      foreach (char c in Text)
        secure.AppendChar(c);
      // Makes the result read-only, so receivers cannot append to or change it.
      secure.MakeReadOnly();
      return secure;
    }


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
      this.lblUsername = new System.Windows.Forms.Label();
      this.txtUsername = new System.Windows.Forms.TextBox();
      this.lblPassword = new System.Windows.Forms.Label();
      this.txtPassword = new System.Windows.Forms.TextBox();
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
      // 
      // tableLayoutPanel
      // 
      this.tableLayoutPanel.ColumnCount = 2;
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel.Controls.Add(this.lblUsername, 0, 0);
      this.tableLayoutPanel.Controls.Add(this.txtUsername, 1, 0);
      this.tableLayoutPanel.Controls.Add(this.lblPassword, 0, 1);
      this.tableLayoutPanel.Controls.Add(this.txtPassword, 1, 1);
      this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel.Location = new System.Drawing.Point(0, 25);
      this.tableLayoutPanel.Name = "tableLayoutPanel";
      this.tableLayoutPanel.Padding = new System.Windows.Forms.Padding(6);
      this.tableLayoutPanel.RowCount = 2;
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.Size = new System.Drawing.Size(304, 70);
      this.tableLayoutPanel.TabIndex = 1;
      // 
      // lblUsername
      // 
      this.lblUsername.AutoSize = true;
      this.lblUsername.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblUsername.Name = "lblUsername";
      this.lblUsername.Text = "User name:";
      this.lblUsername.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // txtUsername
      // 
      this.txtUsername.Dock = System.Windows.Forms.DockStyle.Fill;
      this.txtUsername.Name = "txtUsername";
      // 
      // lblPassword
      // 
      this.lblPassword.AutoSize = true;
      this.lblPassword.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblPassword.Name = "lblPassword";
      this.lblPassword.Text = "Password:";
      this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // txtPassword
      // 
      this.txtPassword.Dock = System.Windows.Forms.DockStyle.Fill;
      this.txtPassword.Name = "txtPassword";
      this.txtPassword.UseSystemPasswordChar = true;
      // 
      // toolStripButtons
      // 
      this.toolStripButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.toolStripButtons.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStripButtons.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnCancel,
            this.btnOk});
      this.toolStripButtons.Location = new System.Drawing.Point(0, 95);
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
      // frmSecureLogin
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(304, 120);
      this.Controls.Add(this.tableLayoutPanel);
      this.Controls.Add(this.toolStripButtons);
      this.Controls.Add(this.toolStrip);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmSecureLogin";
      this.ShowInTaskbar = false;
      this.Text = "Login";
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
