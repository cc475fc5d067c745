/*
 * Shows a tag and its name/value items in a read-only dialog that is filled once in the
 * constructor. Each dictionary entry becomes one row, with the key in the first column and the
 * value in the second. The tag text goes into the info label.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;


namespace ZendeLia
{
  /// <summary>
  /// Shows a tag's information items (name and value pairs from the historian).
  /// </summary>
  public class frmTagInfo : Form
  {
    #region Members

    private IContainer components;
    private ToolStrip toolStrip;
    private ToolStripLabel tslblInfo;
    private ListView lvItems;
    private ColumnHeader colItem;
    private ColumnHeader colValue;
    private ZendeLiaToolStrip toolStripButtons;
    private ToolStripButton btnOk;

    #endregion // Members

    #region Constructors

    /// <summary>
    /// Items are enumerated in the dictionary's own order, and it has to be non-null.
    /// </summary>
    public frmTagInfo(string Tag, Dictionary<string, string> Items)
    {
      InitializeComponent();
      this.StartPosition = FormStartPosition.CenterParent;
      this.tslblInfo.Text = Tag;
      foreach (KeyValuePair<string, string> item in Items)
        this.lvItems.Items.Add(new ListViewItem(new string[] { item.Key, item.Value }));
      // Runs after all rows are added, so the widths fit the longest entries and replace the
      // designer widths of 120 and 240.
      this.lvItems.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
    }

    #endregion //Constructors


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
      this.lvItems = new System.Windows.Forms.ListView();
      this.colItem = new System.Windows.Forms.ColumnHeader();
      this.colValue = new System.Windows.Forms.ColumnHeader();
      this.toolStripButtons = new ZendeLia.ZendeLiaToolStrip();
      this.btnOk = new System.Windows.Forms.ToolStripButton();
      this.toolStrip.SuspendLayout();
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
      // lvItems
      // 
      this.lvItems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colItem,
            this.colValue});
      this.lvItems.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lvItems.FullRowSelect = true;
      this.lvItems.Location = new System.Drawing.Point(0, 25);
      this.lvItems.Name = "lvItems";
      this.lvItems.Size = new System.Drawing.Size(384, 211);
      this.lvItems.TabIndex = 1;
      this.lvItems.View = System.Windows.Forms.View.Details;
      // 
      // colItem
      // 
      this.colItem.Text = "Item";
      this.colItem.Width = 120;
      // 
      // colValue
      // 
      this.colValue.Text = "Value";
      this.colValue.Width = 240;
      // 
      // toolStripButtons
      // 
      this.toolStripButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.toolStripButtons.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStripButtons.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnOk});
      this.toolStripButtons.Location = new System.Drawing.Point(0, 236);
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
      // frmTagInfo
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(384, 261);
      this.Controls.Add(this.lvItems);
      this.Controls.Add(this.toolStripButtons);
      this.Controls.Add(this.toolStrip);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmTagInfo";
      this.ShowInTaskbar = false;
      this.Text = "Tag Information";
      this.toolStrip.ResumeLayout(false);
      this.toolStrip.PerformLayout();
      this.toolStripButtons.ResumeLayout(false);
      this.toolStripButtons.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
