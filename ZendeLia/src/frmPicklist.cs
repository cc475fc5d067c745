/*
 * Collects caller-defined columns and rows in a private DataTable, binds that table to the grid
 * when the form loads, and on an OK close copies the chosen rows out as DataRow objects. AddRow
 * matches values to columns by position, so columns have to be added before any rows. After
 * ClearRows and AddRow, calling ConstructGrid again rebinds the grid. Columns marked not visible
 * are tracked by name and hidden after every bind. A double-click on a data row closes the form
 * with OK, and FormClosing then rebuilds SelectedRows from the grid's selection.
 */
using C1.Win.C1FlexGrid;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;


namespace ZendeLia
{
  /// <summary>
  /// A list to pick rows from. The caller adds typed columns and rows, then shows the dialog; the
  /// grid is built on Load (GridConstructed follows) and the picked rows are in SelectedRows.
  /// </summary>
  public class frmPicklist : Form
  {
    #region Members

    /// <summary>
    /// Holds every column and row shown in the grid; the rows handed back in SelectedRows belong to
    /// this table.
    /// </summary>
    private DataTable _table = new DataTable();
    /// <summary>
    /// Names of columns that are bound but hidden; ConstructGrid hides them again after each
    /// rebind.
    /// </summary>
    private List<string> _hiddenColumns = new List<string>();
    /// <summary>
    /// Written only in FormClosing and emptied at the start of every close.
    /// </summary>
    private List<DataRow> _selectedRows = new List<DataRow>();
    /// <summary>
    /// Stays null in design mode because the constructor creates it only at run time.
    /// </summary>
    private ZendeLiaHelp _help;

    private IContainer components;
    private ToolStrip toolStrip;
    private ToolStripLabel tslblInfo;
    public C1FlexGrid flexGrid;
    private ZendeLiaToolStrip toolStripButtons;
    public ToolStripButton tsButton1;
    public ToolStripButton tsButton2;
    private ToolStripButton btnCancel;
    private ToolStripButton btnOk;

    #endregion // Members

    #region Events

    /// <summary>
    /// Raised each time the grid has been built from the rows (on Load and by ConstructGrid).
    /// </summary>
    public event EventHandler GridConstructed;

    #endregion // Events

    #region Properties

    public string InfoText
    {
      get { return this.tslblInfo.Text; }
      set { this.tslblInfo.Text = value; }
    }

    public ZendeLiaHelp Help
    {
      get { return _help; }
    }

    /// <summary>
    /// The rows picked when the dialog was closed with OK, with the column values as added.
    /// </summary>
    public List<DataRow> SelectedRows
    {
      get { return _selectedRows; }
    }

    #endregion // Properties

    #region Constructors

    /// <summary>
    /// MultiSelect is passed to the grid to control whether one row or several can be chosen.
    /// </summary>
    public frmPicklist(bool MultiSelect)
    {
      InitializeComponent();
      this.StartPosition = FormStartPosition.CenterParent;
      this.flexGrid.MultiSelect = MultiSelect;

      // Skips creating the help object while the form is open in the designer.
      if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
      {
        _help = new ZendeLiaHelp();
      }
    }

    #endregion //Constructors

    #region Public Methods

    /// <summary>
    /// Name keys both the table column and the hidden-column lookup, so it has to be unique within
    /// the table.
    /// </summary>
    public void AddColumn(string Name, Type DataType, bool Visible = true)
    {
      _table.Columns.Add(Name, DataType);
      if (!Visible)
        _hiddenColumns.Add(Name);
    }

    /// <summary>
    /// Values fill the columns in the order they were added; for example, after AddColumn("Id") and
    /// AddColumn("Name"), AddRow(5, "A") puts 5 in Id.
    /// </summary>
    public void AddRow(params object[] Values)
    {
      _table.Rows.Add(Values);
    }

    /// <summary>
    /// Removes only the rows; the columns and the hidden-column list stay as they were.
    /// </summary>
    public void ClearRows()
    {
      _table.Rows.Clear();
    }

    /// <summary>
    /// Shows the rows in the grid, hides the columns added as not visible and raises
    /// GridConstructed.
    /// </summary>
    public void ConstructGrid()
    {
      // Clearing the source first makes the next assignment rebind, even when the table is the
      // same one.
      this.flexGrid.DataSource = null;
      this.flexGrid.DataSource = _table;
      foreach (string name in _hiddenColumns)
        this.flexGrid.Columns[name].Visible = false;
      this.flexGrid.AutoResizeColumns();
      // Starts with nothing selected, so an OK without a pick gives an empty SelectedRows.
      this.flexGrid.ClearSelection();

      GridConstructed?.Invoke(this, EventArgs.Empty);
    }

    #endregion // Public Methods

    #region Event Processing

    private void frmPicklist_Load(object sender, EventArgs e)
    {
      // Buttons the caller gave no text stay hidden.
      this.tsButton1.Visible = !string.IsNullOrEmpty(this.tsButton1.Text);
      this.tsButton2.Visible = !string.IsNullOrEmpty(this.tsButton2.Text);
      // Runs after the button visibility is set, so GridConstructed handlers see the final
      // toolbar.
      ConstructGrid();
    }

    private void flexGrid_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      // A row index of -1 is the header row, and double-clicking it does not close the form.
      if (e.RowIndex >= 0)
      {
        this.DialogResult = DialogResult.OK;
        this.Close();
      }
    }

    private void frmPicklist_FormClosing(object sender, FormClosingEventArgs e)
    {
      // Cleared on every close, so a Cancel leaves SelectedRows empty.
      _selectedRows.Clear();
      // Each bound row wraps a DataRowView of _table, and its Row is what callers receive.
      if (this.DialogResult == DialogResult.OK)
      {
        // In grid order, not in the order the rows were clicked.
        foreach (DataGridViewRow row in this.flexGrid.SelectedRows.Cast<DataGridViewRow>().OrderBy(r => r.Index))
          _selectedRows.Add(((DataRowView)row.DataBoundItem).Row);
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
      this.flexGrid = new C1.Win.C1FlexGrid.C1FlexGrid();
      this.toolStripButtons = new ZendeLia.ZendeLiaToolStrip();
      this.tsButton1 = new System.Windows.Forms.ToolStripButton();
      this.tsButton2 = new System.Windows.Forms.ToolStripButton();
      this.btnCancel = new System.Windows.Forms.ToolStripButton();
      this.btnOk = new System.Windows.Forms.ToolStripButton();
      this.toolStrip.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.flexGrid)).BeginInit();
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
      this.toolStrip.Size = new System.Drawing.Size(584, 25);
      this.toolStrip.TabIndex = 0;
      // 
      // tslblInfo
      // 
      this.tslblInfo.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
      this.tslblInfo.Margin = new System.Windows.Forms.Padding(3, 1, 0, 2);
      this.tslblInfo.Name = "tslblInfo";
      this.tslblInfo.Size = new System.Drawing.Size(50, 22);
      // 
      // flexGrid
      // 
      this.flexGrid.AllowUserToAddRows = false;
      this.flexGrid.AllowUserToDeleteRows = false;
      this.flexGrid.BackgroundColor = System.Drawing.SystemColors.Window;
      this.flexGrid.Dock = System.Windows.Forms.DockStyle.Fill;
      this.flexGrid.Location = new System.Drawing.Point(0, 25);
      this.flexGrid.Name = "flexGrid";
      this.flexGrid.ReadOnly = true;
      this.flexGrid.RowHeadersVisible = false;
      this.flexGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.flexGrid.Size = new System.Drawing.Size(584, 311);
      this.flexGrid.TabIndex = 1;
      this.flexGrid.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.flexGrid_CellDoubleClick);
      // 
      // toolStripButtons
      // 
      this.toolStripButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.toolStripButtons.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.toolStripButtons.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsButton1,
            this.tsButton2,
            this.btnCancel,
            this.btnOk});
      this.toolStripButtons.Location = new System.Drawing.Point(0, 336);
      this.toolStripButtons.Name = "toolStripButtons";
      this.toolStripButtons.Size = new System.Drawing.Size(584, 25);
      this.toolStripButtons.TabIndex = 2;
      // 
      // tsButton1
      // 
      this.tsButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsButton1.Name = "tsButton1";
      this.tsButton1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
      // 
      // tsButton2
      // 
      this.tsButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
      this.tsButton2.Name = "tsButton2";
      this.tsButton2.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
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
      // frmPicklist
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(584, 361);
      this.Controls.Add(this.flexGrid);
      this.Controls.Add(this.toolStripButtons);
      this.Controls.Add(this.toolStrip);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(400, 300);
      this.Name = "frmPicklist";
      this.ShowInTaskbar = false;
      this.Text = "Select";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmPicklist_FormClosing);
      this.Load += new System.EventHandler(this.frmPicklist_Load);
      this.toolStrip.ResumeLayout(false);
      this.toolStrip.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.flexGrid)).EndInit();
      this.toolStripButtons.ResumeLayout(false);
      this.toolStripButtons.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
