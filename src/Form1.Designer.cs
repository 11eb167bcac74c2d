namespace Server_Printer
{
    partial class Form1
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            timer1 = new System.Windows.Forms.Timer(components);
            lblTitulo = new Label();
            lblStatus = new Label();
            lblStatusValue = new Label();
            lblVersion = new Label();
            lblVersionValue = new Label();
            txtDb = new TextBox();
            txtApi = new TextBox();
            lblDb = new Label();
            lblApi = new Label();
            lblMeserosCompartidos = new Label();
            lblMeserosCompartidosValue = new Label();
            lblQrUrl = new Label();
            linkLabel = new LinkLabel();
            pbImagen = new PictureBox();
            txtLog = new TextBox();
            btnActualizar = new Button();
            btnIniciar = new Button();
            btnDetener = new Button();
            btnAbrirConfig = new Button();
            btnEditarDbConexion = new Button();
            btnPuntosImpresoras = new Button();
            btnProbar = new Button();
            listPrinters = new ListBox();
            lblPrinters = new Label();
            lblLog = new Label();
            txtConfigPath = new TextBox();
            lblConfig = new Label();
            grpGeneral = new GroupBox();
            grpPrinters = new GroupBox();
            grpLog = new GroupBox();
            actionsPanel = new FlowLayoutPanel();
            statusPanel = new FlowLayoutPanel();
            rootLayout = new TableLayoutPanel();
            generalLayout = new TableLayoutPanel();
            printersLayout = new TableLayoutPanel();
            printerActionsLayout = new TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)pbImagen).BeginInit();
            grpGeneral.SuspendLayout();
            grpPrinters.SuspendLayout();
            grpLog.SuspendLayout();
            actionsPanel.SuspendLayout();
            statusPanel.SuspendLayout();
            rootLayout.SuspendLayout();
            generalLayout.SuspendLayout();
            printersLayout.SuspendLayout();
            printerActionsLayout.SuspendLayout();
            SuspendLayout();
            // 
            // timer1
            // 
            timer1.Tick += timer1_Tick;
            // 
            // lblTitulo
            // 
            lblTitulo.AutoSize = true;
            lblTitulo.Font = new Font("Segoe UI Semibold", 16F, FontStyle.Bold);
            lblTitulo.Location = new Point(18, 18);
            lblTitulo.Name = "lblTitulo";
            lblTitulo.Size = new Size(202, 30);
            lblTitulo.TabIndex = 0;
            lblTitulo.Text = "Servidor Impresora";
            // 
            // lblStatus
            // 
            lblStatus.AutoSize = true;
            lblStatus.Location = new Point(24, 58);
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new Size(45, 15);
            lblStatus.TabIndex = 1;
            lblStatus.Text = "Estado:";
            // 
            // lblStatusValue
            // 
            lblStatusValue.AutoSize = true;
            lblStatusValue.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            lblStatusValue.Location = new Point(75, 58);
            lblStatusValue.Name = "lblStatusValue";
            lblStatusValue.Size = new Size(40, 15);
            lblStatusValue.TabIndex = 2;
            lblStatusValue.Text = "label1";
            // 
            // lblVersion
            // 
            lblVersion.AutoSize = true;
            lblVersion.Margin = new Padding(18, 0, 3, 0);
            lblVersion.Name = "lblVersion";
            lblVersion.Size = new Size(51, 15);
            lblVersion.TabIndex = 3;
            lblVersion.Text = "Version:";
            // 
            // lblVersionValue
            // 
            lblVersionValue.AutoSize = true;
            lblVersionValue.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            lblVersionValue.Name = "lblVersionValue";
            lblVersionValue.Size = new Size(34, 15);
            lblVersionValue.TabIndex = 4;
            lblVersionValue.Text = "0.0.0";
            // 
            // statusPanel
            // 
            statusPanel.AutoSize = true;
            statusPanel.Controls.Add(lblStatus);
            statusPanel.Controls.Add(lblStatusValue);
            statusPanel.Controls.Add(lblVersion);
            statusPanel.Controls.Add(lblVersionValue);
            statusPanel.Dock = DockStyle.Fill;
            statusPanel.Location = new Point(3, 36);
            statusPanel.Margin = new Padding(3, 0, 3, 12);
            statusPanel.Name = "statusPanel";
            statusPanel.Size = new Size(365, 15);
            statusPanel.TabIndex = 3;
            // 
            // txtDb
            // 
            txtDb.Location = new Point(24, 110);
            txtDb.Name = "txtDb";
            txtDb.ReadOnly = true;
            txtDb.Size = new Size(370, 23);
            txtDb.TabIndex = 3;
            // 
            // txtApi
            // 
            txtApi.Location = new Point(24, 154);
            txtApi.Name = "txtApi";
            txtApi.ReadOnly = true;
            txtApi.Size = new Size(370, 23);
            txtApi.TabIndex = 4;
            // 
            // lblDb
            // 
            lblDb.AutoSize = true;
            lblDb.Location = new Point(24, 92);
            lblDb.Name = "lblDb";
            lblDb.Size = new Size(79, 15);
            lblDb.TabIndex = 5;
            lblDb.Text = "Base de datos";
            // 
            // lblApi
            // 
            lblApi.AutoSize = true;
            lblApi.Location = new Point(24, 136);
            lblApi.Name = "lblApi";
            lblApi.Size = new Size(49, 15);
            lblApi.TabIndex = 6;
            lblApi.Text = "URL API";
            // 
            // lblMeserosCompartidos
            // 
            lblMeserosCompartidos.AutoSize = true;
            lblMeserosCompartidos.Dock = DockStyle.Fill;
            lblMeserosCompartidos.Name = "lblMeserosCompartidos";
            lblMeserosCompartidos.Size = new Size(365, 15);
            lblMeserosCompartidos.TabIndex = 7;
            lblMeserosCompartidos.Text = "Meseros compartidos";
            lblMeserosCompartidos.TextAlign = ContentAlignment.BottomLeft;
            // 
            // lblMeserosCompartidosValue
            // 
            lblMeserosCompartidosValue.AutoSize = true;
            lblMeserosCompartidosValue.Dock = DockStyle.Fill;
            lblMeserosCompartidosValue.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            lblMeserosCompartidosValue.Name = "lblMeserosCompartidosValue";
            lblMeserosCompartidosValue.Size = new Size(365, 15);
            lblMeserosCompartidosValue.TabIndex = 8;
            lblMeserosCompartidosValue.Text = "NO";
            lblMeserosCompartidosValue.TextAlign = ContentAlignment.BottomLeft;
            // 
            // lblQrUrl
            // 
            lblQrUrl.AutoSize = true;
            lblQrUrl.Dock = DockStyle.Fill;
            lblQrUrl.Location = new Point(3, 220);
            lblQrUrl.Name = "lblQrUrl";
            lblQrUrl.Size = new Size(365, 15);
            lblQrUrl.TabIndex = 9;
            lblQrUrl.Text = "URL QR";
            lblQrUrl.TextAlign = ContentAlignment.BottomLeft;
            // 
            // linkLabel
            // 
            linkLabel.Dock = DockStyle.Fill;
            linkLabel.Name = "linkLabel";
            linkLabel.Size = new Size(365, 36);
            linkLabel.TabIndex = 8;
            linkLabel.TabStop = true;
            linkLabel.Text = "linkLabel1";
            linkLabel.LinkClicked += linkLabel_LinkClicked;
            // 
            // pbImagen
            // 
            pbImagen.BorderStyle = BorderStyle.FixedSingle;
            pbImagen.Dock = DockStyle.Fill;
            pbImagen.Name = "pbImagen";
            pbImagen.Size = new Size(290, 290);
            pbImagen.SizeMode = PictureBoxSizeMode.Zoom;
            pbImagen.TabIndex = 9;
            pbImagen.TabStop = false;
            // 
            // txtLog
            // 
            txtLog.Dock = DockStyle.Fill;
            txtLog.Multiline = true;
            txtLog.Name = "txtLog";
            txtLog.ReadOnly = true;
            txtLog.ScrollBars = ScrollBars.Vertical;
            txtLog.Size = new Size(772, 172);
            txtLog.TabIndex = 10;
            // 
            // btnActualizar
            // 
            btnActualizar.Margin = new Padding(0, 0, 10, 10);
            btnActualizar.Name = "btnActualizar";
            btnActualizar.Size = new Size(110, 34);
            btnActualizar.TabIndex = 11;
            btnActualizar.Text = "Actualizar";
            btnActualizar.UseVisualStyleBackColor = true;
            btnActualizar.Click += btnActualizar_Click;
            // 
            // btnIniciar
            // 
            btnIniciar.Margin = new Padding(0, 0, 10, 10);
            btnIniciar.Name = "btnIniciar";
            btnIniciar.Size = new Size(110, 34);
            btnIniciar.TabIndex = 12;
            btnIniciar.Text = "Iniciar";
            btnIniciar.UseVisualStyleBackColor = true;
            btnIniciar.Click += btnIniciar_Click;
            // 
            // btnDetener
            // 
            btnDetener.Margin = new Padding(0, 0, 10, 10);
            btnDetener.Name = "btnDetener";
            btnDetener.Size = new Size(110, 34);
            btnDetener.TabIndex = 13;
            btnDetener.Text = "Detener";
            btnDetener.UseVisualStyleBackColor = true;
            btnDetener.Click += btnDetener_Click;
            // 
            // btnAbrirConfig
            // 
            btnAbrirConfig.Margin = new Padding(0, 0, 10, 10);
            btnAbrirConfig.Name = "btnAbrirConfig";
            btnAbrirConfig.Size = new Size(110, 34);
            btnAbrirConfig.TabIndex = 14;
            btnAbrirConfig.Text = "Config";
            btnAbrirConfig.UseVisualStyleBackColor = true;
            btnAbrirConfig.Click += btnAbrirConfig_Click;
            // 
            // btnEditarDbConexion
            // 
            btnEditarDbConexion.Margin = new Padding(0, 0, 10, 10);
            btnEditarDbConexion.Name = "btnEditarDbConexion";
            btnEditarDbConexion.Size = new Size(176, 34);
            btnEditarDbConexion.TabIndex = 15;
            btnEditarDbConexion.Text = "  DBConexion";
            btnEditarDbConexion.UseVisualStyleBackColor = false;
            btnEditarDbConexion.Click += btnEditarDbConexion_Click;
            // 
            // btnPuntosImpresoras
            // 
            btnPuntosImpresoras.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            btnPuntosImpresoras.Name = "btnPuntosImpresoras";
            btnPuntosImpresoras.Size = new Size(141, 34);
            btnPuntosImpresoras.TabIndex = 17;
            btnPuntosImpresoras.Text = "Puntos Impresoras";
            btnPuntosImpresoras.UseVisualStyleBackColor = true;
            btnPuntosImpresoras.Click += btnPuntosImpresoras_Click;
            // 
            // btnProbar
            // 
            btnProbar.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            btnProbar.Name = "btnProbar";
            btnProbar.Size = new Size(140, 34);
            btnProbar.TabIndex = 16;
            btnProbar.Text = "Probar";
            btnProbar.UseVisualStyleBackColor = true;
            btnProbar.Click += btnProbar_Click;
            // 
            // listPrinters
            // 
            listPrinters.Dock = DockStyle.Fill;
            listPrinters.FormattingEnabled = true;
            listPrinters.ItemHeight = 15;
            listPrinters.Name = "listPrinters";
            listPrinters.Size = new Size(290, 154);
            listPrinters.TabIndex = 18;
            // 
            // lblPrinters
            // 
            lblPrinters.AutoSize = true;
            lblPrinters.Dock = DockStyle.Fill;
            lblPrinters.Name = "lblPrinters";
            lblPrinters.Size = new Size(120, 15);
            lblPrinters.TabIndex = 19;
            lblPrinters.Text = "Impresoras instaladas";
            // 
            // lblLog
            // 
            lblLog.Name = "lblLog";
            lblLog.Size = new Size(86, 15);
            lblLog.TabIndex = 20;
            lblLog.Text = "Procesamiento";
            lblLog.AutoSize = true;
            // 
            // txtConfigPath
            // 
            txtConfigPath.Dock = DockStyle.Fill;
            txtConfigPath.Name = "txtConfigPath";
            txtConfigPath.ReadOnly = true;
            txtConfigPath.Size = new Size(365, 23);
            txtConfigPath.TabIndex = 21;
            // 
            // lblConfig
            // 
            lblConfig.Name = "lblConfig";
            lblConfig.Size = new Size(108, 15);
            lblConfig.TabIndex = 22;
            lblConfig.Text = "Archivo de settings";
            lblConfig.AutoSize = true;
            // 
            // grpGeneral
            // 
            grpGeneral.Controls.Add(generalLayout);
            grpGeneral.Dock = DockStyle.Fill;
            grpGeneral.Name = "grpGeneral";
            grpGeneral.Padding = new Padding(12);
            grpGeneral.Size = new Size(395, 352);
            grpGeneral.TabIndex = 23;
            grpGeneral.TabStop = false;
            grpGeneral.Text = "Configuracion general";
            // 
            // grpPrinters
            // 
            grpPrinters.Controls.Add(printersLayout);
            grpPrinters.Dock = DockStyle.Fill;
            grpPrinters.Name = "grpPrinters";
            grpPrinters.Padding = new Padding(12);
            grpPrinters.Size = new Size(353, 352);
            grpPrinters.TabIndex = 24;
            grpPrinters.TabStop = false;
            grpPrinters.Text = "Impresoras y codigo QR";
            // 
            // grpLog
            // 
            grpLog.Controls.Add(txtLog);
            grpLog.Dock = DockStyle.Fill;
            grpLog.Name = "grpLog";
            grpLog.Padding = new Padding(12);
            grpLog.Size = new Size(788, 202);
            grpLog.TabIndex = 25;
            grpLog.TabStop = false;
            grpLog.Text = "Procesamiento";
            // 
            // actionsPanel
            // 
            actionsPanel.AutoScroll = true;
            actionsPanel.Controls.Add(btnActualizar);
            actionsPanel.Controls.Add(btnIniciar);
            actionsPanel.Controls.Add(btnDetener);
            actionsPanel.Controls.Add(btnAbrirConfig);
            actionsPanel.Controls.Add(btnEditarDbConexion);
            actionsPanel.Name = "actionsPanel";
            actionsPanel.Size = new Size(365, 78);
            actionsPanel.TabIndex = 23;
            actionsPanel.Dock = DockStyle.Fill;
            actionsPanel.WrapContents = true;
            // 
            // rootLayout
            // 
            rootLayout.ColumnCount = 2;
            rootLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 52F));
            rootLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 48F));
            rootLayout.Controls.Add(grpGeneral, 0, 0);
            rootLayout.Controls.Add(grpPrinters, 1, 0);
            rootLayout.Controls.Add(grpLog, 0, 1);
            rootLayout.Dock = DockStyle.Fill;
            rootLayout.Location = new Point(12, 12);
            rootLayout.Name = "rootLayout";
            rootLayout.RowCount = 2;
            rootLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 58F));
            rootLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 42F));
            rootLayout.Size = new Size(788, 560);
            rootLayout.TabIndex = 26;
            rootLayout.SetColumnSpan(grpLog, 2);
            // 
            // generalLayout
            // 
            generalLayout.ColumnCount = 1;
            generalLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            generalLayout.Controls.Add(lblTitulo, 0, 0);
            generalLayout.Controls.Add(statusPanel, 0, 1);
            generalLayout.Controls.Add(lblDb, 0, 2);
            generalLayout.Controls.Add(txtDb, 0, 3);
            generalLayout.Controls.Add(lblApi, 0, 4);
            generalLayout.Controls.Add(txtApi, 0, 5);
            generalLayout.Controls.Add(lblMeserosCompartidos, 0, 6);
            generalLayout.Controls.Add(lblMeserosCompartidosValue, 0, 7);
            generalLayout.Controls.Add(lblConfig, 0, 8);
            generalLayout.Controls.Add(txtConfigPath, 0, 9);
            generalLayout.Controls.Add(lblQrUrl, 0, 10);
            generalLayout.Controls.Add(linkLabel, 0, 11);
            generalLayout.Controls.Add(actionsPanel, 0, 12);
            generalLayout.Dock = DockStyle.Fill;
            generalLayout.Location = new Point(12, 28);
            generalLayout.Name = "generalLayout";
            generalLayout.RowCount = 13;
            generalLayout.RowStyles.Add(new RowStyle());
            generalLayout.RowStyles.Add(new RowStyle());
            generalLayout.RowStyles.Add(new RowStyle());
            generalLayout.RowStyles.Add(new RowStyle());
            generalLayout.RowStyles.Add(new RowStyle());
            generalLayout.RowStyles.Add(new RowStyle());
            generalLayout.RowStyles.Add(new RowStyle());
            generalLayout.RowStyles.Add(new RowStyle());
            generalLayout.RowStyles.Add(new RowStyle());
            generalLayout.RowStyles.Add(new RowStyle());
            generalLayout.RowStyles.Add(new RowStyle());
            generalLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 42F));
            generalLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            generalLayout.Size = new Size(371, 312);
            generalLayout.TabIndex = 24;
            // 
            // printersLayout
            // 
            printersLayout.ColumnCount = 1;
            printersLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            printersLayout.Controls.Add(lblPrinters, 0, 0);
            printersLayout.Controls.Add(listPrinters, 0, 1);
            printersLayout.Controls.Add(printerActionsLayout, 0, 2);
            printersLayout.Controls.Add(pbImagen, 0, 3);
            printersLayout.Dock = DockStyle.Fill;
            printersLayout.Location = new Point(12, 28);
            printersLayout.Name = "printersLayout";
            printersLayout.RowCount = 4;
            printersLayout.RowStyles.Add(new RowStyle());
            printersLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 45F));
            printersLayout.RowStyles.Add(new RowStyle());
            printersLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 55F));
            printersLayout.Size = new Size(329, 307);
            printersLayout.TabIndex = 0;
            // 
            // printerActionsLayout
            // 
            printerActionsLayout.ColumnCount = 2;
            printerActionsLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            printerActionsLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            printerActionsLayout.Controls.Add(btnProbar, 0, 0);
            printerActionsLayout.Controls.Add(btnPuntosImpresoras, 1, 0);
            printerActionsLayout.Dock = DockStyle.Fill;
            printerActionsLayout.Location = new Point(3, 142);
            printerActionsLayout.Name = "printerActionsLayout";
            printerActionsLayout.RowCount = 1;
            printerActionsLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            printerActionsLayout.Size = new Size(323, 40);
            printerActionsLayout.TabIndex = 1;
            // 
            // Form1
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(245, 247, 250);
            ClientSize = new Size(812, 584);
            Controls.Add(rootLayout);
            Icon = (Icon)resources.GetObject("$this.Icon");
            MinimumSize = new Size(760, 560);
            Name = "Form1";
            Padding = new Padding(12);
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Server Printer";
            WindowState = FormWindowState.Maximized;
            Load += Form1_Load;
            ((System.ComponentModel.ISupportInitialize)pbImagen).EndInit();
            grpGeneral.ResumeLayout(false);
            grpPrinters.ResumeLayout(false);
            grpLog.ResumeLayout(false);
            grpLog.PerformLayout();
            actionsPanel.ResumeLayout(false);
            statusPanel.ResumeLayout(false);
            statusPanel.PerformLayout();
            rootLayout.ResumeLayout(false);
            generalLayout.ResumeLayout(false);
            generalLayout.PerformLayout();
            printersLayout.ResumeLayout(false);
            printersLayout.PerformLayout();
            printerActionsLayout.ResumeLayout(false);
            grpGeneral.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
        private System.Windows.Forms.Timer timer1;
        private Label lblTitulo;
        private Label lblStatus;
        private Label lblStatusValue;
        private Label lblVersion;
        private Label lblVersionValue;
        private TextBox txtDb;
        private TextBox txtApi;
        private Label lblDb;
        private Label lblApi;
        private Label lblMeserosCompartidos;
        private Label lblMeserosCompartidosValue;
        private Label lblQrUrl;
        private LinkLabel linkLabel;
        private PictureBox pbImagen;
        private TextBox txtLog;
        private Button btnActualizar;
        private Button btnIniciar;
        private Button btnDetener;
        private Button btnAbrirConfig;
        private Button btnEditarDbConexion;
        private Button btnPuntosImpresoras;
        private Button btnProbar;
        private ListBox listPrinters;
        private Label lblPrinters;
        private Label lblLog;
        private TextBox txtConfigPath;
        private Label lblConfig;
        private GroupBox grpGeneral;
        private GroupBox grpPrinters;
        private GroupBox grpLog;
        private FlowLayoutPanel actionsPanel;
        private FlowLayoutPanel statusPanel;
        private TableLayoutPanel rootLayout;
        private TableLayoutPanel generalLayout;
        private TableLayoutPanel printersLayout;
        private TableLayoutPanel printerActionsLayout;
    }
}
