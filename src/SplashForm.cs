/*
 * A small fixed window that switches between a loading panel with a spinner and a database-name
 * entry panel, by toggling the visibility of two panels docked over the same area. Each public
 * method re-posts itself with BeginInvoke when called off the UI thread, so background tasks can
 * call it directly. Pressing Guardar trims and checks the name, disables the entry controls and
 * raises DatabaseSubmitted. The subscriber is then expected to call one of the Show methods:
 * ShowLoadingState hides the panel, and the two setup states enable the controls again.
 */
namespace Server_Printer
{
    // Ventana inicial del servidor. Conserva dos estados dentro del mismo
    // formulario: cargando y configurando la base de datos.
    sealed class SplashForm : Form
    {
        #region Campos

        private System.ComponentModel.IContainer? components;
        private Panel pnlLoading;
        private Panel pnlSetup;
        private Label lblTitle;
        private Label lblSubtitle;
        private Label lblStatus;
        private LoadingSpinner spinner;
        private Label lblSetupTitle;
        private Label lblSetupDescription;
        private Label lblSupport;
        private Label lblSetupStatus;
        private Label lblDatabase;
        private TextBox txtDatabase;
        private Button btnGuardar;
        private Button btnCancelar;
        #endregion

        #region Evento publico
        /// <summary>
        /// Raised only with a trimmed, non-blank name, and only after the entry controls are
        /// disabled. Nothing in this class re-enables them afterwards, so the handler must move the
        /// form to another state.
        /// </summary>
        public event Action<string>? DatabaseSubmitted;
        #endregion

        #region Constructor
        public SplashForm()
        {
            InitializeComponent();
        }
        #endregion

        #region Actualizar mensajes
        public void SetStatus(string message)
        {
            if (InvokeRequired)
            {
                // BeginInvoke queues the call on the UI thread and returns at once, so the label
                // changes later and the caller never waits for it.
                BeginInvoke(new Action(() => SetStatus(message)));
                return;
            }

            lblStatus.Text = message;
        }

        public void SetDatabaseName(string? databaseName)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => SetDatabaseName(databaseName)));
                return;
            }

            txtDatabase.Text = databaseName ?? string.Empty;
        }
        #endregion

        #region Cambiar estados
        public void ShowLoadingState(string message)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => ShowLoadingState(message)));
                return;
            }

            pnlLoading.Visible = true;
            pnlSetup.Visible = false;
            lblStatus.Text = message;
            // The spinner runs only in the loading state; both setup states stop it.
            spinner.Start();
        }

        public void ShowSetupState(string? message = null, string? databaseName = null)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => ShowSetupState(message, databaseName)));
                return;
            }

            pnlLoading.Visible = false;
            pnlSetup.Visible = true;
            spinner.Stop();
            // SetSetupBusy(false) clears lblSetupStatus and resets its colour to red, so it must
            // run before the status text is set below, or the message would be erased.
            SetSetupBusy(false);

            lblSetupTitle.Text = "Configurar Base de Datos";
            lblSetupDescription.Text = "No se encontro una configuracion local para iniciar el servidor.";
            lblSupport.Text = "Comuniquese con el soporte tecnico de VALMERIX PC SAS y solicite el nombre de la base de datos asignada a su empresa. La configuracion local se guardara en C:\\ValmerixPC_JSON\\DBJson.json.";
            lblSetupStatus.Text = message ?? string.Empty;
            txtDatabase.Text = databaseName ?? string.Empty;
            // Focus followed by SelectAll lets the user type over a prefilled name straight away.
            txtDatabase.Focus();
            txtDatabase.SelectAll();
        }

        public void ShowConnectionErrorState(string message, string? databaseName = null)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => ShowConnectionErrorState(message, databaseName)));
                return;
            }

            pnlLoading.Visible = false;
            pnlSetup.Visible = true;
            spinner.Stop();
            // Same order as in ShowSetupState: unlocking the controls clears the status label, so
            // the error message is written afterwards.
            SetSetupBusy(false);

            lblSetupTitle.Text = "Conexion no disponible";
            lblSetupDescription.Text = "Se encontro una configuracion local, pero no fue posible cargar la informacion principal desde SQL Server.";
            lblSupport.Text = "Revise la base de datos configurada, la conectividad del API y los datos de DBConexion. Puede corregir el nombre de la base si es necesario.";
            lblSetupStatus.Text = message;
            txtDatabase.Text = databaseName ?? string.Empty;
            txtDatabase.Focus();
            txtDatabase.SelectAll();
        }

        public void SetSetupBusy(bool isBusy, string? message = null)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => SetSetupBusy(isBusy, message)));
                return;
            }

            txtDatabase.Enabled = !isBusy;
            btnGuardar.Enabled = !isBusy;
            btnCancelar.Enabled = !isBusy;
            // Progress messages appear in blue and errors in red. For example, SetSetupBusy(true,
            // "Guardando...") shows blue text with a wait cursor, while SetSetupBusy(false,
            // "error") shows red text.
            lblSetupStatus.ForeColor = isBusy ? Color.FromArgb(0, 102, 204) : Color.Firebrick;
            lblSetupStatus.Text = message ?? string.Empty;
            UseWaitCursor = isBusy;
        }
        #endregion

        #region Eventos de botones
        private void btnGuardar_Click(object? sender, EventArgs e)
        {
            // "  ventas  " becomes "ventas". A value of only spaces becomes empty and is rejected
            // below.
            var databaseName = txtDatabase.Text.Trim();
            if (string.IsNullOrWhiteSpace(databaseName))
            {
                MessageBox.Show(
                    "Ingrese el nombre de la base de datos.",
                    "Configuracion",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                txtDatabase.Focus();
                return;
            }

            // The controls are disabled before the event is raised, so a second click cannot
            // submit the name twice while the handler is still running.
            SetSetupBusy(true, "Guardando configuracion local...");
            DatabaseSubmitted?.Invoke(databaseName);
        }

        private void btnCancelar_Click(object? sender, EventArgs e)
        {
            // When no main form has been set yet, closing here ends the application thread through
            // Splash_FormClosed in StartupApplicationContext.
            Close();
        }
        #endregion

        #region Limpieza de diseñador
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Both panels fill the same 487x228 client area. pnlSetup starts hidden, so the loading
        /// panel is what appears first.
        /// </summary>
        private void InitializeComponent()
        {
            pnlLoading = new Panel();
            spinner = new LoadingSpinner();
            lblTitle = new Label();
            lblSubtitle = new Label();
            lblStatus = new Label();
            pnlSetup = new Panel();
            btnCancelar = new Button();
            btnGuardar = new Button();
            txtDatabase = new TextBox();
            lblDatabase = new Label();
            lblSetupStatus = new Label();
            lblSupport = new Label();
            lblSetupDescription = new Label();
            lblSetupTitle = new Label();
            pnlLoading.SuspendLayout();
            pnlSetup.SuspendLayout();
            SuspendLayout();
            // 
            // pnlLoading
            // 
            pnlLoading.Controls.Add(spinner);
            pnlLoading.Controls.Add(lblTitle);
            pnlLoading.Controls.Add(lblSubtitle);
            pnlLoading.Controls.Add(lblStatus);
            pnlLoading.Dock = DockStyle.Fill;
            pnlLoading.Location = new Point(0, 0);
            pnlLoading.Name = "pnlLoading";
            pnlLoading.Size = new Size(487, 228);
            pnlLoading.TabIndex = 0;
            // 
            // spinner
            // 
            spinner.Location = new Point(35, 52);
            spinner.Name = "spinner";
            spinner.Size = new Size(80, 80);
            spinner.TabIndex = 3;
            // 
            // lblTitle
            // 
            lblTitle.AutoSize = true;
            lblTitle.Font = new Font("Segoe UI Semibold", 20F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblTitle.Location = new Point(146, 34);
            lblTitle.Name = "lblTitle";
            lblTitle.Size = new Size(183, 37);
            lblTitle.TabIndex = 0;
            lblTitle.Text = "Server Printer";
            // 
            // lblSubtitle
            // 
            lblSubtitle.Location = new Point(145, 82);
            lblSubtitle.Name = "lblSubtitle";
            lblSubtitle.Size = new Size(305, 59);
            lblSubtitle.TabIndex = 1;
            lblSubtitle.Text = "Estamos iniciando el servicio de impresion. Por favor espere mientras el sistema carga la configuracion y prepara el entorno.";
            // 
            // lblStatus
            // 
            lblStatus.Location = new Point(146, 151);
            lblStatus.Name = "lblStatus";
            lblStatus.Size = new Size(304, 41);
            lblStatus.TabIndex = 2;
            lblStatus.Text = "Iniciando componentes...";
            // 
            // pnlSetup
            // 
            pnlSetup.Controls.Add(btnCancelar);
            pnlSetup.Controls.Add(btnGuardar);
            pnlSetup.Controls.Add(txtDatabase);
            pnlSetup.Controls.Add(lblDatabase);
            pnlSetup.Controls.Add(lblSetupStatus);
            pnlSetup.Controls.Add(lblSupport);
            pnlSetup.Controls.Add(lblSetupDescription);
            pnlSetup.Controls.Add(lblSetupTitle);
            pnlSetup.Dock = DockStyle.Fill;
            pnlSetup.Location = new Point(0, 0);
            pnlSetup.Name = "pnlSetup";
            pnlSetup.Size = new Size(487, 228);
            pnlSetup.TabIndex = 1;
            pnlSetup.Visible = false;
            // 
            // btnCancelar
            // 
            btnCancelar.Location = new Point(350, 177);
            btnCancelar.Name = "btnCancelar";
            btnCancelar.Size = new Size(90, 29);
            btnCancelar.TabIndex = 6;
            btnCancelar.Text = "Cancelar";
            btnCancelar.UseVisualStyleBackColor = true;
            btnCancelar.Click += btnCancelar_Click;
            // 
            // btnGuardar
            // 
            btnGuardar.Location = new Point(254, 177);
            btnGuardar.Name = "btnGuardar";
            btnGuardar.Size = new Size(90, 29);
            btnGuardar.TabIndex = 5;
            btnGuardar.Text = "Guardar";
            btnGuardar.UseVisualStyleBackColor = true;
            btnGuardar.Click += btnGuardar_Click;
            // 
            // txtDatabase
            // 
            txtDatabase.Location = new Point(24, 148);
            txtDatabase.Name = "txtDatabase";
            txtDatabase.Size = new Size(416, 23);
            txtDatabase.TabIndex = 4;
            // 
            // lblDatabase
            // 
            lblDatabase.AutoSize = true;
            lblDatabase.Location = new Point(24, 130);
            lblDatabase.Name = "lblDatabase";
            lblDatabase.Size = new Size(166, 15);
            lblDatabase.TabIndex = 3;
            lblDatabase.Text = "Nombre de la base de datos";
            // 
            // lblSetupStatus
            // 
            lblSetupStatus.ForeColor = Color.Firebrick;
            lblSetupStatus.Location = new Point(24, 174);
            lblSetupStatus.Name = "lblSetupStatus";
            lblSetupStatus.Size = new Size(224, 34);
            lblSetupStatus.TabIndex = 7;
            // 
            // lblSupport
            // 
            lblSupport.BackColor = Color.FromArgb(245, 248, 252);
            lblSupport.BorderStyle = BorderStyle.FixedSingle;
            lblSupport.Location = new Point(24, 71);
            lblSupport.Name = "lblSupport";
            lblSupport.Padding = new Padding(10);
            lblSupport.Size = new Size(416, 49);
            lblSupport.TabIndex = 2;
            lblSupport.Text = "Comuniquese con el soporte tecnico de VALMERIX PC SAS y solicite el nombre de la base de datos asignada a su empresa. La configuracion local se guardara en C:\\ValmerixPC_JSON\\DBJson.json.";
            // 
            // lblSetupDescription
            // 
            lblSetupDescription.Location = new Point(24, 40);
            lblSetupDescription.Name = "lblSetupDescription";
            lblSetupDescription.Size = new Size(416, 23);
            lblSetupDescription.TabIndex = 1;
            lblSetupDescription.Text = "No se encontro una configuracion local para iniciar el servidor.";
            // 
            // lblSetupTitle
            // 
            lblSetupTitle.AutoSize = true;
            lblSetupTitle.Font = new Font("Segoe UI Semibold", 15F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblSetupTitle.Location = new Point(24, 12);
            lblSetupTitle.Name = "lblSetupTitle";
            lblSetupTitle.Size = new Size(251, 28);
            lblSetupTitle.TabIndex = 0;
            lblSetupTitle.Text = "Configurar Base de Datos";
            // 
            // SplashForm
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            ClientSize = new Size(487, 228);
            ControlBox = false;
            Controls.Add(pnlSetup);
            Controls.Add(pnlLoading);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SplashForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Iniciando Server Printer";
            TopMost = true;
            pnlLoading.ResumeLayout(false);
            pnlLoading.PerformLayout();
            pnlSetup.ResumeLayout(false);
            pnlSetup.PerformLayout();
            ResumeLayout(false);
        }
        #endregion
    }
}
