/*
 * Builds a fixed-size, read-only dialog. Its constructor first lays out the controls through
 * InitializeComponent, then copies the four strings it receives into the header line and the four
 * text boxes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;


namespace ZendeLia
{
  /// <summary>
  /// Shows one value read from the historian: tag, date, quality and value (each may be empty).
  /// </summary>
  public class frmTestResult : Form
  {
    #region Members

    private IContainer components;
    private ToolStrip toolStrip;
    private ToolStripLabel tslblInfo;
    private TableLayoutPanel tableLayoutPanel;
    private Label lblTag;
    private TextBox txtTag;
    private Label lblDate;
    private TextBox txtDate;
    private Label lblQuality;
    private TextBox txtQuality;
    private Label lblValue;
    private TextBox txtValue;
    private ZendeLiaToolStrip toolStripButtons;
    private ToolStripButton btnOk;

    #endregion // Members

    #region Constructors

    public frmTestResult(string Tag, string Date, string Quality, string Value)
    {
      // InitializeComponent must run first, because it creates the label and text boxes that the
      // following lines write to; until it runs they are null.
      InitializeComponent();
      this.StartPosition = FormStartPosition.CenterParent;
      this.tslblInfo.Text = "Current value of " + Tag;
      this.txtTag.Text = Tag;
      this.txtDate.Text = Date;
      this.txtQuality.Text = Quality;
      this.txtValue.Text = Value;
    }

    #endregion //Constructors


    #region Designer Generated Code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      // components holds only the parts registered with the container; the controls added to
      // Controls are disposed by base.Dispose.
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
      this.lblTag = new System.Windows.Forms.Label();
      this.txtTag = new System.Windows.Forms.TextBox();
      this.lblDate = new System.Windows.Forms.Label();
      this.txtDate = new System.Windows.Forms.TextBox();
      this.lblQuality = new System.Windows.Forms.Label();
      this.txtQuality = new System.Windows.Forms.TextBox();
      this.lblValue = new System.Windows.Forms.Label();
      this.txtValue = new System.Windows.Forms.TextBox();
      this.toolStripButtons = new ZendeLia.ZendeLiaToolStrip();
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
      this.toolStrip.Size = new System.Drawing.Size(384, 25);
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
      this.tableLayoutPanel.Controls.Add(this.lblTag, 0, 0);
      this.tableLayoutPanel.Controls.Add(this.txtTag, 1, 0);
      this.tableLayoutPanel.Controls.Add(this.lblDate, 0, 1);
      this.tableLayoutPanel.Controls.Add(this.txtDate, 1, 1);
      this.tableLayoutPanel.Controls.Add(this.lblQuality, 0, 2);
      this.tableLayoutPanel.Controls.Add(this.txtQuality, 1, 2);
      this.tableLayoutPanel.Controls.Add(this.lblValue, 0, 3);
      this.tableLayoutPanel.Controls.Add(this.txtValue, 1, 3);
      this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel.Location = new System.Drawing.Point(0, 25);
      this.tableLayoutPanel.Name = "tableLayoutPanel";
      this.tableLayoutPanel.Padding = new System.Windows.Forms.Padding(6);
      this.tableLayoutPanel.RowCount = 4;
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel.Size = new System.Drawing.Size(384, 125);
      this.tableLayoutPanel.TabIndex = 1;
      // 
      // lblTag
      // 
      this.lblTag.AutoSize = true;
      this.lblTag.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblTag.Name = "lblTag";
      this.lblTag.Text = "Tag:";
      this.lblTag.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // txtTag
      // 
      this.txtTag.Dock = System.Windows.Forms.DockStyle.Fill;
      this.txtTag.Name = "txtTag";
      this.txtTag.ReadOnly = true;
      // 
      // lblDate
      // 
      this.lblDate.AutoSize = true;
      this.lblDate.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblDate.Name = "lblDate";
      this.lblDate.Text = "Date:";
      this.lblDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // txtDate
      // 
      this.txtDate.Dock = System.Windows.Forms.DockStyle.Fill;
      this.txtDate.Name = "txtDate";
      this.txtDate.ReadOnly = true;
      // 
      // lblQuality
      // 
      this.lblQuality.AutoSize = true;
      this.lblQuality.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblQuality.Name = "lblQuality";
      this.lblQuality.Text = "Quality:";
      this.lblQuality.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // txtQuality
      // 
      this.txtQuality.Dock = System.Windows.Forms.DockStyle.Fill;
      this.txtQuality.Name = "txtQuality";
      this.txtQuality.ReadOnly = true;
      // 
      // lblValue
      // 
      this.lblValue.AutoSize = true;
      this.lblValue.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblValue.Name = "lblValue";
      this.lblValue.Text = "Value:";
      this.lblValue.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // txtValue
      // 
      this.txtValue.Dock = System.Windows.Forms.DockStyle.Fill;
      this.txtValue.Name = "txtValue";
      this.txtValue.ReadOnly = true;
      // 
      // toolStripButtons
      // 
      this.toolStripButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.toolStripButtons.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStripButtons.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnOk});
      this.toolStripButtons.Location = new System.Drawing.Point(0, 150);
      this.toolStripButtons.Name = "toolStripButtons";
      this.toolStripButtons.Size = new System.Drawing.Size(384, 25);
      this.toolStripButtons.TabIndex = 2;
      // 
      // btnOk
      // 
      this.btnOk.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      this.btnOk.Name = "btnOk";
      this.btnOk.Text = "OK";
      // 
      // frmTestResult
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(384, 175);
      this.Controls.Add(this.tableLayoutPanel);
      this.Controls.Add(this.toolStripButtons);
      this.Controls.Add(this.toolStrip);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmTestResult";
      this.ShowInTaskbar = false;
      this.Text = "Test Result";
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
