/*
 * Lets the user pick one database from those on a server. On load, and each time List is pressed,
 * the server text is standardized into Server and the list box is refilled from
 * Sql.GetDatabaseNamesList for the provider in StaticMembers. OK is enabled only while an item is
 * selected, and a double click on the list presses it. After the dialog closes, callers read
 * Server, Database and DatabaseList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace ZendeLia
{
    /// <summary>
    /// Lists the Operator10 databases of a server; the server may be changed and listed again.
    /// </summary>
    public class frmDBSelect : Form
    {
        #region Members

        private IContainer components;
        private Label lblServer;
        private TextBox txtServer;
        private Button btnList;
        private ListBox lstDatabases;
        private Button btnOk;
        private Button btnCancel;

        #endregion // Members

        #region Properties

        /// <summary>
        /// Set only by a listing, so it names the server whose databases are shown, even if the
        /// text box was edited afterwards without pressing List.
        /// </summary>
        public string Server { get; private set; }

        public string Database
        {
            get { return lstDatabases.SelectedItem as string; }
        }

        public IEnumerable<DatabaseItem> DatabaseList
        {
            // Wraps each listed name, in list order, in a new DatabaseItem with only Name set; the
            // sequence is lazy, so it reflects the list when it is enumerated.
            get { return lstDatabases.Items.Cast<string>().Select(name => new DatabaseItem() { Name = name }); }
        }

        #endregion // Properties

        #region Constructors

        public frmDBSelect(frmMain MainForm, string Server)
        {
            InitializeComponent();
            this.StartPosition = FormStartPosition.CenterParent;
            this.txtServer.Text = Server;
        }

        #endregion // Constructors

        #region Event Processing

        private void frmDBSelect_Load(object sender, EventArgs e)
        {
            // Lists at once for the server passed to the constructor, so the dialog opens filled.
            btnList_Click(null, null);
        }

        private void btnList_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            Server = Sql.StandardizedServerName(txtServer.Text);
            // Clearing first makes a new listing replace the old names rather than add to them.
            lstDatabases.Items.Clear();
            lstDatabases.Items.AddRange(Sql.GetDatabaseNamesList(StaticMembers.providerType, Server).ToArray());
            this.Cursor = Cursors.Default;
        }

        private void lstDatabases_SelectedIndexChanged(object sender, EventArgs e)
        {
            btnOk.Enabled = lstDatabases.SelectedIndex >= 0;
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

        private void InitializeComponent()
        {
            this.lblServer = new System.Windows.Forms.Label();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.btnList = new System.Windows.Forms.Button();
            this.lstDatabases = new System.Windows.Forms.ListBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblServer
            // 
            this.lblServer.AutoSize = true;
            this.lblServer.Location = new System.Drawing.Point(12, 15);
            this.lblServer.Name = "lblServer";
            this.lblServer.Text = "Server:";
            // 
            // txtServer
            // 
            this.txtServer.Location = new System.Drawing.Point(70, 12);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(150, 23);
            // 
            // btnList
            // 
            this.btnList.Location = new System.Drawing.Point(226, 11);
            this.btnList.Name = "btnList";
            this.btnList.Size = new System.Drawing.Size(75, 25);
            this.btnList.Text = "List";
            this.btnList.Click += new System.EventHandler(this.btnList_Click);
            // 
            // lstDatabases
            // 
            this.lstDatabases.Location = new System.Drawing.Point(12, 44);
            this.lstDatabases.Name = "lstDatabases";
            this.lstDatabases.Size = new System.Drawing.Size(289, 184);
            this.lstDatabases.SelectedIndexChanged += new System.EventHandler(this.lstDatabases_SelectedIndexChanged);
            this.lstDatabases.DoubleClick += new System.EventHandler((s, e) => { if (this.btnOk.Enabled) this.btnOk.PerformClick(); });
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Enabled = false;
            this.btnOk.Location = new System.Drawing.Point(145, 236);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 25);
            this.btnOk.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(226, 236);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.Text = "Cancel";
            // 
            // frmDBSelect
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(313, 273);
            this.Controls.Add(this.lblServer);
            this.Controls.Add(this.txtServer);
            this.Controls.Add(this.btnList);
            this.Controls.Add(this.lstDatabases);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Font = StaticMembers.appFont;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDBSelect";
            this.Text = "Select a Database";
            this.Load += new System.EventHandler(this.frmDBSelect_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion // Designer Generated Code
    }
}
