namespace ZendeLia
{
    partial class frmLinkSetup
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.tslblInfo = new System.Windows.Forms.ToolStripLabel();
            this.btnSave = new System.Windows.Forms.ToolStripButton();
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.lblHistorianTag = new System.Windows.Forms.Label();
            this.lblZendeLiaServer = new System.Windows.Forms.Label();
            this.lblZendeLiaDatabase = new System.Windows.Forms.Label();
            this.lblZendeLiaFLP = new System.Windows.Forms.Label();
            this.cmbZendeLiaServer = new System.Windows.Forms.ComboBox();
            this.cmbZendeLiaDatabase = new System.Windows.Forms.ComboBox();
            this.txtHistorianTag = new System.Windows.Forms.TextBox();
            this.txtZendeLiaFLP = new System.Windows.Forms.TextBox();
            this.lblResolution = new System.Windows.Forms.Label();
            this.lblSummary = new System.Windows.Forms.Label();
            this.cmbResolution = new System.Windows.Forms.ComboBox();
            this.cmbSummaryType = new System.Windows.Forms.ComboBox();
            this.lblStartDate = new System.Windows.Forms.Label();
            this.atbStartDate = new ZendeLiaTextBox();
            this.lblEndDate = new System.Windows.Forms.Label();
            this.atbEndDate = new ZendeLiaTextBox();
            this.listView = new System.Windows.Forms.ListView();
            this.colDate = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colValue = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colQuality = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.lblNumValues = new System.Windows.Forms.Label();
            this.lblFetchTime = new System.Windows.Forms.Label();
            this.btnZendeLiaFLP = new System.Windows.Forms.Button();
            this.btnHistorianTag = new System.Windows.Forms.Button();
            this.chkbxAutoCollect = new System.Windows.Forms.CheckBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tslblTestInfo = new System.Windows.Forms.ToolStripLabel();
            this.btnTest = new System.Windows.Forms.ToolStripButton();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStrip.SuspendLayout();
            this.tableLayoutPanel.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.BackColor = System.Drawing.SystemColors.Info;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tslblInfo,
            this.btnSave});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(512, 25);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "toolStrip1";
            // 
            // tslblInfo
            // 
            this.tslblInfo.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.tslblInfo.Margin = new System.Windows.Forms.Padding(3, 1, 0, 2);
            this.tslblInfo.Name = "tslblInfo";
            this.tslblInfo.Size = new System.Drawing.Size(66, 22);
            this.tslblInfo.Text = "Link Setup";
            // 
            // btnSave
            // 
            this.btnSave.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSave.Margin = new System.Windows.Forms.Padding(0, 1, 1, 2);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(35, 22);
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.tsbtnSave_Click);
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.ColumnCount = 10;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 46F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 80F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanel.Controls.Add(this.lblHistorianTag, 1, 2);
            this.tableLayoutPanel.Controls.Add(this.lblZendeLiaServer, 1, 3);
            this.tableLayoutPanel.Controls.Add(this.lblZendeLiaDatabase, 1, 4);
            this.tableLayoutPanel.Controls.Add(this.lblZendeLiaFLP, 1, 5);
            this.tableLayoutPanel.Controls.Add(this.cmbZendeLiaServer, 3, 3);
            this.tableLayoutPanel.Controls.Add(this.cmbZendeLiaDatabase, 3, 4);
            this.tableLayoutPanel.Controls.Add(this.txtHistorianTag, 3, 2);
            this.tableLayoutPanel.Controls.Add(this.txtZendeLiaFLP, 3, 5);
            this.tableLayoutPanel.Controls.Add(this.lblResolution, 1, 6);
            this.tableLayoutPanel.Controls.Add(this.lblSummary, 1, 7);
            this.tableLayoutPanel.Controls.Add(this.cmbResolution, 3, 6);
            this.tableLayoutPanel.Controls.Add(this.cmbSummaryType, 3, 7);
            this.tableLayoutPanel.Controls.Add(this.lblStartDate, 1, 10);
            this.tableLayoutPanel.Controls.Add(this.atbStartDate, 2, 10);
            this.tableLayoutPanel.Controls.Add(this.lblEndDate, 4, 10);
            this.tableLayoutPanel.Controls.Add(this.atbEndDate, 5, 10);
            this.tableLayoutPanel.Controls.Add(this.listView, 1, 12);
            this.tableLayoutPanel.Controls.Add(this.lblNumValues, 1, 11);
            this.tableLayoutPanel.Controls.Add(this.lblFetchTime, 4, 11);
            this.tableLayoutPanel.Controls.Add(this.btnZendeLiaFLP, 7, 5);
            this.tableLayoutPanel.Controls.Add(this.btnHistorianTag, 7, 2);
            this.tableLayoutPanel.Controls.Add(this.chkbxAutoCollect, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.toolStrip1, 0, 9);
            this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 25);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 14;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(512, 455);
            this.tableLayoutPanel.TabIndex = 1;
            // 
            // lblHistorianTag
            // 
            this.tableLayoutPanel.SetColumnSpan(this.lblHistorianTag, 2);
            this.lblHistorianTag.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblHistorianTag.Location = new System.Drawing.Point(13, 33);
            this.lblHistorianTag.Name = "lblHistorianTag";
            this.lblHistorianTag.Size = new System.Drawing.Size(100, 26);
            this.lblHistorianTag.TabIndex = 0;
            this.lblHistorianTag.Text = "Historian Tag:";
            this.lblHistorianTag.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblZendeLiaServer
            // 
            this.tableLayoutPanel.SetColumnSpan(this.lblZendeLiaServer, 2);
            this.lblZendeLiaServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblZendeLiaServer.Location = new System.Drawing.Point(13, 59);
            this.lblZendeLiaServer.Name = "lblZendeLiaServer";
            this.lblZendeLiaServer.Size = new System.Drawing.Size(100, 27);
            this.lblZendeLiaServer.TabIndex = 3;
            this.lblZendeLiaServer.Text = "ZendeLia Server:";
            this.lblZendeLiaServer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblZendeLiaDatabase
            // 
            this.tableLayoutPanel.SetColumnSpan(this.lblZendeLiaDatabase, 2);
            this.lblZendeLiaDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblZendeLiaDatabase.Location = new System.Drawing.Point(13, 86);
            this.lblZendeLiaDatabase.Name = "lblZendeLiaDatabase";
            this.lblZendeLiaDatabase.Size = new System.Drawing.Size(100, 27);
            this.lblZendeLiaDatabase.TabIndex = 5;
            this.lblZendeLiaDatabase.Text = "ZendeLia Database:";
            this.lblZendeLiaDatabase.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblZendeLiaFLP
            // 
            this.tableLayoutPanel.SetColumnSpan(this.lblZendeLiaFLP, 2);
            this.lblZendeLiaFLP.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblZendeLiaFLP.Location = new System.Drawing.Point(13, 113);
            this.lblZendeLiaFLP.Name = "lblZendeLiaFLP";
            this.lblZendeLiaFLP.Size = new System.Drawing.Size(100, 26);
            this.lblZendeLiaFLP.TabIndex = 7;
            this.lblZendeLiaFLP.Text = "ZendeLia F:L:P:";
            this.lblZendeLiaFLP.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmbZendeLiaServer
            // 
            this.tableLayoutPanel.SetColumnSpan(this.cmbZendeLiaServer, 3);
            this.cmbZendeLiaServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmbZendeLiaServer.FormattingEnabled = true;
            this.cmbZendeLiaServer.Location = new System.Drawing.Point(119, 62);
            this.cmbZendeLiaServer.Name = "cmbZendeLiaServer";
            this.cmbZendeLiaServer.Size = new System.Drawing.Size(276, 21);
            this.cmbZendeLiaServer.TabIndex = 4;
            this.cmbZendeLiaServer.SelectionChangeCommitted += new System.EventHandler(this.cmbZendeLiaServer_SelectionChangeCommitted);
            this.cmbZendeLiaServer.Validated += new System.EventHandler(this.cmbZendeLiaServer_Validated);
            // 
            // cmbZendeLiaDatabase
            // 
            this.tableLayoutPanel.SetColumnSpan(this.cmbZendeLiaDatabase, 3);
            this.cmbZendeLiaDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmbZendeLiaDatabase.FormattingEnabled = true;
            this.cmbZendeLiaDatabase.Location = new System.Drawing.Point(119, 89);
            this.cmbZendeLiaDatabase.Name = "cmbZendeLiaDatabase";
            this.cmbZendeLiaDatabase.Size = new System.Drawing.Size(276, 21);
            this.cmbZendeLiaDatabase.TabIndex = 6;
            this.cmbZendeLiaDatabase.SelectionChangeCommitted += new System.EventHandler(this.cmbZendeLiaDatabase_SelectionChangeCommitted);
            this.cmbZendeLiaDatabase.Validated += new System.EventHandler(this.cmbZendeLiaDatabase_Validated);
            // 
            // txtHistorianTag
            // 
            this.tableLayoutPanel.SetColumnSpan(this.txtHistorianTag, 4);
            this.txtHistorianTag.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtHistorianTag.Location = new System.Drawing.Point(119, 36);
            this.txtHistorianTag.Name = "txtHistorianTag";
            this.txtHistorianTag.Size = new System.Drawing.Size(332, 20);
            this.txtHistorianTag.TabIndex = 1;
            this.txtHistorianTag.Validated += new System.EventHandler(this.txtHistorianTag_Validated);
            // 
            // txtZendeLiaFLP
            // 
            this.tableLayoutPanel.SetColumnSpan(this.txtZendeLiaFLP, 4);
            this.txtZendeLiaFLP.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtZendeLiaFLP.Location = new System.Drawing.Point(119, 116);
            this.txtZendeLiaFLP.Name = "txtZendeLiaFLP";
            this.txtZendeLiaFLP.ReadOnly = true;
            this.txtZendeLiaFLP.Size = new System.Drawing.Size(332, 20);
            this.txtZendeLiaFLP.TabIndex = 8;
            // 
            // lblResolution
            // 
            this.tableLayoutPanel.SetColumnSpan(this.lblResolution, 2);
            this.lblResolution.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblResolution.Location = new System.Drawing.Point(13, 139);
            this.lblResolution.Name = "lblResolution";
            this.lblResolution.Size = new System.Drawing.Size(100, 27);
            this.lblResolution.TabIndex = 10;
            this.lblResolution.Text = "Resolution:";
            this.lblResolution.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblSummary
            // 
            this.tableLayoutPanel.SetColumnSpan(this.lblSummary, 2);
            this.lblSummary.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSummary.Location = new System.Drawing.Point(13, 166);
            this.lblSummary.Name = "lblSummary";
            this.lblSummary.Size = new System.Drawing.Size(100, 27);
            this.lblSummary.TabIndex = 12;
            this.lblSummary.Text = "Summary Type:";
            this.lblSummary.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmbResolution
            // 
            this.tableLayoutPanel.SetColumnSpan(this.cmbResolution, 2);
            this.cmbResolution.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmbResolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbResolution.FormattingEnabled = true;
            this.cmbResolution.Location = new System.Drawing.Point(119, 142);
            this.cmbResolution.Name = "cmbResolution";
            this.cmbResolution.Size = new System.Drawing.Size(140, 21);
            this.cmbResolution.TabIndex = 11;
            this.cmbResolution.SelectionChangeCommitted += new System.EventHandler(this.cmbResolution_SelectionChangeCommitted);
            // 
            // cmbSummaryType
            // 
            this.tableLayoutPanel.SetColumnSpan(this.cmbSummaryType, 2);
            this.cmbSummaryType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cmbSummaryType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSummaryType.FormattingEnabled = true;
            this.cmbSummaryType.Location = new System.Drawing.Point(119, 169);
            this.cmbSummaryType.Name = "cmbSummaryType";
            this.cmbSummaryType.Size = new System.Drawing.Size(140, 21);
            this.cmbSummaryType.TabIndex = 13;
            this.cmbSummaryType.SelectionChangeCommitted += new System.EventHandler(this.cmbSummaryType_SelectionChangeCommitted);
            // 
            // lblStartDate
            // 
            this.lblStartDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblStartDate.Location = new System.Drawing.Point(13, 228);
            this.lblStartDate.Name = "lblStartDate";
            this.lblStartDate.Size = new System.Drawing.Size(54, 27);
            this.lblStartDate.TabIndex = 14;
            this.lblStartDate.Text = "Start:";
            this.lblStartDate.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // atbStartDate
            // 
            this.atbStartDate.ZendeLia_Mode = ZendeLiaTextBoxMode.Calendar;
            this.tableLayoutPanel.SetColumnSpan(this.atbStartDate, 2);
            this.atbStartDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.atbStartDate.Location = new System.Drawing.Point(73, 231);
            this.atbStartDate.Name = "atbStartDate";
            this.atbStartDate.Size = new System.Drawing.Size(120, 20);
            this.atbStartDate.TabIndex = 15;
            this.atbStartDate.OnButtonClick += new System.EventHandler(this.atbStartDate_OnButtonClick);
            // 
            // lblEndDate
            // 
            this.lblEndDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblEndDate.Location = new System.Drawing.Point(216, 228);
            this.lblEndDate.Margin = new System.Windows.Forms.Padding(20, 0, 3, 0);
            this.lblEndDate.Name = "lblEndDate";
            this.lblEndDate.Size = new System.Drawing.Size(43, 27);
            this.lblEndDate.TabIndex = 16;
            this.lblEndDate.Text = "End:";
            this.lblEndDate.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // atbEndDate
            // 
            this.atbEndDate.ZendeLia_Mode = ZendeLiaTextBoxMode.Calendar;
            this.atbEndDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.atbEndDate.Location = new System.Drawing.Point(265, 231);
            this.atbEndDate.Name = "atbEndDate";
            this.atbEndDate.Size = new System.Drawing.Size(130, 20);
            this.atbEndDate.TabIndex = 17;
            this.atbEndDate.OnButtonClick += new System.EventHandler(this.atbEndDate_OnButtonClick);
            // 
            // listView
            // 
            this.listView.AutoArrange = false;
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colDate,
            this.colValue,
            this.colQuality});
            this.tableLayoutPanel.SetColumnSpan(this.listView, 7);
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.GridLines = true;
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView.HideSelection = false;
            this.listView.LabelWrap = false;
            this.listView.Location = new System.Drawing.Point(13, 271);
            this.listView.Name = "listView";
            this.listView.ShowGroups = false;
            this.listView.Size = new System.Drawing.Size(486, 171);
            this.listView.TabIndex = 19;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listView_MouseUp);
            // 
            // colDate
            // 
            this.colDate.Text = "Date";
            this.colDate.Width = 120;
            // 
            // colValue
            // 
            this.colValue.Text = "Value";
            this.colValue.Width = 150;
            // 
            // colQuality
            // 
            this.colQuality.Text = "Quality";
            this.colQuality.Width = 100;
            // 
            // lblNumValues
            // 
            this.lblNumValues.AutoSize = true;
            this.tableLayoutPanel.SetColumnSpan(this.lblNumValues, 3);
            this.lblNumValues.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblNumValues.Location = new System.Drawing.Point(13, 255);
            this.lblNumValues.Name = "lblNumValues";
            this.lblNumValues.Size = new System.Drawing.Size(180, 13);
            this.lblNumValues.TabIndex = 22;
            this.lblNumValues.Text = "<num values>";
            // 
            // lblFetchTime
            // 
            this.lblFetchTime.AutoSize = true;
            this.tableLayoutPanel.SetColumnSpan(this.lblFetchTime, 3);
            this.lblFetchTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblFetchTime.Location = new System.Drawing.Point(199, 255);
            this.lblFetchTime.Name = "lblFetchTime";
            this.lblFetchTime.Size = new System.Drawing.Size(252, 13);
            this.lblFetchTime.TabIndex = 23;
            this.lblFetchTime.Text = "<fetch time>";
            // 
            // btnZendeLiaFLP
            // 
            this.btnZendeLiaFLP.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnZendeLiaFLP.Location = new System.Drawing.Point(457, 116);
            this.btnZendeLiaFLP.Margin = new System.Windows.Forms.Padding(3, 3, 20, 3);
            this.btnZendeLiaFLP.Name = "btnZendeLiaFLP";
            this.btnZendeLiaFLP.Size = new System.Drawing.Size(25, 20);
            this.btnZendeLiaFLP.TabIndex = 9;
            this.btnZendeLiaFLP.Text = "...";
            this.btnZendeLiaFLP.UseVisualStyleBackColor = true;
            this.btnZendeLiaFLP.Click += new System.EventHandler(this.btnZendeLiaFLP_Click);
            // 
            // btnHistorianTag
            // 
            this.btnHistorianTag.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnHistorianTag.Location = new System.Drawing.Point(457, 36);
            this.btnHistorianTag.Margin = new System.Windows.Forms.Padding(3, 3, 20, 3);
            this.btnHistorianTag.Name = "btnHistorianTag";
            this.btnHistorianTag.Size = new System.Drawing.Size(25, 20);
            this.btnHistorianTag.TabIndex = 2;
            this.btnHistorianTag.Text = "...";
            this.btnHistorianTag.UseVisualStyleBackColor = true;
            this.btnHistorianTag.Click += new System.EventHandler(this.btnHistorianTag_Click);
            // 
            // chkbxAutoCollect
            // 
            this.chkbxAutoCollect.AutoSize = true;
            this.chkbxAutoCollect.Checked = true;
            this.chkbxAutoCollect.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tableLayoutPanel.SetColumnSpan(this.chkbxAutoCollect, 3);
            this.chkbxAutoCollect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chkbxAutoCollect.Location = new System.Drawing.Point(13, 13);
            this.chkbxAutoCollect.Name = "chkbxAutoCollect";
            this.chkbxAutoCollect.Size = new System.Drawing.Size(180, 17);
            this.chkbxAutoCollect.TabIndex = 24;
            this.chkbxAutoCollect.Text = "Auto-collect this link";
            this.chkbxAutoCollect.UseVisualStyleBackColor = true;
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = System.Drawing.SystemColors.Info;
            this.tableLayoutPanel.SetColumnSpan(this.toolStrip1, 10);
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tslblTestInfo,
            this.btnTest});
            this.toolStrip1.Location = new System.Drawing.Point(0, 203);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(512, 25);
            this.toolStrip1.TabIndex = 25;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tslblTestInfo
            // 
            this.tslblTestInfo.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.tslblTestInfo.Margin = new System.Windows.Forms.Padding(3, 1, 0, 2);
            this.tslblTestInfo.Name = "tslblTestInfo";
            this.tslblTestInfo.Size = new System.Drawing.Size(73, 22);
            this.tslblTestInfo.Text = "Link Testing";
            // 
            // btnTest
            // 
            this.btnTest.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnTest.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnTest.Name = "btnTest";
            this.btnTest.Size = new System.Drawing.Size(32, 22);
            this.btnTest.Text = "Test";
            this.btnTest.ToolTipText = "Test Link";
            this.btnTest.Click += new System.EventHandler(this.tsbtnTest_Click);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // statusStrip1
            // 
            this.statusStrip1.BackColor = System.Drawing.SystemColors.Info;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel});
            this.statusStrip1.Location = new System.Drawing.Point(0, 480);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(512, 22);
            this.statusStrip1.TabIndex = 2;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // statusLabel
            // 
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(48, 17);
            this.statusLabel.Text = "Success";
            this.statusLabel.Visible = false;
            // 
            // frmLinkSetup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(512, 502);
            this.Controls.Add(this.tableLayoutPanel);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(528, 1200);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(528, 448);
            this.Name = "frmLinkSetup";
            this.Text = "Link Setup";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmLinkSetup_FormClosing);
            this.Load += new System.EventHandler(this.frmLinkSetup_Load);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripLabel tslblInfo;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Label lblHistorianTag;
        private System.Windows.Forms.Label lblZendeLiaServer;
        private System.Windows.Forms.Label lblZendeLiaDatabase;
        private System.Windows.Forms.Label lblZendeLiaFLP;
        private System.Windows.Forms.ComboBox cmbZendeLiaServer;
        private System.Windows.Forms.ComboBox cmbZendeLiaDatabase;
        private System.Windows.Forms.ToolStripButton btnSave;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.Button btnHistorianTag;
        private System.Windows.Forms.Button btnZendeLiaFLP;
        private System.Windows.Forms.TextBox txtHistorianTag;
        private System.Windows.Forms.TextBox txtZendeLiaFLP;
        private System.Windows.Forms.Label lblResolution;
        private System.Windows.Forms.Label lblSummary;
        private System.Windows.Forms.ComboBox cmbResolution;
        private System.Windows.Forms.ComboBox cmbSummaryType;
        private System.Windows.Forms.Label lblStartDate;
        private ZendeLiaTextBox atbStartDate;
        private System.Windows.Forms.Label lblEndDate;
        private ZendeLiaTextBox atbEndDate;
        private System.Windows.Forms.ListView listView;
        private System.Windows.Forms.ColumnHeader colDate;
        private System.Windows.Forms.ColumnHeader colValue;
        private System.Windows.Forms.ColumnHeader colQuality;
        private System.Windows.Forms.Label lblNumValues;
        private System.Windows.Forms.Label lblFetchTime;
        private System.Windows.Forms.CheckBox chkbxAutoCollect;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripLabel tslblTestInfo;
        private System.Windows.Forms.ToolStripButton btnTest;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;





    }
}
